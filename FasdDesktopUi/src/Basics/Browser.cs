/*
 * Discovers installed web browsers from the registry and launches URLs in a named one or through
 * the shell. The cBrowsers constructor scans StartMenuInternet once and caches cBrowser entries,
 * which GetBrowserByName and Start then read. Each Path comes from the default value of the
 * shell\open\command subkey, unquoted by StripQuotes, and entries whose file doesn't exist are
 * dropped. Scan and launch failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LORDALIX.Logging;
using Microsoft.Win32;

namespace FasdDesktopUi.Basics
{
    public class cBrowsers
    {
        /// <summary>
        /// Filled once at construction and never refreshed afterwards.
        /// </summary>
        private List<cBrowser> browsers { get; set; }
        public cBrowsers()
        {
            browsers = GetBrowsers();
        }

        List<cBrowser> GetBrowsers()
        {
            // Failures below are logged and swallowed, so callers get whatever browsers were read
            // before the error, possibly none.
            List<cBrowser> output = new List<cBrowser>();

            try
            {
                RegistryKey browserKeys;
                //on 64bit the browsers are in a different location
                browserKeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet");

                if (browserKeys == null)
                {
                    //otherwise we try the 32bit location
                    browserKeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet");
                }

                // If neither registry key exists, browserKeys is null here, and the outer catch
                // logs that while the list stays empty.
                foreach (string browserName in browserKeys.GetSubKeyNames())
                {
                    try
                    {
                        cBrowser browser = new cBrowser("", "", "");
                        using (RegistryKey browserKey = browserKeys.OpenSubKey(browserName))
                        {
                            // GetValue(null) reads the key's default value, which becomes the
                            // display name that GetBrowserByName matches.
                            browser.Name = (string)browserKey.GetValue(null);
                            using (RegistryKey RegKeyApp = browserKey.OpenSubKey(@"shell\open\command"))
                            {
                                // Only a fully quoted value is unquoted, so "C:\b.exe" --flag
                                // keeps its quotes, fails File.Exists, and is skipped.
                                browser.Path = RegKeyApp.GetValue(null).ToString().StripQuotes();
                            }
                        }
                        if (File.Exists(browser.Path))
                        {
                            // Version is set after adding, but the list holds the same object, so
                            // it sees the value.
                            output.Add(browser);
                            if (browser.Path != null)
                            {
                                try
                                {
                                    browser.Version = FileVersionInfo.GetVersionInfo(browser.Path).FileVersion;
                                }
                                catch
                                {
                                    browser.Version = "unknown";
                                }
                            }
                            else
                            {
                                browser.Version = "unknown";
                            }
                        }
                    }
                    catch (Exception ex11)
                    {
                        cLogManager.LogException(ex11, LogLevels.Error);
                    }
                }
                browserKeys.Dispose();
            }
            catch (Exception ex1)
            {
                cLogManager.LogException(ex1, LogLevels.Error);
            }

            return output;
        }

        /// <summary>
        /// Case-insensitive match on Name; when nothing matches, returns a fallback entry instead
        /// of null, so callers always get an object.
        /// </summary>
        public cBrowser GetBrowserByName(string browserName)
        {
            foreach (cBrowser browser in browsers)
            {
                if (browser.Name.Equals(browserName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return browser;
                }
            }
            return new cBrowser("Internet Explorer", "iexplorer.exe", "");
        }

        public void Start(string browserName, string Url)
        {
            try
            {
                // Null or "default" in any casing hands the URL to the shell, which opens it with
                // the associated handler.
                if (browserName == null || browserName.ToLowerInvariant() == "default")
                {
                    Process.Start(Url);
                }
                else
                {
                    // The prefix is passed ahead of the URL as part of the browser's command-line
                    // arguments.
                    Url = "--single-argument " + Url;
                    cBrowser browser = GetBrowserByName(browserName);
                    if (!string.IsNullOrEmpty(browser.Path))
                    {
                        Process.Start(browser.Path,
                            Url);
                    }
                    else
                    {
                        Process.Start(Url);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

    }
    public class cBrowser
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Version { get; set; }

        public cBrowser(string name = "", string path = "", string version = "")
        {
            Name = name;
            Path = path;
            Version = version;
        }

    }

    internal static class Extensions
    {
        internal static string StripQuotes(this string s)
        {
            // Example: "\"C:\\b.exe\"" becomes C:\b.exe, while a string quoted at one end only is
            // returned unchanged.
            return s.EndsWith("\"") && s.StartsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }
    }
}
