namespace LORDALIX.Logging {
    public enum LogLevels {
        Debug   = 0, // its debug
        Info    = 1, // all is fine
        Warning = 2, // unusual conditions found
        Error   = 3, // an error occurred
        Fatal   = 4, // a fatal error, the program cannot be running as usual

        // other names of the levels above, as the callers use them
        debug = Debug, Detailed = Debug, logTRACE = Debug,
        INFO = Info, Normal = Info, Notification = Info,
        warning = Warning, WARNING = Warning, Warn = Warning, warn = Warning, WARN = Warning, logWARNING = Warning,
        error = Error, ERROR = Error, logERROR = Error, logFAILURE = Error,
        Critical = Fatal,
    }
}
