/*
 * Parses XML configuration elements for health-card charts and state variants into typed objects.
 * Each constructor reads attributes through cXmlParser and sets IsValid to true only after every
 * required attribute is present. Most state classes run the base constructor first, return at once
 * if it left the node invalid, and then reset IsValid to false, so any early return or caught
 * exception leaves the node invalid. Missing required attributes are reported with
 * Parser.AddInvalidAttribute, and exceptions are logged instead of rethrown, so callers must check
 * IsValid after construction. The aggregation and stylable states extend GetRequiredTables to
 * collect the table names that their data depends on.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// this class holds the details required to fill the chart with data (except the ValueTable of the surrounding value node)
    /// </summary>
    public class cHealthCardChartDetails : IConfigNodeValidation
    {
        /// <summary>
        /// is this node a valid node
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Name of the value table the chart uses
        /// </summary>
        public string ValueTable { get;  set; }
        /// <summary>
        /// X axis
        /// </summary>
        public string TimeColumn { get; set;  }
        /// <summary>
        /// displays the time offset
        /// </summary>
        public string DurationColumn { get;  set; }
        /// <summary>
        /// Y axis
        /// </summary>
        public string ValueColumn { get;  set; }

        #region 
        /// <summary>
        /// Reads the four column attributes in a fixed order. The first one that is missing or
        /// empty is reported to the parser and ends parsing, so later properties stay null and
        /// IsValid stays false. For example, with ValueTable and ValueColumn set but no TimeColumn,
        /// only "TimeColumn" is reported and DurationColumn is never read.
        /// </summary>
        public cHealthCardChartDetails(XmlElement XNode, cXmlParser Parser)
        {
            try
            {              
                // The null default together with IsNullOrEmpty treats an absent attribute and an
                // empty one the same way.
                ValueTable = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable", null);
                if (string.IsNullOrEmpty(ValueTable))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueTable");
                    return;
                }
                ValueColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn", null);
                if (string.IsNullOrEmpty(ValueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueColumn");
                    return;
                }
                TimeColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "TimeColumn", null);
                if (string.IsNullOrEmpty(TimeColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "TimeColumn");
                    return;
                }
                DurationColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "DurationColumn", null);
                if (string.IsNullOrEmpty(DurationColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "DurationColumn");
                    return;
                }
                // Reached only when all four columns are non-empty; an exception from the parser
                // instead goes to the catch block and leaves IsValid false.
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// hold all information about one card chart
    /// </summary>
    public class cHealthCardChart : IConfigNodeValidation
    {
        /// <summary>
        /// is this node a valid node
        /// </summary>
        public bool IsValid { get; set; }

        #region Database Value Attributes
        /// <summary>
        /// Name of the value table the chart uses
        /// </summary>
        public string ValueTable { get;  set; }
        /// <summary>
        /// Y axis
        /// </summary>
        public string ValueColumn { get;  set; }
        /// <summary>
        /// X axis
        /// </summary>
        public string TimeColumn { get; set;  }
        /// <summary>
        /// displays the time offset
        /// </summary>
        public string DurationColumn { get;  set; }
        #endregion

        #region displayed grid information
        /// <summary>
        /// Y - The step length for the grid on the y axis. (Distance between grid lines) [mm]
        /// </summary>
        public int StepLengthScale { get;  set; }
        /// <summary>
        /// X - Hour interval length of the scaling. (Distance between the numbers on the x axis)
        /// </summary>
        public int StepLengthLine { get;  set; }

        /// <summary>
        /// This attribute specifies the maximum value on the x-axis
        /// </summary>
        public int MaxValue { get;  set; }

        /// <summary>
        /// This attribute specifies the minimum value on the x-axis
        /// </summary>
        public int MinValue { get;  set; }

        #endregion

        #region 
        /// <summary>
        /// Checks the same four required columns as cHealthCardChartDetails, then reads the
        /// optional grid and range values. A node with only the four column attributes ends with
        /// StepLengthScale 25, StepLengthLine 25, MaxValue 100, MinValue 0 and IsValid true.
        /// </summary>
        public cHealthCardChart(XmlElement XNode, cXmlParser Parser)
        {
            try
            {              
                ValueTable = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable", null);
                if (string.IsNullOrEmpty(ValueTable))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueTable");
                    return;
                }
                ValueColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn", null);
                if (string.IsNullOrEmpty(ValueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueColumn");
                    return;
                }
                TimeColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "TimeColumn", null);
                if (string.IsNullOrEmpty(TimeColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "TimeColumn");
                    return;
                }
                DurationColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "DurationColumn", null);
                if (string.IsNullOrEmpty(DurationColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "DurationColumn");
                    return;
                }

                // The optional numeric attributes are read only after every required column has
                // passed.
                StepLengthScale = XML.cXmlParser.GetIntegerFromXmlAttribute(XNode, "StepLengthScale", 25);
                StepLengthLine = XML.cXmlParser.GetIntegerFromXmlAttribute(XNode, "StepLengthLine", 25);
                MaxValue = XML.cXmlParser.GetIntegerFromXmlAttribute(XNode, "MaxValue", 100);
                MinValue = XML.cXmlParser.GetIntegerFromXmlAttribute(XNode, "MinValue", 0);
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// this class provides the state to render the icon in the complete level
    /// </summary>
    public class cHealthCardStateLevel : cHealthCardStateBase
    {
        /// <summary>
        /// True only when the Direction attribute equals "up", ignoring letter case; any other text
        /// gives false.
        /// </summary>
        public bool IsDirectionUp { get; set; }
        /// <summary>
        /// Warning and Error thresholds are read as doubles, and each becomes 0 when its attribute
        /// is absent.
        /// </summary>
        public double Warning { get; set; }
        public double Error { get; set; }

        /// <summary>
        /// Runs after the base constructor. If the base already found the node invalid it stops;
        /// otherwise it clears IsValid so that an exception below leaves the node invalid.
        /// </summary>
        public cHealthCardStateLevel(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;

            try
            {
                // If the lookup yields the null default because Direction is absent, ToLower
                // throws; the catch block logs the exception and the node stays invalid, so
                // Direction is effectively required here.
                string direction = cXmlParser.GetStringFromXmlAttribute(XNode, "Direction", null);
                IsDirectionUp = direction.ToLower() == "up";
                Warning = cXmlParser.GetDoubleFromXmlAttribute(XNode, "Warning", 0d);
                Error = cXmlParser.GetDoubleFromXmlAttribute(XNode, "Error", 0d);

                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Adds no attributes of its own, so its validity is exactly the result of the base
    /// constructor.
    /// </summary>
    public class cHealthCardStateInfo : cHealthCardStateBase
    {
        public cHealthCardStateInfo(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;

            try
            {
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }

    /// <summary>
    /// State that bundles further states, read from its own XML element by
    /// cHealthCardStateCategory.GetStates with itself passed as the parent node.
    /// </summary>
    public class cHealthCardStateAggregation : cHealthCardStateBase, IXmlNode
    {
        /// <summary>
        /// Starts as an empty list, so GetRequiredTables can iterate even when the constructor
        /// returns before States is assigned.
        /// </summary>
        public List<cHealthCardStateBase> States { get; set; } = new List<cHealthCardStateBase>();
        public cHealthCardStateAggregation(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;

            try
            {
                States = cHealthCardStateCategory.GetStates(XNode, Parser, this);
                // A null or empty result makes the aggregation invalid and adds a parser message
                // that names the element.
                if (States == null || States.Count <= 0)
                {
                    Parser.AddMessage(XNode, String.Format("<{0}> contains no valid State elements.", XNode.Name));
                    return;
                }
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Starts from the base list and appends the tables of each nested state. Nested
        /// aggregations therefore contribute tables from every level, and duplicates are kept: if
        /// the base gives ["A"] and two children give ["B"] and ["A"], the result is ["A","B","A"].
        /// </summary>
        public override List<string> GetRequiredTables()
        {
            List<string> Tables = base.GetRequiredTables();
            try
            {
                foreach (cHealthCardStateBase state in States)
                {
                    Tables.AddRange(state.GetRequiredTables());
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return Tables;
        }
    }

    /// <summary>
    /// Requires a non-empty Translation attribute; otherwise the attribute is reported and the node
    /// stays invalid.
    /// </summary>
    public class cHealthCardStateTranslation : cHealthCardStateBase
    {
        public string Translation { get; set; }

        public cHealthCardStateTranslation(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;
            
            try
            {
                Translation = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "Translation", null);
                if (string.IsNullOrEmpty(Translation))
                {
                    Parser.AddInvalidAttribute(XNode, null, "Translation");
                    return;
                }

                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

    }

    /// <summary>
    /// this class provides the state to render the icon in the complete level
    /// </summary>
    public class cHealthCardStateDateTime : cHealthCardStateBase
    {
        /// <summary>
        /// Thresholds are held in hours. They come from the Hours attributes or from the Days
        /// attributes multiplied by 24.
        /// </summary>
        public int WarningHours { get; set; }
        public int ErrorHours { get; set; }
        public bool IsDirectionUp { get; set; }

        public cHealthCardStateDateTime(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;


            try
            {
                // int.MinValue marks an attribute that was not given. The Hours form takes
                // priority, and the Days form is read only when Hours is absent. For example,
                // WarningDays="3" without WarningHours gives WarningHours 72.
                WarningHours = cXmlParser.GetIntegerFromXmlAttribute(XNode, "WarningHours", int.MinValue);
                ErrorHours = cXmlParser.GetIntegerFromXmlAttribute(XNode, "ErrorHours", int.MinValue);

                if (WarningHours == int.MinValue)
                {
                    int WarningDays = cXmlParser.GetIntegerFromXmlAttribute(XNode, "WarningDays", int.MinValue);
                    // The marker is passed through unchanged instead of being multiplied, so a
                    // missing Days attribute is still detected by the checks below.
                    WarningHours = WarningDays != int.MinValue ? WarningDays * 24 : WarningDays;
                }

                if (ErrorHours == int.MinValue)
                {
                    int ErrorDays = cXmlParser.GetIntegerFromXmlAttribute(XNode, "ErrorDays", int.MinValue);
                    ErrorHours = (ErrorDays != int.MinValue) ? ErrorDays * 24 : ErrorDays;
                }

                // Warning is checked before Error, so when both are missing only WarningHours is
                // reported.
                if (WarningHours == int.MinValue)
                {
                    Parser.AddInvalidAttribute(XNode, null, "WarningHours");
                    return;
                }

                if (ErrorHours == int.MinValue)
                {
                    Parser.AddInvalidAttribute(XNode, null, "ErrorHours");
                    return;
                }

                // As in cHealthCardStateLevel, true only for "up" in any letter case; a missing
                // Direction throws on ToLower, and the exception is logged with IsValid left
                // false.
                string direction = cXmlParser.GetStringFromXmlAttribute(XNode, "Direction", null);
                IsDirectionUp = direction.ToLower() == "up";
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

    }

    /// <summary>
    /// this class provides the state to render the icon in the complete level
    /// </summary>
    public class cHealthCardStateVersion : cHealthCardStateBase
    {
        /// <summary>
        /// Version thresholds, compared in the direction that IsDirectionUp gives.
        /// </summary>
        public Version Warning { get; set; }
        public Version Error { get; set; }
        public bool IsDirectionUp { get; set; }

        public cHealthCardStateVersion(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;


            try
            {
                Version warning;
                Version error;

                Version.TryParse(XML.cXmlParser.GetStringFromXmlAttribute(XNode, "Warning", "0.0.0.0"), out warning);
                Version.TryParse(XML.cXmlParser.GetStringFromXmlAttribute(XNode, "Error", "0.0.0.0"), out error);

                if (warning != null)
                    Warning = warning;

                if (error != null)
                    Error = error;


                string direction = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "Direction", null);
                IsDirectionUp = direction.ToLower() == "up";
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Requires a non-empty Reference attribute; otherwise the attribute is reported and IsValid
    /// stays false.
    /// </summary>
    public class cHealthCardStateRefLink : cHealthCardStateBase
    {
        public string Reference { get; set; }

        public cHealthCardStateRefLink(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            try
            {
                if (!IsValid)
                    return;
                IsValid = false;

                Reference = cXmlParser.GetStringFromXmlAttribute(XNode, "Reference", null);
                if (string.IsNullOrEmpty(Reference))
                {
                    Parser.AddInvalidAttribute(XNode, null, "Reference");
                    return;
                }
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }

    /// <summary>
    /// State carrying font styling, an optional address of a value shown in maximized view, and a
    /// required flag.
    /// </summary>
    public class cHealthCardStateStylable : cHealthCardStateBase,IStateContainerElement
    {
        public enumFontWeights FontWeight { get; set; }
        public double FontSize { get; set; }
        public cValueAddress MaximizedDatabaseInfo { get; set; }
        public bool IsRequired { get; set; }

        public cHealthCardStateStylable(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            try
            {
                if (!IsValid)
                    return;
                IsValid = false;

                string sFontWeight = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "FontWeight", null);
                // Falls back to Normal when FontWeight is absent.
                FontWeight = cXmlParser.GetEnumFromAttribute(XNode, "FontWeight", enumFontWeights.Normal);
                // Font size defaults to 16 when the attribute is absent.
                FontSize = XML.cXmlParser.GetDoubleFromXmlAttribute(XNode, "FontSize", 16);

                string sMaximizedValueTable = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "MaximizedValueTable", null);
                string sMaximizedValueColumn = XML.cXmlParser.GetStringFromXmlAttribute(XNode, "MaximizedValueColumn", null);
                // MaximizedDatabaseInfo is created only when both the table and the column are
                // non-empty; otherwise it stays null.
                if (!string.IsNullOrEmpty(sMaximizedValueTable) && !string.IsNullOrEmpty(sMaximizedValueColumn))
                {
                    MaximizedDatabaseInfo = new cValueAddress() { ValueTable = sMaximizedValueTable, ValueColumn = sMaximizedValueColumn };
                }

                IsRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsRequired");

                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Adds the maximized value table to the base list, but only when a maximized address with
        /// a table exists.
        /// </summary>
        public override List<string> GetRequiredTables()
        {
            List<string> Tables = base.GetRequiredTables();
            try
            {
                if (MaximizedDatabaseInfo?.ValueTable != null)
                    Tables.Add(MaximizedDatabaseInfo?.ValueTable);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return Tables;
        }
    }

    /// <summary>
    /// IsRequired is read before Translation is checked, so it is set even when the node ends up
    /// invalid. A Translation made only of whitespace is rejected here, which is stricter than the
    /// IsNullOrEmpty check in cHealthCardStateTranslation.
    /// </summary>
    public class cHealthCardStateIconTranslation : cHealthCardStateBase, IStateContainerElement
    { 
        public string Translation { get; set; }
        public bool IsRequired { get; set; }
        public cHealthCardStateIconTranslation(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            if (!IsValid)
                return;
            IsValid = false;
            
            try
            {
                Translation = cXmlParser.GetStringFromXmlAttribute(XNode, "Translation", null);
                IsRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsRequired");
                if (string.IsNullOrWhiteSpace(Translation))
                {
                    Parser.AddInvalidAttribute(XNode, null, "Translation");
                    return;
                }
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Does not look at the base result: validity depends only on EditInfo, inherited from the
    /// base, being non-null after the base constructor has run. IsRequired is read either way.
    /// </summary>
    public class cHealthCardStateEditable : cHealthCardStateBase, IStateContainerElement
    {
        public bool IsRequired { get; set; }
        public cHealthCardStateEditable(XmlElement XNode, cXmlParser Parser, IXmlNode parent) : base(XNode, Parser, parent)
        {
            try
            {
                IsValid = false;

                IsRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsRequired");
                if (this.EditInfo == null)
                    return;
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }
}
