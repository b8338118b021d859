/*
 * Lets the user pick a light or dark theme, view a zoom factor and switch four highlight colours
 * on or off, saving the theme and colour choices to cFasdCockpitConfig. On Initialized the colour
 * on/off map is read from saved JSON, or defaults to all on. SetUpSettingsControls then applies
 * the saved theme, redraws each colour circle and sets the slider. A theme change replaces the
 * first merged dictionary of the application resources, so DynamicResource references recolour. A
 * colour toggle flips the map, sets the application-wide HighlightColor resource to the colour or
 * to transparent, saves the map and redraws the circle.
 */
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageSettings.xaml
    /// </summary>
    public partial class DetailsPageSettings : UserControl
    {
        /// <summary>
        /// Maps each highlight colour to whether it is active. Every lookup uses the indexer, so a
        /// colour missing from the saved JSON throws KeyNotFoundException in the handlers below,
        /// and their catch blocks log it. The map must be filled before SetUpSettingsControls runs.
        /// </summary>
        Dictionary<enumHighlightColor, bool> highlightColorActivationStatus;

        public DetailsPageSettings()
        {
            InitializeComponent();
        }

        //############################### Methods ####################################
        #region Methods

        public void SetUpSettingsControls()
        {
            try
            {
                // Applying the saved mode also writes it back to the config and swaps the theme
                // dictionary.
                var appColorMode = cFasdCockpitConfig.Instance.DetailsPageColorMode;
                SelectAppColorMode(appColorMode);

                foreach (Border highlightColorBorder in HighlightColorStack.Children as UIElementCollection)
                {
                    // Two clicks return each map entry to its saved value, but on the way they set
                    // the HighlightColor resource and redraw the circle to match. For example,
                    // blue saved as true is first set transparent and false, then set to
                    // Color.Blue and true again. Each click also saves the map, so this loop
                    // writes the config eight times.
                    HighlightColorBorder_Click(highlightColorBorder);
                    HighlightColorBorder_Click(highlightColorBorder);
                }

                // Zoom is stored as a percentage, so 125 becomes 1.25, which the bound text box
                // shows as 125 percent through P0. The slider coerces values outside 0.5 to 2 into
                // that range.
                SizeSlider.Value = (double)cFasdCockpitConfig.Instance.DetailsPageZoom / 100;
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        #endregion
        //############################### Events ####################################
        #region Events

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            try
            {
                // A null or empty setting activates all four colours; otherwise the saved JSON,
                // keyed by colour name, is read back.
                highlightColorActivationStatus = String.IsNullOrEmpty(cFasdCockpitConfig.Instance.HighlightColorVisibility) ?
                    new Dictionary<enumHighlightColor, bool>() { { enumHighlightColor.blue, true }, { enumHighlightColor.green, true }, { enumHighlightColor.orange, true }, { enumHighlightColor.red, true } } :
                    JsonConvert.DeserializeObject<Dictionary<enumHighlightColor, bool>>(cFasdCockpitConfig.Instance.HighlightColorVisibility);
                // In the designer the saved settings are not applied, so the preview does not
                // change the config or the application resources.
                if (DesignerProperties.GetIsInDesignMode(this)) return;
                SetUpSettingsControls();
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        private void CloseButton_Click()
        {
            // Collapsing the control hides the whole panel; nothing is reset or saved here.
            SettingsUserControl.Visibility = Visibility.Collapsed;
        }

        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click();
        }

        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }

        /// <summary>
        /// Gives the chosen mode's icon its coloured variant and the hover colour, resets the other
        /// icon, saves the mode and loads the matching resource dictionary.
        /// </summary>
        private void SelectAppColorMode(enumAppColorMode appColorMode)
        {
            try
            {
                String appColorModeSource = "";
                switch (appColorMode)
                {
                    case enumAppColorMode.DarkMode:
                        LightModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.SunColoredFlat;
                        LightModeIcon.ClearValue(FasdDesktopUi.Basics.UserControls.AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty);
                        DarkModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.MoonColoredFlat;
                        DarkModeIcon.SetResourceReference(FasdDesktopUi.Basics.UserControls.AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon.Hover");
                        appColorModeSource = @"ResourceDictionaries\DarkModeResources.xaml";
                        break;
                    case enumAppColorMode.LightMode:
                        LightModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.SunFlat;
                        LightModeIcon.SetResourceReference(FasdDesktopUi.Basics.UserControls.AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon.Hover");
                        DarkModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.MoonFlat;
                        DarkModeIcon.ClearValue(FasdDesktopUi.Basics.UserControls.AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty);
                        appColorModeSource = @"ResourceDictionaries\LightModeResources.xaml";
                        break;
                    // An unknown mode shows both plain icons with the light icon highlighted, and
                    // leaves the dictionary source unset.
                    default:
                        LightModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.SunFlat;
                        DarkModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.MoonFlat;
                        LightModeIcon.SetResourceReference(FasdDesktopUi.Basics.UserControls.AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon.Hover");
                        break;
                }

                // The mode is saved before the dictionaries are swapped, so it is kept even if
                // loading the dictionary throws.
                cFasdCockpitConfig.Instance.DetailsPageColorMode = appColorMode;
                cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.DetailsPageColorMode));

                // The new theme is inserted at index 0 before the old one is removed, so its keys
                // stay resolvable throughout; the old theme, now at index 1, is then removed. This
                // relies on the current theme always sitting first in MergedDictionaries, or a
                // different dictionary would be dropped.
                Application.Current.Resources.MergedDictionaries.Insert(0, new ResourceDictionary() { Source = new Uri($@"{appColorModeSource}", UriKind.Relative) });
                Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries[1]);
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        private void ColorModeIcon_Click(object sender)
        {
            try
            {
                if (sender is FrameworkElement _sender)
                {
                    // Tags are compared in lower case, so "LightMode" matches "lightmode". A null
                    // Tag throws and is logged, and any other tag does nothing.
                    switch (_sender.Tag.ToString().ToLower())
                    {
                        case "darkmode":
                            SelectAppColorMode(enumAppColorMode.DarkMode);
                            break;
                        case "lightmode":
                            SelectAppColorMode(enumAppColorMode.LightMode);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        private void ColorModeIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ColorModeIcon_Click(sender);
        }

        private void ColorModeIcon_TouchDown(object sender, TouchEventArgs e)
        {
            ColorModeIcon_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Draws one colour circle. Active means filled with the colour and ringed in the menu icon
        /// colour; inactive means a ring in the colour around a transparent fill. Resource
        /// references keep both in step with theme swaps.
        /// </summary>
        private void SetHighlightColor(enumHighlightColor selectedColor, bool isActive)
        {
            try
            {
                // For a colour outside the four cases the styling goes to this unattached Border,
                // so nothing on screen changes.
                Border highlightColorBorder = new Border();
                String selectedColorResourceKey = "";
                switch (selectedColor)
                {
                    case enumHighlightColor.blue:
                        highlightColorBorder = HighlightBlue;
                        selectedColorResourceKey = @"Color.Blue";
                        break;
                    case enumHighlightColor.green:
                        highlightColorBorder = HighlightGreen;
                        selectedColorResourceKey = @"Color.Green";
                        break;
                    case enumHighlightColor.orange:
                        highlightColorBorder = HighlightOrange;
                        selectedColorResourceKey = @"Color.Orange";
                        break;
                    case enumHighlightColor.red:
                        highlightColorBorder = HighlightRed;
                        selectedColorResourceKey = @"Color.Red";
                        break;
                    default:
                        break;
                }

                highlightColorBorder.ClearValue(Border.BorderBrushProperty);
                if (isActive)
                {
                    highlightColorBorder.SetResourceReference(Border.BorderBrushProperty, "Color.Menu.Icon");
                    highlightColorBorder.SetResourceReference(Border.BackgroundProperty, selectedColorResourceKey);
                }
                else
                {
                    highlightColorBorder.SetResourceReference(Border.BorderBrushProperty, selectedColorResourceKey);
                    highlightColorBorder.Background = Brushes.Transparent;
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Hovering previews the opposite of the current state, so an active blue circle shows as
        /// an empty blue ring until the pointer leaves.
        /// </summary>
        private void HightlightColorBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is FrameworkElement _sender)
                {
                    switch (_sender.Tag.ToString().ToLower())
                    {
                        case "blue":
                            SetHighlightColor(enumHighlightColor.blue, !highlightColorActivationStatus[enumHighlightColor.blue]);
                            break;
                        case "green":
                            SetHighlightColor(enumHighlightColor.green, !highlightColorActivationStatus[enumHighlightColor.green]);
                            break;
                        case "orange":
                            SetHighlightColor(enumHighlightColor.orange, !highlightColorActivationStatus[enumHighlightColor.orange]);
                            break;
                        case "red":
                            SetHighlightColor(enumHighlightColor.red, !highlightColorActivationStatus[enumHighlightColor.red]);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Leaving restores the drawing of the state held in the map.
        /// </summary>
        private void HightlightColorBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is FrameworkElement _sender)
                {
                    switch (_sender.Tag.ToString().ToLower())
                    {
                        case "blue":
                            SetHighlightColor(enumHighlightColor.blue, highlightColorActivationStatus[enumHighlightColor.blue]);
                            break;
                        case "green":
                            SetHighlightColor(enumHighlightColor.green, highlightColorActivationStatus[enumHighlightColor.green]);
                            break;
                        case "orange":
                            SetHighlightColor(enumHighlightColor.orange, highlightColorActivationStatus[enumHighlightColor.orange]);
                            break;
                        case "red":
                            SetHighlightColor(enumHighlightColor.red, highlightColorActivationStatus[enumHighlightColor.red]);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Toggles one colour. The HighlightColor application resource becomes transparent when the
        /// colour was active and the colour's brush when it was not. The map entry is then flipped,
        /// saved as JSON and the circle redrawn in its new state.
        /// </summary>
        private void HighlightColorBorder_Click(object sender)
        {
            try
            {
                // An unknown tag leaves none here, and the map lookup below throws unless the map
                // holds that key; the catch logs it.
                enumHighlightColor selectedColor = enumHighlightColor.none;
                if (sender is FrameworkElement _sender)
                {
                    switch (_sender.Tag.ToString().ToLower())
                    {
                        case "blue":
                            selectedColor = enumHighlightColor.blue;
                            // The current state decides the new value. The theme's colour brush is
                            // found by FindResource, which searches from this control upward and
                            // throws if the key is absent.
                            if (highlightColorActivationStatus[selectedColor])
                                Application.Current.Resources[@"HighlightColor.Blue"] = Brushes.Transparent;
                            else
                                Application.Current.Resources[@"HighlightColor.Blue"] = FindResource(@"Color.Blue");
                            break;
                        case "green":
                            selectedColor = enumHighlightColor.green;
                            if (highlightColorActivationStatus[selectedColor])
                                Application.Current.Resources[@"HighlightColor.Green"] = Brushes.Transparent;
                            else
                                Application.Current.Resources[@"HighlightColor.Green"] = FindResource(@"Color.Green");
                            break;
                        case "orange":
                            selectedColor = enumHighlightColor.orange;
                            if (highlightColorActivationStatus[selectedColor])
                                Application.Current.Resources[@"HighlightColor.Orange"] = Brushes.Transparent;
                            else
                                Application.Current.Resources[@"HighlightColor.Orange"] = FindResource(@"Color.Orange");
                            break;
                        case "red":
                            selectedColor = enumHighlightColor.red;
                            if (highlightColorActivationStatus[selectedColor])
                                Application.Current.Resources[@"HighlightColor.Red"] = Brushes.Transparent;
                            else
                                Application.Current.Resources[@"HighlightColor.Red"] = FindResource(@"Color.Red");
                            break;
                        default:
                            break;
                    }

                    highlightColorActivationStatus[selectedColor] = !highlightColorActivationStatus[selectedColor];
                    // Newtonsoft writes enum keys by name, giving indented JSON such as {"blue":
                    // false, "green": true, ...}, the same form that is read back on Initialized.
                    String serializedObject = JsonConvert.SerializeObject(highlightColorActivationStatus, Formatting.Indented);
                    cFasdCockpitConfig.Instance.HighlightColorVisibility = serializedObject;
                    cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.HighlightColorVisibility));

                    // Redrawing after the flip shows the real new state even while the pointer is
                    // still over the circle.
                    SetHighlightColor(selectedColor, highlightColorActivationStatus[selectedColor]);
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// A release of any mouse button toggles the colour.
        /// </summary>
        private void HighlightColorBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            HighlightColorBorder_Click(sender);
        }

        private void HighlightColorBorder_TouchDown(object sender, TouchEventArgs e)
        {
            HighlightColorBorder_Click(sender);
            e.Handled = true;
        }

        #endregion
    }
}
