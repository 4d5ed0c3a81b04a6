namespace brataza.ReportIssue
{
  /// <summary>
  /// The host's update service; the library only keeps it.
  /// </summary>
  public interface IEllemexUpdate
  {
  }
}
