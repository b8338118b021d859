/*
 * Formats each entry as a padded line and writes it straight to the console; Close does nothing.
 */
using System;

namespace LORDALIX.Logging {
    public class cLoggerManagerConsole : cLogManager {

        public override void Close() {
        }

        protected internal override void privLogSingleLine(cLogEntry Entry) {
            var Line = privFormatLogEntryAsLine(Entry);
            DebugOutput(Entry, Line);
            Console.WriteLine(Line);
        }
    }
}
