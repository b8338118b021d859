/*
 * Routed event arguments that carry one history value; each constructor forwards to the matching
 * RoutedEventArgs constructor, so HistoryValueData must be set separately.
 */
using System.Windows;

namespace FasdDesktopUi.Pages.DetailsPage.Models
{
    public class DataHistoryEventArgs : RoutedEventArgs
    {
        public DetailsPageDataHistoryValueModel HistoryValueData { get; set; }

        public DataHistoryEventArgs() : base()
        { }
        public DataHistoryEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        { }
        public DataHistoryEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        { }
    }
}
