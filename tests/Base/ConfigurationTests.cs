/*
 * Checks that configurations load from an XML string through cFasdBaseConfig.GetConfigByType, or
 * from a file found by its expected name, and that a configuration with a wrong root element or a
 * missing schema ends up invalid. The health-card tests also check which cards survive loading,
 * how a space-separated InformationClass attribute becomes a list, how a repeated global
 * translator name is handled, and what a distinguished-name filter computation returns. Each test
 * builds its own input, so they share no state.
 */
using System.Collections.Generic;
using System.IO;
using LORDALIX.FASD.Base;
using LORDALIX.XML;
using Xunit;

namespace F4SD.Tests.Base
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Two templates with Short as the default: Short has a Section attribute and UNICODE plus
        /// HTML contents, Long has no section. The tests read only Short's UNICODE content and
        /// section list.
        /// </summary>
        const string CopyTemplatesXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<F4SD-CopyTemplate-Configuration>
  <CopyTemplates Default=""Short"">
    <CopyTemplate Name=""Short"" Section=""Copy"">
      <CopyContent Format=""UNICODE"">%UserName%</CopyContent>
      <CopyContent Format=""HTML"">&lt;b&gt;%UserName%&lt;/b&gt;</CopyContent>
    </CopyTemplate>
    <CopyTemplate Name=""Long"">
      <CopyContent Format=""UNICODE"">%UserName% on %ComputerName%</CopyContent>
      <CopyContent Format=""RTF"">ignored</CopyContent>
    </CopyTemplate>
  </CopyTemplates>
</F4SD-CopyTemplate-Configuration>";

        [Fact]
        public void CopyTemplatesLoadFromAStringThroughTheConfigTypeFactory()
        {
            // The as-cast yields null if the factory returns another configuration type, so the
            // NotNull check also proves the type.
            var config = cFasdBaseConfig.GetConfigByType(enumFasdConfigurationType.copyTemplates, CopyTemplatesXml) as cFasdCopyTemplateConfiguration;

            Assert.NotNull(config);
            Assert.True(config.IsValid);
            Assert.Equal(2, config.CopyTemplates.CopyTemplates.Count);
            Assert.Equal("Short", config.CopyTemplates.DefaultTemplate.Name);
            Assert.Equal("%UserName%", config.CopyTemplates.CopyTemplates["Short"].CopyContentList[enumCopyContentFormat.UNICODE].Content);
            // The single Section attribute value "Copy" has to come back as a one-element Sections
            // sequence.
            Assert.Equal(new[] { "Copy" }, config.CopyTemplates.CopyTemplates["Short"].Sections);
        }

        [Fact]
        public void ConfigurationLoadsFromAFileAndRejectsAWrongRootElement()
        {
            // A random folder under the temp path keeps this file apart from other runs.
            var folder = Path.Combine(Path.GetTempPath(), "f4sd-config-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "F4SD-CopyTemplate-Configuration.xml"), CopyTemplatesXml);

            var config = new cFasdCopyTemplateConfiguration();
            // LoadFromFile finds the file in the given folder by the name
            // F4SD-CopyTemplate-Configuration.xml, as the FilePath assert confirms.
            Assert.True(config.LoadFromFile(out var messages, null, folder));
            Assert.Equal(Path.Combine(folder, "F4SD-CopyTemplate-Configuration.xml"), config.FilePath);

            // With a wrong root element the factory still returns an object, since IsValid is read
            // from it without a null check, but that object is not valid.
            var wrongRoot = cFasdBaseConfig.GetConfigByType(enumFasdConfigurationType.copyTemplates, "<Other/>");
            Assert.False(wrongRoot.IsValid);
        }

        [Fact]
        public void HealthCardConfigurationFromAStringKeepsOnlyCompleteCards()
        {
            // {0} is the card name and {1} its header. "Complete" gets a Header element and
            // "NoHeader" gets an empty string, so only the first card is complete.
            const string card = @"<HealthCard Name=""{0}"" InformationClass=""User Computer"">{1}
                <CategoriesStatic><StateCategory Name=""C""><State-Info ParameterName=""P"" /></StateCategory></CategoriesStatic>
                <CategoriesStatic-Slim><StateCategory Name=""C""><State-Info ParameterName=""P"" /></StateCategory></CategoriesStatic-Slim></HealthCard>";
            var xml = @"<F4SD-HealthCard-Configuration><Global-NamedParameters>
                <NamedParameter ParameterName=""P"" Name=""Processor"" ValueTable=""agnt-computer"" ValueColumn=""Cpu"" /></Global-NamedParameters>
                <HealthCards>" + string.Format(card, "Complete", @"<Header><HeaderValue InformationClass=""Computer"" ParameterName=""P"" /></Header>")
                + string.Format(card, "NoHeader", "") + "</HealthCards></F4SD-HealthCard-Configuration>";

            var config = (cF4SDHealthCardConfig)cFasdBaseConfig.GetConfigByType(enumFasdConfigurationType.healthCard, xml);

            Assert.True(config.IsValid);
            // Only "Complete" may remain, so the card without a Header must be dropped while the
            // configuration as a whole stays valid.
            Assert.Equal(new[] { "Complete" }, config.HealthCards.Keys);
            // The attribute "User Computer" must become the list User, Computer in that order.
            Assert.Equal(new List<enumFasdInformationClass> { enumFasdInformationClass.User, enumFasdInformationClass.Computer }, config.HealthCards["Complete"].InformationClasses);
            // Parameter P is defined with ValueTable "agnt-computer", and the header and both
            // category sections use P, so that table must be among the tables the card requires.
            Assert.Contains("agnt-computer", cHealthCard.GetRequiredTables(config.HealthCards["Complete"]));
        }

        [Fact]
        public void AConfigurationWhoseSchemaIsMissingIsNotLoaded()
        {
            var location = new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.StringContent, StringContent = CopyTemplatesXml };
            // The XML itself is fine, but the schema file name given here is not found, so no root
            // is returned and the parser reports itself invalid.
            var root = cXmlParser.OpenXmlDocument(new List<cXmlFileLocation> { location }, out cXmlParser parser, "F4SD-CopyTemplate-Configuration", "F4SD-Missing-Configuration.xsd");

            Assert.Null(root);
            Assert.False(parser.IsValid);
        }

        [Fact]
        public void AGlobalTranslatorWithARepeatedNameLeavesTheOtherTranslators()
        {
            var xml = @"<F4SD-HealthCard-Configuration><Global-Translations>
                <Translator Name=""OnOff"" /><Translator Name=""OnOff"" /><Translator Name=""YesNo"" /></Global-Translations>
                <HealthCards /></F4SD-HealthCard-Configuration>";

            var config = (cF4SDHealthCardConfig)cFasdBaseConfig.GetConfigByType(enumFasdConfigurationType.healthCard, xml);

            // The two "OnOff" translators may leave only one "OnOff" key, but "YesNo", which
            // follows the repeat, must still be loaded.
            Assert.Equal(new[] { "OnOff", "YesNo" }, config.Prerequisites.Translations.Keys);
        }

        [Fact]
        public void TheDistinguishedNameFilterFindsOneLetterParts()
        {
            var xml = @"<F4SD-HealthCard-Configuration><Global-Computations>
                <Computation-FilterDistinguishedName Name=""Country"" ValueTable=""agnt-user"" ValueColumn=""Dn"" Type=""C"" IndexOfType=""0"" /></Global-Computations>
                <HealthCards /></F4SD-HealthCard-Configuration>";

            var config = (cF4SDHealthCardConfig)cFasdBaseConfig.GetConfigByType(enumFasdConfigurationType.healthCard, xml);

            // The distinguished name splits into CN, OU, O and C parts. Type "C" with IndexOfType
            // 0 picks the first C part, so the result is "DE", while "O=Example" is not taken even
            // though it also has a one-letter type.
            Assert.Equal("DE", config.Prerequisites.Computations["Country"].Compute(new object[] { "CN=Anna Peters,OU=Sales,O=Example,C=DE" }));
        }
    }
}
