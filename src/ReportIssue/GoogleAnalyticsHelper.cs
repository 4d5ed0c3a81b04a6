using System;
using System.Threading.Tasks;
using brataza.ReportIssue.Helper;

namespace brataza.ReportIssue
{
  /// <summary>
  /// Sends analytics events through the host's tracer.
  /// </summary>
  internal static class GoogleAnalyticsHelper
  {
    private const string tag = "GoogleAnalyticsHelper";

    public static Task SendEventAsync(string product, string category, string action, string label, int value, int nonInteraction)
    {
      return Task.Run(() =>
      {
        try
        {
          ReportIssueManager.Instance.GATracer.SendEvent(product, category, action, label, value, nonInteraction);
        }
        catch (Exception e)
        {
          Logger.Error("Can not send event " + e.ToString(), tag);
        }
      });
    }
  }

  /// <summary>
  /// The action texts of the analytics events, built from the assist context.
  /// </summary>
  internal static class GAAction
  {
    public static string GetNO1Action(IAssistContext context)
    {
      return context.Application;
    }

    public static string GetNO4Action(IAssistContext context)
    {
      return context.ContextPath;
    }

    public static string GetNO6Action(IAssistContext context)
    {
      return context.Application + " " + context.Version;
    }
  }
}
