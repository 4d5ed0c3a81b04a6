namespace brataza.ReportIssue
{
  /// <summary>
  /// Where the user is when reporting: the help context path, the application with its version
  /// and product, and an optional file to attach instead of the application's logs.
  /// </summary>
  public interface IAssistContext
  {
    string ContextPath { get; }
    string Application { get; }
    string Version { get; }
    string Product { get; }
    string AttachmentPath { get; }
  }

  /// <summary>
  /// Lets a page tell the host to go back, and that a send is in progress or done.
  /// </summary>
  public interface IContextAssistCallback
  {
    void GoBack();
    void Processing();
    void Processed();
  }
}
