using System.Collections.Generic;

namespace brataza.ReportIssue
{
  /// <summary>
  /// The host's licence service.
  /// </summary>
  public interface IEllemexLicense
  {
    /// <summary>
    /// Callers treat null as no licence for that product.
    /// </summary>
    IEllemexLicenseInfo GetInformation(string productName);
    IEnumerable<IEllemexLicenseInfo> GetInformationList();
  }

  public interface IEllemexLicenseInfo
  {
    string ProductName { get; }
    int ProductGroupId { get; }
    string SerialNo { get; }
  }
}
