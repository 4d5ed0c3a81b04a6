using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using brataza.ReportIssue.Helper;

namespace brataza.ReportIssue.Languages
{
    /// <summary>
    /// IPropertyStorage over one file: the properties are written and read as a whole with
    /// DataContractSerializer. Types other than the built-in ones must be added as supported types
    /// before Load and Save. A missing or unreadable file loads as empty.
    /// </summary>
    internal class FilePropertyStorage : IPropertyStorage
    {
        private const string tag = "FilePropertyStorage";

        private readonly string storageFile;
        private readonly List<Type> supportedTypes = new List<Type>();
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public FilePropertyStorage(string storageFile)
        {
            this.storageFile = storageFile;
        }

        public void AddSupportedTypes(params Type[] types)
        {
            supportedTypes.AddRange(types);
        }

        public void Delete(string key)
        {
            properties.Remove(key);
        }

        public object Get(string key)
        {
            object value;
            return properties.TryGetValue(key, out value) ? value : null;
        }

        public void Load()
        {
            // The dictionary is reset first, so a missing or unreadable file leaves it empty, not
            // holding the old values. Values stored but not yet saved are dropped.
            properties = new Dictionary<string, object>();
            if (!File.Exists(storageFile))
            {
                return;
            }

            try
            {
                using (var stream = File.OpenRead(storageFile))
                {
                    // A file holding anything but this dictionary fails the cast. The failure is
                    // caught below and loads as empty.
                    properties = (Dictionary<string, object>) CreateSerializer().ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                Logger.Warn("Can not load " + storageFile + ", " + e.Message, tag);
            }
        }

        public void Save()
        {
            try
            {
                // File.Create truncates the existing file first. A write that fails midway leaves
                // a partial file, which the next Load reads as empty.
                using (var stream = File.Create(storageFile))
                {
                    CreateSerializer().WriteObject(stream, properties);
                }
            }
            catch (Exception e)
            {
                // A failed save is only logged. The values stay in memory.
                Logger.Error("Can not save " + storageFile + ", " + e.Message, tag);
            }
        }

        public void Store(string key, object value)
        {
            properties[key] = value;
        }

        private DataContractSerializer CreateSerializer()
        {
            // A serializer is built for each call, so types added after construction are still
            // known.
            return new DataContractSerializer(typeof(Dictionary<string, object>), supportedTypes);
        }
    }
}
