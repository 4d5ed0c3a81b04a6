/*
 * Backs a feedback form and sends its contents as a ticket through FreshdeskService. Editing the
 * name, email, subject or message re-checks whether sending is allowed. On send, the view model
 * builds an HTML body from a separator-framed header, the HTML-encoded message and a system and
 * product footer. It zips the log and the screenshot as attachments and awaits the post. A local
 * property storage, loaded once by the static constructor, keeps the last form contents under one
 * key so a new instance can restore them. After a successful post, a one-second DispatcherTimer
 * counts down and then calls the callback's GoBack, and Unload stops that countdown at its next
 * tick.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Application = System.Windows.Application;
using brataza.ReportIssue.Helper;
using brataza.ReportIssue.Screenshot;
using brataza.ReportIssue.TechSupportServices;
using System.Windows.Media.Imaging;

namespace brataza.ReportIssue
{
  internal class FeedbackViewModel : ViewModelBase
  {
    /// <summary>
    /// Runs once before the first instance exists. It makes sure the shared storage exists, accepts
    /// FreshdeskData and is loaded before the constructor reads the cached form.
    /// </summary>
    static FeedbackViewModel()
    {
      if (LocalStorageManager.Instance == null)
      {
        LocalStorageManager.InitLocalStorageManager();
      }
      LocalStorageManager.Instance.LocalPropertyStorage.AddSupportedTypes(typeof(FreshdeskData));
      LocalStorageManager.Instance.LocalPropertyStorage.Load();
    }

    #region Data Bindings

    private string email;

    /// <summary>
    /// Email, Name, Subject and Message each call CheckIsCanSend on set, so IsCanSend follows every
    /// edit, including the values restored in the constructor.
    /// </summary>
    public string Email
    {
      get { return email; }
      set
      {
        email = value;
        CheckIsCanSend();
        OnPropertyChanged("Email");
      }
    }

    private string name;

    public string Name
    {
      get { return name; }
      set
      {
        name = value;
        CheckIsCanSend();
        OnPropertyChanged("Name");
      }
    }

    private string subject;

    public string Subject
    {
      get { return subject; }
      set
      {
        subject = value;
        CheckIsCanSend();
        OnPropertyChanged("Subject");
      }
    }

    private string message;

    public string Message
    {
      get { return message; }
      set
      {
        message = value;
        CheckIsCanSend();
        OnPropertyChanged("Message");
      }
    }

    private bool isCanSend;

    public bool IsCanSend
    {
      get { return isCanSend; }
      set
      {
        isCanSend = value;
        OnPropertyChanged("IsCanSend");
      }
    }

    private bool isShowResult;

    public bool IsShowResult
    {
      get { return isShowResult; }
      set
      {
        isShowResult = value;
        OnPropertyChanged("IsShowResult");
      }
    }

    /// <summary>
    /// Starts true and keeps that value until OnSendFeedback stores the real result of the post.
    /// </summary>
    private bool isSendSuccessfully = true;

    public bool IsSendSuccessfully
    {
      get { return isSendSuccessfully; }
      set
      {
        isSendSuccessfully = value;
        OnPropertyChanged("IsSendSuccessfully");
      }
    }

    /// <summary>
    /// count holds the remaining seconds. StartCountDown shows 5, and each tick lowers and shows
    /// it: 4, 3, 2, 1, 0. The tick after 0 resets count to 5 and navigates back, so GoBack comes
    /// about six seconds after the start.
    /// </summary>
    private int count = 5;
    private string countdownMessage = string.Empty;
    private DispatcherTimer countdownTimer;

    public string CountdownMessage
    {
      get { return countdownMessage; }
      set
      {
        countdownMessage = value;
        OnPropertyChanged("CountdownMessage");
      }
    }

    private string standinEmail;
    private bool isStandinEmailEnabled = false;
    private string standinEmailTemp;

    private string logFile;

    public string LogFile
    {
      get { return logFile; }
      set
      {
        logFile = value;
        OnPropertyChanged("LogFile");
      }
    }

    /// <summary>
    /// Full path of the context's attachment, while LogFile keeps only the file name for display.
    /// </summary>
    public string LogFilePath { get; private set; }

    /// <summary>
    /// The setter raises ScreenshotImage rather than ScreenshotPath, so bindings re-read the image
    /// from the new file.
    /// </summary>
    private string screenshotPath;

    public string ScreenshotPath
    {
      get { return screenshotPath; }
      set
      {
        screenshotPath = value;
        OnPropertyChanged("ScreenshotImage");
      }
    }

    /// <summary>
    /// Reads the whole file into memory and decodes it with OnLoad, so the stream can be disposed
    /// at once and the file is not held open. Freeze makes the bitmap usable from other threads.
    /// </summary>
    public ImageSource ScreenshotImage
    {
      get
      {
        using (var memoryStream = new MemoryStream(File.ReadAllBytes(ScreenshotPath)))
        {
          var image = new BitmapImage();
          image.BeginInit();
          image.CacheOption = BitmapCacheOption.OnLoad;
          image.StreamSource = memoryStream;
          image.EndInit();
          image.Freeze();

          return image;
        }
      }
    }

    /// <summary>
    /// Turning this off moves the current address into standinEmailTemp and clears StandinEmail;
    /// turning it on puts the saved address back. Both paths also raise HasStandinEmail through the
    /// StandinEmail setter.
    /// </summary>
    public bool IsStandinEmailEnabled
    {
      get { return isStandinEmailEnabled; }
      set
      {
        isStandinEmailEnabled = value;
        OnPropertyChanged("IsStandinEmailEnabled");
        OnPropertyChanged("HasStandinEmail");

        if (!isStandinEmailEnabled)
        {
          standinEmailTemp = StandinEmail;
          StandinEmail = null;
        }
        else
        {
          StandinEmail = standinEmailTemp;
        }
      }
    }

    public string StandinEmail
    {
      get { return standinEmail; }
      set
      {
        standinEmail = value;
        OnPropertyChanged("StandinEmail");
        OnPropertyChanged("HasStandinEmail");
      }
    }

    /// <summary>
    /// True only when the option is enabled and the address has non-whitespace text. OnSendFeedback
    /// then copies the address into ccEmails.
    /// </summary>
    public bool HasStandinEmail
    {
      get
      {
        return !Commons.IsNullOrWhiteSpace(standinEmail) && isStandinEmailEnabled;
      }
    }

    public ICommand SendFeedbackCommand { get; private set; }

    /// <summary>
    /// Each read builds a new command. A capture replaces ScreenshotPath only when the returned
    /// file exists, so a failed capture keeps the previous image.
    /// </summary>
    public ICommand ScreenshotCommand
    {
      get
      {
        return new GenericCommand() { ExecuteCallback = new Action<object>((parameter) =>
        {
          var fileName = ScreenshotHelper.DoScreenshot();
          if (File.Exists(fileName))
          {
            ScreenshotPath = fileName;
          }
        })
        };
      }
    }

    #endregion Data Bindings

    #region Feedback Info

    private readonly string REG_PATH_WINDOWSNT = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
    private readonly string REG_KEY_PRODUCTNAME = "ProductName";
    private readonly string REG_KEY_RELEASEID = "ReleaseId";
    private readonly string REG_KEY_CSDVERSION = "CSDVersion";
    private readonly string REG_KEY_CSDBUILDNUMBER = "CSDBuildNumber";
    private readonly string FORMAT_SECTION_SEPARATOR = "----------------------------------------------------------------------------------------------";

    /// <summary>
    /// Read in the constructor from the application resource "feedbackSucceeded" and used as a
    /// format string, with the remaining seconds as {0}.
    /// </summary>
    private string FORMAT_COUNTDOWNMESSAGE;

    #endregion Feedback Info

    private const string noProduct = "No Product";
    private const string contextPath = "General";
    /// <summary>
    /// Key under which the form contents are cached in local property storage between sessions.
    /// </summary>
    private const string feedbackStorageKey = @"feedback.info";

    private IAssistContext assistContext;
    private IContextAssistCallback _contextAssistCallback;
    private string ellemexApplication;

    private bool isUnloaded;

    /// <summary>
    /// Both arguments are required. Cached values go through the property setters, so
    /// CheckIsCanSend and change notifications run for them. The timer is created here but starts
    /// only after a successful send.
    /// </summary>
    public FeedbackViewModel(IAssistContext assistContext, IContextAssistCallback callback)
    {
      if (assistContext == null)
      {
        throw new ArgumentNullException("assistContext");
      }
      if (callback == null)
      {
        throw new ArgumentNullException("callback");
      }
      this.assistContext = assistContext;
      _contextAssistCallback = callback;

      SendFeedbackCommand = new GenericCommand(OnSendFeedback, (obj) => { return true; });
      countdownTimer = new DispatcherTimer();
      countdownTimer.Interval = TimeSpan.FromSeconds(1);
      countdownTimer.Tick += Timer_Tick;
      var feedBackCache = LoadFeedBackCache();
      if (!Commons.IsNull(feedBackCache))
      {
        Name = feedBackCache.Name;
        Email = feedBackCache.Email;
        Subject = feedBackCache.Subject;
        Message = feedBackCache.Description;
      }
      FORMAT_COUNTDOWNMESSAGE = Application.Current.FindResource("feedbackSucceeded") as string;
      ScreenshotPath = ScreenshotHelper.DefaultScreenshot();

      // When the context supplies an attachment, OnSendFeedback zips that file as the log instead
      // of collecting one through ReportIssueViewModel.CompressLog.
      if (assistContext.AttachmentPath != null)
      {
        LogFilePath = assistContext.AttachmentPath;
        LogFile = Path.GetFileName(assistContext.AttachmentPath);
      }

      ellemexApplication = assistContext.Application;
    }

    /// <summary>
    /// Ticks every second after StartCountDown. Once the view is unloaded, the timer stops and
    /// detaches without navigating. Otherwise each tick shows one second less until count is 0. The
    /// next tick resets count, detaches and calls GoBack once, clearing the callback so no later
    /// tick can navigate again.
    /// </summary>
    private void Timer_Tick(object sender, EventArgs e)
    {
      if (isUnloaded == true)
      {
        countdownTimer.Stop();
        countdownTimer.Tick -= Timer_Tick;
        return;
      }
      if (count == 0)
      {
        countdownTimer.Stop();
        count = 5;
        countdownTimer.Tick -= Timer_Tick;
        if (_contextAssistCallback != null)
        {
          _contextAssistCallback.GoBack();
          _contextAssistCallback = null;
        }
      }
      else
      {
        count--;
        CountdownMessage = string.Format(FORMAT_COUNTDOWNMESSAGE, count);
      }
    }

    private void StartCountDown()
    {
      CountdownMessage = string.Format(FORMAT_COUNTDOWNMESSAGE, count);
      countdownTimer.Start();
    }

    /// <summary>
    /// Only sets a flag; the countdown sees it at its next tick and stops there.
    /// </summary>
    internal void Unload()
    {
      isUnloaded = true;
    }

    private bool isInProgress = false;

    public bool IsInProgress
    {
      get { return isInProgress; }
      set
      {
        isInProgress = value;
        OnPropertyChanged("IsInProgress");
      }
    }

    /// <summary>
    /// Returns early, changing nothing, when the context or its application is missing. Otherwise
    /// it reports Processing, hides the result, disables sending, builds the body and attachments,
    /// awaits the post and reports Processed. On success, the cache is cleared through
    /// ClearExceptNameAndEmail and the countdown starts. On failure, the plain message is also
    /// cached as Description and sending is re-enabled for a retry.
    /// </summary>
    private async void OnSendFeedback(object obj)
    {
      if (assistContext == null)
      {
        return;
      }

      Logger.Debug(string.Format("Context path is: \"{0}\", App name is \"{1}\", App version is \"{2}\"", assistContext.ContextPath, assistContext.Application, assistContext.Version), "general.rs");
      if (Commons.IsNull(assistContext.Application))
      {
        return;
      }
      var header = this.ComposeHeader();
      _contextAssistCallback.Processing();
      IsShowResult = false;
      IsCanSend = false;
      // The fixed zip name "screenshot" means every send overwrites the previous screenshot.zip in
      // the temp folder.
      var screenshotZipFile = CompressFile(ScreenshotPath, "screenshot");
      // The message is HTML-encoded before the whitespace replacement below, so typed markup shows
      // as text and the inserted <br/> and &nbsp; are the only markup.
      var content = this.ComposeContent(System.Net.WebUtility.HtmlEncode(Message));
      var footer = this.ComposeFooter();
      var strOriginalMessage = Message;
      var messageBody = header + content + footer;
      if (messageBody != null)
      {
        // The body is sent as HTML: line breaks become <br/> and spaces become &nbsp; so the
        // section layout survives.
        messageBody = messageBody.Replace("\r\n", "<br/>");
        messageBody = messageBody.Replace(" ", "&nbsp;");
      }
      // For example, ContextPath "Print" with Product "X" gives "[X]Print". A product equal to "No
      // Product" leaves the path unchanged.
      var strSubject = assistContext.ContextPath;
      if (!string.IsNullOrEmpty(assistContext.Product) && assistContext.Product != noProduct)
      {
        strSubject = "[" + assistContext.Product + "]" + strSubject;
      }
      var feedbackInfo = new FreshdeskData()
      {
        Name = name,
        Email = Email,
        Subject = strSubject,
        OriginalMessage = strOriginalMessage,
        Description = messageBody,
        GroupId = FreshdeskService.desktopFeedbackGroupId,
        Status = "2",
        Priority = "1"
      };
      if (HasStandinEmail)
      {
        feedbackInfo.ccEmails = standinEmail;
      }
      // The log comes from the context's attachment path if set, otherwise from a log collected
      // for the product and application. Either way it is attached only when the zip file exists.
      string logFileCompressFile = null;
      if(!string.IsNullOrEmpty(assistContext.AttachmentPath))
      {
        logFileCompressFile = CompressFile(assistContext.AttachmentPath, assistContext.Application);
      }
      else if(!string.IsNullOrEmpty(assistContext.Product) && !string.IsNullOrEmpty(assistContext.Application))
      {
        logFileCompressFile = ReportIssueViewModel.CompressLog(assistContext.Product, assistContext.Application);
      }
      if(logFileCompressFile!= null && File.Exists(logFileCompressFile))
      {
        feedbackInfo.Attachment0 = logFileCompressFile;
      }
      if (screenshotZipFile != null && File.Exists(screenshotZipFile))
      {
        feedbackInfo.Attachment1 = screenshotZipFile;
      }
      // The first tag is always sent. A non-empty application name adds a second one; for example,
      // "Editor" gives {"tags":["NKH+","Editor"]}.
      var strTags = "{\"tags\":[\"NKH+\"]}";
      if (!string.IsNullOrEmpty(assistContext.Application))
      {
        strTags = "{\"tags\":[\"NKH+\",\"" + assistContext.Application + "\"]}";
      }
      
      // Category is set only when FreshdeskService maps the application to a non-blank value.
      var category = FreshdeskService.Application2Catagory(ellemexApplication);
      if (!Commons.IsNullOrWhiteSpace(category))
      {
        feedbackInfo.Category = category;
      }
      var result = await FreshdeskService.Instance.PostData(feedbackInfo, strTags, true);
      IsSendSuccessfully = result;
      _contextAssistCallback.Processed();
      IsShowResult = true;
      if (IsSendSuccessfully)
      {
        feedbackInfo.ClearExceptNameAndEmail();
        SaveFeedBackCache(feedbackInfo);
        StartCountDown();
        SendGATrackingAfterSendingSuccess();
      }
      else
      {
        feedbackInfo.ClearExceptNameAndEmail();
        feedbackInfo.Description = Message;
        SaveFeedBackCache(feedbackInfo);
        IsCanSend = true;
      }
    }

    /// <summary>
    /// Returns null when nothing is stored or the stored value is not a FreshdeskData; the
    /// constructor treats both as no cache.
    /// </summary>
    private static FreshdeskData LoadFeedBackCache()
    {
      return LocalStorageManager.Instance.LocalPropertyStorage.Get(feedbackStorageKey) as FreshdeskData;
    }

    /// <summary>
    /// Saves to disk right away, after every send whether it succeeded or not.
    /// </summary>
    private static void SaveFeedBackCache(FreshdeskData feedbackInfo)
    {
      LocalStorageManager.Instance.LocalPropertyStorage.Store(feedbackStorageKey, feedbackInfo);
      LocalStorageManager.Instance.LocalPropertyStorage.Save();
    }

    /// <summary>
    /// Subject is not required. A name, email or message that is empty or only whitespace keeps
    /// sending disabled.
    /// </summary>
    private void CheckIsCanSend()
    {
      this.IsCanSend = !string.IsNullOrEmpty(Name?.Trim()) && !string.IsNullOrEmpty(Email?.Trim())
                    && !string.IsNullOrEmpty(Message?.Trim());
    }

    /// <summary>
    /// Produces a separator, the context path and another separator, each on its own line. The
    /// later &lt;br/&gt; and &amp;nbsp; replacement keeps this layout in HTML.
    /// </summary>
    private string ComposeHeader()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(this.FORMAT_SECTION_SEPARATOR);
      sb.AppendLine(assistContext.ContextPath);
      sb.AppendLine(this.FORMAT_SECTION_SEPARATOR);

      return sb.ToString();
    }

    /// <summary>
    /// The encoded message goes under "Original:". The "Translated:" section holds only a fixed
    /// placeholder line.
    /// </summary>
    private string ComposeContent(string originalMessage)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendFormat("Original:");
      sb.AppendLine();
      sb.AppendLine(originalMessage);
      sb.AppendLine(this.FORMAT_SECTION_SEPARATOR);
      sb.AppendFormat("Translated:");
      sb.AppendLine();
      sb.AppendLine("[ELLEMEX_AUTO_TRANSLATED_STRING]");
      sb.AppendLine();

      return sb.ToString();
    }

    /// <summary>
    /// OS details come from the Windows NT CurrentVersion registry key. When ProductName is
    /// present, ReleaseId is preferred, with CSDVersion and CSDBuildNumber as fallbacks. Without
    /// ProductName, Environment.OSVersion and the runtime version are used instead. Product and
    /// Serial lines appear only for a real product; Serial also needs license info. The application
    /// name and version always close the footer.
    /// </summary>
    private string ComposeFooter()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(this.FORMAT_SECTION_SEPARATOR);
      sb.AppendFormat("MachineName: {0}{1}", Environment.MachineName, Environment.NewLine);
      var productName = Commons.GetRegistryValue<string>(Registry.LocalMachine, REG_PATH_WINDOWSNT, REG_KEY_PRODUCTNAME);
      if (!string.IsNullOrEmpty(productName))
      {
        sb.AppendFormat("Edition: {0}{1}", productName, Environment.NewLine);
        var releaseId = Commons.GetRegistryValue<string>(Registry.LocalMachine, REG_PATH_WINDOWSNT, REG_KEY_RELEASEID);
        if (!string.IsNullOrEmpty(releaseId))
        {
          sb.AppendFormat("Version: {0}{1}", releaseId, Environment.NewLine);
        }
        else
        {
          var servicePack = Commons.GetRegistryValue<string>(Registry.LocalMachine, REG_PATH_WINDOWSNT, REG_KEY_CSDVERSION);
          var buildNumber = Commons.GetRegistryValue<string>(Registry.LocalMachine, REG_PATH_WINDOWSNT, REG_KEY_CSDBUILDNUMBER);
          if (!string.IsNullOrEmpty(servicePack))
          {
            sb.AppendFormat("Version: {0}{1}", servicePack, Environment.NewLine);
          }
          if (!string.IsNullOrEmpty(buildNumber))
          {
            sb.AppendFormat("Build number: {0}{1}", buildNumber, Environment.NewLine);
          }
        }
      }
      else
      {
        sb.AppendFormat("OSVersion: {0}{1}", Environment.OSVersion, Environment.NewLine);
        sb.AppendFormat("Version: {0}{1}", Environment.Version, Environment.NewLine);
      }
      if (!string.IsNullOrWhiteSpace(assistContext.Product) && assistContext.Product != noProduct)
      {
        sb.AppendFormat("Product: {0}{1}", assistContext.Product, Environment.NewLine);
        var licenseInfo = ReportIssueManager.Instance.GetEllemexLicenseInfo(assistContext.Product);
        if (licenseInfo != null)
        {
          sb.AppendFormat("Serial: {0}{1}", licenseInfo.SerialNo, Environment.NewLine);
        }
      }
      sb.AppendFormat("{0} {1}{2}", assistContext.Application, assistContext.Version, Environment.NewLine);
      sb.AppendLine(this.FORMAT_SECTION_SEPARATOR);

      return sb.ToString();
    }

    /// <summary>
    /// Writes a zip holding one entry, named after the source file, as zipName.zip under
    /// EllemexKnowHowPLUS\ScreenShots in the temp folder, replacing any existing zip. The source is
    /// opened with FileShare.ReadWrite so a file another process is still writing can be read.
    /// Returns null for an empty path or, after logging, on any exception; callers then skip the
    /// attachment.
    /// </summary>
    private static string CompressFile(string file, string zipName)
    {
      if (string.IsNullOrEmpty(file))
      {
        return null;
      }
      var zipFileDirectory = Path.Combine(Path.Combine(Path.GetTempPath(), "EllemexKnowHowPLUS\\ScreenShots"), zipName + ".zip");
      try
      {
        if (File.Exists(zipFileDirectory))
        {
          File.Delete(zipFileDirectory);
        }
        using (FileStream zipToOpen = new FileStream(zipFileDirectory, FileMode.Create))
        {
          using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
          {
            var entryName = Path.GetFileName(file);
            var readmeEntry = archive.CreateEntry(entryName);
            using (StreamWriter writer = new StreamWriter(readmeEntry.Open()))
            {
              using (FileStream fStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
              {
                fStream.CopyTo(writer.BaseStream);
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        Logger.Error("Can not compress file", "general.rs");
        Logger.Error(e.ToString(), "general.rs");
        return null;
      }

      return zipFileDirectory;
    }

    /// <summary>
    /// Sends three events for levels 1 to 3. The first event's label depends on whether Product
    /// equals "No Product".
    /// </summary>
    private void SendGATrackingAfterSendingSuccess()
    {
      var guideType = assistContext.Product == noProduct ? "Not LiveGuide" : "LiveGuide";
      GoogleAnalyticsHelper.SendEventAsync(assistContext.Product, "Level1", GAAction.GetNO1Action(assistContext), guideType, 1, 0);
      GoogleAnalyticsHelper.SendEventAsync(assistContext.Product, "Level2", GAAction.GetNO4Action(assistContext), "Feedback", 1, 0);
      GoogleAnalyticsHelper.SendEventAsync(assistContext.Product, "Level3", GAAction.GetNO6Action(assistContext), "Feedback", 1, 0);
    }

  }
}
