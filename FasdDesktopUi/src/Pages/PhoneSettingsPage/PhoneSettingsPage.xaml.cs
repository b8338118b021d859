/*
 * Edits the PhoneSupport section of cFasdCockpitConfig in a window. OnInitialized copies the
 * stored values into five dependency properties, which the XAML checkboxes and text box bind
 * two-way, and fills the telephony line combo box from C4TapiHelper.Lines. Every change to those
 * properties runs UpdateEnableStatus, which recomputes which controls are enabled and what their
 * tooltips say. DialogButton_Click writes the values back and saves each key only when the pressed
 * button's Tag is true, closes the window, and then offers a restart. While visible, the window
 * raises the blur notification and hides an open SettingsPageView.
 */
using LORDALIX.Logging;
using LORDALIX.FASD.Base;
using LORDALIX.MultiLanguage;

using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.CustomMessageBox;
using FasdDesktopUi.Pages.SettingsPage;

using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using LORDALIX.F4SD.TAPI;

namespace FasdDesktopUi.Pages.PhoneSettingsPage
{
    /// <summary>
    /// Interaktionslogik für PhoneSettingsPage.xaml
    /// </summary>
    public partial class PhoneSettingsPage : Window, IBlurInvoker
    {
        /// <summary>
        /// All five properties share ValueChanged, so a change coming from the bound controls or
        /// from OnInitialized refreshes the enabled states and tooltips.
        /// </summary>
        public static readonly DependencyProperty IsPhoneSupportDisabledProperty = DependencyProperty.Register("IsPhoneSupportDisabled", typeof(bool), typeof(PhoneSettingsPage), new PropertyMetadata(false, new PropertyChangedCallback(ValueChanged)));
        public static readonly DependencyProperty IsNativeSwyxItPreferredProperty = DependencyProperty.Register("IsNativeSwyxItPreferred", typeof(bool), typeof(PhoneSettingsPage), new PropertyMetadata(false, new PropertyChangedCallback(ValueChanged)));
        public static readonly DependencyProperty UseTapi32BitProperty = DependencyProperty.Register("UseTapi32Bit", typeof(bool), typeof(PhoneSettingsPage), new PropertyMetadata(false, new PropertyChangedCallback(ValueChanged)));
        public static readonly DependencyProperty boolSignalOutgoingCallsProperty = DependencyProperty.Register("boolSignalOutgoingCalls", typeof(bool), typeof(PhoneSettingsPage), new PropertyMetadata(false, new PropertyChangedCallback(ValueChanged)));
        /// <summary>
        /// The prefix defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty strExternalCallPrefixProperty = DependencyProperty.Register("strExternalCallPrefix", typeof(string), typeof(PhoneSettingsPage), new PropertyMetadata("", new PropertyChangedCallback(ValueChanged)));

        /// <summary>
        /// WPF calls this only when the new value differs from the old one. Senders that are not
        /// this window type are ignored.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not PhoneSettingsPage page)
            {
                return;
            }

            page.UpdateEnableStatus();
        }

        public bool IsPhoneSupportDisabled
        {
            get { return (bool)GetValue(IsPhoneSupportDisabledProperty); }
            set { SetValue(IsPhoneSupportDisabledProperty, value); }
        }
        public bool IsNativeSwyxItPreferred
        {
            get { return (bool)GetValue(IsNativeSwyxItPreferredProperty); }
            set { SetValue(IsNativeSwyxItPreferredProperty, value); }
        }
        public bool UseTapi32Bit
        {
            get { return (bool)GetValue(UseTapi32BitProperty); }
            set { SetValue(UseTapi32BitProperty, value); }
        }
        public bool boolSignalOutgoingCalls
        {
            get { return (bool)GetValue(boolSignalOutgoingCallsProperty); }
            set { SetValue(boolSignalOutgoingCallsProperty, value); }
        }
        public string strExternalCallPrefix
        {
            get { return (string)GetValue(strExternalCallPrefixProperty); }
            set { SetValue(strExternalCallPrefixProperty, value); }
        }

        public PhoneSettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            try
            {
                // Each assignment that differs from the property's default fires ValueChanged, so
                // UpdateEnableStatus, and through it UpdateTapiLines, may already run here before
                // the explicit calls below.
                IsPhoneSupportDisabled = cFasdCockpitConfig.Instance.PhoneSupport.DisablePhoneSupport;
                IsNativeSwyxItPreferred = cFasdCockpitConfig.Instance.PhoneSupport.PreferSwyxitNative;
                UseTapi32Bit = cFasdCockpitConfig.Instance.PhoneSupport.UseTapi32Bit;
                boolSignalOutgoingCalls = cFasdCockpitConfig.Instance.PhoneSupport.SignalOutgoingCalls;
                strExternalCallPrefix = cFasdCockpitConfig.Instance.PhoneSupport.ExternalCallPrefix;
                UpdateTapiLines();
                UpdateEnableStatus();
                // This line is reached only if nothing above throws. Otherwise the exception is
                // logged and base.OnInitialized is not called.
                base.OnInitialized(e);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());
                UpdateEnableStatus();

                // Only the change to visible hides the settings window. Becoming hidden leaves it
                // as it is.
                if (e.NewValue is bool active && active)
                {
                    Application.Current.Windows.OfType<SettingsPageView>().FirstOrDefault()?.Hide();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Reports the window's current visibility as the blur state.
        /// </summary>
        public bool BlurInvoker_IsActive { get => IsVisible; }

        private void UpdateTapiLines()
        {
            try
            {
                // UpdateEnableStatus calls this on every property change, so an already filled
                // combo box is returned early and keeps the user's current selection.
                if (PreferredTapiLineComboBox.Items?.Count > 0)
                {
                    return;
                }

                var list = C4TapiHelper.Lines;

                if (list?.Count > 0)
                {
                    foreach (var line in list)
                    {
                        ComboBoxItem tmp = new ComboBoxItem { Content = line };

                        // Styles are chosen by comparing each line string with the list's first
                        // and last entries. For lines A, B, C, A gets ComboBoxFirstItem, C gets
                        // ComboBoxLastItem and B keeps the default style. A one-entry list gets
                        // ComboBoxSingleItem.
                        if (list?.First() == line && list?.Last() == line)
                        {
                            tmp.SetResourceReference(FrameworkElement.StyleProperty, "ComboBoxSingleItem");
                        }
                        else if (list?.First() == line)
                        {
                            tmp.SetResourceReference(FrameworkElement.StyleProperty, "ComboBoxFirstItem");
                        }
                        else if (list?.Last() == line)
                        {
                            tmp.SetResourceReference(FrameworkElement.StyleProperty, "ComboBoxLastItem");
                        }

                        PreferredTapiLineComboBox.Items.Add(tmp);
                    }
                }
                else
                {
                    PreferredTapiLineComboBox.IsEnabled = false;
                }

                // IndexOf yields -1 when the stored line is not among the current lines, and
                // SelectedIndex -1 leaves nothing selected.
                int selected = list.IndexOf(cFasdCockpitConfig.Instance.PhoneSupport.PreferedTapiLine);

                PreferredTapiLineComboBox.SelectedIndex = selected;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void UpdateEnableStatus()
        {
            try
            {
                // Ensures the combo box is filled before its state is set. After the first fill,
                // this call does nothing.
                UpdateTapiLines();

                // Tooltips and both checkboxes are reset first, then the rules below apply in
                // order, so a later rule overwrites an earlier tooltip. For example, with support
                // disabled and no lines, the combo box ends up with the NoLine tooltip.
                SwyxNativeCheck.ClearValue(ToolTipProperty);
                UseTapi32BitCheck.ClearValue(ToolTipProperty);
                PreferredTapiLineComboBox.ClearValue(ToolTipProperty);

                SwyxNativeCheck.IsEnabled = true;
                UseTapi32BitCheck.IsEnabled = true;
                // Preferring the native link disables the line choice. The phone-support and
                // no-line rules below can only disable it further.
                PreferredTapiLineComboBox.IsEnabled = !IsNativeSwyxItPreferred;

                if (IsNativeSwyxItPreferred)
                {
                    PreferredTapiLineComboBox.ToolTip = cMultiLanguageSupport.GetItem("PhoneSettings.Tapi.Disabled.SwyxItNativeEnabled");
                }

                if (IsPhoneSupportDisabled)
                {
                    SwyxNativeCheck.IsEnabled = false;
                    SwyxNativeCheck.ToolTip = cMultiLanguageSupport.GetItem("PhoneSettings.Tapi.Disabled.PhoneSupportDisabled");

                    UseTapi32BitCheck.IsEnabled = false;

                    PreferredTapiLineComboBox.IsEnabled = false;
                    PreferredTapiLineComboBox.ToolTip = cMultiLanguageSupport.GetItem("PhoneSettings.Tapi.Disabled.PhoneSupportDisabled");
                    UseTapi32BitCheck.ToolTip = cMultiLanguageSupport.GetItem("PhoneSettings.Tapi.Disabled.PhoneSupportDisabled");
                }

                // With a null Lines, the lifted comparison is false, so this block runs only for
                // an existing list with a count of zero.
                if (C4TapiHelper.Lines?.Count <= 0)
                {
                    UseTapi32BitCheck.IsEnabled = false;

                    PreferredTapiLineComboBox.IsEnabled = false;
                    PreferredTapiLineComboBox.ToolTip = cMultiLanguageSupport.GetItem("PhoneSettings.Tapi.Disabled.NoLine");
                    UseTapi32BitCheck.ToolTip = cMultiLanguageSupport.GetItem("PhoneSettings.Tapi.Disabled.NoLine");
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// The confirm and cancel icons share this handler, and the Tag set in XAML tells them
        /// apart: True saves, False only closes. Senders without a bool Tag are ignored.
        /// </summary>
        public void DialogButton_Click(object sender)
        {
            if (sender is not FrameworkElement element)
            {
                return;
            }

            if (element.Tag is not bool confirm)
            {
                return;
            }

            if (confirm)
            {
                cFasdCockpitConfig.Instance.PhoneSupport.DisablePhoneSupport = IsPhoneSupportDisabled;
                cFasdCockpitConfig.Instance.PhoneSupport.PreferSwyxitNative = IsNativeSwyxItPreferred;
                cFasdCockpitConfig.Instance.PhoneSupport.UseTapi32Bit = UseTapi32Bit;
                cFasdCockpitConfig.Instance.PhoneSupport.SignalOutgoingCalls = boolSignalOutgoingCalls;
                cFasdCockpitConfig.Instance.PhoneSupport.ExternalCallPrefix = ExternalCallPrefix.Text;


                // With no line selected, the stored PreferedTapiLine keeps its previous value,
                // though its key is still saved below.
                if (PreferredTapiLineComboBox.SelectedItem is ComboBoxItem selectedItem)
                {
                    cFasdCockpitConfig.Instance.PhoneSupport.PreferedTapiLine = selectedItem.Content?.ToString();
                }

                // Each key is saved by its section path, for example PhoneSupport\UseTapi32Bit.
                // Only these six keys are written.
                cFasdCockpitConfig.Instance.Save("PhoneSupport" + @"\" + "DisablePhoneSupport");
                cFasdCockpitConfig.Instance.Save("PhoneSupport" + @"\" + "PreferSwyxitNative");
                cFasdCockpitConfig.Instance.Save("PhoneSupport" + @"\" + "UseTapi32Bit");
                cFasdCockpitConfig.Instance.Save("PhoneSupport" + @"\" + "PreferedTapiLine");
                cFasdCockpitConfig.Instance.Save("PhoneSupport" + @"\" + "SignalOutgoingCalls");
                cFasdCockpitConfig.Instance.Save("PhoneSupport" + @"\" + "ExternalCallPrefix");
                
            }

            // Both buttons close the window. The restart prompt follows only on confirm.
            this.Close();
            if (confirm)
            {
                // Dispatcher.Invoke returns at the lambda's first await, so this method ends while
                // the prompt is still pending. After 300 ms, the message box appears on the UI
                // thread.
                Dispatcher.Invoke(async () =>
                {
                    await Task.Delay(300);
                    bool? result = CustomMessageBox.CustomMessageBox.Show(cMultiLanguageSupport.GetItem("PhoneSettings.RestartDialog.Text"),
                                                                          cMultiLanguageSupport.GetItem("PhoneSettings.RestartDialog.Caption"),
                                                                          enumHealthCardStateLevel.Info,
                                                                          null,
                                                                          true,
                                                                          false,
                                                                          false);

                    if (result == true)
                    {
                        // Only a true result starts a new process and then shuts down this WPF
                        // application. Any other answer, including null, leaves the application
                        // running.
                        System.Windows.Forms.Application.Restart();
                        Application.Current.Shutdown();
                    }
                });
            }
        }
        /// <summary>
        /// Mouse and touch both reach DialogButton_Click through the EventSetters in the button
        /// panel's style.
        /// </summary>
        private void DialogButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogButton_Click(sender);
        }

        private void DialogButton_TouchDown(object sender, TouchEventArgs e)
        {
            DialogButton_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// The close icon discards changes, with no save and no restart prompt.
        /// </summary>
        private void CloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }
    }
}
