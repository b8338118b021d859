/*
 * Checks the file log manager. Entries logged through the static entry point and through the
 * default logger both reach the log file after a flush. Opening a file in a folder that does not
 * exist returns null instead of hanging, and logging to a closed manager does not block. The last
 * two tests run the call on a task and wait with a timeout, so a hang fails the test instead of
 * stalling the run.
 */
using System.IO;
using System.Threading.Tasks;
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
            // CreateInstance installs the file manager as cLogManager.Instance, which the two
            // logging calls and the cast below rely on.
            cLogManagerFile.CreateInstance(fileName);
            cLogManager.LogEntry("entry one of the test", LogLevels.Warning);
            cLogManager.DefaultLogger.LogEntry(LogLevels.logERROR, "entry two of the test");
            // Flushing before the read puts buffered entries in the file.
            cLogManager.Instance.Flush();
            var text = File.ReadAllText(((cLogManagerFile)cLogManager.Instance).GetLogFileName());
            Assert.Contains("entry one of the test", text);
            Assert.Contains("entry two of the test", text);
        }

        [Fact]
        public void FileInAMissingFolderIsNotOpened()
        {
            var fileName = Path.Combine(Path.GetTempPath(), "f4sd-test-" + Path.GetRandomFileName(), "missing.log");
            var open = Task.Run(() => cLogManager.Instance.GetFileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read));
            Assert.True(open.Wait(5000));
            Assert.Null(open.Result);
        }

        [Fact]
        public void LoggingAfterCloseDoesNotBlock()
        {
            var fileName = Path.Combine(Path.GetTempPath(), "f4sd-test-" + Path.GetRandomFileName() + ".log");
            var manager = cLogManagerFile.Create(fileName);
            manager.Close();
            var logger = manager.GetLogger();
            // Twice DefMaxBuffer entries is more than the buffer holds, so any wait for room in a
            // closed manager's buffer would show up as a timeout.
            var logging = Task.Run(() => { for (int i = 0; i < 2 * cLogManagerFile.DefMaxBuffer; i++) logger.LogEntry(LogLevels.Warning, "entry after close " + i); });
            Assert.True(logging.Wait(5000));
        }
    }
}
