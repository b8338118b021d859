using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

namespace LORDALIX.Logging {
    /// <summary>
    /// Manages the logging streams and provides a global instance for it
    /// </summary>
    public abstract class cLogManager {
        /// <summary>
        /// Default theme for looging
        /// </summary>
        public const int THEME_DEFAULT = 0;

        /// <summary>
        /// Constants for io errors indicating sharing violations in windows or lock violations in Linux
        /// </summary>
        private const long ERROR_SHARING_VIOLATION = 32;
        private const long ERROR_LOCK_VIOLATION = 33;

        /// <summary>
        /// An update of the global instance of this class is available with each change of the instance itself
        /// Logging should always go through this variable.
        /// </summary>
        public static cLogManager Instance;

        /// <summary>
        /// Gets an updated value for the default logger
        /// </summary>
        public static cLogger DefaultLogger;

        /// <summary>
        /// Length of the themes column 
        /// </summary>
        public static int ThemesMaxLen = 9;

        /// <summary>
        /// Each theme has its own logger with constant values for the theme, time, date and client process information for faster logging
        /// </summary>
        private readonly Dictionary<int, cLogger> privLogger = new Dictionary<int, cLogger>();

        /// <summary>
        /// Names of the themes used to build log lines
        /// </summary>
        private readonly Dictionary<int, string> privThemeNames = new Dictionary<int, string>();

        /// <summary>
        /// Debug flags per theme to enable/disable debug output on theme level
        /// </summary>
        internal Dictionary<string, bool> privDebugFlags = new Dictionary<string, bool>();

        /// <summary>
        /// Logging level.
        /// </summary>
        public LogLevels Level = LogLevels.Info;

        /// <summary>
        /// The level that LogException uses when no other is given.
        /// </summary>
        public const LogLevels defaultLogLevel = LogLevels.Error;

        /// <summary>
        /// Initialize the global instance with a null logger, this prevents null pointer access Instance.Level / Instance.privLogSingleLine()
        /// </summary>
        static cLogManager() {
            Instance = new cLogManagerNull();
            DefaultLogger = Instance.GetLogger();
        }

        /// <summary>
        /// Creates a logger manager and registers the default theme, the derived class must instantiate 
        /// </summary>
        public cLogManager() {
            RegisterTheme(THEME_DEFAULT, "Default");
        }

        /// <summary>
        /// Abstract close method for closing down and releasing all logging. Called by the App cleanup method.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Retrieves the name of a registered theme, if the theme does not exist, the index number is returned in a string form
        /// </summary>
        /// <param name="Theme"></param>
        /// <returns></returns>
        public string GetThemeName(int Theme) {
                if (privThemeNames.TryGetValue(Theme, out string r)) return r;
            return "Theme" + Theme.ToString();
        }

        /// <summary>
        /// Registers a theme with a name that will be displayed instead of index number
        /// </summary>
        /// <param name="Theme"></param>
        /// <param name="Name"></param>
        public void RegisterTheme(int Theme, string Name) {

                if (privThemeNames.ContainsKey(Theme))
                    privThemeNames[Theme] = Name;
                else privThemeNames.Add(Theme, Name);
        }

        /// <summary>
        /// Returns a new logger for the thread
        /// </summary>
        /// <param name="Theme"></param>
        /// <returns></returns>
        public cLogger GetNewLogger(int Theme) {
                return new cLogger(this, Theme);
        }

        /// <summary>
        /// Gets a predefined logger for this thread (loggers should not be used over thread boundaries)
        /// </summary>
        /// <param name="Theme"></param>
        /// <returns></returns>
        public cLogger GetLogger(int Theme) {
                if (privLogger.TryGetValue(Theme, out var a)) {
                    return a;
                }

                a = GetNewLogger(Theme);
                privLogger.Add(Theme, a);
                return a;
        }

        /// <summary>
        /// Returns the default logger ( default theme THEME_DEFAULT)
        /// </summary>
        /// <returns></returns>
        public cLogger GetLogger() {
            return GetLogger(THEME_DEFAULT);
        }

        /// <summary>
        /// Debug flags can be checked asynchronuously, no race condition involved
        /// </summary>
        /// <param name="Flag"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool CheckDebugFlag(string Flag) {
            if (privDebugFlags.TryGetValue(Flag, out var r)) return r;
            return false;
        }

        /// <summary>
        /// Virtual method to flush the rest of the buffer, is called after the exe has ended
        /// </summary>
        public virtual void Flush() {
        }

        /// <summary>
        /// Blocking loop to wait until file opens or until interrupted by other reasons -> careful!
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mode"></param>
        /// <param name="access"></param>
        /// <param name="share"></param>
        /// <returns></returns>
        public virtual Stream GetFileStream(string path, FileMode mode, FileAccess access, FileShare share) {
            int serial = 0;
            string npath = path;
            try
            {
                while (true)
                {
                    if (serial > 0)
                    {
                        npath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_" + serial + Path.GetExtension(path));
                    }

                    try
                    {
                        return File.Open(npath, mode, access, share);
                    }
                    catch (IOException e)
                    {
                        long hr = e.HResult & 0xFFFF;
                        if (hr == ERROR_SHARING_VIOLATION || hr == ERROR_LOCK_VIOLATION)
                        {
                            serial++;
                        }
                        else return null;
                    }
                }
            } catch {
                // ignore in release/production settings
            }
            return null;
        }

        /// <summary>
        /// Debug output - this is called by all derived classes, because lead writers are finalized by .NET without notice and without exception and require no flush
        /// </summary>
        /// <param name="Entry"></param>
        /// <param name="Line"></param>
        protected internal void DebugOutput(cLogEntry Entry, string Line = null) {
            if (Level == LogLevels.Debug && Line == null)
                Line = privFormatLogEntryAsLine(Entry);
        }

        /// <summary>
        /// Writes a log line to the output
        /// </summary>
        /// <param name="Entry"></param>
        /// <returns></returns>
        protected internal string privFormatLogEntryAsLine(cLogEntry Entry) {
            // if it's the 1st entry of a line/block
            if (Entry.IsFirstLine) {
                return Entry.Time.ToString("HH:mm:ss:fffff")
                    + " " + Entry.Level.ToString().PadRight(cLogger.LogLevelMaxLen + 1)
                    + Entry.LogTheme.PadRight(ThemesMaxLen + 1)
                    + Entry.Line;
            }

            //no the 2nd line of n lines that belong to the same block
            return "".PadRight(cLogger.LogLevelMaxLen + ThemesMaxLen + 16) + Entry.Line;
        }

        /// <summary>
        /// Creates names only with valid chars
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Replace"></param>
        /// <returns></returns>
        public static string BuildFileName(string s, char Replace = '_') {
            StringBuilder sb = new StringBuilder(s);
            foreach (char c in Path.GetInvalidFileNameChars()) {
                sb = sb.Replace(c, Replace);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Retrieves assembly attribute
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="A"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string GetAssemblyAttribute<T>(Assembly A, Func<T, string> value) where T : Attribute {
            if (A == null) A = Assembly.GetExecutingAssembly(); 
            T attribute = (T)Attribute.GetCustomAttribute(A, typeof(T));
            return value.Invoke(attribute);
        }

        /// <summary>
        /// Retrieves the company from the assembly attribute list
        /// </summary>
        /// <param name="A"></param>
        /// <returns></returns>
        public static string GetAssemblyCompanyName(System.Reflection.Assembly A = null) {
            string DefaultName = "Example Software GmbH";
            try {
                string companyName = GetAssemblyAttribute<AssemblyCompanyAttribute>(A, (AssemblyCompanyAttribute a) => { return a.Company; });
                int CommaPos = companyName.IndexOf(',');
                if (CommaPos > 0) //company names with commas confuse explorer
                    companyName = companyName.Substring(0, CommaPos);
                if (!string.IsNullOrEmpty(companyName))
                    DefaultName = BuildFileName(companyName);
            } catch {
                // ignore in release/production settings
            }
            return DefaultName;
        }

        /// <summary>
        /// Gets the filename from the executing assembly code base
        /// </summary>
        /// <param name="A"></param>
        /// <returns></returns>
        public static string GetAssemblyFileName(Assembly A = null) {
            if (A == null) {
                A = Assembly.GetExecutingAssembly();
            }
            var UriBuilder = new Uri(A.CodeBase);
            return BuildFileName(Path.GetFileNameWithoutExtension(UriBuilder.LocalPath));
        }

        /// <summary>
        /// Returns the assembly product name, or an empty string, if not defined
        /// </summary>
        /// <param name="A"></param>
        /// <returns></returns>
        public static string GetAssemblyProductName(Assembly A = null) {
            if (A == null) A = Assembly.GetExecutingAssembly();
            string ProductName = A.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

            if (string.IsNullOrEmpty(ProductName)) return GetAssemblyFileName(A);
            return BuildFileName(ProductName);
        }

        /// <summary>
        /// Returns the assembly title or the filename, if not defined
        /// </summary>
        /// <param name="A"></param>
        /// <returns></returns>
        public static string GetAssemblyTitle(Assembly A = null) {
            if (A == null) A = Assembly.GetExecutingAssembly();
            string Title = A.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            if (string.IsNullOrEmpty(Title)) return GetAssemblyFileName(A);
            return BuildFileName(Title);
        }

        /// <summary>
        /// Returns the assemblies path
        /// </summary>
        /// <param name="A"></param>
        /// <returns></returns>
        public static string GetAssemblyPath(Assembly A = null) {
            if (A == null) A = Assembly.GetExecutingAssembly();
            var UriBuilder = new Uri(A.CodeBase);
            return Path.GetDirectoryName(UriBuilder.LocalPath);
        }

        /// <summary>
        /// Writes a method start tag into the global logging stream
        /// </summary>
        /// <param name="MethodBase"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void LogMethodBegin(MethodBase mb) {
            if (DefaultLogger.IsDebug)
                DefaultLogger.LogMethodBegin(mb);
        }
        /// <summary>
        /// Writes a method end tag into the global logging stream
        /// </summary>
        /// <param name="MethodBase"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void LogMethodEnd(MethodBase mb) {
            if (DefaultLogger.IsDebug)
                DefaultLogger.LogMethodEnd(mb);
        }

        /// <summary>
        /// Logs an exception into the global logging stream
        /// </summary>
        /// <param name="E"></param>
        /// <param name="Level"></param>
        /// <param name="caller"></param>
        /// <param name="callerPath"></param>
        /// <param name="callerLine"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void LogException(Exception E, LogLevels L = LogLevels.Error, [CallerMemberName] string caller = null, [CallerFilePath] string callerPath = null, [CallerLineNumber] int callerLine = -1) {
            DefaultLogger.LogException(L, E, caller, callerPath, callerLine);
        }

        public static void LogException(Exception E, LogLevels L, string caller, System.Diagnostics.StackTrace Trace) {
            var Frame = Trace?.GetFrame(0);
            DefaultLogger.LogException(L, E, caller ?? Frame?.GetMethod()?.Name, Frame?.GetFileName(), Frame?.GetFileLineNumber() ?? -1);
        }

        /// <summary>
        /// Logs an entry with specific level into the global logging stream
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="Level"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void LogEntry(string Message, LogLevels Level = LogLevels.Debug) {
                DefaultLogger.LogEntry(Level, Message);
        }

        protected internal abstract void privLogSingleLine(cLogEntry Entry);
    }

    /// <summary>
    /// The Null manager does not really log, but prevents pointer access to nonexisting instisince -> null logger pattern
    /// </summary>
    public class cLogManagerNull : cLogManager {
        public override void Close() {
        }

        protected internal override void privLogSingleLine(cLogEntry Entry) {
            DebugOutput(Entry);
        }
    }
}
