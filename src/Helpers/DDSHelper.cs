/*
 * Wraps the Dynamic Data Store for the settings types. Each helper opens the store for its type
 * argument, creating it if absent, and performs one load, save or delete. GetFirstData builds on
 * GetAllData, so callers treat the first stored record as the settings record.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using System.Collections.Generic;
using System.Linq;

namespace Ralmevan.Content.Approval.Plugin.Helpers
{
    internal class DDSHelper
    {
        public static T GetDataById<T>(Identity id)
        {
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.Load<T>(id);
            }
        }

        /// <summary>
        /// Looks the store up without creating it, so a type never stored yields default. Otherwise
        /// it returns the item whose Identity carries the given Guid as ExternalId.
        /// </summary>
        public static T GetDataByGuid<T>(Guid id) where T : IDynamicData
        {
            using var dataStore = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (dataStore == null)
            {
                return default(T);
            }

            var dataItem = dataStore.Items<T>().Where(x => x.Id.ExternalId == id).FirstOrDefault();
            if (dataItem != null)
            {
                return dataItem;
            }

            return default(T);
        }

        public static IEnumerable<T> GetAllData<T>()
        {
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.LoadAll<T>();
            }
        }

        public static T GetFirstData<T>()
        {
            return GetAllData<T>().FirstOrDefault();
        }

        /// <summary>
        /// Passing the record's existing Identity makes the store write to that record, whereas
        /// CreateData saves without one.
        /// </summary>
        public static Identity SaveData<T>(T data, Identity id)
        {
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.Save(data, id);
            }
        }

        public static Identity CreateData<T>(T data)
        {
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.Save(data);
            }
        }

        public static void DeleteData<T>(Identity id)
        {
            using var store = typeof(T).GetOrCreateStore();
            store.Delete(id);
        }
    }
}
