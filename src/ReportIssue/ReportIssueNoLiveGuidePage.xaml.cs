/*
 * Builds one entry for each installed application of each licensed product id passed in, all with
 * context path General. Picking an entry enables Report, which opens the problem report page for
 * that entry with the same callback. Back returns through the callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using brataza.ReportIssue.Helper;

namespace brataza.ReportIssue
{
  /// <summary>
  /// Lists the installed applications of each licensed product; Report opens the problem report
  /// for the picked one.
  /// </summary>
  public partial class ReportIssueNoLiveGuidePage : Page
  {
    private const string contextPath = "General";

    private readonly IContextAssistCallback callback;

    public ReportIssueNoLiveGuidePage(IContextAssistCallback callback, IEnumerable<string> licensedProductIds)
    {
      this.callback = callback;
      InitializeComponent();

      // A null licence list counts as empty, so every id is then skipped.
      var licenses = ReportIssueManager.Instance.GetEllemexLicenseList() ?? Enumerable.Empty<IEllemexLicenseInfo>();
      var contexts = new List<AssistContext>();
      foreach (var id in licensedProductIds)
      {
        var license = licenses.FirstOrDefault(info => info.ProductGroupId.ToString() == id);
        // The id is parsed before the licence check, so an id that is not a whole number throws
        // FormatException even when no licence matches it. An id whose product is not installed
        // gives null apps, as the tests show, and is skipped.
        var apps = EllemexApplicationInfoHelper.GetInstalledApplicationNameVersions(int.Parse(id));
        if (license == null || apps == null)
        {
          continue;
        }
        contexts.AddRange(apps.Select(app => new AssistContext { ContextPath = contextPath, Product = license.ProductName, Application = app.Name, Version = app.Version }));
      }
      applicationList.ItemsSource = contexts;
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      reportButton.IsEnabled = applicationList.SelectedItem != null;
    }

    private void OnClickReport(object sender, RoutedEventArgs e)
    {
      NavigationService.Navigate(new ReportIssuePage((IAssistContext) applicationList.SelectedItem, callback));
    }

    private void OnClickBack(object sender, RoutedEventArgs e)
    {
      callback.GoBack();
    }
  }
}
