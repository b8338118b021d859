/*
 * Carries what a data canvas shows: a recommendation, detail data, detailed chart data, chart data
 * and a quick-action status monitor. Detail and chart data each come both as a ready value and as
 * an asynchronous loader. This lets the data be passed in directly or fetched when needed.
 */
using LORDALIX.FASD.Base;
using FasdDesktopUi.Basics.Enums;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;

namespace FasdDesktopUi.Basics.Models
{
    public class cDataCanvasDataModel
    {
        public cRecommendationDataModel RecommendationData { get; set; }
        public Func<Task<cDetailedDataModel>> GetDetailedDataAsync { get; set; }
        public Func<Task<cDetailedChartModel>> GetDatailedChartDataAsync { get; set; }
        public Func<Task<cChartModel>> GetChartDataAsync { get; set; }
        public cDetailedDataModel DetailedData { get; set; }
        public cDetailedChartModel DetailedChartData { get; set; }
        public cChartModel ChartData { get; set; }
        public cQuickActionStatusMonitorModel QuickActionStatusMonitorData { get; set; }
    }

    public class cRecommendationDataModel
    {
        public string Category { get; set; }
        public string Recommendation { get; set; }
    }

    public class cDetailedDataModel
    {
        public string Heading { get; set; }
        public List<object> FullDetailedData { get; set; }
    }

    public class cDetailedChartModel
    {
        /// <summary>
        /// Each row is an object array. TimeIndex, ValueIndex and DurationIndex give where the
        /// time, value and duration sit in every row. Example: rows laid out as time, value,
        /// duration use 0, 1 and 2.
        /// </summary>
        public List<object[]> Data { get; set; }
        public int TimeIndex { get; set; }
        public int ValueIndex { get; set; }
        public int DurationIndex { get; set; }
        public double WarningThreshold { get; set; }
        public double ErrorThreshold { get; set; }
        public bool IsThresholdActive { get; set; }
        public string ChartTitle { get; set; }
    }

    public class cChartModel
    {
        /// <summary>
        /// Uses the same row layout as cDetailedChartModel, with step lengths, a value range and a
        /// unit format string added.
        /// </summary>
        public List<object[]> Data { get; set; }
        public int TimeIndex { get; set; }
        public int ValueIndex { get; set; }
        public int DurationIndex { get; set; }
        public double WarningThreshold { get; set; }
        public double ErrorThreshold { get; set; }
        public bool IsThresholdActive { get; set; }
        public string ChartTitle { get; set; }
        public int StepLengthScale { get; set; }
        public int StepLengthLine { get; set; }
        public int MaxValue { get; set; }
        public int MinValue { get; set; }
        public string UnitFormat { get; set; }
    }
}
