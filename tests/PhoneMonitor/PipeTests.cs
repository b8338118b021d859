/*
 * Checks the named pipe pair that the program uses. A listener receives each sent message whole
 * and in order, including non-ASCII text. Once the server is disposed, a send to the same name
 * fails.
 */
using System.Collections.Concurrent;
using System;
using FasdDesktopUi.Basics;
using Xunit;

namespace F4SD.Tests.PhoneMonitor
{
    public class PipeTests
    {
        [Fact]
        public void SendDeliversEachMessageToTheListenerUntilItIsDisposed()
        {
            string pipe = "f4sd.test." + Guid.NewGuid().ToString("N");
            var received = new BlockingCollection<string>();
            using (var server = new cF4sdPipeServer())
            {
                server.PipeMessage += received.Add;
                Assert.True(server.Listen(pipe, 16, true, 10000));

                // sent at once one after the other, as App sends STOP repeatedly
                Assert.True(cF4sdPipeClient.Send("search:Müller äöü", pipe, 5000));
                Assert.True(cF4sdPipeClient.Send("phonesearch:{\"phone\":\"30123\"}", pipe, 5000));
                Assert.True(received.TryTake(out string first, 5000));
                Assert.True(received.TryTake(out string second, 5000));
                Assert.Equal("search:Müller äöü", first);
                Assert.Equal("phonesearch:{\"phone\":\"30123\"}", second);
            }
            // Outside the using block the server is disposed, so nothing listens and Send returns
            // false.
            Assert.False(cF4sdPipeClient.Send("STOP", pipe, 500));
        }
    }
}
