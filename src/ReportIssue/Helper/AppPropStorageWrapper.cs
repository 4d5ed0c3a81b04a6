/*
 * Exposes a property store object, whose concrete type is not referenced here, through
 * IPropertyStorage by calling its methods via reflection. The constructor checks that the object
 * implements an interface named brataza.ReportIssue.IPropertyStorage. It caches public
 * AddSupportedTypes, Delete, Get, Load, Save and Store methods and throws ArgumentException if any
 * is missing. Each call is forwarded to the cached method; failures are logged through
 * Helper.Logger under the tag "general.rs" and swallowed, so callers never see an exception from
 * the store.
 */
using System;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// The reason to wrap it is to avoid to use dynamic which C# 4.0 is unlikely to work with all devices
    /// Those methods actually are located in app code. This wrapper class is used as proxy.
    internal class AppPropStorageWrapper : IPropertyStorage
    {
        private const string tag = "AppPropStorageWrapper";

        private object _storage;

        private MethodInfo _methodAddSupportedTypes;
        private MethodInfo _methodDelete;
        private MethodInfo _methodGet;
        private MethodInfo _methodLoad;
        private MethodInfo _methodSave;
        private MethodInfo _methodStore;

        /// <summary>
        /// Lookups use the name only, so each of the six methods must be unique by name on the
        /// storage type or GetMethod throws AmbiguousMatchException; the interface is matched by
        /// its full name string.
        /// </summary>
        public AppPropStorageWrapper(object storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }

            _storage = storage;

            Type storage_type = storage.GetType();
            if (storage_type.GetInterface("brataza.ReportIssue.IPropertyStorage") == null)
            {
                throw new ArgumentException("Not driven from IAppPropertyStorage");
            }

            _methodAddSupportedTypes = storage_type.GetMethod("AddSupportedTypes");
            if (_methodAddSupportedTypes == null)
            {
                throw new ArgumentException("AppPropertyStorage is not correct, missing AddSupportedTypes");
            }

            _methodDelete = storage_type.GetMethod("Delete");
            if (_methodDelete == null)
            {
                throw new ArgumentException("AppPropertyStorage is not correct, missing Delete");
            }

            _methodGet = storage_type.GetMethod("Get");
            if (_methodGet == null)
            {
                throw new ArgumentException("AppPropertyStorage is not correct, missing Get");
            }

            _methodLoad = storage_type.GetMethod("Load");
            if (_methodLoad == null)
            {
                throw new ArgumentException("AppPropertyStorage is not correct, missing Load");
            }

            _methodSave = storage_type.GetMethod("Save");
            if (_methodSave == null)
            {
                throw new ArgumentException("AppPropertyStorage is not correct, missing Save");
            }

            _methodStore = storage_type.GetMethod("Store");
            if (_methodStore == null)
            {
                throw new ArgumentException("AppPropertyStorage is not correct, missing Store");
            }
        }

        public void AddSupportedTypes(Type[] types)
        {
            if (_methodAddSupportedTypes != null)
            {
                try
                {
                    // The Type[] is wrapped in an object[] so it reaches the target as one
                    // argument rather than being spread into separate arguments.
                    _methodAddSupportedTypes.Invoke(_storage, new object[] { types });
                }
                catch (Exception ex)
                {
                    Helper.Logger.Error("Fail to call AddSupportedTypes " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Delete(string key)
        {
            if (_methodDelete != null)
            {
                try
                {
                    _methodDelete.Invoke(_storage, new object[] { key });
                }
                catch (Exception ex)
                {
                    Helper.Logger.Error("Fail to call Delete " + ex.ToString(), "general.rs");
                }
            }
        }

        public object Get(string key)
        {
            if (_methodGet != null)
            {
                try
                {
                    // Returns whatever the target returns; on failure the method falls through to
                    // null, so a failed call and a stored null look the same to the caller.
                    return _methodGet.Invoke(_storage, new object[] { key });
                }
                catch (Exception ex)
                {
                    Helper.Logger.Error("Fail to call Get " + ex.ToString(), "general.rs");
                }
            }

            return null;
        }

        public void Load()
        {
            if (_methodLoad != null)
            {
                try
                {
                    // A null argument list calls the target with no parameters; a target that
                    // needs parameters makes Invoke throw, and that is only logged.
                    _methodLoad.Invoke(_storage, null);
                }
                catch (Exception ex)
                {
                    Helper.Logger.Error("Fail to call Load " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Save()
        {
            if (_methodSave != null)
            {
                try
                {
                    _methodSave.Invoke(_storage, null);
                }
                catch (Exception ex)
                {
                    Helper.Logger.Error("Fail to call Save " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Store(string key, object value)
        {
            if (_methodStore != null)
            {
                try
                {
                    // key and value are passed in this order; value goes as object, so if the
                    // target's second parameter cannot accept its runtime type, Invoke throws
                    // ArgumentException, which is logged.
                    _methodStore.Invoke(_storage, new object[] { key, value });
                }
                catch (Exception ex)
                {
                    Helper.Logger.Error("Fail to call Store " + ex.ToString(), "general.rs");
                }
            }
        }
    }
}
