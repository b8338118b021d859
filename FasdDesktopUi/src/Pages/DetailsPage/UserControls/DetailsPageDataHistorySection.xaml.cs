/*
 * Builds and fills the value side of a history section. A change of SubtitleCount tears down and
 * recreates ColumnCount + 1 value columns in MainGrid. A new HistoryData pushes the title rows
 * into the title column and one data column into each value column, and UpdateHistoryData later
 * refreshes only the columns whose values differ. The private ValueColumns list mirrors the
 * columns placed in MainGrid and is matched by position against HistoryData.ValueColumns, so
 * columns must be built before data can reach them. Vertical expand, the lock icon, the
 * horizontal-collapse routed event, wheel forwarding and title-row highlighting react to pointer
 * and touch input on the title row and its end border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using FasdDesktopUi.Pages.DetailsPage.Models;
using DormeTra.Enums;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    public partial class DetailsPageDataHistorySection
    {
        /// <summary>
        /// Starts at -1 so the first real count always differs and triggers a rebuild through
        /// GeometryChangedCallback; setting the same count again does nothing.
        /// </summary>
        public static readonly DependencyProperty SubtitleCountProperty = DependencyProperty.Register(
            "SubtitleCount",
            typeof(int),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(-1, GeometryChangedCallback));

        /// <summary>
        /// Has no change callback, so a new ColumnCount only takes effect at the next SubtitleCount
        /// change, when InitializeValueColumns creates ColumnCount + 1 columns (indexes 0 through
        /// ColumnCount).
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.Register(
            "ColumnCount",
            typeof(int),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(1));

        /// <summary>
        /// Every change runs RefreshDataCallback; null switches the built columns to loading
        /// placeholders instead of removing them. The default model is one instance created when
        /// the property is registered.
        /// </summary>
        public static readonly DependencyProperty HistoryDataProperty = DependencyProperty.Register(
            "HistoryData",
            typeof(cDetailsPageDataHistoryDataModel),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(new cDetailsPageDataHistoryDataModel(), RefreshDataCallback));

        /// <summary>
        /// True while the title row is hovered, and held true while the section is vertically
        /// expanded; see SetTitleRowIsHighlighted.
        /// </summary>
        public static readonly DependencyProperty TitleRowIsHighlightedProperty = DependencyProperty.Register(
            "TitleRowIsHighlighted",
            typeof(bool),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(false));

        /// <summary>
        /// Drives the title column height, the corner radii, the highlight and every value column's
        /// collapse through IsVerticalExpandedChangedCallback.
        /// </summary>
        public static readonly DependencyProperty IsVerticalExpandedProperty = DependencyProperty.Register(
            "IsVerticalExpanded",
            typeof(bool),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(false, IsVerticalExpandedChangedCallback));

        /// <summary>
        /// Toggled by each click or touch on the lock icon in LockIcon_Click.
        /// </summary>
        public static readonly DependencyProperty IsVerticalExpandLockedProperty = DependencyProperty.Register(
            "IsVerticalExpandLocked",
            typeof(bool),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(false));

        /// <summary>
        /// Collapsed, the section shows only its first ShownValueColumnsCount value columns; see
        /// ApplyHorizontalCollapse.
        /// </summary>
        public static readonly DependencyProperty IsHorizontalCollapsedProperty = DependencyProperty.Register(
            "IsHorizontalCollapsed",
            typeof(bool),
            typeof(DetailsPageDataHistorySection),
            new PropertyMetadata(true, IsHorizontalCollapsedChangedCallback));

        /// <summary>
        /// Bubbling event raised by mouse-up or touch-down on the collapse icon; the section does
        /// not change IsHorizontalCollapsed itself, so listeners further up the tree decide what
        /// collapsing does.
        /// </summary>
        public static readonly RoutedEvent HorizontalCollapseClickedEvent = EventManager.RegisterRoutedEvent(
            "HorizontalCollapseClickedEventHandler",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            typeof(DetailsPageDataHistorySection));

        /// <summary>
        /// Reports whether an int geometry value really changed. Two non-null values compare by
        /// number (old -1, new 4 gives true), a missing value on either side counts as a change,
        /// and a failed cast is logged and counts as no change.
        /// </summary>
        private static bool DidGeometryDataChange(DependencyPropertyChangedEventArgs e)
        {
            var didDataChange = false;

            try
            {
                if (e.NewValue != null && e.OldValue != null)
                {
                    var newValue = (int)e.NewValue;
                    var oldValue = (int)e.OldValue;

                    didDataChange = !(newValue == oldValue) || didDataChange;
                }
                else
                {
                    didDataChange = true;
                }
            }
            catch (Exception exception)
            {
                cLogManager.LogException(exception);
            }

            return didDataChange;
        }

        /// <summary>
        /// Rebuild order matters: old columns leave first, then the title column gets its back
        /// reference and the new subtitle count, and only then are value columns created with that
        /// same count.
        /// </summary>
        private static void GeometryChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DidGeometryDataChange(e)) return;

            if (!(d is DetailsPageDataHistorySection dh)) return;

            dh.ClearControls();

            dh.TitleColumnUc.Tag = dh;
            dh.TitleColumnUc.SubtitleCount = dh.SubtitleCount;

            dh.InitializeValueColumns();
        }

        public int SubtitleCount
        {
            get => (int)GetValue(SubtitleCountProperty);
            set => SetValue(SubtitleCountProperty, value);
        }

        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        private static void RefreshDataCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DetailsPageDataHistorySection dh)) return;

            // When HistoryData becomes null, each existing column gets one loading "-" entry with
            // no highlight, so the grid keeps its shape while data reloads; the title column keeps
            // its last values. The loop casts every MainGrid child, so the grid must hold only
            // value columns.
            if (dh.HistoryData == null)
            {
                foreach (DetailsPageDataHistoryValueColumn valueColumn in dh.MainGrid.Children)
                {
                    valueColumn.ColumnValues = new DetailsPageDataHistroyColumnModel
                    {
                        HighlightColor = enumHighlightColor.none,
                        IsLoading = true,
                        ColumnValues = new List<DetailsPageDataHistoryValueModel>
                        {
                            new DetailsPageDataHistoryValueModel
                            {
                                Content = "-",
                                IsLoading = true
                            }
                        }
                    };
                }

                return;
            }

            // Title rows are set first so RefreshValueColumnValues can read their presentation
            // style and detailed data.
            dh.TitleColumnUc.ColumnValues = dh.HistoryData.TitleColumn;
            dh.RefreshValueColumnValues();
        }

        public cDetailsPageDataHistoryDataModel HistoryData
        {
            get => (cDetailsPageDataHistoryDataModel)GetValue(HistoryDataProperty);
            set => SetValue(HistoryDataProperty, value);
        }

        public bool TitleRowIsHighlighted
        {
            get => (bool)GetValue(TitleRowIsHighlightedProperty);
            set => SetValue(TitleRowIsHighlightedProperty, value);
        }

        private static void IsVerticalExpandedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DetailsPageDataHistorySection dh)) return;
            if (!(e.NewValue is bool value)) return;

            dh.TitleColumnUc.ToggleVerticalCollapse(value);

            // Expanded lets the title column size to its content by clearing the local height;
            // collapsed pins it to 60.
            if (value)
            {
                dh.TitleColumnUc.ClearValue(HeightProperty);
            }
            else
            {
                dh.TitleColumnUc.Height = 60;
            }

            // Expanded rounds only the top outer corners of the title row's two ends; collapsed
            // rounds top and bottom on each end.
            dh.TitleRowEndBorder.CornerRadius = value ? new CornerRadius(0, 7.5, 0, 0) : new CornerRadius(0, 7.5, 7.5, 0);
            dh.TitleColumnUc.TitleRowBorder.CornerRadius = value ? new CornerRadius(7.5, 0, 0, 0) : new CornerRadius(7.5, 0, 0, 7.5);

            // Expanded keeps the title row highlighted, and SetTitleRowIsHighlighted will not
            // clear it on mouse leave while expanded.
            dh.TitleRowIsHighlighted = value;

            for (var i = 0; i < dh.MainGrid.Children.Count; i++)
            {
                // Skips any child that is not a value column.
                if (!(dh.MainGrid.Children[i] is DetailsPageDataHistoryValueColumn valueColumn)) continue;

                valueColumn.ToggleVerticalCollapse(value);
            }
        }

        public bool IsVerticalExpanded
        {
            get => (bool)GetValue(IsVerticalExpandedProperty);
            set => SetValue(IsVerticalExpandedProperty, value);
        }

        public bool IsVerticalExpandLocked
        {
            get => (bool)GetValue(IsVerticalExpandLockedProperty);
            set => SetValue(IsVerticalExpandLockedProperty, value);
        }

        private static void IsHorizontalCollapsedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DetailsPageDataHistorySection dh)) return;

            dh.ApplyHorizontalCollapse();
        }

        public bool IsHorizontalCollapsed
        {
            get => (bool)GetValue(IsHorizontalCollapsedProperty);
            set => SetValue(IsHorizontalCollapsedProperty, value);
        }

        public event RoutedEventHandler HorizontalCollapseClickedEventHandler
        {
            add => AddHandler(HorizontalCollapseClickedEvent, value);
            remove => RemoveHandler(HorizontalCollapseClickedEvent, value);
        }

        /// <summary>
        /// Raised on this section, so the event bubbles from here rather than from the icon.
        /// </summary>
        private void RaiseHorizontalCollapseClickedEvent()
        {
            var horizontalCollapseClickedEventArgs = new RoutedEventArgs(HorizontalCollapseClickedEvent);
            RaiseEvent(horizontalCollapseClickedEventArgs);
        }

        private void HorizontalCollapse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RaiseHorizontalCollapseClickedEvent();
        }

        private void HorizontalCollapse_TouchDown(object sender, TouchEventArgs e)
        {
            RaiseHorizontalCollapseClickedEvent();
            e.Handled = true;
        }

        public int ShownValueColumnsCount { get; set; } = 7;

        /// <summary>
        /// Columns created by InitializeSingleValueColumn, in column order. ClearControls uses it
        /// to remove exactly those children, and list position i is paired with
        /// HistoryData.ValueColumns[i].
        /// </summary>
        private readonly List<DetailsPageDataHistoryValueColumn> ValueColumns = new List<DetailsPageDataHistoryValueColumn>();

        public DetailsPageDataHistorySection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing is removed while MainGrid has at most one column definition. Otherwise the
        /// tracked columns leave the grid, every definition after the first is dropped and the list
        /// is emptied.
        /// </summary>
        private void ClearControls()
        {
            if (MainGrid.ColumnDefinitions.Count <= 1) return;

            ValueColumns.ForEach(valueColumn =>
            {
                MainGrid.Children.Remove(valueColumn);
            });

            MainGrid.ColumnDefinitions.RemoveRange(1, MainGrid.ColumnDefinitions.Count - 1);
            ValueColumns.Clear();
        }

        /// <summary>
        /// Adds one column definition and one value column placed at columnIndex, sized from
        /// HistoryData.ValueColumnWidth, so HistoryData must be set; a null model makes this throw
        /// after the definition was already added.
        /// </summary>
        private void InitializeSingleValueColumn(int columnIndex)
        {
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            // The -0.25 side margins pull neighbouring columns a quarter unit into each other; Tag
            // gives the column a reference back to this section.
            var valueColumn = new DetailsPageDataHistoryValueColumn
            {
                SubtitleCount = SubtitleCount,
                MinWidth = HistoryData.ValueColumnWidth,
                ColumnWidth = HistoryData.ValueColumnWidth,
                Margin = new Thickness(-0.25, 0, -0.25, 0),
                Tag = this
            };

            // Hovering a value column's title cell highlights the whole title row via
            // SetTitleRowIsHighlighted.
            valueColumn.MouseEnterTitleRowEventHandler += MouseEnterTitleRow;
            valueColumn.MouseLeaveTitleRowEventHandler += MouseLeaveTitleRow;

            Grid.SetColumn(valueColumn, columnIndex);

            MainGrid.Children.Add(valueColumn);
            ValueColumns.Add(valueColumn);
        }

        private void InitializeValueColumns()
        {
            // Uses <=, so ColumnCount 3 builds four columns, indexes 0 to 3; a failing column is
            // logged and the rest are still built.
            for (var columnIndex = 0; columnIndex <= ColumnCount; columnIndex++)
            {
                try
                {
                    InitializeSingleValueColumn(columnIndex);
                }
                catch (Exception exception)
                {
                    cLogManager.LogException(exception);
                }
            }
        }

        /// <summary>
        /// Walks the built columns and the model's data columns in step: with 8 built and 5 data
        /// columns, columns 1 to 5 get data and 6 to 8 are collapsed.
        /// </summary>
        private void RefreshValueColumnValues()
        {
            try
            {
                var i = HistoryData.ValueColumns.GetEnumerator();

                foreach (var valueColumn in ValueColumns)
                {
                    try
                    {
                        if (!i.MoveNext())
                        {
                            valueColumn.Visibility = Visibility.Collapsed;
                            continue;
                        }

                        valueColumn.Width = HistoryData.ValueColumnWidth;
                        valueColumn.Visibility = Visibility.Visible;

                        // A fresh enumerator per column pairs value entry n with title row n.
                        var subtitleIndexes = HistoryData.TitleColumn.ColumnValues.GetEnumerator();
                        // Positions of title rows styled as aggregate: rows normal, aggregate,
                        // normal, aggregate give [1, 3]. The list is rebuilt for each column, and
                        // the field keeps the last one.
                        aggregateRowIndexes = Enumerable.Range(0, HistoryData.TitleColumn.ColumnValues.Count).Where(subtitleIndex => HistoryData.TitleColumn.ColumnValues[subtitleIndex].PresentationStyle == enumHistoryTitleType.aggregate).ToList();
                        valueColumn.AggregateRowIndexes = aggregateRowIndexes;
                        valueColumn.ColumnValues = i.Current;

                        // Copies each title row's DetailedData onto the value entry at the same
                        // position; entries beyond the last title row keep their own. Failures are
                        // logged per entry and per column, so one bad cell does not stop the rest.
                        foreach (var valueEntry in valueColumn.ColumnValues.ColumnValues)
                        {
                            try
                            {
                                if (subtitleIndexes.MoveNext())
                                {
                                    valueEntry.DetailedData = subtitleIndexes.Current.DetailedData;
                                }
                            }
                            catch (Exception exception)
                            {
                                cLogManager.LogException(exception);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        cLogManager.LogException(exception);
                    }
                }

                ApplyHorizontalCollapse();
            }
            catch (Exception exception)
            {
                cLogManager.LogException(exception);
            }
        }

        /// <summary>
        /// Shows the value columns that hold data, only the first ShownValueColumnsCount of them
        /// while the section is horizontally collapsed.
        /// </summary>
        private void ApplyHorizontalCollapse()
        {
            var dataColumnCount = HistoryData?.ValueColumns?.Count ?? 0;
            for (var columnIndex = 0; columnIndex < ValueColumns.Count; columnIndex++)
                ValueColumns[columnIndex].Visibility = columnIndex < dataColumnCount && (!IsHorizontalCollapsed || columnIndex < ShownValueColumnsCount) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true when the entry count differs (a null side counts as a different count) or
        /// when any entry at the same position differs in Content or IsLoading. For example, old
        /// "3","5" against new "3","6" is true at index 1. Other properties are not compared, and
        /// any exception is logged and reported as no change.
        /// </summary>
        private bool DidColumnDataChange(DetailsPageDataHistroyColumnModel oldData, DetailsPageDataHistroyColumnModel newData)
        {
            try
            {
                if (oldData?.ColumnValues?.Count != newData?.ColumnValues?.Count)
                {
                    return true;
                }

                // ReSharper disable once PossibleNullReferenceException
                for (var columnValueIndex = 0; columnValueIndex < newData.ColumnValues.Count; columnValueIndex++)
                {
                    var oldColumnValue = oldData.ColumnValues[columnValueIndex];
                    var newColumnValue = newData.ColumnValues[columnValueIndex];

                    if (!oldColumnValue.Content.Equals(newColumnValue.Content) || oldColumnValue.IsLoading != newColumnValue.IsLoading)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                cLogManager.LogException(exception);
            }

            return false;
        }

        /// <summary>
        /// Each incoming column is compared with the column at the same index of the current
        /// HistoryData (missing there means null, hence changed), and only changed columns are
        /// pushed to their value column. HistoryData itself is not assigned here. If the incoming
        /// model has more columns than were built, indexing ValueColumns throws and the outer catch
        /// ends the loop.
        /// </summary>
        public void UpdateHistoryData(cDetailsPageDataHistoryDataModel historyData)
        {
            cLogManager.LogMethodBegin(MethodBase.GetCurrentMethod());

            try
            {
                // Null input leaves everything as it is; the finally block still logs the method
                // end.
                if (historyData == null) return;

                for (var columnIndex = 0; columnIndex < historyData.ValueColumns.Count; columnIndex++)
                {
                    var oldData = HistoryData?.ValueColumns.Count > columnIndex ? HistoryData?.ValueColumns[columnIndex] : null;
                    var newData = historyData.ValueColumns[columnIndex];

                    if (DidColumnDataChange(oldData, newData))
                    {
                        ValueColumns[columnIndex]?.UpdateHistoryValues(newData);
                    }
                }
            }
            catch (Exception exception)
            {
                cLogManager.LogException(exception);
            }
            finally
            {
                cLogManager.LogMethodEnd(MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The ScrollViewer handles wheel input itself. Marking the event handled and raising a
        /// fresh MouseWheel event on its parent lets the wheel bubble on to outer containers. The
        /// e.Handled check skips events already taken.
        /// </summary>
        private void HistoryValueScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is ScrollViewer scrollViewer) || e.Handled) return;

            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };

            // ReSharper disable once PossibleNullReferenceException
            (scrollViewer.Parent as UIElement).RaiseEvent(eventArg);
        }

        /// <summary>
        /// The icon look is picked from the state before the toggle: locked shows LockClosed in
        /// Color.SoftContrast, unlocked shows LockOpen in Color.Menu.Icon. The flag flips even when
        /// sender is not an AdaptableIcon.
        /// </summary>
        private void LockIcon_Click(object sender)
        {
            try
            {
                if (sender is AdaptableIcon adaptableIcon)
                {
                    if (IsVerticalExpandLocked)
                    {
                        adaptableIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.SoftContrast");
                        adaptableIcon.SelectedInternIcon = enumInternIcons.LockClosed;
                    }
                    else
                    {
                        adaptableIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.Menu.Icon");
                        adaptableIcon.SelectedInternIcon = enumInternIcons.LockOpen;
                    }

                    adaptableIcon.BorderPadding = new Thickness(5.5);
                }

                IsVerticalExpandLocked = !IsVerticalExpandLocked;
            }
            catch (Exception exception)
            {
                cLogManager.LogException(exception);
            }
        }

        private void LockIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LockIcon_Click(sender);
        }

        private void LockIcon_TouchDown(object sender, TouchEventArgs e)
        {
            LockIcon_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Clearing the local values set in LockIcon_Click returns the icon to whatever its style
        /// provides once the pointer leaves.
        /// </summary>
        private void LockIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            // ReSharper disable once PossibleNullReferenceException
            (sender as AdaptableIcon).ClearValue(AdaptableIcon.PrimaryIconColorProperty);
            (sender as AdaptableIcon).ClearValue(AdaptableIcon.SelectedInternIconProperty);
            (sender as AdaptableIcon).ClearValue(AdaptableIcon.BorderPaddingProperty);
        }

        /// <summary>
        /// Last list of aggregate row positions computed in RefreshValueColumnValues.
        /// </summary>
        private List<int> aggregateRowIndexes = new List<int>();

        /// <summary>
        /// Highlight sets the flag and colours the title overview with Color.FunctionMarker.
        /// Un-highlight always clears the colour but leaves the flag untouched while vertically
        /// expanded, so leaving the row of an expanded section keeps TitleRowIsHighlighted true.
        /// </summary>
        private void SetTitleRowIsHighlighted(bool isHighlighted)
        {
            if (isHighlighted)
            {
                TitleRowIsHighlighted = isHighlighted;
                TitleColumnUc.TitleOverviewControl.SetResourceReference(ForegroundProperty, "Color.FunctionMarker");
            }
            else
            {
                TitleColumnUc.TitleOverviewControl.ClearValue(ForegroundProperty);
                if (!IsVerticalExpanded) TitleRowIsHighlighted = isHighlighted;
            }
        }

        private void MouseEnterTitleRow(object sender, RoutedEventArgs e)
        {
            SetTitleRowIsHighlighted(true);
        }

        private void MouseLeaveTitleRow(object sender, RoutedEventArgs e)
        {
            SetTitleRowIsHighlighted(false);
        }

        /// <summary>
        /// The end border and the collapse icon share these handlers, so hovering either lights the
        /// title row the same way as hovering a value column's title cell.
        /// </summary>
        private void TitleRowEndBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            SetTitleRowIsHighlighted(true);
        }

        private void TitleRowEndBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            SetTitleRowIsHighlighted(false);
        }
    }
}
