/*
 * Draws one day of timed measurements from the bound cChartModel onto a Canvas, either as bars or
 * as short horizontal segments, with value labels, hour labels and dashed guide lines. A change of
 * ChartData or of the control size runs BindingValueChange, which clears everything and rebuilds
 * in a fixed order. The order is: copy the rows into GraphicDataProperty in time order, set the
 * title and date, work out the hour window, compute paddings and the two LinearTransformation
 * mappings, then draw scale, hour labels, lines and values. ChartTypeChange only redraws the
 * canvas and reuses the paddings, mappings and data left in the fields by the last full build.
 * Every step catches its own exceptions and logs them, so a failing step leaves the chart partly
 * drawn rather than throwing.
 */
using LORDALIX.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaktionslogik für DynamicChart.xaml
    /// </summary>
    public partial class DynamicChart
    {

        /// <summary>
        /// One measurement as the chart uses it: a local start time, a value and a duration in
        /// milliseconds, which is added to Time to find where the segment or bar ends.
        /// </summary>
        public class cChartValue
        {
            public DateTime Time { get; set; }
            public double Value { get; set; }
            public int Duration { get; set; }
        }


        #region Privates


        /// <summary>
        /// Filled by SetGraphicDataProperty in ascending time order, so First() is the earliest
        /// entry and Last() the latest; it is emptied by ClearControl before every full rebuild.
        /// </summary>
        public List<cChartValue> GraphicDataProperty { get; set; } = new List<cChartValue>();

        /// <summary>
        /// Hour window of the x axis, set by SetTime: start hour, end hour, which can exceed 24
        /// when the data crosses midnight, and the span snapped to a fixed size.
        /// </summary>
        int DataDurationStart;
        int DataDurationEnd;
        int DataDurationTotal;
        /// <summary>
        /// Number of hours between two hour labels; it is chosen together with DataDurationTotal.
        /// </summary>
        int timeSkip;
        /// <summary>
        /// Pixel margins around the plot area, derived in SetCanvas from measured label sizes so
        /// that the scale and hour labels fit outside the data region.
        /// </summary>
        double PaddingTop;
        double PaddingBottom;
        double PaddingLeft;
        double PaddingRight;
        double DataHeight;
        double DataWidth;
        /// <summary>
        /// Maps milliseconds since midnight to canvas x; it is only valid after SetTime and
        /// SetCanvas have run.
        /// </summary>
        LinearTransformation xCoordinate;
        /// <summary>
        /// Maps a value between MinValue and MaxValue to canvas y, with MinValue at the bottom edge
        /// of the plot area and MaxValue at the top.
        /// </summary>
        LinearTransformation yCoordinate;
        /// <summary>
        /// Measured size of the MaxValue scale label; its width reserves the right margin and its
        /// height centres labels on their guide lines.
        /// </summary>
        Size sizeY;
        /// <summary>
        /// Measured size of a sample hour label; it is used for the bottom margin and to centre
        /// hour labels under their ticks.
        /// </summary>
        Size sizeX;


        #endregion Privates

        #region Dependency Properties

        /// <summary>
        /// Setting a new ChartData triggers a full rebuild through HandleDependancyPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ChartDataProperty =
            DependencyProperty.Register("ChartData", typeof(cChartModel), typeof(DynamicChart), new PropertyMetadata(null, HandleDependancyPropertyChanged));

        public cChartModel ChartData
        {
            get { return (cChartModel)GetValue(ChartDataProperty); }
            set { SetValue(ChartDataProperty, value); }
        }

        /// <summary>
        /// Forwards the change to the instance; any other DependencyObject type is ignored.
        /// </summary>
        private static void HandleDependancyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DynamicChart;
            if (control == null)
            {
                return;
            }

            control.BindingValueChange();
        }

        #endregion Dependency Properties

        #region Dependency Close Button

        public static readonly DependencyProperty IsCloseButtonVisibleProperty =
            DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(DynamicChart), new PropertyMetadata(false));
        public bool IsCloseButtonVisible
        {
            get { return (bool)GetValue(IsCloseButtonVisibleProperty); }
            set { SetValue(IsCloseButtonVisibleProperty, value); }
        }

        #endregion Dependency Close Button

        #region Dependency isBarChart

        /// <summary>
        /// The default is true, so the control starts as a bar chart, which matches the XAML where
        /// only LineGraphButton is visible.
        /// </summary>
        public static readonly DependencyProperty isBarChartProperty =
            DependencyProperty.Register("isBarChart", typeof(bool), typeof(DynamicChart), new PropertyMetadata(true,HandleBarChartPropertyChanged));
        public bool isBarChart
        {
            get { return (bool)GetValue(isBarChartProperty); }
            set { SetValue(isBarChartProperty, value); }
        }

        /// <summary>
        /// Every change of isBarChart, including one made by the header buttons, redraws the canvas
        /// in the other mode.
        /// </summary>
        private static void HandleBarChartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DynamicChart;
            if (control == null)
            {
                return;
            }

            control.ChartTypeChange();
        }

        #endregion Dependency isBarChart


        #region Actions

        /// <summary>
        /// Called by both the mouse and the touch handlers of the close icon; nothing happens when
        /// it is unset.
        /// </summary>
        public Action CloseButtonClickedAction { get; set; }

        #endregion Actions

        #region Methods


        /// <summary>
        /// Full rebuild. The later steps read fields written by earlier ones, so the order of the
        /// calls below must be kept.
        /// </summary>
        public void BindingValueChange()
        {
            try
            {
                ClearControl();


                // Clearing happens before this check, so setting ChartData to null empties the
                // chart.
                if (ChartData == null)
                {
                    return;
                }

                // Before layout the size is zero and the plot area cannot be computed; drawing
                // waits for the SizeChanged event, which calls this method again.
                if (this.ActualHeight == 0 || this.ActualWidth == 0)
                {
                    return;
                }

                // SetDate and SetTime read First() and Last() of the list filled here.
                SetGraphicDataProperty();
                SetTitle();
                SetDate();
                SetTime();

                // SetCanvas needs DataDurationStart and DataDurationTotal from SetTime to build
                // the x mapping.
                SetCanvas();
                SetScale();
                SetTimeStamps();
                SetLines();

                if (isBarChart)
                {
                    SetValuesBarChart();
                }
                else
                {
                    SetValuesLineGraph();
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }

        }

        /// <summary>
        /// Redraws only the canvas, using the current GraphicDataProperty, paddings and mappings.
        /// It therefore draws nothing useful before BindingValueChange has completed once, and the
        /// title and date are kept.
        /// </summary>
        public void ChartTypeChange()
        {
            try
            {
                GraphicCanvas.Children.Clear();
                if (isBarChart)
                {
                    // The visible icon is always the one that switches to the other chart type.
                    BarChartButton.Visibility = Visibility.Collapsed;
                    LineGraphButton.Visibility = Visibility.Visible;

                    SetScale();
                    SetTimeStamps();
                    SetLines();

                    SetValuesBarChart();
                }
                else
                {
                    BarChartButton.Visibility = Visibility.Visible;
                    LineGraphButton.Visibility = Visibility.Collapsed;

                    SetScale();
                    SetTimeStamps();
                    SetLines();

                    SetValuesLineGraph();
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Copies the rows of ChartData.Data into GraphicDataProperty, skipping rows whose value is
        /// null and converting each time to local time.
        /// </summary>
        public void SetGraphicDataProperty()
        {
            try
            {
                if (ChartData?.Data == null)
                {
                    return;
                }

                // The reversed copy lets descending input be read in ascending order without
                // changing ChartData.Data.
                var ReversData = ChartData.Data.ToList();
                ReversData.Reverse();

                // If the first reversed row is older than the last, the input was descending and
                // the reversed copy is used; otherwise ascending input, or a single row, is read
                // as is. With several rows that all share the same timestamp, neither branch runs
                // and the list stays empty. Empty Data throws on the index and is logged.
                if ((DateTime)ReversData[0][ChartData.TimeIndex] < (DateTime)ReversData[ReversData.Count() - 1][ChartData.TimeIndex])
                {

                    foreach (var item in ReversData)
                    {
                        if (item[ChartData.ValueIndex] != null)
                        {
                            cChartValue value = new cChartValue();
                            value.Value = (double)item[ChartData.ValueIndex];
                            // The duration cell is read through its string form, so any cell whose
                            // text is an integer is accepted; other text throws and is logged,
                            // which stops filling the list at that row.
                            value.Duration = Int32.Parse(item[ChartData.DurationIndex].ToString());
                            value.Time = (DateTime)item[ChartData.TimeIndex];
                            // ToLocalTime treats a DateTime of Kind Unspecified as UTC and leaves
                            // a Local one unchanged.
                            value.Time = value.Time.ToLocalTime();

                            GraphicDataProperty.Add(value);
                        }
                    }
                }
                else if ((DateTime)ChartData.Data[0][ChartData.TimeIndex] < (DateTime)ChartData.Data[ChartData.Data.Count() - 1][ChartData.TimeIndex] || ChartData.Data.Count==1)
                {
                    foreach (var item in ChartData.Data)
                    {
                        if (item[ChartData.ValueIndex] != null)
                        {
                            cChartValue value = new cChartValue();
                            value.Value = (double)item[ChartData.ValueIndex];
                            value.Duration = Int32.Parse(item[ChartData.DurationIndex].ToString());
                            value.Time = (DateTime)item[ChartData.TimeIndex];
                            value.Time = value.Time.ToLocalTime();

                            GraphicDataProperty.Add(value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Resets the text blocks, the canvas and the data list. The x and y mappings are left in
        /// place.
        /// </summary>
        public void ClearControl()
        {
            TitleBlock.Text = string.Empty;
            DateBlock.Text = string.Empty;

            GraphicCanvas.Children.Clear();
            GraphicDataProperty.Clear();
        }

        public void SetTitle()
        {
            TitleBlock.Text = ChartData.ChartTitle;
        }

        /// <summary>
        /// Shows the calendar day of the earliest point. The day name follows the current culture.
        /// An empty list throws in First() and is logged, leaving the date blank.
        /// </summary>
        public void SetDate()
        {
            try
            {
                var date = GraphicDataProperty.First().Time;
                date = date.Date;
                DateBlock.Text = date.ToString("dddd, dd.MM.yyyy");
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Picks a whole-hour window that covers the data. For example, if the first point is at
        /// 08:15 and the last is at 13:40 lasting 600000 ms, the end is 13:50. Because the minute
        /// is not zero, the end rounds up to 14, giving a span of 6. That span snaps to 8 with a
        /// label every 2 hours, and DataDurationEnd becomes 16.
        /// </summary>
        public void SetTime()
        {
            try
            {
                DateTime timeStart = GraphicDataProperty.First().Time;
                DateTime timeEnd = GraphicDataProperty.Last().Time;
                int duration = GraphicDataProperty.Last().Duration;
                // The last measurement's duration is added so that the final segment fits inside
                // the window.
                timeEnd = timeEnd.AddMilliseconds(duration);

                DataDurationStart = timeStart.Hour;
                // Only minutes are checked when rounding up; an end time of exactly hh:00 plus
                // some seconds keeps hour hh.
                if (timeEnd.Minute != 0)
                {
                    DataDurationEnd = timeEnd.Hour + 1;
                }
                else
                {
                    DataDurationEnd = timeEnd.Hour;
                }

                DataDurationTotal = DataDurationEnd - DataDurationStart;

                // A negative span means the data crosses midnight. For example, start 22 and end 2
                // give 24 - 22 + 2 = 4, which then snaps to 5.
                if (DataDurationTotal < 0)
                {
                    DataDurationTotal = 24 - DataDurationStart + DataDurationEnd;
                }

                // Spans are snapped to 3, 5, 8, 10, 12, 15, 18, 20 or 24 hours, each with a label
                // spacing that divides it evenly.
                if (DataDurationTotal <= 3)
                {
                    DataDurationTotal = 3;
                    timeSkip = 1;
                }
                else if (DataDurationTotal <= 5)
                {
                    DataDurationTotal = 5;
                    timeSkip = 1;
                }
                else if (DataDurationTotal <= 8)
                {
                    DataDurationTotal = 8;
                    timeSkip = 2;
                }
                else if (DataDurationTotal <= 10)
                {
                    DataDurationTotal = 10;
                    timeSkip = 2;
                }
                else if (DataDurationTotal <= 12)
                {
                    DataDurationTotal = 12;
                    timeSkip = 3;
                }
                else if (DataDurationTotal <= 15)
                {
                    DataDurationTotal = 15;
                    timeSkip = 3;
                }
                else if (DataDurationTotal <= 18)
                {
                    DataDurationTotal = 18;
                    timeSkip = 3;
                }
                else if (DataDurationTotal <= 20)
                {
                    DataDurationTotal = 20;
                    timeSkip = 4;
                }
                else
                {
                    DataDurationTotal = 24;
                    timeSkip = 4;
                }

                // This can exceed 24 for a window that crosses midnight. SetTimeStamps wraps such
                // hours when it prints them.
                DataDurationEnd = DataDurationStart + DataDurationTotal;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Measures the widest expected labels, derives the paddings from them and builds both
        /// mappings over the space that remains.
        /// </summary>
        public void SetCanvas()
        {
            try
            {
                string format;
                // A UnitFormat containing "{0}" is used as a composite format, so "{0} ms" gives
                // "100 ms"; otherwise the unit is appended, so "%" gives "100%". SetScale applies
                // the same rule.
                if (ChartData.UnitFormat.Contains("{0}"))
                {
                    format = String.Format(ChartData.UnitFormat, ChartData.MaxValue.ToString());
                }
                else
                {
                    format = ChartData.MaxValue.ToString() + ChartData.UnitFormat;
                }
                sizeY = GetStringSize(format, 11, new FontFamily("Calibri"));
                string format2 = "09:00";
                sizeX = GetStringSize(format2, 11, new FontFamily("Calibri"));
                // Half a label height at the top keeps the label for MaxValue, which is centred on
                // the top line, inside the canvas.
                PaddingTop = 5 + sizeY.Height / 2;
                PaddingRight = 10 + sizeY.Width;
                PaddingBottom = 10 + sizeX.Height + PaddingTop;
                PaddingLeft = 10 + sizeX.Width / 2;
                DataHeight = GraphicCanvas.ActualHeight - PaddingTop - PaddingBottom;
                DataWidth = GraphicCanvas.ActualWidth - PaddingLeft - PaddingRight;
                // The pixel range runs from bottom to top, so larger values get smaller y.
                // MinValue equal to MaxValue makes the slope non-finite.
                yCoordinate = new LinearTransformation(PaddingTop + DataHeight, PaddingTop, ChartData.MinValue, ChartData.MaxValue);
                // The x range covers milliseconds since midnight from DataDurationStart to the end
                // of the snapped window. For example, start 8 and span 8 map 28800000 to the left
                // edge and 57600000 to the right edge.
                xCoordinate = new LinearTransformation(PaddingLeft, PaddingLeft + DataWidth, DataDurationStart * 3600000, (DataDurationStart + DataDurationTotal) * 3600000);
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Draws one value label for each StepLengthScale step up to MaxValue, to the right of the
        /// plot area.
        /// </summary>
        public void SetScale()
        {
            try
            {
                int startIndex = 0;
                if ((ChartData.MinValue / ChartData.StepLengthScale) % 1 != 0)
                {
                    startIndex = ((ChartData.MinValue / ChartData.StepLengthScale) + 1) * ChartData.MinValue;
                }
                else
                {
                    startIndex = ChartData.MinValue;
                }


                // StepLengthScale must be positive, or this loop never ends.
                for (int i = startIndex; i <= ChartData.MaxValue; i += ChartData.StepLengthScale)
                {
                    string text;
                    if (ChartData.UnitFormat.Contains("{0}"))
                    {
                        text = String.Format(ChartData.UnitFormat, i.ToString());
                    }
                    else
                    {
                        text = i.ToString() + ChartData.UnitFormat;
                    }

                    var textBlock = new TextBlock { Text = text, FontFamily = new FontFamily("Calibri"), FontSize = 11 };
                    textBlock.SetResourceReference(TextBlock.ForegroundProperty, "Color.Menu.Icon");
                    // The label is centred vertically on the y of its value, using the height
                    // measured in SetCanvas.
                    Canvas.SetTop(textBlock, yCoordinate.GetCoordinate(i) - sizeY.Height / 2);
                    Canvas.SetLeft(textBlock, PaddingLeft + DataWidth+1);
                    GraphicCanvas.Children.Add(textBlock);
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Draws hour labels below the plot area from DataDurationStart to DataDurationEnd.
        /// </summary>
        public void SetTimeStamps()
        {
            try
            {

                for (int i = DataDurationStart; i <= DataDurationEnd; i++)
                {
                    // Only every timeSkip-th hour counted from the start gets a label. With start
                    // 8 and skip 2, the labels are 08:00, 10:00, 12:00, 14:00 and 16:00.
                    if ((DataDurationStart - i) % timeSkip == 0)
                    {
                        string text;
                        int hour = i;
                        if (hour>24)
                        {
                            hour -= 24;
                        }

                        if (hour<10)
                        {
                            text = "0" + hour.ToString() + ":00";
                        }
                        else
                        {
                            text = hour.ToString() + ":00";
                        }


                        var textBlock = new TextBlock { Text = text, FontFamily = new FontFamily("Calibri"), FontSize = 11 };
                        textBlock.SetResourceReference(TextBlock.ForegroundProperty, "Color.Menu.Icon");
                        Canvas.SetTop(textBlock, PaddingTop + DataHeight + (sizeX.Height / 2));
                        // The hour is converted to milliseconds so it goes through the same
                        // mapping as the data, and the label is centred on that x.
                        Canvas.SetLeft(textBlock, (xCoordinate.GetCoordinate(i * 3600000) - sizeX.Width / 2));
                        GraphicCanvas.Children.Add(textBlock);
                    }
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Draws a dashed horizontal guide line for each StepLengthLine step across the plot width;
        /// StepLengthLine must be positive for the loop to end.
        /// </summary>
        public void SetLines()
        {
            try
            {
                int startIndex = 0;
                if ((ChartData.MinValue / ChartData.StepLengthLine) % 1 != 0)
                {
                    startIndex = ((ChartData.MinValue / ChartData.StepLengthLine) + 1) * ChartData.MinValue;
                }
                else
                {
                    startIndex = ChartData.MinValue;
                }


                for (int i = startIndex; i <= ChartData.MaxValue; i += ChartData.StepLengthLine)
                {
                    var Point1 = new Point(PaddingLeft, yCoordinate.GetCoordinate(i));
                    var Point2 = new Point(PaddingLeft + DataWidth, yCoordinate.GetCoordinate(i));


                    var line = new Line();
                    // A resource reference rather than a fixed brush, so the line colour follows
                    // the theme resources at run time.
                    line.SetResourceReference(Shape.StrokeProperty, "HorizontalLineColor");
                    line.StrokeThickness = 1;
                    line.StrokeDashArray = new DoubleCollection() { 5, 5 };
                    line.X1 = Point1.X;
                    line.Y1 = Point1.Y;
                    line.X2 = Point2.X;
                    line.Y2 = Point2.Y;
                    GraphicCanvas.Children.Add(line);
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Line mode: each measurement becomes a rounded strip 6 px high, centred on its value's y
        /// and spanning its start and end x. The tooltip shows the start time, end time and value.
        /// </summary>
        public void SetValuesLineGraph()
        {
            try
            {
                foreach (var item in GraphicDataProperty)
                {
                    var time = item.Time;
                    var value = item.Value;
                    int duration = item.Duration;

                    var startTime = (time - GraphicDataProperty.First().Time.Date).TotalMilliseconds;
                    double startCoordinateX = xCoordinate.GetCoordinate(startTime);
                    double endCoordinateX = xCoordinate.GetCoordinate(startTime + duration);
                    double coordinateY = yCoordinate.GetCoordinate(value);

                    var border = new Border
                    {
                        Height = 6,
                        Width = endCoordinateX - startCoordinateX,
                        CornerRadius = new CornerRadius(4),
                        ToolTip = time.ToShortTimeString() + " - " + time.AddMilliseconds(duration).ToShortTimeString() + " | " + value.ToString()
                    };
                    // Very short durations would map to a few pixels or less; the minimum width
                    // keeps every point visible and clickable for its tooltip.
                    if (border.Width < 6)
                    {
                        border.Width = 6;
                    }
                    // With thresholds off, every value gets the same colour. With them on, the
                    // error check comes first, so a value at or above both thresholds takes the
                    // error colour.
                    if (!ChartData.IsThresholdActive)
                    {
                        border.Background = new SolidColorBrush(Color.FromRgb(0, 157, 221));
                    }
                    else
                    {
                        if (value >= ChartData.ErrorThreshold)
                        {
                            border.Background = new SolidColorBrush(Color.FromRgb(206, 61, 54));
                        }
                        else if (value >= ChartData.WarningThreshold)
                        {
                            border.Background = new SolidColorBrush(Color.FromRgb(251, 157, 40));
                        }
                        else
                        {
                            border.Background = new SolidColorBrush(Color.FromRgb(117, 177, 89));
                        }
                    }

                    // The strip is shifted up by half its height so its middle sits on the value.
                    Canvas.SetTop(border, coordinateY - (border.Height / 2));
                    Canvas.SetLeft(border, startCoordinateX);
                    GraphicCanvas.Children.Add(border);
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Bar mode: each measurement becomes a bar from the y of 0 up to the y of its value, as
        /// wide as its duration, coloured by the same threshold rules as the line mode.
        /// </summary>
        public void SetValuesBarChart()
        {
            try
            {
                foreach (var item in GraphicDataProperty)
                {
                    var time = item.Time;
                    var value = item.Value;
                    int duration = item.Duration;

                    var startTime = (time - GraphicDataProperty.First().Time.Date).TotalMilliseconds;
                    double startCoordinateX = xCoordinate.GetCoordinate(startTime);
                    double endCoordinateX = xCoordinate.GetCoordinate(startTime + duration);
                    double coordinateY = yCoordinate.GetCoordinate(value);

                    // The height is the pixel distance between zero and the value. Zero must lie
                    // within MinValue to MaxValue for the bar's base to fall inside the plot area.
                    var border = new Border
                    {
                        Height = Math.Abs(yCoordinate.GetCoordinate(0) - coordinateY),
                        Width = endCoordinateX - startCoordinateX,
                        CornerRadius = new CornerRadius(2, 2, 0, 0),
                        ToolTip = time.ToShortTimeString() + " - " + time.AddMilliseconds(duration).ToShortTimeString() + " | " + value.ToString()
                    };

                    if (!ChartData.IsThresholdActive)
                    {
                        border.Background = new SolidColorBrush(Color.FromRgb(0, 157, 221));
                    }
                    else
                    {
                        if (value >= ChartData.ErrorThreshold)
                        {
                            border.Background = new SolidColorBrush(Color.FromRgb(206, 61, 54));
                        }
                        else if (value >= ChartData.WarningThreshold)
                        {
                            border.Background = new SolidColorBrush(Color.FromRgb(251, 157, 40));
                        }
                        else
                        {
                            border.Background = new SolidColorBrush(Color.FromRgb(117, 177, 89));
                        }
                    }


                    // The top edge is placed at the higher of the value and the zero line, so the
                    // bar spans between them.
                    Canvas.SetTop(border, Math.Min(coordinateY, yCoordinate.GetCoordinate(0)));
                    Canvas.SetLeft(border, startCoordinateX);

                    GraphicCanvas.Children.Add(border);
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Maps an input range z0 to z1 linearly onto an output range x0 to x1. For example, x0 =
        /// 10, x1 = 210, z0 = 0 and z1 = 100 give a slope of 2 and an offset of 10, so 50 maps to
        /// 110. Inputs outside z0 to z1 extrapolate beyond the output range.
        /// </summary>
        public class LinearTransformation
        {

            private double x0;
            private double x1;
            private double z0;
            private double z1;
            private double slope;
            private double offset;

            public LinearTransformation(double x0, double x1, double z0, double z1)
            {
                this.x0 = x0;
                this.x1 = x1;
                this.z0 = z0;
                this.z1 = z1;
                // If z0 equals z1, double division gives infinity or NaN instead of throwing, and
                // every coordinate becomes unusable.
                this.slope = (this.x1 - this.x0) / (this.z1 - this.z0);
                this.offset = this.x0 - this.slope * this.z0;
            }

            /// <summary>
            /// The argument is an input value on the z scale, despite the parameter name.
            /// </summary>
            public double GetCoordinate(double x)
            {
                return this.slope * x + this.offset;
            }
        }



        #endregion Methods

        #region constructor

        public DynamicChart()
        {
            InitializeComponent();
        }

        #endregion constructor

        #region control events

        /// <summary>
        /// Shared by the mouse and the touch handlers so both gestures behave the same.
        /// </summary>
        private void CloseButton_Click()
        {
            CloseButtonClickedAction?.Invoke();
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

        /// <summary>
        /// Chooses the mode from the clicked element's Name, so the strings here must match the
        /// x:Name values in the XAML.
        /// </summary>
        private void ChangeChartType_Click(object sender)
        {
            if (!(sender is FrameworkElement fe))
            {
                return;
            }
            if (fe.Name=="BarChartButton")
            {
                isBarChart = true;
            }
            if (fe.Name == "LineGraphButton")
            {
                isBarChart = false;
            }
        }

        private void ChangeChartType_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ChangeChartType_Click(sender);
        }

        private void ChangeChartType_TouchDown(object sender, TouchEventArgs e)
        {
            ChangeChartType_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Any resize rebuilds the whole chart, because the paddings and mappings depend on the
        /// canvas size.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BindingValueChange();
        }

        #endregion control events

        /// <summary>
        /// Measures the rendered width and height of a text at the given size and font. SetCanvas
        /// uses it to size the margins before any label is placed.
        /// </summary>
        public static Size GetStringSize(string text, double fontSize, FontFamily fontFamily)
        {
            var culture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            var direction = FlowDirection.LeftToRight;
            FormattedText FT = new FormattedText(text, culture, direction, new Typeface(fontFamily.Source), fontSize, Brushes.Black);

            return new Size(FT.Width, FT.Height);
        }
    }
}
