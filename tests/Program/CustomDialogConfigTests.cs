/*
 * Loads the custom dialog configuration embedded in the program's assembly through the XML parser.
 * It checks the ForwardTicket container and which tables each information class requires.
 */
using System.Collections.Generic;
using System.Linq;
using FasdDesktopUi.Config;
using LORDALIX.FASD.Base;
using LORDALIX.XML;
using Xunit;

namespace F4SD.Tests.Program
{
    public class CustomDialogConfigTests
    {
        [Fact]
        public void TheProgramsCustomDialogsLoadWithTheTablesTheyNeed()
        {
            // as cFasdCockpitConfig loads it: the configuration embedded in the program
            var location = new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.STREAM, Location = "F4SD-CustomDialog-Configuration.xml", ExecutingAssembly = typeof(cF4SDCustomDialogConfig).Assembly };
            var root = cXmlParser.OpenXmlDocument(new List<cXmlFileLocation> { location }, out cXmlParser parser, "F4SD-CustomDialog-Configuration");
            var config = new cF4SDCustomDialogConfig();

            Assert.True(config.InstantiateProperties(root, parser));
            Assert.Equal(2, config.CustomDialogContainers["ForwardTicket"].StateContainerElements.Count);
            // Only the ticket class needs a table: the user class alone gives none, and user plus
            // ticket still gives the single ticket table, not one per class.
            Assert.Equal(new[] { "M42Wpm-Tickets" }, config.GetRequiredTables(new List<enumFasdInformationClass> { enumFasdInformationClass.Ticket }).ToArray());
            Assert.Empty(config.GetRequiredTables(new List<enumFasdInformationClass> { enumFasdInformationClass.User }));
            Assert.Equal(new[] { "M42Wpm-Tickets" }, config.GetRequiredTables(new List<enumFasdInformationClass> { enumFasdInformationClass.User, enumFasdInformationClass.Ticket }).ToArray());
        }
    }
}
