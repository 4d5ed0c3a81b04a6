using System.Globalization;
using System.Linq;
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
            Assert.Equal(new[] { "1036", "1024" }, accessor.GetInstalledProducts().Select(p => p.Id));

            EllemexProduct product = accessor.GetProductByProductGroupId(1036);
            Assert.Equal("21", product.GenId);
            Assert.Equal(@"Software\Ellemex\Ellemex 2020\Installation", product.InstallionRegistryHKLM);
            Assert.Contains(product.Apps, app => app.Name == "Ellemex Recode" && app.Id == "12");
            Assert.Null(accessor.GetProductByProductGroupId(1030));
            Assert.NotNull(accessor.GetSupportedProductByProductGroupId(1037));
        }

        [Fact]
        public void OnlyTheFirstThreeGenerationsAreSupported()
        {
            Assert.True(accessor.IsProductLineSupported(1037));
            Assert.True(accessor.IsProductLineSupported(1028));
            Assert.False(accessor.IsProductLineSupported(1024));
            Assert.Null(accessor.GetSupportedProductByProductGroupId(1024));
            Assert.True(EllemexConfigAccessor.IsEllemexAccountSupported(1035));
            Assert.False(EllemexConfigAccessor.IsEllemexAccountSupported(1030));
        }

        [Fact]
        public void FamilyLanguageCountsOnlyWhenMuiIsDisabled()
        {
            TestMachine.SetValues(Registry.CurrentUser, TestMachine.SharedKey, "DisableMUI", 0);
            Assert.Equal(CultureInfo.CurrentUICulture, accessor.GetCurrentLanguage());

            TestMachine.SetValues(Registry.CurrentUser, TestMachine.SharedKey, "DisableMUI", 1);
            Assert.Equal("de-DE", accessor.GetCurrentLanguage().Name);
        }

        [Fact]
        public void InstalledApplicationsAreTheConfiguredOnesAndTheControlCenter()
        {
            var apps = EllemexApplicationInfoHelper.GetInstalledApplicationNameVersions(1036);

            Assert.Equal(new[] { "Ellemex Burning ROM 22.0.1", "Ellemex ControlCenter 11.0.5", "Ellemex Recode 22.0.2" },
                apps.Select(app => app.Name + " " + app.Version).OrderBy(s => s));
            Assert.Null(EllemexApplicationInfoHelper.GetInstalledApplicationNameVersions(1030));
        }
    }
}
