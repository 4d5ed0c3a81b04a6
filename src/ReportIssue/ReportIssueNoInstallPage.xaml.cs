using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace brataza.ReportIssue
{
  /// <summary>
  /// Shown when no licensed product is found: lists the supported products of the given groups
  /// with their applications.
  /// </summary>
  public partial class ReportIssueNoInstallPage : Page
  {
    private readonly IContextAssistCallback callback;

    public ReportIssueNoInstallPage(IContextAssistCallback callback, IEnumerable<string> supportedProductGroupIds, IEnumerable<SupportedProduct> supportedProducts)
    {
      this.callback = callback;
      InitializeComponent();
      if (supportedProducts != null && supportedProductGroupIds != null)
      {
        productList.ItemsSource = supportedProducts.Where(p => p.IdGroup != null && p.IdGroup.Any(id => supportedProductGroupIds.Contains(id))).ToList();
      }
    }

    private void OnClickBack(object sender, RoutedEventArgs e)
    {
      callback.GoBack();
    }
  }
}
