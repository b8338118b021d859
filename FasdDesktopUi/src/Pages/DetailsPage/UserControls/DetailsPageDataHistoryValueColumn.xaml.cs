/*
 * Draws one column of the history table: a clickable header with a date text and a status icon,
 * and below it a Grid of 35‑pixel rows, each holding a bordered TextBlock and a function marker.
 * Setting SubtitleCount rebuilds the rows. Setting ColumnValues resizes the rows to the model,
 * then rewrites the header, the icon, the cell texts and colours, and the markers.
 * UpdateHistoryValues later patches only the cells whose content or loading flag changed, and
 * stores the new list in the existing model. ValueControls and FunctionMarkers are parallel lists
 * in row order, and the refresh code pairs each of them with the model list by position. The
 * header raises three bubbling routed events, and a marker click raises the UiAction clicked
 * event.
 */
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using FasdDesktopUi.Pages.DetailsPage.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// This user control manages one column of the history table. Every column stands for one timestamp and contains multiple rows - one for each historized CI.
    /// </summary>
    public partial class DetailsPageDataHistoryValueColumn
    {
        #region Fields

        // Resource fields with column styles.
        private Style dataHistoryValueStyle;
        /// <summary>
        /// Assigned to TextBlocks in aggregate rows; normal rows get dataHistoryValueStyle instead,
        /// so each refresh sets the Style again to undo a row's previous role.
        /// </summary>
        private Style dataHistoryValueAggregateStyle;
        /// <summary>
        /// Initial style for every new value border. UpdateBorderThresholdValues and the aggregate
        /// branch later replace it with resource references to coloured variants.
        /// </summary>
        private Style dataHistoryValueBorderStyle;
        /// <summary>
        /// The four colour brushes serve two purposes: they are the status icon's primary colour,
        /// and they are the foreground of "Ø" cells in UpdateHistoryValues.
        /// </summary>
        private SolidColorBrush blueBrush;
        private SolidColorBrush greenBrush;
        private SolidColorBrush orangeBrush;
        private SolidColorBrush redBrush;
        /// <summary>
        /// Primary colour of the loading icon only. The four status colours use the brushes above.
        /// </summary>
        private SolidColorBrush iconColor;

        // The width a column should have. For the first tile it is the title width of the table.
        public double ColumnWidth { get; set; } = 50;

        // The indexes of the rows that display aggregated values.
        public List<int> AggregateRowIndexes { get; set; }

        // This dependency property defines the amount of rows the column should have.
        public static readonly DependencyProperty SubtitleCountProperty = DependencyProperty.Register(nameof(SubtitleCount), typeof(int), typeof(DetailsPageDataHistoryValueColumn),
        new PropertyMetadata(1, SubtitleCountChangedCallback));

        /// <summary>
        /// Runs only when SubtitleCount really changes; WPF does not call it for the metadata
        /// default of 1, so an unset column starts with no rows and gets them from
        /// UpdateColumnSize. Example: setting it to 4 clears the lists and calls InitializeValueRow
        /// for indexes 0 to 3.
        /// </summary>
        private static void SubtitleCountChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Handle new property value.
            if (!(d is DetailsPageDataHistoryValueColumn owner))
                return;

            // Prevent double amount of subtitles.
            owner.ClearControls();

            // Initialize controls.
            owner.InitializeValueControls((int)e.NewValue);
        }

        // The amount of rows a column should have.
        public int SubtitleCount
        {
            // Boxed int stored in the dependency property system; the setter goes through SetValue
            // so the changed callback fires.
            get { return (int)GetValue(SubtitleCountProperty); }
            set { SetValue(SubtitleCountProperty, value); }
        }

        // This dependency property defines which rows will be filled with which values.
        public static readonly DependencyProperty ColumnValuesProperty = DependencyProperty.Register(nameof(ColumnValues), typeof(DetailsPageDataHistroyColumnModel), typeof(DetailsPageDataHistoryValueColumn),
            new PropertyMetadata(new DetailsPageDataHistroyColumnModel(), ColumnValuesChangedCallback));

        // Callback function to refresh the value section with the input of the ColumnValues dependency property.
        private static void ColumnValuesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Handle new dependency property value.
            if (!(d is DetailsPageDataHistoryValueColumn owner))
                return;

            // By the time this callback runs the property already holds NewValue, so
            // RefreshColumnStatusIcon reading ColumnValues sees this same model.
            DetailsPageDataHistroyColumnModel columnData = (DetailsPageDataHistroyColumnModel)e.NewValue;

            // Positive difference adds rows, zero or negative hides surplus rows. Example: 5
            // values and 3 row definitions give 2, so two rows are added; 2 values and 3 rows give
            // -1, so the last row gets height 0. This must come first so ValueControls has a
            // control for each value before the refresh loops walk it.
            owner.UpdateColumnSize(columnData.ColumnValues.Count - owner.MainGrid.RowDefinitions.Count);
            // Content is either a whole number of days back or literal header text; see
            // RefreshColumnHeader.
            owner.RefreshColumnHeader(columnData.Content);
            owner.RefreshColumnStatusIcon(columnData.HighlightColor);
            // Fills the cells and the markers. Rows hidden by UpdateColumnSize keep their old
            // controls, because the value enumerator ends before reaching them.
            owner.RefreshValueSection(columnData);
        }

        // Defines the value of the column.
        public DetailsPageDataHistroyColumnModel ColumnValues
        {
            // Replacing the model through this setter reruns the full refresh; mutating the
            // model's list in place, as UpdateHistoryValues does, does not.
            get { return (DetailsPageDataHistroyColumnModel)GetValue(ColumnValuesProperty); }
            set { SetValue(ColumnValuesProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback, so setting this never triggers a refresh of the
        /// column.
        /// </summary>
        public static readonly DependencyProperty ValueRecommendationsProperty = DependencyProperty.Register(nameof(ValueRecommendations), typeof(List<cRecommendationDataModel>), typeof(DetailsPageDataHistoryValueColumn),
            new PropertyMetadata(new List<cRecommendationDataModel>()));
        public List<cRecommendationDataModel> ValueRecommendations
        {
            get { return (List<cRecommendationDataModel>)GetValue(ValueRecommendationsProperty); }
            set { SetValue(ValueRecommendationsProperty, value); }
        }

        // Stores controls that display values in this column.
        private readonly List<FrameworkElement> ValueControls = new List<FrameworkElement>();

        // Stores FunctionMarker controls in this column.
        private readonly List<FunctionMarker> FunctionMarkers = new List<FunctionMarker>();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Styles and brushes are not loaded here; SetStyles fills them from the Initialized event.
        /// </summary>
        public DetailsPageDataHistoryValueColumn()
        {
            // Creates the XAML tree and the named fields MainGrid, ColumnHeaderTextBlock and
            // ColumnStatusIcon used by every other method.
            InitializeComponent();
        }

        #endregion Constructor

        #region Helping Functions

        /// <summary>
        /// This function removes all value field controls and clears the value field controls list.
        /// </summary>
        private void ClearControls()
        {
            // Failures are logged and swallowed, so the callback still goes on to build the new
            // rows.
            try
            {
                // Walks the markers because each marker's parent is the per‑row container that was
                // added to MainGrid's children.
                foreach (FunctionMarker tmpFunctionMarker in FunctionMarkers)
                {
                    // Removing the parent takes out the whole row content: border, TextBlock and
                    // marker together.
                    if (tmpFunctionMarker.Parent is FrameworkElement tmpTextBlock)
                        MainGrid.Children.Remove(tmpTextBlock);
                }

                // Clearing both lists keeps them index‑aligned with the rows built next; a
                // leftover entry would shift every later row's pairing with its model.
                ValueControls.Clear();
                FunctionMarkers.Clear();
                MainGrid.RowDefinitions.Clear();
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// This function updates the tag of a border; only if the threshold property of a DetailsPageDataHistoryValueModel data set contains values. 
        /// Ohterwhise this function clears the value and sets the style to default.
        /// </summary>
        /// <param name="border"> Value border. </param>
        /// <param name="valueInfo"> Input value properties to describe which style the control has. </param>
        private void UpdateBorderThresholdValues(Border border, DetailsPageDataHistoryValueModel valueInfo)
        {
            // A null valueInfo makes the switch value null, so the default branch applies the
            // plain border style.
            try
            {
                // Each colour maps to its own border style key; none and unknown values fall back
                // to the plain style.
                switch (valueInfo?.HighlightColor)
                {
                    case enumHighlightColor.none:
                        // SetResourceReference is used instead of a fixed Style so the border
                        // picks up a replaced resource with the same key.
                        border.ClearValue(TagProperty);
                        border.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder");
                        break;
                    case enumHighlightColor.blue:
                        border.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder.Blue");
                        break;
                    case enumHighlightColor.green:
                        border.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder.Green");
                        break;
                    case enumHighlightColor.orange:
                        border.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder.Orange");
                        break;
                    case enumHighlightColor.red:
                        border.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder.Red");
                        break;
                    default:
                        // Same result as the none case, reached for a null model or any colour
                        // value not listed.
                        border.ClearValue(TagProperty);
                        border.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder");
                        break;
                }

                // Runs after every branch, so the Tag always ends up as ThresholdValues, or null
                // when valueInfo is null.
                border.Tag = valueInfo?.ThresholdValues;
            }
            catch (Exception e)
            {
                // An exception is logged and the border keeps whatever style it had before.
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// This function initializes a row of the value column datatable. 
        /// </summary>
        /// <param name="rowIndex"> Row index of value row. </param>
        private void InitializeValueRow(int rowIndex)
        {
            // Add additional row to main grid.
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            // Create dockpanel with padding for hlightcolor indicator and a invisible function marker.
            DockPanel valueWithHighlightColorDockpanel = new DockPanel { Margin = new Thickness(-19, 0, 0, 0) };

            // Create border for value text which handles the highlight color.
            Border valueBorder = new Border { Style = dataHistoryValueBorderStyle };

            // Create value textblox for value field control.
            TextBlock valueCell = new TextBlock();
            // The TextBlock sits inside the border, which is why the refresh code reaches the
            // border through Parent.
            valueBorder.Child = valueCell;
            // Only the TextBlock is tracked, so ValueControls[i] is the text of the i‑th built
            // row.
            ValueControls.Add(valueCell);

            // The border goes into the dock panel before the marker is set up on that panel.
            valueWithHighlightColorDockpanel.Children.Add(valueBorder);

            // Initialize value field control as function marker. 
            FunctionMarker valueFunctionMarker = FunctionMarker.SetUpFunctionMarker(valueWithHighlightColorDockpanel, FunctionMarker_Click, false, DormeTra.Enums.enumInternIcons.externallink);
            // Added in the same step as ValueControls, so both lists stay the same length and
            // share row indexes.
            FunctionMarkers.Add(valueFunctionMarker);
            // Docking the border left leaves the remaining panel width to the other children.
            DockPanel.SetDock(valueBorder, Dock.Left);

            // Add dockpanel to datatable grid.
            Grid.SetRow(valueWithHighlightColorDockpanel, rowIndex);
            // The panel, and not the border, is the grid child, so ClearControls removes rows
            // through the marker's parent.
            MainGrid.Children.Add(valueWithHighlightColorDockpanel);
        }

        public void TresholdToolTipEventHandler(object sender, ToolTipEventArgs e)
        {
        }

        /// <summary>
        /// This function initializes the value column data table with empty rows. </br>
        /// Row = value of one CI for a certain timestamp.
        /// </summary>
        /// <param name="valueCount"></param>
        private void InitializeValueControls(int valueCount)
        {
            // Initialize row for each subtitle in column.
            for (int i = 0; i < valueCount; i++)
            {
                // The try sits inside the loop, so one failing row is logged and the remaining
                // rows are still built.
                try
                {
                    // Uses the loop index as the grid row, so rows are numbered from 0 for each
                    // new count.
                    InitializeValueRow(i);
                }
                catch (Exception e)
                {
                    cLogManager.LogException(e);
                }
            }
        }

        #endregion Helping Functions

        #region Control Events

        /// <summary>
        /// This event function opens a UiAction
        /// </summary>
        /// <param name="sender"> Value field control. </param>
        private void FunctionMarker_Click(object sender)
        {
            // The marker itself is the sender; it carries the row model only if
            // RefreshFunctionMarker gave it one.
            if (!(sender is FrameworkElement tmpControl))
                return;

            // Markers of rows without a UiAction have their Tag left unset by
            // RefreshFunctionMarker and are hidden, so they end here or never fire.
            if (!(tmpControl.Tag is DetailsPageDataHistoryValueModel tmpModel))
                return;

            // Guards against a model whose action was removed after the Tag was set.
            if (tmpModel.UiAction == null)
                return;

            // Raised as a routed event with this column as the source, so an ancestor handles the
            // action and the column itself runs nothing.
            RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent, this) { UiAction = tmpModel.UiAction });
        }

        #endregion Control Events

        #region Update Content

        /// <summary>
        /// This function adds additional rows if the column needs more rows than the initial value. </br>
        /// Or it reduces the height of rows if the initial amount of rows is to high. Rows will be hidden if not neccessary.
        /// </summary>
        /// <param name="rowsToAdd"> Missing amount of rows. </param>
        private void UpdateColumnSize(int rowsToAdd)
        {
            // Only adds rows; surplus rows are kept and shrunk to height 0, never removed.
            if (rowsToAdd > 0)
            {
                // The count is read once before the loop because each InitializeValueRow call adds
                // a row definition. Example: 3 rows and rowsToAdd 2 build rows 3 and 4.
                int rowCount = MainGrid.RowDefinitions.Count;
                // Reset all row heights to default, so rows hidden by an earlier refresh show again.
                MainGrid.RowDefinitions.ToList().ForEach(rowDefinitions => rowDefinitions.Height = new GridLength(35));
                // New rows are appended to ValueControls and FunctionMarkers, keeping them aligned
                // with the model order.
                for (int i = rowCount; i < rowsToAdd + rowCount; i++)
                    InitializeValueRow(i);
            }
            else
            {
                // Reset all row heights to default.
                MainGrid.RowDefinitions.ToList().ForEach(rowDefinitions => rowDefinitions.Height = new GridLength(35));

                // Change height of value rows to 0 if there are to many rows reserved.
                List<RowDefinition> valueRows = MainGrid.RowDefinitions.Reverse().ToList();
                // Works on a reversed copy, so surplus rows are hidden from the bottom up.
                // Example: 5 rows and rowsToAdd -2 set rows 4 and 3 to height 0 and leave rows 0
                // to 2 at 35. Zero only resets all heights.
                for (int i = 0; i < Math.Abs(rowsToAdd); i++)
                    valueRows[i].Height = new GridLength(0);
            }
        }

        /// <summary>
        /// This function refreshes the column headline text which is a date in most cases. </br> 
        /// Therefore the date string will be returned today if there is no time distance.
        /// </summary>
        /// <param name="columnHeader">Is expected to be a publish date.</param>
        private void RefreshColumnHeader(string columnHeader)
        {
            // A numeric header means days back from today; any other text is shown unchanged.
            string columnHeaderText;
            // Example: "3" gives today minus three days formatted with the date pattern; "Total"
            // does not parse and is shown as is.
            if (int.TryParse(columnHeader, out int daysBefore))
            {
                // The header is formatted in the UI language, not the thread culture, so day names
                // follow the selected language.
                CultureInfo tmpCulture = new CultureInfo(cMultiLanguageSupport.CurrentLanguage);

                // Gets the language‑specific pattern; "ddd. dd.MM." is used when the item is not
                // found.
                string dateFormat = cMultiLanguageSupport.GetItem("Global.Date.Format.ShortDateWithDay", "ddd. dd.MM.");

                // Zero shows the localized "today" text, which falls back to today's formatted
                // date. Other values subtract that many days, so a negative number moves forward
                // in time.
                columnHeaderText = daysBefore == 0
                    ? cMultiLanguageSupport.GetItem("Global.Date.Today", DateTime.Now.ToString(dateFormat, tmpCulture))
                    : DateTime.Today.AddDays(-daysBefore).ToString(dateFormat, tmpCulture);
            }
            else
            {
                // Also used for numbers that do not fit an int.
                columnHeaderText = columnHeader;
            }

            // The only place the header text is set; UpdateHistoryValues never calls this.
            ColumnHeaderTextBlock.Text = columnHeaderText;
        }

        /// <summary>
        /// This function refreshes the column status icon.
        /// </summary>
        /// <param name="statusColor">If null: Nothing found as icon source.</param>
        private void RefreshColumnStatusIcon(enumHighlightColor? statusColor)
        {
            // Reset on every call because the default branch narrows the icon to 15.
            ColumnStatusIcon.IconWidth = 25;
            // Reads the ColumnValues property, not a parameter, so callers must store the new
            // values first. Any row that is still loading with the "-" placeholder shows the
            // loading icon, unless the column status is red; red wins over loading.
            if (ColumnValues.ColumnValues.Any(value => value.IsLoading && value.Content == "-" && statusColor != enumHighlightColor.red))
            {
                // Same placeholder condition that RefreshColumnValues displays as "...".
                ColumnStatusIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.historyLoading;
                ColumnStatusIcon.PrimaryIconColor = iconColor;
                // Returns early, so the secondary colour stays as the previous state left it.
                return;
            }
            // The column‑level colour picks both the glyph and its brush.
            switch (statusColor)
            {
                // Each status branch sets white as the secondary colour for contrast with the
                // coloured primary.
                case enumHighlightColor.blue:
                    ColumnStatusIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.historyInfo;
                    ColumnStatusIcon.PrimaryIconColor = blueBrush;
                    ColumnStatusIcon.SecondaryIconColor = Brushes.White;
                    break;
                case enumHighlightColor.green:
                    ColumnStatusIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.historySucceded;
                    ColumnStatusIcon.PrimaryIconColor = greenBrush;
                    ColumnStatusIcon.SecondaryIconColor = Brushes.White;
                    break;
                case enumHighlightColor.orange:
                    ColumnStatusIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.historyWarning;
                    ColumnStatusIcon.PrimaryIconColor = orangeBrush;
                    ColumnStatusIcon.SecondaryIconColor = Brushes.White;
                    break;
                case enumHighlightColor.red:
                    ColumnStatusIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.historyCritical;
                    ColumnStatusIcon.PrimaryIconColor = redBrush;
                    ColumnStatusIcon.SecondaryIconColor = Brushes.White;
                    break;
                default:
                    // Reached for null and none, so a column without a status shows a small
                    // neutral gauge.
                    ColumnStatusIcon.SelectedInternIcon = DormeTra.Enums.enumInternIcons.startGauge;
                    // A resource reference, so this colour follows theme resources, unlike the
                    // fixed brushes read once in SetStyles.
                    ColumnStatusIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.SoftContrast");
                    ColumnStatusIcon.IconWidth = 15;
                    break;
            }
        }

        /// <summary>
        /// This function refreshes the text value in the row cells of the column. </br>
        /// This function also takes the highlight color into account.
        /// </summary>
        private void RefreshColumnValues(DetailsPageDataHistroyColumnModel columnData)
        {
            // Any exception stops the loop and is logged; rows after the failing one keep their
            // old content.
            try
            {
                // If less rows are needed than initialized the overhanging ones remain empty.
                IEnumerator<DetailsPageDataHistoryValueModel> rowValueModels = columnData.ColumnValues.GetEnumerator();

                // Counts rows for the aggregate lookup. It is incremented only at the end of a
                // handled row, not on the continue paths.
                int tmpIndex = 0;
                // Walks the controls and pulls the model with the same position, so the i‑th value
                // lands in the i‑th built row.
                foreach (FrameworkElement rowValueControl in ValueControls)
                {
                    // Once the values run out, the remaining controls keep their previous text;
                    // UpdateColumnSize has already hidden those rows.
                    if (!rowValueModels.MoveNext())
                        continue;

                    // Aggregate rows are chosen by position, not by the model. Example:
                    // AggregateRowIndexes {0} makes the first row use the aggregate style.
                    if (AggregateRowIndexes != null && AggregateRowIndexes.Contains(tmpIndex))
                    {
                        DetailsPageDataHistoryValueModel aggregateValueSet = rowValueModels.Current;

                        if (!(rowValueControl is TextBlock textControl))
                            continue;

                        // Style is set before the text and colour, so the style does not hide the
                        // foreground set below.
                        textControl.Style = dataHistoryValueAggregateStyle;
                        textControl.Text = aggregateValueSet.Content;
                        textControl.ToolTip = aggregateValueSet.ContentDescription;

                        // Aggregate rows show their colour on the text, so the border goes back to
                        // the plain style, with no threshold Tag.
                        if (rowValueControl.Parent is FrameworkElement valueBorder)
                        {
                            valueBorder.ClearValue(TagProperty);
                            valueBorder.SetResourceReference(StyleProperty, "DetailsPage.DataHistory.ValueBorder");
                        }

                        // The text foreground comes from the colour resources; none and unknown
                        // values use the normal value font colour.
                        switch (aggregateValueSet.HighlightColor)
                        {
                            case enumHighlightColor.none:
                                textControl.SetResourceReference(ForegroundProperty, "FontColor.DetailsPage.DataHistory.Value");
                                break;
                            case enumHighlightColor.blue:
                                textControl.SetResourceReference(ForegroundProperty, "Color.Blue");
                                break;
                            case enumHighlightColor.green:
                                textControl.SetResourceReference(ForegroundProperty, "Color.Green");
                                break;
                            case enumHighlightColor.orange:
                                textControl.SetResourceReference(ForegroundProperty, "Color.Orange");
                                break;
                            case enumHighlightColor.red:
                                textControl.SetResourceReference(ForegroundProperty, "Color.Red");
                                break;
                            default:
                                textControl.SetResourceReference(ForegroundProperty, "FontColor.DetailsPage.DataHistory.Value");
                                break;
                        }

                        // Restores full opacity and visibility in case an earlier state changed
                        // them.
                        rowValueControl.Opacity = 1;
                        rowValueControl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        DetailsPageDataHistoryValueModel valueSet = rowValueModels.Current;

                        if (!(rowValueControl is TextBlock textControl))
                            continue;

                        // Clears a foreground left by an earlier aggregate refresh or by the "Ø"
                        // colouring in UpdateHistoryValues, so normal rows take their colour from
                        // the style.
                        textControl.ClearValue(ForegroundProperty);
                        textControl.Style = dataHistoryValueStyle;
                        textControl.Text = valueSet.Content;
                        textControl.ToolTip = valueSet.ContentDescription;

                        if (rowValueControl.Parent is Border OuterBorder)
                        {
                            // Normal rows show their highlight on the border style instead of the
                            // text.
                            UpdateBorderThresholdValues(OuterBorder, valueSet);
                        }

                        rowValueControl.Opacity = 1;
                        rowValueControl.Visibility = Visibility.Visible;

                        // A loading row with the "-" placeholder shows "..."; the model keeps "-",
                        // and the status icon check relies on that.
                        if (valueSet.Content == "-" && valueSet.IsLoading)
                            textControl.Text = "...";
                    }

                    // Only advances after a processed row, so it stays equal to the position of
                    // the value just shown.
                    tmpIndex++;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// This function refreshes a cell with UiActions in the column. </br>
        /// Depending on if a model has a UiAction the function marker is displayed.
        /// </summary>
        /// <param name="columnData"> Model which needs to be displayed. </param>
        private void RefreshFunctionMarker(DetailsPageDataHistroyColumnModel columnData)
        {
            // Uses its own enumerator, so it pairs markers with values exactly as
            // RefreshColumnValues pairs text controls.
            IEnumerator<DetailsPageDataHistoryValueModel> rowValueModels = columnData.ColumnValues.GetEnumerator();

            foreach (FunctionMarker rowFunctionMarker in FunctionMarkers)
            {
                // Surplus markers in hidden rows keep their earlier state.
                if (!rowValueModels.MoveNext())
                    continue;

                DetailsPageDataHistoryValueModel functionModel = rowValueModels.Current;

                // Hidden rather than Collapsed, so the marker keeps its layout space and the cells
                // of all rows stay aligned.
                if (functionModel.UiAction == null)
                {
                    rowFunctionMarker.Visibility = Visibility.Hidden;
                    continue;
                }

                // FunctionMarker_Click reads this Tag to find the action to raise.
                rowFunctionMarker.Tag = functionModel;

                // Example: Name "Restart" with Description "Restarts the service" gives "Restart:
                // " and the description on a new line; an empty description leaves just the name.
                string tooltipText = functionModel.UiAction.Name;
                if (!string.IsNullOrEmpty(functionModel.UiAction.Description))
                    tooltipText += ": \n" + functionModel.UiAction.Description;

                rowFunctionMarker.ToolTip = tooltipText;

                // Visible is set again on each refresh, undoing an earlier Hidden for a row that
                // now has an action.
                rowFunctionMarker.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// This function refreshes each row of the column and updates the grid.
        /// </summary>
        /// <param name="columnData"></param>
        private void RefreshValueSection(DetailsPageDataHistroyColumnModel columnData)
        {
            // Cell text and markers are independent; both only need ValueControls and
            // FunctionMarkers built to the right size first.
            RefreshColumnValues(columnData);
            RefreshFunctionMarker(columnData);
        }

        /// <summary>
        /// Returns true when a side is null, when Content differs, or when only IsLoading flips.
        /// </summary>
        private bool DidCellValueChange(DetailsPageDataHistoryValueModel oldData, DetailsPageDataHistoryValueModel newData)
        {
            try
            {
                // A missing old value counts as a change, so new rows past the old list are always
                // written.
                if (oldData == null || newData == null)
                    return true;

                // An exception here, such as a null old Content, is logged and the cell counts as
                // unchanged.
                if (!oldData.Content.Equals(newData.Content) ||
                    oldData.IsLoading != newData.IsLoading)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// This function updates each row value if the motherclass (menu control) hands over new data.
        /// </summary>
        /// <param name="columnData"> Model which should be displayed. </param>
        public void UpdateHistoryValues(DetailsPageDataHistroyColumnModel columnData)
        {
            // Used for the begin and end log entries; the finally block logs the end even after
            // the early return.
            MethodBase baseMethod = MethodBase.GetCurrentMethod();

            cLogManager.LogMethodBegin(baseMethod);

            try
            {
                // A null model or list changes nothing, not even the icon or the visibility.
                if (columnData?.ColumnValues == null)
                    return;

                // Rows are not added here; values beyond the existing controls are skipped by the
                // check below.
                for (int i = 0; i < columnData.ColumnValues.Count; i++)
                {
                    // Compares with the value at the same index in the currently stored model; the
                    // stored list is shorter, or missing, gives null and forces a write.
                    var oldData = ColumnValues?.ColumnValues?.Count > i ? ColumnValues.ColumnValues[i] : null;
                    var newData = columnData.ColumnValues[i];
                    // Only rows already built are updated, so a longer list needs a ColumnValues
                    // assignment first to grow the column.
                    if (ValueControls.Count > i)
                    {
                        // Unchanged cells keep their text, style and border, so a repeated update
                        // is cheap.
                        if (DidCellValueChange(oldData, newData))
                        {
                            if (ValueControls[i] is TextBlock valueCell)
                            {
                                valueCell.Text = newData?.Content;
                                // Here the tooltip shows the content, while a full refresh shows
                                // ContentDescription.
                                valueCell.ToolTip = newData?.Content;
                                valueCell.Visibility = Visibility.Visible;
                            }

                            // The threshold border style is updated together with the text, using
                            // the same mapping as a full refresh.
                            if (ValueControls[i].Parent is Border valueBorder)
                            {
                                UpdateBorderThresholdValues(valueBorder, newData);
                            }
                        }

                        // Runs on every call, changed or not, for cells whose content is "Ø". Only
                        // green, orange and red are handled; other colours keep the current
                        // foreground.
                        if (newData.Content.Equals("Ø") &&
                            ValueControls[i] is TextBlock avgValueTextControl)
                        {
                            switch (newData.HighlightColor)
                            {
                                case enumHighlightColor.green:
                                    // Sets a local foreground value that stays until a full
                                    // refresh clears it.
                                    avgValueTextControl.Foreground = greenBrush;
                                    break;
                                case enumHighlightColor.orange:
                                    avgValueTextControl.Foreground = orangeBrush;
                                    break;
                                case enumHighlightColor.red:
                                    avgValueTextControl.Foreground = redBrush;
                                    break;
                            }
                        }
                    }
                }


                // Only reached if ColumnValues was set to null; normally the existing model object
                // is reused.
                if (ColumnValues == null)
                    ColumnValues = new DetailsPageDataHistroyColumnModel();

                // Swaps the list inside the existing model without setting the property, so
                // ColumnValuesChangedCallback does not run and the header, row count and markers
                // stay as before. The next call compares against this list.
                ColumnValues.ColumnValues = columnData.ColumnValues;

                // Must follow the line above, because the loading check reads the list just
                // stored.
                RefreshColumnStatusIcon(columnData.HighlightColor);
                // Shows the column after the first data update.
                this.Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                // Logged and swallowed; cells already written before the failure keep their new
                // values.
                cLogManager.LogException(e);
            }
            finally
            {
                cLogManager.LogMethodEnd(baseMethod);
            }
        }

        #endregion Update Content

        #region Events

        // Register an event that handles the collapse/expansion of a history table column.
        public event RoutedEventHandler StatusBorderClickedEventHandler
        {
            // Routes handlers through the routed event system, so they can also be attached on
            // ancestors.
            add { AddHandler(StatusBorderClickedEvent, value); }
            remove { RemoveHandler(StatusBorderClickedEvent, value); }
        }

        private void RaiseStatusBorderClickedEvent()
        {
            // The event carries no data beyond its source; listeners know the column from the
            // sender.
            RoutedEventArgs tmpEventArgs = new RoutedEventArgs(StatusBorderClickedEvent);

            RaiseEvent(tmpEventArgs);
        }
        #region define events

        /// <summary>
        /// Raised when the pointer enters the header border; the pair lets a parent react to
        /// hovering over a column.
        /// </summary>
        public event RoutedEventHandler MouseEnterTitleRowEventHandler
        {
            add { AddHandler(MouseEnterTitleRowEvent, value); }
            remove { RemoveHandler(MouseEnterTitleRowEvent, value); }
        }

        private void RaiseMouseEnterTitleRowEvent()
        {
            // Same empty arguments as the click event; the column is the source.
            RoutedEventArgs tmpEventArgs = new RoutedEventArgs(MouseEnterTitleRowEvent);

            RaiseEvent(tmpEventArgs);
        }

        /// <summary>
        /// Counterpart of the enter event, raised when the pointer leaves the header border.
        /// </summary>
        public event RoutedEventHandler MouseLeaveTitleRowEventHandler
        {
            add { AddHandler(MouseLeaveTitleRowEvent, value); }
            remove { RemoveHandler(MouseLeaveTitleRowEvent, value); }
        }

        private void RaiseMouseLeaveTitleRowEvent()
        {
            // Raised once for each MouseLeave of the header border.
            RoutedEventArgs tmpEventArgs = new RoutedEventArgs(MouseLeaveTitleRowEvent);

            RaiseEvent(tmpEventArgs);
        }

        #endregion define events

        #endregion Events

        #region Border click event

        /// <summary>
        /// The mouse up and touch down handlers raise the same event; neither marks its input event
        /// as handled.
        /// </summary>
        private void TitleRowBorder_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RaiseStatusBorderClickedEvent();
        }

        /// <summary>
        /// Touch raises the click event on touch down, while the mouse raises it on release.
        /// </summary>
        private void TitleRowBorder_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            RaiseStatusBorderClickedEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Bubble routing lets the table containing the columns handle clicks from all of them with
        /// one handler.
        /// </summary>
        public static readonly RoutedEvent StatusBorderClickedEvent = EventManager.RegisterRoutedEvent(
            nameof(StatusBorderClickedEventHandler), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DetailsPageDataHistoryValueColumn));

        #endregion Border click event

        #region Border Mouse event

        /// <summary>
        /// Forwards the header's MouseEnter as this control's own bubbling event.
        /// </summary>
        private void TitleRowBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            RaiseMouseEnterTitleRowEvent();
        }

        /// <summary>
        /// Registered under the event property's name, with the same bubble routing as the click
        /// event.
        /// </summary>
        public static readonly RoutedEvent MouseEnterTitleRowEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseEnterTitleRowEventHandler), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DetailsPageDataHistoryValueColumn));

        /// <summary>
        /// Forwards the header's MouseLeave in the same way.
        /// </summary>
        private void TitleRowBorder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            RaiseMouseLeaveTitleRowEvent();
        }

        /// <summary>
        /// Registered like the enter event, so one parent handler pattern covers both.
        /// </summary>
        public static readonly RoutedEvent MouseLeaveTitleRowEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseLeaveTitleRowEventHandler), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DetailsPageDataHistoryValueColumn));

        #endregion Border Mouse event

        /// <summary>
        /// This event function sets the column styles of the tile after it is added.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // Runs during initialization, before any rows are built, so the style and brush fields
            // used by the row and refresh code are set.
            SetStyles();
        }

        /// <summary>
        /// This function sets the column styles ResourceDictionary references.
        /// </summary>
        private void SetStyles()
        {
            // FindResource throws when a key is missing, so every key must exist in the loaded
            // resources. The values are read once and fixed, so later resource changes do not
            // reach them, unlike the SetResourceReference calls elsewhere.
            dataHistoryValueStyle = (Style)FindResource("DetailsPage.DataHistory.Value");
            dataHistoryValueAggregateStyle = (Style)FindResource("DetailsPage.DataHistory.Value.Aggregate");
            dataHistoryValueBorderStyle = (Style)FindResource("DetailsPage.DataHistory.ValueBorder");
            // These brushes are shared resource instances; the code assigns them as they are and
            // never changes them.
            blueBrush = (SolidColorBrush)FindResource("Color.Blue");
            greenBrush = (SolidColorBrush)FindResource("Color.Green");
            orangeBrush = (SolidColorBrush)FindResource("Color.Orange");
            redBrush = (SolidColorBrush)FindResource("Color.Red");
            // The menu icon colour, used only for the loading glyph in RefreshColumnStatusIcon.
            iconColor = (SolidColorBrush)FindResource("Color.Menu.Icon");
        }

        // Functions that handle the columns collapsing behaviour.

        /// <summary>
        /// This function shows and hides the column in the datatable.
        /// </summary>
        /// <param name="isVisible">If true: Shows the control, otherwise hides it.</param>
        public void ToggleVerticalCollapse(bool isVisible)
        {
            ((FrameworkElement)MainGrid.Parent).Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
