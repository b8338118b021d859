/*
 * Talks to a remote agent API over HTTP, first fetching an OAuth-style client-credentials bearer
 * token and then sending JSON requests for device status, direct connections, data actualization,
 * scripts, revisions and tasks. LogonAsync must succeed once before any other call, because it
 * stores both the configuration in agentApiConfig and the token in the shared
 * cAgentApiLogonInfo.Instance singleton. Every public call goes through one of the two private
 * RequestAsync overloads, which renew the token when it has expired, prefix the configured API
 * base URL, append query parameters, serialize a body and wrap the response in a cAgentApiResult.
 * The public methods then unpack that result into a plain value, returning a neutral default such
 * as null, false, Guid.Empty or an Unknown status when a request fails. Exceptions are logged
 * through cLogManager rather than thrown to callers.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace LORDALIX.FASD.Cockpit.Communication
{
    /// <summary>
    /// Holds no token itself; the token lives in the static cAgentApiLogonInfo.Instance, so every
    /// instance of this class shares whichever logon happened last.
    /// </summary>
    public class cAgentApiHelper
    {
        /// <summary>
        /// Set only after a fully successful LogonAsync, so it stays null until the first good
        /// logon; ReLogonAsync and both RequestAsync overloads read it for the logon and API base
        /// URLs.
        /// </summary>
        private cAgentApiConfiguration agentApiConfig;

        /// <summary>
        /// Returns true only when the token endpoint answers 200 OK with a token whose type is
        /// "Bearer" (compared ignoring case); any other status, another token type or an exception
        /// yields false and leaves agentApiConfig unchanged.
        /// </summary>
        public async Task<bool> LogonAsync(cAgentApiConfiguration agentApiConfiguration)
        {
            try
            {
                // A null configuration or a null LogonUrl ends the logon before any network call
                // is made.
                if (agentApiConfiguration?.LogonUrl == null)
                    return false;
                // The path is appended with no separator, so the configured LogonUrl has to end
                // with its own slash for the request to reach "connect/token".
                string logonRequestUrl = agentApiConfiguration.LogonUrl + "connect/token";
                // Client-credentials grant, sent as a form-urlencoded POST body built from the
                // configured client id and secret.
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("grant_type", "client_credentials"),
                    new KeyValuePair<string, string>("client_id", agentApiConfiguration.ClientId),
                    new KeyValuePair<string, string>("client_secret", agentApiConfiguration.ClientSecret)
                });

				var request = new HttpRequestMessage(HttpMethod.Post, logonRequestUrl) { Content = content };

				using (HttpClient httpClient = new HttpClient())
                {
                    var response = await httpClient.SendAsync(request);

                    // Only exactly 200 OK counts as success here, not any other 2xx code.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        cLogManager.LogEntry(string.Format("Logon failed. StatusCode: {0}", response.StatusCode));
                        return false;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    var logonInfo = JsonConvert.DeserializeObject<cAgentApiLogonInfo>(responseString);

                    // The token is later placed in a Bearer Authorization header by RequestAsync,
                    // so any other token type is refused.
                    if (!logonInfo.TokenType.Equals("Bearer", StringComparison.OrdinalIgnoreCase))
                    {
                        cLogManager.LogEntry("Access token is not of type 'Bearer'.");
                        return false;
                    }

                    // set singleton to logon object, for global access
                    cAgentApiLogonInfo.Instance = logonInfo;
                }
                // Stored after the token so that a later ReLogonAsync can log on again with the
                // same settings.
                agentApiConfig = agentApiConfiguration;
                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return false;
        }

        /// <summary>
        /// Do a re-login if we're logged off
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ReLogonAsync()
        {
            // Compared in UTC, which assumes TokenExpireTime is held in UTC too.
            var now = DateTime.UtcNow;
            // When no logon has happened, Instance is null and expireTime is a null DateTime?;
            // comparing against null is false, so control falls through to a fresh logon.
            var expireTime = cAgentApiLogonInfo.Instance?.TokenExpireTime;
            if (now < expireTime)
                return true;
            // Before the first successful logon agentApiConfig is null, and LogonAsync returns
            // false at once for a null configuration.
            return await LogonAsync(agentApiConfig);
        }

        /// <summary>
        /// Generic function for making API requests with a specified return type.
        /// </summary>
        /// <typeparam name="T">The type of the deserialized result object.</typeparam>
        /// <param name="RequestUrl">The API request URL.</param>
        /// <param name="RequestParameters">A dictionary of parameters to be added to the request URL as URI query parameters.</param>
        /// <param name="HttpMethod">The request HTTP method.</param>
        /// <param name="JsonData">The request JSON data as a <see cref="StringContent"/> object to be serialized.</param>
        /// <returns></returns>
        private async Task<cAgentApiResult> RequestAsync<T>(string RequestUrl, Dictionary<string, object> RequestParameters = null, enumHttpMethod HttpMethod = enumHttpMethod.get, object JsonData = null, bool RetryForbidden = false) where T : new()
        {
            // Shared by all return paths: filled with the status code and validity on an HTTP
            // response, and returned as it stands if an exception is caught.
            cAgentApiResult output = new cAgentApiResult();
            try
            {
                // A null return, not an invalid result, signals that no token could be obtained;
                // callers that check for null log this case separately.
                if (!await ReLogonAsync())
                {
                    cLogManager.LogEntry("Api logon failed.");
                    return null;
                }

                // The caller passes only the path, such as "/lordalix/scripts"; the configured
                // ApiUrl supplies the base.
                RequestUrl = agentApiConfig.ApiUrl + RequestUrl;

                // URL parameters
                var uriParameters = "";
                // Each non-null value becomes "&key=value", formatted by string.Format; for
                // example { orgCode: 5, deviceCode: null } yields "&orgCode=5" and the final URL
                // ends in "?&orgCode=5".
                if (RequestParameters != null)
                {
                    foreach (var parameter in RequestParameters)
                    {
                        // Ignore when parameter is null
                        if (parameter.Value != null)
                            uriParameters += string.Format("&{0}={1}", parameter.Key, parameter.Value);
                    }
                }
                // With no parameters or only null values the string stays empty and no "?" is
                // added.
                if (!string.IsNullOrWhiteSpace(uriParameters))
                    RequestUrl = RequestUrl + "?" + uriParameters;

                // Stays null when no JsonData is given, so PUT and POST without a body send no
                // content.
                StringContent requestContent = null;
                if (JsonData != null)
                {
                    // Serialize request JSON data
                    var jsonString = JsonConvert.SerializeObject(JsonData);
                    requestContent = new StringContent(jsonString, Encoding.UTF8, "application/json");
                }

                // Counts retries only for 403 responses; with the limit below a request is tried
                // at most three times, 100 ms apart.
                int retryCount = 0;
                while (true)
                {
                    // A new HttpClient is created and disposed for each attempt, so the headers
                    // below are set again on every pass through the loop.
                    using (HttpClient client = new HttpClient())
                    {
                        // Add relevant headers
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        // Reads the token from the shared singleton, which ReLogonAsync has just
                        // checked or renewed.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", cAgentApiLogonInfo.Instance.AccessToken);

                        HttpResponseMessage response;
                        // The switch covers the four enumHttpMethod values handled here; any other
                        // value returns null without sending anything.
                        switch (HttpMethod)
                        {
                            case enumHttpMethod.get:
                                response = await client.GetAsync(RequestUrl);
                                break;
                            case enumHttpMethod.put:
                                response = await client.PutAsync(RequestUrl, requestContent);
                                break;
                            case enumHttpMethod.post:
                                response = await client.PostAsync(RequestUrl, requestContent);
                                break;
                            case enumHttpMethod.delete:
                                response = await client.DeleteAsync(RequestUrl);
                                break;
                            default:
                                return null;
                        }

                        // A non-success status gives an invalid result carrying the status code
                        // and no Result, unless a 403 retry applies.
                        if (!response.IsSuccessStatusCode)
                        {
                            // Only when the caller opts in, and only for 403 Forbidden, is the
                            // request repeated; every other failure returns at once.
                            if (RetryForbidden)
                            {
                                if (response.StatusCode == HttpStatusCode.Forbidden)
                                {
                                    if (retryCount < 2)
                                    {
                                        retryCount++;
                                        await Task.Delay(100);
                                        continue; // retry
                                    }
                                }
                            }

                            output.IsValid = false;
                            output.StatusCode = response.StatusCode;
                            return output;
                        }
                        // A 204 response is treated as success, and the code below still reads and
                        // deserializes its body.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            output.IsValid = true;
                        }

                        // Read and deserialize the result object
                        var result = await response.Content.ReadAsStringAsync();
                        // Json.NET turns the body into T; callers then test Result with an "is"
                        // pattern to recover the typed value.
                        output.Result = JsonConvert.DeserializeObject<T>(result);
                        output.StatusCode = response.StatusCode;
                        output.IsValid = true;
                        return output;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return output;
        }


        /// <summary>
        /// Generic function for making API requests.
        /// </summary>
        /// <param name="RequestUrl">The API request URL.</param>
        /// <param name="RequestParameters">A dictionary of parameters to be added to the request URL as URI query parameters.</param>
        /// <param name="HttpMethod">The request HTTP method.</param>
        /// <param name="JsonData">The request JSON data as a <see cref="StringContent"/> object to be serialized.</param>
        /// <returns></returns>
        private async Task<cAgentApiResult> RequestAsync(string RequestUrl, Dictionary<string, object> RequestParameters = null, enumHttpMethod HttpMethod = enumHttpMethod.get, object JsonData = null, bool RetryForbidden = false)
        {
            // Same flow as the generic overload, for calls whose response body is not needed by
            // the caller.
            cAgentApiResult output = new cAgentApiResult();
            try
            {
                // Null again stands for a failed logon, which callers can tell apart from an HTTP
                // failure.
                if (!await ReLogonAsync())
                {
                    cLogManager.LogEntry("Api logon failed.");
                    return null;
                }

                // The path is appended to the configured API base URL in the same way as in the
                // generic overload.
                RequestUrl = agentApiConfig.ApiUrl + RequestUrl;

                // URL parameters
                var uriParameters = "";
                // The same "&key=value" query building as in the generic overload, again skipping
                // null values.
                if (RequestParameters != null)
                {
                    foreach (var parameter in RequestParameters)
                    {
                        // Ignore when parameter is null
                        if (parameter.Value != null)
                            uriParameters += string.Format("&{0}={1}", parameter.Key, parameter.Value);
                    }
                }
                if (!string.IsNullOrWhiteSpace(uriParameters))
                    RequestUrl = RequestUrl + "?" + uriParameters;

                StringContent requestContent = null;
                if (JsonData != null)
                {
                    // Serialize request JSON data
                    var jsonString = JsonConvert.SerializeObject(JsonData);
                    requestContent = new StringContent(jsonString, Encoding.UTF8, "application/json");
                }

                // The same 403 retry budget as the generic overload: at most three attempts in
                // total.
                int retryCount = 0;
                while (true)
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // Add relevant headers
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", cAgentApiLogonInfo.Instance.AccessToken);

                        HttpResponseMessage response;
                        switch (HttpMethod)
                        {
                            case enumHttpMethod.get:
                                response = await client.GetAsync(RequestUrl);
                                break;
                            case enumHttpMethod.put:
                                response = await client.PutAsync(RequestUrl, requestContent);
                                break;
                            case enumHttpMethod.post:
                                response = await client.PostAsync(RequestUrl, requestContent);
                                break;
                            case enumHttpMethod.delete:
                                response = await client.DeleteAsync(RequestUrl);
                                break;
                            default:
                                return null;
                        }

                        // A failure sets IsValid to false and keeps the status code so the caller
                        // can inspect it.
                        if (!response.IsSuccessStatusCode)
                        {
                            if (RetryForbidden)
                            {
                                if (response.StatusCode == HttpStatusCode.Forbidden)
                                {
                                    if (retryCount < 2)
                                    {
                                        retryCount++;
                                        await Task.Delay(100);
                                        continue; // retry
                                    }
                                }
                            }

                            output.IsValid = false;
                            output.StatusCode = response.StatusCode;
                            return output;
                        }
                        // A 204 response counts as success like any other 2xx status.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            output.IsValid = true;
                        }

                        // Read the result
                        var result = await response.Content.ReadAsStringAsync();
                        // Only the status and validity are filled in; Result is not set by this
                        // overload.
                        output.StatusCode = response.StatusCode;
                        output.IsValid = true;
                        return output;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return output;
        }

        /// <summary>
        /// Get the online status of a specified device.
        /// </summary>
        /// <param name="DeviceCode"></param>
        /// <returns></returns>
        public async Task<cAgentOnlineStatus> GetOnlineStatusAsync(int OrgCode, int DeviceCode, int? DeviceAccountCode = null)
        {
            cAgentOnlineStatus output = null;
            try
            {
                // The account segment carries its own trailing slash so it sits between the device
                // code and "status"; string.Format turns the null into an empty string when no
                // account is given.
                var deviceAccount = DeviceAccountCode.HasValue ? string.Format("accounts/{0}/", DeviceAccountCode) : null;
                // For example DeviceCode 12 with account 7 gives
                // "/lordalix/endpoints/12/accounts/7/status", and without an account
                // "/lordalix/endpoints/12/status".
                var url = String.Format("/lordalix/endpoints/{0}/{1}status", DeviceCode, deviceAccount);
                var results = await RequestAsync<cAgentOnlineStatus>(url, new Dictionary<string, object> { { "orgCode", OrgCode } });
                // Only a null result, meaning the logon failed, is logged here; an invalid HTTP
                // result just leaves the output null.
                if (results != null)
                {
                    if (results.IsValid)
                    {
                        if (results.Result is cAgentOnlineStatus onlineStatus)
                        {
                            output = onlineStatus;
                        }
                    }
                }
                else
                {
                    cLogManager.LogEntry(string.Format("No valid online status was returned for DeviceCode: {0} - DeviceAccountCode: {1}", DeviceCode, DeviceAccountCode), LogLevels.logERROR);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return output;
        }

        /// <summary>
        /// Request activation of a direct connection for a device.
        /// </summary>
        /// <param name="DeviceId"></param>
        /// <returns></returns>
        public async Task<Guid> ActivateDirectConnection(int OrgCode, int DeviceId)
        {
            // The method begin and end log entries bracket the call, and the finally block writes
            // the end entry on every path.
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            Guid output = Guid.Empty;
            try
            {
                var url = "/lordalix/directconnections/begin";
                // Json.NET serializes the ExpandoObject as a JSON object with the properties
                // orgCode and deviceCode.
                dynamic jsonparam = new ExpandoObject();
                jsonparam.orgCode = OrgCode;
                jsonparam.deviceCode = DeviceId;

                var result = await this.RequestAsync<cAgentDirectConnectionResult>(url, HttpMethod: enumHttpMethod.post, JsonData: jsonparam);
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        if (result.Result is cAgentDirectConnectionResult resultObject)
                            output = resultObject.Id;
                    }
                }
                else
                {
                    cLogManager.LogEntry(string.Format("No valid direct connection Id was returned for DeviceCode: {0}", DeviceId), LogLevels.logERROR);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return output;
        }

        /// <summary>
        /// Posts without a body and reports true only when the API answers with a success status;
        /// the response body is ignored.
        /// </summary>
        public async Task<bool> StopDirectConnection(Guid DirectConnectionId)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            bool output = false;
            try
            {
                var url = String.Format("/lordalix/directconnections/{0}/end", DirectConnectionId);
                // Uses the non-generic overload because only the status of the response matters
                // here.
                var result = await this.RequestAsync(url, HttpMethod: enumHttpMethod.post);
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        output = true;
                    }
                }
                else
                {
                    cLogManager.LogEntry(string.Format("Couldn't deactivate direct connection: {0}", DirectConnectionId), LogLevels.logWARNING);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return output;
        }

        /// <summary>
        /// Get the status of a direct connection.
        /// </summary>
        /// <param name="DirectConnectionId"></param>
        /// <returns></returns>
        public async Task<enumDirectConnectionStatus> GetDirectConnectionStatus(Guid DirectConnectionId)
        {
            enumDirectConnectionStatus output = enumDirectConnectionStatus.Disconnected;
            try
            {
                var url = String.Format("/lordalix/directconnections/{0}/status", DirectConnectionId);
                // The API answers with a bare integer, which comes back boxed in Result.
                var results = await this.RequestAsync<int>(url);
                if (results != null)
                {
                    if (results.IsValid)
                    {
                        if (results.Result is int intResult)
                        {
                            // The integers 1, 2 and 3 map to named states; any other integer,
                            // including 0, maps to Unknown rather than Disconnected.
                            switch (intResult)
                            {
                                case 1:
                                    output = enumDirectConnectionStatus.Connecting;
                                    break;
                                case 2:
                                    output = enumDirectConnectionStatus.Connected;
                                    break;
                                case 3:
                                    output = enumDirectConnectionStatus.ClosingConnection;
                                    break;
                                default:
                                    output = enumDirectConnectionStatus.Unknown;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    cLogManager.LogEntry(string.Format("No valid direct connection status was returned for direct connection: {0}", DirectConnectionId), LogLevels.logERROR);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return output;
        }

        /// <summary>
        /// Sends the timeout in seconds as {"timeout": n} with PUT and returns the boolean the API
        /// sends back, or false when the call fails.
        /// </summary>
        public async Task<bool> DirectConnectionExtendDuration(Guid DirectConnectionId, int TimeoutInSeconds)
        {
            bool output = false;
            try
            {
                var url = String.Format("/lordalix/directconnections/{0}/keepalive", DirectConnectionId);
                dynamic jsonparam = new ExpandoObject();
                jsonparam.timeout = TimeoutInSeconds;
                var result = await RequestAsync<bool>(url, HttpMethod: enumHttpMethod.put, JsonData: jsonparam);
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        if (result.Result is bool boolResult)
                        {
                            output = boolResult;
                        }
                    }
                }
                else
                {
                    cLogManager.LogEntry(string.Format("Couldn't extend direct connection for: {0}", DirectConnectionId), LogLevels.logERROR);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return output;
        }

        /// <summary>
        /// Request actualization data for a specified device.
        /// </summary>
        /// <param name="DeviceCode"></param>
        /// <returns>Actualization Id</returns>
        public async Task<Guid> ActualizeData(int OrgCode, int DeviceCode, int? DeviceAccountCode = null)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            Guid output = Guid.Empty;
            try
            {
                // Unlike GetOnlineStatusAsync, this segment starts with a slash and has none at
                // the end; for example 12 with account 7 gives
                // "/lordalix/endpoints/12/accounts/7/actualize".
                var deviceAccount = DeviceAccountCode.HasValue ? string.Format("/accounts/{0}", DeviceAccountCode) : null;
                var url = string.Format("/lordalix/endpoints/{0}{1}/actualize", DeviceCode, deviceAccount);
                dynamic param = new ExpandoObject();
                param.orgCode = OrgCode;
                // Passed by position: no query parameters, POST, and the orgCode object as the
                // JSON body.
                cAgentApiResult results = await this.RequestAsync<cAgentActualizeResult>(url, null, enumHttpMethod.post, param);
                if (results != null)
                {
                    // IsValid is not checked; the type test on Result alone decides whether an id
                    // is taken.
                    if (results.Result is cAgentActualizeResult resultObject)
                        output = resultObject.Id;
                }

            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return output;
        }

        /// <summary>
        /// Get the status of an actualize request.
        /// </summary>
        /// <param name="actualizeId"></param>
        /// <param name="informationClass"></param>
        /// <returns></returns>
        public async Task<enumAgentActualizeStatus> GetActualizeStatus(Guid actualizeId, enumFasdInformationClass informationClass)
        {
            enumAgentActualizeStatus output = enumAgentActualizeStatus.Unknown;
            try
            {
                string infoClass = string.Empty;
                // Only device configurations and device accounts have a path segment; for any
                // other class infoClass stays empty and the URL contains "/lordalix//actualize/".
                switch (informationClass)
                {
                    case enumFasdInformationClass.DeviceConfigurations:
                        infoClass = "endpoints";
                        break;
                    case enumFasdInformationClass.DeviceAccount:
                        infoClass = "accounts";
                        break;
                }

                var url = String.Format("/lordalix/{0}/actualize/{1}/status", infoClass, actualizeId);
                var results = await this.RequestAsync<enumAgentActualizeStatus>(url);
                if (results != null && results.IsValid)
                {
                    // Json.NET deserializes straight into the enum type, so this branch is the one
                    // normally taken.
                    if (results.Result is enumAgentActualizeStatus status)
                    {
                        output = status;
                        return output;
                    }
                    else if (results.Result is int intStatus)
                    {
                        output = (enumAgentActualizeStatus)intStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return output;
        }

        /// <summary>
        /// Get a script by its unique Id.
        /// </summary>
        /// <param name="ScriptId"></param>
        /// <returns></returns>
        public async Task<cAgentGetScriptResult> GetScript(int ScriptId)
        {
            cAgentGetScriptResult output = null;
            try
            {
                // The id is appended directly to the path, so the script is addressed as
                // "/lordalix/scripts/{id}".
                var url = "/lordalix/scripts/" + ScriptId.ToString();
                var results = await this.RequestAsync<cAgentGetScriptResult>(url);
                // Reads IsValid directly, so this path relies on RequestAsync returning an object
                // here; an exception is caught below and gives null.
                if (results.IsValid)
                {
                    if (results.Result is cAgentGetScriptResult script)
                    {
                        output = script;
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Get all existing scripts.
        /// </summary>
        /// <returns></returns>
        public async Task<List<cAgentGetScriptResult>> GetScripts(int OrganisationId)
        {
            List<cAgentGetScriptResult> output = null;
            try
            {
                var url = "/lordalix/scripts";
                var parameter = new Dictionary<string, object> { { "orgCode", OrganisationId } };
                // The organisation goes into the query string, giving
                // "/lordalix/scripts?&orgCode=n".
                var results = await this.RequestAsync<List<cAgentGetScriptResult>>(url, parameter);
                if (results != null)
                {
                    if (results.IsValid)
                    {
                        if (results.Result is List<cAgentGetScriptResult> scriptResults)
                        {
                            output = scriptResults;
                        }
                    }
                }
                else
                {
                    cLogManager.LogEntry(string.Format("No valid script result was returned for OrganisationId {0}", OrganisationId), LogLevels.logERROR);
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Run a single script on a device.
        /// </summary>
        /// <returns>Tasks running or null</returns>
        public async Task<cAgentRunScriptResult> RunSingleScript(int ScriptCode, int OrgCode, int DeviceCode, int? DeviceAccountCode = null, string Parameter = null)
        {
            cAgentRunScriptResult output = null;
            try
            {
                var url = "/lordalix/scripts/run";
                // The endpoint is built from the device code and the optional account code, and
                // the optional Parameter string is passed along with the script code.
                var param = new List<cAgentApiScriptParameter>() { new cAgentApiScriptParameter(ScriptCode, new cAgentApiScriptParameter.cAgentApiScriptEndPoint(DeviceCode, DeviceAccountCode), Parameter) };
                var results = await this.RequestAsync<List<cAgentRunScriptResult>>(url, new Dictionary<string, object> { { "orgCode", OrgCode } }, enumHttpMethod.post, param);
                if (results.IsValid)
                {
                    if (results.Result is List<cAgentRunScriptResult> scriptResults)
                    {
                        // Only the first entry is returned, matching the single script and
                        // endpoint sent in the request.
                        if (scriptResults.Count > 0)
                            output = scriptResults[0];
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Uses only the script code and the first endpoint of scriptParameter, and replaces any
        /// parameter it carries with the Parameter argument; an empty Endpoints list throws inside
        /// the try and the method returns null.
        /// </summary>
        public async Task<cAgentRunScriptResult> RunSingleScript(int OrgCode, cAgentApiScriptParameter scriptParameter, string Parameter = null)
        {
            cAgentRunScriptResult output = null;
            try
            {
                var url = "/lordalix/scripts/run";
                // A fresh parameter object is built here, so further endpoints in scriptParameter
                // are not sent.
                var param = new List<cAgentApiScriptParameter>() { new cAgentApiScriptParameter(scriptParameter.ScriptCode, new cAgentApiScriptParameter.cAgentApiScriptEndPoint(scriptParameter.Endpoints[0].DeviceCode, scriptParameter.Endpoints[0].DeviceAccountCode), Parameter) };
                var results = await this.RequestAsync<List<cAgentRunScriptResult>>(url, new Dictionary<string, object> { { "orgCode", OrgCode } }, enumHttpMethod.post, param);
                if (results.IsValid)
                {
                    if (results.Result is List<cAgentRunScriptResult> scriptResults)
                    {
                        if (scriptResults.Count > 0)
                            output = scriptResults[0];
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Run a single or multiple scripts on a list of devices.
        /// </summary>
        /// <param name="scriptParameters">Array of script parameters</param>
        /// <returns>Tasks running or null</returns>
        public async Task<List<cAgentRunScriptResult>> RunScripts(int OrgCode, List<cAgentApiScriptParameter> scriptParameters)
        {
            List<cAgentRunScriptResult> output = null;
            try
            {
                var url = "/lordalix/scripts/run";
                // The organisation is sent in the query string, while the scripts and endpoints
                // travel in the body.
                var results = await this.RequestAsync<List<cAgentRunScriptResult>>(url, new Dictionary<string, object> { { "orgCode", OrgCode } }, enumHttpMethod.post, scriptParameters);
                if (results.IsValid)
                {
                    if (results.Result is List<cAgentRunScriptResult> scriptResults)
                    {
                        output = scriptResults;
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Get all revisions since a specific (optional) timestamp.
        /// </summary>
        /// <param name="From"></param>
        /// <returns></returns>
        public async Task<List<cAgentApiRevision>> GetRevisions(DateTime? From, DateTime? To, int OrgCode, int? DeviceCode = null, int? DeviceAccountCode = null)
        {
            List<cAgentApiRevision> output = null;
            try
            {
                var url = "/lordalix/revision";
                var parameters = new Dictionary<string, object>()
                {
                    { "orgCode", OrgCode },
                    { "deviceCode", DeviceCode },
                    { "deviceAccountCode", DeviceAccountCode }
                };
                // The "s" format gives yyyy-MM-ddTHH:mm:ss, and the appended "Z" marks it as UTC
                // without converting it, so callers must pass UTC times.
                if (From.HasValue)
                    parameters.Add("from", From.Value.ToString("s") + "Z");
                if (To.HasValue)
                    parameters.Add("to", To.Value.ToString("s") + "Z");
                // The organisation and device filters plus the optional time range all go into the
                // query string of a GET request.
                var results = await this.RequestAsync<List<cAgentApiRevision>>(url, parameters);
                if (results.IsValid)
                {
                    if (results.Result is List<cAgentApiRevision> revisions)
                    {
                        output = revisions;
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Get the result of a revision.
        /// </summary>
        /// <param name="RevisionId"></param>
        /// <returns></returns>
        public async Task<cAgentApiRevision> GetRevision(int RevisionId, int OrganisationId)
        {
            cAgentApiRevision output = null;
            try
            {
                var url = string.Format("/lordalix/revision/{0}/output", RevisionId);
                var parameters = new Dictionary<string, object>() { { "orgCode", OrganisationId } };
                var results = await this.RequestAsync<cAgentApiRevision>(url, parameters);
                // The typed revision is returned only when the response is valid and the body
                // deserializes to a cAgentApiRevision.
                if (results.IsValid)
                {
                    if (results.Result is cAgentApiRevision revision)
                    {
                        output = revision;
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Returns the status field of the task result, or Unknown when the request fails or the
        /// body cannot be read.
        /// </summary>
        public async Task<enumAgentTaskStatus> GetTaskStatus(int TaskId)
        {
            try
            {
                var url = string.Format("/lordalix/tasks/{0}/status", TaskId);
                var results = await this.RequestAsync<cAgentTaskResult>(url);
                if (results.IsValid)
                {
                    if (results.Result is cAgentTaskResult result)
                    {
                        return result.Status;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return enumAgentTaskStatus.Unknown;
        }

        /// <summary>
        /// Cancels a task by posting the CanceledByUser status code into the URL path, and returns
        /// whether the API answered with success.
        /// </summary>
        public async Task<bool> CancelTask(int TaskId)
        {
            try
            {
                // The enum value is written as its integer, so the path ends in "/status/"
                // followed by that number.
                var url = string.Format("/lordalix/tasks/{0}/status/{1}", TaskId, (int)enumAgentTaskStatus.CanceledByUser);
				var results = await this.RequestAsync<cAgentApiResult>(url, HttpMethod: enumHttpMethod.post);
				// Only validity is used; the deserialized body is ignored.
				return results.IsValid;
			}
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return false;
        }
    }
}
