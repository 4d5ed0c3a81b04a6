using System;
using System.Linq;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Convert properties in Report object to zip files
    /// </summary>
    static class ObjectConvert
    {
        // sp for save property, split property name and value by sp
        private const string sp = ";";
        private static readonly char[] spArray = ";".ToArray();
        private static readonly char[] spEqualArray = "=".ToArray();
        /// <summary>
        /// Writes only public string properties that are not null, as "Name=value" pairs joined by
        /// ";". A value containing ";" will not read back correctly.
        /// </summary>
        public static string FromObject(object obj)
        {
            var props = obj.GetType().GetProperties().Where(prop => prop.PropertyType == typeof(string) && prop.GetValue(obj) != null);
            return string.Join(ObjectConvert.sp, props.Select(p => string.Format("{0}={1}", p.Name, p.GetValue(obj))));
        }

        public static T FromString<T>(this string s) where T : new()
        {
            // Empty segments are dropped, so ";;" and a trailing ";" are ignored.
            string[] ps = s.Split(spArray, StringSplitOptions.RemoveEmptyEntries);
            T t = new T();
            var props = t.GetType().GetProperties();
            foreach (var item in ps)
            {
                // Split at the first "=" only, so a value may itself contain "=".
                var items = item.Split(spEqualArray, 2, StringSplitOptions.RemoveEmptyEntries);
                // Property names are matched case-sensitively. Unknown names are skipped.
                PropertyInfo pi = props.FirstOrDefault(p => p.Name == items[0]);
                if (pi != null)
                {
                    if (pi.PropertyType != typeof(string) && pi.PropertyType != typeof(System.Collections.Generic.IEnumerable<string>))
                    {
                        Logger.Warn("Only string type property is supported by ObjectConvert", "general.rs");
                        continue;
                    }
                    // "Key=" splits to a single item because empty entries are removed, so the
                    // property is set to null, not to an empty string.
                    if (items.Length > 1)
                    {
                        
                        if (pi.PropertyType == typeof(string))
                        {
                            pi.SetValue(t, items[1]);
                        }
                        else
                        {
                            // An IEnumerable<string> property is filled from a comma-separated
                            // value as a List<string>, for example "a,b" gives ["a","b"].
                            var vi = items[1].Split(",".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                            pi.SetValue(t, vi.ToList());
                        }
                        
                    }
                    else
                    {
                        pi.SetValue(t, null);
                    }
                }
            }
            return t;
        }
    }
}
