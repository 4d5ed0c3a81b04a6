/*
 * Checks that a screenshot is saved as a PNG in the screenshot folder at the primary screen's
 * size, and that DefaultScreenshot then returns that same file.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using brataza.ReportIssue.Screenshot;
using Xunit;

namespace ReportIssue.Tests
{
    public class ScreenshotTests
    {
        [Fact]
        public void ScreenshotIsAPngOfTheScreenAndBecomesTheDefault()
        {
            string file = ScreenshotHelper.DoScreenshot();

            Assert.Equal(ScreenshotHelper.ScreenshotFolder, Path.GetDirectoryName(file));
            // Disposing the image releases the file before DefaultScreenshot is called.
            using (var image = Image.FromFile(file))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
                Assert.Equal(Screen.PrimaryScreen.Bounds.Size, image.Size);
            }
            Assert.Equal(file, ScreenshotHelper.DefaultScreenshot());
        }
    }
}
