/*
 * Serves the cockpit's server calls from canned data in memory, with no network use. The
 * constructor reads JSON health-card samples from a folder beside the assembly into SampleData,
 * and the search, relation, health-card, details, paging and ticket methods all answer from that
 * list. Tickets and journal entries written through UpdateHealthcardTableData are added to those
 * same sample records, so later ticket lookups and health cards show them for the rest of the
 * process. GetHealthCardData(request) returns a first snapshot and starts a background task that
 * drops further table batches into the inherited CachedHealthCardRawData under the snapshot's new
 * Id, and GetHealthCardData(Guid) hands each pending batch out once. Most other overrides return
 * fixed successes, fresh GUIDs or nothing after a short or zero delay.
 */
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;

using LORDALIX.MultiLanguage;
using LORDALIX.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Reflection;
using System;
using System.IO;
using System.Threading;
using FasdCockpitCommunicationDemo;
using Newtonsoft.Json.Linq;
using FasdCockpitBase.Models;
using static FasdCockpitBase.Models.cF4sdAgentScript;

namespace LORDALIX.FASD.Cockpit.Communication
{
    /// <summary>
    /// Keeps the base class's signatures, so it can be used through cFasdCockpitCommunicationBase.
    /// Its own state is the ticket counter and the sample list below; the background health-card
    /// batches live in the base class's cache dictionary.
    /// </summary>
    public class cFasdCockpitCommunicationDemo : cFasdCockpitCommunicationBase
    {
        /// <summary>
        /// Numbers new tickets: AddDemoTicketFromWriteParameter names each one "INC00" plus this
        /// value and then increments it, so the first ticket added in a process is INC00475 and the
        /// next INC00476. It is never reset or saved, so numbering restarts at 475 with every new
        /// instance.
        /// </summary>
        private int ticketCounter = 475;
        /// <summary>
        /// Loaded sample records, one per readable JSON file. Every sample-based lookup walks this
        /// list in order and takes the first match, so file order decides which record wins when
        /// ids or names repeat. It stays empty when nothing could be read, and those lookups then
        /// find nothing.
        /// </summary>
        private readonly List<cF4SDHealthCardJsonRawData> SampleData = new List<cF4SDHealthCardJsonRawData>();

        public cFasdCockpitCommunicationDemo()
        {
            // A false result leaves the field at its empty initial list; with true the loaded
            // list, which may itself be empty, replaces it.
            if (LoadSampleData(out List<cF4SDHealthCardJsonRawData> data))
            {
                SampleData = data;
            }
        }

        /// <summary>
        /// Reads every file in the MockupData folder next to the executing assembly, parses each as
        /// one cF4SDHealthCardJsonRawData and collects them in the order Directory.GetFiles returns
        /// them. A file that cannot be read or parsed is logged and skipped without stopping the
        /// loop; false comes back only when the folder itself cannot be listed, for example when it
        /// does not exist.
        /// </summary>
        private bool LoadSampleData(out List<cF4SDHealthCardJsonRawData> sampleData)
        {
            MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            // Begin and end log entries form a pair; the end call sits in finally so it is written
            // on every exit, including the return inside try.
            cLogManager.LogMethodBegin(CM);

            // Assigned before anything can fail, so the out parameter always holds a list, empty
            // on an early failure.
            sampleData = new List<cF4SDHealthCardJsonRawData>();
            // The path is built by plain concatenation with a backslash separator, so it follows
            // Windows path syntax.
            string source = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\MockupData";
            try
            {
                cF4SDHealthCardJsonRawData data;
                foreach (string file in Directory.GetFiles(source))
                {
                    // Despite its name this variable receives the whole text of the file, which is
                    // parsed below.
                    string filename = string.Empty;
                    try
                    {
                        using (StreamReader sr = new StreamReader(file))
                        {
                            filename = sr.ReadToEnd();
                        }

                        // Each file must hold one JSON object of the sample type; a parse error
                        // jumps to the inner catch and only this file is lost.
                        data = JsonConvert.DeserializeObject<cF4SDHealthCardJsonRawData>(filename);

                        string id = Path.GetFileNameWithoutExtension(file);
                        sampleData.Add(data);
                    }
                    catch (Exception ex)
                    {
                        // Logging here instead of rethrowing keeps one bad file from discarding
                        // the records already collected.
                        cLogManager.LogException(ex, LogLevels.Error);
                    }
                }

                // Reached after the loop even if every file failed, so true only means the folder
                // could be listed.
                return true;
            }
            catch (Exception ex)
            {
                // Only failures outside the per-file try land here, chiefly listing the folder.
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return false;
        }

        /// <summary>
        /// No connection details are needed, so this check always passes.
        /// </summary>
        public override bool CheckConnectionInfo()
        {
            return true;
        }
        /// <summary>
        /// Always reports a working connection flagged as demo; minServerVersion is not compared
        /// with anything. The catch and the final null are only reached if building the result
        /// throws.
        /// </summary>
        public async override Task<cCheckConnectionResult> CheckConnection(Version minServerVersion)
        {
            MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                // Task.Delay(0) returns an already completed task, so the await continues at once
                // and adds no wait; the same holds for the other zero delays in this class.
                await Task.Delay(0);
                return await Task.FromResult(new cCheckConnectionResult
                {
                    ConnectionStatus = enumConnectionStatus.ConnectionOk,
                    IsDemo = true,
                    ApiConnectionInfo = new cFasdApiConnectionInfo
                    {
                        ServerVersion = "1.0.0.0",
                        MinCockpitVersion = "0.0.0.0",
                        SupportAuthorisation = true
                    }
                });
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            // Returned only after a logged exception.
            return null;
        }
        /// <summary>
        /// Returns a new random GUID on every call, so the same account gives a different id each
        /// time and cannot be recognised again by this value.
        /// </summary>
        public async override Task<Guid> GetUserIdByAccount(string userName, string userDomain)
        {
            await Task.Delay(0);
            return Guid.NewGuid();
        }
        /// <summary>
        /// Logs on as a local demo user holding the user, admin and ticket-agent roles; Id is new
        /// on each call and LogonTime is the current UTC time.
        /// </summary>
        public async override Task<cF4sdUserInfo?> WinLogon()
        {
            await Task.CompletedTask;
            return new cF4sdUserInfo()
            {
                Id = Guid.NewGuid(),
                Name = "Demo",
                LogonTime = DateTime.UtcNow,
                AccountType = cF4sdUserInfo.enumAccountType.Local,
                AdAccount = "demo",
                Roles = new List<string> { "Cockpit.User", "Cockpit.Admin", "Cockpit.TicketAgent" }
            };
        }

        /// <summary>
        /// Accepts any token and returns null, reporting no change to the user info.
        /// </summary>
        public async override Task<cF4SdUserInfoChange?> RegisterExternalTokenAsync(cF4SDTokenRegistration Token)
        {
            await Task.CompletedTask;
            return null;
        }

        /// <summary>
        /// Returns null for every additional authentication type.
        /// </summary>
        public async override Task<cF4SDAdditionalUserInfo?> GetAdditionalUserInfo(enumAdditionalAuthentication Type)
        {
            await Task.CompletedTask;
            return null;
        }
        /// <summary>
        /// Reports the analytics module as inactive.
        /// </summary>
        public async override Task<bool> IsAnalyticsModuleActive()
        {
            await Task.Delay(0);
            return false;
        }
        /// <summary>
        /// Session creation succeeds without storing anything; the parameters are not read.
        /// </summary>
        public async override Task<bool> CreateUserSession(cF4SDUserSessionParameters sessionParameters)
        {
            await Task.Delay(0);
            return true; // mock-up
        }
        /// <summary>
        /// Closing any session id does nothing.
        /// </summary>
        public async override Task CloseUserSession(Guid sessionId)
        {
            await Task.Delay(0);
        }
        /// <summary>
        /// This and the case, quick-action and keep-alive calls below accept any argument and
        /// report success without recording anything, so this class keeps no case or session state.
        /// </summary>
        public async override Task<bool> StartCase(cF4SDCaseParameters caseParameters)
        {
            await Task.Delay(0);
            return true; // mock-up
        }
        public async override Task<bool> UpdateCase(cF4SDCaseStatusParameters caseStatusParameters, List<cF4SDCaseTime> caseTimes)
        {
            await Task.Delay(0);
            return true; // mock-up
        }
        public async override Task<bool> ReportQuickAction(cF4SDQuickActionParameters quickActionParameters)
        {
            await Task.Delay(0);
            return true; // mock-up
        }
        public async override Task<bool> KeepAliveCase(Guid caseId)
        {
            await Task.Delay(0);
            return true; // mock-up
        }
        public async override Task<bool> KeepAliveSession(Guid sessionId)
        {
            await Task.Delay(0);
            return true; // mock-up
        }
        /// <summary>
        /// Writes a fixed set of demo quick actions into the given configuration's QuickActions
        /// dictionary by key, replacing any entry with the same key, so running it again on the
        /// same configuration adds no duplicates. Entries built with an output object carry a
        /// canned result; the rest pass only icon, name and display names. RunImmediate and
        /// Sections are set per entry, and two entries define adjustable parameters.
        /// </summary>
        private void AddDemoQuickActions(cFasdQuickActionConfig quickActionConfig)
        {
            // Random.Next(100, 300) yields 100 to 299, so the amount is 1.00 to 2.99; a draw of
            // 257 gives 2.57. A new value is drawn every time this method runs.
            double freedAmount = new Random().Next(100, 300) / 100.0;
            // double.ToString uses the current culture, so the decimal separator follows the
            // machine's settings, for example 2,57 under German formatting.
            string plus = "Es wurden " + freedAmount.ToString() + " Gb freigegeben.";
            // The Values JSON is built by concatenation; the message holds no quotes or
            // backslashes, so the text stays valid JSON. ColumnTypes names the single column
            // diskspacefreed as a string, matching the key used in Values.
            quickActionConfig.F4SDQuickActions.QuickActions["Clear recycle bin"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_delete_forever" }, "Clear recycle bin", new cMultiLanguageDictionary(new Dictionary<string, string> { ["EN"] = "Clear recycle bin", ["DE"] = "Papierkorb aufräumen" }), null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.Success, ColumnTypes = JObject.Parse("{\"Name\":\"diskspacefreed\",\"Type\":\"STRING\"}"), Values = JObject.Parse("{ \"diskspacefreed\": \"" + plus + "\"}") }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "Repair" } };
            // Values is a JSON array of printer rows, each with Name and PrinterStatus, and the
            // result code is NoOutput. Server paths pass two escaping layers: the eight
            // backslashes in the source become four in the C# string and two in the parsed value.
            quickActionConfig.F4SDQuickActions.QuickActions["Verbundene Drucker ausgeben"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_print" }, "Zeige verbundene Drucker", new cMultiLanguageDictionary { ["EN"] = "Show connected printers", ["DE"] = "Zeige verbundene Drucker" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.NoOutput, Values = JArray.Parse("[ { \"Name\": \"Samsung ML-191x 252x Series\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"OneNote for Windows 10\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"OneNote (Desktop)\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"Microsoft XPS Document Writer\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"Microsoft Print to PDF\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"Fax\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"\\\\\\\\PRN-SRV01.corp.example\\\\HP-Consulting\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"\\\\\\\\PRN-SRV01.corp.example\\\\HP-Academy\", \"PrinterStatus\": \"Normal\" }, { \"Name\": \"\\\\\\\\PRN-SRV01.corp.example\\\\HP-Vertrieb\", \"PrinterStatus\": \"Normal\" } ]") }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "Information" } };
            // Besides a canned message, this entry gets a revision holding one measure with id 29
            // and raw Value and PostValue numbers, and a measure dictionary keyed by the same 29
            // whose MeasureId is also 29, with GB display and display names; the three ids agree.
            quickActionConfig.F4SDQuickActions.QuickActions["Disk cleanup"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.F4SD, Name = "misc_tool" }, "Disk cleanup", new cMultiLanguageDictionary { ["EN"] = "Disk cleanup", ["DE"] = "Festplatte bereinigen" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.Success, ColumnTypes = JObject.Parse("{\"Name\":\"diskspacefreed\",\"Type\":\"STRING\"}"), Values = JObject.Parse("{ \"diskspacefreed\": \"Es wurden 14,4 Gb freigegeben.\"}") }, new cF4sdQuickActionRevision() { Measures = new List<cF4sdQuickActionRevision.cMeasure>() { new cF4sdQuickActionRevision.cMeasure() { Id = 29, Value = 546546585, PostValue = 16008428850.6 } } }, new Dictionary<int, cF4sdQuickActionMeasure>
            {
                { 29, new cF4sdQuickActionMeasure() { MeasureId = 29, Display = enumHealthCardDisplayTypes.GB, Names = new cMultiLanguageDictionary { ["EN"] = "Hard disk free total", ["DE"] = "Festplatten-Speicher frei gesamt" } } }
            }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "Repair" } };
            // This entry, the next one and the reboot entry set RunImmediate but no Sections.
            quickActionConfig.F4SDQuickActions.QuickActions["Empirum Polling starten"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_move_to_inbox" }, "Start Empirum polling", new cMultiLanguageDictionary { ["EN"] = "Start Empirum polling", ["DE"] = "Empirum Polling starten" }) { IsValid = true, RunImmediate = true };
            quickActionConfig.F4SDQuickActions.QuickActions["Update group policy"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.F4SD, Name = "lock_open" }, "Update group policy", new cMultiLanguageDictionary { ["EN"] = "Update group policy", ["DE"] = "Gruppenrichtlinien updaten" }) { IsValid = true, RunImmediate = true };
            // The repair entries from here on set RunImmediate to false, unlike the entries above.
            quickActionConfig.F4SDQuickActions.QuickActions["Outlook reparieren"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_contact_mail" }, "Repair Outlook", new cMultiLanguageDictionary { ["EN"] = "Repair Outlook", ["DE"] = "Outlook reparieren" }) { IsValid = true, RunImmediate = false, Sections = new List<string> { "Repair" } };
            quickActionConfig.F4SDQuickActions.QuickActions["MS Teams reparieren"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_announcement" }, "Repair MS Teams", new cMultiLanguageDictionary { ["EN"] = "Repair MS Teams", ["DE"] = "MS Teams reparieren" }) { IsValid = true, RunImmediate = false, Sections = new List<string> { "Repair" } };
            // The only dropdown parameter: dictionary key Browser, ParameterName WhichProgram, and
            // a Default equal to the first option's Value. Each option pairs the stored Value with
            // display names in both languages.
            quickActionConfig.F4SDQuickActions.QuickActions["Browser Cache leeren"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_delete_forever" }, "Clear Browser Cache", new cMultiLanguageDictionary { ["EN"] = "Clear Browser Cache", ["DE"] = "Browser Cache leeren" }) { IsValid = true, RunImmediate = false, Sections = new List<string> { "Repair" }, AdjustableParameters = new Dictionary<string, cAdjustableParameter>
            {
                {"Browser", new cAdjustableParameterDropDown(){IsValid = true, Default="Chrome", DropdownValues = new List<cAdjustableParameterDropDown.cAdjustableParameterDropDownValue>()
                {
                    new cAdjustableParameterDropDown.cAdjustableParameterDropDownValue(){Value="Chrome", IsValid=true,DisplayValues = new cMultiLanguageDictionary(new Dictionary<string,string>(){["EN"]="Google Chrome",["DE"]="Google Chrome"})  },
                    new cAdjustableParameterDropDown.cAdjustableParameterDropDownValue(){Value="Edge", IsValid=true,DisplayValues = new cMultiLanguageDictionary(new Dictionary<string,string>(){["EN"]="Microsoft Edge",["DE"]="Microsoft Edge"})  }
                }, Name="Select Program", Names= new cMultiLanguageDictionary(new Dictionary<string,string> {["EN"]="Select Program",["DE"]="Wähle Programm aus" }), ParameterName="WhichProgram"
                } }
            } };
            quickActionConfig.F4SDQuickActions.QuickActions["MS Teams Cache leeren"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_chat_bubble_outline" }, "Clear MS Teams Cache", new cMultiLanguageDictionary { ["EN"] = "Clear MS Teams Cache", ["DE"] = "MS teams Cache leeren" }) { IsValid = true, RunImmediate = false, Sections = new List<string> { "Repair" } };
            quickActionConfig.F4SDQuickActions.QuickActions["DNS Cache leeren"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_dns" }, "Clear DNS Cache", new cMultiLanguageDictionary { ["EN"] = "Clear DNS Cache", ["DE"] = "DNS Cache leeren" }) { IsValid = true, RunImmediate = false, Sections = new List<string> { "Repair" } };
            quickActionConfig.F4SDQuickActions.QuickActions["Energiemodi auslesen"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_battery_unknown" }, "Return PowerASchemes", new cMultiLanguageDictionary { ["EN"] = "Return PowerSchemes", ["DE"] = "Energiemodi auslesen" }) { IsValid = true, RunImmediate = false, Sections = new List<string> { "Information" } };
            quickActionConfig.F4SDQuickActions.QuickActions["Reboot device"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_power_settings_new" }, "Reboot device", new cMultiLanguageDictionary { ["EN"] = "Reboot device", ["DE"] = "Starte Gerät neu" }) { IsValid = true, RunImmediate = true };
            // The canned output is one value holding a network path; the eight leading source
            // backslashes become two in the parsed value. Parameters are a numeric day count
            // defaulting to 14 and six boolean log switches, of which only AgentLogs sets Default
            // to true. RunImmediate is left at its default here.
            quickActionConfig.F4SDQuickActions.QuickActions["F4SD Get Logs"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_file_download" }, "Get log files of user", new cMultiLanguageDictionary { ["EN"] = "Get log files of user", ["DE"] = "Hole Log Files des Users ein" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.NoOutput, Values = JObject.Parse("{ \"value\": \"\\\\\\\\Transfer\\\\Data\\\\F4SD\\\\Logs\\\\\"}") }) { IsValid = true, AdjustableParameters = new Dictionary<string, cAdjustableParameter>
            {
                { "Days", new cAdjustableParameterNumerical(null,null){ IsValid=true, Name = "Days to collect", Names= new cMultiLanguageDictionary( new Dictionary<string, string>
                { ["EN"] = "Days to collect", ["DE"]="Einzuholende Tage" }),
                Default=14} },
                { "ApplicationLogs", new cAdjustableParameterBoolean(null,null){ IsValid=true, Name = "Application Logs", Names= new cMultiLanguageDictionary( new Dictionary<string, string> { ["EN"] = "Application Logs" }) } },
                { "SecurityLog", new cAdjustableParameterBoolean(null,null){ IsValid=true, Name = "Security Log", Names= new cMultiLanguageDictionary( new Dictionary<string, string> { ["EN"] = "Security Log" }) } },
                { "SetupLog", new cAdjustableParameterBoolean(null,null){ IsValid=true, Name = "Setup Log", Names= new cMultiLanguageDictionary( new Dictionary<string, string> { ["EN"] = "Setup Log" }) } },
                { "SystemLog", new cAdjustableParameterBoolean(null,null){ IsValid=true, Name = "System Log", Names= new cMultiLanguageDictionary( new Dictionary<string, string> { ["EN"] = "System Log" }) } },
                { "AgentLogs", new cAdjustableParameterBoolean(null,null){ IsValid=true, Name = "F4SD Agent Logs", Default = true, Names= new cMultiLanguageDictionary( new Dictionary<string, string> { ["EN"] = "F4SD Agent Logs" }) } },
                { "EmpirumLogs", new cAdjustableParameterBoolean(null,null){ IsValid=true, Name = "Empirum Logs", Names= new cMultiLanguageDictionary( new Dictionary<string, string> { ["EN"] = "Empirum Logs" }) } }
            } };
            // The three fast-boot entries share the FastBoot section, and this status entry is
            // also listed under Information. Their canned values are fixed text, so the status
            // entry reports the same text whichever of the other two was used.
            quickActionConfig.F4SDQuickActions.QuickActions["Get Status of fast boot"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_info_outline" }, "Get status of fast boot", new cMultiLanguageDictionary { ["EN"] = "Get status of fast boot", ["DE"] = "Schnellstart Status auslesen" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.NoOutput, Values = JObject.Parse("{ \"value\": \"Schnellstart aktiviert\"}") }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "FastBoot", "Information" } };
            quickActionConfig.F4SDQuickActions.QuickActions["Activate fast boot"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.F4SD, Name = "misc_check" }, "Activate fast boot", new cMultiLanguageDictionary { ["EN"] = "Activate fast boot", ["DE"] = "Schnellstart aktivieren" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.NoOutput, Values = JObject.Parse("{ \"value\": \"Schnellstart aktiviert\"}") }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "FastBoot" } };
            quickActionConfig.F4SDQuickActions.QuickActions["Deactivate fast boot"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_block" }, "Deactivate fast boot", new cMultiLanguageDictionary { ["EN"] = "Deactivate fast boot", ["DE"] = "Schnellstart deaktivieren" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.NoOutput, Values = JObject.Parse("{ \"value\": \"Schnellstart deaktiviert\"}") }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "FastBoot" } };
            // Values is an array with one row; each four source backslashes in the path become one
            // in the parsed value.
            quickActionConfig.F4SDQuickActions.QuickActions["Get Reboot Pending Info"] = new cDemoQuickAction(new cFasdIcon() { IconType = enumIconType.MaterialDesign, Name = "ic_settings_power" }, "Get reboot pending info", new cMultiLanguageDictionary { ["EN"] = "Get reboot pending info", ["DE"] = "Reboot Pending Info auslesen" }, null, new cF4sdQuickActionRevision.cOutput() { ResultCode = enumQuickActionSuccess.NoOutput, Values = JArray.Parse("[ { \"Reason\": \"PendingFileRenameOperations\", \"Origin\": \"HKLM:\\\\SYSTEM\\\\CurrentControlSet\\\\Control\\\\Session Manager\" } ] ") }) { IsValid = true, RunImmediate = true, Sections = new List<string> { "Information" } };
        }
        /// <summary>
        /// Takes the base configuration for configType from cFasdBaseConfig.GetConfigByType and,
        /// only when it is a quick-action configuration, adds the demo quick actions before
        /// returning it. Any exception, including one from the lookup, is logged and turns the
        /// result into null.
        /// </summary>
        public async override Task<cFasdBaseConfig?> GetConfiguration(enumFasdConfigurationType configType)
        {
            MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            await Task.Delay(0);
            try
            {
                cFasdBaseConfig output = cFasdBaseConfig.GetConfigByType(configType);

                // Other configuration types pass through unchanged.
                if (output is cFasdQuickActionConfig quickActionConfig)
                {
                    AddDemoQuickActions(quickActionConfig);
                }

                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return null;
        }

        /// <summary>
        /// Finds every sample whose SampleDataName contains searchValue, both lowered with
        /// invariant rules; an empty searchValue matches every record. Results are keyed by record
        /// name with a one-item list, so two records sharing a name leave only the later one.
        /// charactersToTypeForSearch and cancellationToken are not used. A null searchValue or
        /// record name throws, which is logged and makes the result null.
        /// </summary>
        public async override Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetSearchResultsDetailed(
            string searchValue,
            int charactersToTypeForSearch,
            CancellationToken cancellationToken)
        {
            MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                Dictionary<string, List<cFasdApiSearchResultDefault>> outputResults =
                    new Dictionary<string, List<cFasdApiSearchResultDefault>>();

                foreach (cF4SDHealthCardJsonRawData data in SampleData)
                {
                    if (data.SampleDataName.ToLowerInvariant().Contains(searchValue.ToLowerInvariant()))
                    {
                        // One fixed sample id is reported as a device; every other match counts as
                        // a user.
                        enumF4sdSearchResultClass resultType = enumF4sdSearchResultClass.User;
                        if (data.SampleDataId.ToString() == "2897b20b-9457-49f0-a078-6cb2ac241ab2")
                        {
                            resultType = enumF4sdSearchResultClass.Device;
                        }

                        // Indexer assignment, so a later record with the same name replaces the
                        // earlier entry instead of throwing.
                        outputResults[data.SampleDataName] = new List<cFasdApiSearchResultDefault>
                    {
                        new cFasdApiSearchResultDefault
                        {
                            id = data.SampleDataId,
                            Name = data.SampleDataName,
                            Type = resultType
                        }
                    };
                    }
                }

                return outputResults;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            // Reached only after a logged exception.
            await Task.Delay(0);
            return null;
        }

        /// <summary>
        /// Exact, case-insensitive name match against the samples, each hit returned as a
        /// Phone-class result keyed by its name. An exception stops the loop and is logged, and
        /// whatever was collected by then is still returned, so callers get a dictionary rather
        /// than null.
        /// </summary>
        public async override Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetPhoneSearchResults(cPhoneSearchParameters searchInfo)
        {
            Dictionary<string, List<cFasdApiSearchResultDefault>> output = new Dictionary<string, List<cFasdApiSearchResultDefault>>();

            try
            {
                foreach (cF4SDHealthCardJsonRawData data in SampleData)
                {
                    if (data.SampleDataName.Equals(searchInfo.name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        enumF4sdSearchResultClass resultType = enumF4sdSearchResultClass.Phone;
                        output[data.SampleDataName] = new List<cFasdApiSearchResultDefault>
                    {
                        new cFasdApiSearchResultDefault
                        {
                            id = data.SampleDataId,
                            Name = data.SampleDataName,
                            Type = resultType
                        }
                    };
                    }
                }

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return output;
        }
        /// <summary>
        /// Searches by computer name, not by record name: for each sample it takes the first value
        /// of the Name column in the agnt-computer table and compares it with Name ignoring case.
        /// Domain is not used. One computer name gets a fixed id, which GetSearchResultRelations
        /// handles as its own case; every other hit gets a new GUID per call, which falls to that
        /// method's default case.
        /// </summary>
        public async override Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetComputerSearchResults(string Name, string Domain)
        {
            MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                Dictionary<string, List<cFasdApiSearchResultDefault>> output = new Dictionary<string, List<cFasdApiSearchResultDefault>>();
                enumF4sdSearchResultClass resultType;
                foreach (cF4SDHealthCardJsonRawData data in SampleData)
                {
                    // The null-conditional operators let records without that table or column
                    // yield null, so the comparison below is not true and they are skipped. A
                    // column with no values makes Values[0] throw; that is logged and the method
                    // returns null.
                    var compEntry = data.Tables.FirstOrDefault(table => table.Name == "agnt-computer")?.Columns.FirstOrDefault(column => column.ColumnName == "Name");

                    if (compEntry?.Values[0].ToString().Equals(Name, StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        resultType = enumF4sdSearchResultClass.Device;
                        // Keyed by the computer name as stored in the sample, so two records with
                        // the same computer name leave only the later one.
                        output[compEntry?.Values[0].ToString()] = new List<cFasdApiSearchResultDefault>
                    {
                        new cFasdApiSearchResultDefault
                        {
                            // Guid.Parse accepts either letter case, so this id equals the
                            // lower-case case label in GetSearchResultRelations, whose switch
                            // compares the lower-case ToString form.
                            id = compEntry?.Values[0].ToString().Equals("C4-TT007") == true ? Guid.Parse("2CC166CF-F1F1-4473-A7CD-0471E088CA3C") : Guid.NewGuid(),
                            Name = compEntry?.Values[0].ToString(),
                            Type = resultType
                        }
                    };
                    }
                }

                await Task.CompletedTask;
                return output;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return null;
        }

        /// <summary>
        /// Same exact, case-insensitive name match as the phone search, but results are User-class;
        /// SIDs is not used. On an exception the partly filled dictionary is returned.
        /// </summary>
        public async override Task<Dictionary<string, List<cFasdApiSearchResultDefault>>> GetUserSearchResults(string Name, List<string> SIDs)
        {
            Dictionary<string, List<cFasdApiSearchResultDefault>> output = new Dictionary<string, List<cFasdApiSearchResultDefault>>();

            try
            {
                foreach (cF4SDHealthCardJsonRawData data in SampleData)
                {
                    if (data.SampleDataName.Equals(Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        enumF4sdSearchResultClass resultType = enumF4sdSearchResultClass.User;
                        output[data.SampleDataName] = new List<cFasdApiSearchResultDefault>
                    {
                        new cFasdApiSearchResultDefault
                        {
                            id = data.SampleDataId,
                            Name = data.SampleDataName,
                            Type = resultType
                        }
                    };
                    }
                }

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return output;
        }

        /// <summary>
        /// Builds canned relations for the first id in searchResults only; resultType and later ids
        /// are not used. The switch compares Guid.ToString, which is lower case, so case labels
        /// have to be written in lower case to ever match. An empty searchResults makes First throw
        /// outside any try, which faults the returned task. The result is sorted by LastUsed,
        /// newest first.
        /// </summary>
        public async override Task<List<cF4sdApiSearchResultRelation>> GetSearchResultRelations(
            enumF4sdSearchResultClass resultType,
            List<cFasdApiSearchResultDefault> searchResults)
        {
            List<Guid> guids = searchResults.Select(resultData => resultData.id).ToList();

            List<cF4sdApiSearchResultRelation> outputInfo = new List<cF4sdApiSearchResultRelation>();
            switch (guids.First().ToString())
            {
                // Three devices for this user with falling UsingLevel 1.0, 0.6 and 0.2 and
                // LastUsed 31 seconds, 10 hours and 10 days ago; each relation lists the user id
                // and a fresh configuration-item id, and Infos describe the account used on that
                // device.
                case "436e8d67-1b9b-4b1a-83e9-0b1e8fa0173b":
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "C4-AP00007",
                        Infos = new Dictionary<string, string>
                        {
                            ["UserAccountType"] = "AD",
                            ["UserAccount"] = "AP007",
                            ["UserDomain"] = "LORDALIX"
                        },
                        LastUsed = DateTime.UtcNow.AddSeconds(-31),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 1.0,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("436e8d67-1b9b-4b1a-83e9-0b1e8fa0173b")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "C4-NB00015",
                        Infos = new Dictionary<string, string>
                        {
                            ["UserAccountType"] = "Local",
                            ["UserAccount"] = "AP007"
                        },
                        LastUsed = DateTime.UtcNow.AddHours(-10),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 0.6,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("436e8d67-1b9b-4b1a-83e9-0b1e8fa0173b")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "C4-NB00107",
                        Infos = new Dictionary<string, string>
                        {
                            ["UserAccountType"] = "AD",
                            ["UserAccount"] = "AP007",
                            ["UserDomain"] = "LORDALIX-old"
                        },
                        LastUsed = DateTime.UtcNow.AddDays(-10),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 0.2,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("436e8d67-1b9b-4b1a-83e9-0b1e8fa0173b")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });
                    break;
                // Both ids share one relation whose user identity repeats the requested id.
                case "6180aa17-ba2d-455a-bf2f-ec4a075c2d64": // 1 relation
                case "a642bf1e-1fc1-4ba1-8db1-a93531da80a5":
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "C4-CK007",
                        LastUsed = DateTime.UtcNow,
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 1.0,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = guids.First()
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });
                    break;
                // The first device uses the fixed computer id as both relation id and
                // configuration-item id, the same id GetComputerSearchResults gives that computer
                // name. The tickets of the sample record with this user id are then added as
                // TicketSummary relations.
                case "42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a":
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.Parse("2cc166cf-f1f1-4473-a7cd-0471e088ca3c"),
                        Name = "C4-TT007",
                        LastUsed = DateTime.UtcNow.AddSeconds(-31),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 1.0,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.Parse("2cc166cf-f1f1-4473-a7cd-0471e088ca3c")
                            }
                        }
                    });
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "C4-NB00015",
                        LastUsed = DateTime.UtcNow.AddHours(-10),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 0.6,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });

                    // Only the user identity matters for the lookup: GetDemoTicketData takes the
                    // first record matching any listed id, and the random configuration-item id
                    // matches no sample.
                    var tickets = await GetDemoTicketData(new cF4sdHealthCardRawDataRequest
                    {
                        Identities = new List<cF4sdIdentityEntry>
                                {
                                    new cF4sdIdentityEntry()
                                    {
                                        Class = enumFasdInformationClass.User,
                                        Id = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a")
                                    },
                                    new cF4sdIdentityEntry()
                                    {
                                        Class = enumFasdInformationClass.ConfigurationItem,
                                        Id = Guid.NewGuid()
                                    },
                                }
                    });
                    foreach (var ticket in tickets)
                    {
                        // Each ticket becomes a relation carrying Summary, the status as its
                        // number in text (an enum value of 2 becomes "2") and Asset in Infos.
                        // LastUsed and UsingLevel are not set here.
                        outputInfo.Add(new cF4sdApiSearchResultRelation()
                        {
                            id = ticket.Id,
                            Name = ticket.Name,
                            Infos = new Dictionary<string, string> { { "Summary", ticket.Summary }, { "StatusId", ((int)ticket.Status).ToString() }, { "Asset", ticket.Asset } },
                            Type = enumF4sdSearchResultClass.TicketSummary,
                            Identities = new List<cF4sdIdentityEntry>
                            {
                                new cF4sdIdentityEntry()
                                {
                                    Class = enumFasdInformationClass.User,
                                    Id = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a")
                                },
                                new cF4sdIdentityEntry()
                                {
                                    Class = enumFasdInformationClass.Ticket,
                                    Id = ticket.Id
                                }
                            }
                        });
                    }
                    break;
                // Reached when the search started from the fixed computer id: it returns the same
                // two devices as the case above, without the ticket rows, and both name the fixed
                // user of that case as user identity.
                case "2cc166cf-f1f1-4473-a7cd-0471e088ca3c":
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.Parse("2cc166cf-f1f1-4473-a7cd-0471e088ca3c"),
                        Name = "C4-TT007",
                        LastUsed = DateTime.UtcNow.AddSeconds(-31),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 1.0,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.Parse("2cc166cf-f1f1-4473-a7cd-0471e088ca3c")
                            }
                        }
                    });
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "C4-NB00015",
                        LastUsed = DateTime.UtcNow.AddHours(-10),
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 0.6,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = Guid.Parse("42c760d6-90e8-469f-b2fe-ac7d4cc6cb0a")
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });
                    break;
                // These two labels fall through to default, so they behave like any unknown id:
                // one device whose user identity repeats the requested id.
                case "2183284f-ba95-4eb8-ac13-6c2f70857e98": // 1 relation
                case "2897b20b-9457-49f0-a078-6cb2ac241ab2":
                default:
                    outputInfo.Add(new cF4sdApiSearchResultRelation
                    {
                        id = Guid.NewGuid(),
                        Name = "LORDALIX-007",
                        LastUsed = DateTime.UtcNow,
                        Type = enumF4sdSearchResultClass.Device,
                        UsingLevel = 1.0,
                        Identities = new List<cF4sdIdentityEntry>
                        {
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.User,
                                Id = guids.First()
                            },
                            new cF4sdIdentityEntry
                            {
                                Class = enumFasdInformationClass.ConfigurationItem,
                                Id = Guid.NewGuid()
                            }
                        }
                    });
                    break;
            }

            await Task.Delay(0);
            // Sorting runs after all cases, so the insertion order above does not decide the final
            // order; equal LastUsed values keep insertion order because OrderByDescending is
            // stable.
            outputInfo = outputInfo.OrderByDescending((cF4sdApiSearchResultRelation relation) => relation.LastUsed).ToList();
            return outputInfo;
        }

        /// <summary>
        /// Creates a demo ticket with a new id for the sample whose SampleDataId equals relationId,
        /// then a first journal entry holding the quick-action protocol. Both writes go through
        /// UpdateHealthcardTableData and their results are discarded: if relationId matches no
        /// sample, no ticket is added and the journal write then finds no ticket either. Errors are
        /// only logged. This method is not one of the base overrides.
        /// </summary>
        public void AddAsTicket(
            Guid relationId,
            string summary, string affectedUserName,
            string assetName, string notes, string notesHtml, string quickActionProtocoll, string quickActionProtocollHtml)
        {
            try
            {
                // myGuid keys both writes, which lets the journal write below find the ticket
                // created by the first one.
                Guid myGuid = new Guid();
                myGuid = Guid.NewGuid();

                // Status and CreationSource are passed as enum values and Priority as an int;
                // GetTicketFromWriteParameter parses all three back from their ToString text.
                // UserId selects the sample record that receives the ticket.
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    ["UserId"] = relationId,
                    ["id"] = myGuid,
                    ["Summary"] = summary,
                    ["AffectedUser"] = affectedUserName,
                    ["Asset"] = assetName,
                    ["Description"] = notes,
                    ["DescriptionHtml"] = notesHtml,
                    ["CreationSource"] = cF4SDTicket.enumTicketCreationSource.F4SD,
                    ["time"] = DateTime.UtcNow,
                    ["Status"] = enumTicketStatus.Unknown,
                    ["Category"] = string.Empty,
                    ["Classification"] = string.Empty,
                    ["Priority"] = 1
                };

                // The ticket has to be written first: the journal write locates its ticket by the
                // same id and returns false if it does not exist yet. The returned task is already
                // complete, since UpdateHealthcardTableData works synchronously.
                UpdateHealthcardTableData(new cF4SDWriteParameters
                {
                    id = myGuid,
                    TableName = "M42Wpm-Tickets",
                    Values = parameters
                });

                // IsVisibleForUser must be a real bool and time a real DateTime, because the
                // journal parser takes only those types.
                Dictionary<string, object> parametersJournal = new Dictionary<string, object>
                {
                    ["UserId"] = relationId,
                    ["id"] = myGuid,
                    ["Header"] = "Commented by F4SD",
                    ["IsVisibleForUser"] = false,
                    ["time"] = DateTime.UtcNow,
                    ["Description"] = quickActionProtocoll,
                    ["DescriptionHtml"] = quickActionProtocollHtml
                };

                UpdateHealthcardTableData(new cF4SDWriteParameters
                {
                    id = myGuid,
                    TableName = "M42Wpm-Tickets-History",
                    Values = parametersJournal
                });
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Builds a first health-card snapshot from the chosen sample after a 250 ms pause, adds
        /// ticket tables when a ticket identity is requested, appends three sequence tables and
        /// starts the background loader under a fresh output Id. The result is a JSON round trip of
        /// the built object, a new object graph, so changes by the caller do not reach the sample
        /// data. Exceptions are logged, and whatever was built by then still goes through the round
        /// trip.
        /// </summary>
        public async override Task<cF4SDHealthCardRawData> GetHealthCardData(cF4sdHealthCardRawDataRequest requestData)
        {
            MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            cF4SDHealthCardRawData output = new cF4SDHealthCardRawData();
            try
            {
                await Task.Delay(250);
                // Picks the record of the user identity, else the first sample record whose
                // SampleDataId matches any requested identity, so a user's case with his computer
                // gets the user's record. With no match an empty raw-data object comes back and no
                // background load starts.
                cF4SDHealthCardJsonRawData data = SampleData.FirstOrDefault(data => requestData.Identities.Any(identity => identity.Class == enumFasdInformationClass.User && identity.Id == data.SampleDataId))
                    ?? SampleData.FirstOrDefault(data => requestData.Identities.Any(identity => identity.Id == data.SampleDataId));

                // This early return skips the round trip; finally still writes the end log entry.
                if (data == null)
                {
                    return output;
                }

                // The sample's own conversion supplies the base tables; everything below adds to
                // or replaces entries in its Tables dictionary.
                output = data.GetHealthCardData();

                // Only a Ticket-class identity triggers the ticket tables, and the ticket is
                // searched among the chosen record's tickets only, so a ticket stored under
                // another record is not found and no ticket tables are added.
                cF4sdIdentityEntry ticketRequest = requestData.Identities.FirstOrDefault(data => data.Class == enumFasdInformationClass.Ticket);
                if (ticketRequest != null)
                {
                    cF4SDTicket ticket = data.Tickets.FirstOrDefault(ticket => ticket.Id == ticketRequest.Id);
                    if (ticket != null)
                    {
                        string status = string.Empty;
                        // Status becomes German display text; a status outside these four keeps
                        // the empty string.
                        switch (ticket.Status)
                        {
                            case enumTicketStatus.Unknown: status = "Unbekannt"; break;
                            case enumTicketStatus.New: status = "Neu"; break;
                            case enumTicketStatus.Open: status = "Offen"; break;
                            case enumTicketStatus.Closed: status = "Geschlossen"; break;
                        }

                        // Assigned by indexer, so it replaces a ticket table the sample may
                        // already hold. Each column holds exactly one value, taken from the
                        // ticket; the optional texts become null when absent.
                        output.Tables["M42Wpm-Tickets"] = new cF4SDHealthCardRawData.cHealthCardTable
                        {
                            Name = "M42Wpm-Tickets",
                            InformationClass = enumFasdInformationClass.Ticket,
                            IsStatic = true,
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>
                            {
                                ["name"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Name } },
                                ["Status"] = new cF4SDHealthCardRawData.cHealthCardTableColumn{Values = new List<object>() { status }},
                                ["Priority"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Priority } },
                                ["AffectedUser"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.AffectedUser } },
                                ["AssetName"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Asset } },
                                ["CreationDaysSinceNow"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.CreationDaysSinceNow } },
                                ["CreationDate"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.CreationDate } },
                                ["ClosingDaysSinceNow"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.ClosingDaysSinceNow } },
                                ["ClosingDate"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.ClosingDate } },
                                ["Category"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Category } },
                                ["CreationSource"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.CreationSource.ToString() } },
                                ["Description"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Description?.ToString() } },
                                ["DescriptionHtml"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.DescriptionHtml?.ToString() } },
                                ["Summary"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Summary.ToString() } },
                                ["Solution"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.Solution?.ToString() } },
                                ["SolutionHtml"] = new cF4SDHealthCardRawData.cHealthCardTableColumn { Values = new List<object>() { ticket.SolutionHtml?.ToString() } },
                            }
                        };
                        // History rows are stored column by column: each journal item appends one
                        // value to all six columns in the loop below, so index n in every column
                        // belongs to the nth journal item.
                        output.Tables["M42Wpm-Tickets-History"] = new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Name = "M42Wpm-Tickets-History",
                            InformationClass = enumFasdInformationClass.Ticket,
                            IsStatic = false,
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>
                            {
                                ["Header"] = new cF4SDHealthCardRawData.cHealthCardTableColumn(),
                                ["IsVisibleForUser"] = new cF4SDHealthCardRawData.cHealthCardTableColumn(),
                                ["CreationDaysSinceNow"] = new cF4SDHealthCardRawData.cHealthCardTableColumn(),
                                ["time"] = new cF4SDHealthCardRawData.cHealthCardTableColumn(),
                                ["Description"] = new cF4SDHealthCardRawData.cHealthCardTableColumn(),
                                ["DescriptionHtml"] = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                            }
                        };
                        // Journal items keep their list order, so the oldest added item is row 0.
                        // The time column takes the item's CreationDate.
                        foreach (var journalItem in ticket.JournalItems)
                        {
                            (output.Tables["M42Wpm-Tickets-History"].Columns["Header"].Values as List<object>).Add(journalItem.Header);
                            (output.Tables["M42Wpm-Tickets-History"].Columns["IsVisibleForUser"].Values as List<object>).Add(journalItem.IsVisibleForUser);
                            (output.Tables["M42Wpm-Tickets-History"].Columns["CreationDaysSinceNow"].Values as List<object>).Add(journalItem.CreationDaysSinceNow);
                            (output.Tables["M42Wpm-Tickets-History"].Columns["time"].Values as List<object>).Add(journalItem.CreationDate);
                            (output.Tables["M42Wpm-Tickets-History"].Columns["Description"].Values as List<object>).Add(journalItem.Description);
                            (output.Tables["M42Wpm-Tickets-History"].Columns["DescriptionHtml"].Values as List<object>).Add(journalItem.DescriptionHtml);
                        }

                        // Each direct link becomes an extra one-value column of the ticket table
                        // named by its key; a key equal to an existing column name replaces that
                        // column.
                        foreach (var directLink in ticket.DirectLinks)
                        {
                            output.Tables["M42Wpm-Tickets"].Columns[directLink.Key] = new cF4SDHealthCardRawData.cHealthCardTableColumn
                            {
                                ColumnName = directLink.Key,
                                IsIncomplete = false,
                                Values = new List<object> { directLink.Value }
                            };
                        }
                    }
                }


                // The sequence tables are added with Add, which throws if the sample already has a
                // table by that name; the exception is logged and the partly built snapshot
                // returned. Taking StartingIndex as the position of a batch's first value, the
                // numbers line up: 1,0 at 7 here, then 5,4,3,2,1,0 from 3 with the same 1,0 at 7
                // and 8, then 8,7,6 from 0, a run from 8 down to 0.
                output.Tables.Add("sequenceTable", new cF4SDHealthCardRawData.cHealthCardTable()
                {
                    IsIncomplete = true,
                    IsStatic = false,
                    StartingIndex = 7,
                    Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                    {
                        ["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                        {
                            ColumnName = "sequenceColumn",
                            Values = new List<object>() { 1, 0 }
                        }
                    }
                });
                // sequenceTable2 starts with 8,1,0 at position 7; the first background batch
                // 0,3,1,2,3,8,1,0 from position 2 covers positions 2 to 9 with the same 8,1,0 at 7
                // to 9, and the last batch supplies position 1.
                output.Tables.Add("sequenceTable2", new cF4SDHealthCardRawData.cHealthCardTable()
                {
                    IsIncomplete = true,
                    IsStatic = false,
                    StartingIndex = 7,
                    Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                    {
                        ["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                        {
                            ColumnName = "sequenceColumn",
                            Values = new List<object>() { 8, 1, 0 }
                        }
                    }
                });

                // Static and complete from the start; no background step touches it.
                output.Tables.Add("sequenceTable3", new cF4SDHealthCardRawData.cHealthCardTable()
                {
                    IsIncomplete = false,
                    StartingIndex = 0,
                    IsStatic = true,
                    Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                    {
                        ["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                        {
                            ColumnName = "sequenceColumn",
                            Values = new List<object>() { "Static" }
                        }
                    }
                });

                // A new Id on each call keys the pending batches in the cache, and
                // GetHealthCardData(Guid) hands them out by this Id. Task.Run is not awaited, so
                // the snapshot returns without waiting for any batch.
                output.Id = Guid.NewGuid();
                // load more information after a delay
                Task.Run(() => LoadSequenceTables(output.Id));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            await Task.Delay(0);

            return JsonConvert.DeserializeObject<cF4SDHealthCardRawData>(JsonConvert.SerializeObject(output));
        }

        /// <summary>
        /// Delivers further table data for health card Id into CachedHealthCardRawData in four
        /// steps, about 250, 500, 1000 and 1250 ms after start: more sequenceTable values, more
        /// sequenceTable2 values, a complete ProcessorUsage column, then the last values of both
        /// sequence tables, marking them complete. Each step locks the cache and recreates the
        /// entry, its Tables and the needed table and column when missing, because
        /// GetHealthCardData(Guid) removes an entry once it is read.
        /// </summary>
        private async void LoadSequenceTables(Guid Id)
        {
            try
            {
                await Task.Delay(250);
                // Locks the same dictionary object that GetHealthCardData(Guid) locks, so a read
                // never sees a step half written.
                lock (CachedHealthCardRawData)
                {
                    // If the previous batch was already read and removed, or none was written yet,
                    // a new entry is started; otherwise this step merges into the entry still
                    // pending.
                    if (!CachedHealthCardRawData.ContainsKey(Id))
                    {
                        CachedHealthCardRawData[Id] = new cF4SDHealthCardRawData
                        {
                            Id = Id,
                            Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>()
                        };
                    }
                    if (CachedHealthCardRawData[Id].Tables == null)
                    {
                        CachedHealthCardRawData[Id].Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>();
                    }
                    if (!CachedHealthCardRawData[Id].Tables.ContainsKey("sequenceTable"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable"] = new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                        };
                    }
                    if (!CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns.ContainsKey("sequenceColumn"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn();

                    }
                    // The batch is flagged incomplete and its StartingIndex set to 3, the position
                    // of its first new value.
                    CachedHealthCardRawData[Id].Tables["sequenceTable"].StartingIndex = 3;
                    CachedHealthCardRawData[Id].Tables["sequenceTable"].IsIncomplete = true;
                    // With fewer than 3 values the six are appended, otherwise inserted from index
                    // 3. Example: a pending list 9,9,9,9 becomes 9,9,9,5,4,3,2,1,0,9.
                    if (((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"].Values).Count < 3)
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"].Values).AddRange(new List<object> { 5, 4, 3, 2, 1, 0 });
                    }
                    else
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"].Values).InsertRange(3, new List<object> { 5, 4, 3, 2, 1, 0 });
                    }
                }

                // Each wait sets the spacing between steps; a reader polling in between receives
                // one step per read.
                await Task.Delay(250);

                lock (CachedHealthCardRawData)
                {
                    if (!CachedHealthCardRawData.ContainsKey(Id))
                    {
                        CachedHealthCardRawData[Id] = new cF4SDHealthCardRawData
                        {
                            Id = Id,
                            Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>()
                        };
                    }
                    if (CachedHealthCardRawData[Id].Tables == null)
                    {
                        CachedHealthCardRawData[Id].Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>();
                    }
                    if (!CachedHealthCardRawData[Id].Tables.ContainsKey("sequenceTable2"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable2"] = new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                        };
                    }
                    if (!CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns.ContainsKey("sequenceColumn"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn();

                    }
                    // StartingIndex 2 and still incomplete for this batch.
                    CachedHealthCardRawData[Id].Tables["sequenceTable2"].StartingIndex = 2;
                    CachedHealthCardRawData[Id].Tables["sequenceTable2"].IsIncomplete = true;
                    // Same merge rule with offset 2: a pending list a,b,c becomes
                    // a,b,0,3,1,2,3,8,1,0,c; with fewer than two values the eight are appended.
                    if (((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"].Values).Count < 2)
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"].Values).AddRange(new List<object> { 0, 3, 1, 2, 3, 8, 1, 0 });
                    }
                    else
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"].Values).InsertRange(2, new List<object> { 0, 3, 1, 2, 3, 8, 1, 0 });
                    }
                }

                await Task.Delay(500);
                lock (CachedHealthCardRawData)
                {
                    if (!CachedHealthCardRawData.ContainsKey(Id))
                    {
                        CachedHealthCardRawData[Id] = new cF4SDHealthCardRawData
                        {
                            Id = Id,
                            Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>()
                        };
                    }
                    if (CachedHealthCardRawData[Id].Tables == null)
                    {
                        CachedHealthCardRawData[Id].Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>();
                    }
                    // This step replaces the whole ProcessorUsage column with 15 values and marks
                    // both table and column complete, so unlike the sequence steps it does not
                    // merge with pending values.
                    if (!CachedHealthCardRawData[Id].Tables.ContainsKey("agnt-computer-event-numerical"))
                    {
                        CachedHealthCardRawData[Id].Tables["agnt-computer-event-numerical"] = new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                        };
                    }
                    if (!CachedHealthCardRawData[Id].Tables["agnt-computer-event-numerical"].Columns.ContainsKey("ProcessorUsage"))
                    {
                        CachedHealthCardRawData[Id].Tables["agnt-computer-event-numerical"].Columns["ProcessorUsage"] = new cF4SDHealthCardRawData.cHealthCardTableColumn();

                    }
                    CachedHealthCardRawData[Id].Tables["agnt-computer-event-numerical"].IsIncomplete = false;
                    CachedHealthCardRawData[Id].Tables["agnt-computer-event-numerical"].Columns["ProcessorUsage"].IsIncomplete = false;
                    CachedHealthCardRawData[Id].Tables["agnt-computer-event-numerical"].Columns["ProcessorUsage"].Values = new List<object>() { 12.0, 20.0, 18.0, 15.0, 18.0, 19.0, 20.0, 26.0, 17.0, 11.0, 18.0, 16.0, 16.0, 14.0, 15.0 };
                }

                await Task.Delay(250);

                lock (CachedHealthCardRawData)
                {
                    if (!CachedHealthCardRawData.ContainsKey(Id))
                    {
                        CachedHealthCardRawData[Id] = new cF4SDHealthCardRawData
                        {
                            Id = Id,
                            Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>()
                        };
                    }
                    if (CachedHealthCardRawData[Id].Tables == null)
                    {
                        CachedHealthCardRawData[Id].Tables = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable>();
                    }
                    if (!CachedHealthCardRawData[Id].Tables.ContainsKey("sequenceTable"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable"] = new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                        };
                    }
                    if (!CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns.ContainsKey("sequenceColumn"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn();
                    }
                    // The final step sets StartingIndex 0 and clears IsIncomplete on
                    // sequenceTable. Count is never below zero, so the else branch runs and 8,7,6
                    // go to the front; if the first batch is still pending the list becomes
                    // 8,7,6,5,4,3,2,1,0.
                    CachedHealthCardRawData[Id].Tables["sequenceTable"].StartingIndex = 0;
                    CachedHealthCardRawData[Id].Tables["sequenceTable"].IsIncomplete = false;
                    if (((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"].Values).Count < 0)
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"].Values).AddRange(new List<object> { 8, 7, 6 });
                    }
                    else
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable"].Columns["sequenceColumn"].Values).InsertRange(0, new List<object> { 8, 7, 6 });
                    }
                    // Both sequence tables are finished in the same locked step, so a reader gets
                    // either neither or both final batches.
                    if (!CachedHealthCardRawData[Id].Tables.ContainsKey("sequenceTable2"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable2"] = new cF4SDHealthCardRawData.cHealthCardTable()
                        {
                            Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                        };
                    }
                    if (!CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns.ContainsKey("sequenceColumn"))
                    {
                        CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"] = new cF4SDHealthCardRawData.cHealthCardTableColumn();
                    }
                    // sequenceTable2 ends with StartingIndex 1 and is marked complete. The value 1
                    // is appended to an empty list, otherwise inserted at index 1: a pending
                    // 0,3,1,2,3,8,1,0 becomes 0,1,3,1,2,3,8,1,0.
                    CachedHealthCardRawData[Id].Tables["sequenceTable2"].StartingIndex = 1;
                    CachedHealthCardRawData[Id].Tables["sequenceTable2"].IsIncomplete = false;
                    if (((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"].Values).Count < 1)
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"].Values).AddRange(new List<object> { 1 });
                    }
                    else
                    {
                        ((List<object>)CachedHealthCardRawData[Id].Tables["sequenceTable2"].Columns["sequenceColumn"].Values).InsertRange(1, new List<object> { 1 });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions cannot leave an async void method to any caller, so they are caught
                // and logged here; a failing step ends the remaining steps.
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Hands out the pending batch for healthCardId once: after a 50 ms pause the entry is
        /// taken and removed under the lock. Null comes back when nothing is waiting, either
        /// because the loader has not written its next step yet or because every step was already
        /// collected.
        /// </summary>
        public async override Task<cF4SDHealthCardRawData> GetHealthCardData(Guid healthCardId)
        {
            cF4SDHealthCardRawData output = null;
            try
            {
                await Task.Delay(50);
                lock (CachedHealthCardRawData)
                {
                    if (CachedHealthCardRawData.TryGetValue(healthCardId, out output))
                    {
                        // Removing on read makes the loader start a fresh entry for its next step,
                        // so each batch reaches a reader only once.
                        CachedHealthCardRawData.Remove(healthCardId);
                        return output;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            // Reached only after a logged exception, returning whatever TryGetValue had set.
            await Task.Delay(0);
            return output;
        }

        /// <summary>
        /// Returns the DetailsTables of the first sample whose id matches any requested identity,
        /// without preferring the user identity as GetHealthCardData does. It is the record's own
        /// list, not a copy. With no match the property access throws, is logged, and the empty
        /// list is returned.
        /// </summary>
        public async override Task<List<cF4SDHealthCardRawData.cHealthCardDetailsTable>> GetDetailsData(cF4sdHealthCardRawDataRequest requestData)
        {
            List<cF4SDHealthCardRawData.cHealthCardDetailsTable> detailsTables = new List<cF4SDHealthCardRawData.cHealthCardDetailsTable>();
            try
            {
                cF4SDHealthCardJsonRawData? data = SampleData.FirstOrDefault(data => requestData.Identities.Any(identity => identity.Id == data.SampleDataId));
                detailsTables = data.DetailsTables;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            await Task.Delay(0);
            return detailsTables;
        }

        /// <summary>
        /// Row numbers of the sample selection table that the request names (taken from the record
        /// of the requested identities, else from the first record that holds it) whose values
        /// contain the search text, ignoring case; an empty search selects every row.
        /// </summary>
        private List<int> GetSelectedRows(cF4sdHealthSelectionDataRequest requestData, out cF4SDHealthCardJsonRawData.cHealthCardTable table)
        {
            // Sorting by the boolean puts samples matching a requested identity first (true sorts
            // above false) and keeps file order otherwise, so the named table comes from the
            // requested record when that record has it. A null Identities list counts as no match,
            // and a sample without Tables adds nothing.
            table = SampleData.OrderByDescending(data => requestData.Identities?.Any(identity => identity.Id == data.SampleDataId) == true)
                .SelectMany(data => data.Tables ?? new cF4SDHealthCardJsonRawData.cHealthCardTable[0])
                .FirstOrDefault(sampleTable => sampleTable.Name == requestData.Table);
            if (table == null)
                return new List<int>();

            var columns = table.Columns;
            // A null search is treated as empty, which selects every row.
            string search = requestData.Search ?? string.Empty;
            // The row count is the longest column; shorter columns just never match rows past
            // their end. Example: columns of length 3 and 5 give rows 0 to 4, and with search "ab"
            // row 4 is kept only if the longer column's fifth value contains ab in any case. A
            // table with no columns makes Max throw, which both public callers catch.
            return Enumerable.Range(0, columns.Max(column => column.Values.Length))
                .Where(row => search == string.Empty || columns.Any(column => row < column.Values.Length && column.Values[row]?.ToString().IndexOf(search, StringComparison.InvariantCultureIgnoreCase) >= 0))
                .ToList();
        }

        /// <summary>
        /// Counts the rows matching the search; an error is logged and the count is 0.
        /// </summary>
        public override Task<int> GetPagedDataCount(cF4sdHealthSelectionDataRequest requestData)
        {
            try
            {
                return Task.FromResult(GetSelectedRows(requestData, out _).Count);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns page Page (counted from 0) of PageSize rows of the selected rows.
        /// </summary>
        public override Task<cF4SDHealthCardRawData.cHealthCardTable> GetPagedData(cF4sdHealthSelectionDataRequest requestData)
        {
            try
            {
                // Skips Page times PageSize selected rows and takes PageSize: Page 2 with PageSize
                // 10 returns selected rows 20 to 29. A page past the end still returns the table,
                // with every column empty.
                List<int> rows = GetSelectedRows(requestData, out var table).Skip(requestData.Page * requestData.PageSize).Take(requestData.PageSize).ToList();
                // No table by that name in any sample gives null instead of an empty table.
                if (table == null)
                    return Task.FromResult<cF4SDHealthCardRawData.cHealthCardTable>(null);

                // Every sample column is copied, with null where a column is shorter than the row
                // number, so all returned columns have one entry per selected row. The original
                // row numbers are not part of the result, and duplicate column names make
                // ToDictionary throw, which is logged and gives null.
                return Task.FromResult(new cF4SDHealthCardRawData.cHealthCardTable
                {
                    Name = table.Name,
                    IsStatic = true,
                    Columns = table.Columns.ToDictionary(column => column.ColumnName, column => new cF4SDHealthCardRawData.cHealthCardTableColumn
                    {
                        ColumnName = column.ColumnName,
                        Values = rows.Select(row => row < column.Values.Length ? column.Values[row] : null).ToList()
                    })
                });
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return Task.FromResult<cF4SDHealthCardRawData.cHealthCardTable>(null);
        }

        /// <summary>
        /// Builds a ticket from the write values: Id comes from writeParams.id, and each known key
        /// that is present sets its field. Texts use ToString on the stored object; CreationSource,
        /// Status and Priority are parsed from their text, so an enum value, its name or a number
        /// all work; ClosingDate is taken only as a real DateTime. Missing or unparsable keys leave
        /// the defaults, and Name and CreationDate are not set here.
        /// </summary>
        private cF4SDTicket GetTicketFromWriteParameter(cF4SDWriteParameters writeParams)
        {
            cF4SDTicket ticketData = null;
            try
            {
                // Direct links and journal items start as empty lists, so GetHealthCardData can
                // loop over them for any ticket added here.
                ticketData = new cF4SDTicket()
                {
                    Id = writeParams.id,
                    DirectLinks = new Dictionary<string, string>(),
                    JournalItems = new List<cF4SDTicket.cTicketJournalItem>()
                };

                if (writeParams.Values.TryGetValue("Summary", out object summary))
                {
                    ticketData.Summary = summary.ToString();
                }
                if (writeParams.Values.TryGetValue("Description", out object description))
                {
                    ticketData.Description = description.ToString();
                }
                if (writeParams.Values.TryGetValue("DescriptionHtml", out object descriptionHtml))
                {
                    ticketData.DescriptionHtml = descriptionHtml.ToString();
                }
                if (writeParams.Values.TryGetValue("AffectedUser", out object affectedUser))
                {
                    ticketData.AffectedUser = affectedUser.ToString();
                }
                if (writeParams.Values.TryGetValue("Asset", out object assetName))
                {
                    ticketData.Asset = assetName.ToString();
                }
                if (writeParams.Values.TryGetValue("Category", out object category))
                {
                    ticketData.Category = category.ToString();
                }
                if (writeParams.Values.TryGetValue("Classification", out object classification))
                {
                    ticketData.Classification = classification.ToString();
                }
                if (writeParams.Values.TryGetValue("CreationSource", out object creationSource) && Enum.TryParse(creationSource.ToString(), out cF4SDTicket.enumTicketCreationSource source))
                {
                    ticketData.CreationSource = source;
                }
                // Enum.TryParse on the ToString text accepts an enum value (its name), the name as
                // text and a number as text such as "2"; the else branch is reached only if that
                // parse fails.
                if (writeParams.Values.TryGetValue("Status", out object status))
                {
                    if (Enum.TryParse(status.ToString(), out enumTicketStatus Status))
                    {
                        ticketData.Status = Status;
                    }
                    else if (status is enumTicketStatus enumValue)
                    {
                        ticketData.Status = enumValue;
                    }
                }
                // Parsing the text form accepts both an int and a numeric string; other values
                // leave the priority unchanged.
                if (writeParams.Values.TryGetValue("Priority", out object priority) && int.TryParse(priority.ToString(), out int prio))
                {
                    ticketData.Priority = prio;
                }
                // ClosingDaysSinceNow counts whole days, truncated: a closing date 36 hours ago
                // gives 1. The stored ClosingDate is converted to local time.
                if (writeParams.Values.TryGetValue("ClosingDate", out object closingDate) && closingDate is DateTime newClosingDate)
                {
                    ticketData.ClosingDate = newClosingDate.ToLocalTime();
                    ticketData.ClosingDaysSinceNow = (DateTime.Now - newClosingDate).Days;
                }
                if (writeParams.Values.TryGetValue("Solution", out object solution))
                {
                    ticketData.Solution = solution.ToString();
                }

                if (writeParams.Values.TryGetValue("SolutionHtml", out object solutionHtml))
                {
                    ticketData.SolutionHtml = solutionHtml.ToString();
                }

            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return ticketData;
        }

        /// <summary>
        /// Adds the parsed ticket to the tickets of the sample whose SampleDataId equals the UserId
        /// value. A ticket whose id already exists in any sample makes this return true without
        /// change, so a repeated write adds nothing. A missing UserId or one matching no sample
        /// gives false.
        /// </summary>
        private bool AddDemoTicketFromWriteParameter(cF4SDWriteParameters dataParameter)
        {
            try
            {
                cF4SDTicket? ticketData = GetTicketFromWriteParameter(dataParameter);
                if (ticketData == null)
                {
                    return false;
                }

                cF4SDHealthCardJsonRawData? existingData = SampleData.FirstOrDefault(data => data.Tickets.Any(ticket => ticket.Id == dataParameter.id));
                cF4SDTicket? existingTicket = existingData?.Tickets.FirstOrDefault(ticket => ticket.Id == dataParameter.id);
                if (existingTicket != null)
                {
                    return true;
                }

                if (!dataParameter.Values.TryGetValue("UserId", out object userId))
                {
                    return false;
                }

                // The UserId object is compared with Equals, so it has to be a Guid value, not its
                // text form, to match a sample.
                cF4SDHealthCardJsonRawData? userData = SampleData.FirstOrDefault(data => data.SampleDataId.Equals(userId));
                if (userData == null)
                {
                    return false;
                }

                // An optional TicketId holding a Guid replaces the id taken from the write
                // parameters.
                if (dataParameter.Values.TryGetValue("TicketId", out object idValue) && idValue is Guid guid)
                {
                    ticketData.Id = guid;
                }
                // The counter is read, then incremented: with ticketCounter at 475 the name is
                // INC00475 and the counter becomes 476.
                ticketData.Name = "INC00" + ticketCounter++;
                ticketData.CreationDate = DateTime.Now;
                ticketData.CreationDaysSinceNow = 0;
                // The ticket joins the record's own list, so later ticket lookups and health cards
                // for this user show it.
                userData.Tickets.Add(ticketData);
                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return false;
        }

        /// <summary>
        /// Builds a journal item from the write values. Header and the descriptions use ToString;
        /// IsVisibleForUser and time are taken only as a real bool and DateTime, so text such as
        /// "true" is ignored. The day count truncates whole days like the ticket closing date.
        /// </summary>
        private cF4SDTicket.cTicketJournalItem GetJournalItemFromWriteParameter(cF4SDWriteParameters writeParams)
        {
            cF4SDTicket.cTicketJournalItem journalData = null;
            try
            {
                journalData = new cF4SDTicket.cTicketJournalItem();

                if (writeParams.Values.TryGetValue("Header", out object header))
                {
                    journalData.Header = header.ToString();
                }

                if (writeParams.Values.TryGetValue("IsVisibleForUser", out object isVisibleForUser) && isVisibleForUser is bool visibleForUser)
                {
                    journalData.IsVisibleForUser = visibleForUser;
                }

                if (writeParams.Values.TryGetValue("time", out object time) && time is DateTime timeStamp)
                {
                    journalData.CreationDate = timeStamp;
                    journalData.CreationDaysSinceNow = ((DateTime.Now - timeStamp).Days);
                }

                if (writeParams.Values.TryGetValue("Description", out object description))
                {
                    journalData.Description = description.ToString();
                }

                if (writeParams.Values.TryGetValue("DescriptionHtml", out object descriptionhtml))
                {
                    journalData.DescriptionHtml = descriptionhtml.ToString();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return journalData;
        }
        /// <summary>
        /// Looks the ticket up first by the write id, then, if not found, by a TicketId value
        /// compared with Equals, which matches only a Guid object. No ticket gives false. The new
        /// item is appended at the end of the ticket's list, and GetHealthCardData turns that list
        /// into history rows in the same order.
        /// </summary>
        private bool AddDemoJournalItemFromWriteParameter(cF4SDWriteParameters dataParameter)
        {
            try
            {
                cF4SDTicket existingTicket = SampleData.FirstOrDefault(data => data.Tickets.Any(ticket => ticket.Id == dataParameter.id))?.Tickets.FirstOrDefault(ticket => ticket.Id == dataParameter.id);
                if (existingTicket == null)
                {
                    if (!dataParameter.Values.TryGetValue("TicketId", out object ticketIdValue))
                    {
                        return false;
                    }

                    existingTicket = SampleData.FirstOrDefault(data => data.Tickets.Any(ticket => ticket.Id.Equals(ticketIdValue)))?.Tickets.FirstOrDefault(ticket => ticket.Id.Equals(ticketIdValue));
                }

                if (existingTicket == null)
                {
                    return false;
                }

                cF4SDTicket.cTicketJournalItem journalData = GetJournalItemFromWriteParameter(dataParameter);
                if (journalData == null)
                {
                    return false;
                }

                existingTicket.JournalItems.Add(journalData);

                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return false;
        }

        /// <summary>
        /// Routes writes by table name: the ticket table adds a ticket, the history table adds a
        /// journal item, and any other name returns false. Works synchronously and returns a
        /// completed task.
        /// </summary>
        public override Task<bool> UpdateHealthcardTableData(cF4SDWriteParameters dataParameter)
        {
            try
            {
                if (dataParameter.TableName == "M42Wpm-Tickets")
                {
                    return Task.FromResult(AddDemoTicketFromWriteParameter(dataParameter));
                }
                else if (dataParameter.TableName == "M42Wpm-Tickets-History")
                {
                    return Task.FromResult(AddDemoJournalItemFromWriteParameter(dataParameter));
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Ticket finalization changes nothing and always reports success; ticketData is not read.
        /// </summary>
        public override Task<bool> Matrix42TicketFinalization(cApiM42Ticket ticketData)
        {
            try
            {
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returns the ticket list of the first sample matching any requested identity; it is the
        /// record's own list, not a copy, so changes made by a caller show in later lookups. No
        /// match, or a record whose Tickets is null, gives a new empty list.
        /// </summary>
        private async Task<List<cF4SDTicket>> GetDemoTicketData(cF4sdHealthCardRawDataRequest requestData)
        {
            await Task.Delay(0);
            List<cF4SDTicket> ticketDatas = new List<cF4SDTicket>();
            try
            {
                cF4SDHealthCardJsonRawData? data = SampleData.FirstOrDefault(data => requestData.Identities.Any(identity => identity.Id == data.SampleDataId));

                if (data == null)
                {
                    return ticketDatas;
                }

                ticketDatas = data.Tickets ?? ticketDatas;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return ticketDatas;
        }

        /// <summary>
        /// Reduces the tickets from GetDemoTicketData to id, name, status and summary; errors are
        /// logged and the summaries collected so far are returned.
        /// </summary>
        public async Task<List<cF4SDTicketSummary>> GetTicketSummaries(cF4sdHealthCardRawDataRequest requestData)
        {
            List<cF4SDTicketSummary> outputData = new List<cF4SDTicketSummary>();

            try
            {
                var ticketData = await GetDemoTicketData(requestData);
                foreach (cF4SDTicket data in ticketData)
                {
                    outputData.Add(new cF4SDTicketSummary
                    {
                        Id = data.Id,
                        Name = data.Name,
                        Status = data.Status,
                        Summary = data.Summary
                    });
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return outputData;
        }

        /// <summary>
        /// No quick-action history is kept, so every query returns an empty row list.
        /// </summary>
        public async override Task<List<List<object>>> GetQuickActionHistory(string QuickActionName, int OrgId, int DeviceId, int? UserId)
        {
            await Task.CompletedTask;
            return new List<List<object>>();
        }

        /// <summary>
        /// Replaces the whole cCockpitConfiguration singleton with a new object holding empty agent
        /// settings, so anything stored there before, such as what GetCockpitConfiguration set, is
        /// dropped. Call order therefore decides which settings remain.
        /// </summary>
        public async override Task<bool> GetAgentApiAccessInfo()
        {
            cCockpitConfiguration.Instance = new cCockpitConfiguration();
            cCockpitConfiguration.Instance.agentApiConfiguration = new cAgentApiConfiguration
            {
                ApiUrl = "",
                ClientId = "",
                ClientSecret = "",
                LogonUrl = "",
                OrganizationCode = 0
            };
            await Task.CompletedTask;
            return true;
        }

        /// <summary>
        /// Also replaces the singleton, then fills empty agent and server settings and ticket
        /// support that allows closing but not editing. Running GetAgentApiAccessInfo afterwards
        /// leaves only the empty agent settings.
        /// </summary>
        public async override Task<bool> GetCockpitConfiguration()
        {
            cCockpitConfiguration.Instance = new cCockpitConfiguration();
            cCockpitConfiguration.Instance.agentApiConfiguration = new cAgentApiConfiguration
            {
                ApiUrl = "",
                ClientId = "",
                ClientSecret = "",
                LogonUrl = "",
                OrganizationCode = 0
            };
            cCockpitConfiguration.Instance.m42ServerConfiguration = new cM42ServerConfiguration
            {
                Server = "",
            };
            cCockpitConfiguration.Instance.ticketSupport = new cF4sdTicketSupport
            {
                EditTicket = false,
                CloseTicket = true,
            };
            await Task.CompletedTask;
            return true;
        }

        /// <summary>
        /// Every agent is reported online.
        /// </summary>
        public async override Task<bool> GetAgentOnlineStatus(int AgentDeviceId, int? AgentUserId = null)
        {
            await Task.CompletedTask;
            return true;
        }

        /// <summary>
        /// Returns a script of the Powershell type that needs no user permission, with ScriptId
        /// echoed as its Id, for any id.
        /// </summary>
        public async override Task<cF4sdAgentScript?> GetQuickActionOfAgent(int ScriptId)
        {
            await Task.CompletedTask;
            return new cF4sdAgentScript()
            {
                Id = ScriptId,
                Name = "AgentScript",
                Type = enumAgentScriptType.Powershell,
                UserPermissionRequired = false
            };
        }

        /// <summary>
        /// No agent scripts are listed for any organisation code.
        /// </summary>
        public async override Task<List<cF4sdAgentScript>> GetQuickActionsOfAgent(int OrgCode)
        {
            await Task.CompletedTask;
            return new List<cF4sdAgentScript>() { };
        }

        /// <summary>
        /// Hands out a new id for each refresh request; GetActualizeAgentDataStatus does not check
        /// it.
        /// </summary>
        public async override Task<Guid> ActualizeAgentData(int AgentDeviceId, int? AgentUserId = null)
        {
            await Task.CompletedTask;
            return Guid.NewGuid();
        }

        /// <summary>
        /// Waits 2.5 seconds and then reports every refresh as done, whatever id and class are
        /// passed.
        /// </summary>
        public async override Task<enumActualizeStatus> GetActualizeAgentDataStatus(Guid actualizeId, enumFasdInformationClass informationClass)
        {
            await Task.Delay(2500);
            return enumActualizeStatus.actualized;
        }

        /// <summary>
        /// After a 5 second wait a connection id is always returned; the direct-connection methods
        /// below accept any id and report it as stopped, up or extended.
        /// </summary>
        public async override Task<Guid?> TryActivateDirectConnection(int DeviceId)
        {
            await Task.Delay(5000);
            return Guid.NewGuid();
        }

        public async override Task StopDirectConnection(Guid connectionId)
        {
            await Task.CompletedTask;
        }

        public async override Task<bool> IsDirectConnectionUp(Guid connectionId)
        {
            await Task.CompletedTask;
            return true;
        }

        public async override Task<bool> DirectConnectionExtendDuration(Guid connectonId, int timeOutInMilliseconds)
        {
            await Task.CompletedTask;
            return true;
        }

        /// <summary>
        /// Returns only a RevisionId of int.MinValue; no script is run and the arguments are not
        /// read.
        /// </summary>
        public async override Task<cF4sdAgentScriptInformation?> RunAgentScript(cF4sdQuickActionRemote Script, int OrgCode, int DeviceId, int? DeviceAccountId, string Parameters)
        {
            await Task.CompletedTask;
            return new cF4sdAgentScriptInformation() { RevisionId = int.MinValue };
        }

        /// <summary>
        /// No revision exists for any id, so null comes back.
        /// </summary>
        public override Task<cF4sdQuickActionRevision?> GetAgentRevision(int RevisionId, int OrgId)
        {
            return Task.FromResult<cF4sdQuickActionRevision?>(null);
        }

        /// <summary>
        /// Any task is reported as not executed.
        /// </summary>
        public async override Task<enumQuickActionStatus> GetAgentQuickActionStatus(int TaskId)
        {
            await Task.CompletedTask;
            return enumQuickActionStatus.NotExecuted;
        }

        /// <summary>
        /// Cancelling does nothing and completes at once.
        /// </summary>
        public override Task CancelAgentTask(int TaskId)
        {
            return Task.CompletedTask;
        }
    }
}
