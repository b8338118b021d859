/*
 * Loads UI texts and language substitutions from XML into the static cMultiLanguageSupport, then
 * checks how setting the current language and looking up items fall back.
 */
using System.Xml;
using LORDALIX.MultiLanguage;
using Xunit;

namespace F4SD.Tests.Base
{
    /// <summary>
    /// cMultiLanguageSupport keeps static state, and xUnit never runs test classes of the same
    /// collection in parallel.
    /// </summary>
    [Collection("MultiLanguage")]
    public class MultiLanguageTests
    {
        [Fact]
        public void LookupFallsBackFromCurrentToDefaultLanguageToGivenDefault()
        {
            var doc = new XmlDocument();
            doc.LoadXml(@"<UILanguage>
                <UISubstitution Lang=""DE"">AT, CH</UISubstitution>
                <UIItem Name=""Greeting""><Language Lang=""EN"">Hello</Language><Language Lang=""DE"">Hallo</Language></UIItem>
                <UIItem Name=""OnlyEnglish""><Language Lang=""EN"">English only</Language></UIItem>
            </UILanguage>");
            cMultiLanguageSupport.LoadFromXml(doc.DocumentElement);

            cMultiLanguageSupport.CurrentLanguage = "at";
            // "at" appears in the substitution list of DE, so the current language becomes "DE".
            Assert.Equal("DE", cMultiLanguageSupport.CurrentLanguage);
            Assert.Equal("Hallo", cMultiLanguageSupport.GetItem("greeting"));
            // No DE text exists for this item, so the EN text is returned.
            Assert.Equal("English only", cMultiLanguageSupport.GetItem("OnlyEnglish"));
            Assert.Equal("fallback", cMultiLanguageSupport.GetItem("Missing", "fallback"));
            // Without a given default, the item name itself comes back.
            Assert.Equal("Missing", cMultiLanguageSupport.GetItem("Missing"));

            cMultiLanguageSupport.CurrentLanguage = "FR";
            // FR is neither a defined language nor a substitution, so the current language falls
            // back to EN.
            Assert.Equal("EN", cMultiLanguageSupport.CurrentLanguage);
            Assert.Equal("Hello", cMultiLanguageSupport.GetItem("Greeting"));
        }
    }
}
