/*
 * Backs the settings window: each public property reads its value from
 * cFasdCockpitConfig.Instance, and its setter writes the choice back and raises PropertyChanged so
 * the XAML bindings (sliders, text boxes, the check box, section visibility) refresh. Mouse and
 * touch handlers all funnel into one private *_Click method per control group, which parses the
 * sender's Tag and then sets a property, swaps theme resources or changes a language. Highlight
 * colour state lives in a dictionary that is loaded from JSON in the config when the window
 * initializes, toggled on click and saved back as JSON after every change. The window is hidden
 * rather than closed, so the same instance and its subscription to UiSettingsChanged stay in use
 * between showings.
 */
namespace FasdDesktopUi.Pages.SettingsPage
{
    using LORDALIX.Logging;
    using LORDALIX.MultiLanguage;
    using FasdDesktopUi.Basics.Enums;
    using FasdDesktopUi.Basics.Models;
    using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
    using FasdDesktopUi.Pages.DetailsPage;
    using FasdDesktopUi.Pages.SlimPage;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Represents settings page view <see cref="SettingsPageView"/> class.
    /// Implements <see cref="IBlurInvoker"/> and <see cref="INotifyPropertyChanged"/>.
    /// </summary>
    public partial class SettingsPageView : Window, IBlurInvoker, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Maps each highlight colour to whether it is currently shown (true) or hidden (false). It
        /// is built in Window_Initialized, before SetUpSettingsControls reads it, and every toggle
        /// re-serializes the whole map into the config. The handlers index it directly, so a colour
        /// missing from the stored JSON makes them throw; the exception is caught and logged.
        /// </summary>
        private Dictionary<enumHighlightColor, bool> highlightColorActivationStatus;

        #endregion

        /// <summary> Gets or sets the zoom details page in pecent. </summary>
        /// <value> The zoom details page in pecent. </value>
        public int ZoomDetailsPageInPecent
        {
            get { return cFasdCockpitConfig.Instance.DetailsPageZoom; }
            // The setter clamps the value before storing it, so the slider, the Apply button and
            // the Return key all end up with the same 50–250 range.
            set
            {
                // Example: 20 becomes 50, 300 becomes 250, and 120 passes through unchanged.
                if (value < 50)
                {
                    value = 50;
                }
                else if (value > 250)
                {
                    value = 250;
                }

                cFasdCockpitConfig.Instance.SetUiSettings(enumUiSettingType.DetailsPageZoom, value, true);
                // PropertyChanged is raised even when clamping leaves the stored value unchanged,
                // so bound controls re-read the getter and show the clamped number.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ZoomDetailsPageInPecent)));
            }
        }

        /// <summary> Gets or sets the zoom Slim page in pecent. </summary>
        /// <value> The zoom Slim page in pecent. </value>
        public int ZoomSlimPageInPercent
        {
            get { return cFasdCockpitConfig.Instance.SlimPageZoom; }
            // Same clamping and notification as ZoomDetailsPageInPecent, applied to the slim page
            // zoom.
            set
            {
                if (value < 50)
                {
                    value = 50;
                }
                else if (value > 250)
                {
                    value = 250;
                }

                cFasdCockpitConfig.Instance.SetUiSettings(enumUiSettingType.SlimPageZoom, value, true);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ZoomSlimPageInPercent)));
            }
        }

        /// <summary> Gets a value indicating whether Slim page is visibile. </summary>
        /// <value> <c> true </c> if Slim page visibile; otherwise, <c> false </c>. </value>
        public bool IsSlimPageVisibile
        {
            get
            {
                // Scans every open application window each time it is read; nothing is cached.
                // Bindings only re-read it when BlurInvoker_IsActiveChanged raises PropertyChanged
                // for this name.
                return Application.Current.Windows.OfType<SlimPageView>().Where(window => window.Visibility == Visibility.Visible).FirstOrDefault() != null;
            }
        }

        /// <summary> Gets a value indicating whether Details page is visibile. </summary>
        /// <value> <c> true </c> if Details page visibile; otherwise, <c> false </c>. </value>
        public bool IsDetailsPageVisibile
        {
            get
            {
                // Same live scan as IsSlimPageVisibile, looking for a visible DetailsPageView
                // instead.
                return Application.Current.Windows.OfType<DetailsPageView>().Where(window => window.Visibility == Visibility.Visible).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Gets or sets the position of small views.
        /// </summary>
        /// <value>
        /// The position of small views.
        /// </value>
        public int PositionOfSmallViews
        {
            get
            {
                return cFasdCockpitConfig.Instance.CockpitPreferences.SmallViewPosition;
            }
            // Index 0 means left and 2 means right, matching the Tags of the side text blocks and
            // the slider in the view, which snaps to 0 or 2 only.
            set
            {
                // The text block highlight is refreshed before the value is stored, so the side
                // labels follow the slider as it moves.
                this.UpdatePositionOfSmallViewTextBlock(value);
                cFasdCockpitConfig.Instance.SetUiSettings(enumUiSettingType.SmallViewPosition, value, true);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PositionOfSmallViews)));
            }
        }

        /// <summary> Gets or sets the position of the favourite bar. </summary>
        /// <value> The position of the favourite bar. </value>
        public int PositionOfFavouriteBar
        {
            get
            {
                return cFasdCockpitConfig.Instance.CockpitPreferences.FavouriteBarPosition;
            }
            // Index 0 is left, 1 is the middle and 2 is right; the slider here snaps in steps of
            // 1, so all three values can arrive from it.
            set
            {
                this.UpdatePositionOfFavouriteBarTextBlock(value);
                cFasdCockpitConfig.Instance.SetUiSettings(enumUiSettingType.FavouriteBarPosition, value, true);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PositionOfFavouriteBar)));
            }
        }

        /// <summary> Gets or sets a value indicating whether Slim view should be skipped. </summary>
        /// <value> <c> true </c> if Slim view should be skipped; otherwise, <c> false </c>. </value>
        public bool ShouldSkipSlimView
        {
            get
            {
                return cFasdCockpitConfig.Instance.CockpitPreferences.ShouldSkipSlimView;
            }
            set
            {
                // Unlike the zoom and position setters, this writes the preferences object
                // directly and saves only the named entry by its path.
                cFasdCockpitConfig.Instance.CockpitPreferences.ShouldSkipSlimView = value;
                cFasdCockpitConfig.Instance.Save("CockpitPreferences\\ShouldSkipSlimView");
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShouldSkipSlimView)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether blur invoker is active.
        /// </summary>
        /// <value> <c> true </c> if active; otherwise, <c> false </c>. </value>
        public bool BlurInvoker_IsActive
        {
            get
            {
                // The window counts as an active blur invoker exactly while it is visible, so
                // hiding it through the close button ends the blur state.
                return this.IsVisible;
            }
        }

        /// <summary>
        /// Creates a new instance of <see cref="SettingsPageView"/> class.
        /// </summary>
        public SettingsPageView()
        {
            // Loads the XAML and creates the named controls that the position methods below use.
            this.InitializeComponent();

            // The sliders give the initial values through their bindings, but the side labels are
            // only coloured by these calls, so they run once here for the stored positions.
            this.UpdatePositionOfSmallViewTextBlock(PositionOfSmallViews);
            this.UpdatePositionOfFavouriteBarTextBlock(PositionOfFavouriteBar);

            // Zoom changes made elsewhere reach this window through this subscription; the handler
            // stays attached for as long as the window exists.
            cFasdCockpitConfig.Instance.UiSettingsChanged += CockpitConfig_UiSettingsChanged;
        }

        /// <summary>
        /// Updates the position of favourite bar text block.
        /// </summary>
        /// <param name="positionIndex">Index of the position.</param>
        private void UpdatePositionOfFavouriteBarTextBlock(int positionIndex)
        {
            try
            {
                // Dispatcher.Invoke runs the change on the window's UI thread; when the caller is
                // already on that thread it runs at once.
                this.Dispatcher.Invoke(() =>
                {
                    // The slider background is cleared first because only the middle position (1)
                    // colours it; the cases for 0 and 2 then leave it unset.
                    this.FavouritePositionSlider.ClearValue(Control.BackgroundProperty);
                    // The chosen side is marked with the Color.FunctionMarker resource and the
                    // other side is cleared; for the middle position both labels are cleared and
                    // the slider is marked instead.
                    switch (positionIndex)
                    {
                        // Any other index returns with the slider background cleared and both
                        // labels left as they were.
                        default:
                            break;

                        case 0:
                            this.FavouritePositionLeftTextBlock.SetResourceReference(TextBlock.ForegroundProperty, "Color.FunctionMarker");
                            this.FavouritePositionRightTextBlock.ClearValue(TextBlock.ForegroundProperty);
                            break;

                        case 1:
                            this.FavouritePositionLeftTextBlock.ClearValue(TextBlock.ForegroundProperty);
                            this.FavouritePositionRightTextBlock.ClearValue(TextBlock.ForegroundProperty);
                            this.FavouritePositionSlider.SetResourceReference(Control.BackgroundProperty, "Color.FunctionMarker");
                            break;

                        case 2:
                            this.FavouritePositionRightTextBlock.SetResourceReference(TextBlock.ForegroundProperty, "Color.FunctionMarker");
                            this.FavouritePositionLeftTextBlock.ClearValue(TextBlock.ForegroundProperty);
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Updates the position of small view text block.
        /// </summary>
        /// <param name="positionIndex">Index of the position.</param>
        private void UpdatePositionOfSmallViewTextBlock(int positionIndex)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Only 0 and 2 have cases; any other index leaves both labels as they were.
                    // The small view slider snaps to 0 or 2 only.
                    switch (positionIndex)
                    {
                        case 0:
                            this.SmallViewLeftTextBlock.SetResourceReference(TextBlock.ForegroundProperty, "Color.FunctionMarker");
                            this.SmallViewRightTextBlock.ClearValue(TextBlock.ForegroundProperty);
                            break;

                        case 2:
                            this.SmallViewRightTextBlock.SetResourceReference(TextBlock.ForegroundProperty, "Color.FunctionMarker");
                            this.SmallViewLeftTextBlock.ClearValue(TextBlock.ForegroundProperty);
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Cockpits the configuration UI settings changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CockpitConfig_UiSettingsChanged(object sender, EventArgs e)
        {
            // Sending the config values back through the setters clamps them and raises
            // PropertyChanged, which updates the zoom text boxes and sliders when the zoom was
            // changed outside this window.
            this.ZoomDetailsPageInPecent = cFasdCockpitConfig.Instance.DetailsPageZoom;
            this.ZoomSlimPageInPercent = cFasdCockpitConfig.Instance.SlimPageZoom;
        }

        /// <summary>
        /// Sets up settings controls.
        /// </summary>
        public void SetUpSettingsControls()
        {
            try
            {
                // The stored colour mode is applied again, which also refreshes the icons and the
                // merged theme dictionary.
                enumAppColorMode appColorMode = cFasdCockpitConfig.Instance.DetailsPageColorMode;
                this.SelectAppColorMode(appColorMode);

                // The cast to Border holds because HighlightColorStack contains only the four
                // colour Borders.
                foreach (Border border in this.HighlightColorStack.Children)
                {
                    // Clicking twice brings the visibility flag back to its stored value, and each
                    // click rewrites the HighlightColor resource and repaints the border. Example
                    // for a colour stored as true: the first call sets Transparent.Custom and
                    // flips it to false, and the second sets Color.Blue and flips it back to true,
                    // so the resource and border end up matching the stored state. Each call also
                    // saves the config, so every colour is saved twice.
                    this.HighlightColorBorder_Click(border);
                    this.HighlightColorBorder_Click(border);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        #region Event handlers

        /// <summary> Event queue for all listeners interested in PropertyChanged events. </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> Occurs when the window is initialized. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                // An empty or null config value means nothing has been saved yet, so all four
                // colours start visible; otherwise the saved JSON map is used as stored.
                this.highlightColorActivationStatus = string.IsNullOrEmpty(cFasdCockpitConfig.Instance.HighlightColorVisibility) is true ?
                                                      new Dictionary<enumHighlightColor, bool>()
                                                      {
                                                           [enumHighlightColor.blue] = true,
                                                           [enumHighlightColor.green] = true,
                                                           [enumHighlightColor.orange] = true,
                                                           [enumHighlightColor.red] = true,
                                                      } :
                                                       JsonConvert.DeserializeObject<Dictionary<enumHighlightColor, bool>>(cFasdCockpitConfig.Instance.HighlightColorVisibility);

                // In the designer the map is still built, but SetUpSettingsControls, which touches
                // application resources and saves the config, is skipped.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                this.SetUpSettingsControls();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Blurs the invoker is active changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Tells the bindings to re-read both visibility checks so each zoom section only
                // shows when its page is open at the moment the window appears or hides.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSlimPageVisibile)));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDetailsPageVisibile)));

                // Passes this window to BlurInvoker each time its visibility changes.
                BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());

                // Only when this window becomes visible is the PhoneSettingsPage hidden, so the
                // two settings windows are never shown together from this side.
                if (e.NewValue is bool isVisibale && isVisibale is true)
                {
                    Application.Current.Windows.OfType<PhoneSettingsPage.PhoneSettingsPage>().FirstOrDefault()?.Hide();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        #region Mouse Click and Mouse Up events

        /// <summary>
        /// Close button click.
        /// </summary>
        private void CloseButton_Click()
        {
            // Hide keeps the instance alive for reuse; the change raises IsVisibleChanged and so
            // runs BlurInvoker_IsActiveChanged.
            this.Hide();
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click();
        }

        /// <summary> Occurs when a touch is continuing. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }

        /// <summary>
        /// Flag click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void Flag_Click(object sender)
        {
            // Anything that is not a FrameworkElement has no Tag to read, so it is ignored.
            if (!(sender is FrameworkElement flagButton))
            {
                return;
            }

            // The Tag holds the language code, such as "de" or "en" on the flag Borders in the
            // view.
            string languageTag = flagButton.Tag?.ToString();
            string lastLanguage = cMultiLanguageSupport.CurrentLanguage;
            // The language is set and saved before the comparison, so clicking the current flag
            // still writes the same value to the config.
            cMultiLanguageSupport.CurrentLanguage = languageTag;

            cFasdCockpitConfig.Instance.SelectedLanguage = languageTag;
            cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.SelectedLanguage));

            // Example: if the current language is "de" and the "de" flag is clicked, the method
            // returns here with no restart prompt.
            if (lastLanguage == languageTag)
            {
                return;
            }

            // The dialog result is a nullable bool; only an explicit true restarts the
            // application. Otherwise the new language is saved but the app keeps running without a
            // restart.
            if (CustomMessageBox.CustomMessageBox.Show(cMultiLanguageSupport.GetItem("Menu.SelectLanguage.RestartDialog.Text"), cMultiLanguageSupport.GetItem("Menu.SelectLanguage.RestartDialog.Caption"), LORDALIX.FASD.Base.enumHealthCardStateLevel.Yellow, this, true, false, false) == true)
            {
                // The Windows Forms Restart starts a new instance of the process, and the WPF
                // Shutdown that follows then ends this one.
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            }
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void Flag_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Flag_Click(sender);
        }

        /// <summary> Occurs when a touch is continuing. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void Flag_TouchDown(object sender, TouchEventArgs e)
        {
            this.Flag_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Selects the application color mode.
        /// </summary>
        /// <param name="appColorMode">The application color mode.</param>
        private void SelectAppColorMode(enumAppColorMode appColorMode)
        {
            try
            {
                string resourcePath = string.Empty;
                // Each mode swaps the icon variants so they contrast with the theme, and gives the
                // chosen mode's icon the Color.Menu.Icon.Hover colour.
                switch (appColorMode)
                {
                    default:
                        this.LightModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.LightModeIconBlack;
                        this.DarkModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.DarkModeIconBlack;
                        this.LightModeIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon.Hover");
                        break;

                    case enumAppColorMode.DarkMode:
                        this.LightModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.LightModeIconWhite;
                        this.LightModeIcon.ClearValue(AdaptableIcon.PrimaryIconColorProperty);
                        this.DarkModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.DarkModeIconWhite;
                        this.DarkModeIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon.Hover");
                        resourcePath = "ResourceDictionaries\\DarkModeResources.xaml";
                        break;

                    case enumAppColorMode.LightMode:
                        this.LightModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.LightModeIconBlack;
                        this.LightModeIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon.Hover");
                        this.DarkModeIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.DarkModeIconBlack;
                        this.DarkModeIcon.ClearValue(AdaptableIcon.PrimaryIconColorProperty);
                        resourcePath = "ResourceDictionaries\\LightModeResources.xaml";
                        break;
                }

                // The mode is stored and saved before the resources are swapped.
                cFasdCockpitConfig.Instance.DetailsPageColorMode = appColorMode;
                cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.DetailsPageColorMode));
                // The new theme dictionary is inserted at index 0, which pushes the previous one
                // to index 1, and the next line removes it. Inserting first means the list never
                // lacks a theme dictionary, and index 0 stays the slot for the theme.
                Application.Current.Resources.MergedDictionaries.Insert(0, new ResourceDictionary() { Source = new Uri(resourcePath, UriKind.Relative) });
                Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries[1]);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Color mode icon click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void ColorModeIcon_Click(object sender)
        {
            try
            {
                // Tags are lower-cased, so "DarkMode" and "darkmode" both match; any other Tag is
                // ignored. A sender with no Tag throws here, and the exception is logged.
                switch ((sender as FrameworkElement).Tag.ToString().ToLower())
                {
                    case "darkmode":
                        this.SelectAppColorMode(enumAppColorMode.DarkMode);
                        break;

                    case "lightmode":
                        this.SelectAppColorMode(enumAppColorMode.LightMode);
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void ColorModeIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.ColorModeIcon_Click(sender);
        }

        /// <summary> Occurs when a touch is continuing. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void ColorModeIcon_TouchDown(object sender, TouchEventArgs e)
        {
            this.ColorModeIcon_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Sets the color of the highlight.
        /// </summary>
        /// <param name="selectedColor">The selected highlight color.</param>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        private void SetHighlightColor(enumHighlightColor selectedColor, bool isActive)
        {
            try
            {
                // selectedBorder starts as a new, unattached Border, so a colour with no case
                // below ends up styling a Border that is not shown.
                Border selectedBorder = new Border();
                string color = string.Empty;
                switch (selectedColor)
                {
                    case enumHighlightColor.blue:
                        selectedBorder = this.HighlightBlue;
                        color = "Color.Blue";
                        break;

                    case enumHighlightColor.green:
                        selectedBorder = this.HighlightGreen;
                        color = "Color.Green";
                        break;

                    case enumHighlightColor.orange:
                        selectedBorder = this.HighlightOrange;
                        color = "Color.Orange";
                        break;

                    case enumHighlightColor.red:
                        selectedBorder = this.HighlightRed;
                        color = "Color.Red";
                        break;
                }

                // The brush is cleared before the resource reference is set again, so the active
                // and inactive paths always start from the same point.
                selectedBorder.ClearValue(Control.BorderBrushProperty);
                // Active colours get a filled circle in their own colour with a Color.Menu.Icon
                // outline. Inactive ones get an outline in the colour with a transparent fill.
                if (isActive is true)
                {
                    selectedBorder.SetResourceReference(Control.BorderBrushProperty, "Color.Menu.Icon");
                    selectedBorder.SetResourceReference(Control.BackgroundProperty, color);
                }
                else
                {
                    selectedBorder.SetResourceReference(Control.BorderBrushProperty, color);
                    selectedBorder.Background = Brushes.Transparent;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Hightlights the color border mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void HightlightColorBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Hovering shows the opposite of the stored state as a preview of what a click
                // would do. The map itself is not changed here.
                switch ((sender as FrameworkElement).Tag.ToString().ToLower())
                {
                    case "blue":
                        // Example: blue is stored as true, so the hover draws it as inactive,
                        // which is an outline only.
                        this.SetHighlightColor(enumHighlightColor.blue, !this.highlightColorActivationStatus[enumHighlightColor.blue]);
                        break;

                    case "green":
                        this.SetHighlightColor(enumHighlightColor.green, !this.highlightColorActivationStatus[enumHighlightColor.green]);
                        break;

                    case "orange":
                        this.SetHighlightColor(enumHighlightColor.orange, !this.highlightColorActivationStatus[enumHighlightColor.orange]);
                        break;

                    case "red":
                        this.SetHighlightColor(enumHighlightColor.red, !this.highlightColorActivationStatus[enumHighlightColor.red]);
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Hightlights the color border mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void HightlightColorBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving the circle redraws it from the stored state, which undoes the preview
                // from MouseEnter.
                switch ((sender as FrameworkElement).Tag.ToString().ToLower())
                {
                    case "blue":
                        this.SetHighlightColor(enumHighlightColor.blue, this.highlightColorActivationStatus[enumHighlightColor.blue]);
                        break;

                    case "green":
                        this.SetHighlightColor(enumHighlightColor.green, this.highlightColorActivationStatus[enumHighlightColor.green]);
                        break;

                    case "orange":
                        this.SetHighlightColor(enumHighlightColor.orange, this.highlightColorActivationStatus[enumHighlightColor.orange]);
                        break;

                    case "red":
                        this.SetHighlightColor(enumHighlightColor.red, this.highlightColorActivationStatus[enumHighlightColor.red]);
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Highlights the color border click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void HighlightColorBorder_Click(object sender)
        {
            try
            {
                // A Tag outside the four colours leaves selectedColor at none, and the lookup
                // further down then throws unless the map has that key; the exception is logged.
                enumHighlightColor selectedColor = enumHighlightColor.none;
                switch ((sender as Border).Tag.ToString().ToLower())
                {
                    case "blue":
                        selectedColor = enumHighlightColor.blue;
                        // The flag is read before it is flipped: true means the colour is visible
                        // now, so the click hides it by pointing the application-wide resource at
                        // Transparent.Custom.
                        if (this.highlightColorActivationStatus[selectedColor] is true)
                        {
                            Application.Current.Resources["HighlightColor.Blue"] = this.FindResource("Transparent.Custom");
                        }
                        else
                        {
                            // A hidden colour is shown again by copying the window's Color.Blue
                            // resource into the application-wide HighlightColor.Blue key.
                            Application.Current.Resources["HighlightColor.Blue"] = this.FindResource("Color.Blue");
                        }

                        break;

                    case "green":
                        selectedColor = enumHighlightColor.green;
                        if (this.highlightColorActivationStatus[selectedColor] is true)
                        {
                            Application.Current.Resources["HighlightColor.Green"] = this.FindResource("Transparent.Custom");
                        }
                        else
                        {
                            Application.Current.Resources["HighlightColor.Green"] = this.FindResource("Color.Green");
                        }

                        break;

                    case "orange":
                        selectedColor = enumHighlightColor.orange;
                        if (this.highlightColorActivationStatus[selectedColor] is true)
                        {
                            Application.Current.Resources["HighlightColor.Orange"] = this.FindResource("Transparent.Custom");
                        }
                        else
                        {
                            Application.Current.Resources["HighlightColor.Orange"] = this.FindResource("Color.Orange");
                        }

                        break;

                    case "red":
                        selectedColor = enumHighlightColor.red;
                        if (this.highlightColorActivationStatus[selectedColor] is true)
                        {
                            Application.Current.Resources["HighlightColor.Red"] = this.FindResource("Transparent.Custom");
                        }
                        else
                        {
                            Application.Current.Resources["HighlightColor.Red"] = this.FindResource("Color.Red");
                        }

                        break;
                }

                // The state is flipped only after the resource has been changed from the old
                // value, so the branch above always acts on the state from before the click.
                this.highlightColorActivationStatus[selectedColor] = !this.highlightColorActivationStatus[selectedColor];
                // The whole map is saved on every toggle, keyed by the enum names, in the form
                // that Window_Initialized reads back.
                string serializedStatus = JsonConvert.SerializeObject(this.highlightColorActivationStatus, Formatting.Indented);
                cFasdCockpitConfig.Instance.HighlightColorVisibility = serializedStatus;
                cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.HighlightColorVisibility));
                // The border is redrawn from the new state, overwriting any hover preview still
                // shown while the pointer is over it.
                this.SetHighlightColor(selectedColor, this.highlightColorActivationStatus[selectedColor]);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void HighlightColorBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.HighlightColorBorder_Click(sender);
        }

        /// <summary>
        /// Occurs when a touch is continuing.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event information.</param>
        private void HighlightColorBorder_TouchDown(object sender, TouchEventArgs e)
        {
            this.HighlightColorBorder_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Small view text block Click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void SmallViewTextBlock_Click(object sender)
        {
            try
            {
                // A Tag that is not a number is skipped silently; the Left and Right text blocks
                // carry "0" and "2".
                if (sender is FrameworkElement element &&
                    int.TryParse(element.Tag.ToString(), out int index))
                {
                    // Going through the property updates the labels, saves the value and moves the
                    // bound slider as well.
                    this.PositionOfSmallViews = index;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary> Occurs when a touch is continuing. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void SmallViewTextBlock_TouchDown(object sender, TouchEventArgs e)
        {
            this.SmallViewTextBlock_Click(sender);
            e.Handled = true;
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void SmallViewTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SmallViewTextBlock_Click(sender);
        }

        /// <summary>
        /// Favourites the position text block click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void FavouritePositionTextBlock_Click(object sender)
        {
            try
            {
                // Same parsing as SmallViewTextBlock_Click, but it sets the favourite bar
                // position, whose setter can also mark the middle.
                if (sender is FrameworkElement element &&
                    int.TryParse(element.Tag.ToString(), out int index))
                {
                    this.PositionOfFavouriteBar = index;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary> Occurs when a touch is continuing. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void FavouritePositionTextBlock_TouchDown(object sender, TouchEventArgs e)
        {
            this.FavouritePositionTextBlock_Click(sender);
            e.Handled = true;
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void FavouritePositionTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.FavouritePositionTextBlock_Click(sender);
        }

        #endregion

        #region Used for the Apply button in the SettingsPageView.xaml

        /// <summary>
        /// Scales the value text box text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void ScaleValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only do the update if the sender TextBox has the Focus (so actual input by a User)
                if (!(sender is FrameworkElement scaleTextBox) || scaleTextBox.IsFocused is false)
                {
                    return;
                }

                // Both zoom text boxes share this handler, and the update below checks both of
                // them.
                this.UpdateApplyButtonVisibility();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Updates the apply button visibility.
        /// </summary>
        private void UpdateApplyButtonVisibility()
        {
            try
            {
                // A button whose field is still null is skipped, so this can run before the named
                // elements exist.
                if (this.ApplySlimPageZoomButton != null)
                {
                    bool slimViewButtonShouldBeVisible = false;
                    // The Apply button shows only for a whole number from 50 to 250 that differs
                    // from the current zoom. Example: with the zoom at 100, typing 120 shows it,
                    // while 100, 300 or "abc" collapse it.
                    if (int.TryParse(this.SlimPageScaleValueTextBox.Text, out int slimViewResult) && slimViewResult >= 50 && slimViewResult <= 250)
                    {
                        slimViewButtonShouldBeVisible = slimViewResult != this.ZoomSlimPageInPercent;
                    }

                    this.ApplySlimPageZoomButton.Visibility = slimViewButtonShouldBeVisible ? Visibility.Visible : Visibility.Collapsed;
                }

                if (this.ApplyDetailsPageZoomButton != null)
                {
                    bool detailViewButtonShouldBeVisible = false;
                    // The details page box is named ScaleValueTextBox, and it is checked the same
                    // way against ZoomDetailsPageInPecent.
                    if (int.TryParse(this.ScaleValueTextBox.Text, out int detailResult) && detailResult >= 50 && detailResult <= 250)
                    {
                        detailViewButtonShouldBeVisible = detailResult != this.ZoomDetailsPageInPecent;
                    }

                    this.ApplyDetailsPageZoomButton.Visibility = detailViewButtonShouldBeVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Applies the zoom button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void ApplyZoomButton_Click(object sender)
        {
            try
            {
                if (!(sender is FrameworkElement applyZoomButton))
                {
                    return;
                }

                // The button's Tag picks which text box is read: "SlimPageZoom" or
                // "DetailsPageZoom". Any other Tag applies nothing but still refreshes the
                // buttons.
                switch (applyZoomButton.Tag as string)
                {
                    case "SlimPageZoom":
                        // Text that does not parse is ignored. A parsed value goes through the
                        // clamping setter, so a value outside 50–250 is still stored as 50 or 250.
                        if (int.TryParse(this.SlimPageScaleValueTextBox.Text, out int slimValue))
                        {
                            this.ZoomSlimPageInPercent = slimValue;
                        }
                        break;
                    
                    case "DetailsPageZoom":
                        if (int.TryParse(this.ScaleValueTextBox.Text, out int detailValue))
                        {
                            this.ZoomDetailsPageInPecent = detailValue;
                        }
                        break;
                }

                // After a value is applied it equals the current zoom, so the refresh collapses
                // that button.
                this.UpdateApplyButtonVisibility();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }
        }

        /// <summary> Occurs when the mouse button is released. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void ApplyZoomButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ApplyZoomButton_Click(sender);
        }

        /// <summary> Occurs when a touch is continuing. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> Event information. </param>
        private void ApplyZoomButton_TouchDown(object sender, TouchEventArgs e)
        {
            this.ApplyZoomButton_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Handles the key down of the settings window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void SettingsWindow_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Return applies both text boxes at once, even when a zoom section is collapsed,
                // without the range check the Apply buttons use; the setters clamp instead.
                if (e.Key == Key.Return)
                {
                    // Example: typing 300 and pressing Return stores 250, and the PropertyChanged
                    // from the setter lets the bindings show the clamped value.
                    if (int.TryParse(this.ScaleValueTextBox.Text, out int result))
                    {
                        this.ZoomDetailsPageInPecent = result;
                    }

                    if (int.TryParse(this.SlimPageScaleValueTextBox.Text, out int result1))
                    {
                        this.ZoomSlimPageInPercent = result1;
                    }

                    // The button visibility is recomputed afterwards, so it matches the values
                    // that were just stored.
                    this.UpdateApplyButtonVisibility();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.ERROR);
            }

        }
        #endregion

        #endregion
    }
}
