/*
 * Holds one value of a widget: its position, technical name, title and display text, plus optional
 * edit information, highlight colour and action. A null HighlightIn means no highlight is set.
 */
using LORDALIX.FASD.Base;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.UiActions;
using Microsoft.Web.WebView2.Core;
using static LORDALIX.FASD.Base.cHealthCardStateBase;

namespace FasdDesktopUi.Basics.Models
{
    public class cWidgetValueModel
    {
        public int ValueIndex { get; set; }
        public string TechnicalName { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }

        public cEditableValueInformationBase EditValueInformation { get; set; }

        
        public enumHighlightColor? HighlightIn { get; set; }
        public cUiActionBase UiAction { get; set; }
    }
}
