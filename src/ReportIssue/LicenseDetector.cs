namespace brataza.ReportIssue
{
  /// <summary>
  /// Licences are known only through the licence object that the host hands in.
  /// </summary>
  internal static class LicenseDetector
  {
    /// <summary>
    /// True when the host handed in a licence object; productName is not used for the check.
    /// </summary>
    public static bool IsLicenseAvailable(string productName)
    {
      return ReportIssueManager.Instance?.EllemexLicense != null;
    }
  }
}
