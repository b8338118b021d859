/*
 * Turns the rows of a cDetailedChartModel into a bar chart of one day of readings. Setting
 * ChartData calls BindingValueChange. That method copies the rows into GraphicDataProperty in
 * ascending time order and works out the hour range and label spacing into private fields. It then
 * sets the canvas padding, builds the hour labels and places one bar per reading. The steps share
 * those fields and must run in this order, because each reads what an earlier one set and drawing
 * reads layout sizes that the padding step refreshes. Each step catches and logs its own
 * exceptions, so a failure in one does not stop the next.
 */
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace FasdDesktopUi.Basics.UserControls
{
    public partial class DetailedChart : UserControl
    {
        /// <summary>
        /// Hour of day (0 to 23) of the first reading, which is the zero point for horizontal
        /// positions.
        /// </summary>
        private int DataDurationStart;
        /// <summary>
        /// Hour of day at the end of the last reading, after the rounding in FillVariables.
        /// </summary>
        private int DataDurationEnd;
        /// <summary>
        /// Number of hours the axis spans, possibly padded. TimeStampGrid gets one more column than
        /// this value.
        /// </summary>
        private int DataDurationTotal;
        /// <summary>
        /// Label stride selector: 0 labels every hour, and 1, 2 and 3 label every 2nd, 3rd and 4th
        /// hour.
        /// </summary>
        private int ReducedTimeStamps;
        /// <summary>
        /// Local time of the earliest reading, used as the base for the hour labels.
        /// </summary>
        private DateTime firstTime;
        /// <summary>
        /// Per instance: only the first refresh of each chart schedules the delayed second pass.
        /// </summary>
        private bool wasRendered = false;

        /// <summary>
        /// Any change, including one to null, runs BindingValueChange through the callback below.
        /// </summary>
        public static readonly DependencyProperty ChartDataProperty =
            DependencyProperty.Register(nameof(ChartData), typeof(cDetailedChartModel), typeof(DetailedChart), new PropertyMetadata(null, HandleDependancyPropertyChanged));

        public cDetailedChartModel ChartData
        {
            get { return (cDetailedChartModel)GetValue(ChartDataProperty); }
            set { SetValue(ChartDataProperty, value); }
        }

        // Callback to handle property changes
        private static void HandleDependancyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DetailedChart chartUserControl))
            {
                return;
            }

            chartUserControl.BindingValueChange();
        }

        /// <summary>
        /// Bound in the XAML through BooleanToVisibility. The default false leaves the close icon
        /// collapsed.
        /// </summary>
        public static readonly DependencyProperty IsCloseButtonVisibleProperty =
            DependencyProperty.Register(nameof(IsCloseButtonVisible), typeof(bool), typeof(DetailedChart), new PropertyMetadata(false));
        public bool IsCloseButtonVisible
        {
            get { return (bool)GetValue(IsCloseButtonVisibleProperty); }
            set { SetValue(IsCloseButtonVisibleProperty, value); }
        }
        /// <summary>
        /// Called by both the mouse and the touch handler. When null, a click does nothing.
        /// </summary>
        public Action CloseButtonClickedAction { get; set; }

        /// <summary>
        /// Rebuilt on every refresh and kept in ascending time order, with times converted to local
        /// time.
        /// </summary>
        public List<cChartValue> GraphicDataProperty { get; set; } = new List<cChartValue>();

        public DetailedChart()
        {
            InitializeComponent();
        }

        public void BindingValueChange()
        {
            try
            {
                // With no rows the method returns before clearing, so whatever was drawn before
                // stays on screen.
                if (ChartData?.Data is null || ChartData.Data.Count <= 0)
                {
                    return;
                }

                // Clears the previous bars, labels, columns and readings so that a repeat call
                // does not stack a second chart on top.
                GraphicCanvas.Children.Clear();
                TimeStampGrid.Children.Clear();
                TimeStampGrid.ColumnDefinitions.Clear();
                GraphicDataProperty.Clear();
                ReducedTimeStamps = 0;

                FillGraphicDataProperty();
                FillVariables();

                CreateDateTitle();
                // The padding step calls UpdateLayout, which must happen before drawing because
                // DrawGraphicData reads CanvasBorder.ActualWidth.
                SetCanvasBorderPadding();
                CreateTimeStamps();
                DrawGraphicData();

                if (!wasRendered)
                {
                    wasRendered = true;
                    // The async lambda reaches its await and returns. The chart is then rebuilt
                    // about 50 ms later on the UI thread, when the measured widths and heights
                    // used for padding and bar placement are available.
                    Dispatcher.Invoke(async () => { await Task.Delay(50); BindingValueChange(); });
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        public void FillGraphicDataProperty()
        {
            try
            {
                if (ChartData?.Data is null)
                {
                    return;
                }

                // Works on a reversed copy so ChartData.Data itself is left untouched. Value cells
                // must hold boxed doubles and time cells boxed DateTimes, or the casts throw and
                // the exception is logged.
                List<object[]> datalist = ChartData.Data.ToList();
                datalist.Reverse();

                // True when the source rows run newest first. Their reversed order is then
                // ascending, so the reversed list is used.
                if ((DateTime)datalist[0][ChartData.TimeIndex] < (DateTime)datalist[datalist.Count() - 1][ChartData.TimeIndex])
                {
                    foreach (object[] v in datalist)
                    {
                        cChartValue chartValue = new cChartValue();
                        chartValue.Value = (double)v[ChartData.ValueIndex];
                        chartValue.Duration = int.Parse(v[ChartData.DurationIndex].ToString());
                        chartValue.Time = (DateTime)v[ChartData.TimeIndex];
                        // utc to local
                        chartValue.Time = chartValue.Time.ToLocalTime();
                        GraphicDataProperty.Add(chartValue);
                    }
                }
                else if ((DateTime)ChartData.Data[0][ChartData.TimeIndex] < (DateTime)ChartData.Data[ChartData.Data.Count() - 1][ChartData.TimeIndex] || ChartData.Data.Count == 1)
                {
                    foreach (object[] v in ChartData.Data)
                    {
                        cChartValue chartValue = new cChartValue();
                        chartValue.Value = (double)v[ChartData.ValueIndex];
                        chartValue.Duration = int.Parse(v[ChartData.DurationIndex].ToString());
                        chartValue.Time = (DateTime)v[ChartData.TimeIndex];
                        // utc to local
                        chartValue.Time = chartValue.Time.ToLocalTime();
                        GraphicDataProperty.Add(chartValue);
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        public void FillVariables()
        {

            try
            {
                firstTime = GraphicDataProperty.First().Time;
                DateTime lastTime = GraphicDataProperty.Last().Time;
                int lastDuration = GraphicDataProperty.Last().Duration;

                lastTime = lastTime.AddMilliseconds(lastDuration);

                DataDurationStart = firstTime.Hour;
                if (lastTime.Minute != 0)
                {
                    // Rounds up to the next full hour by adding 60 minutes minus the minutes past
                    // the hour. Example: first 08:15, last reading 16:30 lasting 900000 ms, so
                    // lastTime is 16:45. Adding 15 minutes gives 17:00, so the end hour is 17 and
                    // the total is 9.
                    lastTime = lastTime.AddMinutes(60 - lastTime.Minute);
                }
                DataDurationEnd = lastTime.Hour;

                DataDurationTotal = DataDurationEnd - DataDurationStart;
                // Handles a range that crosses midnight. Example: start 22 and end 1 give -21,
                // which becomes 24 - 22 + 1 = 3.
                if (firstTime.Date < lastTime.Date && DataDurationTotal < 2)
                {
                    DataDurationTotal = 24 - DataDurationStart + DataDurationEnd;
                }

                // reduce amount of stamps for better visibility
                if (DataDurationTotal > 18)
                {
                    ReducedTimeStamps = 3;
                    if (DataDurationTotal % 4 == 3)
                    {
                        DataDurationTotal += 3;
                    }
                    else if (DataDurationTotal % 4 == 2)
                    {
                        DataDurationTotal += 2;
                    }
                    else if (DataDurationTotal % 4 == 1)
                    {
                        DataDurationTotal += 1;
                    }
                }
                else if (DataDurationTotal > 12)
                {
                    ReducedTimeStamps = 2;
                    if (DataDurationTotal % 3 == 2)
                    {
                        DataDurationTotal += 2;
                    }
                    else if (DataDurationTotal % 3 == 1)
                    {
                        DataDurationTotal += 1;
                    }
                }
                else if (DataDurationTotal > 6)
                {
                    ReducedTimeStamps = 1;
                    if (DataDurationTotal % 2 == 1)
                    {
                        DataDurationTotal += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }

        }

        public void CreateDateTitle()
        {
            try
            {
                DateTime firstTime = GraphicDataProperty.First().Time;
                firstTime = firstTime.Date;

                DateBlock.Text = firstTime.ToString("dddd, dd.MM.yyyy");
                TitleBlock.Text = ChartData.ChartTitle;
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        public void SetCanvasBorderPadding()
        {
            try
            {
                // Half the width of one of the DataDurationTotal + 1 label columns, so the plot
                // runs roughly from the centre of the first hour column to the centre of the last.
                // Example: width 500 and total 9 give 500 / 20 = 25 px.
                double paddingx = (GraphicBorder.ActualWidth / ((DataDurationTotal + 1) * 2));
                double paddingy = GraphicBorder.ActualHeight / 10;
                paddingy = Math.Max(0, paddingy);
                paddingx = Math.Max(0, paddingx);
                GraphicBorder.Padding = new Thickness(paddingx, paddingy, paddingx, paddingy);
                // Forces a layout pass so that CanvasBorder.ActualWidth already reflects the new
                // padding when bars are positioned.
                GraphicBorder.UpdateLayout();
                CanvasBorder.UpdateLayout();
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        public void CreateTimeStamps()
        {
            try
            {
                // The loop is inclusive, so DataDurationTotal + 1 equal star columns are made.
                // Every column is added even when its label is skipped, so the grid stays aligned
                // with the plot.
                for (int i = 0; i <= DataDurationTotal; i++)
                {
                    ColumnDefinition column = new ColumnDefinition();
                    column.Width = new GridLength(1, GridUnitType.Star);
                    TimeStampGrid.ColumnDefinitions.Add(column);

                    if (ReducedTimeStamps == 3 && i % 4 != 0)
                    {
                        continue;
                    }
                    else if (ReducedTimeStamps == 2 && i % 3 != 0)
                    {
                        continue;
                    }
                    else if (ReducedTimeStamps == 1 && i % 2 != 0)
                    {
                        continue;
                    }

                    // Hours come from firstTime.AddHours(i).Hour, so labels wrap past midnight,
                    // for example 23:00 and then 0:00.
                    TextBlock text = new TextBlock() { Text = firstTime.AddHours(i).Hour.ToString() + ":00", FontFamily = new FontFamily("Calibri"), FontSize = 11, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center, TextTrimming = TextTrimming.None };
                    text.SetResourceReference(TextBlock.ForegroundProperty, "Color.Menu.Icon");
                    if (DataDurationTotal > 10)
                    {
                        // With more than 10 columns each one is narrow. The negative side margins
                        // let a label overhang its column instead of being clipped.
                        text.Margin = new Thickness(-7, 0, -7, 0);
                    }
                    Grid.SetColumn(text, i);
                    TimeStampGrid.Children.Add(text);
                }

            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        public double CalculateSetLeft(DateTime dataTime)
        {
            // Hours since the start hour times pixels per hour. Seconds are ignored; each day after
            // the date of the first reading adds 24 hours.
            // Example: start 8, total 10, width 400 gives 40 px per hour, so 09:30 maps to 1.5 ×
            // 40 = 60.
            return ((((dataTime.Date - firstTime.Date).TotalDays * 24 + dataTime.Hour + (dataTime.Minute / 60.0)) - DataDurationStart) * (CanvasBorder.ActualWidth / DataDurationTotal));
        }

        public void DrawGraphicData()
        {
            try
            {

                double lastleft = 0;
                double percentage = 0;
                // Pixels per percentage point. The 8 px bar height is reserved so that a value of
                // 100 puts the bar's top at the canvas top.
                percentage = (GraphicCanvas.ActualHeight - 8) / 100;

                foreach (var v in GraphicDataProperty)
                {
                    DateTime time = v.Time;
                    double value = v.Value;
                    int duration = v.Duration;

                    Border rec = new Border()
                    {

                        Height = 8,
                        Width = duration * (CanvasBorder.ActualWidth / DataDurationTotal) / 3600000,
                        CornerRadius = new CornerRadius(4),
                        ToolTip = time.ToShortTimeString() + " - " + time.AddMilliseconds(duration).ToShortTimeString() + " | " + ((int)value).ToString() + "%"

                    };
                    // Very short readings are widened to 8 px, matching the bar height, so they
                    // stay visible and clickable for the tooltip.
                    if (rec.Width < 8)
                    {
                        rec.Width = 8;
                    }
                    // The error threshold is checked before the warning threshold, so a value at
                    // or above both gets the error colour. With thresholds off, every bar uses one
                    // fixed colour.
                    if (!ChartData.IsThresholdActive)
                    {
                        rec.Background = new SolidColorBrush(Color.FromRgb(0, 157, 221));
                    }
                    else if (value >= ChartData.ErrorThreshold)
                    {
                        rec.Background = new SolidColorBrush(Color.FromRgb(206, 61, 54));
                    }
                    else if (value >= ChartData.WarningThreshold)
                    {
                        rec.Background = new SolidColorBrush(Color.FromRgb(251, 157, 40));
                    }
                    else
                    {
                        rec.Background = new SolidColorBrush(Color.FromRgb(117, 177, 89));
                    }

                    lastleft = CalculateSetLeft(time);

                    // The vertical position encodes the value. Example: canvas height 108 gives 1
                    // px per percent, so a value of 50 sits 50 px above the bottom.
                    Canvas.SetBottom(rec, value * percentage);
                    Canvas.SetLeft(rec, lastleft);
                    GraphicCanvas.Children.Add(rec);
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        private void CloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click();
        }

        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }

        private void CloseButton_Click()
        {
            CloseButtonClickedAction?.Invoke();
        }

        /// <summary>
        /// One reading: its local start time, its percentage value and its length in milliseconds.
        /// </summary>
        public class cChartValue
        {
            public DateTime Time { get; set; }
            public double Value { get; set; }
            public int Duration { get; set; }
        }
    }
}
