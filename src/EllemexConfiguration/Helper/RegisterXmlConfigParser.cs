using System.Reflection;
using System.Xml.Serialization;

namespace brataza.EllemexConfiguration.Helper
{
    /// <summary>
    /// Reads register.xml, which ships embedded in this assembly, so no install path is needed.
    /// </summary>
    internal static class RegisterXmlConfigParser
    {
        private const string resourceName = "register.xml";

        public static ELLEMEX ParseELLEMEX()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                return (ELLEMEX) new XmlSerializer(typeof(ELLEMEX)).Deserialize(stream);
            }
        }
    }
}
