/*
 * Exercises the offline demo communication against its bundled sample records: searches,
 * relations, health card data with staged follow-up deltas, details and paged tables, writes that
 * are read back, configurations and connection calls. Every test creates its own
 * cFasdCockpitCommunicationDemo and works only on that instance. The two id fields tie the tests
 * together: the user record owns the open ticket, and the relations and case tests both show that
 * ticket's name. The configuration test deletes the user data folder first, so the loader has to
 * rebuild it from the shipped files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FasdCockpitBase.Models;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using Xunit;

namespace F4SD.Tests.Demo
{
    /// <summary>
    /// The offline demo communication, run from the MockupData records and Config files that the
    /// demo project copies beside the test assembly.
    /// </summary>
    public class DemoCommunicationTests
    {
        /// <summary>
        /// Ids of a sample user record and of an open ticket that belongs to it.
        /// </summary>
        static readonly Guid CarlKlein = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a");
        static readonly Guid OpenTicket = Guid.Parse("7a1c9e2b-6b7e-4daa-9fbd-9f7c6cbdd001");

        /// <summary>
        /// Marks the first id as a user and every later one as a ticket: Request(a, b, c) gives the
        /// classes User, Ticket, Ticket, and a call with no ids gives an empty identity list.
        /// </summary>
        static cF4sdHealthCardRawDataRequest Request(params Guid[] ids) => new cF4sdHealthCardRawDataRequest
        {
            Identities = ids.Select((id, i) => new cF4sdIdentityEntry { Id = id, Class = i == 0 ? enumFasdInformationClass.User : enumFasdInformationClass.Ticket }).ToList()
        };

        [Fact]
        public async Task SearchesFindTheSampleRecords()
        {
            var demo = new cFasdCockpitCommunicationDemo();

            // Matching ignores case: a lowercase term finds an entry keyed by the record's own
            // spelling, here a computer name in capitals.
            var detailed = await demo.GetSearchResultsDetailed("lordalix", 3, CancellationToken.None);
            Assert.Equal(enumF4sdSearchResultClass.Computer, detailed["LORDALIX-007"].Single().Type);

            var phone = await demo.GetPhoneSearchResults(new cPhoneSearchParameters { name = "carl klein" });
            Assert.Equal(CarlKlein, phone["Carl Klein"].Single().id);

            var computer = await demo.GetComputerSearchResults("c4-tt007", null);
            Assert.Equal(Guid.Parse("2cc166cf-f1f1-4473-a7cd-0471e088ca3c"), computer["C4-TT007"].Single().id);

            // An all-uppercase query still finds the mixed-case user key; the partial name below
            // finds nothing.
            var user = await demo.GetUserSearchResults("ANNA PETERS", null);
            Assert.Equal(Guid.Parse("436e8d67-1b9b-4b1a-83e9-0b1e8fa0173b"), user["Anna Peters"].Single().id);
            // Phone and user searches take whole names only.
            Assert.Empty(await demo.GetUserSearchResults("Anna", null));
        }

        [Fact]
        public async Task RelationsListDevicesNewestFirstAndTheUsersTickets()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            var relations = await demo.GetSearchResultRelations(enumF4sdSearchResultClass.User,
                new List<cFasdApiSearchResultDefault> { new cFasdApiSearchResultDefault { id = CarlKlein } });

            // Devices are compared in the order returned, while ticket names are sorted first, so
            // this test fixes only the order of the devices.
            Assert.Equal(new[] { "C4-TT007", "C4-NB00015" }, relations.Where(r => r.Type == enumF4sdSearchResultClass.Computer).Select(r => r.Name));
            Assert.Equal(new[] { "INC00473", "INC00474" }, relations.Where(r => r.Type == enumF4sdSearchResultClass.Ticket).Select(r => r.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task HealthCardDataComesWithTicketTablesAndTheStagedSequenceTables()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            // The request carries the user and the open ticket, and the answer holds the user
            // table, that ticket's row and its two history entries.
            var data = await demo.GetHealthCardData(Request(CarlKlein, OpenTicket));

            Assert.Equal("Carl Klein", data.Tables["agnt-user"].Columns["FullName"].Values.Single());
            Assert.Equal("Offen", data.Tables["M42Wpm-Tickets"].Columns["Status"].Values.Single());
            Assert.Equal(2, data.Tables["M42Wpm-Tickets-History"].Columns["Header"].Values.Count);
            // The sequence table comes back marked incomplete, which is why the polling below is
            // needed.
            Assert.True(data.Tables["sequenceTable"].IsIncomplete);

            // The rest arrives in stages under the returned id; each poll hands out what came since.
            var staged = new List<cF4SDHealthCardRawData>();
            // Polls by the first answer's Id at most 60 times and stops at the first delta whose
            // sequence table is complete, so when the loop ends early staged.Last() is that delta.
            for (int i = 0; i < 60 && !staged.Any(s => s.Tables.ContainsKey("sequenceTable") && !s.Tables["sequenceTable"].IsIncomplete); i++)
            {
                var delta = await demo.GetHealthCardData(data.Id);
                // A poll can return null; those are skipped so only real deltas are inspected.
                if (delta != null) staged.Add(delta);
            }
            Assert.Contains(staged, s => s.Tables.ContainsKey("agnt-computer-event-numerical"));
            // The completed sequence column starts 8, 7, 6, counting down.
            Assert.Equal(new object[] { 8, 7, 6 }, staged.Last().Tables["sequenceTable"].Columns["sequenceColumn"].Values.Take(3));
            // An id that no earlier call returned yields null rather than an empty answer.
            Assert.Null(await demo.GetHealthCardData(Guid.NewGuid()));
        }

        [Fact]
        public async Task CaseOfAUserWithHisComputerGetsTheUsersRecordWithTicketsAndPickLists()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            var identities = new List<cF4sdIdentityEntry>
            {
                new cF4sdIdentityEntry { Id = CarlKlein, Class = enumFasdInformationClass.User },
                new cF4sdIdentityEntry { Id = Guid.Parse("2cc166cf-f1f1-4473-a7cd-0471e088ca3c"), Class = enumFasdInformationClass.Computer }
            };
            // With no ticket identity the answer still carries the user's record and every pick
            // list table named below, each with at least one id.
            var data = await demo.GetHealthCardData(new cF4sdHealthCardRawDataRequest { Identities = identities });

            Assert.Equal("Carl Klein", data.Tables["agnt-user"].Columns["FullName"].Values.Single());
            Assert.All(new[] { "M42Wpm-Pickup-ActivityErrorType", "M42Wpm-Pickup-ObjectStateReason", "M42Wpm-Ticket-Persons", "M42Wpm-Ticket-Roles", "M42Wpm-Ticket-CloseCase-Services", "M42Wpm-Ticket-QuickCalls" },
                table => Assert.NotEmpty(data.Tables[table].Columns["id"].Values));
            // The close and hold dialogs take integer ids; the hold dialog keeps reasons of state 203 in state group 7.
            var reasons = data.Tables["M42Wpm-Pickup-ObjectStateReason"].Columns;
            // Ids are compared through ToString, so a value stored as a string or as a number
            // passes as long as it reads as an integer.
            Assert.All(data.Tables["M42Wpm-Pickup-ActivityErrorType"].Columns["id"].Values.Concat(reasons["id"].Values), id => Assert.True(int.TryParse(id.ToString(), out _)));
            // Zip pairs each reason's state with its group by position; a state of 203 in group 7
            // becomes "203/7".
            Assert.All(reasons["state"].Values.Zip(reasons["stategroup"].Values, (state, group) => $"{state}/{group}"), reason => Assert.Equal("203/7", reason));

            // The same list is extended, so this request carries user, computer and ticket.
            identities.Add(new cF4sdIdentityEntry { Id = OpenTicket, Class = enumFasdInformationClass.Ticket });
            var ticket = await demo.GetHealthCardData(new cF4sdHealthCardRawDataRequest { Identities = identities });
            Assert.Equal("INC00473", ticket.Tables["M42Wpm-Tickets"].Columns["name"].Values.Single());
        }

        [Fact]
        public async Task DetailsDataIsTheRecordsDetailsTables()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            // Details come back as a list of named tables for the given user record.
            var details = await demo.GetDetailsData(Request(CarlKlein));
            var table = details.Single(t => t.Name == "agnt-computer-event-details-processorUsage");
            Assert.Equal(2, table.Values[0].Count);
            // An unknown id gives an empty list, not null.
            Assert.Empty(await demo.GetDetailsData(Request(Guid.NewGuid())));
        }

        [Fact]
        public async Task PagedDataIsFilteredCountedAndPaged()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            // A page size of 1 with a search term: the count covers every matching row while the
            // page holds one.
            var request = new cF4sdHealthSelectionDataRequest { Table = "M42Wpm-Ticket-Persons", Identities = Request(CarlKlein).Identities, Search = "second", PageSize = 1, Page = 1 };

            // Two persons match "second"; the count ignores PageSize and Page.
            Assert.Equal(2, await demo.GetPagedDataCount(request));
            var page = await demo.GetPagedData(request);
            Assert.Equal("M42Wpm-Ticket-Persons", page.Name);
            Assert.Equal(new object[] { "Becker" }, page.Columns["LastName"].Values);

            // Without identities the first record that holds the table serves it; no search means all rows.
            var quickCalls = await demo.GetPagedData(new cF4sdHealthSelectionDataRequest { Table = "M42Wpm-Ticket-QuickCalls" });
            Assert.Equal(2, quickCalls.Columns["Name"].Values.Count);
            // An unknown table counts as zero rather than failing.
            Assert.Equal(0, await demo.GetPagedDataCount(new cF4sdHealthSelectionDataRequest { Table = "no-such-table" }));
        }

        [Fact]
        public async Task WrittenTicketAndJournalEntryAreReadBack()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            var ticketId = Guid.NewGuid();
            Assert.True(await demo.UpdateHealthcardTableData(new cF4SDWriteParameters
            {
                id = ticketId,
                TableName = "M42Wpm-Tickets",
                Values = new Dictionary<string, object> { ["UserId"] = CarlKlein, ["Summary"] = "VPN drops", ["Status"] = "New" }
            }));
            Assert.True(await demo.UpdateHealthcardTableData(new cF4SDWriteParameters
            {
                id = ticketId,
                TableName = "M42Wpm-Tickets-History",
                Values = new Dictionary<string, object> { ["Header"] = "Commented by F4SD", ["time"] = DateTime.UtcNow, ["Description"] = "Checked" }
            }));
            // A history write for an id with no written ticket and no values returns false.
            Assert.False(await demo.UpdateHealthcardTableData(new cF4SDWriteParameters { id = Guid.NewGuid(), TableName = "M42Wpm-Tickets-History", Values = new Dictionary<string, object>() }));

            var data = await demo.GetHealthCardData(Request(CarlKlein, ticketId));
            // The new ticket is numbered INC00475, following the sample's INC00473 and INC00474,
            // and its written status "New" reads back as "Neu".
            Assert.Equal("INC00475", data.Tables["M42Wpm-Tickets"].Columns["name"].Values.Single());
            Assert.Equal("Neu", data.Tables["M42Wpm-Tickets"].Columns["Status"].Values.Single());
            Assert.Equal("Commented by F4SD", data.Tables["M42Wpm-Tickets-History"].Columns["Header"].Values.Single());
        }

        [Fact]
        public async Task ConfigurationsLoadFromTheShippedFilesWithTheDemoQuickActionsAdded()
        {
            // As on a fresh machine: the loader keeps a user copy of each file in the program's data
            // folder, which it makes where no installer did.
            string userFolder = Path.GetDirectoryName(cLogManagerFile.GetDefaultPath(true, null, "Test.txt", ""));
            // Deleting the folder and its contents forces the loader to create the folder and copy
            // the shipped files itself.
            if (Directory.Exists(userFolder)) Directory.Delete(userFolder, true);
            var demo = new cFasdCockpitCommunicationDemo();

            var quickActions = (cFasdQuickActionConfig)await demo.GetConfiguration(enumFasdConfigurationType.quickActions);
            Assert.True(quickActions.IsValid);
            // The demo adds quick actions of its own type; "Disk cleanup" is one of them and
            // carries a successful revision result.
            var diskCleanup = (cDemoQuickAction)quickActions.F4SDQuickActions.QuickActions["Disk cleanup"];
            Assert.Equal(enumQuickActionSuccess.successfull, diskCleanup.QuickActionRevision.Output.ResultCode);
            // Every other quick action comes from the shipped file; with no Distinct, this also
            // fixes their number at six, one of each type.
            Assert.Equal(new[] { "ActionChained", "LocalCmd", "LocalScript", "RemoteComputer", "RemoteUser", "WebRequest" },
                quickActions.F4SDQuickActions.QuickActions.Values.Where(q => !(q is cDemoQuickAction)).Select(q => q.GetTypeName()).OrderBy(n => n));

            var healthCards = (cF4SDHealthCardConfig)await demo.GetConfiguration(enumFasdConfigurationType.healthCard);
            // The keys are compared in order, so the cards must load as User, Computer, Ticket.
            Assert.Equal(new[] { "User", "Computer", "Ticket" }, healthCards.HealthCards.Keys);
            // The computer card needs the numerical event table, which the health card test
            // receives only in a staged delta.
            Assert.Contains("agnt-computer-event-numerical", cHealthCard.GetRequiredTables(healthCards.HealthCards["Computer"]));

            var sections = (cFasdMenuSectionConfiguration)await demo.GetConfiguration(enumFasdConfigurationType.menuSections);
            // An action with null Sections counts as having none; every section that any action
            // names must exist among the menu sections.
            Assert.True(quickActions.F4SDQuickActions.QuickActions.Values.SelectMany(q => q.Sections ?? new List<string>()).All(s => sections.Sections.MenuSections.ContainsKey(s)));

            var copyTemplates = (cFasdCopyTemplateConfiguration)await demo.GetConfiguration(enumFasdConfigurationType.copyTemplates);
            Assert.Equal("User", copyTemplates.CopyTemplates.DefaultTemplate.Name);
        }

        [Fact]
        public async Task DemoConnectionAsksForTheLogonThatGivesTheTicketRoles()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            Assert.True((await demo.CheckConnection(new Version(2, 4, 4))).ApiConnectionInfo.SupportAuthorisation);
            Assert.Contains("Cockpit.TicketAgent", (await demo.WinLogon()).Roles);
        }

        [Fact]
        public async Task AgentRevisionOfTheDemoCanBeAwaited()
        {
            var demo = new cFasdCockpitCommunicationDemo();
            // A script run with null and zero arguments still returns a revision id, and asking
            // for that revision returns null.
            var script = await demo.RunAgentScript(null, 0, 0, null, null);
            Assert.Null(await demo.GetAgentRevision(script.RevisionId, 0));
        }
    }
}
