/*
 * Shows a feedback form bound to a FeedbackViewModel built from the assist context and host
 * callback; each Init4Loaded call replaces that view model, and unloading the page calls its
 * Unload.
 */
using System.Windows;
using System.Windows.Controls;
using brataza.ReportIssue.Helper;

namespace brataza.ReportIssue
{
  public partial class FeedbackPage : Page
  {
    private FeedbackViewModel viewModel;

    public FeedbackPage(IAssistContext assistContext, IContextAssistCallback callback)
    {
      InitializeComponent();
      Init4Loaded(assistContext, callback);
    }

    /// <summary>
    /// Starts a new feedback for the context, e.g. when the host shows this page again.
    /// </summary>
    public void Init4Loaded(IAssistContext assistContext, IContextAssistCallback callback)
    {
      viewModel = new FeedbackViewModel(assistContext, callback);
      // Setting DataContext rebinds the page, so its bindings now show the new view model rather
      // than the previous one.
      DataContext = viewModel;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      viewModel.Unload();
    }

    private void OnClickLogFile(object sender, RoutedEventArgs e)
    {
      EllemexAppLauncher.OpenFileOrFolder(viewModel.LogFilePath);
    }
  }
}
