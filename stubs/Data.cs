/*
 * Stand-in of the CMS host's dynamic data store: one in-memory store per type, kept for the host's
 * lifetime. Records are kept as JSON, so every load hands out a fresh copy, never the stored object.
 */
using System.Text.Json;

namespace EPiServer.Data
{
    public class Identity
    {
        public Guid ExternalId { get; set; }

        public static Identity NewIdentity() => new Identity { ExternalId = Guid.NewGuid() };

        public override bool Equals(object obj) => obj is Identity other && other.ExternalId == ExternalId;

        public override int GetHashCode() => ExternalId.GetHashCode();

        public override string ToString() => ExternalId.ToString();
    }
}

namespace EPiServer.Data.Dynamic
{
    using EPiServer.Data;

    public interface IDynamicData
    {
        Identity Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public bool AutomaticallyCreateStore { get; set; }

        public bool AutomaticallyRemapStore { get; set; }
    }

    public class DynamicDataStoreFactory
    {
        private readonly Dictionary<Type, DynamicDataStore> stores = new Dictionary<Type, DynamicDataStore>();

        public static DynamicDataStoreFactory Instance { get; } = new DynamicDataStoreFactory();

        /// <summary>The store of the type, or null when none was created for it.</summary>
        public DynamicDataStore GetStore(Type type)
        {
            lock (stores)
            {
                return stores.GetValueOrDefault(type);
            }
        }

        public DynamicDataStore CreateStore(Type type)
        {
            lock (stores)
            {
                if (!stores.TryGetValue(type, out var store))
                {
                    store = new DynamicDataStore();
                    stores[type] = store;
                }

                return store;
            }
        }
    }

    public static class DynamicDataStoreExtensions
    {
        public static DynamicDataStore GetOrCreateStore(this Type type) =>
            DynamicDataStoreFactory.Instance.GetStore(type) ?? DynamicDataStoreFactory.Instance.CreateStore(type);
    }

    public class DynamicDataStore : IDisposable
    {
        // Records in the order they were first saved, keyed by their identity.
        private readonly List<KeyValuePair<Identity, string>> records = new List<KeyValuePair<Identity, string>>();

        public T Load<T>(Identity id)
        {
            lock (records)
            {
                var index = records.FindIndex(r => r.Key.Equals(id));
                return index < 0 ? default : JsonSerializer.Deserialize<T>(records[index].Value);
            }
        }

        public IEnumerable<T> LoadAll<T>()
        {
            lock (records)
            {
                return records.Select(r => JsonSerializer.Deserialize<T>(r.Value)).ToList();
            }
        }

        public IQueryable<T> Items<T>() => LoadAll<T>().AsQueryable();

        /// <summary>Saves under the object's own Id, creating a record (and its Id) when that is null.</summary>
        public Identity Save(object value) => Save(value, IdProperty(value)?.GetValue(value) as Identity);

        public Identity Save(object value, Identity id)
        {
            id ??= Identity.NewIdentity();
            IdProperty(value)?.SetValue(value, id);
            var json = JsonSerializer.Serialize(value, value.GetType());
            lock (records)
            {
                var index = records.FindIndex(r => r.Key.Equals(id));
                if (index < 0)
                {
                    records.Add(new KeyValuePair<Identity, string>(id, json));
                }
                else
                {
                    records[index] = new KeyValuePair<Identity, string>(id, json);
                }
            }

            return id;
        }

        public void Delete(Identity id)
        {
            lock (records)
            {
                records.RemoveAll(r => r.Key.Equals(id));
            }
        }

        public void Dispose()
        {
            // The records belong to the factory for the host's lifetime, so nothing is released.
        }

        private static System.Reflection.PropertyInfo IdProperty(object value)
        {
            var property = value.GetType().GetProperty("Id");
            return property?.PropertyType == typeof(Identity) ? property : null;
        }
    }
}
