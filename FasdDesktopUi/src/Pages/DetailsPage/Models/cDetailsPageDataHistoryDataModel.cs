/*
 * Holds one history table, made of a title column and value columns, with default widths of 250
 * and 100 that a producer may override.
 */
using System.Collections.Generic;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class cDetailsPageDataHistoryDataModel
    {
        public double TitleColumnWidth { get; set; } = 250;
        public double ValueColumnWidth { get; set; } = 100;
        public DetailsPageDataHistroyColumnModel TitleColumn { get; set; }
        public List<DetailsPageDataHistroyColumnModel> ValueColumns { get; set; }
    }
}
