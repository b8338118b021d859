/*
 * Bundles the layout counts that SetGeometryValues copies into the view model: one entry per
 * widget, plus the history area's layout.
 */
using LORDALIX.Logging;
using System.Collections.Generic;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class DetailsPageGeometry
    {
        public List<DetailsPageWidgetGeometryModel> WidgetGeometryList { get; set; }
        public DetailsPageDataHistoryCollectionGeometryModel DetailsCollectionGeometry { get; set; }
    }
}
