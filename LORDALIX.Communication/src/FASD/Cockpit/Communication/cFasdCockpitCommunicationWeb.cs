/*
 * The program's connection to its server: every member of cFasdCockpitCommunicationBase as a call
 * to the server's web API (routes below "api/" of the ServerUrl from the registry) through
 * cHttpHelper, sending and receiving the JSON of the classes that the members take and return.
 * After WinLogon the server's token of the signed-in user (CockpitUserInfo.Token) goes with every
 * call. Agent members go through cAgentApiHelper with the access info of cCockpitConfiguration,
 * and the M42 logons through cF4sdCockpitCommunicationM42Web.
 */
using FasdCockpitBase.Models;
using FasdCockpitCommunication;
using LORDALIX.FASD.Base;
using LORDALIX.HTTP;
using LORDALIX.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace LORDALIX.FASD.Cockpit.Communication
{
    /// <summary>
    /// Keeps one agent API helper for the lifetime of the instance, and caches whether its logon
    /// succeeded, so agent calls log on at most until the first success.
    /// </summary>
    public class cFasdCockpitCommunicationWeb : cFasdCockpitCommunicationBase
    {
        /// <summary>
        /// The timeout argument for every ordinary JSON request and for the configuration fetch.
        /// </summary>
        private const int constTimeout = 30000;
        /// <summary>
        /// The shorter timeout argument used only by CheckConnection.
        /// </summary>
        private const int constTimeoutConnectionCheck = 5000;

        private readonly cAgentApiHelper agentApi = new cAgentApiHelper();
        /// <summary>
        /// Written only by LogonAgentApiAsync; once true it is never set back in this class, so
        /// later agent calls skip the logon.
        /// </summary>
        private bool isAgentApiLoggedOn = false;

        public cFasdCockpitCommunicationWeb()
        {
            // Matrix42 logons requested through this class go to this M42 web implementation.
            M42 = new cF4sdCockpitCommunicationM42Web();
        }

        #region Http

        private cHttpHelper GetHttpHelper(bool useDefaultCredentials = false)
        {
            // A new helper is built for each request from the current ServerUrl, so a changed URL
            // takes effect with the next call.
            var http = new cHttpHelper(cFasdCockpitMachineConfiguration.Instance.ServerUrl, null, false, UseDefaultCredentials: useDefaultCredentials);
            // the Windows logon goes without the token of an earlier logon
            if (!useDefaultCredentials)
                lock (CockpitUserInfoLock)
                    http.BearerToken = CockpitUserInfo?.Token;
            return http;
        }

        /// <summary>
        /// Builds a query string from name/value pairs, skipping pairs whose value is null and
        /// ignoring a trailing name without a value; values are formatted with the invariant
        /// culture and escaped, names are not. Example: ("name", "a b", "domain", null) gives
        /// "?name=a%20b", and all-null values give just "?".
        /// </summary>
        private static string Query(params object[] nameValues)
        {
            var parts = new List<string>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                if (nameValues[i + 1] != null)
                    parts.Add(nameValues[i] + "=" + Uri.EscapeDataString(Convert.ToString(nameValues[i + 1], System.Globalization.CultureInfo.InvariantCulture)));
            return "?" + string.Join("&", parts);
        }

        /// <summary>
        /// GET (data == null) or POST the JSON of data; returns the answer's JSON as T, or default
        /// when the server is not reachable or answers with an error status.
        /// </summary>
        private async Task<T> RequestAsync<T>(string relativeUri, object data = null, CancellationToken token = default, bool useDefaultCredentials = false, [CallerMemberName] string caller = null)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                var http = GetHttpHelper(useDefaultCredentials);
                // Whether data is null decides the HTTP method, so callers that need a POST
                // without a body pass new object(), which serializes to "{}".
                cHttpResult result = data == null
                    ? await http.GetHttpJson(relativeUri, constTimeout, token).ConfigureAwait(false)
                    : await http.PostJsonAsync(relativeUri, JsonConvert.SerializeObject(data), constTimeout, token).ConfigureAwait(false);

                // With the debug flag set, the raw status and answer text of every call are logged
                // under the public member's name.
                if (Debug_apiValues)
                    cLogManager.LogEntry($"{caller}: {relativeUri} -> {result.Status} {result.Result}", LogLevels.Debug);

                // An error status is logged as a warning and yields default, which for value types
                // is false, 0 or Guid.Empty, the same values a successful answer could carry.
                if (!result.IsOk)
                {
                    cLogManager.LogEntry($"{caller}: server call {relativeUri} failed: {result.Status} {result.ReasonPhrase}", LogLevels.Warning);
                    return default;
                }
                // An empty body is not deserialized and also yields default.
                if (string.IsNullOrEmpty(result.Result))
                    return default;
                return JsonConvert.DeserializeObject<T>(result.Result);
            }
            catch (Exception E)
            {
                // caller holds the name of the public member that called, filled in by
                // CallerMemberName, so the log names the API call rather than this helper.
                cLogManager.LogException(E, LogLevels.Error, caller);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return default;
        }

        #endregion Http

        #region Connection and user

        public override bool CheckConnectionInfo()
        {
            string url = cFasdCockpitMachineConfiguration.Instance?.ServerUrl;
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public override async Task<cCheckConnectionResult> CheckConnection(Version minServerVersion)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            var RetVal = new cCheckConnectionResult() { ConnectionStatus = enumConnectionStatus.unknown, IsDemo = false };
            try
            {
                // Uses the bearer token of the signed-in user, if any, like every other
                // non-Windows request.
                cHttpResult result = await GetHttpHelper().GetHttpJson("api/connectioninfo", constTimeoutConnectionCheck, CancellationToken.None).ConfigureAwait(false);
                // Without an ok status the result is never connected; the text of the answer
                // decides between not found and response error.
                if (!result.IsOk)
                {
                    // no answer at all: the server was not reached
                    RetVal.ConnectionStatus = result.Result == null ? enumConnectionStatus.serverNotFound : enumConnectionStatus.serverResponseError;
                    return RetVal;
                }

                // Invalid JSON throws here and is reported through the catch as
                // serverResponseError.
                RetVal.ApiConnectionInfo = JsonConvert.DeserializeObject<cFasdApiConnectionInfo>(result.Result);
                // A missing body or an unparsable ServerVersion counts as a response error, not as
                // an incompatible server.
                if (RetVal.ApiConnectionInfo == null || !Version.TryParse(RetVal.ApiConnectionInfo.ServerVersion, out Version serverVersion))
                {
                    RetVal.ConnectionStatus = enumConnectionStatus.serverResponseError;
                    return RetVal;
                }

                // Falls back to this library's assembly when the process has no entry assembly.
                Version cockpitVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                bool cockpitTooOld = Version.TryParse(RetVal.ApiConnectionInfo.MinCockpitVersion, out Version minCockpitVersion) && cockpitVersion < minCockpitVersion;
                // A null minServerVersion skips the server check; for example server "2.0.1"
                // against a minimum of 2.1 gives incompatibleServerVersion.
                RetVal.ConnectionStatus = (minServerVersion != null && serverVersion < minServerVersion) || cockpitTooOld
                    ? enumConnectionStatus.incompatibleServerVersion
                    : enumConnectionStatus.connected;
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
                RetVal.ConnectionStatus = enumConnectionStatus.serverResponseError;
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return RetVal;
        }

        public override async Task<Guid> GetUserIdByAccount(string userName, string userDomain)
            => await RequestAsync<Guid>("api/users/id" + Query("name", userName, "domain", userDomain));

        public override async Task<cF4sdUserInfo> WinLogon()
            => await RequestAsync<cF4sdUserInfo>("api/logon/win", useDefaultCredentials: true);

        public override async Task<cF4SdUserInfoChange> RegisterExternalTokenAsync(cF4SDTokenRegistration Token)
            => await RequestAsync<cF4SdUserInfoChange>("api/logon/token", Token);

        public override async Task<cF4SDAdditionalUserInfo> GetAdditionalUserInfo(enumAdditionalAuthentication Type)
            => await RequestAsync<cF4SDAdditionalUserInfo>("api/logon/additional" + Query("type", Type));

        #endregion Connection and user

        #region Sessions, cases, quick action reports

        public override async Task<bool> IsAnalyticsModuleActive()
            => await RequestAsync<bool>("api/analytics/active");

        public override async Task<bool> CreateUserSession(cF4SDUserSessionParameters sessionParameter)
            => await RequestAsync<bool>("api/sessions", sessionParameter);

        public override async Task CloseUserSession(Guid sessionId)
            => await RequestAsync<bool>($"api/sessions/{sessionId}/close", new object());

        public override async Task<bool> StartCase(cF4SDCaseParameters caseParameters)
            => await RequestAsync<bool>("api/cases", caseParameters);

        public override async Task<bool> UpdateCase(cF4SDCaseStatusParameters caseStatusParameters, List<cF4SDCaseTime> caseTimes)
            => await RequestAsync<bool>("api/cases/status", new cF4SDCaseTimeParameters()
            {
                CaseId = caseStatusParameters?.CaseId,
                StatusId = caseStatusParameters?.StatusId,
                ActiveTime = caseStatusParameters?.ActiveTime,
                CaseTimes = caseTimes
            });

        public override async Task<bool> KeepAliveCase(Guid caseId)
            => await RequestAsync<bool>($"api/cases/{caseId}/keepalive", new object());

        public override async Task<bool> KeepAliveSession(Guid sessionId)
            => await RequestAsync<bool>($"api/sessions/{sessionId}/keepalive", new object());

        public override async Task<bool> ReportQuickAction(cF4SDQuickActionParameters quickActionParameters)
            => await RequestAsync<bool>("api/quickactions/report", quickActionParameters);

        public override async Task<List<List<object>>> GetQuickActionHistory(string QuickActionName, int OrgId, int DeviceId, int? UserId)
        {
            // A null or empty UserId drops the user pair from the query; a failed call returns
            // null rows.
            var rows = await RequestAsync<List<List<object>>>("api/quickactions/history" + Query("name", QuickActionName, "org", OrgId, "device", DeviceId, "user", UserId));
            // the first column holds the revision status, which JSON carries as its number
            foreach (var row in rows ?? Enumerable.Empty<List<object>>())
                if (row.Count > 0 && row[0] is long status)
                    row[0] = (enumQuickActionRevisionStatus)status;
            return rows;
        }

        #endregion Sessions, cases, quick action reports

        public override async Task<cFasdBaseConfig> GetConfiguration(enumFasdConfigurationType configType)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // The configuration type goes into the route by its enum name and is fetched
                // through GetHttp with "application/xml" passed along, not through the JSON path
                // of RequestAsync.
                cHttpResult result = await GetHttpHelper().GetHttp("api/configuration/" + configType, constTimeout, CancellationToken.None, "application/xml").ConfigureAwait(false);
                if (!result.IsOk || string.IsNullOrEmpty(result.Result))
                {
                    cLogManager.LogEntry($"Configuration {configType} could not be fetched: {result.Status} {result.ReasonPhrase}", LogLevels.Warning);
                    return null;
                }
                // The raw answer text is handed to GetConfigByType, which picks the parser for
                // configType.
                return cFasdBaseConfig.GetConfigByType(configType, result.Result);
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }

        #region Search and health card data

        public override async Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetSearchResultsDetailed(string searchValue, int charactersToTypeForSearch, CancellationToken cancellationToken)
            => await RequestAsync<Dictionary<string, List<cFasdApiSearchResultDefault>>>("api/search" + Query("value", searchValue, "chars", charactersToTypeForSearch), token: cancellationToken);

        public override async Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetPhoneSearchResults(cPhoneSearchParameters searchInfo)
            => await RequestAsync<Dictionary<string, List<cFasdApiSearchResultDefault>>>("api/search/phone", searchInfo);

        public override async Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetComputerSearchResults(string Name, string Domain)
            => await RequestAsync<Dictionary<string, List<cFasdApiSearchResultDefault>>>("api/search/computer", new cComputerDomainSearchParameters() { name = Name, domain = Domain });

        public override async Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetUserSearchResults(string Name, List<string> SIDs)
            => await RequestAsync<Dictionary<string, List<cFasdApiSearchResultDefault>>>("api/search/user", new cUserSidSearchParameters() { name = Name, sids = SIDs == null ? null : string.Join(",", SIDs) });

        public override async Task<List<cF4sdApiSearchResultRelation>> GetSearchResultRelations(enumF4sdSearchResultClass resultType, List<cFasdApiSearchResultDefault> searchResults)
            => await RequestAsync<List<cF4sdApiSearchResultRelation>>("api/search/relations" + Query("type", resultType), searchResults ?? new List<cFasdApiSearchResultDefault>());

        public override async Task<cF4SDHealthCardRawData> GetHealthCardData(cF4sdHealthCardRawDataRequest requestData)
            => await RequestAsync<cF4SDHealthCardRawData>("api/healthcard/data", requestData);

        public override async Task<cF4SDHealthCardRawData> GetHealthCardData(Guid healthCardId)
            => await RequestAsync<cF4SDHealthCardRawData>($"api/healthcard/data/{healthCardId}");

        public override async Task<List<cF4SDHealthCardRawData.cHealthCardDetailsTable>> GetDetailsData(cF4sdHealthCardRawDataRequest requestData)
            => await RequestAsync<List<cF4SDHealthCardRawData.cHealthCardDetailsTable>>("api/healthcard/details", requestData);

        public override async Task<int> GetPagedDataCount(cF4sdHealthSelectionDataRequest requestData)
            => await RequestAsync<int>("api/healthcard/paged/count", requestData);

        public override async Task<cF4SDHealthCardRawData.cHealthCardTable> GetPagedData(cF4sdHealthSelectionDataRequest requestData)
            => await RequestAsync<cF4SDHealthCardRawData.cHealthCardTable>("api/healthcard/paged", requestData);

        public override async Task<bool> UpdateHealthcardTableData(cF4SDWriteParameters dataParameter)
            => await RequestAsync<bool>("api/healthcard/write", dataParameter);

        public override async Task<bool> Matrix42TicketFinalization(cApiM42Ticket ticketData)
            => await RequestAsync<bool>("api/m42/ticketfinalization", ticketData);

        #endregion Search and health card data

        #region Agent

        /// <summary>
        /// Falls back to 0 when no configuration or agent API section is present.
        /// </summary>
        private int OrgCode => cCockpitConfiguration.Instance?.agentApiConfiguration?.OrganizationCode ?? 0;

        private async Task<bool> LogonAgentApiAsync()
        {
            // Stores the result for CheckAgentApiLogonAsync; a null configuration is passed on to
            // LogonAsync as it is.
            isAgentApiLoggedOn = await agentApi.LogonAsync(cCockpitConfiguration.Instance?.agentApiConfiguration);
            if (!isAgentApiLoggedOn)
                cLogManager.LogEntry("Logon to the agent API failed.", LogLevels.Warning);
            return isAgentApiLoggedOn;
        }

        /// <summary>
        /// Short-circuits on the cached flag, so a failed logon is retried on the next agent call,
        /// and a successful one is not repeated.
        /// </summary>
        private async Task<bool> CheckAgentApiLogonAsync() => isAgentApiLoggedOn || await LogonAgentApiAsync();

        public override async Task<bool> GetAgentApiAccessInfo()
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                var accessInfo = await RequestAsync<cAgentApiConfiguration>("api/agent/accessinfo");
                if (accessInfo == null)
                    return false;
                // Creates a bare configuration with an empty ticket support when none exists, so
                // the access info has a place to be stored.
                if (cCockpitConfiguration.Instance == null)
                    cCockpitConfiguration.Instance = new cCockpitConfiguration() { ticketSupport = new cF4sdTicketSupport() };
                cCockpitConfiguration.Instance.agentApiConfiguration = accessInfo;
                // The result is the agent API logon result, not just whether the access info
                // arrived.
                return await LogonAgentApiAsync();
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return false;
        }

        public override async Task<bool> GetCockpitConfiguration()
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // Replaces the whole shared configuration, including an agentApiConfiguration
                // stored earlier by GetAgentApiAccessInfo when the new one lacks it; the cached
                // logon flag is not reset by this.
                var config = await RequestAsync<cCockpitConfiguration>("api/cockpitconfiguration");
                if (config == null)
                    return false;
                // Guarantees a non-null ticketSupport, the same as GetAgentApiAccessInfo does for
                // a configuration it creates.
                if (config.ticketSupport == null)
                    config.ticketSupport = new cF4sdTicketSupport();
                cCockpitConfiguration.Instance = config;
                if (config.agentApiConfiguration != null)
                    await LogonAgentApiAsync();
                return true;
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return false;
        }

        public override async Task<bool> GetAgentOnlineStatus(int AgentDeviceId, int? AgentUserId = null)
        {
            if (!await CheckAgentApiLogonAsync())
                return false;
            var status = await agentApi.GetOnlineStatusAsync(OrgCode, AgentDeviceId, AgentUserId);
            // False both when the device is offline and when no status came back.
            return status?.IsOnline ?? false;
        }

        /// <summary>
        /// The script type is converted through its numeric value, so both enums must keep the same
        /// numbers; any PersmissionLevel above 0 marks the script as needing the user's permission.
        /// </summary>
        private static cF4sdAgentScript ToAgentScript(cAgentGetScriptResult script) => script == null ? null : new cF4sdAgentScript()
        {
            Id = script.Id,
            Name = script.Name,
            Type = (enumAgentScriptType)(int)script.Type,
            UserPermissionRequired = script.PersmissionLevel > 0
        };

        public override async Task<cF4sdAgentScript> GetQuickActionOfAgent(int ScriptId)
        {
            if (!await CheckAgentApiLogonAsync())
                return null;
            return ToAgentScript(await agentApi.GetScript(ScriptId));
        }

        /// <summary>
        /// The OrgCode parameter hides the OrgCode property, so the caller's value is used here,
        /// not the configured one.
        /// </summary>
        public override async Task<List<cF4sdAgentScript>> GetQuickActionsOfAgent(int OrgCode)
        {
            if (!await CheckAgentApiLogonAsync())
                return new List<cF4sdAgentScript>();
            var scripts = await agentApi.GetScripts(OrgCode);
            // A null list gives an empty list, while null entries inside it become null elements.
            return scripts?.Select(ToAgentScript).ToList() ?? new List<cF4sdAgentScript>();
        }

        public override async Task<Guid> ActualizeAgentData(int AgentDeviceId, int? AgentUserId = null)
        {
            // Guid.Empty means no actualize job was started.
            if (!await CheckAgentApiLogonAsync())
                return Guid.Empty;
            return await agentApi.ActualizeData(OrgCode, AgentDeviceId, AgentUserId);
        }

        public override async Task<enumActualizeStatus> GetActualizeAgentDataStatus(Guid actualizeId, enumFasdInformationClass informationClass)
        {
            // A missing logon is reported as failed, not as unknown, so it stops a polling caller.
            if (!await CheckAgentApiLogonAsync())
                return enumActualizeStatus.failed;
            switch (await agentApi.GetActualizeStatus(actualizeId, informationClass))
            {
                case enumAgentActualizeStatus.Finished:
                    return enumActualizeStatus.successfull;
                case enumAgentActualizeStatus.New:
                case enumAgentActualizeStatus.InProcess:
                case enumAgentActualizeStatus.Finishing:
                    // still running: the caller polls again
                    return enumActualizeStatus.unknown;
                // Any other status, including ones added to the agent enum later, counts as
                // failed.
                default:
                    return enumActualizeStatus.failed;
            }
        }

        public override async Task<Guid?> TryActivateDirectConnection(int DeviceId)
        {
            if (!await CheckAgentApiLogonAsync())
                return null;
            // Guid.Empty from the agent means no connection was opened, so there is nothing to
            // stop.
            Guid connectionId = await agentApi.ActivateDirectConnection(OrgCode, DeviceId);
            if (connectionId == Guid.Empty)
                return null;
            // Polls at most 20 times, waiting 500 before the next check only while the status is
            // Connecting; if it is still connecting on the 20th check, the loop ends after that
            // last wait, about 20 × 500 in total plus call times.
            for (int i = 0; i < 20; i++)
            {
                switch (await agentApi.GetDirectConnectionStatus(connectionId))
                {
                    case enumDirectConnectionStatus.Connected:
                        return connectionId;
                    case enumDirectConnectionStatus.Connecting:
                        await Task.Delay(500);
                        // continue applies to the for loop, because a switch does not capture it.
                        continue;
                }
                // Any status other than Connected or Connecting leaves the loop at once.
                break;
            }
            // A connection that failed or ran out of polls is stopped before returning null.
            await agentApi.StopDirectConnection(connectionId);
            return null;
        }

        public override async Task StopDirectConnection(Guid connectionId)
        {
            if (await CheckAgentApiLogonAsync())
                await agentApi.StopDirectConnection(connectionId);
        }

        public override async Task<bool> IsDirectConnectionUp(Guid connectionId)
            => await CheckAgentApiLogonAsync() && await agentApi.GetDirectConnectionStatus(connectionId) == enumDirectConnectionStatus.Connected;

        public override async Task<bool> DirectConnectionExtendDuration(Guid connectonId, int timeOutInSeconds)
            => await CheckAgentApiLogonAsync() && await agentApi.DirectConnectionExtendDuration(connectonId, timeOutInSeconds);

        public override async Task<cF4sdAgentScriptInformation> RunAgentScript(cF4sdQuickActionRemote Script, int OrgCode, int DeviceId, int? DeviceAccountId, string Parameters)
        {
            // A null script returns null before any logon attempt.
            if (Script == null || !await CheckAgentApiLogonAsync())
                return null;
            var result = await agentApi.RunSingleScript(Script.AgentScriptId, OrgCode, DeviceId, DeviceAccountId, Parameters);
            // Only the ids are taken over; the script's other data stays behind.
            return result == null ? null : new cF4sdAgentScriptInformation() { ScriptId = result.Id, RevisionId = result.RevisionId, TaskId = result.TaskId };
        }

        public override async Task<enumQuickActionStatus> GetAgentQuickActionStatus(int TaskId)
        {
            if (!await CheckAgentApiLogonAsync())
                return enumQuickActionStatus.Unknown;
            switch (await agentApi.GetTaskStatus(TaskId))
            {
                // Both preparation stages are shown to the caller as one ConnectingToClient state.
                case enumAgentTaskStatus.ConnectingToClient:
                case enumAgentTaskStatus.DownloadingScript:
                    return enumQuickActionStatus.ConnectingToClient;
                case enumAgentTaskStatus.WaitingForUserAcceptance:
                    return enumQuickActionStatus.WaitingForUserAcceptance;
                case enumAgentTaskStatus.Running:
                    return enumQuickActionStatus.Running;
                case enumAgentTaskStatus.Finished:
                    return enumQuickActionStatus.Finished;
                // A cancel still in progress is already reported as Cancelled.
                case enumAgentTaskStatus.Canceling:
                case enumAgentTaskStatus.Canceled:
                    return enumQuickActionStatus.Cancelled;
                default:
                    return enumQuickActionStatus.Unknown;
            }
        }

        public override async Task<cF4sdQuickActionRevision> GetAgentRevision(int RevisionId, int OrgId)
        {
            if (!await CheckAgentApiLogonAsync())
                return null;
            var revision = await agentApi.GetRevision(RevisionId, OrgId);
            if (revision == null)
                return null;

            enumQuickActionRevisionStatus status;
            switch (revision.Status)
            {
                // Warning counts as a successful finish, the same as Success.
                case enumRevisionStatus.Success:
                case enumRevisionStatus.Warning:
                    status = enumQuickActionRevisionStatus.finishedSuccessfull;
                    break;
                // Only Created counts as still in progress; every other status is finished with an
                // error.
                case enumRevisionStatus.Created:
                    status = enumQuickActionRevisionStatus.inProgress;
                    break;
                default:
                    status = enumQuickActionRevisionStatus.finishedWithError;
                    break;
            }
            return new cF4sdQuickActionRevision()
            {
                OutputText = revision.Output,
                Status = status,
                Measures = revision.Measures?.Select(measure => new cF4sdQuickActionRevision.cMeasure()
                {
                    Id = measure.Measure?.MeasureId ?? 0,
                    Value = measure.Value?.Data,
                    PostValue = measure.PostValue?.Data
                }).ToList()
            };
        }

        public override async Task CancelAgentTask(int TaskId)
        {
            // Without an agent logon the cancel is skipped without any error or log entry.
            if (await CheckAgentApiLogonAsync())
                await agentApi.CancelTask(TaskId);
        }

        #endregion Agent
    }
}
