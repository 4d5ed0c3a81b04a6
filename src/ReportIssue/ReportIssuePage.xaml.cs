/*
 * Shows the problem report form, bound to a ReportIssueViewModel for the picked application and
 * callback.
 */
using System.Windows.Controls;

namespace brataza.ReportIssue
{
  public partial class ReportIssuePage : Page
  {
    public ReportIssuePage(IAssistContext assistContext, IContextAssistCallback callback)
    {
      InitializeComponent();
      DataContext = new ReportIssueViewModel(assistContext, callback);
    }
  }
}
