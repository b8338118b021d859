/*
 * Reads health-card state elements from an XML configuration into objects and turns raw values
 * into display strings. The base constructor takes its name, description, value address, display
 * type and unit format either from a named parameter found through the parent node or from the
 * element's own attributes. It then reads shared attributes and optional child elements, and sets
 * IsValid only if it reaches its last step without an early return or a caught exception.
 * GetStateByNodeName picks the concrete state class from an element name. GetDisplayValue formats
 * a value by display type, passing durations to ConvertMillis and frequencies to the Hertz
 * helpers. cHealthCardDetails and cHealthCardDetailsColumn parse the column list of a
 * State-Details element, and every Parser.EnterElement call is matched by a LeaveElement so the
 * parser's position stays balanced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// Common base for every parsed state element; subclasses call this constructor and read the
    /// properties it fills.
    /// </summary>
    public abstract class cHealthCardStateBase : IConfigNodeNamed, IConfigNodeValidation, IXmlNode
    {
		/// <summary>
		/// Set inside the constructor's try block, so a null XNode leaves it null and ParentNode
		/// then returns null.
		/// </summary>
		private readonly IXmlNode parent;

		/// <summary>
		/// IsValid ends up true only when a value source is present and no exception escapes to the
		/// outer catch. Failures in the optional child blocks are logged locally and do not clear
		/// it.
		/// </summary>
		public cHealthCardStateBase(XmlElement XNode, cXmlParser Parser, IXmlNode parent)
        {
            // Set to invalid first so that every early return below leaves the object marked
            // invalid.
            IsValid = false;
            if (XNode == null) { return; }

            try
            {
                // Stored before anything else so ParentNode is available even when a later step
                // fails.
                this.parent = parent;
                // A non-null ParameterName makes the named parameter the only source of the
                // display metadata. In that case the element's own Name, Description, ValueTable
                // and ValueColumn attributes are not read.
                ParameterName = cXmlParser.GetStringFromXmlAttribute(XNode, "ParameterName");
                if (ParameterName != null)
                {
                    // Every member is read from the returned object without a null check. If the
                    // lookup returns null, the member access throws, the outer catch logs it, and
                    // the state stays invalid.
                    var parameter = cF4SDHealthCardConfig.GetNamedParameterWithName(parent, ParameterName);
                    // Names and Descriptions are replaced by whatever the parameter holds, so the
                    // empty dictionaries created by the initializers are discarded on this path.
                    Names = parameter.Names;
                    Name = parameter.Name;
                    Descriptions = parameter.Descriptions;
                    Description = parameter.Description;
                    DatabaseInfo = parameter.DatabaseInfo;
                    DisplayType = parameter.Display;
                    UnitFormat = parameter.UnitFormat;
                }
                else
                {
                    // The English entry becomes the default Name; if there is no "EN" entry, Name
                    // stays null even when other languages are present.
                    Names.LoadFromXmlAttributeList(XNode, "Name");
                    if (Names.ContainsKey("EN"))
                    { Name = Names["EN"]; }

                    Descriptions.LoadFromXmlAttributeList(XNode, "Description");
                    if (Descriptions.ContainsKey("EN"))
                    { Description = Descriptions["EN"]; }

                    // Both attributes must be non-empty; a table without a column, or a column
                    // without a table, leaves DatabaseInfo null.
                    string ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable");
                    string ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn");
                    if (!string.IsNullOrEmpty(ValueTable) && !string.IsNullOrEmpty(ValueColumn))
                    {
                        DatabaseInfo = new cValueAddress() { ValueTable = ValueTable, ValueColumn = ValueColumn };
                    }

                    // STRING is passed as the default for a missing Display attribute.
                    DisplayType = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display", enumHealthCardDisplayTypes.STRING);
                    UnitFormat = cXmlParser.GetStringFromXmlAttribute(XNode, "UnitFormat");
                }

                // A state needs either a ParameterName or a table/column pair. State-Aggregation
                // and State-Editable are exempt. For example, a State-Info element that has only
                // Name attributes is reported as an error here and stays invalid.
                if ((string.IsNullOrEmpty(ParameterName)) && (DatabaseInfo == null)
					&& (XNode.Name != "State-Aggregation") && (XNode.Name != "State-Editable"))
				{
					Parser.AddMessage(XNode, "<" + XNode.Name + "> contains neither a ParameterName nor ValueTable/ValueColumn attributes.", LogLevels.Error);
                    return;
                }

                RefName = cXmlParser.GetStringFromXmlAttribute(XNode, "RefName");
                IsHidden = cXmlParser.GetBoolFromXmlAttribute(XNode, "Hidden");
                IsTitleOptional = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsTitleOptional");

                // Only whether DefaultState differs from None is kept; the level value itself is
                // not stored on this object.
                var defaultState = cXmlParser.GetEnumFromAttribute<enumHealthCardStateLevel>(XNode, "DefaultState", enumHealthCardStateLevel.None);
                // Example: DefaultState missing or None gives false, and any other level gives
                // true.
                IsNotTransparent = defaultState != enumHealthCardStateLevel.None;

                // Child elements are checked in document order. The first one that
                // GetStateEditableInformationByNode recognizes becomes EditInfo, and the break
                // skips any later ones.
                foreach (var obj in XNode.ChildNodes)
                {
                    if (obj is XmlElement elem)
                    {
                        var editable = cStateEditableBase.GetStateEditableInformationByNode(elem, Parser);
                        if (editable != null)
                        {
                            EditInfo = editable;
                            break;
                        }
                    }
                }

                // QuickAction
                var NodeQuickActions = XNode.SelectSingleNode("QuickActions");
                // SelectSingleNode with a plain name matches only a direct child, and only the
                // first such child is used.
                if (NodeQuickActions != null)
                {
                    if (NodeQuickActions is XmlElement)
                    {
                        // Entering QuickActions and then QuickAction lets the parser attach
                        // messages to the right place. SelectElementNext is called once per
                        // element to keep its index in step with the loop.
                        Parser.EnterElement("QuickActions");
                        var NodeQuickActionList = ((XmlElement)NodeQuickActions).SelectNodes("QuickAction");
                        if (NodeQuickActionList != null && NodeQuickActionList.Count > 0)
                        {
                            Parser.EnterElement("QuickAction");
                            // QuickActions stays null when there is no QuickActions element or it
                            // has no QuickAction children, so callers must handle null rather than
                            // an empty list.
                            QuickActions = new List<string>();
                            foreach (var obj in NodeQuickActionList)
                            {
                                if (obj is XmlElement NodeQuickAction)
                                {
                                    // The Name attribute is added as read, so a QuickAction
                                    // without a Name still adds an entry.
                                    QuickActions.Add(cXmlParser.GetStringFromXmlAttribute(NodeQuickAction, "Name"));
                                    Parser.SelectElementNext();
                                }
                            }
                            Parser.LeaveElement("QuickAction");
                        }
                        Parser.LeaveElement("QuickActions");
                    }
                }

                // Details is assigned only when it parsed as valid. An exception is logged here
                // and does not stop the state from becoming valid.
                var NodeFatDetails = XNode.SelectSingleNode("State-Details");
                if (NodeFatDetails != null)
                {
                    if (NodeFatDetails is XmlElement)
                    {
                        try
                        {
                            Parser.EnterElement("State-Details");
                            var details = new cHealthCardDetails((XmlElement)NodeFatDetails, Parser);
                            if (details != null && details.IsValid) { Details = details; }
                        }
                        catch (Exception ex) { cLogManager.LogException(ex); }
                        finally
                        {
                            // LeaveElement runs in finally so the parser's element stack stays
                            // balanced even when the details constructor throws.
                            Parser.LeaveElement("State-Details");
                        }
                    }
                }

                // Parsed the same way as State-Details; a failure leaves DetailedChartDetails null
                // without clearing IsValid.
                var NodeChartPercent = XNode.SelectSingleNode("State-ChartPercent");
                if (NodeChartPercent != null)
                {
                    if (NodeChartPercent is XmlElement)
                    {
                        try
                        {
                            Parser.EnterElement("State-ChartPercent");
                            var details = new cHealthCardChartDetails((XmlElement)NodeChartPercent, Parser);
                            if (details != null && details.IsValid) { DetailedChartDetails = details; }
                        }
                        catch (Exception ex) { cLogManager.LogException(ex); }
                        finally
                        {
                            Parser.LeaveElement("State-ChartPercent");
                        }
                    }
                }

                // Same pattern for the State-Chart child; ChartDetails stays null unless the chart
                // parsed as valid.
                var NodeState = XNode.SelectSingleNode("State-Chart");
                if (NodeState != null)
                {
                    if (NodeState is XmlElement)
                    {
                        try
                        {
                            Parser.EnterElement("State-Chart");
                            var chart = new cHealthCardChart((XmlElement)NodeState, Parser);
                            if (chart != null && chart.IsValid) { ChartDetails = chart; }
                        }
                        catch (Exception ex) { cLogManager.LogException(ex); }
                        finally
                        {
                            Parser.LeaveElement("State-Chart");
                        }
                    }
                }

                // Reached only after the value-source check passed and all optional blocks
                // finished, whether or not they produced objects.
                IsValid = true;
            }
            catch (Exception ex) { cLogManager.LogException(ex); }
		}

		/// <summary>
		/// Has a public setter, so code outside the constructor can change it after parsing.
		/// </summary>
		public bool IsValid { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Starts empty and is either replaced by the parameter's dictionary or filled from the
        /// element's attributes.
        /// </summary>
        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();

        public string Description { get; set; }

        public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();

        public bool IsHidden { get; set; }

		public bool IsTitleOptional { get; set; }

		public string RefName { get; set; }

        public enumHealthCardDisplayTypes DisplayType { get; set; }

        public string UnitFormat { get; set; }

        public string ParameterName { get; set; }

        public cValueAddress DatabaseInfo { get; set; }

        /// <summary>
        /// True when the configuration gave a DefaultState other than None.
        /// </summary>
        public bool IsNotTransparent { get; set; }

        /// <summary>
        /// The first recognized editable child, or null when there is none.
        /// </summary>
        public cStateEditableBase EditInfo { get; set; }

        /// <summary>
        /// Null when no QuickAction elements exist; otherwise holds one Name per element, in
        /// document order.
        /// </summary>
        public List<string> QuickActions { get; set; }

        public cHealthCardDetails Details { get; set; }

        public cHealthCardChartDetails DetailedChartDetails { get; set; }

        public cHealthCardChart ChartDetails { get; set; }

        /// <summary>
        /// Returns the parent passed to the constructor, or null when the constructor returned
        /// early on a null node.
        /// </summary>
        public IXmlNode ParentNode => parent;

        /// <summary>
        /// Maps an element name to a state object and returns null for any name not listed. Each
        /// new state object validates itself, so callers should check IsValid on the result as well
        /// as checking for null.
        /// </summary>
        public static cHealthCardStateBase GetStateByNodeName(XmlElement XNode, cXmlParser Parser, string NodeName, IXmlNode CurrentNode)
        {
            switch (NodeName)
            {
                case "State-Level":
                {
                        return new cHealthCardStateLevel(XNode, Parser, CurrentNode);
                }

                case "State-Info":
                {
                        return new cHealthCardStateInfo(XNode, Parser, CurrentNode);
                }

                case "State-Aggregation":
                {
                        return new cHealthCardStateAggregation(XNode, Parser, CurrentNode);
                }

                case "State-Translation":
                {
                        return new cHealthCardStateTranslation(XNode, Parser, CurrentNode);
                }

                case "State-DateTime":
                {
                    return new cHealthCardStateDateTime(XNode, Parser, CurrentNode);
                }

                case "State-Version":
                    {
                        return new cHealthCardStateVersion(XNode, Parser, CurrentNode);
                    }

				case "State-Link":
					{
                        // State-Link builds no new object. It returns the referenced state found
                        // from CurrentNode and the Reference attribute, or null if none is found.
                        var state = cF4SDHealthCardConfig.GetReferencableStateWithName(CurrentNode, cXmlParser.GetStringFromXmlAttribute(XNode, "Reference"));
						// Hidden is written onto the object the lookup returned, so the link's
						// Hidden attribute overrides whatever that state had.
						if (state != null) { state.IsHidden = cXmlParser.GetBoolFromXmlAttribute(XNode, "Hidden"); }
						return state;
					}

				case "State-RefLink":
                    {
                        return new cHealthCardStateRefLink(XNode, Parser, CurrentNode);
                    }

                case "State-Stylable":
                    {
                        return new cHealthCardStateStylable(XNode, Parser, CurrentNode);
                    }

                case "State-IconTranslation":
                    {
                        return new cHealthCardStateIconTranslation(XNode, Parser, CurrentNode);
                    }

                case "State-Editable":
                    {
                        return new cHealthCardStateEditable(XNode, Parser, CurrentNode);
                    }

                default:
                    {
                        return null;
                    }
            }
        }

        // Converter

        private static string ConvertMillis(long millis)
        {
            // Stays empty if any step below throws, because the catch is empty and this value is
            // returned.
            string converted = "";
            try
            {
                // Ranges are chosen on the magnitude, so a negative value follows the same branch
                // as its positive twin.
                long tmpMicro = (long)Math.Abs(millis); // abolute value to avoid negative number when if statements are applied

                // Example: 750 gives "750 ms" and -750 gives "-750 ms".
                if (tmpMicro < 1000) // 1 second
                {
                    converted = millis.ToString() + " ms";
                }
                else if (tmpMicro < 60000) // 1 second - 1 minute (second)
                {
                    // Example: 1500 gives 1.5 and so "1.5 s"; the decimal separator follows the
                    // current culture.
                    converted = ((Double)millis / 1000L).ToString("0.0") + " s";
                }
                else if (tmpMicro < 3600000) // 1 minute - 1 hour (60 seconds)
                {
                    // Below one hour the value fits in an int. The format shows minutes without
                    // padding and two-digit seconds, so 90000 gives "1:30 min".
                    converted = TimeSpan.FromMilliseconds((int)millis).ToString(@"%m\:ss") + " min";
                }
                else if (tmpMicro < 86400000) // 1 hour - 1 day (24 hours)
                {
                    // The hour part is integer division, and the minute remainder uses the
                    // absolute value. Example: 5400000 gives 1 hour and a remainder of 1800000,
                    // which is 30 minutes, so "1h 30min".
                    converted = (millis / 3600000L).ToString() + "h " + ((tmpMicro % 3600000L) / 60000L).ToString() + "min";
                }
                else// beyond 1 day
                {
                    // Example: 90000000 gives 1 day, and the remainder of 3600000 is 1 hour, so
                    // "1d 1h". Minutes are dropped at this range.
                    converted = (millis / 86400000L).ToString() + "d " + ((tmpMicro % 86400000L) / 3600000L).ToString() + "h";
                }
            }
            catch
            {

            }


            return converted;
        }

        /// <summary>
        /// Returns "" for a null value. If formatting throws, the exception is logged and the
        /// method returns result, which is null unless a branch already set it. referencDays is
        /// used only by DURATION_DAY_SINCE_NOW.
        /// </summary>
        public static String GetDisplayValue(object UnderlyingValue, enumHealthCardDisplayTypes DisplayType = enumHealthCardDisplayTypes.STRING, bool HideNull = false, int referencDays = 0)
        {
            string result = null;
            if (UnderlyingValue == null) { return ""; }

            try
            {
                switch (DisplayType)
                {
                    case enumHealthCardDisplayTypes.INTEGER:
                        {
                            // A value that cannot be read as an integer is shown as "0", not as an
                            // empty string.
                            int? val = cF4SDHealthCardRawData.GetInteger(UnderlyingValue);
                            if (val == null)
                            {
                                return "0";
                            }
                            result = val.ToString();
                            break;
                        }

                    case enumHealthCardDisplayTypes.PERCENT:
                        {
                            // The value is a fraction, so it is scaled by 100. Example: 0.056
                            // gives "5.6 %" and 0.25 gives "25 %". If GetDouble returns null, the
                            // cast below throws and the catch makes the method return null.
                            double? Valein = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) * 100;
                            // One decimal is shown only for magnitudes below 10. Exact zero is
                            // shown as "0 %" rather than "0.0 %".
                            if (Math.Abs((double)Valein) < 10)
                            {
                                if (Valein != 0)
                                { result = ((double)Valein).ToString("0.0") + " %"; }
                                else
                                { result = ((double)Valein).ToString("0") + " %"; }
                            }
                            else
                            { result = ((double)Valein).ToString("0") + " %"; }
                            break;
                        }

                    case enumHealthCardDisplayTypes.PERCENT100:
                        {
                            // The value is already in percent; 7.2 gives "7.2 %" and 45 gives "45
                            // %".
                            double? Valein = cF4SDHealthCardRawData.GetDouble(UnderlyingValue);
                            if (Math.Abs((double)Valein) < 10)
                            {
                                if (Valein != 0)
                                { result = ((double)Valein).ToString("0.0") + " %"; }
                                else
                                { result = ((double)Valein).ToString("0") + " %"; }
                            }
                            else
                            { result = ((double)Valein).ToString("0") + " %"; }
                            break;
                        }

                    case enumHealthCardDisplayTypes.PERCENT1000:
                        {
                            // The value is per mille, so it is divided by 10; 56 gives 5.6 and so
                            // "5.6 %".
                            double? Valein = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) / 10;
                            if (Math.Abs((double)Valein) < 10)
                            {
                                if (Valein != 0)
                                { result = ((double)Valein).ToString("0.0") + " %"; }
                                else
                                { result = ((double)Valein).ToString("0") + " %"; }
                            }
                            else
                            { result = ((double)Valein).ToString("0") + " %"; }
                            break;
                        }

                    case enumHealthCardDisplayTypes.TIME:
                        {
                            DateTime? DTime;
                            // A DateTime is used as given. Anything else is first turned into a
                            // string and then parsed, and an empty or unparseable string gives "".
                            if (UnderlyingValue is DateTime)
                            {
                                DTime = (DateTime)UnderlyingValue;
                            }
                            else
                            {
                                string sTimein = cF4SDHealthCardRawData.GetString(UnderlyingValue);
                                if (string.IsNullOrEmpty(sTimein))
                                {
                                    return "";
                                }

                                DTime = cF4SDHealthCardRawData.GetDateTime(sTimein);
                            }

                            if (DTime == null)
                            {
                                return "";
                            }
                            DateTime nDTime = (DateTime)DTime;

                            // ToLocalTime treats a DateTime of Unspecified kind as UTC, so parsed
                            // times without a zone are shifted into local time.
                            nDTime = nDTime.ToLocalTime();
                            // The suffix comes from the multi-language table, so its text depends
                            // on the active language.
                            result = nDTime.ToShortTimeString() + cMultiLanguageSupport.GetItem("Global.Time.Suffix");
                            break;
                        }

                    case enumHealthCardDisplayTypes.DATE:
                        {
                            DateTime? DTime;
                            if (UnderlyingValue is DateTime)
                            {
                                DTime = (DateTime)UnderlyingValue;
                            }
                            else
                            {
                                string sTimein = cF4SDHealthCardRawData.GetString(UnderlyingValue);
                                if (string.IsNullOrEmpty(sTimein))
                                {
                                    return "";
                                }

                                DTime = cF4SDHealthCardRawData.GetDateTime(sTimein);
                            }

                            if (DTime == null)
                            {
                                return "";
                            }
                            DateTime nDTime = (DateTime)DTime;

                            nDTime = nDTime.ToLocalTime();
                            result = nDTime.ToShortDateString();
                            break;
                        }

                    case enumHealthCardDisplayTypes.DATE_CALC:
                        {
                            // The value is a number of days before today. Example: 3 shows the
                            // local date three days ago, and a value that cannot be read as an
                            // integer shows today's date.
                            int? val = cF4SDHealthCardRawData.GetInteger(UnderlyingValue);
                            if (val == null)
                            {
                                // DateTime.Now is local, so the recursive DATE call's ToLocalTime
                                // leaves it unchanged.
                                return GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.DATE);
                            }

                            result = GetDisplayValue(DateTime.Now.AddDays(-(int)val), enumHealthCardDisplayTypes.DATE);
                            break;
                        }

                    case enumHealthCardDisplayTypes.DATETIME:
                        {
                            DateTime? DTime;
                            if (UnderlyingValue is DateTime)
                            {
                                DTime = (DateTime)UnderlyingValue;
                            }
                            else
                            {
                                string sTimein = cF4SDHealthCardRawData.GetString(UnderlyingValue);
                                if (string.IsNullOrEmpty(sTimein))
                                {
                                    return "";
                                }

                                DTime = cF4SDHealthCardRawData.GetDateTime(sTimein);
                            }

                            if (DTime == null)
                            {
                                return "";
                            }
                            DateTime nDTime = (DateTime)DTime;

                            nDTime = nDTime.ToLocalTime();
                            // Date and time are joined with one space, both in the current
                            // culture's short formats.
                            result = nDTime.ToShortDateString() + " " + nDTime.ToShortTimeString();
                            break;
                        }

                    case enumHealthCardDisplayTypes.DURATION_MILLI:
                        {
                            long? val = cF4SDHealthCardRawData.GetInteger64(UnderlyingValue);
                            // A value that cannot be read as a long makes the cast throw, and the
                            // method returns null through the catch.
                            result = ConvertMillis((long)val);
                            break;
                        }

                    case enumHealthCardDisplayTypes.DURATION_SECOND:
                        {
                            long? val = cF4SDHealthCardRawData.GetInteger64(UnderlyingValue);
                            // Seconds are scaled to milliseconds; 90 gives 90000 and so "1:30
                            // min".
                            result = ConvertMillis((long)val * 1000);
                            break;
                        }

                    case enumHealthCardDisplayTypes.DURATION_MINUTE:
                        {
                            long? val = cF4SDHealthCardRawData.GetInteger64(UnderlyingValue);
                            // Minutes are scaled to milliseconds; 150 gives 9000000 and so "2h
                            // 30min".
                            result = ConvertMillis((long)val * 60000);
                            break;
                        }

                    case enumHealthCardDisplayTypes.DURATION_MICRO:
                        {
                            // The value is in microseconds but is always shown in milliseconds.
                            long? valein = cF4SDHealthCardRawData.GetInteger64(UnderlyingValue);
                            long tmp;
                            tmp = (long)valein;
                            // Below 100000 µs (100 ms) one decimal is kept: 1234 gives "1.2 ms"
                            // and 250000 gives "250 ms".
                            if (Math.Abs(tmp) < 100000)
                            { result = ((double)tmp / 1000).ToString("0.0") + " ms"; }
                            else
                            { result = ((double)tmp / 1000).ToString("0") + " ms"; }

                            break;
                        }

                    case enumHealthCardDisplayTypes.BITS_PERSECOND:
                        {
                            // 0 is passed to GetDouble as a default for values that cannot be
                            // converted.
                            double? valin = cF4SDHealthCardRawData.GetDouble(UnderlyingValue, 0);
                            double tmp;
                            tmp = Math.Abs((double)valin);

                            // Units step by 1024, and the thresholds use the magnitude. Example:
                            // 2048 gives "2.0 kBps".
                            if (tmp < 1024)
                            {
                                result = ((double)valin).ToString("0") + " Bps";

                            }
                            else
                            if (tmp < 1048576) // 1024 KB
                            {
                                result = ((double)valin / 1024).ToString("0.0") + " kBps";
                            }
                            else
                            if (tmp < 1073741824) //1024 MB
                            {
                                result = ((double)valin / 1024 / 1024).ToString("0.0") + " MBps";
                            }
                            else
                            {
                                result = ((double)valin / 1024 / 1024 / 1024).ToString("0.0") + " GBps";
                            }

                            break;
                        }

                    case enumHealthCardDisplayTypes.BYTES:
                        {
                            double? valin = cF4SDHealthCardRawData.GetDouble(UnderlyingValue, 0);
                            double tmp;
                            tmp = Math.Abs((double)valin);

                            // Binary steps as above: 1536 gives "1.5 kB" and 5368709120 gives "5.0
                            // GB".
                            if (tmp < 1024)
                            {
                                result = ((double)valin).ToString("0") + " B";

                            }
                            else
                            if (tmp < 1048576) // 1024 KB
                            {
                                result = ((double)valin / 1024).ToString("0.0") + " kB";
                            }
                            else
                            if (tmp < 1073741824) //1024 MB
                            {
                                result = ((double)valin / 1024 / 1024).ToString("0.0") + " MB";
                            }
                            else
                            {
                                result = ((double)valin / 1024 / 1024 / 1024).ToString("0.0") + " GB";
                            }

                            break;
                        }

                    case enumHealthCardDisplayTypes.DURATION_DAY_SINCE_NOW:
                        {
                            DateTime? DTime;
                            if (UnderlyingValue is DateTime)
                            {
                                DTime = (DateTime)UnderlyingValue;
                            }
                            else
                            {
                                string sTimein = cF4SDHealthCardRawData.GetString(UnderlyingValue);
                                if (string.IsNullOrEmpty(sTimein))
                                {
                                    return "";
                                }

                                DTime = cF4SDHealthCardRawData.GetDateTime(sTimein);
                            }

                            if (DTime == null)
                            {
                                return "";
                            }
                            DateTime nDTime = (DateTime)DTime;

                            // Counts days from the value to today's UTC midnight moved back by
                            // referencDays, rounded up. Example: a value 2.5 days before that
                            // midnight gives 3. Unlike the date cases, the value is not converted
                            // with ToLocalTime first.
                            var valout = Math.Ceiling((DateTime.UtcNow.Date.AddDays(-referencDays) - nDTime).TotalDays);
                            result = valout.ToString();
                            break;
                        }

                    case enumHealthCardDisplayTypes.HERTZ:
                    {
                        result = GetDisplayHertz(UnderlyingValue);
                        break;
                    }

                    case enumHealthCardDisplayTypes.MEGA_HERTZ:
                    {
                        result = GetDisplayMegaHertz(UnderlyingValue);
                        break;
                    }

                    case enumHealthCardDisplayTypes.DURATION_HOUR:
                    {
                        double? val = cF4SDHealthCardRawData.GetDouble(UnderlyingValue);
                        // A value that cannot be converted counts as 0 hours and shows "0h".
                        double ValHourOrg = val ?? 0.0; 
                            
                        // Hours below 24 are cut to an integer, so 5.7 gives "5h". Negative values
                        // also land here, so -30 gives "-30h".
                        if (ValHourOrg < 24.0) // Format to Hours
                        {
                            result = $"{(int)ValHourOrg}h";
                        }
                        else
                        {
                            // Example: 50 gives 2 days and a remainder of 2, so "2d 2h"; 48 gives
                            // "2d"; 50.5 gives "2d 2.5h" because the remainder keeps its fraction.
                            double ValDay = Math.Floor(ValHourOrg / 24.0);
                            double ValHour = ValHourOrg % 24.0;
                            if (ValHour == 0)
                            {
                                result = $"{ValDay}d";
                            }
                            else
                            {
                                result = $"{ValDay}d {ValHour}h";
                            }
                        }
                        break;
                    }

                    case enumHealthCardDisplayTypes.STRING:
                    default:
                    {
                        // Any display type not listed above falls back to ToString.
                        result = UnderlyingValue.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }


        /// <summary>
        /// Positive values below 1 are scaled to nHz, µHz or mHz, and larger ones step by 1000 up
        /// to THz. Zero and negative values skip the sub-unit checks and land in the Hz branch: 0
        /// gives "0 Hz" and -2000000 gives "-2000000 Hz". Example: 2400000000 gives "2.40 GHz" and
        /// 0.0005 gives "500 µHz".
        /// </summary>
        private static string GetDisplayHertz(object UnderlyingValue)
        {
            try
            {
                double? valin = cF4SDHealthCardRawData.GetDouble(UnderlyingValue, 0);
                if (!valin.HasValue) { return string.Empty; }

                if (valin.Value > 0 && valin.Value < 0.000001)
                {
                    return (valin.Value * 1000000000).ToString("0") + " nHz";
                }

                if (valin.Value > 0 && valin.Value < 0.001)
                {
                    return (valin.Value * 1000000).ToString("0") + " µHz";
                }

                if (valin.Value > 0 && valin.Value < 1)
                {
                    return (valin.Value * 1000).ToString("0") + " mHz";
                }

                if (valin.Value < 1000)
                {
                    return valin.Value.ToString("0") + " Hz";
                }

                if (valin.Value < 1000000)
                {
                    return (valin.Value / 1000).ToString("0.00") + " kHz";
                }

                if (valin.Value < 1000000000)
                {
                    return (valin.Value / 1000000).ToString("0.00") + " MHz";
                }

                if (valin.Value < 1000000000000)
                {
                    return (valin.Value / 1000000000).ToString("0.00") + " GHz";
                }

                return (valin.Value / 1000000000000).ToString("0.00") + " THz";
            }
            catch(Exception ex) { cLogManager.LogException(ex); }
            // Reached only after a logged exception.
            return string.Empty;
        }


        private static string GetDisplayMegaHertz(object UnderlyingValue)
        {
            try
            {
                double? valin = cF4SDHealthCardRawData.GetDouble(UnderlyingValue, 0);
                if (!valin.HasValue) { return string.Empty; }

                // Megahertz are scaled to hertz and formatted there, so 2400 gives 2400000000 and
                // so "2.40 GHz".
                return GetDisplayHertz(valin.Value * 1000000);
            }
            catch(Exception ex) { cLogManager.LogException(ex); }
            return string.Empty;
        }

		/// <summary>
		/// Collects the tables this state reads from its value address, its editable info, its
		/// details and its charts. Duplicates are kept. An exception is logged and the list built
		/// so far is returned.
		/// </summary>
		public virtual List<string> GetRequiredTables()
		{
			List<string> list = new List<string>();

			try
			{
				// Adds ValueTable without a null check; on the ParameterName path it is whatever
				// the parameter's address holds.
				if (DatabaseInfo != null) { list.Add(DatabaseInfo.ValueTable); }
				if (EditInfo != null) { list.AddRange(EditInfo.GetRequiredTables()); }

				if (Details?.Table != null) { list.Add(Details.Table); }
				if (DetailedChartDetails?.ValueTable != null) { list.Add(DetailedChartDetails.ValueTable); }
				if (ChartDetails?.ValueTable != null) { list.Add(ChartDetails.ValueTable); }
			}
			catch (Exception ex) { cLogManager.LogException(ex); }

			return list;
		}

	}

	/// <summary>
	/// Holds the valid columns of one State-Details element. The object is valid only when at least
	/// one column parsed as valid.
	/// </summary>
	public class cHealthCardDetails : List<cHealthCardDetailsColumn>, IConfigNodeValidation
	{
		public cHealthCardDetails(XmlElement XNode, cXmlParser Parser)
		{
			IsValid = false;
			if (XNode == null) { return; }
			// The current method is passed to LogMethodBegin and LogMethodEnd, and the end call is
			// in finally so both are always logged as a pair.
			var m = System.Reflection.MethodBase.GetCurrentMethod();

			cLogManager.LogMethodBegin(m);

			try
			{
				// The table name is stored even if it is missing, and a missing name does not
				// affect validity.
				Table = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable");

				var NodeFatDetailsCol = XNode.SelectNodes("State-Details-Column");
				if ((NodeFatDetailsCol != null) && (NodeFatDetailsCol.Count > 0))
				{
					Parser.EnterElement("State-Details-Column");
					try
					{
						foreach (var obj in NodeFatDetailsCol)
						{
							if (obj is XmlElement element)
							{
								// Invalid columns are left out without a message here; each column
								// reports its own problem through Parser.
								var Item = new cHealthCardDetailsColumn(element, Parser);
								if (Item != null && Item.IsValid)
								{
									Add(Item);
								}
								// Called for every element, valid or not, so the parser's position
								// follows the document.
								Parser.SelectElementNext();
							}
						}

						// A details element whose columns are all invalid stays invalid, so the
						// owning state leaves Details null.
						if (Count > 0) { IsValid = true; }
					}
					catch (Exception ex) { cLogManager.LogException(ex); }
					finally { Parser.LeaveElement("State-Details-Column"); }
				}

			}
			catch (Exception ex) { cLogManager.LogException(ex); }
			finally { cLogManager.LogMethodEnd(m); }
		}

		public bool IsValid { get; set; }

		public string Table { get; set; }
	}

	/// <summary>
	/// One column of a details table. Both an English name and a ValueColumn are required.
	/// </summary>
	public class cHealthCardDetailsColumn : IConfigNodeValidation
    {
        public cHealthCardDetailsColumn(XmlElement XNode, cXmlParser Parser)
        {
            IsValid = false;
            if (XNode == null) { return; }

            try
            {
                Names.LoadFromXmlAttributeList(XNode, "Name");
                if (Names.ContainsKey("EN"))
                { Name = Names["EN"]; }

                // Fails when there is no "EN" entry, even if names in other languages were loaded.
                if (Name == null)
                {
                    Parser.AddInvalidName(XNode, LogLevels.Error);
                    return;
                }

                // Descriptions are loaded, but no single-language Description is picked out for a
                // column.
                Descriptions.LoadFromXmlAttributeList(XNode, "Description");

                // An empty or missing ValueColumn is reported as an invalid attribute, and the
                // column stays invalid.
                Column = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn");
                if (string.IsNullOrEmpty(Column))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueColumn", LogLevels.Error);
                    return;
                }

                // STRING is passed as the default when Display is missing.
                DisplayType = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display", enumHealthCardDisplayTypes.STRING);

                IsValid = true;
            }
            catch (Exception ex) { cLogManager.LogException(ex); }
        }

        public bool IsValid { get; set; }

        public string Name { get; set; }

        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();

        public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();

        public enumHealthCardDisplayTypes DisplayType { get; set; }
       
        public string Column { get; set; }
    }

}
