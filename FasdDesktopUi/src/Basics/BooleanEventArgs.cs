/*
 * Routed event arguments carrying one true/false value, optionally bound to a specific routed
 * event.
 */
using System.Windows;

namespace FasdDesktopUi.Basics
{
    public class BooleanEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Defaults to false when the parameterless constructor is used.
        /// </summary>
        public bool BooleanArg { get; set; }
       
        public BooleanEventArgs() { }

        public BooleanEventArgs(bool booleanArg)
        {
            BooleanArg = booleanArg;
        }

        public BooleanEventArgs(RoutedEvent routedEvent, bool booleanArg)
            : base(routedEvent)
        {
            BooleanArg = booleanArg;
        }
    }
}
