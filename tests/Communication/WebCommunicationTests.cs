/*
 * Runs cFasdCockpitCommunicationWeb end to end against cCockpitServerStub, cAgentApiStub and
 * cM42ServerStub, each listening on a free loopback port. One WebStandIns is shared by every test
 * in the Web collection: it sets up the servers, the registry URL, the logon and the cockpit
 * configuration once, and Dispose puts the registry value back and stops the servers. The tests
 * then call the shared Web object, some point it briefly at another URL through WithServerUrl, and
 * several poll with short delays for results that are not ready at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using F4SD.Stubs;
using FasdCockpitBase.Models;
using FasdCockpitCommunication;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Matrix42.WebClient;
using Microsoft.Win32;
using Xunit;

namespace F4SD.Tests.Communication
{
    /// <summary>
    /// The stand-ins of the cockpit server, the agent API and the M42 server on free ports of
    /// 127.0.0.1; the server URL goes through the registry value the program reads. The web
    /// communication is logged on as the program does it (WinLogon, then the cockpit configuration).
    /// </summary>
    public class WebStandIns : IDisposable
    {
        /// <summary>
        /// These are the credentials cM42ServerStub accepts. The M42 test uses them for the basic,
        /// token and passthrough logons.
        /// </summary>
        public const string M42User = "anna.peters", M42Password = "m42-pass", M42ApiToken = "m42-api-token";
        /// <summary>
        /// Client id, secret and organization code 7 match the agent configuration handed to
        /// cCockpitServerStub. Later tests expect script ids 11 and 12 from this list, with 12
        /// named "Show printers" and needing user permission.
        /// </summary>
        public readonly cAgentApiStub Agent = new cAgentApiStub(FreePort(), "cockpit", "agent-secret", 7, "11=Clear DNS cache,12=Show printers:user");
        public readonly cM42ServerStub M42 = new cM42ServerStub(FreePort(), M42User, M42Password, M42ApiToken);
        public readonly cCockpitServerStub Server;
        public readonly cFasdCockpitCommunicationWeb Web;
        private readonly object previousUrl;

        public static int FreePort()
        {
            // Port 0 makes the system pick a free port. The listener is stopped at once so the
            // caller can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public WebStandIns()
        {
            // The cockpit server hands the agent's URLs, credentials and organization code 7 to
            // the program, which a later test reads back through cCockpitConfiguration.
            Server = new cCockpitServerStub(FreePort(), new cAgentApiConfiguration { LogonUrl = Agent.LogonUrl, ApiUrl = Agent.ApiUrl, ClientId = "cockpit", ClientSecret = "agent-secret", OrganizationCode = 7 }, M42.Server);
            using (var key = Registry.CurrentUser.CreateSubKey(cFasdCockpitMachineConfiguration.constRegPathConfig))
            {
                // The previous value is kept so Dispose can restore it. Null means the value did
                // not exist, and Dispose then deletes it.
                previousUrl = key.GetValue("ServerUrl");
                key.SetValue("ServerUrl", Server.ServerUrl + "api");
            }
            // Load has to follow the registry write, or the machine configuration keeps the old
            // server URL.
            cFasdCockpitMachineConfiguration.Instance.Load();
            // The M42 server is reached over plain http, as all servers here are addressed.
            cM42WebClient.UseSSLDefault = false;

            Web = new cFasdCockpitCommunicationWeb();
            // The constructor cannot await, so it blocks on Result. The user info is stored under
            // its lock because later tests read CockpitUserInfo for roles, token and user id.
            var userInfo = Web.WinLogon().Result;
            lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                cFasdCockpitCommunicationBase.CockpitUserInfo = userInfo;
            // The cockpit configuration is fetched only after logon, as the program does it.
            Assert.True(Web.GetCockpitConfiguration().Result);
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(cFasdCockpitMachineConfiguration.constRegPathConfig))
            {
                // DeleteValue with false does not throw when the value is already absent.
                if (previousUrl == null) key.DeleteValue("ServerUrl", false);
                else key.SetValue("ServerUrl", previousUrl);
            }
            Server.Dispose();
            Agent.Dispose();
            M42.Dispose();
        }
    }

    /// <summary>
    /// Every test in this collection shares static state: the registry value, the configuration
    /// singletons and CockpitUserInfo. Parallelization is therefore off, and xUnit creates one
    /// WebStandIns for the collection and disposes it after its last test.
    /// </summary>
    [CollectionDefinition("Web", DisableParallelization = true)]
    public class WebCollection : ICollectionFixture<WebStandIns> { }

    [Collection("Web")]
    public class WebCommunicationTests
    {
        static readonly Guid AnnaPeters = Guid.Parse("436e8d67-1b9b-4b1a-83e9-0b1e8fa0173b");
        static readonly Guid CarlKlein = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a");
        readonly WebStandIns standIns;
        readonly cFasdCockpitCommunicationWeb web;

        public WebCommunicationTests(WebStandIns standIns)
        {
            this.standIns = standIns;
            web = standIns.Web;
        }

        /// <summary>
        /// Builds a request with a single identity of class User.
        /// </summary>
        static cF4sdHealthCardRawDataRequest Request(Guid id) => new cF4sdHealthCardRawDataRequest
        {
            Identities = new List<cF4sdIdentityEntry> { new cF4sdIdentityEntry { Id = id, Class = enumFasdInformationClass.User } }
        };

        /// <summary>
        /// Changes only the in-memory ServerUrl of the machine configuration, not the registry. The
        /// finally block restores it even when the test fails, so later tests still reach the
        /// shared server.
        /// </summary>
        async Task WithServerUrl(string url, Func<Task> test)
        {
            string previous = cFasdCockpitMachineConfiguration.Instance.ServerUrl;
            cFasdCockpitMachineConfiguration.Instance.ServerUrl = url;
            try { await test(); }
            finally { cFasdCockpitMachineConfiguration.Instance.ServerUrl = previous; }
        }

        [Fact]
        public async Task ConnectionCheckReportsTheServerAndItsVersion()
        {
            Assert.True(web.CheckConnectionInfo());
            var result = await web.CheckConnection(new Version(2, 4, 4));
            Assert.Equal(enumConnectionStatus.connected, result.ConnectionStatus);
            Assert.True(result.ApiConnectionInfo.SupportAuthorisation);
            // 2.4.4 is accepted as compatible, while 99.0 makes the status
            // incompatibleServerVersion.
            Assert.Equal(enumConnectionStatus.incompatibleServerVersion, (await web.CheckConnection(new Version(99, 0))).ConnectionStatus);
        }

        [Fact]
        public async Task UnreachableServerAndRefusedLogonGiveNoData()
        {
            await WithServerUrl("", () => { Assert.False(web.CheckConnectionInfo()); return Task.CompletedTask; });
            // Nothing listens on a freshly picked free port, so the status is serverNotFound and a
            // search returns null.
            await WithServerUrl($"http://127.0.0.1:{WebStandIns.FreePort()}/", async () =>
            {
                Assert.Equal(enumConnectionStatus.serverNotFound, (await web.CheckConnection(new Version(2, 4, 4))).ConnectionStatus);
                Assert.Null(await web.GetSearchResultsDetailed("Anna", 3, CancellationToken.None));
            });
            // This server's user list lacks the current account, so logon gives null and the user
            // id lookup gives Guid.Empty.
            using (var refusing = new cCockpitServerStub(WebStandIns.FreePort(), users: new[] { "someone-else" }))
                await WithServerUrl(refusing.ServerUrl, async () =>
                {
                    Assert.Null(await web.WinLogon());
                    Assert.Equal(Guid.Empty, await web.GetUserIdByAccount(Environment.UserName, Environment.UserDomainName));
                    // the token of another server's logon is not taken
                    Assert.Null(await web.GetSearchResultsDetailed("Anna", 3, CancellationToken.None));
                });
        }

        [Fact]
        public async Task LogonGivesRolesTokenAndTheUserId()
        {
            var user = cFasdCockpitCommunicationBase.CockpitUserInfo;
            Assert.Contains("Cockpit.User", user.Roles);
            Assert.False(string.IsNullOrEmpty(user.Token));
            // The id looked up by account must equal the id obtained at logon in the constructor.
            Assert.Equal(user.Id, await web.GetUserIdByAccount(Environment.UserName, Environment.UserDomainName));
        }

        [Fact]
        public async Task ConfigurationsAreTheServersXml()
        {
            var healthCards = (cF4SDHealthCardConfig)await web.GetConfiguration(enumFasdConfigurationType.healthCard);
            Assert.True(healthCards.IsValid);
            Assert.Contains("Computer", healthCards.HealthCards.Keys);
            Assert.True((await web.GetConfiguration(enumFasdConfigurationType.quickActions)).IsValid);
        }

        [Fact]
        public async Task SearchesReturnTheServersRecords()
        {
            // The search term is lower case, yet the record key comes back as "Anna Peters".
            Assert.Contains("Anna Peters", (await web.GetSearchResultsDetailed("anna", 3, CancellationToken.None)).Keys);
            Assert.Equal(CarlKlein, (await web.GetPhoneSearchResults(new cPhoneSearchParameters { name = "Carl Klein" }))["Carl Klein"].Single().id);
            Assert.Contains("C4-TT007", (await web.GetComputerSearchResults("c4-tt007", null)).Keys);
            Assert.Equal(AnnaPeters, (await web.GetUserSearchResults("anna peters", new List<string> { "S-1-5-21-1", "S-1-5-21-2" }))["Anna Peters"].Single().id);
        }

        [Fact]
        public async Task RelationsAndHealthCardDataWithItsStagedTables()
        {
            var relations = await web.GetSearchResultRelations(enumF4sdSearchResultClass.User, new List<cFasdApiSearchResultDefault> { new cFasdApiSearchResultDefault { id = CarlKlein } });
            Assert.Contains(relations, relation => relation.Name == "C4-TT007");

            var data = await web.GetHealthCardData(Request(CarlKlein));
            Assert.Equal("Carl Klein", data.Tables["agnt-user"].Columns["FullName"].Values.Single());
            cF4SDHealthCardRawData staged = null;
            // Staged tables are asked for by the returned data id up to 40 times, with a 50 ms
            // delay after each miss, so about two seconds. The loop stops at the first non-null
            // result.
            for (int i = 0; i < 40 && staged == null; i++, await Task.Delay(50))
                staged = await web.GetHealthCardData(data.Id);
            Assert.NotNull(staged);
        }

        [Fact]
        public async Task DetailsAndPagedData()
        {
            var details = await web.GetDetailsData(Request(CarlKlein));
            Assert.NotEmpty(details.Single(table => table.Name == "agnt-computer-event-details-processorUsage").Values[0]);

            var request = new cF4sdHealthSelectionDataRequest { Table = "M42Wpm-Ticket-Persons", Identities = Request(CarlKlein).Identities, PageSize = 1, Page = 1 };
            // With page size 1 the count must still exceed 1, while the fetched page holds exactly
            // one row.
            Assert.True(await web.GetPagedDataCount(request) > 1);
            Assert.Single((await web.GetPagedData(request)).Columns["LastName"].Values);
        }

        [Fact]
        public async Task TicketWritesAndFinalization()
        {
            var ticketId = Guid.NewGuid();
            Assert.True(await web.UpdateHealthcardTableData(new cF4SDWriteParameters
            {
                id = ticketId,
                TableName = "M42Wpm-Tickets",
                Values = new Dictionary<string, object> { ["UserId"] = CarlKlein, ["Summary"] = "VPN drops", ["Status"] = "New" }
            }));
            // The ticket written above, with its own id and CarlKlein as UserId, must now appear
            // among the user's relations.
            var relations = await web.GetSearchResultRelations(enumF4sdSearchResultClass.User, new List<cFasdApiSearchResultDefault> { new cFasdApiSearchResultDefault { id = CarlKlein } });
            Assert.Contains(relations, relation => relation.id == ticketId);
            Assert.True(await web.Matrix42TicketFinalization(new cApiM42Ticket { Action = enumCloseCaseTicketStatus.Close }));
        }

        [Fact]
        public async Task SessionsCasesAndQuickActionReports()
        {
            Guid sessionId = Guid.NewGuid(), caseId = Guid.NewGuid();
            Assert.True(await web.IsAnalyticsModuleActive());
            Assert.True(await web.CreateUserSession(new cF4SDUserSessionParameters { SessionId = sessionId, SessionDate = DateTime.UtcNow }));
            Assert.True(await web.StartCase(new cF4SDCaseParameters { CaseId = caseId, SessionId = sessionId }));
            Assert.True(await web.UpdateCase(new cF4SDCaseStatusParameters { CaseId = caseId, StatusId = 2 }, new List<cF4SDCaseTime> { new cF4SDCaseTime { StatusId = 1, CaseTime = DateTime.UtcNow } }));
            Assert.True(await web.KeepAliveCase(caseId));

            // The case id makes the action name unique, so the history below holds only these two
            // reports.
            string name = "Flush DNS " + caseId;
            Assert.True(await web.ReportQuickAction(new cF4SDQuickActionParameters { CaseId = caseId, QuickActionName = name, Result = "done", Finish = DateTime.UtcNow }));
            Assert.True(await web.ReportQuickAction(new cF4SDQuickActionParameters { CaseId = caseId, QuickActionName = name, ErrorCode = 5, ErrorDescription = "denied" }));
            var history = await web.GetQuickActionHistory(name, 7, 2007, null);
            // The first column of each history row must show the successful report, then the one
            // with ErrorCode 5 as finishedWithError, in that order.
            Assert.Equal(new object[] { enumQuickActionRevisionStatus.finishedSuccessfull, enumQuickActionRevisionStatus.finishedWithError }, history.Select(row => row[0]));

            Assert.True(await web.KeepAliveSession(sessionId));
            await web.CloseUserSession(sessionId);
            // After CloseUserSession, keep-alive for the same session returns false.
            Assert.False(await web.KeepAliveSession(sessionId));
        }

        [Fact]
        public async Task AgentStatusScriptsActualizeAndDirectConnection()
        {
            // Organization code 7 comes from the agent configuration the cockpit server was given
            // in the WebStandIns constructor.
            Assert.Equal(7, cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode);
            Assert.True(await web.GetAgentOnlineStatus(2007, 1007));
            Assert.Equal(new[] { 11, 12 }, (await web.GetQuickActionsOfAgent(7)).Select(script => script.Id).OrderBy(id => id));
            var script = await web.GetQuickActionOfAgent(12);
            Assert.Equal("Show printers", script.Name);
            Assert.True(script.UserPermissionRequired);

            var actualizeId = await web.ActualizeAgentData(2007);
            var status = enumActualizeStatus.unknown;
            // Status is polled up to 20 times, 100 ms apart, until it is no longer unknown. A
            // random id never started gives failed.
            for (int i = 0; i < 20 && status == enumActualizeStatus.unknown; i++, await Task.Delay(100))
                status = await web.GetActualizeAgentDataStatus(actualizeId, enumFasdInformationClass.Computer);
            Assert.Equal(enumActualizeStatus.successfull, status);
            Assert.Equal(enumActualizeStatus.failed, await web.GetActualizeAgentDataStatus(Guid.NewGuid(), enumFasdInformationClass.User));

            // Value throws if activation returned no connection id.
            var connectionId = (await web.TryActivateDirectConnection(2007)).Value;
            Assert.True(await web.IsDirectConnectionUp(connectionId));
            Assert.True(await web.DirectConnectionExtendDuration(connectionId, 300));
            await web.StopDirectConnection(connectionId);
            Assert.False(await web.IsDirectConnectionUp(connectionId));
        }

        [Fact]
        public async Task ShippedRemoteQuickActionsStayEnabledWithTheInformationClassesOfTheirScripts()
        {
            // as the program starts: the server's configurations, then the agent's script catalogue
            cFasdCockpitCommunicationBase.Instance = web;
            Assert.True(await FasdDesktopUi.cFasdCockpitConfig.Instance.LoadConfigFilesAsync(web));
            Assert.True(await FasdDesktopUi.cFasdCockpitConfig.Instance.CheckAgentScriptAvailability());
            var quickActions = cF4SDCockpitXmlConfig.Instance.QuickActionConfig.F4SDQuickActions.QuickActions;
            Assert.Equal(new List<enumFasdInformationClass> { enumFasdInformationClass.Computer }, quickActions["Clear DNS cache"].InformationClasses);
            // "Show printers" carries the user-permission marker in the agent's script list and
            // must get User besides Computer, while "Clear DNS cache" gets only Computer.
            Assert.Equal(new List<enumFasdInformationClass> { enumFasdInformationClass.Computer, enumFasdInformationClass.User }, quickActions["Show printers"].InformationClasses);
        }

        [Fact]
        public async Task AgentScriptRunsToItsRevisionOrIsCanceled()
        {
            var info = await web.RunAgentScript(new cF4sdQuickActionRemoteUser(null, null) { AgentScriptId = 11 }, 7, 2007, null, "-Flush");
            // as the remote quick action does: the revision is asked for once the script runs
            var status = enumQuickActionStatus.Unknown;
            // Polls up to 30 times, 100 ms apart, until the task is Running or Finished.
            for (int i = 0; i < 30 && status != enumQuickActionStatus.Running && status != enumQuickActionStatus.Finished; i++, await Task.Delay(100))
                status = await web.GetAgentQuickActionStatus(info.TaskId);
            var revision = await web.GetAgentRevision(info.RevisionId, 7);
            Assert.Equal(enumQuickActionRevisionStatus.finishedSuccessfull, revision.Status);
            // The argument "-Flush" passed to RunAgentScript must show up in the revision's
            // output.
            Assert.Contains("-Flush", revision.OutputText);

            var canceled = await web.RunAgentScript(new cF4sdQuickActionRemoteUser(null, null) { AgentScriptId = 11 }, 7, 2007, null, null);
            // The task is canceled right after it starts and must then report Cancelled.
            await web.CancelAgentTask(canceled.TaskId);
            Assert.Equal(enumQuickActionStatus.Cancelled, await web.GetAgentQuickActionStatus(canceled.TaskId));
            // Script id 99 is not in the agent's list, so no run info is returned.
            Assert.Null(await web.RunAgentScript(new cF4sdQuickActionRemoteUser(null, null) { AgentScriptId = 99 }, 7, 2007, null, null));
        }

        [Fact]
        public async Task M42LogonsPassthroughBasicAndTokenRegisterWithTheServer()
        {
            Assert.Null(await web.M42.ValidateLogonBasic(WebStandIns.M42User, "wrong"));
            Assert.Null(await web.M42.ValidateLogonToken("wrong-token"));
            // Wrong password and wrong token both give null, while the accepted API token yields a
            // validity in the future.
            Assert.True((await web.M42.ValidateLogonToken(WebStandIns.M42ApiToken)).ValidUntil > DateTime.UtcNow);

            // Passthrough logon uses these default credentials. They are reset in finally so no
            // other test inherits them.
            cM42WebClient.DefaultCredentials = new NetworkCredential(WebStandIns.M42User, WebStandIns.M42Password);
            try { Assert.NotNull(await web.M42.ValidateLogonPassthrough()); }
            finally { cM42WebClient.DefaultCredentials = null; }

            var token = await web.M42.ValidateLogonBasic(WebStandIns.M42User, WebStandIns.M42Password);
            // Registering the M42 token with the cockpit server must report the same expiry for
            // M42WinLogon, within one second.
            var change = await web.RegisterExternalTokenAsync(new cF4SDTokenRegistration { UserId = cFasdCockpitCommunicationBase.CockpitUserInfo.Id, Secret = token.Token });
            Assert.Equal(token.ValidUntil, change.ValidLogonsUntil[enumAdditionalAuthentication.M42WinLogon].validUntil, TimeSpan.FromSeconds(1));
            Assert.Equal(WebStandIns.M42User, (await web.GetAdditionalUserInfo(enumAdditionalAuthentication.M42WinLogon)).Name);
        }
    }
}
