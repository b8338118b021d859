/*
 * Loads the program's embedded language definitions, validated against the embedded schema, and
 * checks texts in German and English.
 */
using System.Collections.Generic;
using FasdDesktopUi.Config;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;
using Xunit;

namespace F4SD.Tests.Program
{
    /// <summary>
    /// The collection keeps this test from running in parallel with other tests that change the
    /// static language state.
    /// </summary>
    [Collection("MultiLanguage")]
    public class LanguageDefinitionsTests
    {
        [Fact]
        public void TheProgramsLanguageDefinitionsValidateAndGiveTheCurrentLanguagesText()
        {
            // as the static constructor loads it in the program: embedded resource, checked by the embedded schema
            var program = typeof(cF4SDCustomDialogConfig).Assembly;
            var xsdAssembly = cXmlParser.XsdAssembly;
            // The schema is read from the assembly held in XsdAssembly, so it points at the
            // program here and is put back in finally for the other tests.
            cXmlParser.XsdAssembly = program;
            try
            {
                var location = new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.EmbeddedResource, Location = cMultiLanguageSupport.constMultiLanguageFile1, ExecutingAssembly = program };
                var root = cXmlParser.OpenXmlDocument(new List<cXmlFileLocation> { location }, out cXmlParser parser, "UILanguage", "LanguageDefinitions.xsd");
                Assert.Empty(parser.LogMessages); // schema errors land here
                cMultiLanguageSupport.LoadFromXml(root);

                cMultiLanguageSupport.CurrentLanguage = "DE";
                // The DE text holds a placeholder, which string.Format fills with the number.
                Assert.Equal("Anruf von 0171", string.Format(cMultiLanguageSupport.GetItem("Searchbar.Phonecall.Info"), "0171"));
                cMultiLanguageSupport.CurrentLanguage = "EN";
                Assert.Equal("Ctrl", cMultiLanguageSupport.GetItem("Global.KeyBoard.Ctrl"));
            }
            finally { cXmlParser.XsdAssembly = xsdAssembly; }
        }
    }
}
