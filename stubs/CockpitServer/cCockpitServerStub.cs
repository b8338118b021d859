/*
 * Stand-in for the cockpit server's web API: the routes that cFasdCockpitCommunicationWeb calls,
 * all below http://127.0.0.1:<port>/api/. Data (searches, relations, health card data, details,
 * paged data, table writes, ticket finalization) is answered through the project's own
 * cFasdCockpitCommunicationDemo over the shipped MockupData; configurations are the shipped XML
 * files of the Config folder. Logon, sessions, cases, quick action reports and registered tokens
 * are kept in memory. The logon is the plain form of a Windows logon: the account of a Basic
 * header, else the account the stand-in runs under; --users limits the accounts let in. Calls
 * other than the connection info, logon, user id and configurations need the logon's token.
 * Start: F4SD-Stub-CockpitServer.exe --port N [--agentapi URL --clientid ID --clientsecret SECRET --org CODE] [--m42 HOST:PORT] [--users NAME,...]
 * The program finds it through the registry value ServerUrl (HKCU\Software\AlveVia GmbH\First Aid Service Desk\Cockpit) = http://127.0.0.1:N/
 */
using FasdCockpitBase.Models;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Matrix42.WebClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace F4SD.Stubs
{
    public class cCockpitServerStub : IDisposable
    {
        private readonly cStubHttpServer server;
        private readonly cFasdCockpitCommunicationDemo demo = new cFasdCockpitCommunicationDemo();
        private readonly cCockpitConfiguration cockpitConfiguration;
        private readonly List<string> users;
        private readonly ConcurrentDictionary<string, cF4sdUserInfo> logons = new ConcurrentDictionary<string, cF4sdUserInfo>();
        private readonly ConcurrentDictionary<Guid, Guid?> sessions = new ConcurrentDictionary<Guid, Guid?>();
        private readonly ConcurrentDictionary<Guid, cF4SDCaseTimeParameters> cases = new ConcurrentDictionary<Guid, cF4SDCaseTimeParameters>();
        private readonly ConcurrentQueue<cF4SDQuickActionParameters> quickActionReports = new ConcurrentQueue<cF4SDQuickActionParameters>();
        private readonly ConcurrentDictionary<Guid, cF4SDAdditionalUserInfo> additionalLogons = new ConcurrentDictionary<Guid, cF4SDAdditionalUserInfo>();

        public string ServerUrl => server.BaseUrl;

        public cCockpitServerStub(int port, cAgentApiConfiguration agentApi = null, string m42Server = null, IEnumerable<string> users = null)
        {
            cockpitConfiguration = new cCockpitConfiguration()
            {
                agentApiConfiguration = agentApi ?? new cAgentApiConfiguration(),
                m42ServerConfiguration = new cM42ServerConfiguration() { Server = m42Server, DisplayName = m42Server },
                ticketSupport = new cF4sdTicketSupport() { CloseTicket = true, EditTicket = true }
            };
            this.users = users?.ToList();
            server = new cStubHttpServer(port, Handle);
        }

        public static void Main(string[] args)
        {
            string org = cStubHttpServer.Arg(args, "org");
            var agentApi = new cAgentApiConfiguration()
            {
                LogonUrl = cStubHttpServer.Arg(args, "agentapi")?.TrimEnd('/') + "/",
                ApiUrl = cStubHttpServer.Arg(args, "agentapi")?.TrimEnd('/') + "/api",
                ClientId = cStubHttpServer.Arg(args, "clientid"),
                ClientSecret = cStubHttpServer.Arg(args, "clientsecret"),
                OrganizationCode = org == null ? (int?)null : int.Parse(org)
            };
            var stub = new cCockpitServerStub(int.Parse(cStubHttpServer.Arg(args, "port", "5001")), cStubHttpServer.Arg(args, "agentapi") == null ? null : agentApi,
                cStubHttpServer.Arg(args, "m42"), cStubHttpServer.Arg(args, "users")?.Split(','));
            cStubHttpServer.RunUntilEnded("Cockpit server", stub.server);
        }

        public void Dispose() => server.Dispose();

        private static Guid AccountId(string name, string domain)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes((domain + "\\" + name).ToLowerInvariant())));
        }

        private bool IsLetIn(string name) => users == null || users.Contains(name, StringComparer.OrdinalIgnoreCase);

        private cF4sdUserInfo WinLogon(HttpListenerContext context)
        {
            var basic = cStubHttpServer.BasicAuth(context);
            string name = basic?.Item1 ?? Environment.UserName, domain = basic == null ? Environment.UserDomainName : "";
            if (basic != null && basic.Item1.Contains("\\"))
            {
                domain = basic.Item1.Split('\\')[0];
                name = basic.Item1.Split('\\')[1];
            }
            if (!IsLetIn(name))
                return null;

            var now = DateTime.UtcNow;
            bool hasM42 = !string.IsNullOrEmpty(cockpitConfiguration.m42ServerConfiguration.Server);
            var userInfo = new cF4sdUserInfo()
            {
                Name = name,
                Id = AccountId(name, domain),
                LogonTime = now,
                ValidUntil = now.AddHours(8),
                RenewUntil = now.AddHours(4),
                AccountType = cF4sdUserInfo.enumAccountType.AdUser,
                AdAccount = string.IsNullOrEmpty(domain) ? name : domain + "\\" + name,
                Roles = new List<string> { "Cockpit.User", "Cockpit.TicketAgent" },
                Token = Guid.NewGuid().ToString("N"),
                additionalLogons = hasM42 ? new List<enumAdditionalAuthentication> { enumAdditionalAuthentication.M42WinLogon } : new List<enumAdditionalAuthentication>(),
                possibleLogons = hasM42 ? new List<enumAdditionalAuthentication> { enumAdditionalAuthentication.M42WinLogon } : new List<enumAdditionalAuthentication>()
            };
            logons[userInfo.Token] = userInfo;
            return userInfo;
        }

        private string ConfigurationXml(string typeName)
        {
            if (!Enum.TryParse(typeName, true, out enumFasdConfigurationType type))
                return null;
            string fileName = cFasdBaseConfig.CreateConfigByType(type)?._fileNameConfig;
            if (fileName == null)
                return null;
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (string path in new[] { Path.Combine(folder, "Config", fileName), Path.Combine(folder, "..", "Config", fileName) })
                if (File.Exists(path))
                    return File.ReadAllText(path);
            return null;
        }

        /// <summary>JSON carries a Guid as text: values that are ids become Guids again, as the demo's tables hold them.</summary>
        private static cF4SDWriteParameters TypedValues(cF4SDWriteParameters parameters)
        {
            foreach (string key in parameters?.Values?.Keys.ToList() ?? new List<string>())
                if (parameters.Values[key] is string text && Guid.TryParse(text, out Guid id))
                    parameters.Values[key] = id;
            return parameters;
        }

        private List<List<object>> QuickActionHistory(string name)
            => quickActionReports.Where(report => report.QuickActionName == name).Select(report => new List<object>
            {
                (report.ErrorCode ?? 0) == 0 ? enumQuickActionRevisionStatus.finishedSuccessfull : enumQuickActionRevisionStatus.finishedWithError,
                report.Finish,
                report.Result ?? report.ErrorDescription
            }).ToList();

        private async Task Handle(HttpListenerContext context)
        {
            string[] path = cStubHttpServer.Segments(context);
            if (path.FirstOrDefault() != "api")
            {
                cStubHttpServer.Reply(context, 404);
                return;
            }
            string route = string.Join("/", path.Skip(1).Select(s => Guid.TryParse(s, out _) ? "#" : s));
            Guid routeId = path.Select(s => Guid.TryParse(s, out Guid g) ? g : Guid.Empty).FirstOrDefault(g => g != Guid.Empty);
            string method = context.Request.HttpMethod;

            // the program loads the configurations before it logs on
            if (method == "GET" && path.Length == 3 && path[1] == "configuration")
            {
                string xml = ConfigurationXml(path[2]);
                cStubHttpServer.Reply(context, xml == null ? 404 : 200, xml, "application/xml");
                return;
            }
            switch (method + " " + route)
            {
                case "GET cockpitconfiguration":
                    cStubHttpServer.Json(context, cockpitConfiguration);
                    return;
                case "GET agent/accessinfo":
                    cStubHttpServer.Json(context, cockpitConfiguration.agentApiConfiguration);
                    return;
                case "GET connectioninfo":
                    cStubHttpServer.Json(context, new cFasdApiConnectionInfo()
                    {
                        ServerVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                        MinCockpitVersion = "1.0.0.0",
                        SupportAuthorisation = true
                    });
                    return;
                case "GET logon/win":
                    var userInfo = WinLogon(context);
                    if (userInfo == null)
                        cStubHttpServer.Reply(context, 401);
                    else
                        cStubHttpServer.Json(context, userInfo);
                    return;
                case "GET users/id":
                    string name = cStubHttpServer.Query(context, "name");
                    cStubHttpServer.Json(context, name != null && IsLetIn(name) ? AccountId(name, cStubHttpServer.Query(context, "domain")) : Guid.Empty);
                    return;
            }

            string token = cStubHttpServer.BearerToken(context);
            if (token == null || !logons.TryGetValue(token, out cF4sdUserInfo user) || user.ValidUntil < DateTime.UtcNow)
            {
                cStubHttpServer.Reply(context, 401);
                return;
            }

            object answer;
            switch (method + " " + route)
            {
                case "POST logon/token":
                    {
                        var registration = cStubHttpServer.Body<cF4SDTokenRegistration>(context);
                        var payload = cM42TokenPayload.GetAccessPayload(registration?.Secret);
                        if (payload == null || payload.dtExpiered < DateTime.UtcNow)
                        {
                            answer = null;
                            break;
                        }
                        additionalLogons[user.Id] = new cF4SDAdditionalUserInfo() { Type = enumAdditionalAuthentication.M42WinLogon, Name = payload.unique_name, internalID = payload.UserObjectId.ToString(), ValidUntil = payload.dtExpiered };
                        answer = new cF4SdUserInfoChange() { ValidLogonsUntil = new Dictionary<enumAdditionalAuthentication, cF4SDTokenValidityPeriod> { [enumAdditionalAuthentication.M42WinLogon] = new cF4SDTokenValidityPeriod(payload.dtExpiered, payload.dtExpiered) } };
                        break;
                    }
                case "GET logon/additional":
                    answer = additionalLogons.TryGetValue(user.Id, out cF4SDAdditionalUserInfo additional) && Enum.TryParse(cStubHttpServer.Query(context, "type"), true, out enumAdditionalAuthentication type) && additional.Type == type ? additional : null;
                    break;
                case "GET analytics/active":
                    answer = true;
                    break;
                case "POST sessions":
                    var session = cStubHttpServer.Body<cF4SDUserSessionParameters>(context);
                    answer = session?.SessionId != null && sessions.TryAdd(session.SessionId.Value, session.UserId);
                    break;
                case "POST sessions/#/close":
                    answer = sessions.TryRemove(routeId, out _);
                    break;
                case "POST sessions/#/keepalive":
                    answer = sessions.ContainsKey(routeId);
                    break;
                case "POST cases":
                    var caseParameters = cStubHttpServer.Body<cF4SDCaseParameters>(context);
                    answer = caseParameters?.CaseId != null && (caseParameters.SessionId == null || sessions.ContainsKey(caseParameters.SessionId.Value))
                        && cases.TryAdd(caseParameters.CaseId.Value, new cF4SDCaseTimeParameters() { CaseId = caseParameters.CaseId });
                    break;
                case "POST cases/status":
                    var caseStatus = cStubHttpServer.Body<cF4SDCaseTimeParameters>(context);
                    answer = caseStatus?.CaseId != null && cases.ContainsKey(caseStatus.CaseId.Value);
                    if ((bool)answer)
                        cases[caseStatus.CaseId.Value] = caseStatus;
                    break;
                case "POST cases/#/keepalive":
                    answer = cases.ContainsKey(routeId);
                    break;
                case "POST quickactions/report":
                    var report = cStubHttpServer.Body<cF4SDQuickActionParameters>(context);
                    answer = report?.QuickActionName != null && cases.ContainsKey(report.CaseId);
                    if ((bool)answer)
                        quickActionReports.Enqueue(report);
                    break;
                case "GET quickactions/history":
                    answer = QuickActionHistory(cStubHttpServer.Query(context, "name"));
                    break;
                case "GET search":
                    answer = await demo.GetSearchResultsDetailed(cStubHttpServer.Query(context, "value") ?? "", cStubHttpServer.QueryInt(context, "chars") ?? 0, CancellationToken.None);
                    break;
                case "POST search/phone":
                    answer = await demo.GetPhoneSearchResults(cStubHttpServer.Body<cPhoneSearchParameters>(context));
                    break;
                case "POST search/computer":
                    var computer = cStubHttpServer.Body<cComputerDomainSearchParameters>(context);
                    answer = await demo.GetComputerSearchResults(computer.name, computer.domain);
                    break;
                case "POST search/user":
                    var account = cStubHttpServer.Body<cUserSidSearchParameters>(context);
                    answer = await demo.GetUserSearchResults(account.name, account.sids?.Split(',').Select(sid => sid.Trim()).ToList() ?? new List<string>());
                    break;
                case "POST search/relations":
                    var results = cStubHttpServer.Body<List<cFasdApiSearchResultDefault>>(context);
                    Enum.TryParse(cStubHttpServer.Query(context, "type"), true, out enumF4sdSearchResultClass resultClass);
                    answer = results?.Count > 0 ? await demo.GetSearchResultRelations(resultClass, results) : new List<cF4sdApiSearchResultRelation>();
                    break;
                case "POST healthcard/data":
                    answer = await demo.GetHealthCardData(cStubHttpServer.Body<cF4sdHealthCardRawDataRequest>(context));
                    break;
                case "GET healthcard/data/#":
                    answer = await demo.GetHealthCardData(routeId);
                    break;
                case "POST healthcard/details":
                    answer = await demo.GetDetailsData(cStubHttpServer.Body<cF4sdHealthCardRawDataRequest>(context));
                    break;
                case "POST healthcard/paged/count":
                    answer = await demo.GetPagedDataCount(cStubHttpServer.Body<cF4sdHealthSelectionDataRequest>(context));
                    break;
                case "POST healthcard/paged":
                    answer = await demo.GetPagedData(cStubHttpServer.Body<cF4sdHealthSelectionDataRequest>(context));
                    break;
                case "POST healthcard/write":
                    answer = await demo.UpdateHealthcardTableData(TypedValues(cStubHttpServer.Body<cF4SDWriteParameters>(context)));
                    break;
                case "POST m42/ticketfinalization":
                    answer = await demo.Matrix42TicketFinalization(cStubHttpServer.Body<cApiM42Ticket>(context));
                    break;
                default:
                    cStubHttpServer.Reply(context, 404);
                    return;
            }
            cStubHttpServer.Json(context, answer);
        }
    }
}
