/*
 * Runs local quick actions: either a PowerShell script written to a temporary .ps1 file, or a
 * configured command line. Before running, placeholders in the parameters are filled with
 * adjustable parameter values, named parameter labels and values, special folder paths and
 * environment variables. An action with shell use off and no alternate credentials goes directly
 * to the shell32 ShellExecute call. Every other action is started on a background task through
 * StartProcess, under credentials that are asked for once and cached when the action wants them.
 * When it also requires administrator rights, the program is wrapped in a PowerShell Start-Process
 * -Verb runas command passed as an encoded command. Scripts are waited for and their temporary
 * file is then deleted.
 */
using LORDALIX;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.Security;
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

namespace FasdDesktopUi.Basics
{
    public static class cExternalToolExecutor
    {
        /// <summary>
        /// Filled on first need and reused for every later action; if the prompt yields null, the
        /// next action asks again.
        /// </summary>
        private static cCredential RemoteToolAlternateCredentials;

        #region P/Invoke Definitions

        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        public static extern long ShellExecute(
                    int hwnd,
                    string cmd,
                    string file,
                    string param1,
                    string param2,
                    int swmode);

        #endregion
        private static cCredential GetRemoteToolCredentials(string Title)
        {
            if (RemoteToolAlternateCredentials == null)
            {
                // The resource text is a format string that takes the program title as {0}.
                string caption = string.Format(LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("RemoteTool.Credentials.Caption"), Title);
                string message = LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("RemoteTool.Credentials.Message");
                RemoteToolAlternateCredentials = cInputCredentials.GetCredentials(caption, message);
            }
            return RemoteToolAlternateCredentials;
        }
        #region private functions

        /// <summary>
        /// Adds one rule to the file's existing access list. A failure is only logged, so the
        /// caller goes on without the rule.
        /// </summary>
        private static void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            try
            {
                FileSecurity fSecurity = File.GetAccessControl(fileName);
                fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
                File.SetAccessControl(fileName, fSecurity);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Special folder names are replaced first, so "%Desktop%" becomes that folder's path and
        /// "%System%" the system folder even though no environment variable has that name;
        /// ExpandEnvironmentVariables then handles ordinary variables such as "%TEMP%". On an
        /// exception, the text as replaced so far is returned.
        /// </summary>
        private static string ReplaceEnvironmentVariables(string input)
        {
            string Output = input;
            try
            {
                foreach (Environment.SpecialFolder specialFolder in Enum.GetValues(typeof(Environment.SpecialFolder)).Cast<Environment.SpecialFolder>())
                {
                    string langname = "%" + specialFolder.ToString() + "%";
                    string langvalue = Environment.GetFolderPath(specialFolder);
                    Output = Output.Replace(langname, langvalue);
                }
                Output = Environment.ExpandEnvironmentVariables(Output);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return Output;
        }

        /// <summary>
        /// Replacements run in a fixed order: adjustable parameters as "%Name%", then each named
        /// parameter's "%key.Label%" and "%key.Value%", then, if asked for, special folders and
        /// environment variables. A later pass also sees text inserted by an earlier one. Null
        /// input is returned as null.
        /// </summary>
        public static string ReplaceParameters(string input, cNamedParameterList NamedParameters, bool ReplaceEnvironment, Dictionary<cAdjustableParameter, object> ParameterDictionary = null)
        {
            string Output = input;

            try
            {
                if (input != null)
                {
                    if (ParameterDictionary != null)
                    {
                        foreach (var parameter in ParameterDictionary)
                        {
                            string parameterValue = parameter.Key.GetValueString(parameter.Value);
                            Output = Output.Replace("%" + parameter.Key.ParameterName + "%", parameterValue);
                        }
                    }

                    // A null list throws here; the outer catch logs it and returns the text
                    // replaced so far. A named parameter whose pair cannot be read is skipped
                    // silently by the inner catch.
                    foreach (var NamedParameter in NamedParameters)
                    {
                        try
                        {
                            string key = NamedParameter.Key;
                            (string Title, string Value) Pair = NamedParameter.Value.GetTitleValuePair();
                            string Title = Pair.Title;
                            string Value = Pair.Value;
                            Output = Output.Replace("%" + key + ".Label%", Title);
                            Output = Output.Replace("%" + key + ".Value%", Value);
                        }
                        catch
                        {
                        }
                    }

                    if (ReplaceEnvironment)
                    {
                        Output = ReplaceEnvironmentVariables(Output);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return Output;
        }

        /// <summary>
        /// Only the script and command line subclasses are handled; any other action returns
        /// without starting anything.
        /// </summary>
        public static void StartLocalAction(cFasdQuickActionLocal localAction, cNamedParameterList NamedParameters, string ProgramTitle, Dictionary<cAdjustableParameter, object> ParameterDictionary = null)
        {
            cCredential Credentials = null;
            if (localAction.StartWithAlternateCredentials)
                Credentials = GetRemoteToolCredentials(ProgramTitle);

            string parameters = null;
            string cmd = null;
            string scriptName = null;
            bool useShell = true;
            bool isScript = false;

            if (localAction is cFasdQuickActionLocalScript Script)
            {
                isScript = true;
                cmd = @"%System%\WindowsPowerShell\v1.0\powershell.exe";

                // GetTempFileName creates an empty file, which is deleted; the script is then
                // written to the same name with ".ps1" appended, because PowerShell's -file option
                // runs only files with that extension.
                scriptName = Path.GetTempFileName();
                if (File.Exists(scriptName))
                    File.Delete(scriptName);
                scriptName += ".ps1";
                // Base64 scripts are written as their decoded bytes; text scripts are written as
                // UTF-16 with a byte order mark, which PowerShell reads correctly.
                if (Script.IsBase64)
                    File.WriteAllBytes(scriptName, Script.ScriptBinary);
                else
                    File.WriteAllText(scriptName, Script.Script, Encoding.Unicode);
                if (localAction.StartWithAlternateCredentials)
                {
                    // Grants the alternate account read access, so that a process running under
                    // that account can open the script file.
                    if (Credentials != null)
                        AddFileSecurity(scriptName, Credentials.GetAccount(true), FileSystemRights.Read, AccessControlType.Allow);
                }
                // The script path is quoted for spaces, and the action's own parameters are
                // appended after it.
                parameters = $@"-NoLogo -ExecutionPolicy bypass -file ""{scriptName}""";
                if (localAction.Parameters != null)
                {
                    parameters = $"{parameters} {localAction.Parameters}";
                }
            }
            else if (localAction is cFasdQuickActionLocalCmd cmdLine)
            {
                cmd = cmdLine.Cmd;
                parameters = cmdLine.Parameters;
                useShell = cmdLine.DontUseShell;
            }
            else
                return;

            // The program path only gets special folder and environment expansion, while the
            // parameters also get named and adjustable parameter values.
            cmd = ReplaceEnvironmentVariables(cmd);
            if (parameters != null)
                parameters = ReplaceParameters(parameters, NamedParameters, true, ParameterDictionary);

            int PRet = -1;
            try
            {
                if (!useShell && !localAction.StartWithAlternateCredentials)
                {
                    // A synchronous start with show mode 5 (SW_SHOW); the method returns once the
                    // shell has handled the request.
                    PRet = (int)ShellExecute(0, "open", cmd, parameters, null, 5);
                }
                else
                {
                    // StartLocalAction returns before the process starts. Exceptions raised inside
                    // this task do not reach the catch below.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        if (localAction.RequireAdministrator && localAction.StartWithAlternateCredentials)
                        {
                            // targetCmd keeps the real program, and cmd is switched to PowerShell,
                            // which starts that program elevated.
                            string targetCmd = cmd;
                            //now create the Path for powershell: in all cases powershell
                            cmd = ReplaceEnvironmentVariables(@"%System%\WindowsPowerShell\v1.0\powershell.exe");

                            //double the single quotes for the literal start process Argument List
                            string ArgumentListString = parameters?.Replace("'", "''");
                            // Single quotes in the parameters are doubled for the single-quoted
                            // literal; for example, -x 'a' becomes -ArgumentList '-x ''a'''. The
                            // -Wait option keeps PowerShell running until the elevated program
                            // exits.
                            string command = @"Start-Process """ + targetCmd + @""" -WindowStyle Hidden -Wait -Verb ""runas""" + (string.IsNullOrEmpty(ArgumentListString) ? "" : " -ArgumentList '" + ArgumentListString + "'");
                            byte[] encodedBytes = Encoding.Unicode.GetBytes(command);
                            // -EncodedCommand takes Base64 of UTF-16LE text, which
                            // Encoding.Unicode produces, so the command's quotes need no escaping
                            // on the command line.
                            parameters = Convert.ToBase64String(encodedBytes);
                            parameters = $@"-NonInteractive -NoLogo -ExecutionPolicy bypass -EncodedCommand {parameters}";

                            PRet = StartProcess(cmd, parameters, Credentials, isScript, true);
                        }
                        else // else start without elevated rights
                        {
                            // Wait and Hidden both follow isScript, so scripts run hidden and are
                            // waited for, while plain commands return right after they start.
                            PRet = StartProcess(cmd, parameters, Credentials, isScript, isScript);
                        }

                        if (isScript)
                            File.Delete(scriptName);
                        return;
                    });
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// UseShellExecute must be false for a process to be started under other credentials.
        /// Returns the exit code when Wait is set, 0 when it is not, and the exception's HResult
        /// when starting or anything else fails.
        /// </summary>
        public static int StartProcess(string Cmd, string Params, cCredential Credentials, bool Wait, bool Hidden)
        {
            try
            {
                ProcessStartInfo StartInfo = new ProcessStartInfo(Cmd, Params)
                {
                    UseShellExecute = false,
                };
                if (Credentials != null)
                {
                    // Loads the account's user profile so that the process has that user's profile
                    // and settings.
                    StartInfo.LoadUserProfile = true;
                    StartInfo.UserName = Credentials.User;
                    StartInfo.Password = Credentials.Password;
                    StartInfo.Domain = Credentials.Domain;
                }
                if (Hidden)
                {
                    StartInfo.CreateNoWindow = true;
                    StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }


                using Process Process = new Process
                {
                    StartInfo = StartInfo
                };
                try
                {
                    Process.Start();
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex, LogLevels.Warn);
                    // A failed start is logged only as a warning, and its HResult becomes the
                    // result.
                    return ex.HResult;
                }
                if (Wait)
                {
                    // Blocks the calling thread until the process exits; in StartLocalAction this
                    // is the background task, not the caller's thread.
                    Process.WaitForExit();
                    return Process.ExitCode;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
                return ex.HResult;
            }
        }

        #endregion

    }
}
