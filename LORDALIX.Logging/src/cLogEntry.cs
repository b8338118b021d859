/*
 * One log line as handed to a manager: block flags, level, theme, process and thread ids,
 * timestamp and text.
 */
using System;

namespace LORDALIX.Logging {
    public class cLogEntry {
        public bool IsBlockStart;
        public bool IsBlockEnd;
        public bool IsFirstLine;
        public LogLevels Level;
        public string LogTheme;
        public UInt32 ProcessId;
        public UInt32 ThreadId;
        public Int64 ManagedThreadId;
        public DateTime Time;
        public string Line;
    }
}
