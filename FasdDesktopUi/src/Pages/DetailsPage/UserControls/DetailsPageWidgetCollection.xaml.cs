/*
 * Shows a horizontally scrolling row of DetailsPageWidget controls, each wrapped in a padded
 * Border inside a StackPanel that starts with an empty Border from the markup. Assigning
 * WidgetGeometryList rebuilds the row, but only when the title or detail counts differ. Assigning
 * WidgetDataList first adds any missing widgets and then hands each data list to the widget at the
 * same index, giving all widgets one shared height computed from the titles. UpdateWidgetData
 * reassigns only the widgets whose values changed, except right after a case change, when every
 * widget is reassigned. Clicking or touching a TextBlock copies its text, the mouse wheel scrolls
 * sideways, and SetEditMode passes its flag to every widget.
 */
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.DetailsPage.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaktionslogik für DetailsPageWidgetCollection.xaml
    /// </summary>
    public partial class DetailsPageWidgetCollection : UserControl
    {
        /// <summary>
        /// The default value is a single empty list shared by all instances. The callback runs only
        /// when a different list reference is assigned, so changing the current list in place does
        /// not rebuild anything.
        /// </summary>
        public static readonly DependencyProperty WidgetGeometryListProperty =
            DependencyProperty.Register("WidgetGeometryList",
                typeof(List<DetailsPageWidgetGeometryModel>),
                typeof(DetailsPageWidgetCollection),
                new PropertyMetadata(
                    new List<DetailsPageWidgetGeometryModel>(),
                    new PropertyChangedCallback(GeometryChangedCallback)));

        /// <summary>
        /// Walks the new list and the old list side by side and reports a change when any pair
        /// differs in WidgetTitleCount or WidgetDetailCount, when the lists differ in length, or
        /// when either side is null. For example, old counts (2,3),(1,1) against new (2,3),(1,2)
        /// gives true. An exception is logged, and the result gathered so far is returned.
        /// </summary>
        private static bool DidGeometryDataChanged(DependencyPropertyChangedEventArgs e)
        {
            var result = false;

            try
            {
                if (e.NewValue != null && e.OldValue != null)
                {
                    var oldList = e.OldValue as List<DetailsPageWidgetGeometryModel>;
                    var oldEnum = oldList.GetEnumerator();

                    foreach (var isValue in e.NewValue as List<DetailsPageWidgetGeometryModel>)
                    {
                        if (oldEnum.MoveNext())
                        {
                            result |= isValue.WidgetTitleCount != oldEnum.Current.WidgetTitleCount;
                            result |= isValue.WidgetDetailCount != oldEnum.Current.WidgetDetailCount;
                        }
                        else
                        {
                            // The new list has more entries than the old one. This case also
                            // covers the first real assignment after the empty default list.
                            result = true;
                            break;
                        }
                    }
                    result |= oldEnum.MoveNext();
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Rebuilding clears every widget and its data, so it is skipped unless
        /// DidGeometryDataChanged finds a difference.
        /// </summary>
        private static void GeometryChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DidGeometryDataChanged(e))
                return;

            (d as DetailsPageWidgetCollection).InitializeCollectionGeometry();
        }

        public List<DetailsPageWidgetGeometryModel> WidgetGeometryList
        {
            get { return (List<DetailsPageWidgetGeometryModel>)GetValue(WidgetGeometryListProperty); }
            set { SetValue(WidgetGeometryListProperty, value); }
        }

        public static readonly DependencyProperty WidgetDataListProperty =
            DependencyProperty.Register("WidgetDataList",
                typeof(List<List<cWidgetValueModel>>),
                typeof(DetailsPageWidgetCollection),
                new PropertyMetadata(
                    new List<List<cWidgetValueModel>>(),
                    new PropertyChangedCallback(RefreshDataCallback)));

        /// <summary>
        /// UpdateWidgetBar must run first so that there is a widget for every data list before
        /// RefreshData pairs them by index.
        /// </summary>
        private static void RefreshDataCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DetailsPageWidgetCollection control)
            {
                control.UpdateWidgetBar();
                control.RefreshData();
            }
        }

        public List<List<cWidgetValueModel>> WidgetDataList
        {
            get { return (List<List<cWidgetValueModel>>)GetValue(WidgetDataListProperty); }
            set { SetValue(WidgetDataListProperty, value); }
        }

        /// <summary>
        /// True at start and set again on every case change, so the next UpdateWidgetData reassigns
        /// all widgets. UpdateWidgetData clears it only after it succeeds.
        /// </summary>
        private bool isNewCase = true;
        /// <summary>
        /// Loaded in the Initialized handler and used only by GetWidgetHeight to measure titles.
        /// </summary>
        Style widgetTitleStyle;
        /// <summary>
        /// Kept in the same order as WidgetDataList, so index i pairs a widget with data list i.
        /// </summary>
        private readonly List<DetailsPageWidget> WidgetControls = new List<DetailsPageWidget>();

        public DetailsPageWidgetCollection()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Subscribes to a static event only while loaded, so any case change reaches this
            // instance then. A reload counts as a case change, since changes while unloaded are missed.
            Loaded += DetailsPageWidgetCollection_Loaded;
            Unloaded += DetailsPageWidgetCollection_Unloaded;
        }

        private void DetailsPageWidgetCollection_Loaded(object sender, RoutedEventArgs e)
        {
            isNewCase = true;
            cDataProviderBase.CaseChanged -= CaseChangedHandler;
            cDataProviderBase.CaseChanged += CaseChangedHandler;
        }

        private void DetailsPageWidgetCollection_Unloaded(object sender, RoutedEventArgs e)
        {
            cDataProviderBase.CaseChanged -= CaseChangedHandler;
        }

        private void CaseChangedHandler(object sender, EventArgs args)
        {
            isNewCase = true;
        }

        private void InitializeCollectionGeometry()
        {
            var log = MethodBase.GetCurrentMethod();
            LORDALIX.Logging.cLogManager.LogMethodBegin(log);

            try
            {
                if (DesignerProperties.GetIsInDesignMode(this) || WidgetGeometryList == null)
                    return;

                WidgetControls.Clear();
                // Removes every panel child except the first one, the empty Border from the markup.
                // WidgetControls is cleared at the same time, so it lists only the widgets added below.
                WidgetSectionStackPanel.Children.RemoveRange(1, WidgetSectionStackPanel.Children.Count - 1);

                // Adds one container per geometry entry, and each widget gets its geometry at
                // creation.
                for (int i = 0; i < WidgetGeometryList.Count; ++i)
                {
                    var newContainer = new Border
                    {
                        Background = Brushes.Transparent,
                        AllowDrop = true,
                        Padding = new Thickness(0, 0, 25, 0),
                        Tag = "WidgetDataBorder"
                    };

                    var newWidgetControl = new DetailsPageWidget() { WidgetGeometry = WidgetGeometryList[i] };
                    newContainer.Child = newWidgetControl;

                    WidgetSectionStackPanel.Children.Add(newContainer);
                    WidgetControls.Add(newWidgetControl);
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(log);
            }
        }

        private void UpdateWidgetBar()
        {
            var log = MethodBase.GetCurrentMethod();
            LORDALIX.Logging.cLogManager.LogMethodBegin(log);

            try
            {
                if (WidgetDataList == null)
                    return;

                // Adds widgets without geometry when more data lists arrive than widgets exist.
                // Extra widgets are never removed here, and RefreshData hides them instead.
                if (WidgetDataList.Count > WidgetControls.Count)
                {
                    int missingWidgetCount = WidgetDataList.Count - WidgetControls.Count;
                    LORDALIX.Logging.cLogManager.LogEntry($"WidgetCollection - {missingWidgetCount} widgets were missing and had to be added.");

                    for (int i = 0; i < missingWidgetCount; ++i)
                    {
                        var newContainer = new Border
                        {
                            Background = Brushes.Transparent,
                            AllowDrop = true,
                            Padding = new Thickness(0, 0, 25, 0),
                            Tag = "WidgetDataBorder"
                        };

                        var newWidgetControl = new DetailsPageWidget();
                        newContainer.Child = newWidgetControl;

                        WidgetSectionStackPanel.Children.Add(newContainer);
                        WidgetControls.Add(newWidgetControl);
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(log);
            }
        }

        private void RefreshData()
        {
            var log = MethodBase.GetCurrentMethod();
            LORDALIX.Logging.cLogManager.LogMethodBegin(log);

            try
            {
                if (WidgetDataList == null)
                    return;

                var widgetDataEnum = WidgetDataList.GetEnumerator();
                // Walks the widgets and the data lists together. Widgets left over after the data
                // runs out are cleared and hidden.
                foreach (var widget in WidgetControls)
                {
                    if (widgetDataEnum.MoveNext())
                    {
                        var currentValue = widgetDataEnum.Current;
                        // Every widget gets the same height, because GetWidgetHeight takes the
                        // tallest of all data lists.
                        widget.WidgetHeight = GetWidgetHeight();
                        // A null or empty data list collapses the widget, so it takes no space.
                        // Widgets that have no data list at all are set to Hidden and keep their
                        // space.
                        widget.Visibility = currentValue?.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        widget.WidgetData = currentValue;
                    }
                    else
                    {
                        widget.WidgetData = null;
                        widget.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(log);
            }
        }

        /// <summary>
        /// While WidgetDataList holds no entry, a non-empty argument is stored whole through the
        /// property. Entries are matched by position, and a new list longer than the stored one
        /// compares its extra entries against null, which counts as changed.
        /// </summary>
        public void UpdateWidgetData(List<List<cWidgetValueModel>> widgetData)
        {
            try
            {
                if (WidgetDataList == null || WidgetDataList.Count == 0)
                {
                    if (widgetData?.Count > 0)
                        WidgetDataList = widgetData;
                    return;
                }

                var widgetDataEnum = WidgetDataList.GetEnumerator();
                for (int i = 0; i < widgetData.Count; ++i)
                {
                    var currentValue = widgetData[i];
                    widgetDataEnum.MoveNext();
                    var oldValues = widgetDataEnum.Current;

                    var dataChanged = isNewCase || DidWidgetCategoryChange(oldValues, currentValue);

                    LORDALIX.Logging.cLogManager.LogEntry($"WidgetCollection - WidgetData for Widget {i} did {(dataChanged ? "" : "NOT")} change.");

                    // An index past WidgetControls is skipped here; the store below adds the
                    // missing widgets and fills them.
                    if (dataChanged && i < WidgetControls.Count && WidgetControls[i] != null)
                        WidgetControls[i].WidgetData = currentValue;
                }

                // Storing a different list reference triggers RefreshDataCallback, which runs
                // UpdateWidgetBar and RefreshData. Passing the same instance that is already
                // stored triggers nothing.
                WidgetDataList = widgetData;
                isNewCase = false;
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Reports a change when either list is null, when the counts differ, or when any pair of
        /// Value entries is not Equal. For example, values a,b against a,c gives true at the second
        /// pair. Only Value is compared, so a change to Title alone counts as unchanged. An
        /// exception is logged and returns false.
        /// </summary>
        bool DidWidgetCategoryChange(List<cWidgetValueModel> oldValue, List<cWidgetValueModel> newValue)
        {
            var log = MethodBase.GetCurrentMethod();
            LORDALIX.Logging.cLogManager.LogMethodBegin(log);

            try
            {
                if (oldValue == null || newValue == null)
                    return true;

                if (oldValue.Count != newValue.Count)
                    return true;

                var newValueEnumerator = newValue.GetEnumerator();

                foreach (var oldWidgetData in oldValue)
                {
                    if (newValueEnumerator.MoveNext())
                    {
                        var newWidgetData = newValueEnumerator.Current;
                        if (!oldWidgetData.Value.Equals(newWidgetData.Value))
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
            finally
            {
                LORDALIX.Logging.cLogManager.LogMethodEnd(log);
            }

            return false;
        }

        private void SetStyles()
        {
            widgetTitleStyle = (Style)FindResource("DetailsPage.Widget.Title");
        }

        private static Size MeasureStringSize(string stringToMeasure, Control controlOfText)
        {
            // Builds the typeface from the control's font settings and measures the text at a
            // scale of 1.0 pixels per DIP.
            var formattedText = new FormattedText(stringToMeasure, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(controlOfText.FontFamily, controlOfText.FontStyle, controlOfText.FontWeight, controlOfText.FontStretch), controlOfText.FontSize, Brushes.Black, new NumberSubstitution(), 1.0);
            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// For each data list, adds 14 to the measured height of each non-null title, adds 4 at the
        /// end, and returns the largest total, with 150 as the floor. For example, three titles 16
        /// tall give 3×30+4 = 94, so 150 is returned. Six such titles give 184.
        /// </summary>
        private double GetWidgetHeight()
        {
            double minHeight = 150;
            foreach (var widget in WidgetDataList)
            {
                if (widget == null)
                    continue;

                double currentHeight = 0;
                foreach (var data in widget)
                {
                    if (data.Title != null)
                        currentHeight += MeasureStringSize(data.Title, new Control() { Style = widgetTitleStyle }).Height + 14;
                }

                currentHeight += 4;

                if (currentHeight > minHeight)
                    minHeight = currentHeight;
            }

            return minHeight;
        }

        private void DetailsPageWidgetCollection_Initialized(object sender, EventArgs e)
        {
            SetStyles();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer svSender = sender as ScrollViewer;

            if (svSender == null)
                return;

            // Subtracts the wheel delta from the current offset, so a delta of 120 at offset 300
            // scrolls to 180.
            var newScrollAmount = svSender.HorizontalOffset - e.Delta;
            svSender.ScrollToHorizontalOffset(newScrollAmount);
        }

        private void ScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every preview key press as handled stops keys from scrolling the viewer and
            // keeps them from reaching the child controls.
            e.Handled = true;
        }

        /// <summary>
        /// Acts only when the element directly under the pointer is a TextBlock. Any clipboard
        /// failure is ignored.
        /// </summary>
        private void WidgetSectionStackPanel_Click(object originalSource)
        {
            try
            {
                TextBlock textBlock = originalSource as TextBlock;

                if (textBlock == null)
                    return;

                System.Windows.Forms.Clipboard.SetText(textBlock.Text);
            }
            catch { }
        }

        private void WidgetSectionStackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WidgetSectionStackPanel_Click(e.OriginalSource);
        }

        private void WidgetSectionStackPanel_TouchDown(object sender, TouchEventArgs e)
        {
            WidgetSectionStackPanel_Click(e.OriginalSource);
        }

        public void SetEditMode(bool isActive)
        {
            try
            {
                // Walks the panel's children rather than WidgetControls, so it reaches every
                // Border-wrapped widget in the panel.
                foreach (var container in WidgetSectionStackPanel.Children)
                {
                    if (container is Border border && border.Child is DetailsPageWidget dpw)
                        dpw.SetEditMode(isActive);
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
    }
}
