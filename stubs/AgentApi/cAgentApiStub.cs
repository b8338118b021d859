/*
 * Stand-in for the agent API (a server that commands the agents on other machines; plain here).
 * It issues OAuth client-credentials tokens (POST connect/token) and serves the routes that
 * cAgentApiHelper calls below <ApiUrl>/lordalix/: endpoint status, direct connections, data
 * actualization, scripts, script runs with their tasks and revisions. No machine is commanded:
 * a run becomes a task that passes connecting -> running -> finished as time goes by, and its
 * revision output, answered once the task has ended, reports the script, device and parameters of
 * the request. The script catalogue of the organisation is given on the command line.
 * Start: F4SD-Stub-AgentApi.exe --port N --clientid ID --clientsecret SECRET [--org CODE] [--scripts "ID=NAME[:user],..."]
 * LogonUrl is http://127.0.0.1:N/ and ApiUrl is http://127.0.0.1:N/api.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace F4SD.Stubs
{
    public class cAgentApiStub : IDisposable
    {
        private class cRun
        {
            public int ScriptCode, TaskCode, RevisionCode, DeviceCode;
            public int? AccountCode;
            public string Parameters;
            public DateTime Created = DateTime.UtcNow;
            public bool Canceled;
        }

        private static readonly TimeSpan StepTime = TimeSpan.FromMilliseconds(300);
        private const int TokenLifetimeSeconds = 3600;

        private readonly cStubHttpServer server;
        private readonly string clientId, clientSecret;
        private readonly int orgCode;
        private readonly Dictionary<int, Tuple<string, int>> scripts = new Dictionary<int, Tuple<string, int>>();
        private readonly ConcurrentDictionary<string, DateTime> tokens = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<int, DateTime> deviceActions = new ConcurrentDictionary<int, DateTime>();
        private readonly ConcurrentDictionary<Guid, DateTime> connections = new ConcurrentDictionary<Guid, DateTime>();
        private readonly ConcurrentDictionary<Guid, DateTime> actualizations = new ConcurrentDictionary<Guid, DateTime>();
        private readonly ConcurrentDictionary<int, cRun> runs = new ConcurrentDictionary<int, cRun>();
        private int lastCode = 0;

        public string LogonUrl => server.BaseUrl;
        public string ApiUrl => server.BaseUrl + "api";

        public cAgentApiStub(int port, string clientId, string clientSecret, int orgCode, string scriptList)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.orgCode = orgCode;
            foreach (string entry in (scriptList ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] idName = entry.Split(new[] { '=' }, 2);
                string name = idName[1].Trim();
                bool isUser = name.EndsWith(":user", StringComparison.OrdinalIgnoreCase);
                scripts[int.Parse(idName[0])] = Tuple.Create(isUser ? name.Substring(0, name.Length - 5) : name, isUser ? 2 : 1);
            }
            server = new cStubHttpServer(port, Handle);
        }

        public static void Main(string[] args)
        {
            var stub = new cAgentApiStub(int.Parse(cStubHttpServer.Arg(args, "port", "5002")), cStubHttpServer.Arg(args, "clientid", "f4sd"), cStubHttpServer.Arg(args, "clientsecret", ""),
                int.Parse(cStubHttpServer.Arg(args, "org", "1")), cStubHttpServer.Arg(args, "scripts"));
            cStubHttpServer.RunUntilEnded("Agent API", stub.server);
        }

        public void Dispose() => server.Dispose();

        private int NextCode() => Interlocked.Increment(ref lastCode);

        private DateTime Touch(int deviceCode) => deviceActions[deviceCode] = DateTime.UtcNow;

        private object Script(int code) => new { code, name = scripts[code].Item1, type = scripts[code].Item2, level = scripts[code].Item2 == 2 ? 1 : 0 };

        /// <summary>Task status of a run (agent numbering): 1 connecting, 4 running, 2 finished, 6 canceled.</summary>
        private static int TaskStatus(cRun run)
        {
            if (run.Canceled) return 6;
            var age = DateTime.UtcNow - run.Created;
            return age < StepTime ? 1 : age < StepTime + StepTime ? 4 : 2;
        }

        /// <summary>Answers the revision once its task has ended (finished or canceled).</summary>
        private async Task Revision(HttpListenerContext context, cRun run)
        {
            int taskStatus;
            while ((taskStatus = TaskStatus(run)) != 2 && taskStatus != 6)
                await Task.Delay(50);
            int status = taskStatus == 2 ? 1 : 3;
            var values = new JObject { ["script"] = scripts[run.ScriptCode].Item1, ["deviceCode"] = run.DeviceCode, ["deviceAccountCode"] = run.AccountCode, ["parameters"] = run.Parameters };
            string output = taskStatus == 2 ? "###STARTF4SDDATA###" + new JObject { ["ResultCode"] = 1, ["Values"] = values }.ToString(Newtonsoft.Json.Formatting.None) + "###ENDF4SDDATA###" : "";
            cStubHttpServer.Json(context, new { status, output });
        }

        private Task Handle(HttpListenerContext context)
        {
            string[] path = cStubHttpServer.Segments(context);
            string method = context.Request.HttpMethod;

            if (method == "POST" && string.Join("/", path) == "connect/token")
            {
                var form = HttpUtility.ParseQueryString(cStubHttpServer.Body(context));
                if (form["grant_type"] != "client_credentials" || form["client_id"] != clientId || form["client_secret"] != clientSecret)
                {
                    // A wrong grant_type also gets 401 with invalid_client in this stub, whereas
                    // an OAuth 2.0 token endpoint answers an unsupported grant type with 400 and
                    // unsupported_grant_type.
                    cStubHttpServer.Reply(context, 401, "{\"error\":\"invalid_client\"}");
                    return Task.CompletedTask;
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds);
                cStubHttpServer.Json(context, new { access_token = token, expires_in = TokenLifetimeSeconds, token_type = "Bearer" });
                return Task.CompletedTask;
            }

            string bearer = cStubHttpServer.BearerToken(context);
            if (bearer == null || !tokens.TryGetValue(bearer, out DateTime validUntil) || validUntil < DateTime.UtcNow)
            {
                cStubHttpServer.Reply(context, 401);
                return Task.CompletedTask;
            }

            int start = Array.IndexOf(path, "lordalix");
            string[] p = start < 0 ? new string[0] : path.Skip(start + 1).ToArray();
            string route = string.Join("/", p.Select(s => int.TryParse(s, out _) || Guid.TryParse(s, out _) ? "#" : s));
            int? queryOrg = cStubHttpServer.QueryInt(context, "orgCode");

            switch (method + " " + route)
            {
                case "GET endpoints/#/status":
                case "GET endpoints/#/accounts/#/status":
                    {
                        int device = int.Parse(p[1]);
                        bool known = deviceActions.TryGetValue(device, out DateTime lastAction);
                        cStubHttpServer.Json(context, new { isOnline = device > 0 && queryOrg == orgCode, lastAction = known ? lastAction : Touch(device) });
                        break;
                    }
                case "POST endpoints/#/actualize":
                case "POST endpoints/#/accounts/#/actualize":
                    {
                        Touch(int.Parse(p[1]));
                        var id = Guid.NewGuid();
                        actualizations[id] = DateTime.UtcNow;
                        cStubHttpServer.Json(context, new { id, status = 1 });
                        break;
                    }
                case "GET endpoints/actualize/#/status":
                case "GET accounts/actualize/#/status":
                    if (!actualizations.TryGetValue(Guid.Parse(p[2]), out DateTime begun))
                        cStubHttpServer.Reply(context, 404);
                    else
                        cStubHttpServer.Json(context, DateTime.UtcNow - begun < StepTime ? 2 : 5);
                    break;
                case "POST directconnections/begin":
                    {
                        var request = cStubHttpServer.Body<JObject>(context);
                        Touch((int)request["deviceCode"]);
                        var id = Guid.NewGuid();
                        connections[id] = DateTime.UtcNow.AddMinutes(5);
                        cStubHttpServer.Json(context, new { id, status = 2 });
                        break;
                    }
                case "GET directconnections/#/status":
                    cStubHttpServer.Json(context, connections.TryGetValue(Guid.Parse(p[1]), out DateTime until) && until > DateTime.UtcNow ? 2 : 0);
                    break;
                case "PUT directconnections/#/keepalive":
                    {
                        var id = Guid.Parse(p[1]);
                        bool alive = connections.ContainsKey(id);
                        if (alive)
                            connections[id] = DateTime.UtcNow.AddSeconds((int)cStubHttpServer.Body<JObject>(context)["timeout"]);
                        cStubHttpServer.Json(context, alive);
                        break;
                    }
                case "POST directconnections/#/end":
                    cStubHttpServer.Reply(context, connections.TryRemove(Guid.Parse(p[1]), out _) ? 200 : 404, "{}");
                    break;
                case "GET scripts":
                    cStubHttpServer.Json(context, queryOrg == orgCode ? scripts.Keys.Select(Script).ToList() : new List<object>());
                    break;
                case "GET scripts/#":
                    if (scripts.ContainsKey(int.Parse(p[1])))
                        cStubHttpServer.Json(context, Script(int.Parse(p[1])));
                    else
                        cStubHttpServer.Reply(context, 404);
                    break;
                case "POST scripts/run":
                    {
                        var results = new List<object>();
                        foreach (JObject request in cStubHttpServer.Body<JArray>(context))
                        {
                            int scriptCode = (int)request["scriptCode"];
                            if (!scripts.ContainsKey(scriptCode) || queryOrg != orgCode)
                                continue;
                            foreach (JObject endpoint in request["endpoints"])
                            {
                                var run = new cRun() { ScriptCode = scriptCode, DeviceCode = (int)endpoint["deviceCode"], AccountCode = (int?)endpoint["deviceAccountCode"], Parameters = (string)request["commandLineParameters"], TaskCode = NextCode(), RevisionCode = NextCode() };
                                runs[run.TaskCode] = run;
                                Touch(run.DeviceCode);
                                results.Add(new { scriptCode, revisionCode = run.RevisionCode, taskCode = run.TaskCode, deviceCode = run.DeviceCode, deviceAccountCode = run.AccountCode });
                            }
                        }
                        cStubHttpServer.Json(context, results);
                        break;
                    }
                case "GET revision/#/output":
                    {
                        var run = runs.Values.FirstOrDefault(r => r.RevisionCode == int.Parse(p[1]));
                        if (run == null || queryOrg != orgCode)
                            cStubHttpServer.Reply(context, 404);
                        else
                            return Revision(context, run);
                        break;
                    }
                case "GET tasks/#/status":
                    if (!runs.TryGetValue(int.Parse(p[1]), out cRun task))
                        cStubHttpServer.Reply(context, 404);
                    else
                        cStubHttpServer.Json(context, new { status = TaskStatus(task) });
                    break;
                case "POST tasks/#/status/#":
                    if (!runs.TryGetValue(int.Parse(p[1]), out cRun canceled) || p[3] != "6")
                        cStubHttpServer.Reply(context, 404);
                    else
                    {
                        canceled.Canceled = TaskStatus(canceled) != 2;
                        cStubHttpServer.Json(context, new { });
                    }
                    break;
                default:
                    cStubHttpServer.Reply(context, 404);
                    break;
            }
            return Task.CompletedTask;
        }
    }
}
