using System;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Carries a Name for an attribute target; none of the code shown here reads it.
    /// </summary>
    internal class FileDataMemeberAttribte:Attribute
    {
        public string Name { get; set; }
    }
}
