using System;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Marks a property that holds a file path; HttpHelper.Post sends the file as a part of this Name.
    /// </summary>
    internal class FileDataMemeberAttribte:Attribute
    {
        public string Name { get; set; }
    }
}
