/*
 * Reads the close case dialog's XAML from the source tree and checks that the Tag of each item in
 * the ticket status combo box parses to an enumCloseCaseTicketStatus value, in the order Close,
 * Save, OnHold, Forward.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LORDALIX.FASD.Base;
using Xunit;

namespace F4SD.Tests.Program
{
    public class CloseCaseDialogTests
    {
        [Fact]
        public void EveryTicketActionOfTheCloseCaseDialogNamesACloseCaseStatus()
        {
            // the action box's Tags, as CloseCaseDialogWithTicket parses them into the ticket's Action
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output folder until a parent holds the FasdDesktopUi folder,
            // so the source tree must lie above the output folder.
            while (!Directory.Exists(Path.Combine(folder.FullName, "FasdDesktopUi")))
                folder = folder.Parent;
            string xaml = File.ReadAllText(Path.Combine(folder.FullName, "FasdDesktopUi", "src", "Basics", "UserControls", "CloseCaseDialogWithTicket.xaml"));
            // Singleline lets '.' span line breaks, and the lazy match stops at the first closing
            // ComboBox tag.
            var box = Regex.Match(xaml, "<ComboBox x:Name=\"TicketStatusCombobox\".*?</ComboBox>", RegexOptions.Singleline).Value;

            var actions = Regex.Matches(box, "Tag=\"([^\"]+)\"").Cast<Match>()
                .Select(tag => Enum.TryParse(tag.Groups[1].Value, out enumCloseCaseTicketStatus status) ? status : (enumCloseCaseTicketStatus?)null);

            Assert.Equal(new enumCloseCaseTicketStatus?[] { enumCloseCaseTicketStatus.Close, enumCloseCaseTicketStatus.Save, enumCloseCaseTicketStatus.OnHold, enumCloseCaseTicketStatus.Forward }, actions.ToArray());
        }
    }
}
