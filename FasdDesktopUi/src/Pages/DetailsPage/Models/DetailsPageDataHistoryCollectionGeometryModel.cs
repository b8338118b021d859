/*
 * Describes the history area's layout: a column count and a list of subtitle counts.
 */
using System.Collections.Generic;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class DetailsPageDataHistoryCollectionGeometryModel
    {
        public int ColumnCount { get; set; }
        public List<int> SubtitleCount { get; set; }
    }
}
