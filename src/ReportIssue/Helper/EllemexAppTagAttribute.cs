using System;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Describes one app on a constant of EllemexAppConstants. Languages is a comma-separated list
    /// of lowercase language codes. Alias is the app's former name, where it has one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class EllemexAppTagAttribute : Attribute
    {
        public EllemexAppTagAttribute(string formalName, string name, string abbreviation, string languages,
            string hexString1, string hexString2, string alias = null)
        {
            FormalName = formalName;
            Name = name;
            Abbreviation = abbreviation;
            Languages = languages;
            HexString1 = hexString1;
            HexString2 = hexString2;
            Alias = alias;
        }

        public string FormalName { get; private set; }
        public string Name { get; private set; }
        public string Abbreviation { get; private set; }
        public string Languages { get; private set; }
        public string HexString1 { get; private set; }
        public string HexString2 { get; private set; }
        public string Alias { get; private set; }
    }
}
