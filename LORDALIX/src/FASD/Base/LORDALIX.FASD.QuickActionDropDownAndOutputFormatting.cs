/*
 * Reads drop-down adjustable parameters and column output formatting entries from XML
 * configuration elements. Each constructor pulls attributes through the static cXmlParser helpers.
 * It catches and logs its own exceptions and reports the result only through IsValid, which starts
 * false and is set true as the last step. The drop-down constructor builds on the base parameter's
 * parse, then walks each value child while moving the parser's element position along. It keeps
 * only the valid values and finally makes Default point to one of them. cColumnOutputFormatting
 * reads one column's name, optional display type, translation and hidden flag.
 */
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// <!-- Adjustable parameter drop down specific entries -->
    /// <!--   Default                  [required] sets the default value for the parameter, should be contained in the drop down list -->
    /// <!--   AdjustableParameter-...                                                                                  See base xml entry "AdjustableParameter-..."-->
    /// <AdjustableParameter Default="tcp" InputMethod="DropDown">
    /// <!--   AdjustableParameter-DropDownValue   [required] see cAdjustableParameterDropDownValue for details -->
    /// <AdjustableParameter-DropDownValue Value="tcp">
    /// <AdjustableParameter-DropDownDisplayValue Language="German">TCP</AdjustableParameter-DropDownDisplayValue>
    /// <AdjustableParameter-DropDownDisplayValue Language="English">TCP</AdjustableParameter-DropDownDisplayValue>
    /// </AdjustableParameter-DropDownValue>
    /// <AdjustableParameter-DropDownValue Value="udp">
    /// <AdjustableParameter-DropDownDisplayValue Language="German">UDP</AdjustableParameter-DropDownDisplayValue>
    /// <AdjustableParameter-DropDownDisplayValue Language="English">UDP</AdjustableParameter-DropDownDisplayValue>
    /// </AdjustableParameter-DropDownValue>
    /// <AdjustableParameter-DropDownValue Value="http">
    /// <AdjustableParameter-DropDownDisplayValue Language="German">HTTP</AdjustableParameter-DropDownDisplayValue>
    /// <AdjustableParameter-DropDownDisplayValue Language="English">HTTP</AdjustableParameter-DropDownDisplayValue>
    /// </AdjustableParameter-DropDownValue>
    /// </AdjustableParameter>
    /// </summary>
    public class cAdjustableParameterDropDown : cAdjustableParameter
    {
        /// <summary>
        /// Taken from the Default attribute, then checked against the parsed values. If it matches
        /// none of them, the constructor replaces it with the first value's key.
        /// </summary>
        public string Default { get; set; }
        /// <summary>
        /// Holds only entries whose own IsValid is true, in the order their elements appear.
        /// </summary>
        public List<cAdjustableParameterDropDownValue> DropdownValues { get; set; } = new List<cAdjustableParameterDropDownValue>();

        #region Xml Validation

        /// <summary>
        /// <!-- Entry to define available drop down values for an input parameter -->
        /// <!--   Value             [required] value which will be given to the script if it is selected in the drop down -->
        /// <AdjustableParameter-DropDownValue Value="tcp">
        /// <!--   AdjustableParameter-DropDownDisplayValue  [optional] if not set the key for the drop down ("tcp") will be displayed.
        /// Multiple display values with different languages can be given -->
        ///    <AdjustableParameter-DropDownDisplayValue Language="German">TCP</AdjustableParameter-DropDownDisplayValue>
        ///    <AdjustableParameter-DropDownDisplayValue Language="English">TCP</AdjustableParameter-DropDownDisplayValue>
        /// </AdjustableParameter-DropDownValue>
        /// </summary>
        public class cAdjustableParameterDropDownValue : IConfigNodeValidation
        {
            public bool IsValid { get; set; }
            public string Value { get; set; }

            /// <summary>
            /// Filled from the AdjustableParameter-DropDownDisplayValue children, so it stays empty
            /// when an entry gives none.
            /// </summary>
            public cMultiLanguageDictionary DisplayValues { get; set; } = new cMultiLanguageDictionary();

            public cAdjustableParameterDropDownValue() { }
            /// <summary>
            /// The only checks here are that the element and parser are non-null. Any exception is
            /// logged and leaves IsValid false.
            /// </summary>
            public cAdjustableParameterDropDownValue(XmlElement XNode, cXmlParser Parser)
            {
                try
                {
                    IsValid = false;

                    if (XNode == null || Parser == null)
                        return;

                    Value = cXmlParser.GetStringFromXmlAttribute(XNode, "Value", null);

                    DisplayValues.LoadFromXmlElementList(XNode, "AdjustableParameter-DropDownDisplayValue");

                    IsValid = true;
                }
                catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
            }
        }

        /// <summary>
        /// The base constructor parses first. This constructor adds the drop-down values and sets
        /// IsValid true only when at least one valid value was read.
        /// </summary>
        public cAdjustableParameterDropDown(XmlElement XNode, cXmlParser Parser)
            : base(XNode, Parser)
        {
            try
            {
                // A rejection by the base parse is kept as is, and nothing drop-down specific is
                // read.
                if (!IsValid)
                    return;

                // Reset here so that any early exit or exception below leaves the parameter
                // invalid, even though the base parse succeeded.
                IsValid = false;

                Default = cXmlParser.GetStringFromXmlAttribute(XNode, "Default");

                XmlNodeList XNodeValues = XNode.SelectNodes("AdjustableParameter-DropDownValue");
                if (XNodeValues == null || XNodeValues.Count > 0)
                {
                    // Every EnterElement is matched by a LeaveElement with the same name, so the
                    // parser's element position is balanced when the constructor finishes.
                    Parser.EnterElement("AdjustableParameter-DropDownValue");

                    foreach (var xValue in XNodeValues)
                    {
                        try
                        {
                            XmlElement Element = xValue as XmlElement;
                            if (Element == null)
                                return;

                            var Value = new cAdjustableParameterDropDownValue(Element, Parser);
                            if (Value.IsValid)
                                DropdownValues.Add(Value);
                        }
                        catch (Exception e)
                        {
                            cLogManager.LogException(e, LogLevels.Error);
                        }
                        finally
                        {
                            // This sits in finally so the parser moves one element forward for
                            // each child, also when a value throws or is rejected.
                            Parser.SelectElementNext();
                        }
                    }

                    Parser.LeaveElement("AdjustableParameter-DropDownValue");

                    //Validate Default value
                    if (DropdownValues.Count > 0)
                    {
                        // For example, with values tcp, udp and http: Default "udp" matches and is
                        // kept, while Default "ftp" matches none and becomes "tcp".
                        bool bIsValid = false;
                        foreach (var value in DropdownValues)
                            if (value.Value == Default)
                                bIsValid = true;

                        if (!bIsValid)
                            Default = DropdownValues.FirstOrDefault().Value;

                        // Validity therefore depends on having at least one usable value, not on
                        // whether the configured Default was correct.
                        IsValid = true;
                    }
                }
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }

        #endregion Xml Validation

        public cAdjustableParameterDropDown()
        {
        }

        public override string GetValueString(object value)
        {
            // A null value becomes an empty string, and any other object is turned into text with
            // its own ToString.
            return (value ?? "").ToString();
        }

        public class cAdjustableParameterTranslatedDropDownValue
        {
            public string Value { get; set; }
            public string DisplayValue { get; set; }

            public cAdjustableParameterTranslatedDropDownValue()
            {
                
            }
        }
    }

    /// <summary>
    /// Contains optional column title translations.
    /// </summary>
    /// <example>
    /// <ColumnOutputFormatting ValueName="AustriaPr" Name-Multi="TextNames">
    ///   <Name Language="English">Valuename</Name>
    ///   <Name Language="German">Wertename</Name>
    /// </ColumnOutputFormatting>
    /// </example>
    public class cColumnOutputFormatting : IConfigNodeValidation
    {
        public bool IsValid { get; set; }
        public string ValueName { get; set; }
        public enumHealthCardDisplayTypes? DisplayType { get; set; }
        public string Translation { get; set; }
        public bool Hidden { get; set; }

        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();

        /// <summary>
        /// ValueName is the only required attribute. Without it the parser records an invalid
        /// attribute and the object stays invalid.
        /// </summary>
        public cColumnOutputFormatting(XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                IsValid = false;

                if (XNode == null || Parser == null)
                    return;

                ValueName = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueName");

                if (string.IsNullOrEmpty(ValueName))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueName", LogLevels.Error);
                    return;
                }

                // Names come from the Name attribute list, loaded by the multi-language
                // dictionary.
                Names.LoadFromXmlAttributeList(XNode, "Name");

                // DisplayType stays null when the element has no Display attribute. If the
                // attribute is present, it is parsed with STRING as the fallback.
                if (XNode.Attributes?["Display"] != null)
                    DisplayType = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display", enumHealthCardDisplayTypes.STRING);
                Translation = cXmlParser.GetStringFromXmlAttribute(XNode, "Translation");
                Hidden = cXmlParser.GetBoolFromXmlAttribute(XNode, "Hidden");

                IsValid = true;
            }
            catch (Exception e) { cLogManager.LogException(e, LogLevels.Error); }
        }
    }
}
