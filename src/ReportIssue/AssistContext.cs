namespace brataza.ReportIssue
{
  /// <summary>
  /// An assist context made by the library itself, for an application the user picked.
  /// </summary>
  internal class AssistContext : IAssistContext
  {
    public string ContextPath { get; set; }
    public string Application { get; set; }
    public string Version { get; set; }
    public string Product { get; set; }
    public string AttachmentPath { get; set; }
  }
}
