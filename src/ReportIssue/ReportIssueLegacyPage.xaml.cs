/*
 * Page whose update button opens the fixed download address in UpdateLink through Process.Start.
 * UpdateLink is set before InitializeComponent, so bindings already see it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace brataza.ReportIssue
{
  public partial class ReportIssueLegacyPage : Page
  {
    const string linkTemplate = "http://www.software-vendor.example/eng/downloads?vlang=gb";

    public string UpdateLink { get; set; }

    public ReportIssueLegacyPage()
    {
      UpdateLink = linkTemplate;
      InitializeComponent();
    }

    private void OnClickUpdate(object sender, RoutedEventArgs e)
    {
      Process.Start(UpdateLink);
    }
  }
}
