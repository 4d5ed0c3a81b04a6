namespace brataza.ReportIssue
{
  /// <summary>
  /// The host's analytics tracer.
  /// </summary>
  public interface IGATracer
  {
    void SendEvent(string product, string category, string action, string label, int value, int nonInteraction);
  }
}
