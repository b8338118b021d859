/*
 * Edits one health card value in edit mode: a selection value gets a combo box of its value and
 * label pairs, a text value a text box. A chosen entry, or a text confirmed with Enter or by
 * leaving the box, is written through the current case's HealthCardDataHelper to the value's
 * database address and becomes the value's CurrentValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FasdDesktopUi.Basics.Models;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics.UserControls
{
    public partial class EditWidgetValueControl : UserControl, IFocusInvoker
    {
        /// <summary>
        /// Set while the controls are filled, so that filling writes nothing back.
        /// </summary>
        private bool isUpdatingControls = false;

        /// <summary>
        /// Index of this control among ParentElement's children; it stays null until the drop-down
        /// first opens while ParentElement is a Panel, and is then set once and never recomputed
        /// here.
        /// </summary>
        public int? ParentIndex { get; set; }

        public UIElement ParentElement { get; set; }

        /// <summary>
        /// WPF calls EditableValueInformationChanged only when a different object is assigned, so
        /// changing the members of the current object in place does not refresh the combo box or
        /// the text box.
        /// </summary>
        public static readonly DependencyProperty EditableValueInformationProperty = DependencyProperty.Register(nameof(EditableValueInformation), typeof(cEditableValueInformationBase), typeof(EditWidgetValueControl), new PropertyMetadata(null, EditableValueInformationChanged));

        public cEditableValueInformationBase EditableValueInformation
        {
            get { return (cEditableValueInformationBase)GetValue(EditableValueInformationProperty); }
            set { SetValue(EditableValueInformationProperty, value); }
        }

        public EditWidgetValueControl()
        {
            InitializeComponent();
        }

        private static void EditableValueInformationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EditWidgetValueControl)?.UpdateControls();
        }

        /// <summary>
        /// Both editors are hidden first, so null or any information type other than selection and
        /// text leaves neither visible and only sets the tooltip.
        /// </summary>
        private void UpdateControls()
        {
            try
            {
                isUpdatingControls = true;
                SelectionComboBox.Visibility = Visibility.Collapsed;
                ValueTextBox.Visibility = Visibility.Collapsed;
                ToolTip = EditableValueInformation?.Description;

                switch (EditableValueInformation)
                {
                    case cEditValueInformationSelection selection:
                        SelectionComboBox.ItemsSource = selection.SelectionValues;
                        // Entries are matched on the string form of their key, so a key 2 matches
                        // a CurrentValue of "2"; with no match or with null SelectionValues
                        // nothing is selected.
                        SelectionComboBox.SelectedItem = selection.SelectionValues?.FirstOrDefault(entry => Equals(entry.Key?.ToString(), selection.CurrentValue?.ToString()));
                        SelectionComboBox.Visibility = Visibility.Visible;
                        break;
                    case cEditValueInformationText text:
                        ValueTextBox.Text = text.CurrentValue?.ToString() ?? string.Empty;
                        ValueTextBox.Visibility = Visibility.Visible;
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                isUpdatingControls = false;
            }
        }

        /// <summary>
        /// Being async void, callers go on without waiting, and any failure, including one from the
        /// database update, ends in the log instead of reaching the caller.
        /// </summary>
        private async void WriteValue(object newValue)
        {
            try
            {
                var valueInformation = EditableValueInformation;
                if (isUpdatingControls || valueInformation?.DatabaseInfo == null)
                    return;
                // Values are compared as strings: pressing Enter on "5" and then leaving the box
                // writes only once, and text equal to the current value writes nothing.
                if (Equals(valueInformation.CurrentValue?.ToString(), newValue?.ToString()))
                    return;

                var dataHelper = cDataProviderBase.CurrentProvider?.HealthCardDataHelper;
                if (dataHelper == null)
                    return;

                // CurrentValue is set before the awaited update, so a second trigger during the
                // write already sees the new value and returns at the comparison above.
                valueInformation.CurrentValue = newValue;
                await dataHelper.UpdateHealthcardTableData(valueInformation.DatabaseInfo, newValue);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void SelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection is not written back as null.
            if (SelectionComboBox.SelectedItem != null)
                WriteValue(SelectionComboBox.SelectedValue);
        }

        private void ValueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                WriteValue(ValueTextBox.Text);
        }

        /// <summary>
        /// Leaving the box saves text that was typed without pressing Enter.
        /// </summary>
        private void ValueTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            WriteValue(ValueTextBox.Text);
        }

        private void SelectionComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // The slot to return to is the one the control holds in its parent panel now.
            if (ParentIndex == null && ParentElement is Panel parentPanel)
                ParentIndex = parentPanel.Children.IndexOf(this);
            // This got-focus report pairs with the lost-focus report in
            // SelectionComboBox_DropDownClosed.
            cFocusInvoker.InvokeGotFocus(this, e);
        }

        private void SelectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
            cFocusInvoker.InvokeLostFocus(this, e);
        }
    }
}
