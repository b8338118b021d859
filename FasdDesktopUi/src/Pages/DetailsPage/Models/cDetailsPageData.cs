/*
 * Carries everything SetPropertyValues copies into the view model: data provider, headings, widget
 * values, history tables, the shown value column count, menu entries and refresh age.
 */
using LORDALIX.Logging;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class cDetailsPageData
    {
        public cDataProviderBase DataProvider { get; set; }
        public List<cHeadingDataModel> HeadingData { get; set; }
        public List<List<cWidgetValueModel>> WidgetData { get; set; }
        public List<cDetailsPageDataHistoryDataModel> DataHistoryList { get; set; }
        public int ShownValueColumnsCount { get; set; }
        public List<cContainerCollectionData> DataContainerCollectionList { get; set; }
        
        public List<cMenuDataBase> MenuBarData { get; set; }
        /// <summary>
        /// Defaults to one minute, so the view model gets that value when the producer never sets
        /// it.
        /// </summary>
        public TimeSpan TimeSinceLastRefresh { get; set; } = new TimeSpan(0, 1, 0);
    }
}
