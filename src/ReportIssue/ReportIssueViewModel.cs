/*
 * Holds the problem report form for one application. The four text fields decide IsCanSend, and
 * the send command builds a help-desk ticket, attaches the zipped logs and posts it through
 * FreshdeskService. The constructor prefills the email when the product group supports an account.
 * While a send runs, the host callback is told Processing and then Processed, and IsShowResult and
 * IsSendSuccessfully carry the outcome to the view.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using brataza.EllemexConfiguration.Helper;
using brataza.ReportIssue.Helper;
using brataza.ReportIssue.TechSupportServices;

namespace brataza.ReportIssue
{
  /// <summary>
  /// View model for the problem report of one product's application: it posts the report with the
  /// application's logs to technical support.
  /// </summary>
  internal class ReportIssueViewModel : ViewModelBase
  {
    private const string tag = "ReportIssueViewModel";

    private readonly IAssistContext assistContext;
    private readonly IContextAssistCallback callback;

    private string name;
    private string email;
    private string subject;
    private string message;
    private bool isCanSend;
    private bool isShowResult;
    private bool isSendSuccessfully = true;

    public ReportIssueViewModel(IAssistContext assistContext, IContextAssistCallback callback)
    {
      this.assistContext = assistContext ?? throw new ArgumentNullException("assistContext");
      this.callback = callback ?? throw new ArgumentNullException("callback");
      // The can-execute check always returns true, so the command itself never blocks sending;
      // IsCanSend is the flag this class keeps for that.
      SendCommand = new GenericCommand(OnSend, (obj) => { return true; });

      // Products of a group with an Ellemex account start with the account's email.
      var licenseInfo = ReportIssueManager.Instance.GetEllemexLicenseInfo(assistContext.Product);
      if (licenseInfo != null && EllemexConfigAccessor.IsEllemexAccountSupported(licenseInfo.ProductGroupId))
      {
        Email = EllemexConfigAccessor.GetEllemexAccount();
      }
    }

    public string Name
    {
      get { return name; }
      // Each of the four text setters recomputes IsCanSend before raising its own change.
      set { name = value; CheckIsCanSend(); OnPropertyChanged("Name"); }
    }

    public string Email
    {
      get { return email; }
      set { email = value; CheckIsCanSend(); OnPropertyChanged("Email"); }
    }

    public string Subject
    {
      get { return subject; }
      set { subject = value; CheckIsCanSend(); OnPropertyChanged("Subject"); }
    }

    public string Message
    {
      get { return message; }
      set { message = value; CheckIsCanSend(); OnPropertyChanged("Message"); }
    }

    public bool IsCanSend
    {
      get { return isCanSend; }
      set { isCanSend = value; OnPropertyChanged("IsCanSend"); }
    }

    public bool IsShowResult
    {
      get { return isShowResult; }
      set { isShowResult = value; OnPropertyChanged("IsShowResult"); }
    }

    public bool IsSendSuccessfully
    {
      get { return isSendSuccessfully; }
      set { isSendSuccessfully = value; OnPropertyChanged("IsSendSuccessfully"); }
    }

    public string Title
    {
      // Example: product P, application A and version 1.0 give "P - A 1.0".
      get { return assistContext.Product + " - " + assistContext.Application + " " + assistContext.Version; }
    }

    public ICommand SendCommand { get; private set; }

    private void CheckIsCanSend()
    {
      // A prefilled email alone leaves this false; all four fields need a non-whitespace
      // character.
      IsCanSend = !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Email)
                  && !string.IsNullOrWhiteSpace(Subject) && !string.IsNullOrWhiteSpace(Message);
    }

    private async void OnSend(object obj)
    {
      callback.Processing();
      IsShowResult = false;
      // Sending stays disabled while the post runs. Afterwards it is turned back on only if the
      // post failed, so after a successful report it stays off until one of the four fields is set
      // again.
      IsCanSend = false;
      var licenseInfo = ReportIssueManager.Instance.GetEllemexLicenseInfo(assistContext.Product);
      // Subject and message are HTML-encoded inside ComposeDescription before each CRLF becomes
      // <br/> and each space becomes &nbsp;, so only these inserted tags remain markup. Example:
      // "Product: P" plus a line end becomes "Product:&nbsp;P<br/>".
      var data = new FreshdeskData()
      {
        Name = Name,
        Email = Email,
        Subject = Subject,
        OriginalMessage = Message,
        Description = ComposeDescription(licenseInfo).Replace("\r\n", "<br/>").Replace(" ", "&nbsp;"),
        GroupId = FreshdeskService.techSupportGroupId,
        Status = "2",
        Priority = "1",
        Category = FreshdeskService.Application2Catagory(assistContext.Application)
      };
      var logFile = CompressLog(assistContext.Product, assistContext.Application);
      if (logFile != null && File.Exists(logFile))
      {
        data.Attachment0 = logFile;
      }
      // PostData gets this tags JSON, a fixed tag plus the application name, for the update after
      // the ticket is created. False marks a problem report; in the tests the translated part then
      // also carries the subject.
      var tags = "{\"tags\":[\"NKH+\",\"" + assistContext.Application + "\"]}";
      IsSendSuccessfully = await FreshdeskService.Instance.PostData(data, tags, false);
      callback.Processed();
      IsShowResult = true;
      IsCanSend = !IsSendSuccessfully;
    }

    /// <summary>
    /// The placeholder line is replaced with the translation by PostData, as the tests show. The
    /// serial line appears only when a licence is found. AppendLine ends each line with
    /// Environment.NewLine, the CRLF that OnSend turns into &lt;br/&gt;.
    /// </summary>
    private string ComposeDescription(IEllemexLicenseInfo licenseInfo)
    {
      var sb = new StringBuilder();
      sb.AppendLine("Original:");
      sb.AppendLine(System.Net.WebUtility.HtmlEncode(Subject));
      sb.AppendLine(System.Net.WebUtility.HtmlEncode(Message));
      sb.AppendLine("Translated:");
      sb.AppendLine("[ELLEMEX_AUTO_TRANSLATED_STRING]");
      sb.AppendLine();
      sb.AppendFormat("Product: {0}{1}", assistContext.Product, Environment.NewLine);
      if (licenseInfo != null)
      {
        sb.AppendFormat("Serial: {0}{1}", licenseInfo.SerialNo, Environment.NewLine);
      }
      sb.AppendFormat("{0} {1}{2}", assistContext.Application, assistContext.Version, Environment.NewLine);
      sb.AppendFormat("OSVersion: {0}{1}", Environment.OSVersion, Environment.NewLine);
      return sb.ToString();
    }

    /// <summary>
    /// Zips the logs of the application of the licensed product; null when the product has no
    /// licence or the application is unknown.
    /// </summary>
    internal static string CompressLog(string product, string application)
    {
      var licenseInfo = ReportIssueManager.Instance.GetEllemexLicenseInfo(product);
      var app = EllemexAppConstants.GetAllAppTags().FirstOrDefault(t => EllemexAppConstants.AreAppNameEqual(t.Name, application));
      // The licence supplies the product group id and the app tag supplies the formal name that
      // AppLogFetcher needs. CompressAppLogs can still return null, for example when the log
      // folder is missing.
      if (licenseInfo == null || app == null)
      {
        Logger.Warn(string.Format("No logs for {0} of {1}", application, product), tag);
        return null;
      }
      return AppLogFetcher.CompressAppLogs(app.FormalName, licenseInfo.ProductGroupId);
    }
  }
}
