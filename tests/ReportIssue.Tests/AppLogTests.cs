/*
 * Checks which zips AppLogFetcher.CompressAppLogs builds on the seeded test machine. xUnit creates
 * a new instance per test, so the constructor seeds the machine again before each one. Each test
 * then compares the sorted entry names of the returned zip or expects null.
 */
using System.IO.Compression;
using System.Linq;
using brataza.EllemexConfiguration.Helper;
using brataza.ReportIssue.Helper;
using Xunit;

namespace ReportIssue.Tests
{
    public class AppLogTests
    {
        public AppLogTests()
        {
            TestMachine.Seed();
        }

        /// <summary>
        /// Names are sorted so the checks do not depend on the order in which entries were written;
        /// the archive is closed before the array is returned.
        /// </summary>
        private static string[] EntriesOf(string zip)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                return archive.Entries.Select(e => e.Name).OrderBy(n => n).ToArray();
            }
        }

        [Fact]
        public void BurningRomLogsAreZippedForTheSupportedProduct()
        {
            string zip = AppLogFetcher.CompressAppLogs("EllemexBurningROM", EllemexProductConstants.BurningROM);

            Assert.Equal(new[] { "EllemexHistory.log" }, EntriesOf(zip));
        }

        [Fact]
        public void RecodeLogsAreTheLogFilesOfItsXmlLogsFolder()
        {
            string zip = AppLogFetcher.CompressAppLogs("EllemexRecode", EllemexProductConstants.Recode);

            Assert.Equal(new[] { "a.log", "b.log" }, EntriesOf(zip));
        }

        [Fact]
        public void UnknownApplicationHasNoLogs()
        {
            Assert.Null(AppLogFetcher.CompressAppLogs("SomethingElse", 1036));
        }

        [Fact]
        public void AppOfAnUninstalledProductOrMissingFromItsProductHasNoLogs()
        {
            // 1030 is not installed; 1024 lists neither Recode nor BackItUp.
            Assert.Null(AppLogFetcher.CompressAppLogs("EllemexBurningROM", 1030));
            Assert.Null(AppLogFetcher.CompressAppLogs("EllemexRecode", 1024));
            Assert.Null(AppLogFetcher.CompressAppLogs("EllemexBackItUp", 1024));
        }

        [Fact]
        public void ApplicationWithoutLogFilesGivesNoZip()
        {
            // The video app of the installed product: its folder is missing.
            Assert.Null(AppLogFetcher.CompressAppLogs("EllemexVideo", 1036));
            // The folder path still resolves though nothing is there, so the null above comes from
            // finding no log files, not from an unknown application.
            Assert.EndsWith("Ellemex Vision", AppLogFetcher.GetAppLogFolder("EllemexVideo", 1036));
        }
    }
}
