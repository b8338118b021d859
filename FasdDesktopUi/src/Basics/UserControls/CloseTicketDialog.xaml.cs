/*
 * Fills an error-type drop-down from a raw data table whenever a data provider is assigned,
 * keeping only visible rows in position order, and exposes the chosen item and a free-text
 * solution as bindable properties. A change to either property raises its own event. Closing the
 * drop-down, by mouse or Escape, raises the error-type event again and sends the enclosing Border
 * a lost-focus call that matches the got-focus call sent on opening.
 */
using LORDALIX.Logging;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for CloseTicketDialog.xaml
    /// </summary>
    public partial class CloseTicketDialog : UserControl
    {
        private cDataProviderBase dataProvider = null;
        public cDataProviderBase DataProvider
        {
            get => dataProvider;
            // Each assignment rebuilds the list at once; assigning null returns early and leaves
            // the current items in place.
            set
            {
                dataProvider = value;
                UpdateErrorTypeComboBox();
            }
        }
        public event EventHandler ErrorTypeValueChanged;

        /// <summary>
        /// Empty by default; because the markup binds the text with the PropertyChanged trigger,
        /// every keystroke raises SolutionValueChanged.
        /// </summary>
        public static readonly DependencyProperty SolutionProperty = DependencyProperty.Register("Solution", typeof(string), typeof(CloseTicketDialog), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnSolutionPropertyChanged)));
        public string Solution
        {
            get => (string)GetValue(SolutionProperty);
            set => SetValue(SolutionProperty, value);
        }
        private static void OnSolutionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CloseTicketDialog control = (CloseTicketDialog)d;
            control.SolutionValueChanged?.Invoke(control, EventArgs.Empty);
        }
        public event EventHandler SolutionValueChanged;

        /// <summary>
        /// Two-way bound to the list's selection: Content holds the display name and Tag the row
        /// id, and null means nothing is chosen.
        /// </summary>
        public static readonly DependencyProperty SelectedErrorTypeProperty = DependencyProperty.Register("SelectedErrorType", typeof(ComboBoxItem), typeof(CloseTicketDialog), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedErrorTypeChanged)));
        public ComboBoxItem SelectedErrorType
        {
            get => (ComboBoxItem)GetValue(SelectedErrorTypeProperty);
            set => SetValue(SelectedErrorTypeProperty, value);
        }
        private static void OnSelectedErrorTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CloseTicketDialog control = (CloseTicketDialog)d;
            control.ErrorTypeValueChanged?.Invoke(control, EventArgs.Empty);
        }
        

        public CloseTicketDialog()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void UpdateErrorTypeComboBox()
        {
            try
            {
                // A missing provider, table or required column ends the rebuild silently, before
                // anything is cleared.
                if (DataProvider == null) { return; }
                var dataTable = DataProvider.HealthCardDataHelper.HealthCardRawData.GetTableByName("M42Wpm-Pickup-ActivityErrorType", false);
                if (dataTable == null) { return; }
                if (!dataTable.Columns.TryGetValue("name", out cF4SDHealthCardRawData.cHealthCardTableColumn nameColumn)) { return; }
                if (!dataTable.Columns.TryGetValue("position", out cF4SDHealthCardRawData.cHealthCardTableColumn positionColumn)) { return; }
                if (!dataTable.Columns.TryGetValue("hidden", out cF4SDHealthCardRawData.cHealthCardTableColumn hiddenColumn)) { return; }
                if (!dataTable.Columns.TryGetValue("id", out cF4SDHealthCardRawData.cHealthCardTableColumn idColumn)) { return; }

                var errorTypes = new List<Dictionary<string, object>>();
                // Rows are walked by index over the id column, so the name, position and hidden
                // columns need at least as many values; a shorter column throws and is logged
                // below.
                for (int index = 0; index < idColumn.Values.Count; index++)
                {
                    // Rows whose position is not an integer are dropped rather than sorted to an
                    // end.
                    if (int.TryParse(positionColumn.Values[index].ToString(), out var position))
                    {
                        var errorType = new Dictionary<string, object>
                        {
                            { "ID", idColumn.Values[index] },
                            { "DisplayName", nameColumn.Values[index] },
                            { "Hidden", Convert.ToBoolean(hiddenColumn.Values[index]) },
                            { "Position", position }
                        };
                        errorTypes.Add(errorType);
                    }
                }
                // Example: rows at positions 3 (visible), 1 (visible), 2 (hidden) and "x" give
                // entries in the order 1, 3. OrderBy is stable, so equal positions keep their
                // table order.
                errorTypes = errorTypes.Where(eintrag => (bool)eintrag["Hidden"] == false).OrderBy(eintrag => (int)eintrag["Position"]).ToList();

                var combo = ErrorTypeComboBox;
                // The new list is fully built before this clear, so an exception while reading
                // rows leaves the previous items untouched.
                combo.Items.Clear();
                foreach (var errorType in errorTypes)
                {
                    combo.Items.Add(new ComboBoxItem
                    {
                        Content = errorType["DisplayName"],
                        Tag = errorType["ID"]
                    });
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Opening and closing hand the same nearest enclosing Border to cFocusInvoker, as
        /// got-focus and then lost-focus, so every opening is matched by a closing call.
        /// </summary>
        private void DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                if (!(sender is FrameworkElement element)) { return; }
                cFocusInvoker.InvokeGotFocus(element.GetFirstParentOfType<Border>(), e);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        private void DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (!(sender is FrameworkElement element)) { return; }
                // Raised on every close, even without a new choice, and on top of the selection
                // callback, so one pick can reach listeners twice.
                ErrorTypeValueChanged?.Invoke(this, EventArgs.Empty);
                cFocusInvoker.InvokeLostFocus(element.GetFirstParentOfType<Border>(), e);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void ErrorTypeComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes an open list through the ComboBox itself, so the close handler runs
            // once from the real close; while the list is closed the key is left to the ComboBox.
            if (e.Key == Key.Escape && sender is ComboBox comboBox && comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = false;
                e.Handled = true;
            }
        }
    }
}
