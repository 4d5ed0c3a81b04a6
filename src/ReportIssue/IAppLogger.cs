namespace brataza.ReportIssue
{
  /// <summary>
  /// The host's logger. The host's own type is matched by this interface's full name.
  /// </summary>
  public interface IAppLogger
  {
    void Debug(string content, string tag);
    void Error(string content, string tag);
    void Log(string content, string tag);
    void Tedius(string content, string tag);
    void Warn(string content, string tag);
  }
}
