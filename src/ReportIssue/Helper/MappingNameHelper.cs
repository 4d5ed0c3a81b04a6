using System;
using System.Linq;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Maps a tag's formal name, such as "EllemexExpress", to the other fields stored in its
    /// EllemexAppTag attribute.
    /// </summary>
    sealed class MappingNameHelper
    {
        public static string MapAppFormalName2Abbrevitation(string formalName)
        {
            EllemexAppTagAttribute appTag = EllemexAppConstants.GetAppNamesByFormalName(formalName);
            return appTag == null ? null : appTag.Abbreviation;
        }

        public static string MapLanguage(string formalName, string language)
        {
            // Throws when language is null. Lowercasing is needed because the tag lists are all
            // lowercase.
            language = language.ToLower();

            EllemexAppTagAttribute appTag = EllemexAppConstants.GetAppNamesByFormalName(formalName);
            // Throws NullReferenceException when formalName matches no tag, because appTag is used
            // without a null check.
            string languages = appTag.Languages;
            // This is a substring test, so "en" also matches because of "en-us" and is returned
            // unchanged.
            if (languages.Contains(language))
            {
                return language;
            }
            else
            {
                // Throws when language has fewer than two characters. For "de-at" the prefix is
                // "de".
                string simpleLanguage = language.Substring(0, 2); // get the 2 character of the language   , such as: cs,da,de
                int index = languages.IndexOf(simpleLanguage);  //find if the simpleLanguage in languages
                if (index != -1)
                {
                    // The prefix is accepted only when it is a whole list entry, ending at a comma
                    // or at the end of the list. "ja" qualifies, but "de" does not, because the
                    // list contains only "de-de", so "de-at" falls back to "en".
                    if ((index + 2) == languages.Length || languages[index + 2] == ',')
                    {
                        return simpleLanguage;
                    }
                }

            }

            return EllemexAppConstants.DefaultLang; // en is the default language
        }

        public static string MapAppFormalName2Name(string formalName)
        {
            EllemexAppTagAttribute appTag = EllemexAppConstants.GetAppNamesByFormalName(formalName);
            return appTag == null ? null : appTag.Name;
        }
    }
}
