using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Each public const int field tagged with EllemexAppTag describes one app; the lookup methods
    /// below find apps by reflecting over these fields, so a new app needs only a new tagged field
    /// with a unique value.
    /// </summary>
    class EllemexAppConstants
    {
        /// <summary>
        /// Returned by MapLanguage when neither the full language code nor its two-letter prefix is
        /// in the app's list.
        /// </summary>
        public const string DefaultLang = "en";
        public const string languages = "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw";
        public const char Splitor = ',';

        /// <summary>
        /// The attribute arguments are the formal name, display name, abbreviation and a
        /// comma-separated language list, followed by two hex strings whose meaning is not shown
        /// here.
        /// </summary>
        [EllemexAppTag("EllemexBurningROM", "Ellemex Burning ROM", "NBR", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", "481bd78f8c30421e949b9901eef2a3a8", "264ecd20156174778b99d9010000922a")]
        public const int EllemexBurningROM = 0;

        [EllemexAppTag("EllemexDuplicateManager", "Ellemex DuplicateManager", "NDM", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", "793cb9238cf74469a56a9698d2426ceb", "4493bfdf71ad89cc3a78fa394155328e")]
        public const int EllemexDuplicateManager = 1;

        [EllemexAppTag("EllemexExpress", "Ellemex Express", "NE", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", "a189f26abb174234a4dde6eb04013c17", "2b0a88be9c92aa8b6f44d16e88931e40")]
        public const int EllemexExpress = 2;

        [EllemexAppTag("EllemexMediaHome", "Ellemex MediaHome", "NMH", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", "04b3bcea794e43d59e0d4c73faa13726", "5ab0ff145788528215081215bd682bb2")]
        public const int EllemexMediaHome = 3;

        /// <summary>
        /// The extra last argument "EllemexVision" is only supplied for this app, which
        /// AreAppNameEqual also treats as the former name of Ellemex Video.
        /// </summary>
        [EllemexAppTag("EllemexVideo", "Ellemex Video", "NV", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw",
                    "a6733ed726f64463af8733bab7c87cf6", "4d806a75379c501b656898a7936cf319", "EllemexVision")]
        public const int EllemexVideo = 4;

        [EllemexAppTag("EllemexRecode", "Ellemex Recode", "NR", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", "27ee3456c99e4861912feccf231b319f", "8d5e8f1a3e3fe412f8baec1983984e7a")]
        public const int EllemexRecode = 5;

        [EllemexAppTag("EllemexBackItUp", "Ellemex BackItUp", "NBIU", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", "ea862a8d3c2746748486b9418b18fb57", "02d14d078c90ac0a01ce0b4ab38627e6")]
        public const int EllemexBackItUp = 6;

        [EllemexAppTag("Transfer", "Transfer", "Transfer", "cs,da,de-de,el,en-us,es-es,fi,fr-fr,hu,it-it,ja,ko,nl,nb,pl,pt-br,pt-pt,ru,sv-se,th,tr,zh-cn,zh-tw", 
                    "5a332a89062b442391a4e36a9f7d7fe1", "7fe8f7fc7b738fd32bbcacac1b35ebfc")]
        public const int Transfer = 7;

        /// <summary>
        /// Patch products have no tag of their own; AppLogFetcher collects Burning ROM logs for them.
        /// </summary>
        public const int PatchesVal = 100;

        /// <summary>
        /// Generation id in register.xml from which MediaHome keeps its logs in Local AppData.
        /// </summary>
        public const int MediaHomeIn64bitGen = 20;

        /// <summary>
        /// Exact, case-sensitive match on FormalName; returns the first tagged field that matches,
        /// or null when none does.
        /// </summary>
        public static EllemexAppTagAttribute GetAppNamesByFormalName(string formalName)
        {
            // GetFields returns only public fields, which includes the constants; untagged fields
            // such as DefaultLang are skipped by the attribute check.
            foreach (FieldInfo fi in typeof(EllemexAppConstants).GetFields())
            {
                var attributes = fi.GetCustomAttributes(typeof(EllemexAppTagAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    EllemexAppTagAttribute appTag = attributes[0] as EllemexAppTagAttribute;
                    if (appTag.FormalName == formalName)
                    {
                        return appTag;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the overload above, this one matches when formalName contains the tag's
        /// FormalName, so "EllemexVideo 2" matches EllemexVideo. Fields are checked in reflection
        /// order and the first hit wins. value is -1 when nothing matches.
        /// </summary>
        public static EllemexAppTagAttribute GetAppNamesByFormalName(string formalName, out int value)
        {
            value = -1;
            foreach (FieldInfo fi in typeof(EllemexAppConstants).GetFields())
            {
                var attributes = fi.GetCustomAttributes(typeof(EllemexAppTagAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    EllemexAppTagAttribute appTag = attributes[0] as EllemexAppTagAttribute;
                    // Throws when formalName is null.
                    if (formalName.Contains(appTag.FormalName))
                    {
                        value = (int)fi.GetValue(null);
                        return appTag;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the tag of the field whose constant equals appValue, for example 4 gives the
        /// Ellemex Video tag; returns null for values outside 0 to 7.
        /// </summary>
        public static EllemexAppTagAttribute GetAppNamesByValue(int appValue)
        {
            FieldInfo[] fields = typeof(EllemexAppConstants).GetFields();

            foreach (FieldInfo fi in fields)
            {
                var attributes = fi.GetCustomAttributes(typeof(EllemexAppTagAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    EllemexAppTagAttribute appTag = attributes[0] as EllemexAppTagAttribute;
                    // Only tagged fields reach this cast, and all of them are int constants, so
                    // the unboxing cannot fail for the fields as declared.
                    if ((int)fi.GetValue(null) == appValue)
                    {
                        return appTag;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lazily yields one tag per tagged field, so the reflection runs each time the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<EllemexAppTagAttribute> GetAllAppTags()
        {
            FieldInfo[] fields = typeof(EllemexAppConstants).GetFields();
            foreach (FieldInfo fi in fields)
            {
                var attributes = fi.GetCustomAttributes(typeof(EllemexAppTagAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    EllemexAppTagAttribute appTag = attributes[0] as EllemexAppTagAttribute;
                    yield return appTag;
                }
            }
        }

        /// <summary>
        /// Check whether two app names refer to the same app.
        /// Case, whitespace and the old name "Ellemex Vision" for "Ellemex Video" are ignored.
        /// </summary>
        /// <param name="appName1"> "Ellemex Video"/"Ellemex Vision"/"Ellemex Device Manager" /"Ellemex DuplicateManager "/"ellemex start smart"/"Ellemex BackItUp"/"NBURN" /"NCC" </param>
        /// <param name="appName2"></param>
        /// <returns>Ture if app are the same</returns> 
        public static bool AreAppNameEqual(string appName1, string appName2)
        {
            // Null, empty or whitespace-only names never compare equal, not even to each other.
            if (string.IsNullOrWhiteSpace(appName1) || string.IsNullOrWhiteSpace(appName2))
                return false;

            if (appName1.Equals(appName2, StringComparison.OrdinalIgnoreCase))
                return true;

            if (appName1.Equals("Ellemex Vision", StringComparison.OrdinalIgnoreCase))
            {
                appName1 = "Ellemex Video";
            }

            if (appName2.Equals("Ellemex Vision", StringComparison.OrdinalIgnoreCase))
            {
                appName2 = "Ellemex Video";
            }

            if (appName1.Equals(appName2, StringComparison.OrdinalIgnoreCase))
                return true;

            // Whitespace is removed last, so "Ellemex DuplicateManager " and
            // "EllemexDuplicateManager" compare equal.
            appName1 = RemoveWhitespace(appName1);
            appName2 = RemoveWhitespace(appName2);

            return appName1.Equals(appName2, StringComparison.OrdinalIgnoreCase);

        }

        /// <summary>
        /// Remove All the whitespace in the given string
        /// </summary> 
        /// <param name="input">Source string need processing</param>
        /// <returns>Removed string</returns>
        public static string RemoveWhitespace(string input)
        {
            // Throws when input is null; AreAppNameEqual only calls it after its null checks.
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }

    }
}
