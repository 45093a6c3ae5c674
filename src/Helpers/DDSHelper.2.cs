using EPiServer.Data;
using EPiServer.Data.Dynamic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralmevan.Content.Approval.Plugin.Helpers
{
    /// <summary>
    /// Thin wrappers around Dynamic Data Store operations keyed by the type of T.
    /// </summary>
    internal class DDSHelper
    {
        /// <summary>
        /// Gets Data by Identity of DDS
        /// </summary>
        /// <typeparam name="T">DDS Class Type</typeparam>
        /// <param name="id">Identity of DDS record</param>
        /// <returns>Data</returns>
        public static T GetDataById<T>(Identity id)
        {
            // GetOrCreateStore creates the store for T on first use, so reading an unseen type
            // yields an empty store rather than an error.
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.Load<T>(id);
            }
        }

        /// <summary>
        /// Gets Data by DDS Guid
        /// </summary>
        /// <typeparam name="T">DDS Class Type</typeparam>
        /// <param name="id">Guid of DDS record as ExternalId</param>
        /// <returns>Data</returns>
        public static T GetDataByGuid<T>(Guid id) where T : IDynamicData
        {
            // Unlike the other methods, this uses GetStore, which does not create a store, so a
            // missing store returns default.
            using var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
            {
                return default;
            }

            // FirstOrDefault reads the item before the store is disposed.
            var result = store.Items<T>().Where(x => x.Id.ExternalId == id).FirstOrDefault();
            if (result == null)
            {
                return default;
            }
            return result;
        }

        /// <summary>
        /// Gets all Data by DDS class type
        /// </summary>
        /// <typeparam name="T">Generic type of DDS class</typeparam>
        /// <returns>IEnumerable of DDS class</returns>
        public static IEnumerable<T> GetAllData<T>()
        {
            // LoadAll is returned after the store is disposed, so callers should not rely on
            // deferred work against the store.
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.LoadAll<T>();
            }
        }

        /// <summary>
        /// Get First Data by DDS class type
        /// </summary>
        /// <typeparam name="T">Generic type of DDS class</typeparam>
        /// <returns>First record of DDS class, or default</returns>
        public static T GetFirstData<T>()
        {
            // Returns default when the store holds no records; callers must handle null for
            // reference types.
            return GetAllData<T>().FirstOrDefault();
        }

        /// <summary>
        /// Saves a DDS in the store. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">DDS Data Object</param>
        /// <param name="id">Identity of Record</param>
        /// <returns>Identity of record</returns>
        public static Identity SaveData<T>(T data, Identity id)
        {
            // Saving with an existing identity updates that record instead of adding a new one.
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.Save(data, id);
            }
        }

        /// <summary>
        /// Creates a DDS in the store. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">DDS Data Object</param>
        /// <returns>Identity of record</returns>
        public static Identity CreateData<T>(T data)
        {
            using (var store = typeof(T).GetOrCreateStore())
            {
                return store.Save(data);
            }
        }

        /// <summary>
        /// Delete data by Identity of DDS
        /// </summary>
        /// <typeparam name="T">Generic type of DDS class</typeparam>
        /// <param name="id">Identity of DDS record</param>
        public static void DeleteData<T>(Identity id)
        {
            using (var store = typeof(T).GetOrCreateStore())
            {
                store.Delete(id);
            }
        }
    }
}
