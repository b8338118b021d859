/*
 * Tracks whether the client can use its server. Each check asks the server for the connection
 * state and maps it to an online status, then loads missing configuration, signs the agent in,
 * refreshes the M42 logon and checks agent scripts. A check can start from the timer, from the
 * communication layer's callback or from a caller passing a splash screen, whose status text
 * follows the steps. A lock-guarded state lets only one check run at a time. The finally block
 * always updates the tray icon, raises ApiConnectionStatusChanged when the status moved, and
 * restarts the timer.
 */
using System;
using System.Threading.Tasks;
using System.Timers;

using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Graphics;
using FasdDesktopUi.Basics.Enums;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;


namespace FasdDesktopUi.Basics.Models
{
    public class cConnectionStatusHelper
    {
        /// <summary>
        /// Only the values below heartBeat, firstStart and lateInit, let a check load missing
        /// configuration.
        /// </summary>
        public enum enumCheckReason { firstStart = 0, lateInit = 1, heartBeat = 2 };

        public static cConnectionStatusHelper Instance { get; set; }
        /// <summary>
        /// Taken from the server's connection info on every check, and false when no info comes
        /// back. It chooses between a role-checked Windows logon and a plain account lookup.
        /// </summary>
        public bool IsAuthorizationSupported { get; private set; } = false;

        public delegate void ConnectionStatusDelegate(enumOnlineStatus? Status);
        /// <summary>
        /// The event is static, so subscribers hear changes from any instance; the argument is the
        /// new status.
        /// </summary>
        public static event ConnectionStatusDelegate? ApiConnectionStatusChanged;

        public delegate cF4SdUserInfoChange? M42FormBasedAuthenticationDelegate();
        /// <summary>
        /// Used only by the forms method of the M42 logon. A handler returns the user info change
        /// to apply, or null; with no handler, nothing is applied.
        /// </summary>
        public event M42FormBasedAuthenticationDelegate? M42FormBasedAuthentication;

        private enumCheckReason checkReason;
        private Timer timer;
        private enum enumCheckRunning { no, running, again }
        /// <summary>
        /// The value is no while idle and running while a check is in progress. It is again when
        /// another call arrived during the check and a follow-up is owed.
        /// </summary>
        private enumCheckRunning IsConnectionStatusCheckRunning = enumCheckRunning.no;
        public enum enumOnlineStatus
        {
            notSpecified,
            offline,
            connectionError,
            incompatibleServerVersion,
            illegalConfig,
            unauthorized,
            online
        };
        /// <summary>
        /// Set to offline by the constructor and updated by each check, so it reflects the last
        /// check's result.
        /// </summary>
        public enumOnlineStatus ApiConnectionStatus;
        private readonly object connectionStatusCheckLock = new object();

        public cConnectionStatusHelper()
        {
            ApiConnectionStatus = enumOnlineStatus.offline;
            // Hands the parameterless check to the communication layer so that layer can trigger a
            // check itself.
            cFasdCockpitCommunicationBase.Instance.CheckConnectionStatus = RunConnectionStatusCheckAsync;

            // The timer is not started here; it first starts in the finally block of a check, so
            // nothing polls until a check has been called once.
            timer = new Timer();
            // Elapsed runs on a thread-pool thread; the check catches and logs its own exceptions.
            timer.Elapsed += async (sender, e) => await RunConnectionStatusCheckAsync();
        }

        public async Task RunConnectionStatusCheckAsync()
        {
            await RunConnectionStatusCheckAsync(null);
        }



        public async Task RunConnectionStatusCheckAsync(Pages.SplashScreenView.SplashScreenView? splashScreen)
        {
            // Intervals are in milliseconds: 300000 between checks normally, and 30000 after an
            // offline or error result.
            int timerInterval = 300000;
            int timerInteralShort = 30000;

            // Change Timer if in Debug mode
            if (cLogManager.DefaultLogger.IsDebug)
            {
                // Get also used for short interval
                try
                {
                    using Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry32);
                    using Microsoft.Win32.RegistryKey? registryKey = baseKey.OpenSubKey(@"SOFTWARE\AlveVia GmbH\First Aid Service Desk\Cockpit");
                    if (registryKey != null
                        && int.TryParse(registryKey.GetValue("DebugConnectionCheck", 0).ToString(), out int debugCheckInterval)
                        && debugCheckInterval > 0)
                    {
                        // The registry value is in seconds; 60 gives 60000 ms normally and 6000 ms
                        // after a failure.
                        timerInterval = debugCheckInterval * 1000;
                        timerInteralShort = timerInterval / 10;
                    }
                }
                catch { }
            }

            // Kept so the change event is raised only when this call ends with a different status.
            enumOnlineStatus oldConnectionStatus = ApiConnectionStatus;
            bool ownsCheck = false;

            try
            {
                // Stopped first so no tick can start another check meanwhile; every return below
                // still passes through finally, which restarts the timer.
                timer.Stop();
                lock (connectionStatusCheckLock)
                {
                    // A second call during a running check marks the state as again and leaves,
                    // and later calls find again and leave too. Any number of overlapping calls
                    // therefore owe a single follow-up.
                    if (IsConnectionStatusCheckRunning == enumCheckRunning.again)
                        return;
                    else if (IsConnectionStatusCheckRunning == enumCheckRunning.running)
                    {
                        IsConnectionStatusCheckRunning = enumCheckRunning.again;
                        return;
                    }
                    IsConnectionStatusCheckRunning = enumCheckRunning.running;
                    ownsCheck = true;
                }

                cCheckConnectionResult connectionResult = await cFasdCockpitCommunicationBase.Instance.CheckConnection(new Version(2, 4, 4));

                IsAuthorizationSupported = connectionResult?.ApiConnectionInfo?.SupportAuthorisation ?? false;
                switch (connectionResult.ConnectionStatus)
                {
                    // Offline and error results poll on the short interval; an incompatible server
                    // keeps the long one.
                    case enumConnectionStatus.noConnection:
                    case enumConnectionStatus.noEndpoint:
                        {
                            if (ApiConnectionStatus != enumOnlineStatus.offline)
                                ApiConnectionStatus = enumOnlineStatus.offline;

                            timerInterval = timerInteralShort;
                            return;
                        }
                    case enumConnectionStatus.error:
                        {
                            ApiConnectionStatus = enumOnlineStatus.connectionError;

                            timerInterval = timerInteralShort;
                            return;
                        }

                    case enumConnectionStatus.incompatibleVersion:
                        {
                            ApiConnectionStatus = enumOnlineStatus.incompatibleServerVersion;
                            return;
                        }
                    case enumConnectionStatus.Connected:
                        {
                            // A reachable server still counts as illegalConfig while either
                            // configuration singleton is missing.
                            if ((cCockpitConfiguration.Instance == null) || (cF4SDCockpitXmlConfig.Instance == null))
                            {
                                ApiConnectionStatus = enumOnlineStatus.illegalConfig;
                            }
                            else
                            {
                                if (ApiConnectionStatus != enumOnlineStatus.online)
                                    ApiConnectionStatus = enumOnlineStatus.online;
                            }
                            break;
                        }
                }



                #region Load basic config if neccessary
                // Runs only on first start or late init, and only when configuration is missing.
                // Both loads run in parallel; if either fails, the check ends and illegalConfig
                // stays.
                if ((checkReason < cConnectionStatusHelper.enumCheckReason.heartBeat) && (ApiConnectionStatus == enumOnlineStatus.illegalConfig))
                {
                    Task<bool> loadConfigFilesTask = Task.Run(async () => await cFasdCockpitConfig.Instance.LoadConfigFilesAsync(cFasdCockpitCommunicationBase.Instance));
                    Task<bool> getCockpitConfig = Task.Run(async () => await cFasdCockpitConfig.Instance.GetCockpitConfiguration());

                    splashScreen?.SetStatusText(cMultiLanguageSupport.GetItem("StartUp.SplashScreen.LoadConfigs"));

                    await Task.WhenAll(loadConfigFilesTask, getCockpitConfig);
                    if (!(loadConfigFilesTask.Result && getCockpitConfig.Result))
                    {
                        return;
                    }

                }
                #endregion


                cF4sdUserInfo? userInfo;
                // Copied under the lock, so the rest of the check works on one reference even if
                // another thread replaces the shared one.
                lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                    userInfo = cFasdCockpitCommunicationBase.CockpitUserInfo;

                #region Authenticate User if necessary
                if (IsAuthorizationSupported)
                {
                    // Signs in again when nobody is signed in or when RenewUntil, compared in UTC,
                    // has passed. Otherwise the status from the switch above stays unless the
                    // signed-in user lacks the required role.
                    if ((userInfo == null) || (DateTime.UtcNow > userInfo.RenewUntil))
                    {
                        splashScreen?.SetStatusText(cMultiLanguageSupport.GetItem("StartUp.SplashScreen.AuthenticateUser"));


                        // Set before the logon, so a failed logon, a thrown exception or a missing
                        // role leaves the status unauthorized.
                        ApiConnectionStatus = enumOnlineStatus.unauthorized;
                        // The result is stored even when the role is missing. When a user comes
                        // back, the next check skips the logon until RenewUntil passes.
                        userInfo = await cFasdCockpitCommunicationBase.Instance.WinLogon();
                        lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                            cFasdCockpitCommunicationBase.CockpitUserInfo = userInfo;

                        // Only users with the Cockpit.User role go online, and analytics are set
                        // up for the session before the status changes.
                        if ((userInfo?.Roles == null) || (!userInfo.Roles.Contains("Cockpit.User")))
                        {
                            splashScreen?.SetStatusText(cMultiLanguageSupport.GetItem("StartUp.SplashScreen.NoAuthorization"));
                            cLogManager.LogEntry($"Cockpit User ({userInfo?.Name} with Id {userInfo?.Id}, has not the required permissions.", LogLevels.warn);
                        }
                        else
                        {
                            await Task.Run(async () =>
                            {
                                await cFasdCockpitConfig.Instance.InstantiateAnalyticsAsync(cFasdCockpitConfig.SessionId);
                            });

                            ApiConnectionStatus = enumOnlineStatus.online;
                        }
                    }
                    else if ((userInfo.Roles == null) || (!userInfo.Roles.Contains("Cockpit.User")))
                    {
                        ApiConnectionStatus = enumOnlineStatus.unauthorized;
                    }
                }
                else
                {
                    // Without authorization, the user id is looked up once from the Windows
                    // account name and domain. Guid.Empty means not found, which is logged; the
                    // status becomes online either way.
                    if (userInfo == null)
                    {
                        string cockpitUserName = Environment.UserName;
                        string cockpitUserDomain = Environment.UserDomainName;
                        Guid id = await cFasdCockpitCommunicationBase.Instance.GetUserIdByAccount(cockpitUserName, cockpitUserDomain);

                        if (id == Guid.Empty)
                        {
                            cLogManager.LogEntry($"Could not get UserId for cockpit user '{cockpitUserName}@{cockpitUserDomain}'.", LogLevels.error);
                        }
                        else
                        {
                            userInfo = new cF4sdUserInfo() { Id = id, AccountType = cF4sdUserInfo.enumAccountType.User };
                            lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                                cFasdCockpitCommunicationBase.CockpitUserInfo = userInfo;
                        }
                    }

                    ApiConnectionStatus = enumOnlineStatus.online;
                }
                #endregion

                // The M42 menu entry is enabled only while a user is known.
                if (App.M42OptionMenuItem != null)
                {
                    App.M42OptionMenuItem.Enabled = userInfo != null;
                }
                // Runs after the user is settled, since any M42 token is registered for that
                // user's id.
                await CheckAndRefreshM42Logon();

                await cFasdCockpitConfig.Instance.CheckAgentScriptAvailability();
            }
            catch (Exception error)
            {
                cLogManager.LogException(error);
            }
            finally
            {
                try
                {
                    lock (connectionStatusCheckLock)
                    {
                        // An again mark left by an overlapping call makes the next tick fire after
                        // 1 ms; the state returns to no whenever this call ran the check.
                        if (ownsCheck)
                        {
                            if (IsConnectionStatusCheckRunning == enumCheckRunning.again)
                                timerInterval = 1; // run as fast as possible immediately after this call, so don't wait for the next timer event
                            IsConnectionStatusCheckRunning = enumCheckRunning.no;
                        }
                    }
                }
                catch (Exception error)
                {
                    cLogManager.LogException(error);
                }

                // Any status other than online shows the offline overlay on the tray icon.
                if (ApiConnectionStatus == enumOnlineStatus.online)
                {
                    NotifyerSupport.SetNotifyIcon("Default");
                }
                else
                {
                    NotifyerSupport.SetNotifyIcon("Default", "OverlayOffline");
                }

                if (ApiConnectionStatus != oldConnectionStatus)
                {
                    OnApiConnectionStatusChanged();
                }

                // The resulting interval is 1 ms after an again mark, 30000 ms after offline or
                // error, and 300000 ms otherwise, unless the debug values replace these.
                timer.Interval = timerInterval;
                timer.Start();
            }
        }


        /// <summary>
        /// Ensures the signed-in user has a valid M42 logon, returning true when one exists or was
        /// just obtained. A logon whose renewUntil is still in the future is reused. Otherwise the
        /// configuration decides whether a logon is wanted: always, or when the user's
        /// additionalLogons lists M42; any other control value means no. The chosen method yields
        /// either a server token, which is registered for the user, or a user info change directly.
        /// The change is applied to the shared user info under its lock, and errors are logged and
        /// give false.
        /// </summary>
        private async Task<bool> CheckAndRefreshM42Logon()
        {
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                var userInfo = cFasdCockpitCommunicationBase.CockpitUserInfo;
                if (userInfo == null)
                    return false;

                // first: check if we already have M42 logon
                if (userInfo?.ValidLogonsUntil != null && userInfo.ValidLogonsUntil.TryGetValue(enumAdditionalAuthentication.M42, out cF4SDTokenValidityPeriod? tokenValidity))
                {
                    // An entry whose renewUntil has passed falls through to a new logon.
                    if (tokenValidity.renewUntil > DateTime.UtcNow)
                        return true;
                }


                bool checkM42Logon = false;

                if (cFasdCockpitConfig.Instance?.M42Config == null)
                    return false;

                cF4sdCockpitConfigM42 m42Config = cFasdCockpitConfig.Instance.M42Config;
                if (m42Config.Control == enumM42AuthenticationControl.always)
                    checkM42Logon = true;

                else if (m42Config.Control == enumM42AuthenticationControl.useRequired)
                {
                    if (userInfo?.additionalLogons == null)
                        return false;

                    if (userInfo.additionalLogons.Contains(enumAdditionalAuthentication.M42))
                        checkM42Logon = true;
                }

                if (!checkM42Logon)
                    return false;


                cF4sdCockpitM42BearerTokenInfo? m42ServerToken = null;
                cF4SdUserInfoChange? change = null;
                switch (m42Config.Method)
                {
                    case enumM42AuthenticationMethod.passthrough:
                        m42ServerToken = await cFasdCockpitCommunicationBase.Instance.M42.ValidateLogonPassthrough();
                        break;
                    case enumM42AuthenticationMethod.basic:
                        {
                            string user = m42Config.BasicUser;
                            // The basic and token methods decode the stored secret from the
                            // configuration before use.
                            string password = PrivateSecurePassword.Instance.Decode(m42Config.BasicPassword);
                            m42ServerToken = await cFasdCockpitCommunicationBase.Instance.M42.ValidateLogonBasic(user, password);

                            break;
                        }
                    case enumM42AuthenticationMethod.token:
                        {
                            string token = PrivateSecurePassword.Instance.Decode(m42Config.ApiToken);
                            m42ServerToken = await cFasdCockpitCommunicationBase.Instance.M42.ValidateLogonToken(token);

                            break;
                        }
                    case enumM42AuthenticationMethod.forms:
                        // The forms method gets its change straight from the event handler,
                        // without any token registration.
                        change = M42FormBasedAuthentication?.Invoke();
                        break;
                }
                // A token is used only when it is present and still valid in UTC. An already
                // expired one is dropped, and the method returns false.
                if ((m42ServerToken != null) && (m42ServerToken.Token != null) && (m42ServerToken.ValidUntil > DateTime.UtcNow))
                {
                    cF4SDTokenRegistration tokenRegistration = new cF4SDTokenRegistration()
                    {
                        UserId = userInfo.Id,
                        TokenType = cF4SDTokenRegistration.enumTokenType.m42Token,
                        Secret = m42ServerToken.Token
                    };
                    change = await cFasdCockpitCommunicationBase.Instance.RegisterExternalTokenAsync(tokenRegistration);
                }

                // if external authentication succeeded, let's store the token
                if (change != null)
                {
                    lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                        change.ChangeUserInfo(cFasdCockpitCommunicationBase.CockpitUserInfo);
                    return true;
                }
            }
            catch (Exception exError)
            {
                cLogManager.LogException(exError);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return false;
        }

        /// <summary>
        /// Public, so callers can push the current status to subscribers even without a change; the
        /// check also calls it when the status moved.
        /// </summary>
        public void OnApiConnectionStatusChanged()
        {
            ApiConnectionStatusChanged?.Invoke(ApiConnectionStatus);
        }
    }
}
