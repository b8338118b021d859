/*
 * Builds a foldable list of editors, one row per entry of AdjustableParameters, and records each
 * row's current choice in ParameterValues. Assigning AdjustableParameters runs a rebuild that
 * clears old rows and values, adds a switch, number box or drop-down for each parameter by its
 * type, then measures the stack and pins the border to that height. Folding and unfolding animate
 * the border's Height between 0 and that stored height. ToggleIsActive either rebuilds and enables
 * the rows or folds and disables them. After each rebuild the parent and index are reported for
 * focus handling.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using MaterialIcons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for AdjustableParameterSection.xaml
    /// </summary>
    public partial class AdjustableParameterSection : UserControl, Models.IFocusInvoker
    {
        /// <summary>
        /// Natural height of the rows, measured at the end of each rebuild and used as the target
        /// when unfolding; it stays 0 until the first rebuild.
        /// </summary>
        private double parameterBorderHeight = 0;

        /// <summary>
        /// Set after a rebuild only when the parent is a Panel; it is -1 if this control is not
        /// among that panel's children.
        /// </summary>
        public int? ParentIndex { get; private set; } = null;

        public UIElement ParentElement { get; private set; } = null;

        public Dictionary<string, cAdjustableParameter> AdjustableParameters
        {
            get
            {
                return (Dictionary<string, cAdjustableParameter>)GetValue(AdjustableParametersProperty);
            }
            set
            {
                SetValue(AdjustableParametersProperty, value);
            }
        }
        /// <summary>
        /// The default is an empty dictionary, so the callback runs only when a different
        /// dictionary is assigned; adding to or removing from the current dictionary does not
        /// rebuild the rows.
        /// </summary>
        public readonly static DependencyProperty AdjustableParametersProperty = DependencyProperty.Register("AdjustableParameters",
            typeof(Dictionary<string, cAdjustableParameter>),
            typeof(AdjustableParameterSection),
            new PropertyMetadata(new Dictionary<string, cAdjustableParameter>(), new PropertyChangedCallback(AdjustableParametersChanged)));

        private static void AdjustableParametersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as AdjustableParameterSection;
            if(instance == null) { return; }

            instance.UpdateAdjustableParameters();
        }

        /// <summary>
        /// Keyed by the parameter object, not by its string key. A switch stores "-" plus
        /// ParameterName or an empty string, a number box stores a number, and a drop-down stores
        /// the selected item's Tag. Types without an editor stay null.
        /// </summary>
        public Dictionary<cAdjustableParameter, dynamic> ParameterValues { get; set; } = new Dictionary<cAdjustableParameter, dynamic>();

        public AdjustableParameterSection()
        {
            InitializeComponent();
        }

        private void UpdateIFocusInvokerValues()
        {
            try
            {
                // Parent is the logical parent, so the result is null until the control has been
                // placed in a tree.
                var value = Parent as UIElement;
                if (value != null)
                {
                    ParentElement = value;
                    if (value is Panel)
                    {
                        if (value is Panel panel)
                        {
                            ParentIndex = panel.Children.IndexOf(this);
                        }
                    }
                }
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        private void UpdateAdjustableParameters()
        {
            try
            {
                ParameterStack.Children.Clear();
                ParameterValues.Clear();
                // Passing null removes any running or held fold animation, so the local Height set
                // next takes effect again.
                ParameterBorder.BeginAnimation(FrameworkElement.HeightProperty, null);
                // NaN lets the border size to its content, so the measurement below gets the full
                // height of the new rows.
                ParameterBorder.Height = double.NaN;
                if (AdjustableParameters == null) { return; }

                foreach (var keyValuePair in AdjustableParameters)
                {
                    try
                    {
                        // Guards against one parameter object listed under two keys, which would
                        // otherwise make Add throw.
                        if (!ParameterValues.ContainsKey(keyValuePair.Value))
                        {
                            ParameterValues.Add(keyValuePair.Value, null);
                        }
                        // A parameter of any other type gets no row but keeps its null entry in
                        // ParameterValues.
                        switch (keyValuePair.Value)
                        {
                            case cAdjustableParameterBoolean boolean:
                                AddBooleanParameter(keyValuePair.Key, boolean);
                                break;
                            case cAdjustableParameterNumerical numerical:
                                AddNumericalParameter(keyValuePair.Key, numerical);
                                break;
                            case cAdjustableParameterDropDown dropDown:
                                AddDropDownParameter(keyValuePair.Key, dropDown);
                                break;
                        }
                    }
                    catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
                }
                // Measuring with unlimited space gives the rows' natural height whatever the
                // parent allows. Pinning Height to it gives the animations a fixed number to start
                // from or return to; for example, rows needing 90 make Height 90 and unfolding
                // animates back to 90.
                ParameterBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                parameterBorderHeight = ParameterBorder.DesiredSize.Height;
                ParameterBorder.Height = parameterBorderHeight;
                UpdateIFocusInvokerValues();
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        private void AddBooleanParameter(string parameterKey, cAdjustableParameterBoolean booleanParameter)
        {
            try
            {
                var dockPanel = new DockPanel { Margin = new Thickness(2.5) };
                // Example: ParameterName "Force" with Default true stores "-Force"; with Default
                // false it stores an empty string. The Checked and Unchecked handlers keep this in
                // step with the switch.
                ParameterValues[booleanParameter] = booleanParameter.Default ? "-" + booleanParameter.ParameterName : string.Empty;
                var toggle = new CheckBox { IsChecked = booleanParameter.Default };
                toggle.Checked += (sender, e) => { ParameterValues[booleanParameter] = "-" + booleanParameter.ParameterName; };
                toggle.Unchecked += (sender, e) => { ParameterValues[booleanParameter] = string.Empty; };
                // The control is docked right, and the text block added last fills the remaining
                // width on the left.
                DockPanel.SetDock(toggle, Dock.Right);
                toggle.SetResourceReference(StyleProperty, "ToggleSwitch");
                dockPanel.Children.Add(toggle);
                var textBlock = new TextBlock
                {
                    Text = booleanParameter.Names.GetValue(null, ""),
                    Margin = new Thickness(0, 0, 7.5, 0),
                };
                // A tooltip is attached only when the description is not empty.
                if (!string.IsNullOrEmpty(booleanParameter.Descriptions.GetValue(null, "")))
                {
                    textBlock.ToolTip = booleanParameter.Descriptions.GetValue(null, "");
                }
                textBlock.SetResourceReference(ForegroundProperty, "FontColor.DetailsPage.DataHistory.Value");
                dockPanel.Children.Add(textBlock);
                ParameterStack.Children.Add(dockPanel);
            }
            catch(Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        private void AddNumericalParameter(string parameterKey, cAdjustableParameterNumerical numericalParameter)
        {
            try
            {
                var dockPanel = new DockPanel { Margin = new Thickness(2.5) };
                // The default is stored as it is until the user edits the box.
                ParameterValues[numericalParameter] = numericalParameter.Default;
                var valueTextBox = new TextBox
                {
                    Text = numericalParameter.Default.ToString(),
                    Width = 35,
                    TextAlignment = TextAlignment.Center,
                };
                valueTextBox.SetResourceReference(ForegroundProperty, "FontColor.DetailsPage.DataHistory.Value");
                valueTextBox.SetResourceReference(BackgroundProperty, "BackgroundColor.DetailsPage.DataHistory.TitleColumn");
                valueTextBox.SetResourceReference(BorderBrushProperty, "BackgroundColor.DetailsPage.DataHistory.ValueColumn");
                // Runs after each change of the text, deletions included, so it stores the number
                // the box shows; text that does not parse leaves the stored value unchanged.
                valueTextBox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(valueTextBox.Text, out var value))
                    {
                        ParameterValues[numericalParameter] = value;
                    }
                };
                valueTextBox.PreviewTextInput += (sender, e) =>
                {
                    // Builds the text as it would look after the input, by replacing the selection
                    // with the typed characters. Example: "12" with the caret at 1 and "5" typed
                    // gives "152", which is stored as 152; typing "a" gives "1a2", which fails to
                    // parse, so Handled blocks the input.
                    var text = valueTextBox.Text.Remove(valueTextBox.SelectionStart, valueTextBox.SelectionLength).Insert(valueTextBox.SelectionStart, e.Text);
                    if (double.TryParse(text, out var value))
                    {
                        ParameterValues[numericalParameter] = value;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                };
                DockPanel.SetDock(valueTextBox, Dock.Right);
                dockPanel.Children.Add(valueTextBox);
                var textBlock = new TextBlock
                {
                    Text = numericalParameter.Names.GetValue(null, ""),
                    Margin = new Thickness(0, 0, 7.5, 0)
                };
                if (!string.IsNullOrEmpty(numericalParameter.Descriptions.GetValue(null, "")))
                {
                    textBlock.ToolTip = numericalParameter.Descriptions.GetValue(null, "");
                }
                textBlock.SetResourceReference(ForegroundProperty, "FontColor.DetailsPage.DataHistory.Value");
                dockPanel.Children.Add(textBlock);
                ParameterStack.Children.Add(dockPanel);
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        private void AddDropDownParameter(string parameterKey, cAdjustableParameterDropDown dropDownParameter)
        {
            try
            {
                var dockPanel = new DockPanel { Margin = new Thickness(2.5) };
                ParameterValues[dropDownParameter] = dropDownParameter.Default;

                // Setting SelectedItem here comes before any items exist; the selection that
                // counts is set through SelectedIndex further down.
                var dropDown = new ComboBox
                {
                    SelectedItem = dropDownParameter.Default,
                    MinWidth = 125
                };
                dropDown.Style = (Style)FindResource("DarkComboBox");
                // Opening and closing the list report focus through Models.cFocusInvoker with this
                // section as the invoker, which is why it exposes ParentElement and ParentIndex.
                dropDown.DropDownOpened += (sender, e) => { Models.cFocusInvoker.InvokeGotFocus(this, e); };
                dropDown.DropDownClosed += (sender, e) => { Models.cFocusInvoker.InvokeLostFocus(this, e); };
                foreach (var value in dropDownParameter.DropdownValues)
                {
                    try
                    {
                        var item = new ComboBoxItem
                        {
                            Content = value.DisplayValues.GetValue(null, ""),
                            Tag = value.Value
                        };

                        // A list of one value gets the single-item style; otherwise the first and
                        // last values get their own styles and values in between keep the default
                        // style. Values are compared with ==.
                        if (dropDownParameter.DropdownValues?.First() == value && dropDownParameter.DropdownValues?.Last() == value)
                        {
                            item.SetResourceReference(StyleProperty, "ComboBoxSingleItem");
                        }
                        else if (dropDownParameter.DropdownValues?.First() == value)
                        {
                            item.SetResourceReference(StyleProperty, "ComboBoxFirstItem");
                        }
                        else if (dropDownParameter.DropdownValues?.Last() == value)
                        {
                            item.SetResourceReference(StyleProperty, "ComboBoxLastItem");
                        }

                        dropDown.Items.Add(item);
                    }
                    catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
                }

                // Position of the first value whose Value equals Default; -1 leaves nothing
                // selected. Example: values A, B, C with Default B give index 1.
                var index = -1;
                var defaultValue = dropDownParameter.DropdownValues.FirstOrDefault(value => value.Value == dropDownParameter.Default);
                if (defaultValue != null)
                {
                    index = dropDownParameter.DropdownValues.IndexOf(defaultValue);
                }
                // Registered before SelectedIndex is set, so the initial selection also runs this
                // handler and replaces the stored Default with that item's Tag.
                dropDown.SelectionChanged += (sender, e) =>
                {
                    try
                    {
                        var comboBox = sender as ComboBox;
                        if (comboBox == null) { return; }

                        var selectedItem = comboBox.SelectedItem as FrameworkElement;
                        // With no selection the previously stored value is kept.
                        if (selectedItem == null) { return; }

                        ParameterValues[dropDownParameter] = selectedItem.Tag;
                    }
                    catch (Exception error) { cLogManager.LogException(error, LogLevels.Error); }
                };
                dropDown.SelectedIndex = index;
                DockPanel.SetDock(dropDown, Dock.Right);
                dockPanel.Children.Add(dropDown);
                var textBlock = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = dropDownParameter.Names.GetValue(null, ""),
                    Margin = new Thickness(0, 0, 7.5, 0)
                };
                if (!string.IsNullOrEmpty(dropDownParameter.Descriptions.GetValue(null, "")))
                {
                    textBlock.ToolTip = dropDownParameter.Descriptions.GetValue(null, "");
                }
                textBlock.SetResourceReference(ForegroundProperty, "FontColor.DetailsPage.DataHistory.Value");
                dockPanel.Children.Add(textBlock);
                ParameterStack.Children.Add(dockPanel);
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        /// <summary>
        /// Animates Height to 0 or to the stored height over 0.2 seconds and swaps the button icon.
        /// The finished animation keeps holding its value over the local Height until a rebuild
        /// removes it.
        /// </summary>
        private void ToggleCollapse(bool shouldCollapse)
        {
            try
            {
                if (shouldCollapse)
                {
                    ParameterBorder.BeginAnimation(FrameworkElement.HeightProperty, new DoubleAnimation(0, TimeSpan.FromSeconds(0.2)));
                }
                else
                {
                    ParameterBorder.BeginAnimation(FrameworkElement.HeightProperty, new DoubleAnimation(parameterBorderHeight, TimeSpan.FromSeconds(0.2)));
                }
                CollapseButton.SelectedMaterialIcon = shouldCollapse ? MaterialIconType.ink_eye_outline : MaterialIconType.ink_laptop_view;
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        /// <summary>
        /// Activating rebuilds every row from AdjustableParameters, which resets all values to
        /// their defaults and shows the rows unfolded. Deactivating folds and disables the rows but
        /// keeps the values already chosen.
        /// </summary>
        public void ToggleIsActive(bool isActive)
        {
            try
            {
                if (isActive)
                {
                    UpdateAdjustableParameters();
                    foreach (UIElement element in ParameterStack.Children)
                    {
                        element.IsEnabled = true;
                    }
                }
                else
                {
                    ToggleCollapse(true);
                    foreach (UIElement element in ParameterStack.Children)
                    {
                        element.IsEnabled = false;
                    }
                }
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        private void CollapseButton_Click()
        {
            try
            {
                // The content height is ActualHeight less vertical padding; 0 means folded, so the
                // section unfolds, and any other height folds it. Example: ActualHeight 90 with no
                // padding gives 90, so it folds; a section caught mid-animation also folds.
                var shouldCollapse = ParameterBorder.ActualHeight - ParameterBorder.Padding.Top - ParameterBorder.Padding.Bottom == 0 ? false : true;
                ToggleCollapse(shouldCollapse);
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        /// <summary>
        /// Mouse release and touch both go to the same toggle.
        /// </summary>
        private void CollapseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CollapseButton_Click();
        }

        private void CollapseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CollapseButton_Click();
            e.Handled = true;
        }
    }
}
