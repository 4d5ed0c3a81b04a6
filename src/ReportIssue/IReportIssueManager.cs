using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace brataza.ReportIssue
{
  /// <summary>
  /// What the host calls on the plug-in.
  /// </summary>
  public interface IReportIssueManager
  {
    string FindStringResource(string resourceName);
    void SetSingleInstance();
    ReportIssueType GetPageType(Page page);
    /// <summary>
    /// Host services come in as object. The Helper wrappers check them by interface name and call
    /// them by reflection.
    /// </summary>
    void SetProperties(object appStorage, object appLogger, CultureInfo systemCulture, object gaTracer, object ellemexLicense);
    void SetProperties2(object appStorage, object appLogger, CultureInfo systemCulture, object gaTracer, object ellemexLicense, object ellemexUpdate);
    Page SendFeedback(object assistContext, object callback);
    void FeedbackInit4Loaded(Page page, object assistContext, object callback);
    Page ReportIssue4LiveGuide(object assistContext, object callback);
    /// <summary>
    /// Each key has the Id=..;Name=..;IdGroup=.. form used by the host example. Its value lists
    /// that product's application names.
    /// </summary>
    Page ReportIssue4NonLiveGuide(object callback, IEnumerable<string> supportedProductGroupIds, IEnumerable<KeyValuePair<string, IEnumerable<string>>> supportedProductApplications);
    IEnumerable<IEllemexLicenseInfo> GetEllemexLicenseList();
  }

  public enum ReportIssueType
  {
    None,
    LiveGuide,
    FeedBack
  }
}
