using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading.Tasks;

namespace LORDALIX.Logging {
    public class cLogManagerFile : cLogManager {

        /// <summary>
        /// Takes thread wait default
        /// </summary>
        public const int DefMaxBuffer = 64 * 4;

        /// <summary>
        /// Waiting threads are released when the size falls below this margin
        /// </summary>
        public const int DefReleaseBuffer = 8 * 4;

        /// <summary>
        /// Default log files size. When the file reaches this size, the log file is moved to another name with date&time attached
        /// </summary>
        public const long DefMaxFileSize = 1024 * 1024 * 16;
        public const long DefMaxFileSizeDebug = 1024 * 1024 * 1024;

        // file level variables for writing, buffering and write
        private string privFileName = null;
        private Stream privFileStream = null;
        private TextWriter privFile = null;

        /// <summary>
        /// Blocker for write threads
        /// </summary>
        ManualResetEventSlim MyResetEvent;

        /// <summary>
        /// Blocker for access from producers and consumers
        /// </summary>
        private List<cLogEntry> myBuffer;

        /// <summary>
        /// Consumer task for consumption of buffer and writing into file is performed by a single background thread
        /// </summary>
        private Task myConsumer;

        #region inheritedstuff
        public string LogFolder { get; private set; } = null;

        /// <summary>
        /// Destructor ensures that all written entries are flushed to background and that the file gets closed
        /// </summary>
        ~cLogManagerFile() {
            Close();
        }

        // Returns the filename for the log manager instance. This can be used to analyze, move or copy the log file. 
        // The log file is always open, so this is very sensible.
        // Moving the file to a new file can be dealt with by locking as the manager does, followed by flushing the buffer. 
        // Issue close on the stream, then move, then reopen!
        public string GetLogFileName() {
            return privFileName;
        }

        /// <summary>
        /// Flushes the buffer and writes all entries to file
        /// </summary>
        public override void Flush() {

            try {
                // This should not occur in release mode, so no exception logging!
                if (privFileStream == null) return;

                // make sure to get the lock first
                Task t = null;
                Monitor.Enter(myBuffer);
                if (myBuffer.Count > 0 && myConsumer == null) {
                    myConsumer = Task.Run(() => { Consumer(); });
                }
                t = myConsumer;
                Monitor.Exit(myBuffer); // must exit here as otherwise consumer cannot start writing to file, this is an interleaved race condition!

                if (t != null)
                    t.Wait();

                // block until the file is empty
                try {
                    if (privFileStream.CanWrite) privFileStream.Flush();
                } catch {
                    // ignore in release/production settings
                }

            } catch {
                // ignore in release/production settings
            }
        }

        /// <summary>
        /// Closes the underlying stream
        /// </summary>
        public override void Close() {
            Flush();

            // Close the stream finally
            try {
                if (privFileStream != null) {
                    try {
                        privFileStream.Dispose();
                    } catch {
                    }
                }
                privFileStream = null;
            } catch {
                // ignore in release/production settings
            }
        }

        /// <summary>
        /// Writes a single line, actually just a single log entry from which a human readable line is created
        /// </summary>
        /// <param name="Entry"></param>
        protected internal override void privLogSingleLine(cLogEntry Entry) {
            DebugOutput(Entry);
            AddEntry(Entry);
        }
        #endregion

        /// <summary>
        /// Replace the file with a new one when the max file size is reached
        /// </summary>
        private void privReOpen() {
            if (privFile == null) return;
            try {
                string path = Path.GetDirectoryName(privFileName);
                string filename = Path.GetFileNameWithoutExtension(privFileName);
                string extension = Path.GetExtension(privFileName);

                // first remove existing files (should not exist if we follow the rules)
                try {
                    foreach (var fileToDelete in Directory.GetFiles(path, filename + "-*" + extension)) {
                        File.Delete(Path.Combine(path, fileToDelete));
                    }
                } catch {
                    // ignore in release/production settings
                }
                try {
                    privFile.Flush();
                    privFile.Close();
                    
                    string backupfilepath = Path.Combine(path, filename + "-" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + extension);
                    File.Move(privFileName, backupfilepath);
                }
                catch
                {
                    // a possible exception will reopen at the normal path, ignore the previous state.
                }
                try
                {
                    if (File.Exists(privFileName)) File.Delete(privFileName);
                }
                catch
                {
                    // a possible exception will reopen at the normal path, ignore the previous state.
                }

                privFile = null;
                privFileStream = null;

                // reopen a fresh new file
                privFileStream = GetFileStream(privFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                if (privFileStream != null) {
                    privFile = new StreamWriter(privFileStream, Encoding.UTF8);
                }
            } catch {
                // ignore in release/production settings
                privFile = null;
                privFileStream = null;
            }
        }

        /// <summary>
        /// Checks the file size and calls privReOpen if needed
        /// </summary>
        private void CheckFileSize() {
            if (privFileStream == null) return;
            if (privFileStream.Length > MaxFileSize) {
                privReOpen();
            }
        }

        /// <summary>
        /// Opens the log manager instance, blocking method, mustn't be called from a task or readout might get skipped
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private bool privOpen(string FileName) {
            try {
                privFile = null;
                privFileStream = null;
                privFileName = FileName;

                privFileStream = GetFileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                if (privFileStream != null)
                    privFile = new StreamWriter(privFileStream, Encoding.UTF8);
            
                if (privFile != null)
                    CheckFileSize();

                if (privFile != null) {
                    MyResetEvent = new ManualResetEventSlim(true);
                    myBuffer = new List<cLogEntry>(MaxBuffer);
                    myConsumer = null;
                }
            } catch {
                // ignore in release/production settings
            }
            return privFile != null;
        }

  
        private void Consumer() {
            try {
                cLogEntry Entry;
                do {
                    Entry = null;
                    Monitor.Enter(myBuffer);
                    if (myBuffer.Count <= ReleaseBuffer) {
                        MyResetEvent.Set();
                    }
                    if (myBuffer.Count > 0) {
                        Entry = myBuffer[0];
                        myBuffer[0] = null;
                        myBuffer.RemoveAt(0);
                    } else {
                        myConsumer = null;
                    }                   
                    Monitor.Exit(myBuffer);

                    if (privFile != null && Entry != null) {
                        if (Entry.IsBlockStart)
                            CheckFileSize();

                        // Write each log entry separately, this is as different writes are always logged on different theads anyways
                        // (logging from the same theads is always synchronous), and the scattering of the log lines should be reduced by pre-
                        // buffering anyways
                        if (privFile != null) {
                            // It would be possible not to increase indentation within a block, but indenting blocks is easier to read
                            string s;
                            if (Entry.IsFirstLine) {
                                s = Entry.Time.ToString("yyyy-MM-dd HH:mm:ss:fffff");

                                var pid = Entry.ProcessId.ToString() + ":" + Entry.ThreadId.ToString() + "(" + Entry.ManagedThreadId.ToString() + ")";
                                s += "\t" + pid;

                                s += "\t" + Entry.LogTheme;
                                s += "\t" + Entry.Level.ToString();
                            } else {
                                s = "\t" + "\t" + "\t";
                            }
                            s += "\t" + Entry.Line;
                            privFile.WriteLine(s);
                            // flush the stream when a block (or single line) is finished as reads after the file is closed should be valid
                            if (Entry.IsBlockEnd)
                                privFile.Flush();
                        }
                    }
                } while (Entry != null);
            } catch {
                // ignore in release/production settings
                lock (myBuffer) { myConsumer = null; }
                MyResetEvent.Set();
            }
        }

        /// <summary>
        /// For log files written by services to program data, a new running log instance can switch to the same file and append to it.
        /// When an instance must be separated, it should create its own directory.
        /// This method is used to give full read/write access to a log directory used for logging by a service. Refer to the remarks.
        /// </summary>
        /// <remarks>
        /// Some interesting links:
        /// 
        /// https://blogs.msdn.microsoft.com/20c/2008/02/22/how-to-programmatically-set-file-access-permissions-under-vista-2/
        /// 
        /// https://stackoverflow.com/questions/19912258/differences-between-system-security-accesscontrol-filesystemrights-in-net
        /// 
        /// https://ss64.com/nt/icacls.html
        /// </remarks>
        /// <param name="Path"></param>
        public static void SetReadWriteAccessForUsers(string Path) {
            try {
                SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                FileSystemRights fileSystemRights =
                    FileSystemRights.ReadData |
                    FileSystemRights.WriteData |
                    FileSystemRights.AppendData |
                    FileSystemRights.ReadExtendedAttributes |
                    FileSystemRights.WriteExtendedAttributes |
                    FileSystemRights.ExecuteFile |
                    FileSystemRights.DeleteSubdirectoriesAndFiles |
                    FileSystemRights.ReadAttributes |
                    FileSystemRights.WriteAttributes |
                    FileSystemRights.Delete |
                    FileSystemRights.ReadPermissions;

                InheritanceFlags inheritanceFlags =
                        InheritanceFlags.ContainerInherit |
                        InheritanceFlags.ObjectInherit;

                PropagationFlags propagationFlags =
                    PropagationFlags.None;

                FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(securityIdentifier, fileSystemRights, inheritanceFlags, propagationFlags, AccessControlType.Allow);
                DirectorySecurity directorySecurity = Directory.GetAccessControl(Path);
                directorySecurity.AddAccessRule(fileSystemAccessRule);
                Directory.SetAccessControl(Path, directorySecurity);
            } catch {
                // ignore in release/production settings
            }
        }


        /// <summary>
        /// Determines the log file name from assembly CompanyName/ProductName/[Name or *.*.log]
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="A"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        private static string GetLogFileNameFromAssembly(string FilePath, Assembly A = null, string Name = null, string SubFolder = null) {

            string CompanyName = cLogManager.GetAssemblyCompanyName(A);
            string ProductName = cLogManager.GetAssemblyProductName(A);
            string LogName = Name;
            if (string.IsNullOrEmpty(LogName))
                LogName = cLogManager.GetAssemblyFileName(A) + ".log";

            // CommonApplicationData // ProgramData on Windows Vista / 7 / 8
            string logfilepath = Path.Combine(FilePath, CompanyName, ProductName);
            // allow subfolder
            if (!string.IsNullOrEmpty(SubFolder))
                logfilepath = Path.Combine(logfilepath, SubFolder);

            logfilepath = Path.Combine(logfilepath, LogName);

            return logfilepath;
        }

        /// <summary>
        /// Creates and sets the instance.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static void CreateInstance(string FileName, List<string> DebugFlags = null) {
            SetInstance(Create(FileName, DebugFlags));
        }

        /// <summary>
        /// Create method overloaded
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static cLogManagerFile Create(string FileName, List<string> DebugFlags = null) {
            LogLevels Level = Instance.Level;

            cLogManagerFile LM = new cLogManagerFile();

            // directory given and does not exist, create it on the fly 
            string path = Path.GetDirectoryName(FileName);
            if (path != "" && !Directory.Exists(path)) {
                Directory.CreateDirectory(path);
                // set readwrite permissions for the normal users group (otherwise only services have getfullaccess)
                SetReadWriteAccessForUsers(path);
            }
            LM.Level = Level;
            if (File.Exists(Path.Combine(path, "debug"))) {
                LM.Level = LogLevels.Debug;
                LM.MaxFileSize = Math.Max(LM.MaxFileSize, cLogManagerFile.DefMaxFileSizeDebug);
            }
            // debug flags file present ? set specific flags
            if (DebugFlags != null) {
                foreach (var flag in DebugFlags) {
                    if (File.Exists(Path.Combine(path, "debug_" + flag))) {
                        LM.privDebugFlags[flag] = true;
                    }
                }
            }
            if (LM.privOpen(FileName)) {
                LM.LogFolder = path;
                return LM;
            }
            return null;
        }

        private static void SetInstance(cLogManagerFile LM)
        {
            if (LM == null) return;
            cLogManager.Instance = LM;
            cLogManager.DefaultLogger = LM.GetLogger();
        }

        /// <summary>
        /// Create a log in default shared or local data folder, opens it, and makes it the static instance
        /// </summary>
        /// <param name="LocalMachine"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static cLogManagerFile CreateInstance(bool LocalMachine, Assembly A = null, string Name = null, string SubFolder = null, List<string> DebugFlags = null) {
            cLogManagerFile LM = Create(LocalMachine, A, Name, SubFolder, DebugFlags);
            SetInstance(LM);
            return LM;
        }


        /// <summary>
        /// Returns the filename corresponding to an assembly product by CodeBase
        /// </summary>
        /// <param name="LocalMachine"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static string GetDefaultPath(bool LocalMachine, Assembly A = null, string Name = null, string SubFolder = null) {

            Assembly instA = A;
            if (instA == null) instA = Assembly.GetEntryAssembly();

            string FilePath;
            if (LocalMachine) {
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            } else {
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            return GetLogFileNameFromAssembly(FilePath, instA, Name, SubFolder);

        }

        /// <summary>
        /// Create method overloaded, creates a log instance
        /// </summary>
        /// <param name="LocalMachine"></param>
        /// <param name="Name"></param>
        /// <param name="SubFolder">An optional subfolder, that an application may use to create a new log file for each run of its own e.g.</param>
        /// <returns></returns>
        public static cLogManagerFile Create(bool LocalMachine, Assembly A = null, string Name = null, string SubFolder = null, List<string> DebugFlags = null) {

            // When this thread is not running in the context of a given process
            if (A == null) A = Assembly.GetEntryAssembly();

            string FilePath;
            if (LocalMachine) {
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            } else {
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            return Create(GetLogFileNameFromAssembly(FilePath, A, Name, SubFolder), DebugFlags);
        }

        /// <summary>
        /// Gets the exclusive producer lock
        /// </summary>
        private void GetProducerLock() {
            bool Success = false;
            do {
                // only one producer can advance beyond here
                Monitor.Enter(myBuffer);
                if (myBuffer.Count >= MaxBuffer) {

                    // make sure the consumer is running as we might have created a deadlock here!
                    MyResetEvent.Reset();
                    if (myConsumer == null) {
                        myConsumer = Task.Run(() => { Consumer(); }); // start with background thread to continue monitoring
                    }
                    Monitor.Exit(myBuffer);
                    MyResetEvent.Wait();
                } else {
                    // buffer not filled, then we have the producer lock
                    Success = true;
                }
            } while (!Success);
        }

        /// <summary>
        /// Releases the exclusive producer lock, and starts the background task if necessary
        /// </summary>
        private void ReleaseProducerLock() {
            // avoid invalid operation exception if free threads don't own anymore
            if (myConsumer == null && myBuffer.Count > 0) {
                myConsumer = Task.Run(() => { Consumer(); }); // start with background thread to continue monitoring     
            }
            try {
                Monitor.Exit(myBuffer); // the caller needs the lock
            } catch {
                // ignore in release/production settings
            }
        }

        /// <summary>
        /// Adds a single entry to the buffer, starts the writer thread if required, the writer thread will take care for writing
        /// Thread safeness is achieved by good old fashioned locks, the busy wait will be expected to be short-lived
        /// </summary>
        /// <param name="Entry"></param>
        public void AddEntry(cLogEntry Entry) {
            if (Entry.IsBlockStart) {
                GetProducerLock();
            }

            myBuffer.Add(Entry);

            // release producer lock on last line of a block
            if (Entry.IsBlockEnd) {
                ReleaseProducerLock();
            }
        }

        // properties
        public long MaxFileSize = DefMaxFileSize;
        public int MaxBuffer = DefMaxBuffer;
        public int ReleaseBuffer = DefReleaseBuffer;

    }
}
