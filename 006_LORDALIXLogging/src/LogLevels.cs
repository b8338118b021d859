namespace LORDALIX.Logging {
    public enum LogLevels {
        Debug   = 0, // its debug
        Info    = 1, // all is fine
        Warning = 2, // unusual conditions found
        Error   = 3, // an error occurred
        Fatal   = 4, // a fatal error, the program cannot be running as usual
    }
}
