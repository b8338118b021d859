using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FasdDesktopUi.Basics;
using Xunit;

namespace F4SD.Tests.PhoneMonitor
{
    /// <summary>
    /// Runs F4SD-PhoneMonitor.exe as cAppStartUp starts it, with the stand-ins beside it, against a
    /// pipe server standing for the program, and feeds it simulated calls through the stand-ins'
    /// calls files.
    /// </summary>
    public class PhoneMonitorTests
    {
        [Fact]
        public void TapiLineCallsBecomePhoneSearchesAndStopEndsTheMonitor()
        {
            // prefix "9", "+49" and "0049" rules; outgoing calls and calls on other lines are not signalled
            using (var run = new MonitorRun("TAPI3_STUB_CALLS",
                "Line A|in|9+4930123|Smith",
                "Line A|out|0301111|Outgoing",
                "Line B|in|0302222|Other line",
                "Line A|in|004930777| Doe "))
            {
                // With prefix "9", "9+4930123" loses the 9 and then "+49", which gives 30123, and
                // "004930777" loses "0049" while its name " Doe " is trimmed. The outgoing call
                // and the Line B call are skipped because the flag is "0" and the watched line is
                // "Line A".
                run.Start("Line A", "9", "0", "TAPI3_STUB_LINES=Line A;Line B");
                Assert.Equal("phonesearch:{\"phone\":\"30123\",\"name\":\"Smith\"}", run.NextMessage());
                Assert.Equal("phonesearch:{\"phone\":\"30777\",\"name\":\"Doe\"}", run.NextMessage());
                Assert.Equal(0, run.Stop());
                // After STOP nothing else is queued, so the two skipped calls produced no message.
                Assert.Empty(run.Received);
            }
        }

        [Fact]
        public void LineManagerCallsBecomePhoneSearchesWithOutgoingCalls()
        {
            // leading "0" dropped; outgoing calls signalled when the flag is 1
            using (var run = new MonitorRun("CLMGR_STUB_CALLS",
                "in|030123|Miller",
                "out|+4930999|Callee"))
            {
                // "030123" loses its leading 0 and becomes 30123, and the outgoing "+4930999"
                // gives 30999 because the flag passed here is "1".
                run.Start("SwyxItNative", "", "1");
                Assert.Equal("phonesearch:{\"phone\":\"30123\",\"name\":\"Miller\"}", run.NextMessage());
                Assert.Equal("phonesearch:{\"phone\":\"30999\",\"name\":\"Callee\"}", run.NextMessage());
                Assert.Equal(0, run.Stop());
            }
        }

        [Fact]
        public void UnknownTapiLineEndsTheMonitorWithAnError()
        {
            using (var run = new MonitorRun("TAPI3_STUB_CALLS"))
            {
                run.Start("No such line", "", "1", "TAPI3_STUB_LINES=Line A");
                Assert.True(run.Process.WaitForExit(30000));
                // An unknown line name makes the monitor exit with code 2 instead of waiting for
                // calls.
                Assert.Equal(2, run.Process.ExitCode);
            }
        }

        private sealed class MonitorRun : IDisposable
        {
            /// <summary>
            /// A new Guid per run keeps runs from sharing a pipe; the monitor's own pipe is this
            /// name plus ".PhoneMonitor".
            /// </summary>
            private readonly string mainPipe = "f4sd.test." + Guid.NewGuid().ToString("N");
            private readonly string callsVariable;
            private readonly string callsFile = Path.Combine(Path.GetTempPath(), "f4sd-calls-" + Guid.NewGuid().ToString("N") + ".txt");
            private readonly cF4sdPipeServer server = new cF4sdPipeServer();
            public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
            public Process Process;
            private string MonitorPipe => mainPipe + ".PhoneMonitor";

            public MonitorRun(string callsVariable, params string[] calls)
            {
                this.callsVariable = callsVariable;
                File.WriteAllLines(callsFile, calls);
                server.PipeMessage += Received.Add;
                // The server listens before Start, so the monitor's first message has a receiver.
                server.Listen(mainPipe, 4096, true, 10000);
            }

            public void Start(string line, string prefix, string signalOutgoing, string environment = null)
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "F4SD-PhoneMonitor.exe");
                // Arguments go in the order main pipe, monitor pipe, line, prefix, outgoing flag,
                // each one quoted so that an empty prefix and names with spaces stay separate
                // arguments.
                string arguments = $"\"{mainPipe}\" \"{MonitorPipe}\" \"{line}\" \"{prefix}\" \"{signalOutgoing}\"";
                var start = new ProcessStartInfo(exe, arguments) { UseShellExecute = false };
                if (Type.GetType("Mono.Runtime") != null)
                {
                    // Windows Forms under Mono needs an X display; without one the monitor runs in xvfb-run.
                    bool display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
                    start.FileName = display ? "mono" : "xvfb-run";
                    // Under xvfb-run, -a picks a free display number before mono starts the
                    // monitor.
                    start.Arguments = (display ? "" : "-a mono ") + $"\"{exe}\" {arguments}";
                }
                start.EnvironmentVariables[callsVariable] = callsFile;
                if (environment != null)
                    start.EnvironmentVariables[environment.Split('=')[0]] = environment.Split('=')[1];
                Process = Process.Start(start);
            }

            public string NextMessage()
            {
                // Waits up to 60 s for each message and fails with the given text when none comes.
                Assert.True(Received.TryTake(out string message, 60000), "no phone search from the monitor");
                return message;
            }

            /// <summary>Sends STOP as App does on exit and returns the monitor's exit code.</summary>
            public int Stop()
            {
                Assert.True(cF4sdPipeClient.Send("STOP", MonitorPipe, 5000));
                Assert.True(Process.WaitForExit(30000), "the monitor did not end on STOP");
                // The half second after exit gives the pipe server time to deliver anything still
                // in flight, so the emptiness check after Stop means something.
                Thread.Sleep(500);
                return Process.ExitCode;
            }

            public void Dispose()
            {
                if (Process != null && !Process.HasExited)
                {
                    // Best effort: the send result is ignored, and the process is killed if it is
                    // still running after 5 s.
                    cF4sdPipeClient.Send("STOP", MonitorPipe, 1000);
                    if (!Process.WaitForExit(5000))
                        Process.Kill();
                }
                server.Dispose();
                File.Delete(callsFile);
            }
        }
    }
}
