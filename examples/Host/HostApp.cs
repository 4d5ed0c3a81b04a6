// The start: a minimal stand-in for the KnowHow PLUS host program. It does what the host does for
// the plug-in and no more: creates ReportIssueManager, hands it small host objects and shows the
// page it returns. Runs on Windows.
//   ReportIssueHost.exe               the feedback page
//   ReportIssueHost.exe liveguide     the problem report for a LiveGuide context
//   ReportIssueHost.exe nonliveguide  the page for reports outside LiveGuide
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace brataza.ReportIssue.Host
{
  public class HostApp : Application
  {
    /// <summary>
    /// WPF creates its windows and pages only on a single-threaded apartment thread, so without
    /// this attribute Run fails.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
      // The arguments are read again in OnStartup from e.Args, so Main does nothing with them.
      new HostApp().Run();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      var window = new NavigationWindow { Title = "KnowHow PLUS", Width = 640, Height = 800 };
      var manager = new ReportIssueManager();
      // The pages read ReportIssueManager.Instance, so the manager is set up before any page is
      // asked for.
      manager.SetSingleInstance();
      manager.SetProperties(new MemoryStorage(), new ConsoleLogger(), CultureInfo.CurrentUICulture, new LoggingTracer(), new NoLicense());

      var callback = new Callback(window);
      var context = new Context
      {
        ContextPath = "General",
        Application = "Ellemex Burning ROM",
        Version = "22.0.1",
        Product = "No Product"
      };
      // With no argument this is null, which falls through to the feedback page. An unknown word
      // also falls through to it.
      string mode = e.Args.FirstOrDefault();
      Page page;
      if (mode == "liveguide")
      {
        page = manager.ReportIssue4LiveGuide(context, callback);
      }
      else if (mode == "nonliveguide")
      {
        // The key describes one product as Id, Name and IdGroup parts. The value lists that
        // product's application names. The ids passed below are the ones in IdGroup.
        var supportedProducts = new[]
        {
          new KeyValuePair<string, IEnumerable<string>>("Id=1036;Name=Ellemex 2020 Platinum;IdGroup=1035,1036,1037",
            new[] { "Ellemex Burning ROM", "Ellemex Recode", "Ellemex Video" })
        };
        page = manager.ReportIssue4NonLiveGuide(callback, new[] { "1035", "1036", "1037" }, supportedProducts);
      }
      else
      {
        page = manager.SendFeedback(context, callback);
      }
      window.Navigate(page);
      window.Show();
    }
  }

  public class Context : IAssistContext
  {
    public string ContextPath { get; set; }
    public string Application { get; set; }
    public string Version { get; set; }
    public string Product { get; set; }
    public string AttachmentPath { get; set; }
  }

  public class Callback : IContextAssistCallback
  {
    private readonly NavigationWindow window;

    public Callback(NavigationWindow window)
    {
      this.window = window;
    }

    public void GoBack()
    {
      // When the page is the first in the journal, going back closes the window. With the default
      // shutdown mode, that ends the program.
      if (window.CanGoBack)
      {
        window.GoBack();
      }
      else
      {
        window.Close();
      }
    }

    public void Processing()
    {
      Console.WriteLine("Sending...");
    }

    public void Processed()
    {
      Console.WriteLine("Sent.");
    }
  }

  public class ConsoleLogger : IAppLogger
  {
    public void Debug(string content, string tag) { Console.WriteLine("DEBUG [" + tag + "] " + content); }
    public void Error(string content, string tag) { Console.WriteLine("ERROR [" + tag + "] " + content); }
    public void Log(string content, string tag) { Console.WriteLine("LOG [" + tag + "] " + content); }
    public void Tedius(string content, string tag) { Console.WriteLine("TEDIUS [" + tag + "] " + content); }
    public void Warn(string content, string tag) { Console.WriteLine("WARN [" + tag + "] " + content); }
  }

  public class MemoryStorage : IPropertyStorage
  {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    /// <summary>
    /// Values live only for the process. Nothing is serialized, so supported types are ignored and
    /// Load and Save do nothing.
    /// </summary>
    public void AddSupportedTypes(params Type[] types) { }
    public void Delete(string key) { values.Remove(key); }
    /// <summary>
    /// A missing key gives null, as in FilePropertyStorage.
    /// </summary>
    public object Get(string key) { return values.TryGetValue(key, out object value) ? value : null; }
    public void Load() { }
    public void Save() { }
    public void Store(string key, object value) { values[key] = value; }
  }

  public class LoggingTracer : IGATracer
  {
    public void SendEvent(string product, string category, string action, string label, int value, int nonInteraction)
    {
      Console.WriteLine("EVENT " + string.Join(" | ", product, category, action, label, value, nonInteraction));
    }
  }

  /// <summary>
  /// A licence service that finds no licences.
  /// </summary>
  public class NoLicense : IEllemexLicense
  {
    /// <summary>
    /// Every product reads as unlicensed: null here, and an empty list below.
    /// </summary>
    public IEllemexLicenseInfo GetInformation(string productName) { return null; }
    public IEnumerable<IEllemexLicenseInfo> GetInformationList() { return Enumerable.Empty<IEllemexLicenseInfo>(); }
  }
}
