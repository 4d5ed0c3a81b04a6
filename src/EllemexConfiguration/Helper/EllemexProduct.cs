using System.Collections.Generic;

namespace brataza.EllemexConfiguration.Helper
{
    /// <summary>
    /// One configured product line with the generation it belongs to.
    /// </summary>
    public class EllemexProduct
    {
        public string GenId { get; set; }
        public string GenName { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string InstallionRegistryHKLM { get; set; }
        public IEnumerable<EllemexApplication> Apps { get; set; }
    }

    /// <summary>
    /// One configured application of a product line. SubFolder is relative to AppData\Ellemex.
    /// </summary>
    public class EllemexApplication
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string RegKey { get; set; }
        public string SubFolder { get; set; }
    }

    public static class EllemexProductConstants
    {
        public const int Recode = 1035;
        public const int BurningROM = 1037;
    }
}
