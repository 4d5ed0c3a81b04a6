using brataza.ReportIssue.Languages;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// This factory class is used to create different IPropertyStores.
    /// </summary>
    internal sealed class PropertyStorageFactory
    {
        /// <summary>
        /// The returned storage has already been loaded from the file.
        /// </summary>
        public static IPropertyStorage CreateFileStorage(string storageFile)
        {
            var fs = new FilePropertyStorage(storageFile);
            fs.Load();
            return fs;
        }
    }
}
