using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using brataza.ReportIssue.Helper;

namespace brataza.ReportIssue.Screenshot
{
    /// <summary>
    /// Screenshots of the primary screen, kept as PNG files in the temp folder, where the feedback
    /// page also zips them.
    /// </summary>
    internal static class ScreenshotHelper
    {
        private const string tag = "ScreenshotHelper";

        public static string ScreenshotFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "EllemexKnowHowPLUS", "ScreenShots"); }
        }

        /// <summary>
        /// Saves the primary screen and returns the file's path, or null when it fails.
        /// </summary>
        public static string DoScreenshot()
        {
            try
            {
                Directory.CreateDirectory(ScreenshotFolder);
                string fileName = Path.Combine(ScreenshotFolder, "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
                Rectangle bounds = Screen.PrimaryScreen.Bounds;
                using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    }
                    bitmap.Save(fileName, ImageFormat.Png);
                }
                return fileName;
            }
            catch (Exception e)
            {
                Logger.Error("Can not take a screenshot " + e.ToString(), tag);
                return null;
            }
        }

        /// <summary>
        /// The newest screenshot, taking one when there is none yet.
        /// </summary>
        public static string DefaultScreenshot()
        {
            string newest = Directory.Exists(ScreenshotFolder)
                ? new DirectoryInfo(ScreenshotFolder).GetFiles("*.png").OrderByDescending(f => f.LastWriteTimeUtc).Select(f => f.FullName).FirstOrDefault()
                : null;
            return newest ?? DoScreenshot();
        }
    }
}
