/*
 * Wraps the HttpClient held by a cM42WebClient so that GET, POST and PUT calls first make sure
 * authentication is in place. Each call runs TryRefreshHttp, then sends the request on
 * WebClient.Http. If the server answers with one of the listed rejection codes, the call runs
 * RefreshHttp and repeats the request once, but only if RefreshHttp reports validAuth. When
 * TryRefreshHttp returns false, the call returns null without sending anything. Overloads without
 * a token pass CancellationToken.None, and the only state is the shared cM42WebClient.
 */
using LORDALIX.Logging;
using LORDALIX.XML;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using System.Net.Http;

namespace LORDALIX.Matrix42.WebClient
{
    public class cM42Http
    {

        cM42WebClient WebClient;

        public cM42Http(cM42WebClient WebClient)
        {
            this.WebClient = WebClient;
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            return await GetAsync(requestUri, CancellationToken.None);
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri, CancellationToken Token)
        {
            try
            {
                if (await WebClient.TryRefreshHttp())
                {
                    var res = await WebClient.Http.GetAsync(requestUri, Token);
                    switch (res.StatusCode)
                    {
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.NotAcceptable:
                            // The first response is disposed before the repeat. If RefreshHttp
                            // does not report validAuth, the 401 or 406 response is returned to
                            // the caller as it is.
                            if (await WebClient.RefreshHttp() == cM42WebClient.enumRefreshResult.validAuth)
                            {
                                res.Dispose();
                                res = await WebClient.Http.GetAsync(requestUri, Token);
                            }
                            break;
                    }
                    return res;
                }
            }
            catch(Exception e)
            {
                // Only a WebException, caught directly or found as the inner exception, becomes a
                // synthetic response; any other exception is swallowed and the method returns
                // null.
                WebException we = null;
                if (e is WebException) we = (WebException)e;
                else if (e.InnerException is WebException) we = (WebException)e.InnerException;
                if (we != null)
                {
                    // The synthetic response has no content, only a status code from GetReason, so
                    // callers can treat a network failure like an HTTP error.
                    return new HttpResponseMessage()
                    {
                        StatusCode = GetReason(we.Status)
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// ProtocolError maps to 401, Timeout to 408, and name-resolution, connection, send and
        /// proxy failures to 503; every other status maps to 501. For example, ConnectFailure
        /// yields ServiceUnavailable.
        /// </summary>
        private HttpStatusCode GetReason(WebExceptionStatus Status)
        {
            switch (Status)
            {
                case WebExceptionStatus.ProtocolError: return HttpStatusCode.Unauthorized;
                case WebExceptionStatus.Timeout: return HttpStatusCode.RequestTimeout;
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                case WebExceptionStatus.RequestProhibitedByProxy:
                    return HttpStatusCode.ServiceUnavailable;
                default:
                    return HttpStatusCode.NotImplemented;
            }

        }

        public async Task<string> GetStringAsync(String requestUri)
        {
            return await GetStringAsync(requestUri, CancellationToken.None);
        }

        /// <summary>
        /// Null covers several cases: TryRefreshHttp failed, a non-WebException error was
        /// swallowed, or the final status is not 2xx, including the synthetic codes from GetReason.
        /// </summary>
        public async Task<string> GetStringAsync(string requestUri, CancellationToken Token)
        {
            var res = await GetAsync(requestUri, Token);
            if (res != null && res.IsSuccessStatusCode)
            {
                return await res.Content.ReadAsStringAsync();
            }
            return null;
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            return await PostAsync(requestUri, content, CancellationToken.None);
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken Token)
        {
            if (await WebClient.TryRefreshHttp())
            {
                // The body is copied before the first send so the retry has its own unread content
                // instead of the one already sent. The copy reads the whole body into memory, and
                // nothing is caught here, so transport exceptions reach the caller.
                var retryContent = await CloneContentAsync(content);
                var res = await WebClient.Http.PostAsync(requestUri, content, Token);
                switch (res.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.NotAcceptable:
                        if (await WebClient.RefreshHttp() == cM42WebClient.enumRefreshResult.validAuth)
                            res = await WebClient.Http.PostAsync(requestUri, retryContent, Token);
                        break;
                }
                return res;
            }
            return null;
        }

        public async Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content)
        {
            return await PutAsync(requestUri, content, CancellationToken.None);
        }

        public async Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content, CancellationToken Token)
        {
            if (await WebClient.TryRefreshHttp())
            {
                var retryContent = await CloneContentAsync(content);
                var res = await WebClient.Http.PutAsync(requestUri, content, Token);
                switch (res.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                    // PUT also treats 405 MethodNotAllowed as a reason to re-authenticate and
                    // retry, which POST does not.
                    case HttpStatusCode.MethodNotAllowed:
                    case HttpStatusCode.NotAcceptable:
                        if (await WebClient.RefreshHttp() == cM42WebClient.enumRefreshResult.validAuth)
                            res = await WebClient.Http.PutAsync(requestUri, retryContent, Token);
                        break;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// Headers are copied without validation so content headers such as Content-Type carry over
        /// unchanged. A null body stays null, so the retry sends no content.
        /// </summary>
        private static async Task<HttpContent> CloneContentAsync(HttpContent content)
        {
            if (content == null) return null;
            var clone = new ByteArrayContent(await content.ReadAsByteArrayAsync());
            foreach (var header in content.Headers)
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return clone;
        }

    }

}
