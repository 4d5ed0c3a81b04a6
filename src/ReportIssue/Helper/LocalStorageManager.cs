using System;
using System.IO;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// The library's own storage in Local AppData, e.g. the cached feedback details.
    /// </summary>
    internal sealed class LocalStorageManager
    {
        private const string storageFileName = "ReportIssue.xml";

        /// <summary>
        /// Null until InitLocalStorageManager is called; each call loads the file anew.
        /// </summary>
        public static LocalStorageManager Instance { get; private set; }

        public IPropertyStorage LocalPropertyStorage { get; private set; }

        public static void InitLocalStorageManager()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ellemex", "KnowHowPLUS");
            Directory.CreateDirectory(folder);
            Instance = new LocalStorageManager
            {
                LocalPropertyStorage = PropertyStorageFactory.CreateFileStorage(Path.Combine(folder, storageFileName))
            };
        }
    }
}
