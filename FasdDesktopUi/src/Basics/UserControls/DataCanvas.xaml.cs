/*
 * Hosts one content area that shows either a dynamic chart, a detailed chart or a detail table,
 * along with recommendations and a quick-action status monitor. Setting DataCanvasData routes its
 * parts to the child controls and resets the status monitor; setting DataProvider hooks the
 * provider's DataRefreshed event when the data carries a detail loader. On a refresh the handler
 * reloads data through the stored async loaders and assigns a fresh model, which runs the same
 * routing again. Closing collapses the parent, cancels the quick action and raises a bubbling
 * DataCanvasWasClosed event.
 */
#pragma warning disable 1591

using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.DetailsPage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaktionslogik für DetailView.xaml
    /// </summary>
    [ContentProperty("MainStackPanel")] // Diese Ressource hier enthält als Child die zu verwendenden GUI-Elemente
    public partial class DataCanvas : UserControl
    {
        /// <summary>
        /// Kept in a field so its DataRefreshed subscription can be moved when the provider or the
        /// canvas data changes.
        /// </summary>
        private cDataProviderBase dataProvider;
        public cDataProviderBase DataProvider
        {
            get { return dataProvider; }
            set
            {
                // Subscribes only when the current canvas data has a detail loader; the old
                // provider is unhooked first, so switching providers leaves the handler on the new
                // one.
                if (DataCanvasData.GetDetailedDataAsync != null)
                {
                    if (dataProvider != null)
                        dataProvider.HealthCardDataHelper.DataRefreshed -= HealthCardDataHelper_DataRefreshed;
                
                    value.HealthCardDataHelper.DataRefreshed += HealthCardDataHelper_DataRefreshed;
                }

                dataProvider = value;
                // The status monitor receives the same provider, also when no subscription is
                // made.
                QuickActionStatusUc.DataProvider = value;
            }
        }

        /// <summary>
        /// Runs on every assignment of DataCanvasData, including the ones made by the refresh
        /// handler.
        /// </summary>
        static void DataCanvasDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                cDataCanvasDataModel oldData = e.OldValue as cDataCanvasDataModel;
                cDataCanvasDataModel newData = e.NewValue as cDataCanvasDataModel;

                DataCanvas dataCanvasUc = d as DataCanvas;
                if (dataCanvasUc == null)
                    return;
                // Moves the refresh subscription along with the data: it is dropped if the old
                // data had a detail loader and added if the new data has one.
                if (dataCanvasUc.dataProvider != null)
                {
                    if (oldData.GetDetailedDataAsync != null) dataCanvasUc.dataProvider.HealthCardDataHelper.DataRefreshed -= dataCanvasUc.HealthCardDataHelper_DataRefreshed;
                    if (newData.GetDetailedDataAsync != null) dataCanvasUc.dataProvider.HealthCardDataHelper.DataRefreshed += dataCanvasUc.HealthCardDataHelper_DataRefreshed;
                }

                // Any running quick-action display is cancelled before the new content is set, so
                // every data change, a refresh included, ends it.
                dataCanvasUc.QuickActionStatusUc.CancelQuickAction();

                dataCanvasUc.RecommendationUc.RecommendationData = dataCanvasUc.DataCanvasData.RecommendationData;
                dataCanvasUc.RecommendationUc.CloseButtonClickedAction = dataCanvasUc.CloseDataCanvas;

                // Exactly one content control receives data, chosen by precedence: ChartData wins,
                // then DetailedChartData, then the detail table. For example, ChartData null with
                // DetailedChartData set shows the detailed chart and clears the table and the
                // dynamic chart.
                if (dataCanvasUc.DataCanvasData.ChartData == null && dataCanvasUc.DataCanvasData.DetailedChartData == null)
                {
                    dataCanvasUc.DetailedDataUc.DetailedInformationData = dataCanvasUc.DataCanvasData.DetailedData;
                    dataCanvasUc.DetailedDataUc.CloseButtonClickedAction = dataCanvasUc.CloseDataCanvas;
                    dataCanvasUc.DetailedChartUc.ChartData = null;
                    dataCanvasUc.DynamicChartUc.ChartData = null;
                }
                else if (dataCanvasUc.DataCanvasData.ChartData == null)
                {
                    dataCanvasUc.DetailedChartUc.ChartData = dataCanvasUc.DataCanvasData.DetailedChartData;
                    dataCanvasUc.DynamicChartUc.ChartData = null;
                    dataCanvasUc.DetailedDataUc.DetailedInformationData = null;
                    dataCanvasUc.DetailedChartUc.CloseButtonClickedAction = dataCanvasUc.CloseDataCanvas;
                }
                else
                {
                    dataCanvasUc.DynamicChartUc.ChartData = dataCanvasUc.DataCanvasData.ChartData;
                    dataCanvasUc.DetailedChartUc.ChartData = null;
                    dataCanvasUc.DetailedDataUc.DetailedInformationData = null;
                    dataCanvasUc.DynamicChartUc.CloseButtonClickedAction = dataCanvasUc.CloseDataCanvas;
                }

                dataCanvasUc.QuickActionStatusUc.QuickActionData = dataCanvasUc.DataCanvasData.QuickActionStatusMonitorData;
                dataCanvasUc.QuickActionStatusUc.CloseButtonClickedAction = dataCanvasUc.CloseDataCanvas;

                // Outputs and measured values from an earlier quick action are cleared, so they do
                // not carry over to the new data.
                dataCanvasUc.QuickActionStatusUc.QuickActionOutputs.Clear();
                dataCanvasUc.QuickActionStatusUc.MeasureValues = null;
            }
            catch (Exception Ex)
            {
                cLogManager.LogException(Ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Occurs when X is clicked
        /// </summary>
        public event RoutedEventHandler DataCanvasWasClosed
        {
            add { AddHandler(DataCanvasWasClosedEvent, value); }
            remove { RemoveHandler(DataCanvasWasClosedEvent, value); }
        }
        public static readonly RoutedEvent DataCanvasWasClosedEvent =
            EventManager.RegisterRoutedEvent("DataCanvasWasClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DataCanvas));

        /// <summary>
        /// Closes the DataCanvas
        /// </summary>
        private void CloseDataCanvas()
        {
            // Collapses the parent container rather than this control, then stops the quick action
            // and notifies listeners through the bubbling event.
            if (Parent is FrameworkElement)
            {
                ((FrameworkElement)Parent).Visibility = Visibility.Collapsed;
            }
            QuickActionStatusUc.CancelQuickAction();
            RaiseEvent(new RoutedEventArgs(DataCanvasWasClosedEvent));
        }

        /// <summary>
        /// Defaults to an empty model; the change callback routes each new value to the child
        /// controls.
        /// </summary>
        public static readonly DependencyProperty DataCanvasDataProperty = DependencyProperty.Register("DataCanvasData", typeof(cDataCanvasDataModel), typeof(DataCanvas),
            new PropertyMetadata(new cDataCanvasDataModel(), new PropertyChangedCallback(DataCanvasDataChangedCallback)));
        public cDataCanvasDataModel DataCanvasData
        {
            get { return (cDataCanvasDataModel)GetValue(DataCanvasDataProperty); }
            set { SetValue(DataCanvasDataProperty, value); }
        }

        static void SubMenuDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public List<cMenuDataBase> SubMenuData
        {
            get { return (List<cMenuDataBase>)GetValue(SubMenuDataProperty); }
            set { SetValue(SubMenuDataProperty, value); }
        }
        public static readonly DependencyProperty SubMenuDataProperty = DependencyProperty.Register("SubMenuData", typeof(List<cMenuDataBase>), typeof(DataCanvas),
            new PropertyMetadata(new List<cMenuDataBase>(), new PropertyChangedCallback(SubMenuDataChangedCallback)));

        public bool IsDetailedLayout
        {
            get { return (bool)GetValue(IsDetailedLayoutProperty); }
            set { SetValue(IsDetailedLayoutProperty, value); }
        }
        public static readonly DependencyProperty IsDetailedLayoutProperty = DependencyProperty.Register("IsDetailedLayout", typeof(bool), typeof(DataCanvas),
            new PropertyMetadata(false));

        public DataCanvas()
        {
            InitializeComponent();

            DetailedChartUc.Visibility = Visibility.Visible; // For charting unit testing only!
        }

        /// <summary>
        /// Variant that wraps the content in a vertically scrolling viewer with padding on the
        /// right and bottom.
        /// </summary>
        public DataCanvas(bool drawInScrollViewer)
        {
            InitializeComponent();
            if (!drawInScrollViewer)
                return;

            var tmpMainStackPanel = MainStackPanel;
            var scrollViewerForDataCanvas = new ScrollViewer() { Padding = new Thickness(0, 0, 10, 10), VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            // The viewer must replace MainStackPanel as this control's content before taking it as
            // its own child, because a WPF element can have only one logical parent at a time.
            DataCanvasUc.Content = scrollViewerForDataCanvas;
            scrollViewerForDataCanvas.Content = tmpMainStackPanel;
        }

        /// <summary>
        /// Reloads content when the provider reports fresh health data. Each loader that is set
        /// replaces the current value, and one that is null keeps what the canvas already shows.
        /// The loads are awaited in turn, so the three run one after another.
        /// </summary>
        async void HealthCardDataHelper_DataRefreshed(object sender, EventArgs e)
        {
            try
            {
                cDetailedDataModel detailedData = DataCanvasData.DetailedData;
                cDetailedChartModel detailedChartData = DataCanvasData.DetailedChartData;
                cChartModel chartData = DataCanvasData.ChartData;
                if (DataCanvasData.GetDetailedDataAsync != null)
                {
                    detailedData = await DataCanvasData.GetDetailedDataAsync();
                }
                if (DataCanvasData.GetDatailedChartDataAsync != null)
                {
                    detailedChartData = await DataCanvasData.GetDatailedChartDataAsync();
                }
                if (DataCanvasData.GetChartDataAsync != null)
                {
                    chartData = await DataCanvasData.GetChartDataAsync();
                }

                //Refresh Manually because data is not bound
                cDataCanvasDataModel newData = new cDataCanvasDataModel()
                {
                    GetDetailedDataAsync = DataCanvasData.GetDetailedDataAsync,
                    GetDatailedChartDataAsync = DataCanvasData.GetDatailedChartDataAsync,
                    GetChartDataAsync = DataCanvasData.GetChartDataAsync,

                    RecommendationData = DataCanvasData.RecommendationData,
                    QuickActionStatusMonitorData = DataCanvasData.QuickActionStatusMonitorData,
                };
                // Only one slot is filled, using the same precedence as the change callback, so
                // the callback picks the branch that matches what was loaded. The loaders,
                // recommendations and quick-action data are carried over so that later refreshes
                // keep working.
                if (detailedChartData == null && chartData == null)
                {
                    newData.DetailedData = detailedData;
                }
                else if (chartData == null)
                {
                    newData.DetailedChartData = detailedChartData;
                }
                else
                {
                    newData.ChartData = chartData;
                }

                // Assigning a new instance triggers DataCanvasDataChangedCallback, which redraws
                // the content and moves the refresh subscription.
                DataCanvasData = newData;
            }
            catch (Exception Ex)
            {
                cLogManager.LogException(Ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Adds one row to the detail table. Row 0 of FullDetailedData holds the column headers, so
        /// inserting at index 1 puts the new row first in the list; a missing or empty table is
        /// left unchanged.
        /// </summary>
        public void InsertNewDetailedData(List<object> newDetailedData)
        {
            try
            {
                List<object> tmpDetailedData = DetailedDataUc.DetailedInformationData.FullDetailedData;
                if (tmpDetailedData == null || tmpDetailedData.Count <= 0)
                {
                    return;
                }
                tmpDetailedData.Insert(1, newDetailedData);
                // A new model instance is assigned so that the property change callback fires and
                // rebuilds the rows; setting the same instance again would not count as a change.
                DetailedDataUc.DetailedInformationData = new cDetailedDataModel() { Heading = DetailedDataUc.DetailedInformationData.Heading, FullDetailedData = tmpDetailedData };
                DetailedDataUc.DetailedDataListView.SelectedItem = DetailedDataUc.DetailedDataListView.Items[0];//automatically selects any item to trigger auto select of fist item
            }
            catch (Exception Ex)
            {
                cLogManager.LogException(Ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Quick-action results become table rows only when this canvas sits in a DetailsPageView
        /// window; anywhere else the result is not inserted.
        /// </summary>
        private void QuickActionStatusUc_QuickActionFinished(object sender, QuickActionEventArgs e)
        {
            if (Window.GetWindow(this) is DetailsPageView)
                InsertNewDetailedData(e.QuickActionResult);
        }

    }
}
