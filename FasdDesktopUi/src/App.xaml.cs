using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.FASD.Security;
using LORDALIX.Graphics;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.CustomMessageBox;
using FasdDesktopUi.Pages.DetailsPage;
using FasdDesktopUi.Pages.PhoneSettingsPage;
using FasdDesktopUi.Pages.SearchPage;
using FasdDesktopUi.Pages.SettingsPage;
using FasdDesktopUi.Pages.ShortCutPage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Windows.Input;

namespace FasdDesktopUi
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public static Mutex AppMutex = null;
        public static string PipeName = "";
        public static string PhoneMonitorPipeName;

        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            System.Reflection.MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                InitializeLogger();

                // Setting current application pipe name
                var assembly = Assembly.GetExecutingAssembly();
                string productName = FileVersionInfo.GetVersionInfo(assembly.Location).ProductName;
                var fasdGuid = ((GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0]).Value;
                string localPipeName = productName + fasdGuid.ToString();
                int sessionId = 0;
                try { sessionId = Process.GetCurrentProcess().SessionId; }
                catch { }

                PipeName = localPipeName + String.Format(".pipe.{0}", sessionId);

                PhoneMonitorPipeName = PipeName + ".PhoneMonitor." + Guid.NewGuid().ToString();

                if (e.Args.Length > 0)
                {
                    if (cAppStartUp.ProcessCommandLine(e.Args))
                    {
                        // To quit application needed
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }

                // check if process is already running
                try
                {
                    AppMutex = new Mutex(false, localPipeName);

                    if (!AppMutex.WaitOne(0))
                    {
                        // terminate ourselves because we're a second instance
                        cLogManager.LogEntry("Application already started, exiting...");
                        AppMutex.Dispose();
                        AppMutex = null;
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }
                catch (AbandonedMutexException)
                {
                    // the previous instance ended without releasing the mutex, we own it now
                    cLogManager.LogEntry("Application mutex was abandoned by a previous instance, continuing...");
                }
                catch (Exception ex)
                {
                    cLogManager.LogEntry("Cannot create application mutex, exiting...", LogLevels.Fatal);
                    cLogManager.LogException(ex, LogLevels.Error, "Application_Startup");

                    System.Windows.Application.Current.Shutdown();
                    return;
                }

                // Register the F4SDSEND protocol url scheme to access form browser windows
                cF4sdPipeClient.RegisterProtocol("F4SDSEND", "sendurl");

                // Set language and apply to current thread foreach new created window
                cMultiLanguageSupport.CurrentLanguage = cFasdCockpitConfig.Instance.SelectedLanguage;

                FasdSecurity.Init();

                PrivateSecurePassword.Init();

                // initialize the systray icon
                InitializeNotifyIcon();

                await cAppStartUp.StartAsync(e.Args);

                // activate the systray icon
                notifyIcon.Visible = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "Application_Startup");
            }
            finally
            {
                Mouse.OverrideCursor = null;

                cLogManager.LogMethodEnd(CM);
            }
        }

        private void InitializeLogger()
        {
            cLogManagerFile.CreateInstance(
                LocalMachine: false,
                A: null,
                Name: null,
                SubFolder: "Logs",
                DebugFlags: new List<string> { "apivalues" });

            cFasdCockpitCommunicationBase.Debug_apiValues = cLogManager.Instance.CheckDebugFlag("apivalues");

            cLogManager.DefaultLogger.LogAssemblyInfo(null);
        }

        /// <summary>
        /// Default app icon in Windows system tray.
        /// </summary>
        public NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon() { Text = "First Aid Service Desk" };
        /// <summary>
        /// Set to true iff the language should follow the running OS language.
        /// </summary>
        public bool UseOsLanguage = String.IsNullOrEmpty(cFasdCockpitConfig.Instance.SelectedLanguage);
        /// <summary>
        /// The M42 option context menu item
        /// </summary>
        public static ToolStripItem M42OptionMenuItem = null;

        private async void NotifyIcon_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Ignoring right clicks (handled in other event)
                if (e is System.Windows.Forms.MouseEventArgs mouseEvent && mouseEvent.Button == MouseButtons.Right)
                {
                    return;
                }

                // Get search view (= "main window")
                FasdDesktopUi.Pages.SearchPage.SearchPageView searchView = App.Current.Windows.OfType<SearchPageView>().FirstOrDefault() ?? new SearchPageView();

                // Show window if user not manual searches atm.
                if (!searchView.IsVisible)
                {
                    // If a another window of our app is visible,
                    // ask user for leaving page.
                    if (App.Current.Windows
                        .OfType<Window>()
                        .Where((window) => window is DetailsPageView || window is Pages.SlimPage.SlimPageView)
                        .Any((window) => window.IsVisible))
                    {
                        // Get details page or null
                        var detailsPage = App.Current.Windows
                            .OfType<DetailsPageView>()
                            .Any((window) => window.IsVisible) ?
                            App.Current.Windows
                            .OfType<DetailsPageView>()
                            .FirstOrDefault((window) => window.IsVisible) : null;

                        if (!await SearchPageView.OpenCloseCaseDialogsAsync(isSearch: true, detailsPage))
                            return; // Cancled by user

                        await searchView.ShowSearchViewAsync();
                    }
                    // ... else just reuse all other windows
                    else
                    {
                        // Close old case as there should be no other page visible
                        if (cDataProviderBase.CurrentProvider != null)
                        {
                            await cDataProviderBase.CurrentProvider?.CloseCaseAsync();
                        }

                        foreach (var win in App.Current.Windows.OfType<Window>().Where(w => w.IsVisible).ToList())
                        {
                            win.Hide();
                        }

                        searchView.ActivateManualSearch();
                    }
                }
                // ... else hide the search window
                else
                {
                    searchView.Hide();
                }

            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "NotifyIcon_Click");
            }
        }

        private void InitializeNotifyIcon()
        {
            System.Reflection.MethodBase CM = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                NotifyerSupport.LoadSetFromResource("Default", "FasdDesktopUi.Resources.logo_FASD.ico");
                NotifyerSupport.LoadSetFromResource("StartUp", "FasdDesktopUi.Resources.logo_F4SD_flip.ico");
                var iconOffline = NotifyerSupport.LoadSetFromResource("OverlayOffline", "FasdDesktopUi.Resources.StateOverlays.Offline", isoverlay: true);
                iconOffline?.CreateSizeMap(0.45f);

                NotifyerSupport.RegisterNotifyControl(notifyIcon);

                NotifyerSupport.SetNotifyIcon("StartUp", null, NotifyerSupport.enumIconAlignment.CenterCenter);

                // append version to tooltip text
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                notifyIcon.Text += " version " + fvi.ProductVersion;

                notifyIcon.Click += NotifyIcon_Click;

                // create a context menu only appears when you right click on the notifyIcon
                SetUpNotifyIconLanguageOption(); ;

                notifyIcon.ContextMenuStrip = new ContextMenuStrip() { Visible = true };
                notifyIcon.ContextMenuStrip.Items.Add(SetUpNotifyIconLanguageOption());
                notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("Menu.Options"), null, NotifyIconOptions_Click);

                M42OptionMenuItem = notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("M42Settings.SystemTray"), null, (object sender, EventArgs e) =>
                {
                    // search the current user info data
                    if (cFasdCockpitCommunicationBase.CockpitUserInfo == null)
                        return;

                    var settingPageView = App.Current.Windows
                            .OfType<M42SettingsPageView>()
                            .FirstOrDefault() ?? new M42SettingsPageView();

                    settingPageView.Show();
                });
                M42OptionMenuItem.Visible = false;

                notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("PhoneSettings.SystemTray"), null, (object sender, EventArgs e) =>
                {
                    var settingPageView = App.Current.Windows
                            .OfType<PhoneSettingsPage>()
                            .FirstOrDefault() ?? new PhoneSettingsPage();

                    settingPageView.Show();
                });

                notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("Menu.KeyBoardShortcuts"), null, (object sender, EventArgs e) =>
                {
                    var shortCutPageView = new ShortCutPageView();
                    shortCutPageView.Show();
                });

                notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("Menu.About"), null, NotifyIconAbout_Click);

                notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("Menu.Restart"), null, NotifyIconRestart_Click);
                notifyIcon.ContextMenuStrip.Items.Add(cMultiLanguageSupport.GetItem("Menu.Quit"), null, NotifyIconQuit_Click);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "InitializeNotifyIcon");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        private ToolStripItem SetUpNotifyIconLanguageOption()
        {
            try
            {
                var languageMenue = new ToolStripMenuItem()
                {
                    Text = cMultiLanguageSupport.GetItem("Menu.SelectLanguage")
                };

                List<string> supportedLanguages = cMultiLanguageSupport.GetSupportedLanguages();
                ToolStripMenuItem item = new ToolStripMenuItem();
                String menuText = cMultiLanguageSupport.GetItem("Menu.SelectLanguage.Default");
                item.Text = String.Format(menuText, cMultiLanguageSupport.GetOsDefault());
                item.Image = cMultiLanguageSupport.GetImage(".");
                item.Click += new EventHandler(ToolStripMenuLanguage_Click);
                if (UseOsLanguage)
                {
                    item.CheckState = System.Windows.Forms.CheckState.Checked;
                }
                languageMenue.DropDownItems.Add(item);

                foreach (var language in supportedLanguages)
                {
                    item = new ToolStripMenuItem()
                    {
                        Text = language,
                        Tag = language,
                        Image = cMultiLanguageSupport.GetImage(language)
                    };

                    item.Click += new EventHandler(ToolStripMenuLanguage_Click);
                    if (!UseOsLanguage && cMultiLanguageSupport.CurrentLanguage == language)
                    {
                        item.CheckState = System.Windows.Forms.CheckState.Checked;
                    }

                    languageMenue.DropDownItems.Add(item);
                }

                return languageMenue;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "SetUpNotifyIconLanguageOption");
            }

            return null;
        }

        private void ToolStripMenuLanguage_Click(object sender, System.EventArgs e)
        {
            String actLanguageSetting = cMultiLanguageSupport.CurrentLanguage;
            String selectedLanguage = null;

            // Remove or set alter selected language.
            if (sender is ToolStripMenuItem clickedMenuItem)
            {
                if (clickedMenuItem.OwnerItem is ToolStripMenuItem languageMenue)
                {
                    foreach (var languageMenuEntries in languageMenue.DropDownItems)
                    {
                        ((ToolStripMenuItem)languageMenuEntries).Checked = (languageMenuEntries == clickedMenuItem);
                    }
                }

                if (clickedMenuItem.Tag is string language && !String.IsNullOrWhiteSpace(language))
                {
                    selectedLanguage = language;
                }
            }

            UseOsLanguage = (selectedLanguage == null);

            cMultiLanguageSupport.CurrentLanguage = selectedLanguage;
            cFasdCockpitConfig.Instance.SelectedLanguage = selectedLanguage;
            cFasdCockpitConfig.Instance.Save("SelectedLanguage");

            if (actLanguageSetting == selectedLanguage) // user selected the same languge as set as language
                return;

            var result = CustomMessageBox.Show(
                cMultiLanguageSupport.GetItem("Menu.SelectLanguage.RestartDialog.Text"),
                cMultiLanguageSupport.GetItem("Menu.SelectLanguage.RestartDialog.Caption"),
                Level: enumHealthCardStateLevel.OK, HasYesNoButtons: true);

            if (result == true)
            {
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void NotifyIconOptions_Click(object sender, System.EventArgs e)
        {
            try
            {
                var settingPageView = App.Current.Windows
                            .OfType<SettingsPageView>()
                            .FirstOrDefault();

                if (settingPageView == null)
                    settingPageView = new SettingsPageView();

                if (settingPageView.IsVisible)
                {
                    settingPageView.Hide();
                }
                else
                {
                    settingPageView.Show();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "NotifyIconOptions_Click");
            }
        }

        private void NotifyIconAbout_Click(object sender, System.EventArgs e)
        {
            var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            CustomMessageBox.Show(
                $"{cMultiLanguageSupport.GetItem("Menu.TrademarkNotice")}",
                $"First Aid Service Desk ({fvi.ProductVersion})",
                Level: enumHealthCardStateLevel.OK);
        }

        private async void NotifyIconRestart_Click(object sender, System.EventArgs e)
        {
            try
            {
                var result = CustomMessageBox.Show(
                    cMultiLanguageSupport.GetItem("Menu.RestartDialog.Text"),
                    cMultiLanguageSupport.GetItem("Menu.RestartDialog.Caption"),
                    Level: enumHealthCardStateLevel.Warning, HasYesNoButtons: true);

                if (result == true)
                {
                    // Close old case as there should be no other page visible
                    if (cDataProviderBase.CurrentProvider != null)
                    {
                        await cDataProviderBase.CurrentProvider?.CloseCaseAsync();
                    }

                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "NotifyIconRestart_Click");
            }
        }

        private async void NotifyIconQuit_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Close old case as there should be no other page visible
                if (cDataProviderBase.CurrentProvider != null)
                {
                    await cDataProviderBase.CurrentProvider?.CloseCaseAsync();
                }

                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "NotifyIconQuit_Click");
            }
        }

        private async void Application_Exit(object sender, ExitEventArgs e)
        {
            //ensure that the session is closed when closing the application window
            var session = cFasdCockpitCommunicationBase.Instance.CloseUserSession(cFasdCockpitConfig.SessionId).ConfigureAwait(false);


            if (notifyIcon != null)
            {
                try
                {
                    notifyIcon.Visible = false;
                    notifyIcon.Dispose();

                    //if the starter server is still running, make sure it is stopped
                    cAppStartUp.Terminate();
                }
                catch { }
            }

            if (AppMutex != null)
            {
                try
                {
                    AppMutex.ReleaseMutex();
                }
                catch { }
                try
                {
                    AppMutex.Dispose();
                }
                catch { }
            }

            // Trying to STOP Phone Monitor
            try
            {
                DateTime start = DateTime.UtcNow;
                bool success = true;
                while ((DateTime.UtcNow - start).TotalSeconds < 6 && success)
                {
                    success = cF4sdPipeClient.Send("STOP", App.PhoneMonitorPipeName, 1000);
                }
            }
            catch { }

            await session;
        }
    }


    namespace Properties
    {
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
        internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
        {

            private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

            public static Settings Default
            {
                get
                {
                    return defaultInstance;
                }
            }

            [global::System.Configuration.UserScopedSettingAttribute()]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Configuration.DefaultSettingValueAttribute("1")]
            public double DetailsPageZoomFactor
            {
                get
                {
                    return ((double)(this["DetailsPageZoomFactor"]));
                }
                set
                {
                    this["DetailsPageZoomFactor"] = value;
                }
            }

            [global::System.Configuration.UserScopedSettingAttribute()]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Configuration.DefaultSettingValueAttribute("LightMode")]
            public global::FasdDesktopUi.Basics.Enums.enumAppColorMode DetailsPageColorMode
            {
                get
                {
                    return ((global::FasdDesktopUi.Basics.Enums.enumAppColorMode)(this["DetailsPageColorMode"]));
                }
                set
                {
                    this["DetailsPageColorMode"] = value;
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        internal class Resources
        {

            private static global::System.Resources.ResourceManager resourceMan;

            private static global::System.Globalization.CultureInfo resourceCulture;

            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal Resources()
            {
            }

            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager
            {
                get
                {
                    if ((resourceMan == null))
                    {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FasdDesktopUi.Properties.Resources", typeof(Resources).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }

            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture
            {
                get
                {
                    return resourceCulture;
                }
                set
                {
                    resourceCulture = value;
                }
            }
        }
    }
}
