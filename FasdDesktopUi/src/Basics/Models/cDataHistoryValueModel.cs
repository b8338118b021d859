/*
 * Holds one cell of a history view: its text, an optional description, a highlight, an action,
 * threshold data and a loading flag. JSON gets the content, description, highlight colour as an
 * enum name, and the loading flag.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.UiActions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Basics.Models {
    public class cDataHistoryValueModel {
        private string contentDecription = null;

        public string Content { get; set; }
        public string ContentDescription {
            // Falls back to Content while no description is set. Setting null brings the fallback
            // back.
            get { return contentDecription ?? Content; }
            set { contentDecription = value; }
        }
        [JsonConverter(typeof(StringEnumConverter))]
        public enumHighlightColor? HighlightColor { get; set; }
        [JsonIgnore]
        public cUiActionBase UiAction { get; set; }
        [JsonIgnore]
        public cStateThresholdValues ThresholdValues { get; set; }

        public bool IsLoading { get; set; }
    }
    public class cStateThresholdValues {
        public object Value;
        public cHealthCardStateBase StateDefinition;
        public int ReferenceDays;
    }
}
