/*
 * Builds and refreshes the left title column of the data history table: a header row with an
 * optional action marker and one grid row per value, each with a text block and a marker. Setting
 * SubtitleCount rebuilds the rows and creates the header once. Setting ColumnValues then resizes
 * the grid to the number of values and fills the header and each row in order. SubtitleCount must
 * be set before ColumnValues, because the header is only created on a SubtitleCount change. Clicks
 * on the header, on a marker or on a row text are passed on as bubbling routed events, and the
 * row-text click opens a detail view through an action.
 */
using LORDALIX.Logging;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.DetailsPage.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DormeTra.Enums;
using FasdDesktopUi.Basics.Enums;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageDataHistoryTitleColumn.xaml
    /// </summary>
    public partial class DetailsPageDataHistoryTitleColumn : UserControl
    {
        #region DependencyProperties -------------------------------------

        // SubtitleCount - property of this column
        public static readonly DependencyProperty SubtitleCountProperty =
        DependencyProperty.Register("SubtitleCount", typeof(int), typeof(DetailsPageDataHistoryTitleColumn),
            new PropertyMetadata(-1, SubtitleCountChangedCallback));

        /// <summary>
        /// The default is -1, so setting 0 still counts as a change: its callback builds the header
        /// and creates no rows.
        /// </summary>
        public int SubtitleCount
        {
            get { return (int)this.GetValue(SubtitleCountProperty); }
            set { this.SetValue(SubtitleCountProperty, value); }
        }


        // ColumnValues - content of this column
        public static readonly DependencyProperty ColumnValuesProperty =
        DependencyProperty.Register("ColumnValues", typeof(DetailsPageDataHistroyColumnModel), typeof(DetailsPageDataHistoryTitleColumn),
            new PropertyMetadata(new DetailsPageDataHistroyColumnModel(), ColumnValuesChangedCallback));

        /// <summary>
        /// Setting a value equal to the current one does not run the callback, so the column is
        /// only resized and refilled when a different value is set.
        /// </summary>
        public DetailsPageDataHistroyColumnModel ColumnValues
        {
            get { return (DetailsPageDataHistroyColumnModel)this.GetValue(ColumnValuesProperty); }
            set { this.SetValue(ColumnValuesProperty, value); }
        }

        #endregion

        #region Variables -------------------------------------
        /// <summary>
        /// A non-null value marks the header as already built. InitializeOverviewTitle checks it so
        /// the header is created only once, and RefreshOverviewTitle checks it before filling the
        /// header.
        /// </summary>
        public TextBlock TitleOverviewControl;
        private FunctionMarker TitleOverviewFunctionMarker;
        /// <summary>
        /// These two lists run in parallel with the grid rows: index i holds the text block and the
        /// marker of row i. The refresh methods pair them, in order, with the values.
        /// </summary>
        private readonly List<FrameworkElement> SubtitleValueControls = new List<FrameworkElement>();
        private readonly List<FunctionMarker> SubtitleFunctionMarkers = new List<FunctionMarker>();
        #endregion

        #region Constructor ---------------------------------
        public DetailsPageDataHistoryTitleColumn()
        {
            InitializeComponent();
        }
        #endregion

        #region Initialization

        #region Events -------------------------------------
        /// <summary>
        /// The styles are looked up once here; rows created afterwards take their style from these
        /// fields.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            SetStyles();
        }
        #endregion  

        #endregion

        #region DependencyProperty Callbacks ----------------

        /// <summary>
        /// Steps run in this order: remove the old rows and row definitions, make sure the header
        /// exists, then create one 35-unit row for each subtitle. A negative count, such as the
        /// default -1, creates no rows.
        /// </summary>
        private static void SubtitleCountChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the user control
            if (!(d is DetailsPageDataHistoryTitleColumn titleColumn))
                return;

            // The header is not cleared here, so it survives every rebuild.
            titleColumn.ClearControls();

            // Set up the overallview title
            titleColumn.InitializeOverviewTitle();

            // Set up the values of the subtitle
            titleColumn.InitializeSubtitleControls((int)e.NewValue);
        }


        /// <summary>
        /// The row difference is values minus existing rows. For example, 3 values on 5 rows gives
        /// -2, which hides the last two rows, and 7 values on 5 rows gives +2, which creates rows 5
        /// and 6. The header and the rows are filled only after that, so each value has a row to
        /// fill.
        /// </summary>
        private static void ColumnValuesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the user control
            if (!(d is DetailsPageDataHistoryTitleColumn titleColumn))
                return;

            // get the column content
            DetailsPageDataHistroyColumnModel columnContent = (DetailsPageDataHistroyColumnModel)e.NewValue;

            // update the size of the column
            titleColumn.UpdateColumnSize(columnContent.ColumnValues.Count - titleColumn.MainGrid.RowDefinitions.Count);

            // Set the overallview title values
            titleColumn.RefreshOverviewTitle(columnContent);

            // Set the subtitle rows values
            titleColumn.RefreshSubtitleSection(columnContent);
        }

        #endregion

        #region Public Methods ------------------------------------

        /// <summary>
        /// Show or collapse ths history title column, so it overlaps the history column and does no push it aside.
        /// </summary>
        /// <param name="isVisible"></param>
        public void ToggleVerticalCollapse(bool isVisible)
        {
            (MainGrid.Parent as FrameworkElement).Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Event Handling ------------------------

        #region StatusBorder

        /// <summary>
        /// The event bubbles when the header row is clicked or touched anywhere except on its
        /// function marker.
        /// </summary>
        public event RoutedEventHandler StatusBorderClickedEventHandler
        {
            add { AddHandler(StatusBorderClickedEvent, value); }
            remove { RemoveHandler(StatusBorderClickedEvent, value); }
        }
        public static readonly RoutedEvent StatusBorderClickedEvent = EventManager.RegisterRoutedEvent(
   "StatusBorderClickedEventHandler", RoutingStrategy.Bubble,
   typeof(RoutedEventHandler), typeof(DetailsPageDataHistoryTitleColumn));

        /// <summary>
        /// The event's source is this control, because RaiseEvent is called on it.
        /// </summary>
        private void RaiseStatusBorderClickedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(StatusBorderClickedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Clicks whose Source is the marker are left out, so a marker click raises only its UI
        /// action and not a header click as well.
        /// </summary>
        private void TitleRowBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(e.Source is FunctionMarker))
            {
                RaiseStatusBorderClickedEvent();
            }
        }

        /// <summary>
        /// Touch uses the same filter as the mouse click.
        /// </summary>
        private void TitleRowBorder_TouchDown(object sender, TouchEventArgs e)
        {
            if (!(e.Source is FunctionMarker))
            {
                RaiseStatusBorderClickedEvent();
                e.Handled = true;
            }
        }


        #endregion

        #region Mouse Enter RowTitle

        /// <summary>
        /// Bubbles each time the pointer enters the header border; MouseLeaveTitleRowEvent is its
        /// counterpart.
        /// </summary>
        public event RoutedEventHandler MouseEnterTitleRowEventHandler
        {
            add { AddHandler(MouseEnterTitleRowEvent, value); }
            remove { RemoveHandler(MouseEnterTitleRowEvent, value); }
        }
        public static readonly RoutedEvent MouseEnterTitleRowEvent = EventManager.RegisterRoutedEvent(
   "MouseEnterTitleRowEventHandler", RoutingStrategy.Bubble,
   typeof(RoutedEventHandler), typeof(DetailsPageDataHistoryTitleColumn));

        private void RaiseMouseEnterTitleRowEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MouseEnterTitleRowEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// The event is raised again as this control's own routed event, so parents can listen
        /// without reaching into the template.
        /// </summary>
        private void TitleRowBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            RaiseMouseEnterTitleRowEvent();
        }

        #endregion

        #region Mouse Leave RowTitle

        public event RoutedEventHandler MouseLeaveTitleRowEventHandler
        {
            add { AddHandler(MouseLeaveTitleRowEvent, value); }
            remove { RemoveHandler(MouseLeaveTitleRowEvent, value); }
        }
        public static readonly RoutedEvent MouseLeaveTitleRowEvent = EventManager.RegisterRoutedEvent(
   "MouseLeaveTitleRowEventHandler", RoutingStrategy.Bubble,
   typeof(RoutedEventHandler), typeof(DetailsPageDataHistoryTitleColumn));

        private void RaiseMouseLeaveTitleRowEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MouseLeaveTitleRowEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Raised again as a bubbling event, paired with the enter event.
        /// </summary>
        private void TitleRowBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            RaiseMouseLeaveTitleRowEvent();
        }
        #endregion

        #endregion

        #region UserControls ------------------------------------------

        /// <summary>
        /// Checks if any history value title controls are available. Deletes them if they are available
        /// </summary>
        private void ClearControls()
        {
            // Any exception is logged rather than thrown, so a failed cleanup does not stop the
            // callback that called it.
            try
            {
                // Each row panel is found through its marker's Parent; a marker without a
                // FrameworkElement parent leaves its panel in the grid.
                foreach (FunctionMarker element in SubtitleFunctionMarkers)
                {
                    if (!(element.Parent is FrameworkElement functionMarkerParent))
                        continue;

                    MainGrid.Children.Remove(functionMarkerParent);
                }
                // Both lists are emptied together so the indexes stay in line with the rows
                // created next.
                SubtitleValueControls.Clear();
                SubtitleFunctionMarkers.Clear();

                // Row definitions are removed last; the row indexes of the next rows start again
                // at 0.
                if (MainGrid.RowDefinitions.Count > 0)
                    MainGrid.RowDefinitions.Clear();

            }
            catch (Exception ex)
            {
                // Only logged; the header and any remaining state are kept.
                cLogManager.LogException(ex);
            }
        }
        #endregion

        #region Overview Title

        /// <summary>
        /// Initializes the overview title
        /// </summary>
        private void InitializeOverviewTitle()
        {
            // Return as controls are already initalized
            if (TitleOverviewControl != null)
                return;

            // Create DockPanel
            DockPanel titleDockPanel = new DockPanel();

            // Set up the title textblock
            TextBlock textBlock = new TextBlock() { Style = titleColumnOverViewTitleStyle };
            // The field is set before the marker is built, so it flags the header as created even
            // if a later step fails.
            TitleOverviewControl = textBlock;

            // Set up the function marker
            TitleOverviewFunctionMarker = FunctionMarker.SetUpFunctionMarker(titleDockPanel,
                            FunctionMarker_Click, true,
                            enumInternIcons.external);
            // The header marker shows a hand cursor; RefreshOverviewTitle switches it between
            // Visible and Hidden.
            TitleOverviewFunctionMarker.Cursor = Cursors.Hand;
            // Docked left; a DockPanel gives its remaining space to its last child, and the text
            // block is added after this.
            DockPanel.SetDock(TitleOverviewFunctionMarker, Dock.Left);

            // add the title and functionmarker to the title dockpanel
            titleDockPanel.Children.Add(textBlock);

            // Set the title as the title rows content
            TitleRowBorder.Child = titleDockPanel;
        }




        #endregion

        #region Subtitle Row 

        /// <summary>
        /// Initializes one subtitle row
        /// </summary>
        /// <param name="rowIndex"></param>
        private void InitializeSubtitleRow(int rowIndex)
        {
            // Add new rowdefinition
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(35) });

            // create stackpanel
            StackPanel titlePanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            // create content textblock
            TextBlock titleTextBlock = new TextBlock() { Style = titleColumnMainTitleStyle };
            // Added at the same position as its marker below, keeping the two lists in line with
            // the row index.
            SubtitleValueControls.Add(titleTextBlock);

            // create functionmarker
            SubtitleFunctionMarkers.Add(FunctionMarker.SetUpFunctionMarker(titlePanel,
                              FunctionMarker_Click, false,
                              enumInternIcons.external));

            // apped controls
            titlePanel.Children.Add(titleTextBlock);

            // add to gird
            Grid.SetRow(titlePanel, rowIndex);
            // The row index must match the row definition added above, so callers pass the current
            // row count or a count starting at 0.
            MainGrid.Children.Add(titlePanel);
        }


        /// <summary>
        /// Each row is created in its own try, so one failing row is logged and the remaining rows
        /// are still created.
        /// </summary>
        private void InitializeSubtitleControls(int subtitleCount)
        {
            for (int i = 0; i < subtitleCount; i++)
            {
                try
                {
                    InitializeSubtitleRow(i);
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex);
                }

            }
        }
        #endregion

        #region Update Methods ----------------------------

        #region Common Event Handlings
        /// <summary>
        /// Raises the marker's UI action. Nothing is raised unless the sender's Tag is a
        /// DetailsPageDataHistoryValueModel with a non-null UiAction; the refresh methods set or
        /// clear that Tag.
        /// </summary>
        private void FunctionMarker_Click(object sender)
        {
            if (!(sender is FrameworkElement functionMarker))
                return;

            if (!(functionMarker.Tag is DetailsPageDataHistoryValueModel valueContent))
                return;

            if (valueContent.UiAction == null)
                return;

            // Raised as the shared UiActionClickedEvent, with this control as the source, so an
            // ancestor that handles that event runs the action.
            RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent, this)
            {
                UiAction = valueContent.UiAction
            });
        }
        #endregion

        /// <summary>
        /// Updates the ammount of rowdefinitions in the main grid. 
        /// If the value is positive, that amount of rowdefinitions are added
        /// Else that amount of the last rows get the height 0
        /// </summary>
        /// <param name="rowsToAdd"></param>
        private void UpdateColumnSize(int rowsToAdd)
        {
            // Zero or fewer goes to the else branch, so with equal counts every row is just reset
            // to 35.
            if (rowsToAdd > 0)
            {
                int rowCount = MainGrid.RowDefinitions.Count;
                // Set every existing row to visible, so rows hidden by an earlier refresh show again
                MainGrid.RowDefinitions.ToList().ForEach(rowDefinitions => rowDefinitions.Height = new GridLength(35));
                // New rows continue the numbering: with 4 rows and rowsToAdd 3, rows 4, 5 and 6
                // are created.
                for (int i = rowCount; i < rowsToAdd + rowCount; i++)
                {
                    InitializeSubtitleRow(i);
                }
            }
            else
            {
                // Set every existing row to visible
                MainGrid.RowDefinitions.ToList().ForEach(rowDefinitions => rowDefinitions.Height = new GridLength(35)); ;

                // Make the Grids that shouldn't be visible, invisible
                List<RowDefinition> reversedGrid = MainGrid.RowDefinitions.Reverse().ToList();

                // Rows are hidden from the end. With 6 rows and rowsToAdd -2, rows 5 and 4 get
                // height 0 after all rows were first reset to 35, so rows hidden by an earlier
                // refresh come back.
                for (int i = 0; i < Math.Abs(rowsToAdd); i++)
                {
                    reversedGrid[i].Height = new GridLength(0);
                }
            }
        }
        #region OverallView -----------------------
        /// <summary>
        /// Fills the header text, its tooltips and its marker from the column model.
        /// </summary>
        private void RefreshOverviewTitle(DetailsPageDataHistroyColumnModel columnData)
        {
            try
            {
                // Reached when ColumnValues is set before any SubtitleCount change has built the
                // header.
                if (TitleOverviewControl == null)
                {
                    cLogManager.LogEntry("The title overview control wasn't instantiated.");
                    return;
                }

                TitleOverviewControl.Text = columnData.Content;
                TitleOverviewControl.ToolTip = columnData.ContentDescription;
                TitleRowBorder.ToolTip = columnData.ContentDescription;

                // The tooltip is the action name, followed by ": " and a new line and the
                // description when there is one.
                if (columnData.UiAction != null)
                {
                    // The model itself goes into the Tag, which is what FunctionMarker_Click
                    // reads.
                    TitleOverviewFunctionMarker.Visibility = Visibility.Visible;
                    TitleOverviewFunctionMarker.Tag = columnData;

                    string toolTip = columnData.UiAction.Name;
                    if (!string.IsNullOrEmpty(columnData.UiAction.Description))
                        toolTip += ": \n" + columnData.UiAction.Description;

                    TitleOverviewFunctionMarker.ToolTip = toolTip;
                }
                else
                {
                    // Hidden rather than Collapsed, so the header text keeps its position whether
                    // or not there is an action.
                    TitleOverviewFunctionMarker.Visibility = Visibility.Hidden;
                    TitleOverviewFunctionMarker.ClearValue(FrameworkElement.TagProperty);
                    TitleOverviewFunctionMarker.ClearValue(FrameworkElement.ToolTipProperty);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }


        #endregion

        #region Subtitle Section ------------------------

        /// <summary>
        /// Walks the text blocks and values together, in order; it stops at the first row with no
        /// value, and those rows were given height 0 by UpdateColumnSize.
        /// </summary>
        private void RefreshSubtitleValues(DetailsPageDataHistroyColumnModel columnData)
        {
            // Create Enumerator
            List<DetailsPageDataHistoryValueModel>.Enumerator values = columnData.ColumnValues.GetEnumerator();

            // Iterate through all subtitle rows
            foreach (FrameworkElement valueControl in SubtitleValueControls)
            {
                // Each row has its own try, so a failing value is logged and the next row is still
                // filled.
                try
                {
                    // Go to next value or return if it's not existing anymore
                    if (!values.MoveNext())
                        return;

                    // Get the Textblock
                    if (!(valueControl is TextBlock textBlock))
                        return;

                    // Check if u want to underline the content
                    bool underlineContent = values.Current.ContentDescription != null &&
                        values.Current.Content != values.Current.ContentDescription;

                    // Set the texts
                    textBlock.Text = values.Current.Content;
                    // The hand cursor marks text whose description is non-null and differs from
                    // its content; Title_Click opens only for those.
                    textBlock.Cursor = underlineContent ? Cursors.Hand : null;
                    // The foreground is bound to a resource key only for plain text; the key
                    // depends on whether the value is a sub value or a main title.
                    if(!underlineContent)
                        textBlock.SetResourceReference(Control.ForegroundProperty, values.Current.PresentationStyle == enumHistoryTitleType.subValue ? "FontColor.DetailsPage.DataHistory.TitleColumn.SubTitle" : "FontColor.DetailsPage.DataHistory.TitleColumn.MainTitle");
                    else
                        textBlock.ClearValue(Control.ForegroundProperty);
                    
                    // Set the text formatting
                    textBlock.Style = values.Current.PresentationStyle == enumHistoryTitleType.subValue ? titleColumnSubTitleStyle : titleColumnMainTitleStyle;
                    // Aggregate values are bold; every other type is reset to normal, since the
                    // text block is reused across refreshes.
                    textBlock.FontWeight = values.Current.PresentationStyle == enumHistoryTitleType.aggregate ? FontWeights.Bold : FontWeights.Normal;

                    // The Tag links the text block to its value so that Title_Click can read it.
                    textBlock.Visibility = Visibility.Visible; // this textblock is only updated if it's even used
                    textBlock.Tag = values.Current; // to assign it to the event
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however often the column is refreshed.
                    textBlock.MouseLeftButtonUp -= TitleMouseLeftButtonUpEvent;
                    textBlock.MouseLeftButtonUp += TitleMouseLeftButtonUpEvent;
                    textBlock.TouchDown -= TitleTouchedEvent;
                    textBlock.TouchDown += TitleTouchedEvent;
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Opens the details window, for showing more information about the clicked subtitle
        /// </summary>
        /// <param name="sender"></param>
        private void Title_Click(object sender)
        {
            // The sender is the text block from RefreshSubtitleValues, carrying its value in the
            // Tag.
            FrameworkElement titleControl = sender as FrameworkElement;
            if (titleControl == null)
                return;

            // Nothing happens if the Tag holds no value model, for example before the first
            // refresh.
            DetailsPageDataHistoryValueModel valueContent = titleControl.Tag as DetailsPageDataHistoryValueModel;
            if (valueContent == null)
                return;

            // If there's not actual value or if it's only content, end this
            if (string.IsNullOrEmpty(valueContent.ContentDescription) || valueContent.ContentDescription == valueContent.Content)
                return;

            // The action receives the value's content and its longer description.
            cUiActionBase action = new cShowRecommendationAction(valueContent.Content, valueContent.ContentDescription);

            // Raised with the same routed event as the marker actions, so the same ancestor
            // handles it.
            RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent, this)
            {
                UiAction = action
            });
        }

        /// <summary>
        /// Mouse and touch both go to Title_Click.
        /// </summary>
        private void TitleMouseLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
        {
            Title_Click(sender);
        }
        /// <summary>
        /// Touch counterpart of the mouse handler, with the same result.
        /// </summary>
        private void TitleTouchedEvent(object sender, TouchEventArgs e)
        {
            Title_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Pairs each marker with the value of its row and shows it only for an enabled action that
        /// is not a cShowDetailedDataAction.
        /// </summary>
        private void RefreshSubtitleFunctionmarker(DetailsPageDataHistroyColumnModel columnData)
        {
            // Create Enumerator
            List<DetailsPageDataHistoryValueModel>.Enumerator values = columnData.ColumnValues.GetEnumerator();

            // Set up the function markers
            foreach (FunctionMarker markerControl in SubtitleFunctionMarkers)
            {
                // Errors are logged per row, so the remaining markers are still updated.
                try
                {
                    // Go to next value or return if it's not existing anymore
                    if (!values.MoveNext())
                        return;

                    // see if this function marker is needed
                    if (values.Current.UiAction != null && values.Current.UiAction.Display == enumActionDisplayType.enabled && !(values.Current.UiAction is cShowDetailedDataAction))
                    {
                        // The Tag holds the row value, which FunctionMarker_Click reads to raise
                        // its UiAction.
                        markerControl.Visibility = Visibility.Visible;
                        markerControl.Tag = values.Current;

                        string toolTip = values.Current.UiAction.Name;
                        if (!string.IsNullOrEmpty(values.Current.UiAction.Description))
                            toolTip += ": \n" + values.Current.UiAction.Description;

                        markerControl.ToolTip = toolTip;
                    }
                    else
                    {
                        // Collapsed, unlike the header marker, so the row text moves into the
                        // marker's space; clearing the Tag also stops FunctionMarker_Click from
                        // firing.
                        markerControl.Visibility = Visibility.Collapsed;
                        markerControl.ClearValue(FrameworkElement.TagProperty);
                        markerControl.ClearValue(FrameworkElement.ToolTipProperty);
                    }
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex);
                }
            }
        }
        /// <summary>
        /// The values are filled first, then the markers; both walk the same value list from its
        /// start.
        /// </summary>
        private void RefreshSubtitleSection(DetailsPageDataHistroyColumnModel columnData)
        {
            RefreshSubtitleValues(columnData);
            RefreshSubtitleFunctionmarker(columnData);
        }
        #endregion
        #endregion

        #region Style ----------------------------

        // Private Vars
        private Style titleColumnOverViewTitleStyle;
        /// <summary>
        /// Text blocks switch between these two styles depending on the value's PresentationStyle.
        /// </summary>
        private Style titleColumnMainTitleStyle;
        private Style titleColumnSubTitleStyle;

        /// <summary>
        /// Saves all needed styles
        /// </summary>
        private void SetStyles()
        {
            // FindResource throws when a key is missing, so the three keys must be reachable from
            // this control when it initializes.
            titleColumnOverViewTitleStyle = (Style)FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle");
            titleColumnMainTitleStyle = (Style)FindResource("DetailsPage.DataHistory.TitleColumn.MainTitle");
            titleColumnSubTitleStyle = (Style)FindResource("DetailsPage.DataHistory.TitleColumn.SubTitle");
        }
        #endregion

    }
}
