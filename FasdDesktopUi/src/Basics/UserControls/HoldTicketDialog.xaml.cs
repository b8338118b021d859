/*
 * Builds the hold-ticket form and exposes the user's choices: the reminder moment as
 * SelectedReminderDate and the comment as Comment, each with a change event. The control is its
 * own DataContext, so the date picker and the hour and minute combo boxes bind to SelectedDate,
 * SelectedHour and SelectedMinute. Any change to one of these three rebuilds SelectedReminderDate.
 * The reason list is filled once at initialization from a raw data table of the supplied data
 * provider, and each item's Tag holds the reason's ID. Opening or closing any drop-down forwards a
 * focus call to the Border that wraps it.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static LORDALIX.FASD.Base.cF4SDHealthCardRawData;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaktionslogik für HoldTicketDialog.xaml
    /// </summary>
    public partial class HoldTicketDialog : UserControl, INotifyPropertyChanged
    {
        public cDataProviderBase DataProvider
        {
            get { return (cDataProviderBase)GetValue(DataProviderProperty); }
            set { SetValue(DataProviderProperty, value); }
        }

        int _selectedHour;
        int _selectedMinute;
        DateTime _selectedDate;


        public static readonly DependencyProperty DataProviderProperty =
            DependencyProperty.Register("DataProvider", typeof(cDataProviderBase), typeof(HoldTicketDialog), new PropertyMetadata(null, DataProviderChanged));

        private static void DataProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        public event EventHandler CommentChanged;
        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register("Comment", typeof(string), typeof(HoldTicketDialog), new PropertyMetadata(string.Empty, OnCommentChanged));

        /// <summary>
        /// Fires CommentChanged on every change. Because the comment box binds with
        /// UpdateSourceTrigger=PropertyChanged, that happens once per edit, not on focus loss.
        /// </summary>
        private static void OnCommentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HoldTicketDialog)d;
            control.CommentChanged?.Invoke(control, EventArgs.Empty);
        }


        public event EventHandler SelectedReminderDateChanged;
        public DateTime SelectedReminderDate
        {
            get { return (DateTime)GetValue(SelectedReminderDateProperty); }
            set { SetValue(SelectedReminderDateProperty, value); }
        }

        public static readonly DependencyProperty SelectedReminderDateProperty =
            DependencyProperty.Register("SelectedReminderDate", typeof(DateTime), typeof(HoldTicketDialog), new PropertyMetadata(DateTime.MinValue, OnSelectedReminderDateChanged));

        /// <summary>
        /// The callback runs only when the new DateTime differs from the old one, so a recompute
        /// that yields the same moment raises no SelectedReminderDateChanged.
        /// </summary>
        private static void OnSelectedReminderDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HoldTicketDialog)d;
            control.SelectedReminderDateChanged?.Invoke(control, EventArgs.Empty);
        }

        /// <summary>
        /// The setters of the three date parts act only on a real change: they notify bindings
        /// first, then recompute the reminder.
        /// </summary>
        public int SelectedHour
        {
            get => _selectedHour;
            set { if (_selectedHour != value) { _selectedHour = value; OnPropertyChanged(nameof(SelectedHour)); setReminderDate(); } }
        }

        public int SelectedMinute
        {
            get => _selectedMinute;
            set { if (_selectedMinute != value) { _selectedMinute = value; OnPropertyChanged(nameof(SelectedMinute)); setReminderDate(); } }
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set { if (_selectedDate != value) { _selectedDate = value; OnPropertyChanged(nameof(SelectedDate)); setReminderDate(); } }
        }

        public ObservableCollection<int> HoursRange { get; set; }
        public ObservableCollection<int> MinutesRange { get; set; }



        /// <summary>
        /// DataProvider is assigned before InitializeComponent, so it is already set when
        /// OnInitialized loads the reasons.
        /// </summary>
        public HoldTicketDialog(cDataProviderBase cDataProviderBase)
        {
            this.DataProvider = cDataProviderBase;
            InitializeComponent();

            // Generate ranges (0–23 hours, 0–59 minutes)
            HoursRange = new ObservableCollection<int>(Enumerable.Range(0, 24).ToList());
            MinutesRange = new ObservableCollection<int>(Enumerable.Range(0, 60).ToList());

            // Set after HoursRange and MinutesRange exist, since those properties raise no change
            // notification and the bindings read them when the DataContext arrives.
            this.DataContext = this;

            // The defaults place the reminder one day ahead at the current hour and minute, with
            // seconds at zero, and the date picker shows no days before today. Each assignment
            // recomputes the reminder, so it can be raised up to three times here.
            SelectedReminderDateDatePicker.DisplayDateStart = DateTime.Now;
            SelectedDate = DateTime.Now.AddDays(1).Date;
            SelectedHour = DateTime.Now.Hour;
            SelectedMinute = DateTime.Now.Minute;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            UpdateReasonsComboBoxAsync();
        }

        /// <summary>
        /// Combines the date part of SelectedDate with the chosen hour and minute. Example: hour 14
        /// and minute 5 give 14:05:00 on the selected day, whatever time part SelectedDate carries.
        /// </summary>
        private void setReminderDate()
        {
            SelectedReminderDate = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedHour, SelectedMinute, 0);
        }

        /// <summary>
        /// Reads the table by name and returns quietly if the table or any of the six columns is
        /// missing. It turns each row into a dictionary, then filters and sorts the list. Only then
        /// does it replace the combo box items, so an exception while parsing is logged and leaves
        /// the earlier items in place.
        /// </summary>
        private void UpdateReasonsComboBoxAsync()
        {
            try
            {
                if (DataProvider == null) { return; }

                var tableM42WpmPickupObjectStateReason = DataProvider.HealthCardDataHelper.HealthCardRawData.GetTableByName("M42Wpm-Pickup-ObjectStateReason", false);
                if (tableM42WpmPickupObjectStateReason == null)
                {
                    return;
                }
                //list spalten of table
                if (!tableM42WpmPickupObjectStateReason.Columns.TryGetValue("name", out var nameColumn) ||
                    !tableM42WpmPickupObjectStateReason.Columns.TryGetValue("position", out var positionColumn) ||
                    !tableM42WpmPickupObjectStateReason.Columns.TryGetValue("hidden", out var hiddenColumn) ||
                    !tableM42WpmPickupObjectStateReason.Columns.TryGetValue("state", out var stateColumn) ||
                    !tableM42WpmPickupObjectStateReason.Columns.TryGetValue("stategroup", out var stategroupColumn) ||
                    !tableM42WpmPickupObjectStateReason.Columns.TryGetValue("id", out var idColumn))
                {
                    return;
                }
                //create usable list
                List<Dictionary<string, object>> statusReasonsList = new List<Dictionary<string, object>>();
                // Rows are counted by the id column, and the same index is used in the other
                // columns, which must therefore be at least as long. Rows with a missing or
                // non-integer state or state group are skipped.
                for (int i = 0; i < idColumn.Values.Count; i++)
                {
                    if (stateColumn.Values[i] == null || stategroupColumn.Values[i] == null)
                    {
                        continue;
                    }
                    int? statusReasonPosition = null;
                    if ((positionColumn.Values[i] != null) && (int.TryParse(positionColumn.Values[i].ToString(), out var position1)))
                    {
                        statusReasonPosition = position1;
                    }
                    if (!int.TryParse(stateColumn.Values[i].ToString(), out var state))
                    {
                        continue;
                    }
                    if (!int.TryParse(stategroupColumn.Values[i].ToString(), out var stategroup))
                    {
                        continue;
                    }
                    // A missing or unparsable position becomes int.MaxValue, so such reasons sort
                    // after all numbered ones. Convert.ToBoolean turns a null hidden value into
                    // false and throws on text it cannot read, which ends the whole load in the
                    // catch below.
                    var eintrag = new Dictionary<string, object>
                        {
                            { "ID", idColumn.Values[i] },
                            { "DisplayName", nameColumn.Values[i] },
                            { "Hidden", Convert.ToBoolean(hiddenColumn.Values[i]) },
                            { "State", state },
                            { "StateGroup", stategroup },
                            { "Position", statusReasonPosition ?? int.MaxValue }
                        };
                    statusReasonsList.Add(eintrag);
                }

                //only visible reasons with state 203 in state group 7
                statusReasonsList = statusReasonsList.Where(eintrag => !(bool)eintrag["Hidden"] && ((int)eintrag["State"]) == 203 && (int)eintrag["StateGroup"] == 7)
                                                     .OrderBy(eintrag => eintrag["Position"] != null)
                                                     .ThenBy(eintrag => (int)eintrag["Position"])
                                                     .ToList();
                // Example of the resulting order: reasons at positions 2, none and 1 appear as 1,
                // 2, then the one without a position.
                var cbb = ReasonSelection;
                cbb.Items.Clear();
                //fill combobox with items
                foreach (var eintrag in statusReasonsList)
                {
                    // Content shows the name; Tag carries the reason's ID for whoever reads the
                    // selection.
                    cbb.Items.Add(new ComboBoxItem { Content = eintrag["DisplayName"], Tag = eintrag["ID"] });
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        private void DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                var fe = sender as FrameworkElement;
                if (fe == null)
                {
                    return;
                }
                // In the markup each ComboBox is wrapped in a Border. The nearest such ancestor
                // receives the got-focus call while the list is open, and DropDownClosed sends the
                // matching lost-focus call.
                cFocusInvoker.InvokeGotFocus(cUiElementHelper.GetFirstParentOfType<Border>(fe), e);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }
        private void DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                var fe = sender as FrameworkElement;
                if (fe == null)
                {
                    return;
                }
                cFocusInvoker.InvokeLostFocus(cUiElementHelper.GetFirstParentOfType<Border>(fe), e);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
