/*
 * Keeps a vertical stack of history section controls in step with two inputs: the geometry model
 * decides how many sections are built and their shape, and the history list is dealt out to those
 * sections in order. When the list changes, missing sections are appended, surplus ones are hidden
 * but kept for reuse, and one shared title width and one shared value width are measured from the
 * text and written back into every data model. Each section's horizontal scroll viewer reports to
 * a single handler that copies its offset to all sections. Status-border clicks bubbling up from
 * the columns drive an accordion in which one unlocked section is open at a time.
 */
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Pages.DetailsPage.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaktionslogik für DetailsPageDataHistoryCollection.xaml
    /// </summary>
    public partial class DetailsPageDataHistoryCollection : UserControl
    {
        /// <summary>
        /// Parameterless delegate type that carries the rebuild lambda into Dispatcher.Invoke,
        /// which needs a concrete delegate type rather than a bare lambda.
        /// </summary>
        private delegate void DelegateFunction();

        public FasdDesktopUi.Basics.cDataProviderBase DataProvider { get; set; }
        /// <summary>
        /// Compares ColumnCount and then SubtitleCount entry by entry, so a rebuild happens only
        /// when the shape differs. For example, old [2,4] and new [2,5] with equal ColumnCount give
        /// true because of the second entry. A null on either side counts as changed. If an
        /// exception occurs, it is logged and whatever was gathered so far is returned.
        /// </summary>
        private static bool DidGeometryDataChanged(DependencyPropertyChangedEventArgs e)
        {
            LORDALIX.Logging.cLogManager.LogMethodBegin(MethodBase.GetCurrentMethod());
            bool didChanged = false;
            try
            {
                if (e.NewValue != null && e.OldValue != null)
                {
                    var newGeometry = e.NewValue as DetailsPageDataHistoryCollectionGeometryModel;
                    var oldGeometry = e.OldValue as DetailsPageDataHistoryCollectionGeometryModel;

                    didChanged |= newGeometry.ColumnCount != oldGeometry.ColumnCount;
                    // The old list is walked by hand alongside the foreach over the new list, so
                    // both are compared position by position. A new entry with no old counterpart
                    // sets the flag.
                    var oldCounter = oldGeometry.SubtitleCount.GetEnumerator();
                    foreach (int newHistoryCount in newGeometry.SubtitleCount)
                    {
                        if (oldCounter.MoveNext())
                        {
                            didChanged |= newHistoryCount != oldCounter.Current;
                        }
                        else
                        {
                            didChanged = true;
                        }
                    }
                    didChanged |= oldCounter.MoveNext();

                }
                else
                {
                    didChanged = true;
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(MethodBase.GetCurrentMethod());
            }
            return didChanged;
        }
        /// <summary>
        /// Rebuilds the sections only when DidGeometryDataChanged reports a different shape.
        /// Assigning an equal geometry therefore leaves the existing sections and their state as
        /// they are.
        /// </summary>
        private static void GeometryChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DidGeometryDataChanged(e))
            {
                return;
            }

            (d as DetailsPageDataHistoryCollection).InitializeCollectionGeometry();
        }
        public static readonly DependencyProperty DetailsGeometryProperty = DependencyProperty.Register(nameof(DetailsGeometry), typeof(DetailsPageDataHistoryCollectionGeometryModel), typeof(DetailsPageDataHistoryCollection), new PropertyMetadata(new DetailsPageDataHistoryCollectionGeometryModel(), GeometryChangedCallback));
        public DetailsPageDataHistoryCollectionGeometryModel DetailsGeometry
        {
            get { return (DetailsPageDataHistoryCollectionGeometryModel)GetValue(DetailsGeometryProperty); }
            set { SetValue(DetailsGeometryProperty, value); }
        }

        /// <summary>
        /// Runs whenever HistoryDataList receives a new value. Sections are first added or hidden
        /// to match the list length, and column widths are computed, before RefreshData hands each
        /// section its data. RefreshData walks HistorySectionControls, so it needs the section
        /// count to be settled first.
        /// </summary>
        private static void RefreshDataCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!((d as DetailsPageDataHistoryCollection) is DetailsPageDataHistoryCollection historyCollection))
            {
                return;
            }

            historyCollection.UpdateDetailsCollection();
            historyCollection.RefreshData();
        }
        public static readonly DependencyProperty HistoryDataListProperty = DependencyProperty.Register(nameof(HistoryDataList), typeof(List<cDetailsPageDataHistoryDataModel>), typeof(DetailsPageDataHistoryCollection), new PropertyMetadata(new List<cDetailsPageDataHistoryDataModel>(), RefreshDataCallback));
        public List<cDetailsPageDataHistoryDataModel> HistoryDataList
        {
            get { return (List<cDetailsPageDataHistoryDataModel>)GetValue(HistoryDataListProperty); }
            set { SetValue(HistoryDataListProperty, value); }
        }
        /// <summary>
        /// Has no change callback, so a new value reaches the sections only on the next
        /// RefreshData.
        /// </summary>
        public static readonly DependencyProperty ShownValueColumnsCountProperty = DependencyProperty.Register(nameof(ShownValueColumnsCount), typeof(int), typeof(DetailsPageDataHistoryCollection), new PropertyMetadata(5));
        public int ShownValueColumnsCount
        {
            get { return (int)GetValue(ShownValueColumnsCountProperty); }
            set { SetValue(ShownValueColumnsCountProperty, value); }
        }
        /// <summary>
        /// Holds the same section controls as DataHistoryCollectionStackPanel.Children, added
        /// together and in the same order. An index into this list therefore matches the child
        /// index that VerticalUncollapseDataHistory uses.
        /// </summary>
        public readonly List<DetailsPageDataHistorySection> HistorySectionControls = new List<DetailsPageDataHistorySection>();
        public DetailsPageDataHistoryCollection()
        {
            InitializeComponent();
            AddCustomEventHandlers();
        }
        /// <summary>
        /// Status-border clicks raised inside any section bubble up to this control. One handler
        /// can therefore collapse the other sections while expanding the clicked one.
        /// </summary>
        private void AddCustomEventHandlers()
        {
            AddHandler(DetailsPageDataHistoryValueColumn.StatusBorderClickedEvent, new RoutedEventHandler(ChangedVerticalCollapseEvent));
            AddHandler(DetailsPageDataHistoryTitleColumn.StatusBorderClickedEvent, new RoutedEventHandler(ChangedVerticalCollapseEvent));
        }
        /// <summary>
        /// Discards every existing section and creates one per SubtitleCount entry. For example,
        /// [3,1] yields two sections with SubtitleCount 3 and 1, each using the geometry's
        /// ColumnCount.
        /// </summary>
        private void InitializeCollectionGeometry()
        {
            LORDALIX.Logging.cLogManager.LogMethodBegin(MethodBase.GetCurrentMethod());

            try
            {
                if (DesignerProperties.GetIsInDesignMode(this) || DetailsGeometry is null)
                {
                    return;
                }

                // Invoke is synchronous: it waits for the lambda to run on the UI thread at
                // Background priority before returning.
                this.Dispatcher.Invoke(DispatcherPriority.Background, new DelegateFunction(() =>
                {
                    // Both the panel and the list are cleared together so they keep the same order
                    // and length.
                    DataHistoryCollectionStackPanel.Children.Clear();
                    HistorySectionControls.Clear();

                    //add HistorySections
                    for (int i = 0; i < DetailsGeometry.SubtitleCount.Count; i++)
                    {
                        var historySection = new DetailsPageDataHistorySection()
                        {
                            ColumnCount = DetailsGeometry.ColumnCount,
                            SubtitleCount = DetailsGeometry.SubtitleCount[i],
                            Margin = new Thickness(0, 0, 0, 10)
                        };
                        // Every section reports its horizontal scrolling to the shared handler,
                        // which keeps the value columns of all sections aligned.
                        historySection.HistoryValueScrollViewer.ScrollChanged += HistoryValueScrollViewer_ScrollChanged;
                        DataHistoryCollectionStackPanel.Children.Add(historySection);
                        HistorySectionControls.Add(historySection);
                    }

                    return;

                }));
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Takes the offset from whichever section scrolled and applies it to every section,
        /// including the sender. Sections already at that offset are left where they are.
        /// </summary>
        private void HistoryValueScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            foreach (DetailsPageDataHistorySection historyControl in this.HistorySectionControls)
            {
                historyControl.HistoryValueScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }
        public void ToggleHorizontalCollapseHistory(bool isHorizontalVisible)
        {
            // The flag is inverted: passing true makes the horizontal part visible by clearing
            // IsHorizontalCollapsed on every section.
            HistorySectionControls.ForEach((historyControl) => historyControl.IsHorizontalCollapsed = !isHorizontalVisible);
        }
        /// <summary>
        /// With a null list nothing changes. Otherwise the section count is matched to the data
        /// first and the widths are computed afterwards.
        /// </summary>
        private void UpdateDetailsCollection()
        {
            LORDALIX.Logging.cLogManager.LogMethodBegin(MethodBase.GetCurrentMethod());
            try
            {
                if (HistoryDataList is null)
                {
                    return;
                }

                UpdateHistorySections();

                UpdateColumnWidths();
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(MethodBase.GetCurrentMethod());
            }
        }
        private void UpdateHistorySections()
        {
            try
            {
                // Difference between the data count and the section count. For example, 5 entries
                // and 3 sections give 2, so two sections are appended. 2 entries and 4 sections
                // give -2, so the last two sections are collapsed.
                int unusedHistory = HistoryDataList.Count - HistorySectionControls.Count;
                if (unusedHistory > 0)
                {
                    for (int i = 0; i < unusedHistory; i++)
                    {
                        // Sections added here take ColumnCount from the current geometry, while
                        // SubtitleCount is int.MinValue instead of a geometry entry.
                        var historySection = new DetailsPageDataHistorySection()
                        {
                            ColumnCount = DetailsGeometry.ColumnCount,
                            SubtitleCount = int.MinValue,
                            Margin = new Thickness(0, 0, 0, 10)
                        };
                        historySection.HistoryValueScrollViewer.ScrollChanged += HistoryValueScrollViewer_ScrollChanged;
                        DataHistoryCollectionStackPanel.Children.Add(historySection);
                        HistorySectionControls.Add(historySection);
                    }
                }
                else if (unusedHistory < 0 && HistorySectionControls.Count + unusedHistory >= 0)
                {
                    foreach (var section in HistorySectionControls.Skip(HistorySectionControls.Count + unusedHistory))
                    {
                        section.Visibility = Visibility.Collapsed;
                    }
                }

                // Makes the first data-count sections visible again, including any that an
                // earlier, shorter list had collapsed.
                HistorySectionControls.GetRange(0, HistoryDataList.Count).ForEach((section) =>
                {
                    section.Visibility = Visibility.Visible;
                });
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// Handles a status-border click. The clicked element's Tag must hold its
        /// DetailsPageDataHistorySection, otherwise nothing happens. Locked sections ignore the
        /// click.
        /// </summary>
        private void ChangedVerticalCollapseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                var sender_frameworkElement = e.OriginalSource as FrameworkElement;
                if (sender_frameworkElement is null)
                {
                    return;
                }
                var historyControl = sender_frameworkElement.Tag as DetailsPageDataHistorySection;
                if (historyControl is null)
                {
                    return;
                }

                if (historyControl.IsVerticalExpandLocked)
                {
                    return;
                }

                // The state is read before the loop below, because that loop also sets the clicked
                // section to collapsed. Clicking a collapsed section opens it alone, and clicking
                // an open one closes it.
                bool needsToBeExpanded = !historyControl.IsVerticalExpanded;
                foreach (DetailsPageDataHistorySection historySection in HistorySectionControls)
                {
                    if (historySection.IsVerticalExpandLocked)
                    {
                        continue;
                    }
                    historySection.IsVerticalExpanded = false;
                }

                if (needsToBeExpanded)
                {
                    // Expansion goes through VerticalUncollapseDataHistory so the opened section
                    // is also scrolled to the top of the view.
                    VerticalUncollapseDataHistory(historyControl);
                }
                else
                {
                    historyControl.IsVerticalExpanded = needsToBeExpanded;
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// Finds the widest title and value over all entries, each starting from a floor of 50. The
        /// value width is capped at 140, then both get padding. For example, title widths 120 and
        /// 180 give 195, and value widths 90 and 200 give min(200,140)+10 = 150.
        /// </summary>
        private void UpdateColumnWidths()
        {
            try
            {
                double titleColumnWidth = 50;
                double valueColumnWidth = 50;
                foreach (var detailsData in HistoryDataList)
                {
                    double currentTitleWidth = GetTitleColumnWidth(detailsData);
                    double currentValueWidth = GetValueColumnWidth(detailsData);

                    if (currentTitleWidth > titleColumnWidth)
                    {
                        titleColumnWidth = currentTitleWidth;
                    }
                    if (currentValueWidth > valueColumnWidth)
                    {
                        valueColumnWidth = currentValueWidth;
                    }
                }

                valueColumnWidth = Math.Min(valueColumnWidth, 140);

                // Every entry receives the same widths, so columns line up from one section to the
                // next.
                foreach (var detailsData in HistoryDataList)
                {
                    detailsData.TitleColumnWidth = titleColumnWidth + 15;
                    detailsData.ValueColumnWidth = valueColumnWidth+10;
                }

            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// Hides the whole control when there is no data. Otherwise it pairs sections with list
        /// entries in order. Sections left over after the list runs out get null HistoryData.
        /// </summary>
        private void RefreshData()
        {
            LORDALIX.Logging.cLogManager.LogMethodBegin(MethodBase.GetCurrentMethod());
            try
            {
                if (HistoryDataList is null || HistoryDataList.Count == 0)
                {
                    this.Visibility = Visibility.Collapsed;
                    return;
                }

                this.Visibility = Visibility.Visible;

                var historyDataEnumerator = HistoryDataList.GetEnumerator();

                foreach (var historySectionControl in HistorySectionControls)
                {
                    if (historyDataEnumerator.MoveNext())
                    {
                        var historyData = historyDataEnumerator.Current;
                        // Only sections that receive data get the current ShownValueColumnsCount.
                        // The others keep their previous value.
                        historySectionControl.ShownValueColumnsCount = ShownValueColumnsCount;
                        historySectionControl.HistoryData = historyData;
                    }
                    else
                    {
                        historySectionControl.HistoryData = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Feeds new data to the sections whose values changed, without rebuilding the others. While
        /// the current HistoryDataList is empty, a non-empty argument is stored whole. Entry i of the
        /// new list is compared with the old entry at the same position, and only section i is
        /// updated when they differ.
        /// </summary>
        public void UpdateHistory(List<cDetailsPageDataHistoryDataModel> historyData)
        {
            try
            {
                if (HistoryDataList is null || HistoryDataList.Count == 0)
                {
                    if (historyData?.Count > 0)
                    {
                        this.HistoryDataList = historyData;
                        return;
                    }
                    this.Visibility = Visibility.Collapsed;
                    return;
                }

                this.Visibility = Visibility.Visible;

                var historyDataEnumerator = HistoryDataList.GetEnumerator();
                for (int i = 0; i < historyData.Count; i++)
                {
                    var newDataModel = historyData[i];
                    historyDataEnumerator.MoveNext();
                    var oldDataModel = historyDataEnumerator.Current;

                    if (i < HistorySectionControls.Count && DidHistoryCategoryChange(oldDataModel, newDataModel))
                    {
                        HistorySectionControls[i]?.UpdateHistoryData(newDataModel);
                    }
                }
                // Assigning a different list instance raises RefreshDataCallback. That callback
                // again matches the section count, computes widths and sets HistoryData on every
                // section.
                this.HistoryDataList = historyData;

                UpdateColumnWidths();
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// Reports a change when either side is null or the number of value columns differs.
        /// Otherwise it compares the Content of paired values column by column. Values beyond the
        /// shorter ColumnValues list of a pair are not compared, and the title column is not
        /// compared at all. For example, "12","15" against "12","16" returns true. Otherwise, or
        /// after a logged exception, it returns false.
        /// </summary>
        private bool DidHistoryCategoryChange(cDetailsPageDataHistoryDataModel oldValue, cDetailsPageDataHistoryDataModel newValue)
        {
            LORDALIX.Logging.cLogManager.LogMethodBegin(MethodBase.GetCurrentMethod());
            try
            {
                if (oldValue is null || newValue is null)
                {
                    return true;
                }
                if (oldValue.ValueColumns.Count != newValue.ValueColumns.Count)
                {
                    return true;
                }

                var newValueColumnsItr = newValue.ValueColumns.GetEnumerator();
                foreach (var oldValueColumn in oldValue.ValueColumns)
                {
                    if (newValueColumnsItr.MoveNext())
                    {
                        var newColumnItr = newValueColumnsItr.Current.ColumnValues.GetEnumerator();
                        foreach (var oldValueHistory in oldValueColumn.ColumnValues)
                        {
                            if (newColumnItr.MoveNext())
                            {
                                if (!oldValueHistory.Content.Equals(newColumnItr.Current.Content))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(MethodBase.GetCurrentMethod());
            }
            return false;
        }
        /// <summary>
        /// Title styles used only for text measurement. They are loaded once by SetStyles when the
        /// control is initialized, so they must be set before any width is calculated.
        /// </summary>
        private Style titleColumnOverViewTitleStyle;
        private Style titleColumnMainTitleStyle;
        private Style titleCoumnSubTitleStyle;

        /// <summary>
        /// FindResource throws if a key cannot be resolved from this control or its ancestors.
        /// </summary>
        private void SetStyles()
        {
            titleColumnOverViewTitleStyle = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.OverviewTitle");
            titleColumnMainTitleStyle = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.MainTitle");
            titleCoumnSubTitleStyle = (Style)this.FindResource("DetailsPage.DataHistory.TitleColumn.SubTitle");
        }

        /// <summary>
        /// Measures the text as one unwrapped line, using the font family, style, weight, stretch
        /// and size of the given control and a pixels-per-dip of 1. The result is in
        /// device-independent units.
        /// </summary>
        private static Size MeasureStringSize(string stringToMeasure, Control controlOfText)
        {
            var formatted = new FormattedText(
                stringToMeasure,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(controlOfText.FontFamily, controlOfText.FontStyle, controlOfText.FontWeight, controlOfText.FontStretch),
                controlOfText.FontSize, Brushes.Black, new NumberSubstitution(), 1);

            return new Size(formatted.Width, formatted.Height);

        }
        /// <summary>
        /// Starts from the overview title width plus 90. Each row is measured in the style matching
        /// its PresentationStyle, and a row wider than the current value sets the width to that row
        /// plus 70. For example, an overview of 100 gives 190, a 150 row keeps 190, and a 200 row
        /// raises it to 270.
        /// </summary>
        private double GetTitleColumnWidth(cDetailsPageDataHistoryDataModel detailsData)
        {
            // A throwaway TextBox carries the style only so its font properties can be passed to
            // MeasureStringSize. It is never shown.
            TextBox textBox = new TextBox() { Style = titleColumnOverViewTitleStyle };
            double columnWidth = MeasureStringSize(detailsData.TitleColumn.Content, textBox).Width + 90;

            foreach (var column in detailsData.TitleColumn.ColumnValues)
            {
                Style usedStyle;
                // Anything other than subValue is measured like a main title.
                switch (column.PresentationStyle)
                {
                    case enumHistoryTitleType.value:
                        usedStyle = titleColumnMainTitleStyle;
                        break;

                    case enumHistoryTitleType.subValue:
                        usedStyle = titleCoumnSubTitleStyle;
                        break;

                    default:
                        usedStyle = titleColumnMainTitleStyle;
                        break;
                }
                double currentColumnWidth = MeasureStringSize(column.Content, new TextBox() { Style = usedStyle }).Width;

                columnWidth = columnWidth < currentColumnWidth ? currentColumnWidth + 70 : columnWidth;
            }

            return columnWidth;
        }
        /// <summary>
        /// Returns the widest value across all value columns, with a floor of 55, plus 30. The
        /// result is therefore at least 85, so after UpdateColumnWidths the value column ends
        /// between 95 and 150.
        /// </summary>
        private double GetValueColumnWidth(cDetailsPageDataHistoryDataModel detailsData)
        {
            double columnWidth = 55;
            foreach (var columns in detailsData.ValueColumns)
            {
                foreach (var column in columns.ColumnValues)
                {
                    // All values are measured in the overview title style, applied to a plain
                    // Control.
                    Size stringSize = MeasureStringSize(column.Content, new Control() { Style = titleColumnOverViewTitleStyle });

                    columnWidth = stringSize.Width > columnWidth ? stringSize.Width : columnWidth;
                }
            }
            return columnWidth + 30;
        }
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            SetStyles();
        }
        /// <summary>
        /// Converts the section to its child index in the stack panel and delegates to the index
        /// overload, logging any exception.
        /// </summary>
        public void VerticalUncollapseDataHistory(DetailsPageDataHistorySection historySection)
        {
            try
            {
                int historyIndex = DataHistoryCollectionStackPanel.Children.IndexOf(historySection);
                VerticalUncollapseDataHistory(historyIndex);

            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// Indexes at or beyond the child count are ignored. Every unlocked section is collapsed,
        /// and then the target is expanded even if it is locked.
        /// </summary>
        public void VerticalUncollapseDataHistory(int historyIndex)
        {
            try
            {
                if (historyIndex >= DataHistoryCollectionStackPanel.Children.Count)
                {
                    return;
                }

                HistorySectionControls.ForEach((historyControl) =>
                {
                    if (!historyControl.IsVerticalExpandLocked)
                    {
                        historyControl.IsVerticalExpanded = false;
                    }
                });
                (DataHistoryCollectionStackPanel.Children[historyIndex] as DetailsPageDataHistorySection).IsVerticalExpanded = true;

                // Because of the async lambda, Invoke returns at the first await. The
                // one-millisecond delay lets the dispatcher handle pending work, such as the
                // layout of the newly expanded section, before its position is read.
                this.Dispatcher.Invoke(async () =>
                {
                    await Task.Delay(1);
                    var scrollToElement = (DataHistoryCollectionStackPanel.Children[historyIndex] as DetailsPageDataHistorySection);
                    // The section's top-left corner is converted into stack-panel coordinates.
                    // Scrolling to that Y places the section's top at the top of the viewport.
                    Point elementPoint = scrollToElement.TranslatePoint(new Point(0, 0), DataHistoryCollectionStackPanel);
                    DetailsCollectionScrollViewer.ScrollToVerticalOffset(elementPoint.Y);
                });
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// Sets every unlocked section at once: true collapses them and false expands them. Locked
        /// sections keep their state.
        /// </summary>
        public void ToggleVerticalCollapseDetails(bool collapse)
        {
            try
            {
                foreach (DetailsPageDataHistorySection historyControl in HistorySectionControls)
                {
                    if (!historyControl.IsVerticalExpandLocked)
                    {
                        historyControl.IsVerticalExpanded = !collapse; ;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
        /// <summary>
        /// The "-" run collapses all sections. Mouse and touch are wired to the same call.
        /// </summary>
        private void CollapseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ToggleVerticalCollapseDetails(true);
        }

        private void CollapseButton_TouchDown(object sender, TouchEventArgs e)
        {
            ToggleVerticalCollapseDetails(true);
            e.Handled = true;
        }

        /// <summary>
        /// The "+" run expands all unlocked sections. Mouse and touch are wired to the same call.
        /// </summary>
        private void UnCollapseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ToggleVerticalCollapseDetails(false);
        }

        private void UnCollapseButton_TouchDown(object sender, TouchEventArgs e)
        {
            ToggleVerticalCollapseDetails(false);
            e.Handled = true;
        }

        /// <summary>
        /// Every key pressed inside the scroll area is marked handled in the tunnelling phase. As a
        /// result the ScrollViewer does not scroll from the keyboard, and the bubbling KeyDown
        /// reaches no handler that skips handled events.
        /// </summary>
        private void DetailsCollectionScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
