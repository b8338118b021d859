/*
 * Declares the abstract contract the cockpit uses to talk to its server, covering connection
 * checks, logon and token registration, user sessions and cases, searches, health card data and
 * paging, ticket finalization, and agent operations. Each operation is an abstract async member
 * that a concrete subclass implements. All callers reach one shared object through the static
 * Instance property, which nothing here assigns, so a concrete subclass must be stored there
 * before first use. The static user info with its lock object, and the per-instance health card
 * cache, are shared state that this class declares but never reads.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdCockpitBase.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LORDALIX.FASD.Cockpit.Communication
{
    public abstract class cFasdCockpitCommunicationBase
    {
        /// <summary>
        /// Static, so every caller sees the same communication object; it stays null until some
        /// code assigns a subclass instance.
        /// </summary>
        public static cFasdCockpitCommunicationBase Instance { get; set; }
        /// <summary>
        /// Keyed by Guid. A plain Dictionary is not thread-safe, and nothing here fills or evicts
        /// entries, so callers decide what is cached and when.
        /// </summary>
        public Dictionary<Guid, cF4SDHealthCardRawData> CachedHealthCardRawData { set; get; } = new Dictionary<Guid, cF4SDHealthCardRawData>();
        /// <summary>
        /// Created together with each instance, so every communication object carries its own M42
        /// object.
        /// </summary>
        public cF4sdCockpitCommunicationM42Base M42 = new cF4sdCockpitCommunicationM42Base();

        /// <summary>
        /// Static and null until assigned. CockpitUserInfoLock is the object that goes with it by
        /// name.
        /// </summary>
        public static cF4sdUserInfo CockpitUserInfo = null;
        public static object CockpitUserInfoLock = new object();
        /// <summary>
        /// Static switch, false by default; no code here reads it.
        /// </summary>
        public static bool Debug_apiValues = false;

        public delegate Task CheckConnectionStatusDelegate();
        /// <summary>
        /// Null unless a caller assigns a handler, so it must be checked before it is invoked and
        /// awaited.
        /// </summary>
        public CheckConnectionStatusDelegate CheckConnectionStatus;

        /// <summary>
        /// Protected, so only subclasses can create instances.
        /// </summary>
        protected cFasdCockpitCommunicationBase()
        {

        }

        public abstract bool CheckConnectionInfo();
        public abstract Task<cCheckConnectionResult> CheckConnection(Version minServerVersion);
        
        public abstract Task<Guid> GetUserIdByAccount(string userName, string userDomain);
        public abstract Task<cF4sdUserInfo> WinLogon();
        public abstract Task<cF4SdUserInfoChange> RegisterExternalTokenAsync(cF4SDTokenRegistration Token);
        public abstract Task<cF4SDAdditionalUserInfo> GetAdditionalUserInfo(enumAdditionalAuthentication Type);


        public abstract Task<bool> IsAnalyticsModuleActive();
        public abstract Task<bool> CreateUserSession(cF4SDUserSessionParameters sessionParameter);
        public abstract Task CloseUserSession(Guid sessionId);

        public abstract Task<bool> StartCase(cF4SDCaseParameters caseParameters);
        public abstract Task<bool> UpdateCase(cF4SDCaseStatusParameters caseStatusParameters, List<cF4SDCaseTime> caseTimes);
        public abstract Task<bool> KeepAliveCase(Guid caseId);
        public abstract Task<bool> KeepAliveSession(Guid sessionId);

        public abstract Task<bool> ReportQuickAction(cF4SDQuickActionParameters quickActionParameters);

        public abstract Task<cFasdBaseConfig> GetConfiguration(enumFasdConfigurationType configType);


        /// <summary>
        /// The CancellationToken lets a caller abandon a search that newer input has replaced;
        /// results come back grouped under string keys.
        /// </summary>
        public abstract Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetSearchResultsDetailed(
            string searchValue, int charactersToTypeForSearch, CancellationToken cancellationToken);

        public abstract Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetPhoneSearchResults(cPhoneSearchParameters searchInfo);

        public abstract Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetComputerSearchResults(string Name, string Domain);

        public abstract Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetUserSearchResults(string Name, List<string> SIDs);

        /// <summary>
        /// Takes search results of a single enumF4sdSearchResultClass and returns their relations
        /// as a flat list.
        /// </summary>
        public abstract Task<List<cF4sdApiSearchResultRelation>> GetSearchResultRelations(
            enumF4sdSearchResultClass resultType, List<cFasdApiSearchResultDefault> searchResults);

        public abstract Task<cF4SDHealthCardRawData> GetHealthCardData(cF4sdHealthCardRawDataRequest requestData);

        /// <summary>
        /// Overload that fetches by Guid instead of by request object; both overloads return the
        /// same raw data type.
        /// </summary>
        public abstract Task<cF4SDHealthCardRawData> GetHealthCardData(Guid healthCardId);

        public abstract Task<List<cF4SDHealthCardRawData.cHealthCardDetailsTable>> GetDetailsData(cF4sdHealthCardRawDataRequest requestData);

        /// <summary>
        /// Returns only the row count for a selection request, so a caller can size its paging
        /// before requesting pages with GetPagedData.
        /// </summary>
        public abstract Task<int> GetPagedDataCount(cF4sdHealthSelectionDataRequest requestData);

        public abstract Task<cF4SDHealthCardRawData.cHealthCardTable> GetPagedData(cF4sdHealthSelectionDataRequest requestData);

        public abstract Task<bool> UpdateHealthcardTableData(cF4SDWriteParameters dataParameter);

        public abstract Task<bool> Matrix42TicketFinalization(cApiM42Ticket ticketData);

        /// <summary>
        /// UserId is nullable, so history can be requested for a device without a user.
        /// </summary>
        public abstract Task<List<List<object>>> GetQuickActionHistory(string QuickActionName, int OrgId, int DeviceId, int? UserId);

        #region Agent

        public abstract Task<bool> GetAgentApiAccessInfo();
        public abstract Task<bool> GetCockpitConfiguration();

        /// <summary>
        /// AgentUserId defaults to null, so a device can be checked or refreshed without a user.
        /// </summary>
        public abstract Task<bool> GetAgentOnlineStatus(int AgentDeviceId, int? AgentUserId = null);
        public abstract Task<cF4sdAgentScript> GetQuickActionOfAgent(int ScriptId);
        public abstract Task<List<cF4sdAgentScript>> GetQuickActionsOfAgent(int OrgCode);
        /// <summary>
        /// The Guid returned here is the actualizeId that GetActualizeAgentDataStatus takes to poll
        /// progress per information class.
        /// </summary>
        public abstract Task<Guid> ActualizeAgentData(int AgentDeviceId, int? AgentUserId = null);
        public abstract Task<enumActualizeStatus> GetActualizeAgentDataStatus(Guid actualizeId, enumFasdInformationClass informationClass);
        /// <summary>
        /// Returns null when no connection is made. A returned Guid is the id that
        /// IsDirectConnectionUp, DirectConnectionExtendDuration and StopDirectConnection take.
        /// </summary>
        public abstract Task<Guid?> TryActivateDirectConnection(int DeviceId);
        public abstract Task StopDirectConnection(Guid connectionId);
        public abstract Task<bool> IsDirectConnectionUp(Guid connectionId);
        public abstract Task<bool> DirectConnectionExtendDuration(Guid connectonId, int timeOutInSeconds);
        /// <summary>
        /// DeviceAccountId is nullable, and Parameters is passed as a single string.
        /// </summary>
        public abstract Task<cF4sdAgentScriptInformation> RunAgentScript(cF4sdQuickActionRemote Script, int OrgCode, int DeviceId, int? DeviceAccountId, string Parameters);
        /// <summary>
        /// Status and cancellation are both addressed by an int TaskId.
        /// </summary>
        public abstract Task<enumQuickActionStatus> GetAgentQuickActionStatus(int TaskId);
        public abstract Task<cF4sdQuickActionRevision> GetAgentRevision(int RevisionId, int OrgId);
        public abstract Task CancelAgentTask(int TaskId);


        #endregion Agent

    }
}
