/*
 * Builds HttpClient instances from one stored configuration (base address, optional Basic
 * credential or bearer token, optional shared cookie container, default user credentials) and runs
 * GET and POST calls through them. Each request method creates its own client with GetClient,
 * disposes it afterwards and folds the response or any exception into a cHttpResult instead of
 * throwing. A static constructor sets process-wide TLS and certificate-validation options once,
 * before the class is first used. The form POST can also carry a session token: when enabled, it
 * sends the stored x-auth-token and replaces it with the one the server returns, so later posts on
 * the same instance reuse it.
 */
using LORDALIX.Logging;
using LORDALIX.Security;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LORDALIX.HTTP
{
    public class cHttpHelper
    {
        /// <summary>
        /// When set, this credential takes precedence over BearerToken for the Authorization
        /// header.
        /// </summary>
        private readonly cCredential Credential;
        public string BaseAddress;
        /// <summary>
        /// Null unless UseCookies was passed. One container is handed to every client this instance
        /// creates, so cookies set by one response are sent on later calls.
        /// </summary>
        public CookieContainer Cookies;

        protected bool privRememberAuthentication;
        /// <summary>
        /// Sent and refreshed only by PostHttpParameterList, and only when RememberAuthentication
        /// was requested.
        /// </summary>
        public string AuthenticationToken;

        public bool UseUPN = false;

        public bool UseDefaultCredentials = false;

        /// <summary>
        /// Used only when Credential is null. Each call builds a new client from the current value,
        /// so a change applies from the next request on.
        /// </summary>
        public string BearerToken = null;

        /// <summary>
        /// TLS 1.3 wird derzeit nicht unterstützt
        /// </summary>
        static cHttpHelper()
        {
            // Runs once per process before the class is first used. These ServicePointManager
            // settings are global: they limit connections to TLS 1.2 and append
            // CustomCertificateValidation to the shared callback, which affects connections made
            // outside this class too.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.ServerCertificateValidationCallback += CustomCertificateValidation;
        }

        /// <summary>
        /// Authentication combines as follows: a Credential yields Basic auth,
        /// UseDefaultCredentials adds the current user's default credentials, and
        /// RememberAuthentication turns on x-auth-token handling in PostHttpParameterList.
        /// </summary>
        public cHttpHelper(string BaseAddress, cCredential Credential, bool UseUPN, bool UseCookies = false, bool RememberAuthentication = false, bool UseDefaultCredentials = false)
        {
            this.BaseAddress = BaseAddress;
            this.Credential = Credential;
            this.UseUPN = UseUPN;
            this.UseDefaultCredentials = UseDefaultCredentials;

            if (UseCookies)
            {
                Cookies = new CookieContainer();
            }

            this.privRememberAuthentication = RememberAuthentication;
        }

        public HttpClient GetClient(int Timeout, string MediaType = null, string CharacterSet = null)
        {
            // A fresh handler per client means settings changed on this instance apply to the next
            // client built. The caller owns the returned client and must dispose it, which also
            // disposes this handler.
            HttpClientHandler handler = new HttpClientHandler();
            if (Cookies != null)
            {
                handler.CookieContainer = Cookies;
                handler.UseCookies = true;
            }

            if (UseDefaultCredentials)
            {
                handler.UseDefaultCredentials = true;
                // PreAuthenticate sends credentials on later requests to the same URI without
                // waiting for a 401 challenge.
                handler.PreAuthenticate = true;
            }

            // Timeout is in milliseconds. BaseAddress must be absolute, otherwise the Uri
            // constructor throws and the request methods report NotImplemented.
            HttpClient RetVal = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMilliseconds(Timeout),
                BaseAddress = new Uri(BaseAddress)
            };

            if (CharacterSet != null)
            {
                // CharacterSet is placed in the Accept-Encoding header, not in Accept-Charset.
                RetVal.DefaultRequestHeaders.AcceptEncoding.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue(CharacterSet));
            }
            if (MediaType != null)
            {
                RetVal.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(MediaType));
            }

            // Basic credentials win when both a Credential and a BearerToken are set; with
            // neither, no Authorization header is sent.
            if (Credential != null)
            {
                var AuthHeader = new AuthenticationHeaderValue("Basic", Credential.GetHttpBasicAuthenticationString(this.UseUPN));
                RetVal.DefaultRequestHeaders.Authorization = AuthHeader;
            }

            else if (BearerToken != null)
            {
                RetVal.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
            }

            return RetVal;
        }


        /// <summary>
        /// Get result as CSV string
        /// </summary>
        /// <param name="RelativeUri">URI, relative to BaseAdr</param>
        /// <param name="Timeout">Timeout in milliseconds</param>
        /// <returns>cHttpResult containing either a Result string or a Status error</returns>
        public async Task<cHttpResult> GetHttpCsv(string RelativeUri, int Timeout, CancellationToken Token)
        {
            return await GetHttp(RelativeUri, Timeout, Token, "text/csv").ConfigureAwait(false);
        }

        /// <summary>
        /// Get result as JSON string
        /// </summary>
        /// <param name="RelativeUri">URI, relative to BaseAdr</param>
        /// <param name="Timeout">Timeout in milliseconds</param>
        /// <returns>cHttpResult containing either a Result string or a Status error</returns>
        public async Task<cHttpResult> GetHttpJson(string RelativeUri, int Timeout, CancellationToken Token)
        {
            return await GetHttp(RelativeUri, Timeout, Token, "application/json").ConfigureAwait(false);
        }

        /// <summary>
        /// Get result as string in specified MediaType
        /// </summary>
        /// <param name="RelativeUri">URI, relative to BaseAdr</param>
        /// <param name="Timeout">Timeout in milliseconds</param>
        /// <returns>cHttpResult containing either a Result string or a Status error</returns>
        public async Task<cHttpResult> GetHttp(string RelativeUri, int Timeout, CancellationToken Token, string MediaType)
        {
            cHttpResult RetVal = new cHttpResult();

            DateTime StartTime = DateTime.Now;
            try
            {
                using (HttpClient HttpClnt = GetClient(Timeout, MediaType, null))
                {
                    // RelativeUri must be relative: an absolute string makes this constructor
                    // throw, and the call ends with status NotImplemented.
                    Uri UriRelative = new Uri(RelativeUri, UriKind.Relative);
                    using (HttpResponseMessage hRes = await HttpClnt.GetAsync(UriRelative, Token))
                    {
                        // Status, IsOk and ReasonPhrase are copied before the body is read, so a
                        // non-success response still returns its body text in Result.
                        RetVal.Status = hRes.StatusCode;
                        RetVal.IsOk = hRes.IsSuccessStatusCode;
                        RetVal.ReasonPhrase = hRes.ReasonPhrase;
                        try
                        {
                            // A failed body read keeps the server's status code but clears IsOk,
                            // so the call is not reported as a success without a body.
                            string ResultString = await hRes.Content.ReadAsStringAsync().ConfigureAwait(false);
                            RetVal.Result = ResultString;
                        }
                        catch
                        {
                            // Body could not be read
                            RetVal.IsOk = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged only when debug logging is enabled, unlike PostJsonAsync, which logs
                // every failure at Error level.
                if (cLogManager.DefaultLogger.IsDebug) { cLogManager.DefaultLogger.LogException(LogLevels.Debug, e, "GetHttp", "C:\\Workspace\\Common Code\\Http\\LORDALIX.HttpHelper.cs", 128); }
                TimeSpan Duration = DateTime.Now - StartTime;

                // HttpClient raises TaskCanceledException both for its own Timeout and for
                // cancellation through Token, and both get the elapsed-time text; a 5000 ms
                // timeout gives roughly "Timeout after 5002 milliseconds". Status keeps its
                // initial NotImplemented and IsOk stays false.
                if (e is TaskCanceledException)
                {
                    RetVal.ReasonPhrase = "Timeout after " + ((int)Duration.TotalMilliseconds).ToString() + " milliseconds";
                }
                else
                {
                    // Any other failure, such as a host that cannot be reached, is marked by
                    // NotImplemented in place of a real HTTP status.
                    RetVal.Status = System.Net.HttpStatusCode.NotImplemented;
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Post set of parameters as x-www-form-urlencoded
        /// </summary>
        /// <param name="Parameters">Parameter list</param>
        /// <param name="Timeout">Timeout in milliseconds</param>
        /// <returns>cHttpResult containing either a Result string or a Status error</returns>
        public async Task<cHttpResult> PostHttpParameterList(int Timeout, CancellationToken Token, IEnumerable<KeyValuePair<string, string>> Parameters)
        {
            cHttpResult RetVal = new cHttpResult();
            try
            {
                using (HttpClient HttpClnt = GetClient(Timeout))
                {
                    // The token stored by a previous successful post goes out with this request.
                    if (this.privRememberAuthentication)
                    {
                        HttpClnt.DefaultRequestHeaders.Add("x-auth-token", AuthenticationToken);
                    }


                    // Parameters are form-encoded, and the charset is set explicitly on the
                    // Content-Type header.
                    var urlencodedContent = new FormUrlEncodedContent(Parameters);
                    urlencodedContent.Headers.ContentType.CharSet = "UTF-8";

                    HttpClnt.DefaultRequestHeaders.Connection.Add("keep-alive");
                    HttpClnt.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue();
                    Uri UriRelative = new Uri(BaseAddress, UriKind.RelativeOrAbsolute);

                    // The target is BaseAddress itself, so this method always posts to the
                    // configured address and takes no relative path.
                    using (HttpResponseMessage hRes = await HttpClnt.PostAsync(BaseAddress, urlencodedContent, Token))
                    {
                        RetVal.Status = hRes.StatusCode;
                        RetVal.IsOk = hRes.IsSuccessStatusCode;

                        // On a non-success status, Result stays null and ReasonPhrase stays empty,
                        // so only Status and IsOk describe the failure.
                        if (hRes.IsSuccessStatusCode)
                        {
                            if (privRememberAuthentication && hRes.Headers.Contains("x-auth-token"))
                            {
                                IEnumerable<string> values = hRes.Headers.GetValues("x-auth-token");

                                if (values != null)
                                {
                                    // Haben wir einen eingebetteten Token?
                                    foreach (string val in values)
                                    {
                                        // When the header carries several values, the last one is
                                        // kept as the token for the next post.
                                        AuthenticationToken = val;
                                    }
                                }
                            }
                            string ResultString = await hRes.Content.ReadAsStringAsync().ConfigureAwait(false);
                            RetVal.Result = ResultString;
                        }
                    }
                }
            }
            catch
            {
                // Every exception, timeouts and cancellation included, ends as NotImplemented with
                // no reason text and is not logged.
                RetVal.Status = System.Net.HttpStatusCode.NotImplemented;
                RetVal.IsOk = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Post JSON string as application/json
        /// </summary>
        /// <param name="RelativeUri">URI, relative to BaseAdr</param>
        /// <param name="JsonPayload">JSON string</param>
        /// <param name="Timeout">Timeout in milliseconds</param>
        /// <returns>cHttpResult containing either a Result string or a Status error</returns>
        public async Task<cHttpResult> PostJsonAsync(string RelativeUri, string JsonPayload, int Timeout, CancellationToken Token)
        {
            cHttpResult Res = new cHttpResult();

            DateTime StartTime = DateTime.Now;
            try
            {
                using (HttpClient HttpClnt = GetClient(Timeout, "application/json"))
                {
                    StringContent Content = new StringContent(JsonPayload, Encoding.UTF8, "application/json");
                    // RelativeUri is resolved against BaseAddress by HttpClient, and an absolute
                    // address given here is used as it stands.
                    HttpResponseMessage ResMessage = await HttpClnt.PostAsync(RelativeUri, Content, Token);
                    {
                        Res.Status = ResMessage.StatusCode;
                        Res.IsOk = ResMessage.IsSuccessStatusCode;
                        Res.ReasonPhrase = ResMessage.ReasonPhrase;
                        try
                        {
                            string ResultString = await ResMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                            Res.Result = ResultString;
                        }
                        catch
                        {
                            // Body could not be read
                            Res.IsOk = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.Error, "PostJsonAsync", "C:\\Workspace\\Common Code\\Http\\LORDALIX.HttpHelper.cs", 220);
                TimeSpan Duration = DateTime.Now - StartTime;

                // Timeout and cancellation are handled the same way as in GetHttp.
                if (e is TaskCanceledException)
                {
                    Res.ReasonPhrase = "Timeout after " + ((int)Duration.TotalMilliseconds).ToString() + " milliseconds";
                }
                else
                {
                    Res.Status = System.Net.HttpStatusCode.NotImplemented;
                }
            }
            return Res;
        }

        public static bool CustomCertificateValidation(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors error)
        {
            // Accepts a server certificate only when the platform reported no name, chain or
            // availability error, so any policy error rejects the connection.
            return error == System.Net.Security.SslPolicyErrors.None;
        }



    }

}

namespace LORDALIX.HTTP
{
    /// <summary>
    /// The defaults describe a request that never got a response: IsOk is false and Status is
    /// NotImplemented, with Result null and ReasonPhrase empty until a response fills them.
    /// </summary>
    public class cHttpResult
    {
        public bool IsOk = false;
        public HttpStatusCode? Status = HttpStatusCode.NotImplemented;
        public string Result;
        public string ReasonPhrase = "";

    }
}
