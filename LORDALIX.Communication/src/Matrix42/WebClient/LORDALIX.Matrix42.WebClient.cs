/*
 * Wraps an HttpClient for calling a server's REST services. A caller builds an instance for a
 * host. Then Open, LogonWithApiKeyAsync or one of the static Logon* helpers creates the
 * HttpClient, tests a TCP connection and picks Windows, explicit or bearer authentication. Later
 * requests use relative "./" paths resolved against the base address, mostly through HttpEnh, and
 * most of them pass the full URL, status and caller's tag to the optional Report delegate. Most
 * failures are caught, logged and turned into null, -1, false or an eReason value. PublishWorkflow
 * and SetComplianceRuleState let exceptions through. BearerToken, ApiKey and BearerLifeTime are
 * shared by the logon, CreateHttp and refresh methods, and CreateHttp must run again whenever they
 * change.
 */
using LORDALIX.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;


namespace LORDALIX.Matrix42.WebClient
{
    public class cM42WebClient : IDisposable
    {
        /// <summary>
        /// Added to the default User-Agent header of each HttpClient that CreateHttp builds.
        /// </summary>
        const string UserAgent = "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; rv:11.0) like Gecko ";
        const string constLogonApiKeyUrl = "./M42Services/api/ApiToken/GenerateAccessTokenFromApiToken";
        const string constWidgetUrl = "./m42Services/api/WidgetList/GetData/";
        const string constDataQueryUrl = "./m42Services/api/DataQuery/columns/?id=";
        const string constUserInfoUrl = "./m42Services/api/userinfo";
        const string constAddJounal = "./m42Services/api/Journal/Add";
        const string constDialogNew = "./m42Services/api/WidgetDialog/GetNewData/";
        const string constDialogUpdate = "./m42Services/api/WidgetDialog/UpdateData/";
        const string constDataQueryGetData = "./m42Services/api/DataQuery/";
        /// <summary>
        /// Template where {0} takes the workflow id; id "abc" gives
        /// ./m42Services/api/workflow/abc/latest/.
        /// </summary>
        const string constWorkflowGetLatest = "./m42Services/api/workflow/{0}/latest/";
        const string constWorkflowPublish = "./m42Services/api/workflow/publish/";
        const string constCoRuEnable = "./m42Services/api/compliancerule/enable/";
        const string constCoRuDisable = "./m42Services/api/compliancerule/disable/";
        /// <summary>
        /// Template where {0} takes a type name and {1} an object id; GetComplianceRuleState fills
        /// both.
        /// </summary>
        const string constFragmentInfo = "./m42Services/api/data/fragments/{0}/{1}/";
        /// <summary>
        /// The two placeholders are joined without a separator because GetFragmentListAsync passes
        /// {1} as a ready query string starting with '?'; name X and "?pagesize=10" give
        /// ./m42Services/api/data/fragments/X?pagesize=10.
        /// </summary>
        const string constFragmentList = "./m42Services/api/data/fragments/{0}{1}";
        const string constLogonWinAccount = "./M42Services/api/login/win";
        const string constDataObjectDelete = "./M42Services/api/dataobject/delete";
        /// <summary>
        /// JSON body template for GetObjectDataContent; doubled braces become literal braces under
        /// string.Format, so id "abc" and type "T" yield
        /// {"Objects":[{"ObjectIds":["abc"],"TypeName":"T"}]}.
        /// </summary>
        const string constObjectList = "{{\"Objects\":[{{\"ObjectIds\":[\"{0}\"],\"TypeName\":\"{1}\"}}]}}";

        #region util
        /// <summary>
        /// Runs once before the type is first used; the subscription keeps NetworkAvailable current
        /// after it gets its first value from GetIsNetworkAvailable.
        /// </summary>
        static cM42WebClient()
        {
            NetworkChange.NetworkAvailabilityChanged += AvailabilityChanged;
        }

        /// <summary>
        /// Raised by the platform on network changes; it only records the new availability flag.
        /// </summary>
        private static void AvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            NetworkAvailable = e.IsAvailable;
        }

        /// <summary>
        /// Taken by the constructor when no credentials are passed, so setting it moves new
        /// instances to explicit credentials, and CreateHttp then adds no bearer header for them.
        /// </summary>
        public static NetworkCredential DefaultCredentials = null;
        /// <summary>
        /// Filled from cLogManager.DefaultLogger by the first constructor call if it is still null;
        /// the request methods log through it, while logon and connection checks log through
        /// cLogManager directly.
        /// </summary>
        public static cLogger Logger;
        /// <summary>
        /// Protocol choice for instances whose constructor receives UseSSL as null.
        /// </summary>
        public static bool UseSSLDefault = true;
        public static bool IgnoreSSLFaults = false;
        /// <summary>
        /// Starts from the network state at type initialization and is updated only by
        /// AvailabilityChanged.
        /// </summary>
        public static bool NetworkAvailable { get; private set; } = NetworkInterface.GetIsNetworkAvailable();
        /// <summary>
        /// Timeout in seconds for each HttpClient that CreateHttp builds; a change affects only
        /// clients built afterwards.
        /// </summary>
        public static int DefaultTimeout = 120;

        /// <summary>
        /// Sets the Default User language for all new instances
        /// </summary>
        public static string DefaultUserLanguage;



        #endregion 

        /// <summary>
        /// Explicit credentials; when null, CreateHttp falls back to the bearer token or to the
        /// process's default credentials.
        /// </summary>
        public NetworkCredential Credentials;
        /// <summary>
        /// Report receives the full URL, the HTTP status, a reason text and the caller's tag.
        /// Timeouts are reported as 408 and failures without a response as -1. The reason text is
        /// empty on success.
        /// </summary>
        public delegate void ReportDelegate(string Url, int Status, string Reason, string Tag);
        public ReportDelegate Report;

        #region Init/Open/Close/Connect

        /// <summary>
        /// Sent as Accept-Language and Explicit-Language headers when not null; CreateHttp reads
        /// it, so a change needs a new CreateHttp to take effect.
        /// </summary>
        public string UserLanguage;




        public string Server { get; private set; }
        public string ApiKey { get; private set; }
        /// <summary>
        /// Set by SetBearerToken or LogonWithApiKeyAsync; during an API key logon it briefly holds
        /// the API key itself.
        /// </summary>
        public string BearerToken { get; private set; }
        /// <summary>
        /// UTC time after which TryRefreshHttp renews the token. It stays MaxValue until an API key
        /// logon succeeds, so without one it never triggers a renewal.
        /// </summary>
        public DateTime BearerLifeTime { get; private set; } = DateTime.MaxValue;




        /// <summary>
        /// Null until Open or a logon runs, and null again after Dispose; most request methods test
        /// for null and return their empty result.
        /// </summary>
        public HttpClient Http;
        /// <summary>
        /// Wrapper created in the constructor and given this instance; most requests go through it
        /// with the relative URL constants.
        /// </summary>
        public cM42Http HttpEnh;
        /// <summary>
        /// Handler of the current Http, replaced on every CreateHttp.
        /// </summary>
        public HttpClientHandler _httpHandler;
        private bool disposed;
        /// <summary>
        /// Chooses https or http for the base address that CreateHttp builds.
        /// </summary>
        public bool UseSSL = true;

        /// <summary>
        /// Only stores settings and creates HttpEnh; no HttpClient exists until Open,
        /// LogonWithApiKeyAsync or a static logon helper runs. A null UseSSL or null Credentials
        /// falls back to the static defaults.
        /// </summary>
        public cM42WebClient(string Server, string userLanguage = null, bool? UseSSL = null, NetworkCredential Credentials = null)
        {
            if (Logger == null)
            {
                Logger = cLogManager.DefaultLogger;
            }
            this.Server = Server;

            if (UseSSL == null)
            {
                this.UseSSL = UseSSLDefault;
            }
            else
            {
                this.UseSSL = (bool)UseSSL;
            }

            if (Credentials == null)
            {
                this.Credentials = DefaultCredentials;
            }
            else
            {
                this.Credentials = Credentials;
            }

            UserLanguage = userLanguage;

            HttpEnh = new cM42Http(this);
        }

        /// <summary>
        /// Builds a fresh handler and HttpClient from the current Credentials, BearerToken,
        /// UserLanguage, UseSSL and Server, and disposes the previous Http; callers run it again
        /// after any of these change. Authentication follows one of three paths: explicit
        /// credentials, a bearer header without default credentials, or the process's default
        /// credentials when neither is set.
        /// </summary>
        private void CreateHttp()
        {
            var handler = new HttpClientHandler();

            handler.PreAuthenticate = true;

            if (Credentials == null)
            {
                if (BearerToken != null)
                {
                    handler.UseDefaultCredentials = false;
                    handler.PreAuthenticate = false;
                }
                else
                {
                    handler.UseDefaultCredentials = true;
                }
            }
            else
            {
                handler.Credentials = Credentials;
            }

            handler.AutomaticDecompression = DecompressionMethods.GZip |
                                             DecompressionMethods.Deflate;
            // Cookies from the server live in this handler's container, so they last only until
            // the next CreateHttp replaces the handler.
            handler.UseCookies = true;

            // Disposing the old client cancels any request still running on it.
            Http?.Dispose();
            Http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(DefaultTimeout)};

            // The header is added only in the same case that disabled default credentials above,
            // so configured Credentials take precedence over a token.
            if (Credentials == null && BearerToken != null)
            {
                Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
            }


            Http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            Http.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);


            if (UserLanguage != null)
            {
                Http.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(UserLanguage));
                Http.DefaultRequestHeaders.Add("Explicit-Language", UserLanguage);
            }

            string strProt = "http";
            if (UseSSL)
            {
                strProt = "https";
            }


            string Url = strProt + "://" + Server;
            Http.BaseAddress = new Uri(Url);

            _httpHandler = handler;
        }

        /// <summary>
        /// Outcome of RefreshHttp: unchanged when no API key is stored, otherwise validAuth or
        /// noAuth after a new API key logon.
        /// </summary>
        public enum enumRefreshResult
        {
            unchanged,
            noAuth,
            validAuth
        }

        /// <summary>
        /// Classifies connection and request outcomes; GetReason maps HTTP status codes onto it,
        /// and NoError is an alias for ok.
        /// </summary>
        public enum eReason
        {
            ok = 0,
            timeout = 1,
            offline = 2,
            unauthorized = 3,
            servererror = 4,
            internalerror = 5,
            invalidtrust = 6,
            NoError = ok
        }

        /// <summary>
        /// Unlike TryRefreshHttp, logs on again whenever an API key is stored, whatever
        /// BearerLifeTime says; every failure reason collapses into noAuth.
        /// </summary>
        public async Task<enumRefreshResult> RefreshHttp()
        {
            if (ApiKey != null)
            {
                var lRes = await LogonWithApiKeyAsync(ApiKey);
                return lRes == eReason.ok ? enumRefreshResult.validAuth : enumRefreshResult.noAuth;
            }
            return enumRefreshResult.unchanged;
        }

        /// <summary>
        /// Checks if Http is assigned and renews bearer if neccessary
        /// </summary>
        /// <returns>true if a working Http var is available</returns>
        public async Task<bool> TryRefreshHttp()
        {
            try
            {
                // A null Http means that neither Open nor a logon has run, or that the client was
                // disposed.
                if (Http == null)
                {
                    return false;
                }

                // Renewal happens only after an earlier successful API key logon, and only once
                // BearerLifeTime has passed. That time is already set 30% early. A token given
                // only through SetBearerToken is never renewed here.
                if (ApiKey != null)
                {
                    var Life = BearerLifeTime;
                    if (Life < DateTime.UtcNow)
                    {
                        return await LogonWithApiKeyAsync(ApiKey) == eReason.ok;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Only stores the token. It takes effect on the next CreateHttp, for example through Open,
        /// and only while Credentials is null.
        /// </summary>
        public void SetBearerToken(string Token)
        {
            BearerToken = Token;
        }
        /// <summary>
        /// Rebuilds Http, then tests a raw TCP connection to the host; ok means the port accepts
        /// connections, not that authentication will work.
        /// </summary>
        public async Task<eReason> Open()
        {
            CreateHttp();
            if (Http == null)
            {
                return eReason.internalerror;
            }

            return await CheckOnline();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing the client and setting Http to null makes later calls behave as before Open,
        /// returning null, -1 or false. The flag makes a repeated call return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Free other state (managed objects).
                if (Http != null)
                {
                    Http.Dispose();
                }

                Http = null;
            }

            // Indicate that the instance has been disposed.
            disposed = true;
        }

        /// <summary>
        /// The finalizer passes false, so it touches no managed objects and only sets the flag.
        /// </summary>
        ~cM42WebClient()
        {
            Dispose(false);
        }


        #endregion

        #region Get Http Stuff true Bearer etc

        private string GetLastUrl(string Url)
        {
            if (Url.StartsWith("./"))
            {
                return Http.BaseAddress.ToString() + Url.Remove(0, 2);
            }

            return Url;
        }

        /// <summary>
        /// Overload that runs the logon without a cancellation token.
        /// </summary>
        public async Task<eReason> LogonWithApiKeyAsync(string ApiKey)
        {
            return await LogonWithApiKeyAsync(ApiKey, CancellationToken.None);
        }

        /// <summary>
        /// Exchanges an API key for an access token in two passes. First the key itself serves as
        /// the bearer when opening a client and posting to the token endpoint. On success the
        /// returned token replaces the key, and CreateHttp builds the client for later calls.
        /// ApiKey is stored only on success, which is what enables RefreshHttp and TryRefreshHttp.
        /// </summary>
        public async Task<eReason> LogonWithApiKeyAsync(string ApiKey, CancellationToken Cancel)
        {
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                cLogManager.LogEntry($"Logging on with API key for language: {UserLanguage}");

                // Must be set before Open so that CreateHttp puts the API key into the
                // Authorization header of the token request, as long as no Credentials are
                // configured.
                BearerToken = ApiKey;
                var reason = await Open();
                if (reason != eReason.ok)
                {
                    if (cLogManager.DefaultLogger.IsDebug)
                    {
                        cLogManager.LogEntry("Could not get a valid TCP connection to server " + Server + ".", LogLevels.warning);
                    }

                    return reason;
                }

                if (cLogManager.DefaultLogger.IsDebug)
                {
                    cLogManager.LogEntry("TCP connection to server " + Server + " established sucessfull.");
                }

                // Goes straight through Http rather than HttpEnh, with no request body. A
                // cancellation during the send throws and ends in internalerror through the outer
                // catch. The checks that follow turn a later cancellation into timeout.
                var resHttp = await Http.PostAsync(constLogonApiKeyUrl, null, Cancel);

                if (Cancel.IsCancellationRequested)
                {
                    return eReason.timeout;
                }

                string strRes = null;
                // The body is read as a string first. If that throws, for example because the
                // declared charset cannot be used, it is read again as bytes and decoded as UTF-8,
                // so the text is still there for the checks below.
                try
                {
                    strRes = await resHttp.Content.ReadAsStringAsync();
                }
                catch
                {
                    // ignore
                }

                if (strRes == null)
                {
                    try
                    {
                        var byRes = await resHttp.Content.ReadAsByteArrayAsync();
                        strRes = Encoding.UTF8.GetString(byRes);
                    }
                    catch 
                    {
                        //ignore
                    }
                    
                }

                if (Cancel.IsCancellationRequested)
                {
                    return eReason.timeout;
                }

                if (resHttp.IsSuccessStatusCode)
                {
                    // A success status whose body is the literal JSON null means the server issued
                    // no token for this key.
                    if (strRes == "null")
                    {
                        if (cLogManager.DefaultLogger.IsDebug)
                        {
                            cLogManager.LogEntry("Could not get a bearer token from API token, maybe the API token is wrong or doesn't exist.", LogLevels.warning);
                        }

                        return eReason.unauthorized;
                    }

                    var Result = JsonConvert.DeserializeObject<cApiAuthResult>(strRes);

                    // The lifetime is converted with Convert.ToDateTime and then to UTC so that it
                    // can be compared with DateTime.UtcNow here and in TryRefreshHttp.
                    var LifeTime = Convert.ToDateTime(Result.LifeTime);
                    LifeTime = LifeTime.ToUniversalTime();
                    // Worked example: a lifetime one hour away gives 3600 s and a Wiggle of 1080
                    // s, so BearerLifeTime falls 42 minutes from now and renewal starts 18 minutes
                    // before the real expiry.
                    var WiggleTime = LifeTime - DateTime.UtcNow;
                    double Wiggle = WiggleTime.TotalSeconds * 0.3; //30% Wiggle to ensure a new bearer always exists, will be renewed 30% before expiration
                    BearerLifeTime = LifeTime - TimeSpan.FromSeconds(Wiggle);

                    SetBearerToken(Result.RawToken);
                    // The key is kept for later renewals. CreateHttp then rebuilds the client so
                    // that its Authorization header carries the new access token instead of the
                    // key.
                    this.ApiKey = ApiKey;
                    CreateHttp();
                    cLogManager.LogEntry($"Succesfull logged on with API key for language: {UserLanguage}");
                    return eReason.ok;
                }

                if (cLogManager.DefaultLogger.IsDebug)
                {
                    cLogManager.DefaultLogger.LogHttpResponseMessage(resHttp, strRes, LogLevels.warning);
                } 

                if (resHttp.StatusCode == HttpStatusCode.InternalServerError && strRes != null && strRes.Contains("securityexception"))
                {
                    // the server returns Http error code 500 in case of a wrong API key
                    return eReason.unauthorized;
                }
                // Any other failing status is classified by GetReason.
                return GetReason(resHttp.StatusCode);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            // Reached only after an exception has been logged; the finally block still logs the
            // method end.
            return eReason.internalerror;
        }

        /// <summary>
        /// Examples: 403 gives unauthorized, 504 gives timeout and 503 gives offline; any status
        /// not listed, such as 400 or 500, becomes servererror.
        /// </summary>
        private static eReason GetReason(HttpStatusCode Status)
        {
            switch (Status)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.ProxyAuthenticationRequired:
                    {
                        return eReason.unauthorized;
                    }
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.GatewayTimeout:
                    {
                        return eReason.timeout;
                    }
                case HttpStatusCode.NotFound:
                case HttpStatusCode.NotImplemented:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                    {
                        return eReason.offline;
                    }
            }

            return eReason.servererror;
        }

        public async Task<cM42UserInfoResult> GetUserInfoAsync(string ReportTag = null)
        {
            return await GetUserInfoAsync(CancellationToken.None, ReportTag);
        }

        /// <summary>
        /// Returns a result object in every case, with Reason telling the outcome. UserInfo keeps
        /// the raw JSON, while User is set only when the body deserializes with a non-null Id. When
        /// Http is null the object is returned as constructed.
        /// </summary>
        public async Task<cM42UserInfoResult> GetUserInfoAsync(CancellationToken Token, string ReportTag = null, bool logDetailed = false)
        {
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            cM42UserInfoResult RetVal = new cM42UserInfoResult();
            try
            {
                if (Http == null)
                {
                    return RetVal;
                }

                string strUrl2 = GetLastUrl(constUserInfoUrl);

                // The user name appears only in log messages: the configured credential's name if
                // there is one, otherwise the process account.
                string strUser = Environment.UserName;
                if (Credentials != null)
                {
                    strUser = Credentials.UserName;
                }

                try
                {
                    // The response body is read on success, and on failure only when debug logging
                    // is on.
                    var resHttp = await HttpEnh.GetAsync(constUserInfoUrl, Token);

                    if (resHttp.IsSuccessStatusCode)
                    {
                        var strRes = await resHttp.Content.ReadAsStringAsync();
                        // Success is reported as 200 whatever 2xx code actually arrived.
                        Report?.Invoke(strUrl2, (int)HttpStatusCode.OK, "", ReportTag);

                        RetVal.UserInfo = strRes;
                        if (!string.IsNullOrEmpty(strRes))
                        {
                            try
                            {
                                // A deserialization failure only logs a warning; Reason still ends
                                // as ok, with UserInfo holding the raw text.
                                var uinf = JsonConvert.DeserializeObject<cM42UserUserInfo>(strRes);
                                if (uinf?.Id != null)
                                {
                                    RetVal.User = uinf;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogEntry(LogLevels.warning, $"Error while json deserilisation of M42 user info.");
                                Logger.LogException(LogLevels.warning, ex);
                            }
                        }

                        RetVal.Reason = eReason.ok;
                    }
                    else
                    {
                        if (Logger.IsDebug)
                        {
                            var strRes = await resHttp.Content.ReadAsStringAsync();
                            Logger.LogHttpResponseMessage(resHttp, strRes, LogLevels.debug);
                        }
                        Report?.Invoke(strUrl2, (int)resHttp.StatusCode, resHttp.ReasonPhrase, ReportTag);
                        RetVal.Reason = GetReason(resHttp.StatusCode);
                    }
                    resHttp = null;
                }
                catch (TaskCanceledException ex)
                {
                    Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 user info for user {strUser}");
                    Logger.LogException(LogLevels.error, ex);
                    Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);

                    RetVal.Reason = eReason.timeout;
                }
                catch (HttpRequestException ex)
                {
                    // Connection-level failures: a TrustFailure WebException as inner exception
                    // sets invalidtrust. Other cases leave Reason as constructed and make no
                    // Report call. The innermost known exception is the one that gets logged.
                    var ExceptEx = (Exception)ex;
                    if (ex.InnerException != null)
                    {
                        ExceptEx = ex.InnerException;
                        var webex = ex.InnerException as WebException;
                        if (webex != null)
                        {
                            if (webex.Status == WebExceptionStatus.TrustFailure)
                            {
                                RetVal.Reason = eReason.invalidtrust;
                            }

                            ExceptEx = webex;
                        }
                    }

                    Logger.LogEntry(LogLevels.error, $"Error getting M42 user info for user {strUser}");
                    Logger.LogException(LogLevels.error, ExceptEx);
                }
                catch (Exception ex)
                {
                    Logger.LogEntry(LogLevels.error, $"Error getting M42 user info for user {strUser}");
                    Logger.LogException(LogLevels.error, ex);
                    Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
                    RetVal.Reason = eReason.internalerror;
                }
                return RetVal;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return RetVal;
        }

        /// <summary>
        /// Windows-account logon in two steps. A client using Credentials or the process's default
        /// credentials calls the login endpoint, whose JSON names a redirect URI with the access
        /// token in its fragment. A second client, given that token as bearer and the requested
        /// language, then fetches the user info. Null is returned only when an exception escapes.
        /// </summary>
        public static async Task<cM42UserInfoResult> LogonWin(string m42Server, string userLanguage = null, bool? UseSSL = null, NetworkCredential Credentials = null)
        {
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                var RetVal = new cM42UserInfoResult();

                // This first client is built without a language; userLanguage applies only to the
                // second client.
                using (var m42 = new cM42WebClient(m42Server, null, UseSSL, Credentials))
                {

                var reason = await m42.Open();
                if (reason != eReason.ok)
                {
                    RetVal.Reason = reason;
                    return RetVal;
                }

                var httpInfo = await m42.HttpEnh.GetAsync(constLogonWinAccount);
                if (!httpInfo.IsSuccessStatusCode)
                {
                    RetVal.Reason = GetReason(httpInfo.StatusCode);
                    return RetVal;
                }

                var strInfo = await httpInfo.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(strInfo))
                {
                    RetVal.Reason = eReason.servererror;
                    return RetVal;
                }

                var objInfo = JsonConvert.DeserializeObject<cM42WinLogonApiResult>(strInfo);
                if (objInfo == null || string.IsNullOrEmpty(objInfo.RedirectUri))
                {
                    RetVal.Reason = eReason.servererror;
                    return RetVal;
                }
                var objUri = new Uri(objInfo.RedirectUri);
                if (string.IsNullOrEmpty(objUri?.Fragment))
                {
                    RetVal.Reason = eReason.servererror;
                    return RetVal;
                }

                // Uri.Fragment keeps its leading '#', so for "#access_token=abc&x=1" the first
                // item "#access_token=abc" matches the case below. Only items that split into
                // exactly two parts are considered.
                var strArr = objUri.Fragment.Split(new char[] { '&' });

                string _AccessToken = null;
                foreach (var strItem in strArr)
                {
                    var iArr = strItem.Split(new char[] { '=' });
                    if (iArr.Length == 2)
                    {
                        switch (iArr[0])
                        {
                            case "#access_token":
                                _AccessToken = iArr[1];
                                break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(_AccessToken))
                {
                    RetVal.Reason = eReason.unauthorized;
                    return RetVal;
                }

                // The token's payload supplies the expiry stored below; a payload that cannot be
                // read counts as a server error.
                var payload = cM42TokenPayload.GetAccessPayload(_AccessToken);
                if (payload == null)
                {
                    RetVal.Reason = eReason.servererror;
                    return RetVal;
                }

                using (var m42_2 = new cM42WebClient(m42Server, userLanguage))
                {
                m42_2.SetBearerToken(_AccessToken);
                reason = await m42_2.Open();
                if (reason != eReason.ok)
                {
                    RetVal.Reason = reason;
                    return RetVal;
                }

                var r = await m42_2.GetUserInfoAsync();
                if (r == null || (r.Reason != eReason.ok))
                {
                    RetVal.Reason = r.Reason;
                    return RetVal;
                }

                r.BearerToken = _AccessToken;
                r.BearerValidUntil = payload.dtExpiered;

                return r;
                }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }

        /// <summary>
        /// Logon M42 server for logon with API token see https://...m42/m42Services/swagger/
        /// </summary>
        /// <param name="m42Server"></param>
        /// <param name="Token"></param>
        /// <returns></returns>
        public static async Task<cM42UserInfoResult> LogonToken(string m42Server, string Token, string userLanguage = null, bool? UseSSL = null)
        {
            return await LogonToken(m42Server, Token, CancellationToken.None, userLanguage, UseSSL);
        }

        /// <summary>
        /// Logon M42 server for logon with API token see https://...m42/m42Services/swagger/
        /// </summary>
        /// <param name="m42Server"></param>
        /// <param name="Token"></param>
        /// <returns></returns>
        public static async Task<cM42UserInfoResult> LogonToken(string m42Server, string Token, CancellationToken Cancel, string userLanguage = null, bool? UseSSL = null)
        {
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            // The token here is an API key. LogonWithApiKeyAsync exchanges it and user info is
            // read with the resulting bearer. BearerValidUntil receives BearerLifeTime, which
            // already lies 30% before the real expiry. Null is returned only after an exception.
            try
            {
                cM42UserInfoResult RetVal = new cM42UserInfoResult();
                using (var m42 = new cM42WebClient(m42Server, userLanguage, UseSSL))
                {
                var reason = await m42.LogonWithApiKeyAsync(Token);
                if (reason != eReason.ok)
                {
                    RetVal.Reason = reason;
                    return RetVal;
                }

                RetVal = await m42.GetUserInfoAsync();

                if (RetVal.Reason == eReason.ok)
                {
                    RetVal.BearerToken = m42.BearerToken;

                    RetVal.BearerValidUntil = m42.BearerLifeTime;
                }

                return RetVal;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }

        public static async Task<cM42UserInfoResult> LogonBearer(string m42Server, string AccessToken, CancellationToken Token, string userLanguage = null, bool? UseSSL = null, bool LogDetailed = false)
        {
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // Checks an existing access token by opening a client with it and reading user
                // info. On success the token and its payload's expiry go into the result. An
                // unreadable payload leaves BearerValidUntil as the result object set it. Null is
                // returned only after an exception.
                cM42UserInfoResult RetVal = new cM42UserInfoResult();
                using (var m42 = new cM42WebClient(m42Server, userLanguage, UseSSL))
                {
                m42.SetBearerToken(AccessToken);

                var reason = await m42.Open();
                if (reason != eReason.ok)
                {
                    cLogManager.LogEntry($"Could not open connection to M42 server {m42Server}, reason: " + reason.ToString());
                    RetVal.Reason = reason;
                    return RetVal;
                }

                RetVal = await m42.GetUserInfoAsync(Token, null, LogDetailed);

                if (RetVal.Reason == eReason.ok)
                {
                    RetVal.BearerToken = m42.BearerToken;
                    var payload = cM42TokenPayload.GetAccessPayload(AccessToken, LogDetailed);
                    if (payload != null)
                    {
                        RetVal.BearerValidUntil = payload.dtExpiered;
                    }
                }

                return RetVal;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }

        /// <summary>
        /// Paging and search values are appended only when given. pageSize 50, page 2 and search "a
        /// b" build &amp;PageSize=50&amp;Page=2&amp;Search=a+b, and the leading '&amp;' becomes
        /// '?'. Returns the body, or null after a failure has been logged and reported.
        /// </summary>
        public async Task<string> GetWidgetContentStringAsync(string Id, int? pageSize = null, int? page = null, string search = null, string ReportTag = null)
        {
            if (Http == null)
            {
                return null;
            }

            var strParam = "";
            if (pageSize != null)
            {
                strParam += $"&PageSize={pageSize}";
            }

            if (page != null)
            {
                strParam += $"&Page={page}";
            }

            if (search != null)
            {
                strParam += "&Search=" + HttpUtility.UrlEncode(search);
            }

            if (strParam.StartsWith("&"))
            {
                strParam = "?" + strParam.Remove(0, 1);
            }

            string strUrl = constWidgetUrl + Id + strParam;
            string strUrl2 = GetLastUrl(strUrl);
            try
            {
                string strRes = await HttpEnh.GetStringAsync(strUrl);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.OK, "", ReportTag);
                return strRes;
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }
            catch (HttpException ex)
            {
                var httpcode = ex.GetHttpCode();
                var htmlmsg = ex.GetHtmlErrorMessage();
                Logger.LogEntry(LogLevels.error, $"HTTP error getting M42 widget list content with id={Id} and HTTP error code={httpcode}");
                Logger.LogEntry(LogLevels.error, "Error message: " + htmlmsg);
                Report?.Invoke(strUrl2, httpcode, htmlmsg, ReportTag);
            }

            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return null;
        }

        /// <summary>
        /// Requests a one-row page and reads the total from the TotalCount response header instead
        /// of the body, so a header value of 137 returns 137. A failing status, a missing header or
        /// a non-numeric value gives -1. Report is called for every response, success or not.
        /// </summary>
        public async Task<int> GetWidgetContentCount(string Id, string search = null, string ReportTag = null)
        {
            if (Http == null)
            {
                return -1;
            }

            var strParam = "";

            strParam += $"&PageSize=1";
            strParam += $"&Page=0";


            if (search != null)
            {
                strParam += "&Search=" + HttpUtility.UrlEncode(search);
            }

            if (strParam.StartsWith("&"))
            {
                strParam = "?" + strParam.Remove(0, 1);
            }

            string strUrl = constWidgetUrl + Id + strParam;
            string strUrl2 = GetLastUrl(strUrl);
            try
            {
                var resHttp = await HttpEnh.GetAsync(strUrl);
                Report?.Invoke(strUrl2, (int)resHttp.StatusCode, resHttp.IsSuccessStatusCode ? "" : resHttp.ReasonPhrase, ReportTag);
                if (!resHttp.IsSuccessStatusCode)
                {
                    return -1;
                }

                if (!resHttp.Headers.Contains("TotalCount"))
                {
                    return -1;
                }

                if (!resHttp.Headers.TryGetValues("TotalCount", out IEnumerable<string> values))
                {
                    return -1;
                }

                // The first header value that parses as an integer is the result.
                foreach (string strCount in values)
                {
                    if (int.TryParse(strCount, out int iRetval))
                    {
                        return iRetval;
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }
            catch (HttpException ex)
            {
                var httpcode = ex.GetHttpCode();
                var htmlmsg = ex.GetHtmlErrorMessage();
                Logger.LogEntry(LogLevels.error, $"HTTP error getting M42 widget list content with id={Id} and HTTP error code={httpcode}");
                Logger.LogEntry(LogLevels.error, "Error message: " + htmlmsg);
                Report?.Invoke(strUrl2, httpcode, htmlmsg, ReportTag);
            }

            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return -1;
        }

        /// <summary>
        /// Calls the data query columns endpoint with the id as query parameter and returns the raw
        /// body, or null after a failure has been logged and reported.
        /// </summary>
        public async Task<string> GetDataQueryStringAsync(string Id, string ReportTag = null)
        {
            if (Http == null)
            {
                return null;
            }

            string strUrl = constDataQueryUrl + Id;
            string strUrl2 = GetLastUrl(strUrl);
            try
            {
                string strRes = await HttpEnh.GetStringAsync(strUrl);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.OK, "", ReportTag);
                return strRes;
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 data query content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }
            catch (HttpException ex)
            {
                var httpcode = ex.GetHttpCode();
                var htmlmsg = ex.GetHtmlErrorMessage();
                Logger.LogEntry(LogLevels.error, $"HTTP error while getting M42 data query content with with id={Id} and HTTP error code={httpcode}");
                Logger.LogEntry(LogLevels.error, "Error message: " + htmlmsg);
                Report?.Invoke(strUrl2, httpcode, htmlmsg, ReportTag);
            }
            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error getting M42 data query content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return null;
        }

        /// <summary>
        /// Same handling as GetDataQueryStringAsync, but the id goes into the path of the data
        /// query endpoint.
        /// </summary>
        public async Task<string> GetDataQueryDataStringAsync(string Id, string ReportTag = null)
        {
            if (Http == null)
            {
                return null;
            }

            string strUrl = constDataQueryGetData + Id;
            string strUrl2 = GetLastUrl(strUrl);
            try
            {
                string strRes = await HttpEnh.GetStringAsync(strUrl);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.OK, "", ReportTag);
                return strRes;
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 data query content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }
            catch (HttpException ex)
            {
                var httpcode = ex.GetHttpCode();
                var htmlmsg = ex.GetHtmlErrorMessage();
                Logger.LogEntry(LogLevels.error, $"HTTP error while getting M42 data query content with id={Id} and HTTP error code={httpcode}");
                Logger.LogEntry(LogLevels.error, "Error message: " + htmlmsg);
                Report?.Invoke(strUrl2, httpcode, htmlmsg, ReportTag);
            }
            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error getting M42 data query content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return null;
        }

        /// <summary>
        /// Calls the widget's /Count path and expects a bare integer body: "42" returns 42. A
        /// non-numeric body is reported with status -1 and also gives -1.
        /// </summary>
        public async Task<int> GetWidgetContentCountAsync(string Id, string ReportTag = null)
        {
            if (Http == null)
            {
                return -1;
            }

            string strUrl = constWidgetUrl + Id + "/Count";
            string strUrl2 = GetLastUrl(strUrl);
            try
            {
                string strRes = await HttpEnh.GetStringAsync(strUrl);
                if (int.TryParse(strRes, out int iRetval))
                {
                    Report?.Invoke(strUrl2, (int)HttpStatusCode.OK, "", ReportTag);
                    return iRetval;
                }

                Report?.Invoke(strUrl2, -1, "not a number: " + strRes, ReportTag);
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }
            catch (HttpException ex)
            {
                var httpcode = ex.GetHttpCode();
                var htmlmsg = ex.GetHtmlErrorMessage();
                Logger.LogEntry(LogLevels.error, $"HTTP error getting M42 widget list content with id={Id} and HTTP error code={httpcode}");
                Logger.LogEntry(LogLevels.error, "Error message: " + htmlmsg);
                Report?.Invoke(strUrl2, httpcode, htmlmsg, ReportTag);
            }

            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return -1;
        }

        /// <summary>
        /// Fetches widget data by POST with no body and hands back the response stream, which the
        /// caller then owns and disposes; null after any failure.
        /// </summary>
        public async Task<Stream> GetWidgetContentStreamAsync(string Id, string ReportTag = null)
        {
            if (Http == null)
            {
                return null;
            }

            string strUrl = constWidgetUrl + Id;
            string strUrl2 = GetLastUrl(strUrl);

            try
            {
                var resHttp = await HttpEnh.PostAsync(strUrl,null);
                if (resHttp.IsSuccessStatusCode)
                {
                    Report?.Invoke(strUrl2, (int)resHttp.StatusCode, "", ReportTag);

                    var Stream = await resHttp.Content.ReadAsStreamAsync();
                    return Stream;
                }
                else
                {
                    Logger.LogEntry(LogLevels.error, $"HTTP error while getting M42 widget list content with id={Id}: {resHttp.ReasonPhrase} (StatusCode = {resHttp.StatusCode})");
                    Report?.Invoke(strUrl2, (int)resHttp.StatusCode, resHttp.ReasonPhrase, ReportTag);
                }
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }

            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error getting M42 widget list content with id={Id}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return null;
        }

        /// <summary>
        /// Posts the advanced search text as the request body to the widget URL and returns the
        /// response body, or null on failure.
        /// </summary>
        public async Task<string> GetWidgetContentStringAdvancedAsync(string Id, string AdvancedSearch, string ReportTag = null)
        {
            return await privSendReceive(constWidgetUrl + Id, AdvancedSearch, ReportTag);
        }

        /// <summary>
        /// Posts Content as UTF-8 text and returns the response only for a success status; failures
        /// and exceptions are logged, reported and yield null. A null Content makes the
        /// StringContent constructor throw, which ends in the general catch with status -1.
        /// </summary>
        async Task<HttpResponseMessage> privSendString(string Url, string Content, string ReportTag)
        {
            string strUrl2 = GetLastUrl(Url);

            try
            {
                var pContent = new StringContent(Content, Encoding.UTF8);
                var resHttp = await HttpEnh.PostAsync(Url, pContent);
                if (resHttp.IsSuccessStatusCode)
                {
                    Report?.Invoke(strUrl2, (int)resHttp.StatusCode, "", ReportTag);
                    return resHttp;
                }
                else
                {
                    Logger.LogEntry(LogLevels.error, $"Error while sending content to {Url}: {resHttp.ReasonPhrase} (StatusCode = {resHttp.StatusCode})");
                    Report?.Invoke(strUrl2, (int)resHttp.StatusCode, resHttp.ReasonPhrase, ReportTag);
                }
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, $"Timeout while sending to {strUrl2}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }

            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error while sending content to {strUrl2}");
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return null;
        }

        /// <summary>
        /// Reduces privSendString to success or failure; the response body is never read.
        /// </summary>
        async Task<bool> privSend(string Url, string Content, string ReportTag)
        {
            var resHttp = await privSendString(Url, Content, ReportTag);

            if (resHttp == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the response body as text, or null when the send failed, the response had no
        /// content or reading it threw.
        /// </summary>
        async Task<string> privSendReceive(string Url, string Content, string ReportTag)
        {
            try
            {
                var resHttp = await privSendString(Url, Content, ReportTag);
                if (resHttp == null)
                {
                    return null;
                }

                if (resHttp.Content == null)
                {
                    return null;
                }

                var strRes = await resHttp.Content.ReadAsStringAsync();

                return strRes;
            }
            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, $"Error while getting response content from {Url}");
                Logger.LogException(LogLevels.error, ex);
            }

            return null;
        }

        public async Task<bool> SendJournalEntry(string jsonEntry, string ReportTag = null)
        {
            // The journal entry JSON is posted as the body, and only the success of the request is
            // returned.
            return await privSend(constAddJounal, jsonEntry, ReportTag);
        }

        /// <summary>
        /// The body is sent wrapped in single quotes: null or an omitted argument gives '' and
        /// {"a":1} becomes '{"a":1}'.
        /// </summary>
        public async Task<string> SendDialogNew(string Id, string jsonEntry = null, string ReportTag = null)
        {
            var strContent = jsonEntry;
            if (strContent == null)
            {
                strContent = "";
            }

            strContent = "'" + strContent + "'";
            return await privSendReceive(constDialogNew + Id, strContent, ReportTag);
        }

        /// <summary>
        /// Posts to the same endpoint as SendDialogUpdate but returns the response body instead of
        /// a flag.
        /// </summary>
        public async Task<string> SendDialogNewUpdate(string Id, string jsonEntry, string ReportTag = null)
        {
            return await privSendReceive(constDialogUpdate + Id, jsonEntry, ReportTag);
        }

        public async Task<bool> SendDialogUpdate(string Id, string jsonEntry, string ReportTag = null)
        {
            return await privSend(constDialogUpdate + Id, jsonEntry, ReportTag);
        }

        #endregion

        #region Helpers async
        /// <summary>
        /// Changes process-wide ServicePointManager settings. Each call adds one more validation
        /// callback, and the allowed protocols are limited to TLS 1.0, 1.1 and 1.2.
        /// </summary>
        public static void IgnoreHttpsCertificateErrors()
        {
            ServicePointManager.ServerCertificateValidationCallback += CustomCertificateValidation;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Sender, certificate and chain are not inspected; the result depends only on the error
        /// flags the platform computed.
        /// </summary>
        public static bool CustomCertificateValidation(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // accept only certificates that pass the platform's chain and host name checks
            return error == SslPolicyErrors.None;
        }

        public async Task<eReason> CheckOnline()
        {
            // a port given with the server name (host:port) is the one the base address uses
            var Port = Http?.BaseAddress?.Port ?? ((UseSSL) ? 443 : 80);
            try
            {
                using (var Tcp = new System.Net.Sockets.TcpClient())
                {
                    await Tcp.ConnectAsync(Http?.BaseAddress?.Host ?? Server, Port);
                    if (Tcp.Connected)
                    {
                        Tcp.Close();
                        return eReason.ok;
                    }

                    return eReason.offline;
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                cLogManager.DefaultLogger.LogException(ex);


                // Socket errors not listed here, such as a refused connection, fall through to
                // internalerror.
                switch (ex.SocketErrorCode)
                {
                    case System.Net.Sockets.SocketError.NetworkDown:
                    case System.Net.Sockets.SocketError.NetworkUnreachable:
                    case System.Net.Sockets.SocketError.NetworkReset:
                    case System.Net.Sockets.SocketError.TimedOut:
                    case System.Net.Sockets.SocketError.HostDown:
                    case System.Net.Sockets.SocketError.HostUnreachable:
                    case System.Net.Sockets.SocketError.HostNotFound:
                        {
                            return eReason.offline;
                        }
                }
            }

            catch (Exception ex)
            {
                cLogManager.DefaultLogger.LogEntry(LogLevels.debug, $"Exception for tcp socket connect on {Server}:{Port}");
                cLogManager.DefaultLogger.LogException(ex);
            }

            return eReason.internalerror;
        }

        /// <summary>
        /// Fetches JSON through GetApiJson and parses it without a target type, so JSON.NET returns
        /// a token tree that callers can read through dynamic, as GetComplianceRuleState does.
        /// Returns null when there is no client, on cancellation, for an empty body and after any
        /// exception.
        /// </summary>
        public async Task<object> GetApiInfo(string url, string strError, string ReportTag = null, CancellationToken? Token = null)
        {

            try
            {
                CancellationToken _token = Token == null ? CancellationToken.None : (CancellationToken)Token;

                if (Http == null)
                {
                    return null;
                }

                var Result = await GetApiJson(url, strError, _token, ReportTag);
                if (_token.IsCancellationRequested)
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(Result))
                {
                    return JsonConvert.DeserializeObject(Result);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// strError is appended to phrases such as "Timeout while" and "Error" in log lines, so
        /// callers pass wording like "getting ...". An empty body is still reported as 200 but
        /// returns null.
        /// </summary>
        public async Task<string> GetApiJson(string url, string strError, CancellationToken Token, string ReportTag = null)
        {
            if (Http == null)
            {
                return null;
            }

            string strUrl = url;
            string strUrl2 = GetLastUrl(strUrl);
            try
            {
                string strRes = await HttpEnh.GetStringAsync(strUrl, Token);
                if (Token.IsCancellationRequested)
                {
                    return null;
                }

                Report?.Invoke(strUrl2, (int)HttpStatusCode.OK, "", ReportTag);

                if (string.IsNullOrEmpty(strRes))
                {
                    return null;
                }

                return strRes;
            }
            catch (TaskCanceledException ex)
            {
                Logger.LogEntry(LogLevels.error, "Timeout while " + strError);
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, (int)HttpStatusCode.RequestTimeout, "Timeout", ReportTag);
            }
            catch (HttpException ex)
            {
                int httpcode = ex.GetHttpCode();
                var htmlmsg = ex.GetHtmlErrorMessage();
                Logger.LogEntry(LogLevels.error, "HTTP error " + strError);
                Logger.LogEntry(LogLevels.error, "Error message: " + htmlmsg);
                Report?.Invoke(strUrl2, httpcode, htmlmsg, ReportTag);
            }

            catch (Exception ex)
            {
                Logger.LogEntry(LogLevels.error, "Error " + strError);
                Logger.LogException(LogLevels.error, ex);
                Report?.Invoke(strUrl2, -1, ex.Message, ReportTag);
            }

            return null;
        }

        public async Task<object> GetWorkflowInfo(string wfID, string ReportTag = null, CancellationToken? Token = null)
        {
            try
            {
                if (Token == null)
                {
                    Token = CancellationToken.None;
                }

                // Fills the workflow id into the latest-version URL and leaves fetching and
                // parsing to GetApiInfo.
                var Url = string.Format(constWorkflowGetLatest, wfID);
                var strErr = $"getting M42 workflow info for workflow {wfID} and user {Environment.UserName}";
                return await GetApiInfo(Url, strErr, ReportTag, Token);
            }
            catch (Exception ex)
            {
                cLogManager.DefaultLogger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Wraps the object list template as a JSON body with UTF-8 encoding and the
        /// application/json media type.
        /// </summary>
        private StringContent GetObjectDataContent(string ID, string TypeName)
        {
            return new StringContent(string.Format(constObjectList, ID, TypeName), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Sends the publish request as PUT with the lower-cased id. There is no catch here, so a
        /// failing status throws HttpRequestException from EnsureSuccessStatusCode to the caller.
        /// </summary>
        public async Task PublishWorkflow(string WorkflowId)
        {
            var Content = GetObjectDataContent(WorkflowId.ToLowerInvariant(), "PLSLXamlComponentType");
            (await HttpEnh.PutAsync(constWorkflowPublish, Content)).EnsureSuccessStatusCode();
        }

        public async Task SetComplianceRuleState(string CoRuId, bool Enabled)
        {
            // Posts the lower-cased id to the enable or disable endpoint; like PublishWorkflow, it
            // throws on a failing status.
            var Content = GetObjectDataContent(CoRuId.ToLowerInvariant(), "SPSComplianceRuleType");

            string url = constCoRuDisable;
            if (Enabled)
            {
                url = constCoRuEnable;
            }

            (await HttpEnh.PostAsync(url, Content)).EnsureSuccessStatusCode();
        }

        public async Task<int> GetComplianceRuleState(string CoRuCommonClassId, CancellationToken? Token)
        {
            // Returns 1 when the State value is 2035, 2038 or 2040, and 0 for any other integer.
            // It returns -1 when the value is missing, not an integer, or the request fails.
            int iRes = 0;
            try
            {
                if (Token == null)
                {
                    Token = CancellationToken.None;
                }

                var Url = string.Format(constFragmentInfo, "SPSCommonClassBase", CoRuCommonClassId);
                var strErr = $"getting M42 compliance rule common class info for ID {CoRuCommonClassId} and user {Environment.UserName}";
                dynamic oRes = await GetApiInfo(Url, strErr);
                // Null-conditional access through dynamic yields null when GetApiInfo returned
                // null or State is missing, and int.TryParse then fails.
                var iStChk = oRes?.State?.Value?.ToString();

                if (int.TryParse(iStChk, out iRes))
                {
                    switch (iRes)
                    {
                        case 2035:
                        case 2038:
                        case 2040:
                            {
                                return 1;
                            }
                        default:
                            {
                                return 0;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.DefaultLogger.LogException(ex);
            }
            return -1;
        }

        public async Task<string> GetFragmentListAsync(string ddName, CancellationToken Token, string Where = null, string Columns = null, int PageSize = 0, 
            int PageNumber = 0, string Sort = null, string ReportTag = null)
        {
            try
            {
                if (Http == null)
                {
                    return null;
                }

                // Builds the query only from options that are set; a PageSize or PageNumber of 0
                // or less is left out. Where "a=1" with PageSize 10 gives
                // ?where=a%3d1&pagesize=10. With no option set, no request is sent and null is
                // returned.
                string Options = "";
                if (!string.IsNullOrEmpty(Where))
                {
                    Options += "&where=" + HttpUtility.UrlEncode(Where);
                }
                if (!string.IsNullOrEmpty(Columns))
                {
                    Options += "&columns=" + HttpUtility.UrlEncode(Columns);
                }
                if (PageSize > 0)
                {
                    Options += "&pagesize=" + PageSize;
                }
                if (PageNumber > 0)
                {
                    Options += "&pagenumber=" + PageNumber;
                }
                if (!string.IsNullOrEmpty(Sort))
                {
                    Options += "&sort=" + HttpUtility.UrlEncode(Sort);
                }

                if (!string.IsNullOrEmpty(Options))
                {
                    Options = "?" + Options.Remove(0, 1);

                    var strErr = $"getting M42 fragment list  for '{ddName}' with options {Options}";
                    var url = string.Format(constFragmentList, ddName, Options);
                    var oRes = await GetApiJson(url, strErr, Token, ReportTag);
                    return oRes;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Request body for DeleteObjectsAsync. JSON.NET writes the property names as declared, and
        /// the Guid keys of ObjectReferences become JSON object keys in string form.
        /// </summary>
        class cM42DeleteEntitiyObjectsRequest
        {
            public string Application { get; set; }
            public Dictionary<Guid, string> ObjectReferences { get; set; }
            public int OperationHash { get; set; }
            public string ExtraParams { get; set; }
        }



        public async Task<bool> DeleteObjectsAsync(string Application, Dictionary<Guid, string> ObjectReferences, CancellationToken Token, string ExtraParameters = null,  int OperationHash = 0,  string ReportTag = null)
        {
            // Posts the delete request and returns true only for a success status when Token has
            // not been cancelled by then; the token is checked only after the response arrives. A
            // failing status is logged and reported, an exception is logged, and both return
            // false.
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                string strUrl2 = GetLastUrl(constDataObjectDelete);

                var Data = new cM42DeleteEntitiyObjectsRequest()
                {
                    Application = Application,
                    ObjectReferences = ObjectReferences,
                    OperationHash = OperationHash,
                    ExtraParams = ExtraParameters
                };
                var content = new StringContent(JsonConvert.SerializeObject(Data), Encoding.UTF8);

                var Result = await HttpEnh.PostAsync(constDataObjectDelete, content);
                // The response body is read before the status check, for failures too.
                var ResultJson = await Result.Content.ReadAsStringAsync();

                if (!Result.IsSuccessStatusCode)
                {
                    Logger.LogEntry(LogLevels.error, $"Error while sending content to {constDataObjectDelete}: {Result.ReasonPhrase} (StatusCode = {Result.StatusCode})");
                    Report?.Invoke(strUrl2, (int)Result.StatusCode, Result.ReasonPhrase, ReportTag);
                    return false;
                }

                if (Token.IsCancellationRequested)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return false;
        }

        #endregion
    }
}
