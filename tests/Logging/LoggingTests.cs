using System.IO;
using LORDALIX.Logging;
using Xunit;

namespace F4SD.Tests.Logging
{
    public class LoggingTests
    {
        [Fact]
        public void FileLogManagerWritesEntriesToItsFile()
        {
            var fileName = Path.Combine(Path.GetTempPath(), "f4sd-test-" + Path.GetRandomFileName() + ".log");
            cLogManagerFile.CreateInstance(fileName);
            cLogManager.LogEntry("entry one of the test", LogLevels.Warning);
            cLogManager.DefaultLogger.LogEntry(LogLevels.logERROR, "entry two of the test");
            cLogManager.Instance.Flush();
            var text = File.ReadAllText(((cLogManagerFile)cLogManager.Instance).GetLogFileName());
            Assert.Contains("entry one of the test", text);
            Assert.Contains("entry two of the test", text);
        }
    }
}
