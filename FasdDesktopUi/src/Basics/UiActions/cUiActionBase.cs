/*
 * Defines the common base for cockpit UI actions and the bubbling routed event that carries a
 * clicked action upward. It also maps a configured quick action to the UI wrapper that knows how
 * to run it.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace FasdDesktopUi.Basics.UiActions
{
    public abstract class cUiActionBase
    {
        public delegate void UiActionEventHandlerDelegate(object sender, UiActionEventArgs args);
        /// <summary>
        /// The event is registered with UIElement as owner and bubbles, so any ancestor element can
        /// handle clicks raised by nested controls.
        /// </summary>
        public static readonly RoutedEvent UiActionClickedEvent = EventManager.RegisterRoutedEvent(
               "UiActionClicked", RoutingStrategy.Bubble, typeof(UiActionEventHandlerDelegate), typeof(UIElement));

        public string Name { get; set; }
        public string Description { get; set; }
        public string AlternativeDescription { get; set; }

        public enumActionDisplayType Display { get; set; }

        /// <summary>
        /// Each subclass checks the sender and UiLocation types itself and decides what to show or
        /// do there.
        /// </summary>
        public abstract Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider);

        /// <summary>
        /// The first matching branch wins, so the local web request test must stay ahead of the
        /// general local test. Any unrecognised type falls back to the demo action. Null is
        /// returned only when a wrapper constructor throws.
        /// </summary>
        public static cUiActionBase GetUiAction(cFasdQuickAction quickAction)
        {
            try
            {
                if (quickAction is cF4sdQuickActionLocalWebRequest uiLocalAction)
                {
                    return new cUiLocalWebRequestQuickAction(uiLocalAction);
                }
                else if (quickAction is cFasdQuickActionLocal localAction)
                {
                    return new cUiLocalQuickAction(localAction);
                }
                else if (quickAction is cF4sdQuickActionRemote remoteAction)
                {
                    return new cUiRemoteQuickAction(remoteAction);
                }
                else if (quickAction is cF4sdQuickActionChained chainedAction)
                {
                    return new cUiChainQuickAction(chainedAction);
                }
                else
                {
                    return new cDemoGeneralQuickAction(quickAction);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return null;
        }
    }

    public class UiActionEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The object that raised the click, apart from the routed source given to the constructor.
        /// </summary>
        public object Caller { get; set; }
        public cUiActionBase UiAction { get; set; }

        public UiActionEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
