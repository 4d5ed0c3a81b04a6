/*
 * ReportIssueManager wraps untyped objects from the host in typed wrappers and creates the
 * report-issue and feedback pages. SetProperties or SetProperties2 must run first. They set the
 * logger, license source and other services, and merge the language and shared dictionaries into
 * the application resources that the pages and FindStringResource read. SetSingleInstance
 * publishes the object as Instance, which the feedback footer uses for license lookups. In the
 * non-live-guide case, the page shown depends on which licenses are found.
 */
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

using Microsoft.Win32;
using IContextAssistCallback = brataza.ReportIssue.IContextAssistCallback;
using System.Windows;
using brataza.ReportIssue.Helper;
using brataza.ReportIssue.TechSupportServices;
using System;

namespace brataza.ReportIssue
{
  /// <summary>
  /// Built by FromString from each key of the host's product list, with Applications filled from
  /// the paired value.
  /// </summary>
  public class SupportedProduct
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public IEnumerable<string> IdGroup { get; set; }
    public IEnumerable<string> Applications { get; set; }
  }

  public class ReportIssueManager : IReportIssueManager
  {
    /// <summary>
    /// Caches the last license lookup, which is reused only while its ProductName matches the
    /// requested product.
    /// </summary>
    private IEllemexLicenseInfo _ellemexLicensseInfo;
    public static ReportIssueManager Instance { get; private set; }

    public IAppLogger AppLogger { get; private set; }

    public IPropertyStorage AppStorage { get; private set; }

    public CultureInfo SystemCulture { get; private set; }

    public IGATracer GATracer { get; private set; }

    public IEllemexLicense EllemexLicense { get; private set; }

    public IEllemexUpdate EllemexUpdate { get; private set; }

    private string tag = "ReportIssueManager";

    public string FindStringResource(string resourceName)
    {
      return Application.Current.FindResource(resourceName) as string;
    }

    /// <summary>
    /// The first call wins; later calls never replace Instance.
    /// </summary>
    public void SetSingleInstance()
    {
      if (Instance == null)
      {
        Instance = this;
      }
    }

    /// <summary>
    /// Returns null when LicenseDetector reports no license. Otherwise it queries again only for a
    /// new product name. If that query throws, the error is logged and whatever was cached before
    /// is returned.
    /// </summary>
    internal IEllemexLicenseInfo GetEllemexLicenseInfo(string productName=null)
    {
      if(!LicenseDetector.IsLicenseAvailable(productName))
      {
        return null;
      }
      if (_ellemexLicensseInfo == null || _ellemexLicensseInfo.ProductName != productName)
      {
        try
        {
          _ellemexLicensseInfo = EllemexLicense.GetInformation(productName);
        }
        catch (Exception e)
        {
          AppLogger.Error("Can not get license info", tag);
          AppLogger.Error(e.ToString(), tag);
        }
      }
      return _ellemexLicensseInfo;
    }

    /// <summary>
    /// Any other page, including null, maps to None.
    /// </summary>
    public ReportIssueType GetPageType(Page page)
    {
      if (page is ReportIssuePage)
      {
        return ReportIssueType.LiveGuide;
      }
      else if (page is FeedbackPage)
      {
        return ReportIssueType.FeedBack;
      }
      else
      {
        return ReportIssueType.None;
      }
    }

    /// <summary>
    /// AppLogger must be assigned before LoadLanguage, which logs through it. The language
    /// dictionary is merged before the shared dictionary.
    /// </summary>
    public void SetProperties(object appStorage, object appLogger, CultureInfo systemCulture, object gaTracer, object ellemexLicense)
    {
      AppStorage = new AppPropStorageWrapper(appStorage);
      AppLogger = new AppLoggerWrapper(appLogger);
      SystemCulture = systemCulture;
      GATracer = new GATracerWrapper(gaTracer);
      EllemexLicense = new EllemexLicenseWrapper(ellemexLicense);
      LoadLanguage();
      LoadDictionaryResouce();
    }

    /// <summary>
    /// A null context or callback is passed on as a null wrapper rather than rejected here.
    /// </summary>
    public Page SendFeedback(object assistContext, object callback)
    {
      AssistContextWrapper assistContextWrapper = null;
      if (assistContext != null)
      {
        assistContextWrapper = new AssistContextWrapper(assistContext);
      }
      ContextAssistCallbackWrapper callbackWrapper = null;
      if (callback != null)
      {
        callbackWrapper = new ContextAssistCallbackWrapper(callback);
      }

      return new FeedbackPage(assistContextWrapper, callbackWrapper);
    }

    /// <summary>
    /// Does nothing when the page is not a FeedbackPage.
    /// </summary>
    public void FeedbackInit4Loaded(Page page, object assistContext, object callback)
    {
      var feedbackPage = page as FeedbackPage;
      if(feedbackPage != null)
      {
        var assistContextWrapper = new AssistContextWrapper(assistContext);
        var callbackWrapper = new ContextAssistCallbackWrapper(callback);
        feedbackPage.Init4Loaded(assistContextWrapper, callbackWrapper);
      }
    }

    public Page ReportIssue4LiveGuide(object assistContext, object callback)
    {
      var assistContextWrapper = new AssistContextWrapper(assistContext);
      var callbackWrapper = new ContextAssistCallbackWrapper(callback);

      return new ReportIssuePage(assistContextWrapper, callbackWrapper);
    }

    /// <summary>
    /// With no licenses at all, the install page is shown. Otherwise, supported group ids that
    /// match a license's ProductGroupId string go to the no-live-guide page; if none match, the
    /// legacy page is returned. For example, ids {"10","20"} with a license in group 20 give a page
    /// for "20", while licenses only in group 30 give the legacy page.
    /// </summary>
    public Page ReportIssue4NonLiveGuide(object callback, IEnumerable<string> supportedProductGroupIds, IEnumerable<KeyValuePair<string, IEnumerable<string>>> supportedProductApplications)
    {
      var callbackWrapper = new ContextAssistCallbackWrapper(callback);
      var supportedProductWithApplications = GetSupportedProductApplications(supportedProductApplications);

      var ellemexLicenseInfos = GetEllemexLicenseList();
      if (ellemexLicenseInfos == null || !ellemexLicenseInfos.Any())
      {
        return new ReportIssueNoInstallPage(callbackWrapper, supportedProductGroupIds, supportedProductWithApplications);
      }
      var licensedProductIds = supportedProductGroupIds.Where(id => ellemexLicenseInfos.Any(info => info.ProductGroupId.ToString() == id));
      if (licensedProductIds != null && licensedProductIds.Any())
      {
        return new ReportIssueNoLiveGuidePage(callbackWrapper, licensedProductIds);
      }
      else
      {
        if (ellemexLicenseInfos != null && ellemexLicenseInfos.Any())
        {
          return new ReportIssueLegacyPage();
        }
        else
        {
          return new ReportIssueNoInstallPage(callbackWrapper, supportedProductGroupIds, supportedProductWithApplications);
        }
      }
    }

    /// <summary>
    /// Returns null both when no license is available and when the list call throws.
    /// </summary>
    public IEnumerable<IEllemexLicenseInfo> GetEllemexLicenseList()
    {
      if (!LicenseDetector.IsLicenseAvailable(null))
      {
        return null;
      }
      try
      {
        return EllemexLicense.GetInformationList();

      }
      catch (Exception e)
      {
        Logger.Error("Can not get ellemex license list " + e.ToString(), tag);

        return null;
      }
    }

    /// <summary>
    /// Uses the first two letters of the UI culture, so de-DE loads Langs/de.xaml. Portuguese keeps
    /// its full name, such as pt-BR. zh-CN maps to zh-Hans and every other zh culture to zh-Hant.
    /// </summary>
    private void LoadLanguage()
    {
      var culture = CultureInfo.CurrentUICulture;
      AppLogger.Debug("Current Language Name " + culture.Name, tag);
      var langName = culture.Name.Substring(0, 2);
      if (langName == "pt")
      {
        langName = culture.Name;
      }
      else if (langName == "zh")
      {
        if (culture.Name == "zh-CN")
        {
          langName = "zh-Hans";
        }
        else
        {
          langName = "zh-Hant";
        }
      }
      var resouceDictionary = LoadLanguageResouceSafe(langName);
      if (resouceDictionary != null)
      {
        Application.Current.Resources.MergedDictionaries.Add(resouceDictionary);
      }
    }

    /// <summary>
    /// Returns null only when both the requested language and English fail to load; LoadLanguage
    /// then merges nothing.
    /// </summary>
    private ResourceDictionary LoadLanguageResouceSafe(string langName)
    {
      ResourceDictionary resourceDictionary = null;
      try
      {
        resourceDictionary = Application.LoadComponent(new System.Uri("/ReportIssue;component/Langs/" + langName + ".xaml", System.UriKind.Relative)) as ResourceDictionary;
      }
      catch (System.Exception exception)
      {
        AppLogger.Error("Can not load language resource, " + exception, tag);
        try
        {
          //если ресурс не подгружается, выведем на английском
          resourceDictionary = Application.LoadComponent(new System.Uri("/ReportIssue;component/Langs/en.xaml", System.UriKind.Relative)) as ResourceDictionary;
        }
        catch (System.Exception exObserved)
        {
          AppLogger.Error("Can not load default language resource, " + exObserved, tag);
        }
      }
      return resourceDictionary;
    }

    /// <summary>
    /// Unlike the language load, exceptions here are not caught and reach the caller of
    /// SetProperties.
    /// </summary>
    private void LoadDictionaryResouce()
    {
      ResourceDictionary resourceDictionary = null;
      resourceDictionary = Application.LoadComponent(new System.Uri("/ReportIssue;component/Dictionary.xaml", System.UriKind.Relative)) as ResourceDictionary;
      Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
    }

    /// <summary>
    /// Returns null for null or empty input. Keys that FromString does not turn into a product are
    /// skipped, and a null value leaves Applications unset.
    /// </summary>
    private static IEnumerable<SupportedProduct> GetSupportedProductApplications(IEnumerable<KeyValuePair<string, IEnumerable<string>>> supportedProductApplications)
    {
      if (supportedProductApplications==null || !supportedProductApplications.Any())
      {
        return null;
      }
      List<SupportedProduct> supportedProduct = new List<SupportedProduct>();
      foreach(var productApps in supportedProductApplications)
      {
        SupportedProduct product = productApps.Key.FromString<SupportedProduct>();
        if (product != null)
        {
          if (productApps.Value != null)
          {
            product.Applications = new List<string>(productApps.Value);
          }
          supportedProduct.Add(product);
        }
      }

      return supportedProduct;
    }

    /// <summary>
    /// Does the same as SetProperties and also wraps the update service.
    /// </summary>
    public void SetProperties2(object appStorage, object appLogger, System.Globalization.CultureInfo systemCulture, object gaTracer, object ellemexLicense, object ellemexUpdate)
    {
      AppStorage = new AppPropStorageWrapper(appStorage);
      AppLogger = new AppLoggerWrapper(appLogger);
      SystemCulture = systemCulture;
      GATracer = new GATracerWrapper(gaTracer);
      EllemexLicense = new EllemexLicenseWrapper(ellemexLicense);
      EllemexUpdate = new EllemexUpdateWrapper(ellemexUpdate);

      LoadLanguage();
      LoadDictionaryResouce();
    }
  }
}
