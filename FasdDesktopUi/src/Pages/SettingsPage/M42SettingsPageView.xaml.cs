/*
 * Shows the sign-in currently in effect and the Windows account that passthrough would use, then
 * fills the controls from the stored M42Config. The radio-button handlers keep the fields
 * authenticationControl and authenticationMethod in step with the checked buttons, and set the
 * IsMethodBlurred and IsMethodAuto flags that the markup binds to. Confirming saves the control
 * mode, validates the chosen method against the server, stores changed credentials encoded through
 * PrivateSecurePassword, and may offer a restart. The forms option counts as valid only if the
 * separate forms dialog succeeded earlier in this same window instance, which formsAuthenticated
 * records.
 */
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Pages.M42AuthenticationPage;
using FasdDesktopUi.Pages.CustomMessageBox;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LORDALIX.FASD.Cockpit.Communication;
using System.ComponentModel;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using System.Reflection;
using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Pages.SettingsPage
{
    public partial class M42SettingsPageView : Window, FasdDesktopUi.Basics.Models.IBlurInvoker, INotifyPropertyChanged
    {
        /// <summary>
        /// Mirrors the checked logon-method radio button. It is written by logonMethodChanged and
        /// read by ConfirmButton_Click to choose which validation to run.
        /// </summary>
        private enumM42AuthenticationMethod authenticationMethod;
        /// <summary>
        /// Mirrors the checked logon-active radio button. LogonActiveChanged writes it, and
        /// ConfirmButton_Click saves it before any validation runs.
        /// </summary>
        private enumM42AuthenticationControl authenticationControl;
        /// <summary>
        /// Set only after the forms dialog returns true. The forms branch of ConfirmButton_Click
        /// relies on it alone and makes no server call of its own.
        /// </summary>
        private bool formsAuthenticated;
        /// <summary>
        /// True while DoFormsAuthentication hides and re-shows this window, so that the visibility
        /// handler neither reloads the controls nor hides the other settings window.
        /// </summary>
        private bool IsTemporaryDisabled;

        /// <summary>
        /// The markup binds the method border's IsEnabled to IsNotMethodBlurred, so when this is
        /// true the whole method section is disabled.
        /// </summary>
        private bool _isMethodBlurred;     // logic is reversed for non-blurred state
        public bool IsNotMethodBlurred => !_isMethodBlurred;
        public bool IsMethodBlurred
        {
            get => _isMethodBlurred;
            set
            {
                // The equality check stops redundant notifications when LogonActiveChanged assigns
                // the same value again.
                if (value != _isMethodBlurred)
                {
                    _isMethodBlurred = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsMethodBlurred)));
                    // The negated property is also raised because the binding listens to
                    // IsNotMethodBlurred, not to IsMethodBlurred.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNotMethodBlurred)));
                }
            }
        }
        /// <summary>
        /// When true, the markup disables the Basic, Token and Forms radio buttons through
        /// IsNotMethodAuto, leaving only Passthrough selectable.
        /// </summary>
        private bool _isMethodAuto;     // logic is reversed for non-auto state
        public bool IsNotMethodAuto => !_isMethodAuto;
        public bool IsMethodAuto
        {
            get => _isMethodAuto;
            set
            {
                if (value != _isMethodAuto)
                {
                    _isMethodAuto = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsMethodAuto)));
                    // Raised for the negated name as well, since the three radio buttons bind to
                    // IsNotMethodAuto.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNotMethodAuto)));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public M42SettingsPageView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Wired to IsVisibleChanged. It notifies blur subscribers on every show and hide, and does
        /// extra work only when the window becomes visible.
        /// </summary>
        public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // inform subscribers
                Basics.Models.BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());

                if (e.NewValue is bool b && b)
                {
                    // Skipped while the forms dialog is in progress, so that re-showing this
                    // window keeps the user's pending choices instead of resetting them from
                    // config.
                    if (!IsTemporaryDisabled)
                    {
                        var settingsPageView = Application.Current.Windows.OfType<SettingsPageView>().FirstOrDefault();
                        settingsPageView?.Hide();

                        // On the first show the window is not yet loaded, so the Loaded handler
                        // does the initial fill. Later shows refill from config here.
                        if (IsLoaded)
                        {
                            InitializeControlValues();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Error);
            }
        }
        public bool BlurInvoker_IsActive => IsVisible;
        /// <summary>
        /// Expects the sender's Tag to hold a bool. Any other Tag, or a sender that is not a
        /// FrameworkElement, is ignored and the window stays open.
        /// </summary>
        public void DialogButton_Click(object sender)
        {
            var senderElement = sender as FrameworkElement;
            if (senderElement == null)
                return;
            if (!(senderElement.Tag is bool restart))
                return;
            Close();
            if (restart)
            {
                // The async lambda returns at its first await, so Invoke gets back a Task that is
                // not awaited. The restart question appears about 300 ms later, after this window
                // has closed.
                Dispatcher.Invoke<System.Threading.Tasks.Task>(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(300);
                    bool? dialogResult = FasdDesktopUi.Pages.CustomMessageBox.CustomMessageBox.Show(LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.ChangedInfoDialog.Text"), LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.RestartDialog.Caption"), LORDALIX.FASD.Base.enumHealthCardStateLevel.Ok, null, true, false, false);
                    if (dialogResult == true)
                    {
                        // Starts a new instance through Windows Forms, and the following WPF
                        // Shutdown ends the current one.
                        System.Windows.Forms.Application.Restart();
                        System.Windows.Application.Current.Shutdown();
                    }
                });
            }
        }

        private void CloseButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        private void CloseButton_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            Close();
            e.Handled = true;
        }
        /// <summary>
        /// Async void, so any exception is caught and logged here, because nothing awaits this
        /// handler.
        /// </summary>
        private async void M42SettingsWindows_Loaded(object sender, RoutedEventArgs e)
        {
            MethodBase CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // Update header text
                var m42Name = cCockpitConfiguration.Instance?.m42ServerConfiguration?.DisplayName;
                // The header keeps its markup text unless a display name is configured. The
                // localized text is used as a format string with the name as {0}.
                if (!string.IsNullOrEmpty(m42Name))
                {
                    string headerText = LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.Header");
                    headerText = string.Format(headerText, m42Name);
                    txtHeader.Text = headerText;
                }

                // see who's actually logged in
                var seemsUser = await cFasdCockpitCommunicationBase.Instance.GetAdditionalUserInfo(enumAdditionalAuthentication.M42);
                // A null result means no valid sign-in is known, and the invalid-user text is
                // shown instead of the name and expiry.
                if (seemsUser != null)
                {
                    string lang = LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.LogonMethod.CurrentUserValid");
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(LORDALIX.MultiLanguage.cMultiLanguageSupport.CurrentLanguage);
                    // The expiry is converted to local time and formatted with the culture of the
                    // current UI language, not with the thread culture.
                    string validUntil = seemsUser.ValidUntil.ToLocalTime().ToString(ci);
                    lang = string.Format(lang, seemsUser.Name, validUntil);
                    txtCurrentUser.Text = lang;
                }
                else
                {
                    txtCurrentUser.Text = LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.LogonMethod.CurrentUserInvalid");
                }

                // see who would be logged in through Windows
                string name;
                string account;
                // Both fields are read under the shared lock so that name and account come from
                // the same user-info snapshot.
                lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                {
                    name = cFasdCockpitCommunicationBase.CockpitUserInfo?.Name;
                    account = cFasdCockpitCommunicationBase.CockpitUserInfo?.AdAccount;
                }
                string windowsAccount = null;
                // Builds the passthrough label from whatever is present. For example, name "N"
                // with account "A" gives "N(A)", name only gives "N", account only gives "A", and
                // neither leaves the label unchanged.
                if (string.IsNullOrEmpty(name))
                {
                    // either a null or an empty string - not discernable from each other
                    if (!string.IsNullOrEmpty(account))
                    {
                        windowsAccount = account;
                    }
                }
                else // 'name' is not empty
                {
                    if (string.IsNullOrEmpty(account))
                    {
                        windowsAccount = name;
                    }
                    else
                    {
                        windowsAccount = $"{name}({account})";
                    }
                }
                if (windowsAccount != null)
                {
                    windowsAccount = string.Format(LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.LogonMethod.PassthoughUser"), windowsAccount);
                    labelPassthough.Text = windowsAccount;
                }
                // Clears any error left from a previous confirm before the controls are refilled.
                txtAuthenticationError.Visibility = Visibility.Hidden;
                InitializeControlValues();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }
        /// <summary>
        /// Loads stored values into the controls. It is called on load and on every later show, so
        /// edits that were never confirmed are discarded each time the window reappears.
        /// </summary>
        private void InitializeControlValues()
        {
            BasicUserName.Text = cFasdCockpitConfig.Instance?.M42Config?.BasicUser ?? "";
            // Stored secrets are encoded, so they are decoded for display. A null result becomes
            // an empty string so the password boxes never receive null.
            var pwInDb = Basics.PrivateSecurePassword.Instance.Decode(cFasdCockpitConfig.Instance?.M42Config.BasicPassword) ?? "";
            pwBoxPasswordBasicShow.Password = pwInDb;
            pwInDb = Basics.PrivateSecurePassword.Instance.Decode(cFasdCockpitConfig.Instance?.M42Config.ApiToken) ?? "";
            pwBoxPasswordTokenShow.Password = pwInDb;
            // The plain-text boxes are filled directly because the sync handlers copy only into a
            // box that is currently hidden.
            txtBoxPasswordBasicShow.Text = pwBoxPasswordBasicShow?.Password;
            txtBoxPasswordTokenShow.Text = pwBoxPasswordTokenShow?.Password;

            // set default values
            switch (cFasdCockpitConfig.Instance?.M42Config?.Control)
            {
                // A missing config or any other value falls through to Auto.
                case enumM42AuthenticationControl.never:
                    radioButtonLogonActiveNo.IsChecked = true;
                    break;
                case enumM42AuthenticationControl.always:
                    radioButtonLogonActiveYes.IsChecked = true;
                    break;
                default:
                    radioButtonLogonActiveAuto.IsChecked = true;
                    break;
            }

            // The field is set from config first because setting IsChecked on an already checked
            // radio button raises no Checked event, so logonMethodChanged would not run.
            this.authenticationMethod = cFasdCockpitConfig.Instance?.M42Config?.Method ?? default(enumM42AuthenticationMethod);

            switch (cFasdCockpitConfig.Instance?.M42Config?.Method)
            {
                case enumM42AuthenticationMethod.basic:
                    radioButtonLogonMethodBasic.IsChecked = true;
                    break;
                case enumM42AuthenticationMethod.token:
                    radioButtonLogonMethodToken.IsChecked = true;
                    break;
                case enumM42AuthenticationMethod.forms:
                    radioButtonLogonMethodForms.IsChecked = true;
                    break;
                // Passthrough and any unrecognised or missing method both select the Passthrough
                // button.
                default:        // also passthrough
                    radioButtonLogonMethodPassthrough.IsChecked = true;
                    break;
            }
            // Called explicitly for the same reason as above: Checked does not fire if the active
            // button was already checked. In Auto mode this also overrides the stored method with
            // passthrough.
            LogonActiveChanged();
        }
        /// <summary>
        /// Derives authenticationMethod from whichever method button is checked and shows only that
        /// method's input block. With none checked, it falls back to passthrough with every block
        /// collapsed.
        /// </summary>
        private void logonMethodChanged()
        {
            if (radioButtonLogonMethodBasic.IsChecked == true)
            {
                authenticationMethod = enumM42AuthenticationMethod.basic;
                additionalBlockLogonMethodBasic.Visibility = Visibility.Visible;
                additionalBlockLogonMethodToken.Visibility = Visibility.Collapsed;
                additionalBlockLogonMethodForms.Visibility = Visibility.Collapsed;
            }
            else if (radioButtonLogonMethodToken.IsChecked == true)
            {
                authenticationMethod = enumM42AuthenticationMethod.token;
                additionalBlockLogonMethodBasic.Visibility = Visibility.Collapsed;
                additionalBlockLogonMethodToken.Visibility = Visibility.Visible;
                additionalBlockLogonMethodForms.Visibility = Visibility.Collapsed;
            }
            else if (radioButtonLogonMethodForms.IsChecked == true)
            {
                authenticationMethod = enumM42AuthenticationMethod.forms;
                additionalBlockLogonMethodBasic.Visibility = Visibility.Collapsed;
                additionalBlockLogonMethodToken.Visibility = Visibility.Collapsed;
                additionalBlockLogonMethodForms.Visibility = Visibility.Visible;
            }
            else
            {
                authenticationMethod = enumM42AuthenticationMethod.passthrough;
                additionalBlockLogonMethodBasic.Visibility = Visibility.Collapsed;
                additionalBlockLogonMethodToken.Visibility = Visibility.Collapsed;
                additionalBlockLogonMethodForms.Visibility = Visibility.Collapsed;
            }
        }
        private void radioButtonLogonMethod_Checked(object sender, RoutedEventArgs e)
        {
            logonMethodChanged();
        }
        /// <summary>
        /// Maps the active-mode buttons to authenticationControl and the two binding flags. No
        /// disables the method section, Yes enables every method, and Auto allows passthrough only.
        /// </summary>
        private void LogonActiveChanged()
        {
            if (radioButtonLogonActiveNo.IsChecked == true)
            {
                authenticationControl = enumM42AuthenticationControl.never;
                IsMethodBlurred = true;
                IsMethodAuto = false;
            }
            else if (radioButtonLogonActiveYes.IsChecked == true)
            {
                authenticationControl = enumM42AuthenticationControl.always;
                IsMethodBlurred = false;
                IsMethodAuto = false;
            }
            else
            {
                authenticationControl = enumM42AuthenticationControl.auto;
                IsMethodBlurred = false;
                IsMethodAuto = true;
                // Checking Passthrough raises its Checked event, which runs logonMethodChanged and
                // sets authenticationMethod to passthrough.
                radioButtonLogonMethodPassthrough.IsChecked = true;
            }
        }
        private void radioButtonLogonActive_Checked(object sender, RoutedEventArgs e)
        {
            LogonActiveChanged();
        }
        /// <summary>
        /// Starts at double.MaxValue so that the first SizeChanged always applies.
        /// </summary>
        private double borderWidth = double.MaxValue;   // fake max size
        /// <summary>
        /// Shared by the bordered sections. The input blocks get the smallest width seen so far, so
        /// they wrap instead of widening the window sized to its content. For example, widths 300,
        /// 280 and 320 give MaxWidth 300, then 280, and the 320 is ignored.
        /// </summary>
        private void borderLogon_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double newSize = e.NewSize.Width;
            if (newSize < borderWidth)
            {
                borderWidth = newSize;
                additionalBlockLogonMethodBasic.MaxWidth = newSize;
                additionalBlockLogonMethodForms.MaxWidth = newSize;
                additionalBlockLogonMethodToken.MaxWidth = newSize;
            }
        }
        /// <summary>
        /// Each password has a masked and a plain box, and only the hidden one is updated from the
        /// visible one. The copy therefore fires the hidden box's change handler, but that handler
        /// does not write back, because its own target is visible.
        /// </summary>
        private void pwBoxPasswordBasicShow_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (txtBoxPasswordBasicShow != null && txtBoxPasswordBasicShow.Visibility != Visibility.Visible)
            {
                txtBoxPasswordBasicShow.Text = pwBoxPasswordBasicShow?.Password;
            }
        }

        private void txtBoxPasswordBasicShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (pwBoxPasswordBasicShow != null && pwBoxPasswordBasicShow.Visibility != Visibility.Visible)
            {
                pwBoxPasswordBasicShow.Password = txtBoxPasswordBasicShow?.Text;
            }
        }

        private void pwBoxPasswordTokenShow_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (txtBoxPasswordTokenShow != null && txtBoxPasswordTokenShow.Visibility != Visibility.Visible)
            {
                txtBoxPasswordTokenShow.Text = pwBoxPasswordTokenShow?.Password;
            }
        }
        private void pwBoxPasswordTokenHide_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (pwBoxPasswordTokenShow != null && pwBoxPasswordTokenShow.Visibility != Visibility.Visible)
            {
                pwBoxPasswordTokenShow.Password = txtBoxPasswordTokenShow?.Text;
            }
        }

        /// <summary>
        /// The Tag on each eye icon selects which pair to toggle. The On tags reveal plain text and
        /// the Off tags mask it again. The sync handlers have already kept the hidden box current,
        /// so no copy is needed here.
        /// </summary>
        private void iconPasswordShow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var senderElement = sender as FrameworkElement;
            if (senderElement == null)
                return;
            // Tag is set on all four icons in the markup. An unknown value matches no case and
            // changes nothing.
            string mode = senderElement.Tag.ToString();
            switch (mode)
            {
                case "PwBasicOn":   // currently hidden, show plain text
                    iconPasswordBasicHide.Visibility = Visibility.Visible;
                    iconPasswordBasicShow.Visibility = Visibility.Collapsed;
                    txtBoxPasswordBasicShow.Visibility = Visibility.Visible;
                    pwBoxPasswordBasicShow.Visibility = Visibility.Collapsed;
                    break;
                case "PwBasicOff":  // currently shown, hide
                    iconPasswordBasicShow.Visibility = Visibility.Visible;
                    iconPasswordBasicHide.Visibility = Visibility.Collapsed;
                    pwBoxPasswordBasicShow.Visibility = Visibility.Visible;
                    txtBoxPasswordBasicShow.Visibility = Visibility.Collapsed;
                    break;
                case "TokenOn":
                    iconTokenHide.Visibility = Visibility.Visible;
                    iconTokenShow.Visibility = Visibility.Collapsed;
                    txtBoxPasswordTokenShow.Visibility = Visibility.Visible;
                    pwBoxPasswordTokenShow.Visibility = Visibility.Collapsed;
                    break;
                case "TokenOff":
                    iconTokenShow.Visibility = Visibility.Visible;
                    iconTokenHide.Visibility = Visibility.Collapsed;
                    pwBoxPasswordTokenShow.Visibility = Visibility.Visible;
                    txtBoxPasswordTokenShow.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        /// <summary>
        /// MouseDown reacts to any mouse button, not only the left one.
        /// </summary>
        private void ConfirmButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ConfirmButton_Click(sender);
        }
        private void ConfirmButton_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ConfirmButton_Click(sender);
            e.Handled = true;
        }


        /// <summary>
        /// Async void, so exceptions are caught and logged here. The window is disabled during the
        /// server calls, so it cannot be confirmed twice at once.
        /// </summary>
        private async void ConfirmButton_Click(object sender)
        {
            MethodBase CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                IsEnabled = false;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // store control
                cFasdCockpitConfig.Instance.M42Config.Control = authenticationControl;
                // The control mode is saved before any validation, so it persists even if
                // validation then fails. The setting key is the path "M42Config\Control".
                cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.M42Config) + "\\" + nameof(cFasdCockpitConfig.Instance.M42Config.Control));
                // special case - if we close, we're done already
                if (authenticationControl == enumM42AuthenticationControl.never)
                {
                    Close();
                    return;
                }

                bool isAuthenticated = false;
                bool HasChanged = false;

                // Switching method alone counts as a change. Each branch then adds its own
                // credential comparison.
                HasChanged = HasChanged || (authenticationMethod != cFasdCockpitConfig.Instance.M42Config.Method);
                switch (authenticationMethod)
                {
                    case enumM42AuthenticationMethod.passthrough:
                        {
                            // With passthrough, a successful check is accepted whether or not
                            // the method differs from the stored one.
                            var seemsUser = await cFasdCockpitCommunicationBase.Instance.M42.ValidateLogonPassthrough();
                            if (seemsUser?.Token != null)
                            {
                                isAuthenticated = true;
                            }
                        }
                        break;
                    case enumM42AuthenticationMethod.basic:
                        {
                            var user = BasicUserName.Text;
                            var password = pwBoxPasswordBasicShow.Password;
                            // Credentials are validated before anything is stored. A result
                            // without a Token leaves isAuthenticated false.
                            var seemsUser = await cFasdCockpitCommunicationBase.Instance.M42.ValidateLogonBasic(user, password);
                            if (seemsUser?.Token != null)
                            {
                                HasChanged = HasChanged || (user != cFasdCockpitConfig.Instance.M42Config.BasicUser);
                                // The stored password is compared in decoded form. If neither user
                                // nor password nor method changed, nothing is saved, but the
                                // valid logon is still accepted.
                                HasChanged = HasChanged || (Basics.PrivateSecurePassword.Instance.Decode(cFasdCockpitConfig.Instance.M42Config.BasicPassword) != password);
                                isAuthenticated = true;
                                // store password
                                if (HasChanged)
                                {
                                    cFasdCockpitConfig.Instance.M42Config.BasicUser = user;
                                    // The password is encoded before it reaches config, and user
                                    // and password are saved as two separate keys.
                                    cFasdCockpitConfig.Instance.M42Config.BasicPassword = Basics.PrivateSecurePassword.Instance.Encode(password);
                                    cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.M42Config) + "\\" + nameof(cFasdCockpitConfig.Instance.M42Config.BasicUser));
                                    cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.M42Config) + "\\" + nameof(cFasdCockpitConfig.Instance.M42Config.BasicPassword));
                                }
                            }
                        }
                        break;
                    case enumM42AuthenticationMethod.token:
                        {
                            var token = pwBoxPasswordTokenShow.Password;
                            var seemsUser = await cFasdCockpitCommunicationBase.Instance.M42.ValidateLogonToken(token);
                            if (seemsUser?.Token != null)
                            {
                                // Same rule as basic: the token is saved only when it or the
                                // method differs from what is stored, but a valid token is
                                // always accepted.
                                HasChanged = HasChanged || (Basics.PrivateSecurePassword.Instance.Decode(cFasdCockpitConfig.Instance.M42Config.ApiToken) != token);
                                isAuthenticated = true;
                                // store token
                                if (HasChanged)
                                {
                                    cFasdCockpitConfig.Instance.M42Config.ApiToken = Basics.PrivateSecurePassword.Instance.Encode(token);
                                    cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.M42Config) + "\\" + nameof(cFasdCockpitConfig.Instance.M42Config.ApiToken));
                                }
                            }
                        }
                        break;
                    case enumM42AuthenticationMethod.forms:
                        {
                            // No server call is made here. Success depends only on an earlier
                            // successful run of the forms dialog in this window.
                            if (formsAuthenticated)
                            {
                                isAuthenticated = true;
                            }
                        }
                        break;
                }
                if (isAuthenticated)
                {
                    // store configuration
                    cFasdCockpitConfig.Instance.M42Config.Method = authenticationMethod;

                    cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.M42Config) + "\\" + nameof(cFasdCockpitConfig.Instance.M42Config.Method));
                    txtAuthenticationError.Visibility = Visibility.Hidden;
                    if (HasChanged)
                    {
                        // Not awaited. The restart question appears about 100 ms later, after
                        // Close below has run.
                        Dispatcher.Invoke<System.Threading.Tasks.Task>(async () =>
                        {
                            await System.Threading.Tasks.Task.Delay(100);
                            bool? dialogResult = FasdDesktopUi.Pages.CustomMessageBox.CustomMessageBox.Show(LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.ChangedInfoDialog.Text"), LORDALIX.MultiLanguage.cMultiLanguageSupport.GetItem("M42Settings.RestartDialog.Caption"), LORDALIX.FASD.Base.enumHealthCardStateLevel.Ok, null, true, false, false);
                            if (dialogResult == true)
                            {
                                System.Windows.Forms.Application.Restart();
                                System.Windows.Application.Current.Shutdown();
                            }
                        });
                    }
                    Close();
                }
                else // not authenticated
                {
                    // The window stays open so the user can correct the input and confirm again.
                    txtAuthenticationError.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                // Runs even after Close, so the wait cursor is always cleared and IsEnabled
                // restored.
                System.Windows.Input.Mouse.OverrideCursor = null;
                IsEnabled = true;
                cLogManager.LogMethodEnd(CM);
            }
        }
        /// <summary>
        /// Hides this window while the modal forms dialog runs. The early return when no cockpit
        /// user info exists still passes through finally, which makes the window visible again.
        /// </summary>
        private void DoFormsAuthentication_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MethodBase CM = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                if (cFasdCockpitCommunicationBase.CockpitUserInfo == null)
                    return;
                // Set before the visibility changes so that the visibility handler skips its
                // reload while this window is hidden and shown again.
                IsTemporaryDisabled = true;
                Visibility = Visibility.Collapsed;
                // The dialog is constructed with false, and only a dialog result of true marks
                // forms as authenticated. Cancelling leaves formsAuthenticated unchanged.
                var dlg = new F4sdM42FormsAuthentication(false);
                if (dlg.ShowDialog() == true)
                {
                    formsAuthenticated = true;
                    // hide possible invalid message
                    txtAuthenticationError.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                // Shown again before the flag is cleared, so the visibility handler still sees
                // IsTemporaryDisabled as true while the window reappears.
                Visibility = Visibility.Visible;
                IsTemporaryDisabled = false;
                cLogManager.LogMethodEnd(CM);
            }
        }
    }
}
