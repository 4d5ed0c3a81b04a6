/*
 * Checks the configuration accessor and the application info helper against the test machine that
 * TestMachine.Seed writes before each test. It covers installed and supported product lines,
 * account support, the language choice driven by a registry flag, and the applications and
 * versions read for a product line, including one found only through an installer shortcut.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using brataza.EllemexConfiguration.Helper;
using brataza.ReportIssue.Helper;
using Microsoft.Win32;
using Xunit;

namespace ReportIssue.Tests
{
    public class ConfigurationTests
    {
        private readonly EllemexConfigAccessor accessor;

        public ConfigurationTests()
        {
            TestMachine.Seed();
            accessor = EllemexConfigAccessor.Instance;
        }

        [Fact]
        public void SeededProductLinesAreInstalledInConfigOrder()
        {
            Assert.True(accessor.IsEllemexProductInstalled);
            Assert.Equal(1036, accessor.ProductLineId);
            // This is sequence equality, so the order 1036 then 1024 is part of the check.
            Assert.Equal(new[] { "1036", "1024" }, accessor.GetInstalledProducts().Select(p => p.Id));

            EllemexProduct product = accessor.GetProductByProductGroupId(1036);
            Assert.Equal("21", product.GenId);
            Assert.Equal(@"Software\Ellemex\Ellemex 2020\Installation", product.InstallionRegistryHKLM);
            Assert.Contains(product.Apps, app => app.Name == "Ellemex Recode" && app.Id == "12");
            // A line that is not installed gives null from the installed lookup, while the
            // supported lookup still finds 1037, which the last test says is not installed.
            Assert.Null(accessor.GetProductByProductGroupId(1030));
            Assert.NotNull(accessor.GetSupportedProductByProductGroupId(1037));
        }

        [Fact]
        public void OnlyTheFirstThreeGenerationsAreSupported()
        {
            Assert.True(accessor.IsProductLineSupported(1037));
            Assert.True(accessor.IsProductLineSupported(1028));
            // 1024 is installed yet not supported, so installed and supported are separate checks.
            Assert.False(accessor.IsProductLineSupported(1024));
            Assert.Null(accessor.GetSupportedProductByProductGroupId(1024));
            Assert.True(EllemexConfigAccessor.IsEllemexAccountSupported(1035));
            Assert.False(EllemexConfigAccessor.IsEllemexAccountSupported(1030));
        }

        [Fact]
        public void FamilyLanguageCountsOnlyWhenMuiIsDisabled()
        {
            // The flag is written into the registry before each read: with 0 the process UI
            // culture wins, with 1 the seeded family language does.
            TestMachine.SetValues(Registry.CurrentUser, TestMachine.SharedKey, "DisableMUI", 0);
            Assert.Equal(CultureInfo.CurrentUICulture, accessor.GetCurrentLanguage());

            TestMachine.SetValues(Registry.CurrentUser, TestMachine.SharedKey, "DisableMUI", 1);
            Assert.Equal("de-DE", accessor.GetCurrentLanguage().Name);
        }

        [Fact]
        public void InstalledApplicationsAreTheConfiguredOnesAndTheControlCenter()
        {
            var apps = EllemexApplicationInfoHelper.GetInstalledApplicationNameVersions(1036);

            // The names are sorted before comparing; besides the configured applications the
            // helper also returns the control center, and an uninstalled line gives null.
            Assert.Equal(new[] { "Ellemex Burning ROM 22.0.1", "Ellemex ControlCenter 11.0.5", "Ellemex Recode 22.0.2" },
                apps.Select(app => app.Name + " " + app.Version).OrderBy(s => s));
            Assert.Null(EllemexApplicationInfoHelper.GetInstalledApplicationNameVersions(1030));
        }

        [Fact]
        public void ApplicationOfAnUninstalledLineHasTheVersionOfItsShortcutsTarget()
        {
            // Burning ROM 2020 (1037) is not installed as a product line: its applications are read
            // from the installer's start menu shortcuts, each a shell link to the program.
            string folder = Path.Combine(Path.GetTempPath(), "Programs") + @"\Ellemex 2020\Ellemex Burning ROM";
            string target = typeof(EllemexConfigAccessor).Assembly.Location;
            byte[] link = new byte[0x4C + 0x1C];
            link[0x14] = 2; // has a LinkInfo
            link[0x4C + 8] = 1; // with a local base path
            link[0x4C + 16] = 0x1C; // right after the LinkInfo header
            Directory.CreateDirectory(folder);
            // The link file is the header bytes followed by the target path as a null-terminated
            // UTF-8 string. The target is the assembly under test, so it has a real file version
            // to read.
            File.WriteAllBytes(folder + @"\Ellemex Burning ROM.lnk", link.Concat(Encoding.UTF8.GetBytes(target + "\0")).ToArray());
            const string installer = @"Software\Microsoft\Windows\CurrentVersion\Installer\neropack\";
            TestMachine.SetValues(Registry.LocalMachine, installer + "0", folder, "Ellemex Burning ROM");
            TestMachine.SetValues(Registry.LocalMachine, installer + "10", folder + @"\Ellemex Burning ROM.lnk", "Ellemex Burning ROM");

            var app = EllemexApplicationInfoHelper.GetInstalledApplicationNameVersions(1037).Single(a => a.AppId == "10");

            // The version must be the target's file version, and the second check rules out
            // 0.0.0.0.
            Assert.Equal(FileVersionInfo.GetVersionInfo(target).FileVersion, app.Version);
            Assert.NotEqual("0.0.0.0", app.Version);
        }
    }
}
