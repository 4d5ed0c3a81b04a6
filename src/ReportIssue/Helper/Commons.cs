using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;

namespace brataza.ReportIssue.Helper
{
    internal static class Commons
    {
        public static bool IsNull(object obj)
        {
            return obj == null;
        }

        public static bool IsNullOrWhiteSpace(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static bool IsNullorEmpty(IEnumerable items)
        {
            return items == null || !items.GetEnumerator().MoveNext();
        }

        public static bool IsNullorEmptyT<T>(ICollection<T> items)
        {
            return items == null || items.Count == 0;
        }

        /// <summary>
        /// Reads valueName under key\subKeyPath. Returns default(T) when the key or the value is
        /// missing or the value is not a T.
        /// </summary>
        public static T GetRegistryValue<T>(RegistryKey key, string subKeyPath, string valueName)
        {
            using (RegistryKey subKey = key.OpenSubKey(subKeyPath))
            {
                object value = subKey?.GetValue(valueName);
                return value is T ? (T) value : default(T);
            }
        }
    }
}
