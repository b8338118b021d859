/*
 * Holds the cockpit's user settings as registry-backed fields, loads them once into the shared
 * Instance and writes single changed values back through SetUiSettings, which also raises
 * UiSettingsChanged. LoadConfigFilesAsync rebuilds the global XML configuration from the server:
 * it requires a valid health-card part first, then fetches the menu, quick-action and
 * copy-template parts in parallel and merges their translations. InstantiateAnalyticsAsync
 * registers a session for the static SessionId and pings it every ten minutes.
 * CheckAgentScriptAvailability matches remote quick actions to the agent's script list and drops
 * those without a script. Most members act on static Instance objects rather than on the object
 * they are called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Xml;
using LORDALIX.Configuration;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.XML;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Config;

namespace FasdDesktopUi
{
    /// <summary>
    /// Settings that are not inside the "Personalisation" menu
    /// </summary>
    public class cFasdCockpitConfig
    {
        /// <summary>
        /// Config Registry
        /// </summary>
        public const string constRegPathConfig = @"Software\AlveVia GmbH\First Aid Service Desk\Cockpit";

        /// <summary>
        /// Fields tagged RegConfig are read and written by cConfigRegistryHelper under
        /// constRegPathConfig, and the initializers are what an object holds before Load runs.
        /// </summary>
        [RegConfig]
        public enumAppColorMode DetailsPageColorMode = enumAppColorMode.LightMode;

        [RegConfig]
        public bool ShowSearchResultDetails = true;

        /// <summary>
        /// SetUiSettings accepts any int here without a range check, so the registry can hold
        /// whatever value a caller passes.
        /// </summary>
        [RegConfig] 
        public int SlimPageZoom = 100;

        [RegConfig] 
        public int DetailsPageZoom = 100;

        [RegConfig]
        public string HighlightColorVisibility = "";

        [RegConfig]
        public string DetailsPageMaxGeometry = "";

        [RegConfig]
        public bool IsCustomizableQuickActionSelectorVisible = true;

        [RegConfig]
        public bool IsHistoryQuickActionSelectorVisible;


        [RegConfig]
        public bool IsNotepadVisibleDocked;

        [RegConfig]
        public bool IsNotepadVisibleUndocked;

        /// <summary>
        /// Starts as null, and SetUiSettings ignores null or non-string language values, so this
        /// can only change to a real string.
        /// </summary>
        [RegConfig]
        public string SelectedLanguage;


        /// <summary>
        /// Sub items are addressed by SetUiSettings as "SubItemName\FieldName", for example
        /// "DialogPreferences\SkipNotDocumentedDialog" when only that one value is saved.
        /// </summary>
        [RegConfigSubItem]
        public cFasdCockpitConfigPhoneSupport PhoneSupport = new cFasdCockpitConfigPhoneSupport();

        [RegConfigSubItem]
        public cF4sdCockpitConfigPreferences CockpitPreferences = new cF4sdCockpitConfigPreferences();

        [RegConfigSubItem]
        public cF4sdCockpitConfigDialogPreferences DialogPreferences = new cF4sdCockpitConfigDialogPreferences();

        [RegConfigSubItem]
        public cF4sdCockpitConfigM42 M42Config = new cF4sdCockpitConfigM42();

        /// <summary>
        /// This object is separate from cF4SDCockpitXmlConfig.Instance, which the loading methods
        /// below replace. Nothing in this class assigns this property after construction.
        /// </summary>
        public cF4SDCockpitXmlConfig XmlConfig { get; private set; } = new cF4SDCockpitXmlConfig();


        /// <summary>
        /// Set once by the static constructor, and every setter below reads and writes this object
        /// instead of this.
        /// </summary>
        public static cFasdCockpitConfig Instance;
        /// <summary>
        /// Stays false until InstantiateAnalyticsAsync asks the server. It is reset to false if
        /// creating the session fails.
        /// </summary>
        public static bool                    IsAnalyticsActive;



        /// <summary>
        /// A new Guid is made each time the type is initialized, so each process run reports as its
        /// own analytics session.
        /// </summary>
        public static Guid SessionId;


        /// <summary>
        /// This event will be called in every case when one of the UI settings was changed
        /// </summary>
        public event EventHandler UiSettingsChanged;

        /// <summary>
        /// Runs once, before the first use of the type. The Save right after Load writes the loaded
        /// state back under the same registry path.
        /// </summary>
        static cFasdCockpitConfig()
        {
            IsAnalyticsActive = false;
            SessionId = Guid.NewGuid();

            Instance = new cFasdCockpitConfig();
            Instance.Load();
            Instance.Save();
        }

        public void Load()
        {
            cConfigRegistryHelper.Load(constRegPathConfig, this, true); ;
        }


        /// <summary>
        /// PropName names one field or a "SubItem\Field" path to write. When it is left as null,
        /// the null is passed on unchanged to cConfigRegistryHelper.
        /// </summary>
        public void Save(string PropName = null)
        {
            cConfigRegistryHelper.Save(constRegPathConfig, this, PropName);
        }

        private void OnUiSettingsChanged()
        {
            UiSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each case checks that value has the expected type. A wrong type is ignored, with no
        /// event and no registry name. For example, passing a long for SlimPageZoom changes
        /// nothing.
        /// </summary>
        public void SetUiSettings(enumUiSettingType settingsType, object value, bool saveInRegistry)
        {

            try
            {
                string contentNameRegistry = null;

                switch (settingsType)
                {
                    case enumUiSettingType.SelectedLanguage:
                        {
                            var languageName = value as string;

                            // The change is applied only when the language differs, so picking the
                            // current language again raises no event.
                            if (languageName != null && Instance.SelectedLanguage != languageName)
                            {
                                contentNameRegistry =  nameof(SelectedLanguage);

                                Instance.SelectedLanguage = languageName;
                                OnUiSettingsChanged();
                            }
                        }
                        break;

                    case enumUiSettingType.ColorMode:
                        if (value is enumAppColorMode selectedValue)
                        {
                            if (Instance.DetailsPageColorMode != selectedValue)
                            {
                                contentNameRegistry = nameof(DetailsPageColorMode);

                                Instance.DetailsPageColorMode = selectedValue;
                                OnUiSettingsChanged();
                            }
                        }
                        break;

                    case enumUiSettingType.SlimPageZoom:
                        if (value is int slimPageZoomValue)
                        {
                            if (Instance.SlimPageZoom != slimPageZoomValue)
                            {
                                contentNameRegistry = nameof(SlimPageZoom);

                                Instance.SlimPageZoom = slimPageZoomValue;
                                OnUiSettingsChanged();
                            }
                        }
                        break;

                    case enumUiSettingType.DetailsPageZoom:
                        if (value is int detailsPageZoomValue)
                        {
                            if (Instance.DetailsPageZoom != detailsPageZoomValue)
                            {
                                contentNameRegistry = nameof(DetailsPageZoom);

                                Instance.DetailsPageZoom = detailsPageZoomValue;
                                OnUiSettingsChanged();
                            }
                        }
                        break;

                    // Unlike the cases above, the position and dialog cases have no equality
                    // check, so they always raise UiSettingsChanged and name the registry entry,
                    // even if the value did not change.
                    case enumUiSettingType.SmallViewPosition:
                        if (value is int smallViewPositionValue)
                        {
                            contentNameRegistry = nameof(CockpitPreferences) + @"\" + nameof(CockpitPreferences.SmallViewPosition);

                            Instance.CockpitPreferences.SmallViewPosition = smallViewPositionValue;
                            OnUiSettingsChanged();
                        }
                        break;

                    case enumUiSettingType.FavouriteBarPosition:
                        if (value is int favouriteBarPositionValue)
                        {
                            contentNameRegistry = nameof(CockpitPreferences) + @"\" + nameof(CockpitPreferences.FavouriteBarPosition);

                            Instance.CockpitPreferences.FavouriteBarPosition = favouriteBarPositionValue;
                            OnUiSettingsChanged();
                        }
                        break;

                    case enumUiSettingType.SkipNotDocumentedDialog:
                        if (value is bool skipDialogValue)
                        {
                            contentNameRegistry = nameof(DialogPreferences) + @"\" + nameof(DialogPreferences.SkipNotDocumentedDialog);

                            Instance.DialogPreferences.SkipNotDocumentedDialog = skipDialogValue;
                            OnUiSettingsChanged();
                        }
                        break;
                }

                // contentNameRegistry is still null when the type did not match or nothing
                // changed, and that null is then passed to Save.
                if (saveInRegistry)
                    Instance.Save(contentNameRegistry);
            }
            catch (Exception e)
            {
                // Event handlers run inside this try, so an exception thrown by a subscriber is
                // logged here, and any steps after it, including the save, are skipped.
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Copies health-card prerequisite translations into the global dictionary first, then
        /// quick-action translations. On a duplicate key the first entry wins and the later one is
        /// only logged as a warning.
        /// </summary>
        private void SetGlobalTranslations()
        {
            try
            {
                foreach (var translation in cF4SDCockpitXmlConfig.Instance.HealthCardConfig.Prerequisites.Translations)
                {
                    if (cF4SDCockpitXmlConfig.Instance.Translations.ContainsKey(translation.Key))
                        cLogManager.LogEntry($"There was allready an Global Translation with name '{translation.Key}'.", LogLevels.Warning);
                    else
                        cF4SDCockpitXmlConfig.Instance.Translations.Add(translation.Key, translation.Value);
                }

                foreach (var translation in cF4SDCockpitXmlConfig.Instance.QuickActionConfig.Translations)
                {
                    if (cF4SDCockpitXmlConfig.Instance.Translations.ContainsKey(translation.Key))
                        cLogManager.LogEntry($"There was allready an Global Translation with name '{translation.Key}'.", LogLevels.Warning);
                    else
                        cF4SDCockpitXmlConfig.Instance.Translations.Add(translation.Key, translation.Value);
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Never throws: if opening or parsing the XML fails, the exception is logged and a
        /// default-constructed cF4SDCustomDialogConfig is returned.
        /// </summary>
        private cF4SDCustomDialogConfig LoadCustomDialogConfig()
        {
            var result = new cF4SDCustomDialogConfig();
            try
            {
                XmlElement CustomDialogConfigXmlElement = cXmlParser.OpenXmlDocument(new List<cXmlFileLocation> { new cXmlFileLocation { LocationType = cXmlFileLocation.enumXmlLocationType.STREAM, Location = "F4SD-CustomDialog-Configuration.xml" } }, out cXmlParser xmlParser, "F4SD-CustomDialog-Configuration");
                result.InstantiateProperties(CustomDialogConfigXmlElement, xmlParser);
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }

            return result;
        }

        /// <summary>
        /// Load healthCard, menuSection, quickAction and copyTemplate Configuration From Server
        /// </summary>
        public async Task<bool> LoadConfigFilesAsync(cFasdCockpitCommunicationBase cockpitCommunication)
        {
            // The same MethodInfo is passed to both LogMethodBegin and LogMethodEnd so that the
            // two log entries match.
            var CM = MethodInfo.GetCurrentMethod();

            cLogManager.LogMethodBegin(CM);

            try
            {
                // The global object is replaced before any download, so readers see an empty
                // configuration while loading runs, and null if loading fails.
                cF4SDCockpitXmlConfig.Instance = new cF4SDCockpitXmlConfig();
                var tasks = new List<Task>();

                cF4SDCockpitXmlConfig.Instance.HealthCardConfig = (cF4SDHealthCardConfig)await cockpitCommunication.GetConfiguration(enumFasdConfigurationType.HealthCard);

                // The health card is fetched alone and must be valid. Without it, none of the
                // other three parts is requested.
                if (cF4SDCockpitXmlConfig.Instance.HealthCardConfig?.IsValid == true)
                {
                    cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ParentNode = cF4SDCockpitXmlConfig.Instance;
                }
                else
                {
                    cF4SDCockpitXmlConfig.Instance = null;
                    return false;
                }

                // The three requests run in parallel. Each task writes a different property of the
                // same object, so they don't overwrite each other.
                tasks.Add(Task.Run(async () => cF4SDCockpitXmlConfig.Instance.MenuSectionConfig = (cFasdMenuSectionConfiguration)await cockpitCommunication.GetConfiguration(enumFasdConfigurationType.MenuSection)));
                tasks.Add(Task.Run(async () => cF4SDCockpitXmlConfig.Instance.QuickActionConfig = (cFasdQuickActionConfig)await cockpitCommunication.GetConfiguration(enumFasdConfigurationType.QuickAction)));
                tasks.Add(Task.Run(async () => cF4SDCockpitXmlConfig.Instance.CopyTemplateConfig = (cFasdCopyTemplateConfiguration)await cockpitCommunication.GetConfiguration(enumFasdConfigurationType.CopyTemplate)));
                
                await Task.WhenAll(tasks);

                // ParentNode and the merged translations are only set up when a quick-action part
                // arrived. This step runs even if that part is later judged invalid.
                if (cF4SDCockpitXmlConfig.Instance.QuickActionConfig != null)
                {
                    cF4SDCockpitXmlConfig.Instance.QuickActionConfig.ParentNode = cF4SDCockpitXmlConfig.Instance;
                    SetGlobalTranslations();
                }

                // True is returned only when all three parallel parts are present and valid. In
                // any other case the code falls through to clearing the global object.
                if (cF4SDCockpitXmlConfig.Instance.MenuSectionConfig?.IsValid == true &&
                    cF4SDCockpitXmlConfig.Instance.QuickActionConfig?.IsValid == true &&
                    cF4SDCockpitXmlConfig.Instance.CopyTemplateConfig?.IsValid == true)
                    return true;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            // This is reached after an exception or when any part is missing or invalid. In both
            // cases callers see a null global configuration and false.
            cF4SDCockpitXmlConfig.Instance = null;
            return false;
        }

        /// <summary>
        /// If the full cockpit configuration can't be fetched, the result of GetAgentApiAccessInfo
        /// is returned instead. CloseTicket is set to true whatever either call returns.
        /// </summary>
        public async Task<bool> GetCockpitConfiguration()
        {
            try
            {
                var result = await cFasdCockpitCommunicationBase.Instance.GetCockpitConfiguration();
                if (!result)
                    result = await cFasdCockpitCommunicationBase.Instance.GetAgentApiAccessInfo();

                cCockpitConfiguration.Instance.ticketSupport.CloseTicket = true;
                return result;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// The SessionId parameter hides the static field of the same name. The session and its
        /// keep-alive use whichever Guid the caller passes.
        /// </summary>
        public async Task InstantiateAnalyticsAsync(Guid SessionId)
        {
            try
            {
                IsAnalyticsActive = await cFasdCockpitCommunicationBase.Instance.IsAnalyticsModuleActive();

                if (IsAnalyticsActive)
                {
                    cF4sdUserInfo userInfo = null;
                    // Only the reference is read under the lock, and the rest of the method works
                    // on that snapshot.
                    lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                    {
                        userInfo = cFasdCockpitCommunicationBase.CockpitUserInfo;
                    }

                    // True only when userInfo is not null and its Id is not Guid.Empty. If
                    // userInfo is null, the comparison is null == false, which is false, so no
                    // session is created.
                    if (userInfo?.Id.Equals(Guid.Empty) == false) // only register when windows user is available
                    {
                        // This is awaited, so the method returns only after the session is created
                        // and the timer is started, or after the failure has been logged.
                        await Task.Run(async () =>
                        {
                            try
                            {

                                var session = new cF4SDUserSessionParameters
                                {
                                    SessionId = SessionId,
                                    UserId = userInfo.Id,
                                    SessionDate = DateTime.UtcNow
                                };

                                if (!await cFasdCockpitCommunicationBase.Instance.CreateUserSession(session))
                                {
                                    cLogManager.LogEntry($"Could not create session '{SessionId}' for cockpit user '{userInfo.Id}'.", LogLevels.Warning);
                                    IsAnalyticsActive = false;
                                    return;
                                }

                                // 600000 ms is ten minutes. Each time it elapses, KeepAliveSession
                                // is sent for the same SessionId.
                                var analyticsTimer = new Timer(600000);
                                analyticsTimer.Start();
                                analyticsTimer.Elapsed += async (sender, e) => { await cFasdCockpitCommunicationBase.Instance.KeepAliveSession(SessionId); };
                            }
                            catch (Exception e)
                            {
                                cLogManager.LogException(e);
                            }
                        });
                    }
                }
                else
                {
                    cLogManager.LogEntry("Analytics - Analytics is not active.");
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Returns false without touching any quick action when no OrganizationCode is set.
        /// Otherwise it returns true after syncing, even if some actions were removed.
        /// </summary>
        public async Task<bool> CheckAgentScriptAvailability()
        {
            try
            {
                if (cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode.HasValue)
                {
                    var availableAgentQuickActions = await cFasdCockpitCommunicationBase.Instance.GetQuickActionsOfAgent(cCockpitConfiguration.Instance.agentApiConfiguration.OrganizationCode.Value);

                    var actionIdsToRemove = new List<string>();
                    // Only remote quick actions are checked here. Every other kind of quick action
                    // is kept as it is.
                    foreach (var quickActionEntry in cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions)
                    {
                        var quickAction = quickActionEntry.Value;

                        // If the key is remote, manage the availability of the agent script
                        if (quickAction is cF4sdQuickActionRemote remoteQuickAction)
                        {
                            // If the script is available, take over its name and information classes
                            if (availableAgentQuickActions.Any(script => script.Id == remoteQuickAction.AgentScriptId))
                            {
                                // The script's name replaces the configured one, and its
                                // information classes are rebuilt from the script type. For
                                // example, an Action script yields DataInformation and
                                // ActionInformation.
                                var agentScript = availableAgentQuickActions.First(script => script.Id == remoteQuickAction.AgentScriptId);
                                remoteQuickAction.ScriptName = agentScript.Name;

                                remoteQuickAction.InformationClasses.Clear();
                                switch (agentScript.Type)
                                {
                                    case enumAgentScriptType.Query:
                                        remoteQuickAction.InformationClasses.Add(enumFasdInformationClass.DataInformation);
                                        break;

                                    case enumAgentScriptType.Action:
                                        remoteQuickAction.InformationClasses.Add(enumFasdInformationClass.DataInformation);
                                        remoteQuickAction.InformationClasses.Add(enumFasdInformationClass.ActionInformation);
                                        break;

                                    default:
                                        // Any script type other than Query or Action gets the
                                        // single class value -1. That value is not one of the
                                        // named members used in the other cases.
                                        remoteQuickAction.InformationClasses.Add((enumFasdInformationClass)(-1));
                                        break;
                                }
                            }
                            else
                            {
                                // A name lookup is only tried when AgentScriptId is int.MinValue.
                                // An action with any other unknown ID is removed straight away.
                                if (remoteQuickAction.AgentScriptId == int.MinValue)
                                {
                                    // Get the script based on the entered name as a double check
                                    var mightBeSameScript = availableAgentQuickActions.FirstOrDefault(script => script.Name == remoteQuickAction.ScriptName);

                                    if (mightBeSameScript != null)
                                    {
                                        // On a name match the script's ID is stored, so later
                                        // checks find it by ID. The continue then keeps the action
                                        // off the removal list.
                                        remoteQuickAction.AgentScriptId = mightBeSameScript.Id;

                                        remoteQuickAction.InformationClasses.Clear();
                                        switch (mightBeSameScript.Type)
                                        {
                                            case enumAgentScriptType.Query:
                                                remoteQuickAction.InformationClasses.Add(enumFasdInformationClass.DataInformation);
                                                break;

                                            case enumAgentScriptType.Action:
                                                remoteQuickAction.InformationClasses.Add(enumFasdInformationClass.DataInformation);
                                                remoteQuickAction.InformationClasses.Add(enumFasdInformationClass.ActionInformation);
                                                break;

                                            default:
                                                remoteQuickAction.InformationClasses.Add((enumFasdInformationClass)(-1));
                                                break;
                                        }

                                        continue;
                                    }
                                }

                                // This line is reached when the ID matched no script and either no
                                // name lookup applied or no script had that name.
                                actionIdsToRemove.Add(quickActionEntry.Key);
                            }
                        }
                    }

                    // Remove unavailable remote scripts at the end to not break the foreach
                    foreach (var id in actionIdsToRemove)
                        cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.Remove(id);
                    
                    // The removals above have already been applied to the global quick-action
                    // dictionary by the time true is returned.
                    return true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }

            return false;
        }
    }

    /// <summary>
    /// Stored as the M42Config sub item, so each of these values is written at the
    /// "M42Config\FieldName" path.
    /// </summary>
    public class cF4sdCockpitConfigM42
    {
        [RegConfig]
        public enumM42AuthenticationMethod Method;

        [RegConfig]
        public enumM42AuthenticationControl Control;

        [RegConfig]
        public string BasicUser;

        [RegConfig]
        public string BasicPassword;

        [RegConfig]
        public string ApiToken;
    }

    public class cF4sdCockpitConfigDialogPreferences
    {
        [RegConfig]
        public bool SkipNotDocumentedDialog;
    }

    /// <summary>
    /// SetUiSettings addresses these as "CockpitPreferences\SmallViewPosition" and
    /// "CockpitPreferences\FavouriteBarPosition". Both positions default to 2 before the registry
    /// is loaded.
    /// </summary>
    public class cF4sdCockpitConfigPreferences
    {
        [RegConfig]
        public bool ShouldSkipSlimView;

        [RegConfig]
        public int SmallViewPosition = 2;

        [RegConfig]
        public int FavouriteBarPosition = 2;
    }

    /// <summary>
    /// Phone-support options held in the PhoneSupport sub item. Nothing in this class reads or
    /// changes them apart from loading and saving.
    /// </summary>
    public class cFasdCockpitConfigPhoneSupport
    {
        [RegConfig]
        public bool DisablePhoneSupport = false;

        [RegConfig]
        public string PreferedTapiLine = null;

        [RegConfig]
        public bool UseTapi32Bit = false;

        [RegConfig]
        public bool SignalOutgoingCalls = false;

        [RegConfig]
        public string ExternalCallPrefix;

        [RegConfig]
        public bool PreferSwyxitNative = true;
    }
}
