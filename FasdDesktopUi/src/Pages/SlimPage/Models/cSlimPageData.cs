using System.Collections.Generic;

using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Pages.SlimPage.Models
{

    /// <summary>
    /// Hold data for a Slim Page data history item.
    /// </summary>
    public class cSlimPageDataHistoryModel : cDataHistoryValueModel
    {

        /// <summary>
        /// The additional Value Columns in this Data History item.
        /// </summary>
        public List<cDataHistoryValueModel> ValueColumns { get; set; } = new List<cDataHistoryValueModel>();
    }

    /// <summary>
    /// Hold additional, possibly dynamic data sources for Slim Pages.
    /// </summary>
    public class cSlimPageData
    {

        /// <summary>
        /// The Data Provider for the Slim Pages data sources.
        /// </summary>
        public cDataProviderBase DataProvider { get; set; }

        /// <inheritdoc cref="FasdDesktopUi.Basics.Models.cMenuBarData.HeadingData"/>
        public List<cHeadingDataModel> HeadingData { get; set; }

        /// <inheritdoc cref="FasdDesktopUi.Basics.Models.cMenuBarData.WidgetData"/>
        public List<List<cWidgetValueModel>> WidgetData { get; set; }

        /// <inheritdoc cref="FasdDesktopUi.Basics.Models.cMenuBarData.DataHistoryList"/>
        public List<cSlimPageDataHistoryModel> DataHistoryList { get; set; }

        /// <inheritdoc cref="FasdDesktopUi.Basics.Models.cMenuBarData.MenuBarData"/>
        public List<cMenuDataBase> MenuBarData { get; set; }
    }
}
