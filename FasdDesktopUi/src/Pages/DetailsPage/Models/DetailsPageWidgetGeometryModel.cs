/*
 * Holds the title and detail counts for one widget's layout.
 */
namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class DetailsPageWidgetGeometryModel
    {
        public int WidgetTitleCount { get; set; }
        public int WidgetDetailCount { get; set; }
    }
}
