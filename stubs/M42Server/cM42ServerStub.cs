/*
 * Stand-in for the M42 server (a sign-in service that can't be had here). It serves the routes that
 * cM42WebClient.LogonWin, LogonToken, Open and GetUserInfoAsync use, for one account given on the
 * command line:
 *   GET  m42Services/api/login/win          Basic logon of the account -> redirect URI carrying an access token
 *   POST M42Services/api/ApiToken/GenerateAccessTokenFromApiToken   bearer = API token -> access token and lifetime
 *   GET  m42Services/api/userinfo           Basic logon or an issued access token -> the account's id
 * Access tokens are JWT-shaped (payload with unique_name, exp, nbf), issued per logon and valid for
 * an hour. Start: F4SD-Stub-M42Server.exe --port N --user NAME --password PW [--apitoken TOKEN]
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace F4SD.Stubs
{
    public class cM42ServerStub : IDisposable
    {
        private readonly cStubHttpServer server;
        private readonly string user, password, apiToken;
        private const int lifetimeSeconds = 3600;
        private readonly ConcurrentDictionary<string, DateTime> issuedTokens = new ConcurrentDictionary<string, DateTime>();

        public string Server => "127.0.0.1:" + server.Port;

        public cM42ServerStub(int port, string user, string password, string apiToken = null)
        {
            this.user = user;
            this.password = password;
            this.apiToken = apiToken;
            server = new cStubHttpServer(port, Handle);
        }

        public static void Main(string[] args)
        {
            var stub = new cM42ServerStub(int.Parse(cStubHttpServer.Arg(args, "port", "5003")), cStubHttpServer.Arg(args, "user", Environment.UserName),
                cStubHttpServer.Arg(args, "password", ""), cStubHttpServer.Arg(args, "apitoken"));
            cStubHttpServer.RunUntilEnded("M42 server", stub.server);
        }

        public void Dispose() => server.Dispose();

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=');

        private string IssueToken()
        {
            var now = DateTimeOffset.UtcNow;
            var expires = now.AddSeconds(lifetimeSeconds);
            // header of 27 bytes: its base64 form needs no padding
            string header = Base64("{\"typ\":\"JWT\",\"alg\":\"HS256\"}");
            string payload = Base64(JsonConvert.SerializeObject(new { unique_name = user, UserObjectId = UserId, exp = expires.ToUnixTimeSeconds(), nbf = now.ToUnixTimeSeconds() }));
            string signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(password + apiToken)))
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(header + "." + payload))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string token = header + "." + payload + "." + signature;
            issuedTokens[token] = expires.UtcDateTime;
            return token;
        }

        private Guid UserId
        {
            get
            {
                using (var md5 = MD5.Create())
                    return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(user.ToLowerInvariant())));
            }
        }

        private bool IsAccount(HttpListenerContext context)
        {
            var basic = cStubHttpServer.BasicAuth(context);
            return basic != null && basic.Item1.Equals(user, StringComparison.OrdinalIgnoreCase) && basic.Item2 == password;
        }

        private bool HasValidToken(HttpListenerContext context)
        {
            string token = cStubHttpServer.BearerToken(context);
            return token != null && issuedTokens.TryGetValue(token, out DateTime expires) && expires > DateTime.UtcNow;
        }

        private static void Challenge(HttpListenerContext context)
        {
            if (context.Request.Headers["Authorization"] == null)
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"M42\"");
            cStubHttpServer.Reply(context, 401);
        }

        private Task Handle(HttpListenerContext context)
        {
            string path = string.Join("/", cStubHttpServer.Segments(context));
            switch (path)
            {
                case "m42services/api/login/win":
                    if (!IsAccount(context))
                        Challenge(context);
                    else
                        cStubHttpServer.Json(context, new { RedirectUri = $"http://{Server}/wm/#access_token={IssueToken()}&token_type=Bearer&expires_in={lifetimeSeconds}" });
                    break;
                case "m42services/api/apitoken/generateaccesstokenfromapitoken":
                    if (apiToken == null || cStubHttpServer.BearerToken(context) != apiToken)
                        cStubHttpServer.Reply(context, 401);
                    else
                        cStubHttpServer.Json(context, new { RawToken = IssueToken(), LifeTime = DateTime.UtcNow.AddSeconds(lifetimeSeconds).ToString("o") });
                    break;
                case "m42services/api/userinfo":
                    if (!IsAccount(context) && !HasValidToken(context))
                        Challenge(context);
                    else
                        cStubHttpServer.Json(context, new { Id = UserId });
                    break;
                default:
                    cStubHttpServer.Reply(context, 404);
                    break;
            }
            return Task.CompletedTask;
        }
    }
}
