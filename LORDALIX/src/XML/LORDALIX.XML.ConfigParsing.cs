/*
 * Turns a described XML source into a readable stream: a file path, a file beside the program, a
 * file under the folder that cLogManagerFile reports, a string resource, a manifest resource, or
 * an in-memory string. Callers fill the public fields of cXmlFileLocation and call
 * LoadFileContent, which picks one loader based on LocationType. The file loaders read the whole
 * file into a read-only MemoryStream, so no file handle stays open. The path helpers also set
 * FullPath, which ToString reports. Every failure ends as a logged or silent null rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LORDALIX.Security;
using System.Xml.XPath;
using System.Resources;

namespace LORDALIX.XML {
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using LORDALIX.Logging;
    using static LORDALIX.Logging.cLogManager;

    public class cXmlFileLocation {
        /// <summary>
        /// Selects the loader in LoadFileContent and decides what Location means: a path for
        /// FilePath, a file name joined to a folder for ProgramFolder and LocalAppData, and a
        /// resource name for the two resource kinds.
        /// </summary>
        public enum enumXmlLocationType { FilePath, ProgramFolder, LocalAppData, EmbeddedResource, ClassicResource, StringContent, STREAM = EmbeddedResource };

        public enumXmlLocationType LocationType;
        /// <summary>
        /// For the folder kinds this is the last part of the path, so SubFolder "cfg" and Location
        /// "app.xml" give &lt;folder&gt;\cfg\app.xml.
        /// </summary>
        public string Location;
        public string SubFolder;
        public string StringContent;
        /// <summary>
        /// When this is null, the folder lookups fall back to the entry assembly, and the resource
        /// lookups search the executing, calling and entry assemblies instead.
        /// </summary>
        public Assembly ExecutingAssembly;

        /// <summary>
        /// Stays empty until a loader or GetFullPath resolves a path. It can then hold a candidate
        /// whose file does not exist, because the folder helpers assign it before checking.
        /// </summary>
        public string FullPath { get; private set; } = "";

        /// <summary>
        /// For the file kinds the text comes from FullPath, so it is empty before any load or path
        /// lookup.
        /// </summary>
        public override string ToString() {
            switch (LocationType) {
                case enumXmlLocationType.FilePath:
                case enumXmlLocationType.ProgramFolder:
                case enumXmlLocationType.LocalAppData:
                    return FullPath;
                case enumXmlLocationType.ClassicResource:
                    return "classic resource: " + Location;
                case enumXmlLocationType.EmbeddedResource:
                    return "embedded resource: " + Location;
                case enumXmlLocationType.StringContent:
                    return "-string content-";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns null when nothing is found or loading failed. The caller owns the returned
        /// stream and must dispose it.
        /// </summary>
        public Stream LoadFileContent() {
            switch (LocationType) {
                case enumXmlLocationType.FilePath:
                    return LoadFromFilePath();
                case enumXmlLocationType.ProgramFolder:
                    return LoadFromProgramFolder();
                case enumXmlLocationType.LocalAppData:
                    return LoadFromLocalAppData();
                case enumXmlLocationType.ClassicResource:
                    return FindClassicResourceStream(Location, ExecutingAssembly);
                case enumXmlLocationType.EmbeddedResource:
                    return FindEmbeddedResourceStream(Location, ExecutingAssembly);
                case enumXmlLocationType.StringContent:
                    return new MemoryStream(Encoding.UTF8.GetBytes(StringContent), false);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The existence check applies only to FilePath, which is resolved against the current
        /// directory. ProgramFolder and LocalAppData always pass false, so they return the built
        /// path whether or not the file exists. The resource and string kinds return null.
        /// </summary>
        public string GetFullPath(bool checkExist = true) {
            switch (LocationType) {
                case enumXmlLocationType.FilePath:
                    try {
                        string fullPath;
                        fullPath = System.IO.Path.GetFullPath(Location);
                        if (!checkExist || System.IO.File.Exists(fullPath)) {
                            return System.IO.Path.GetFullPath(Location);
                        }
                    }
                    catch (Exception ex) {
                        // Invalid path characters or an overlong path end here, and the method
                        // then returns null.
                        cLogManager.LogException(ex, LogLevels.logERROR);
                    }
                    break;
                case enumXmlLocationType.ProgramFolder:
                    return GetProgramFolderPath(false);
                case enumXmlLocationType.LocalAppData:
                    return GetLocalAppDataFolder(false);
            }
            return null;
        }

        private Stream LoadFromFilePath() {
            try {
                // Stores Location as given, so a relative path stays relative in FullPath and in
                // ToString.
                FullPath = Location;
                if (File.Exists(Location)) {
                    // A missing file and a read error both fall through to null without logging.
                    return new MemoryStream(File.ReadAllBytes(Location), false);
                }
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Takes the path that cLogManagerFile.GetDefaultPath returns for the name "Test.txt" and
        /// SubFolder, discards the file name, and joins Location to the remaining directory.
        /// </summary>
        private string GetLocalAppDataFolder(bool checkExist = true) {
            try {
                Assembly ass = ExecutingAssembly;
                if (ass == null) {
                    ass = Assembly.GetEntryAssembly();
                }

                string Folder = cLogManagerFile.GetDefaultPath(true, ass, "Test.txt", SubFolder);
                // A blank result is passed on unchanged. Path.Combine with an empty first part
                // returns Location alone, which then resolves against the current directory.
                if (!string.IsNullOrWhiteSpace(Folder)) {
                    Folder = Path.GetFullPath(System.IO.Path.GetDirectoryName(Folder));
                }
                FullPath = Path.Combine(Folder, Location);
                if (!checkExist || System.IO.File.Exists(FullPath)) {
                    return System.IO.Path.GetFullPath(FullPath);
                }
            }
            catch (Exception ex) {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// This local variable hides the FullPath property, but the property is still set inside
        /// GetLocalAppDataFolder.
        /// </summary>
        private Stream LoadFromLocalAppData() {
            try {
                string FullPath = GetLocalAppDataFolder(true);
                if (FullPath != null) {
                    return new MemoryStream(File.ReadAllBytes(FullPath), false);
                }
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Tries two candidates: the directory of the assembly's Location, then the directory of
        /// its CodeBase URI, which can differ, for example under shadow copying. With the assembly
        /// in C:\App, SubFolder "cfg" and Location "app.xml", the result is C:\App\cfg\app.xml.
        /// </summary>
        private string GetProgramFolderPath(bool checkExist = true) {
            try {
                Assembly ass = ExecutingAssembly;
                if (ass == null) {
                    ass = System.Reflection.Assembly.GetEntryAssembly();
                }
                if (ass == null) {
                    return null;
                }
                string progFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(ass.Location)))); ;
                if (!string.IsNullOrEmpty(SubFolder)) {
                    progFolder = System.IO.Path.Combine(progFolder, SubFolder);
                }
                progFolder = System.IO.Path.Combine(progFolder, Location);
                FullPath = progFolder;
                // When checkExist is false the first candidate is returned at once, and CodeBase
                // is never consulted.
                if (!checkExist || System.IO.File.Exists(FullPath)) {
                    return System.IO.Path.GetFullPath(FullPath);
                }

                string path2;
                path2 = ass.CodeBase;
                // CodeBase is a file URI, and LocalPath turns it back into a file system path.
                // FullPath keeps the first candidate unless this second one exists.
                System.Uri URI = new System.Uri(path2);
                string dir = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(URI.LocalPath));
                if (!string.IsNullOrEmpty(SubFolder)) {
                    dir = System.IO.Path.Combine(dir, SubFolder);
                }
                dir = System.IO.Path.Combine(dir, Location);
                if (!checkExist || System.IO.File.Exists(dir)) {
                    FullPath = dir;
                    return System.IO.Path.GetFullPath(FullPath);
                }
            }
            catch (Exception ex) {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        private Stream LoadFromProgramFolder() {
            try {
                // Uses the default existence check, so null here means neither candidate exists.
                string FullPath = GetProgramFolderPath();
                if (FullPath == null) {
                    return null;
                }
                return new MemoryStream(File.ReadAllBytes(FullPath), false);
            }
            catch (Exception ex) {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Treats each .resources manifest resource as a ResourceManager base name and asks it for
        /// a string entry called ResourceName. For example, "App.Properties.Resources.resources"
        /// becomes "App.Properties.Resources". The first non-empty string wins and is encoded with
        /// Enc, which defaults to UTF-8. Passing Ass limits the search to that one assembly.
        /// </summary>
        public static Stream FindClassicResourceStream(string ResourceName, Assembly Ass = null, Encoding Enc = null) {
            try {
                if (Enc == null) {
                    Enc = Encoding.UTF8;
                }
                List<Assembly> Asss;
                if (Ass == null) {
                    Asss = new List<Assembly>() {
                        Assembly.GetExecutingAssembly(),
                        Assembly.GetCallingAssembly(),
                        Assembly.GetEntryAssembly()
                    };
                } else {
                    Asss = new List<Assembly>() { Ass };
                }
                foreach (Assembly ass in Asss) {
                    string[] ResourceNames = ass.GetManifestResourceNames();
                    foreach (string name in ResourceNames) {
                        if (name.EndsWith(".resources")) {
                            System.Resources.ResourceManager rm = new System.Resources.ResourceManager(name.Substring(0, name.Length - ".resources".Length), ass);
                            try {
                                string str = rm.GetString(ResourceName);
                                // A missing entry gives null and an empty one is treated the same
                                // way, so the search moves on to the next resource set.
                                if (!string.IsNullOrEmpty(str)) {
                                    return new MemoryStream(Enc.GetBytes(str), false);
                                }
                            }
                            catch (Exception ex) {
                                // A failure in one resource set, such as a non-string entry with
                                // this name, is logged and the search continues.
                                cLogManager.LogException(ex, LogLevels.logERROR);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }

        /// <summary>
        /// Matches by name suffix, so "app.xml" finds "App.Config.app.xml", and also any longer
        /// name ending in those characters. The first match in assembly order, then manifest order,
        /// wins.
        /// </summary>
        public static Stream FindEmbeddedResourceStream(string ResourceName, Assembly Ass = null) {
            try {
                List<Assembly> Asss;
                if (Ass == null) {
                    Asss = new List<Assembly>() {
                        Assembly.GetExecutingAssembly(),
                        Assembly.GetCallingAssembly(),
                        Assembly.GetEntryAssembly()
                    };
                } else {
                    Asss = new List<Assembly>() { Ass };
                }
                foreach (Assembly ass in Asss) {
                    // Assembly.GetEntryAssembly can return null, so null entries in the list are
                    // skipped.
                    if (ass == null) {
                        continue;
                    }
                    string[] ResourceNames = ass.GetManifestResourceNames();
                    foreach (string name in ResourceNames) {
                        if (name.EndsWith(ResourceName)) {
                            Stream stream = ass.GetManifestResourceStream(name);
                            if (stream != null) {
                                // Returns the manifest stream itself rather than a copy, so the
                                // caller has to dispose it.
                                return stream;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                cLogManager.LogException(ex, LogLevels.logERROR);
            }
            return null;
        }
    }
}
