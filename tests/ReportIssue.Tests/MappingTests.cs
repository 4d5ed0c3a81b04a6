/*
 * Checks name and language mappings. Language codes map to the lowercased full code, then a
 * two-letter entry, then en. App names compare ignoring case and whitespace, with Vision and Video
 * treated alike. Formal names map to abbreviations and display names, and a key=value string fills
 * a SupportedProduct.
 */
using System.Linq;
using brataza.ReportIssue;
using brataza.ReportIssue.Helper;
using Xunit;

namespace ReportIssue.Tests
{
    public class MappingTests
    {
        [Theory]
        [InlineData("de-DE", "de-de")]
        [InlineData("ja-JP", "ja")]
        [InlineData("de-AT", "en")]
        [InlineData("EN", "en")]
        public void MapLanguageTakesTheFullCodeThenAWholeTwoLetterEntry(string language, string expected)
        {
            // Traced cases: de-DE is a full-code entry, ja-JP falls back to ja, and de-AT ends at
            // en because neither de-at nor de is an entry for EllemexVideo.
            Assert.Equal(expected, MappingNameHelper.MapLanguage("EllemexVideo", language));
        }

        [Fact]
        public void AppNamesCompareWithoutCaseWhitespaceOrTheFormerVideoName()
        {
            Assert.True(EllemexAppConstants.AreAppNameEqual("Ellemex Vision", "ellemex video"));
            Assert.True(EllemexAppConstants.AreAppNameEqual("Ellemex DuplicateManager ", "EllemexDuplicateManager"));
            Assert.True(EllemexAppConstants.AreAppNameEqual("ellemex vision", "Ellemex Video"));
            // Whitespace-only names are not equal, even to each other.
            Assert.False(EllemexAppConstants.AreAppNameEqual(" ", " "));
        }

        [Fact]
        public void FormalNamesMapToTheTaggedNames()
        {
            Assert.Equal("NBIU", MappingNameHelper.MapAppFormalName2Abbrevitation("EllemexBackItUp"));
            Assert.Equal("Ellemex Video", MappingNameHelper.MapAppFormalName2Name("EllemexVideo"));
            // The display-name map has no entry for the suffixed formal name, yet the constants
            // lookup still resolves it to the video app and returns that id through the out value.
            Assert.Null(MappingNameHelper.MapAppFormalName2Name("EllemexVideo 2"));
            Assert.Equal("EllemexVision", EllemexAppConstants.GetAppNamesByFormalName("EllemexVideo 2", out int value).Alias);
            Assert.Equal(EllemexAppConstants.EllemexVideo, value);
        }

        [Fact]
        public void FromStringFillsASupportedProductFromItsKey()
        {
            // The name keeps its inner '=', the empty entry and unknown key are skipped, IdGroup
            // splits on commas, and an empty Applications value leaves null.
            SupportedProduct product = "Id=7;Name=Ellemex 2020 A=B;IdGroup=1035,1036;;Unknown=x;Applications=".FromString<SupportedProduct>();

            Assert.Equal("7", product.Id);
            Assert.Equal("Ellemex 2020 A=B", product.Name);
            Assert.Equal(new[] { "1035", "1036" }, product.IdGroup.ToArray());
            Assert.Null(product.Applications);
        }
    }
}
