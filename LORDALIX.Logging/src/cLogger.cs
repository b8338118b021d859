/*
 * Turns log calls for one theme into blocks of cLogEntry objects and hands each entry to the
 * owning manager's privLogSingleLine. Messages below Manager.Level are dropped first. The first
 * entry of a block carries the level, theme, process and thread ids and time, and the last entry
 * is marked as the block end; a single line is both. Exception logging works out a readable origin
 * from the stack and the caller info, flattens the exception and its inner exceptions into lines,
 * and writes them as one block. Most calls wrap their work in try/catch and discard failures.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace LORDALIX.Logging {
    public class cLogger {
        /// <summary>
        /// Native process and thread ids from kernel32 are stamped on each first entry; the file
        /// manager writes them as pid:tid(managed id).
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern UInt32 GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        private static extern UInt32 GetCurrentProcessId();

        public LogLevels LastLevel = LogLevels.Info;
        public cLogManager Manager { get; private set; }
        public int Theme { get; private set; }
        /// <summary>
        /// Captured once at construction; cLogManager.GetLogger caches one logger per theme, so
        /// renaming a theme later with RegisterTheme does not change the name of a logger that
        /// already exists.
        /// </summary>
        public string ThemeName { get; private set; }

        /// <summary>
        /// Constant to align blocks
        /// </summary>
        public const int LogLevelMaxLen = 7;

        /// <summary>
        /// Creates a logger for one single theme
        /// </summary>
        /// <param name="Manager"></param>
        /// <param name="Theme"></param>
        public cLogger(cLogManager Manager, int Theme) {
            this.Manager = Manager;
            this.Theme = Theme;
            this.ThemeName = Manager.GetThemeName(Theme);
        }

        /// <summary>
        /// Returns if the debug flag is set for this logger
        /// </summary>
        public bool IsDebug { get { return Manager.Level <= LogLevels.Debug; } }

        /// <summary>
        /// Genrated a single entry for a single line
        /// </summary>
        /// <param name="Level"></param>
        /// <param name="ThemeName"></param>
        /// <param name="Line"></param>
        /// <returns></returns>
        private cLogEntry GetFirstEntry(LogLevels Level, string ThemeName, string Line) {
            // Starts a block: IsBlockStart makes the file manager take its producer lock, and
            // IsFirstLine selects the full header format; the caller sets IsBlockEnd.
            return new cLogEntry() {
                IsBlockStart = true,
                IsFirstLine = true,
                LogTheme = ThemeName,
                Level = Level,
                ProcessId = GetCurrentProcessId(),
                ThreadId = GetCurrentThreadId(),
                ManagedThreadId = Thread.CurrentThread.ManagedThreadId,
                Time = DateTime.Now,
                Line = Line
            };
        }

        /// <summary>
        /// Writes multiple lines in a single block into the log file
        /// </summary>
        /// <param name="Level"></param>
        /// <param name="ThemeName"></param>
        /// <param name="Lines"></param>
        private void privLogMultipleLines(LogLevels Level, string ThemeName, List<string> Lines) {
            // Null or empty lists write nothing, so no block is started without an end.
            if (Lines == null) return;
            if (Lines.Count == 0) return;

            cLogEntry lle;
            for (int i = 0; i < Lines.Count; i++) {
                var Item = Lines[i];
                if (i == 0) {
                    lle = GetFirstEntry(Level, ThemeName, Item);
                } else {
                    // Continuation entries carry only text; both formatters read level, theme and
                    // time from first lines only and indent the rest.
                    lle = new cLogEntry() {
                        Line = Item
                    };
                }
                // Three lines become start, plain and end entries; a one-item list gets a single
                // entry that is both start and end.
                if (i == (Lines.Count - 1)) {
                    lle.IsBlockEnd = true;
                }
                // With the file manager, the buffer lock is held from a block's start to its end,
                // so lines from other threads cannot interleave.
                Manager.privLogSingleLine(lle);
            }
        }

        /// <summary>
        /// Writes information about the caller and the method call, if method call is null, the caller information is logged
        /// </summary>
        /// <param name="Method"></param>
        /// <returns></returns>
        private string GetMethodInfo(MethodBase Method) {
            string str = Method.Module?.Name + ":";
            // The enclosing type's full name is preferred, so members of a nested type are
            // reported under their outer class.
            str += Method.ReflectedType?.DeclaringType?.FullName ?? Method?.ReflectedType?.FullName;
            str += ".";

            string name = Method.Name;
            if (Method.DeclaringType.MemberType == MemberTypes.NestedType)
                name = Method.DeclaringType.Name;
            if (Method.IsPublic) {
                // A public constructor is shown by its class name, giving "A.dll:NS.Foo.Foo".
                if (name == ".ctor") name = Method?.ReflectedType?.Name;
            } else {
                if (string.IsNullOrEmpty(name)) name = Method?.ReflectedType?.Name;
                // Strip unnecessary class nesting in output
                if (name.StartsWith("<")) {
                    // Names in angle brackets are cut to the text inside them, so "<Main>b__0_0"
                    // becomes "Main".
                    name = name.Remove(0, 1);
                    int EndPos = name.IndexOf(">");
                    if (EndPos >= 0) {
                        name = name.Substring(0, EndPos);
                    }
                }
            }
            str += name;
            // A non-public constructor leaves "A.dll:NS.Foo..ctor"; removing the last six
            // characters gives "A.dll:NS.Foo".
            if (str.EndsWith("..ctor")) str = str.Substring(0, str.Length - 6);

            return str;
        }

        /// <summary>
        /// Writes a method start into the log file
        /// </summary>
        /// <param name="Method"></param>
        public void LogMethodBegin(MethodBase Method) {
            // Debug level, so this appears only when the manager level is Debug; the static
            // cLogManager wrappers check IsDebug before building the text.
            LogEntry(LogLevels.Debug, "# " + GetMethodInfo(Method) + " begin...");
        }

        /// <summary>
        /// Writes a method end into the log file
        /// </summary>
        /// <param name="Method"></param>
        public void LogMethodEnd(MethodBase Method) {
            LogEntry(LogLevels.Debug, "# " + GetMethodInfo(Method) + " end.");
        }

        /// <summary>
        /// Logs a single entry
        /// </summary>
        /// <param name="Message"></param>
        public void LogEntry(LogLevels Level, string Message) {
            try {
                // Lower values are less severe: with Manager.Level at Info (1), a Debug (0)
                // message returns here and a Warning (2) message passes.
                if (Level < Manager.Level) return;

                var lle = GetFirstEntry(Level, ThemeName, Message);
                // A single line is a complete block, so it both takes and releases the file
                // manager's producer lock.
                lle.IsBlockEnd = true;
                Manager.privLogSingleLine(lle);
            } catch {
            }
        }

        public void LogList(LogLevels Level, List<string> SL) {
            try {
                if (Level < Manager.Level) return;
                // A null list throws inside the try and is silently dropped.
                if (SL.Count < 1) return;

                privLogMultipleLines(Level, ThemeName, SL);
            } catch {
            }
        }

        public void LogException(Exception E, LogLevels L = LogLevels.Error, [CallerMemberName] string callerName = null, [CallerFilePath] string callerPath = null, [CallerLineNumber] int callerLine = -1)
        {
            LogException(L, E, callerName, callerPath, callerLine);
        }

        public void LogException(LogLevels Level, Exception E, [CallerMemberName] string callerName = null, [CallerFilePath] string callerPath = null, [CallerLineNumber] int callerLine = -1)
        {
            // try parsing callerName into a format more in line with LogLevels.Debug method name writing
            string loggingOriginatingMethodName = callerName;
            try
            {
                // Frame 0 is this method, so the walk starts at its caller and skips cLogger and
                // cLogManager frames, which leaves out the overloads and static wrappers; the
                // first outside frame gives "Type.Method".
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
                int frameIndex = 1;
                MethodBase method = trace.GetFrame(frameIndex).GetMethod();
                while (method.DeclaringType == typeof(cLogger) || method.DeclaringType == typeof(cLogManager))
                    method = trace.GetFrame(++frameIndex).GetMethod();
                // This replaces callerName; if the walk throws, callerName is kept.
                loggingOriginatingMethodName = method.DeclaringType.Name + "." + method.Name;
            }
            catch
            {
                // ignore
            }

            try
            {
                string fileName = System.IO.Path.GetFileName(callerPath);
                loggingOriginatingMethodName = loggingOriginatingMethodName + " in " + fileName;
                if (callerLine >= 0)
                {
                    loggingOriginatingMethodName = loggingOriginatingMethodName + " at line " + callerLine;
                }
            }
            catch
            {
                // ignore
            }

            LogException(Level, loggingOriginatingMethodName, E);
        }


        /// <summary>
        /// Writes the whole exception including stack trace to the log file
        /// </summary>
        /// <param name="E"></param>
        /// <param name="Level"></param>
        public void LogException(LogLevels Level, string MethodName, Exception E) {
            try {
                if (Level < Manager.Level) return;

                // The first line names the origin and the message; privLogException appends the
                // details, and the whole list is written as one block.
                List<string> SL = new List<string>() { String.Format("An exception occurred in {0}: {1}", MethodName, E.Message) };
                privLogException(Level, MethodName, E, SL);
                privLogMultipleLines(Level, ThemeName, SL);
            } catch {
            }
        }

        /// <summary>
        /// Real exception writer, recursively called
        /// </summary>
        /// <param name="Level"></param>
        /// <param name="MethodName"></param>
        /// <param name="E"></param>
        /// <param name="SL"></param>
        /// <param name="Depth"></param>
        private void privLogException(LogLevels Level, string MethodName, Exception E, List<string> SL, int Depth=0) {
            try {
                string ind = "";
                // Each level of inner exception indents its lines by one more tab.
                for (int i = 0; i < Depth; i++) ind += "\t";

                SL.Add(String.Format("{1}Type: {0}", E.GetType()?.FullName, ind));
                if (E.Source != null) SL.Add(String.Format("{1}Source: {0}", E.Source, ind));
                if (E.TargetSite != null) SL.Add(String.Format("{1}TargetSite: {0}", E.TargetSite.Name, ind));
                // Written in decimal and as eight hex digits, so 5 gives "HResult: 5(0x00000005)".
                if (E.HResult != 0) SL.Add(String.Format("{2}HResult: {0}(0x{1})", E.HResult.ToString(), E.HResult.ToString("X8"), ind));
                if (E.HelpLink != null) SL.Add(String.Format("{1}HelpLink: {0}", E.HelpLink, ind));
                if (E.Data != null) {
                    // Each Data pair becomes one line; a null key or value prints as empty text.
                    foreach (var t in E.Data.Keys) {
                        string k = t?.ToString();
                        string a = E.Data[t]?.ToString();
                        SL.Add(String.Format("{2}Data Name: {0}, Value: {1}", k, a, ind));
                    }
                }

                if (E.InnerException != null) {
                    SL.Add(String.Format("{1}Inner Exception: {0}", E.InnerException.Message, ind));
                    // Recurses down the inner exception chain, adding to the same list one tab
                    // deeper.
                    privLogException(LogLevels.Debug, MethodName, E.InnerException, SL, Depth + 1);
                }
            } catch {
            }
        }

        /// <summary>
        /// Writes the product name and the assembly build number to the log file
        /// </summary>
        public void LogAssemblyInfo(Assembly A = null, LogLevels Level = LogLevels.Info) {
            try {
                // Defaults to the entry assembly, not the executing one.
                if (A == null) A = Assembly.GetEntryAssembly();
                var Product = A.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                var Version = A.GetName().Version.ToString();
                var ProdName = A.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
                var Name = A.ManifestModule.ToString();

                List<string> list = new List<string>();

                if (!string.IsNullOrWhiteSpace(ProdName)) list.Add("Product name: " + ProdName);
                if (!string.IsNullOrWhiteSpace(Product)) list.Add("Product version: " + Product);
                if (!string.IsNullOrWhiteSpace(Name)) list.Add("Assembly name: " + Name);
                if (!string.IsNullOrWhiteSpace(Version)) list.Add("Assembly version: " + Version);

                if (list.Count > 0) {
                    // The header is added only when at least one item was found; LogList then
                    // applies the level filter.
                    list.Insert(0, "Assembly infos:");
                    LogList(Level, list);
                }
            } catch {
            }
        }
    }
}
