/*
 * Builds health-card value computations and translators from XML configuration nodes and evaluates
 * the computations on raw values. Each computation reads one source column, named by ValueTable
 * and ValueColumn and stored in the first slot of the base's Values. Its Compute maps that single
 * value to a result: the first subnet range containing an address, a regex replacement or match,
 * or one type=value part of a distinguished name. The translators collect entries that map lists
 * of values to multilingual text or icons plus a state level. Constructors report configuration
 * problems through the parser, log exceptions, and set IsValid true only once parsing reaches its
 * end.
 */
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// Maps an IPv4 address string to a configured label. Entries are tried in document order, the
    /// first whose range contains the address wins, and Default is the fallback.
    /// </summary>
    public class cHealthCardComputationSubnet : cHealthCardComputationBase
    {
        /// <summary>
        /// Result when no entry matches, when the input is not exactly one value, or when the value
        /// cannot be read as a string.
        /// </summary>
        public string Default { get; set; } = null;

        /// <summary>
        /// One range from a Computation-Subnet-Entry element. It is given either as Subnet plus a
        /// prefix length in SubnetBits, or as Subnet through UpperSubnet inclusive when SubnetBits
        /// is absent.
        /// </summary>
        public class cHealthCardComputationSubnetEntry : IConfigNodeValidation
        {
            public uint Subnet { get; set; }
            /// <summary>
            /// Inclusive range end, used only when SubnetBits is unset. It stays 0 when the
            /// attribute is absent, so such an entry matches only an input that converts to 0, and
            /// only if Subnet is also 0.
            /// </summary>
            public uint UpperSubnet { get; set; }
            /// <summary>
            /// Prefix length. int.MinValue marks it as absent and switches Compute to the
            /// Subnet-to-UpperSubnet comparison.
            /// </summary>
            public int SubnetBits { get; set; }
            public string Value { get; set; }

            public bool IsValid { get; private set; } = false;

            public cHealthCardComputationSubnetEntry(XmlElement XNode)
            {
                // A null node leaves the entry invalid, and the parent computation then drops it.
                if (XNode == null)
                    return;
                IsValid = false;
                try
                {
                    this.SubnetBits = cXmlParser.GetIntegerFromXmlAttribute(XNode, "SubnetBits", int.MinValue);
                    this.Value = cXmlParser.GetStringFromXmlAttribute(XNode, "Value", null);

                    string subnetString = cXmlParser.GetStringFromXmlAttribute(XNode, "Subnet", null);
                    this.Subnet = cHealthCardComputationSubnet.GetSubnetBytesFromString(subnetString);

                    string upperSubnetString = cXmlParser.GetStringFromXmlAttribute(XNode, "UpperSubnet", null);
                    if (upperSubnetString != null)
                        this.UpperSubnet = cHealthCardComputationSubnet.GetSubnetBytesFromString(upperSubnetString);
                    // Reached unless an attribute read throws. A malformed address does not
                    // invalidate the entry, because GetSubnetBytesFromString logs the problem and
                    // returns 0 instead of throwing.
                    this.IsValid = true;
                }
                catch (Exception exc)
                {
                    cLogManager.LogException(exc);
                }
            }
        }

        public List<cHealthCardComputationSubnetEntry> SubnetEntries { get; set; } = new List<cHealthCardComputationSubnetEntry>();


        /// <summary>
        /// If the base constructor already marked the node invalid, its IsValid is kept and nothing
        /// here is parsed.
        /// </summary>
        public cHealthCardComputationSubnet(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            if (this.IsValid == false)
                return;
            if (XNode == null)
                return;

            // Cleared so that any early return or exception below leaves the computation invalid.
            this.IsValid = false;
            try
            {
                string valueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable");
                string valueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn");
                if (String.IsNullOrWhiteSpace(valueTable) || String.IsNullOrWhiteSpace(valueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueTable' or 'ValueColumn");
                    return;
                }
                // The computation has exactly one input, held in the first slot of the base's
                // Values.
                this.Values[0] = new cValueAddress() { ValueTable = valueTable, ValueColumn = valueColumn };

                this.Default = cXmlParser.GetStringFromXmlAttribute(XNode, "Default");
                // Entries keep document order, which matters because Compute stops at the first
                // match.
                XmlNodeList entries = XNode.SelectNodes("Computation-Subnet-Entry");
                if (entries != null && entries.Count > 0)
                {
                    // The parser is entered once, advanced once for each element child whether or
                    // not the entry is valid, and left after the loop. These calls must stay
                    // paired this way.
                    Parser.EnterElement("Computation-Subnet-Entry");
                    foreach (var node in entries)
                    {
                        if (node is XmlElement element)
                        {
                            cHealthCardComputationSubnetEntry entry = new cHealthCardComputationSubnetEntry(element);
                            // Invalid entries are skipped here. Their own constructor has already
                            // logged any exception.
                            if (entry.IsValid)
                                this.SubnetEntries.Add(entry);
                            Parser.SelectElementNext();
                        }
                    }
                    Parser.LeaveElement("Computation-Subnet-Entry");
                }
                this.IsValid = true;
            }
            catch (Exception exc)
            {
                cLogManager.LogException(exc);
            }
        }

        public static uint GetSubnetBytesFromString(string subnetString)
        {
            uint subnetUint = 0;
            try
            {
                var numbers = subnetString.Split('.');
                if (numbers.Length != 4)
                    return subnetUint;
                foreach (var number in numbers)
                {
                    // Shifting by one octet before each add keeps earlier parts in the higher
                    // bytes. Four octets of at most 255 fit exactly, so the uint cannot overflow.
                    subnetUint *= 256;
                    byte converted;
                    if (!byte.TryParse(number, out converted))
                        return 0;
                    subnetUint += converted;
                }
            }
            catch (Exception exc) { cLogManager.LogException(exc); }
            return subnetUint;
        }
        /// <summary>
        /// Converts the single input to a number and walks SubnetEntries in order, returning the
        /// Value of the first entry whose range contains it. Otherwise it returns Default, or null
        /// if an exception is thrown.
        /// </summary>
        public override object Compute(object[] values)
        {
            try
            {
                string result = Default;
                if (values.Length != 1)
                    return result;
                string ipOrMac = cF4SDHealthCardRawData.GetString(values[0], null);
                if (ipOrMac == null)
                    return result;
                // Input that is not a dotted quad converts to 0 and is still compared against
                // every entry.
                var subnet = GetSubnetBytesFromString(ipOrMac);
                foreach (var SubnetEntry in this.SubnetEntries)
                {
                    if (SubnetEntry.SubnetBits != int.MinValue)
                    {
                        var offsetBits = (32 - SubnetEntry.SubnetBits);
                        // Math.Pow yields a double, so upper is computed as a double and does not
                        // wrap at 2^32, even for SubnetBits 0.
                        var offset = Math.Pow(2, offsetBits);
                        var upper = SubnetEntry.Subnet + offset;
                        // A non-matching prefix entry continues to the next entry and never
                        // reaches the inclusive range test below.
                        if (SubnetEntry.Subnet > subnet)
                            continue;
                        if (subnet >= upper)
                            continue;
                        result = SubnetEntry.Value;
                        break;
                    }
                    // Range form, reached only when SubnetBits is unset. Both ends are inclusive.
                    if (SubnetEntry.Subnet <= subnet && subnet <= SubnetEntry.UpperSubnet)
                    {
                        result = SubnetEntry.Value;
                        break;
                    }
                }

                return result;
            }
            catch (Exception exc) { cLogManager.LogException(exc); }
            return null;
        }

    }

    /// <summary>
    /// Derives a string from the single input with a regular expression. It either replaces every
    /// match with Replacement, or keeps the first match or one of its groups, and then optionally
    /// trims the result.
    /// </summary>
    public class cHealthCardComputationRegEx : cHealthCardComputationBase
    {
        public string RegExFilter { get; internal set; }
        /// <summary>
        /// Group number to return from the first match. The default -1, or any number not below the
        /// group count, keeps the whole match, which is also what group 0 holds.
        /// </summary>
        public int MatchingGroupIndex { get; set; }
        public string Replacement { get; internal set; }
        public bool AutoTrim { get; internal set; }

        public cHealthCardComputationRegEx(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            // IsValid from the base constructor is overwritten, so validity depends only on the
            // checks below.
            this.IsValid = false;
            try
            {
                string valueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable");
                string valueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn");
                if (String.IsNullOrWhiteSpace(valueTable) || String.IsNullOrWhiteSpace(valueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueTable' or 'ValueColumn");
                    return;
                }
                this.Values[0] = new cValueAddress() { ValueTable = valueTable, ValueColumn = valueColumn };

                this.RegExFilter = cXmlParser.GetStringFromXmlAttribute(XNode, "RegExFilter");
                if (string.IsNullOrWhiteSpace(this.RegExFilter))
                {
                    Parser.AddInvalidAttribute(XNode, null, "RegExFilter");
                    return;
                }
                this.MatchingGroupIndex = cXmlParser.GetIntegerFromXmlAttribute(XNode, "MatchingGroupIndex", -1);
                this.Replacement = cXmlParser.GetStringFromXmlAttribute(XNode, "Replacement");
                this.AutoTrim = cXmlParser.GetBoolFromXmlAttribute(XNode, "AutoTrim");
                this.IsValid = true;
            }
            catch (Exception exc)
            {
                this.IsValid = false;
                cLogManager.LogException(exc);
            }
        }


        /// <summary>
        /// Returns null for anything but exactly one non-null input and returns an empty string
        /// unchanged. Otherwise it returns the transformed string.
        /// </summary>
        public override object Compute(object[] Values)
        {
            try
            {
                if (Values.Length != 1)
                    return null;

                if (Values[0] == null)
                    return null;

                string value = Values[0].ToString();

                if (string.IsNullOrEmpty(value))
                    return value;

                if (string.IsNullOrEmpty(this.RegExFilter) == false)
                {
                    // A non-empty Replacement selects replace mode, and MatchingGroupIndex is then
                    // ignored.
                    if (string.IsNullOrEmpty(this.Replacement) == false) // we will just replace the string
                    {
                        try
                        {
                            // Regex.Replace replaces all matches, e.g. filter "\s+" with
                            // replacement "_" turns "a b  c" into "a_b_c". An invalid pattern
                            // throws, is logged, and the input is kept.
                            value = Regex.Replace(value, this.RegExFilter, this.Replacement, RegexOptions.CultureInvariant);
                        }
                        catch (Exception exc) { cLogManager.LogException(exc); }
                    }
                    else
                    {
                        try
                        {
                            // Without a match, Match.Value is the empty string, so a non-matching
                            // input yields "" rather than the original text.
                            var regexMatch = Regex.Match(value, this.RegExFilter, RegexOptions.CultureInvariant);
                            value = regexMatch.Value;
                            // Example: filter "(\d+)-(\d+)" on "id 12-34" with index 2 gives "34".
                            // Index 5 is not below the three groups, so the result stays "12-34".
                            if (this.MatchingGroupIndex > -1 && this.MatchingGroupIndex < regexMatch.Groups.Count)
                            {
                                try
                                {
                                    value = regexMatch.Groups[this.MatchingGroupIndex].Value;
                                }
                                catch { }
                            }
                        }
                        catch (Exception exc) { cLogManager.LogException(exc); }
                    }
                }
                
                // Trimming runs after either mode, and also when a regex error left the input
                // unchanged.
                if (this.AutoTrim)
                    value = value.Trim();
                return value;
            }
            catch (Exception exc) { cLogManager.LogException(exc); return null; }

        }
    }


    /// <summary>
    /// Picks one component from a distinguished name. The name is split into type=value pairs, the
    /// pairs of the configured Type are kept in order, and IndexOfType selects one, counted from
    /// the end when FromBottom is set.
    /// </summary>
    public class cHealthCardGetFilterDistinguishedName : cHealthCardComputationBase
    {
        /// <summary>
        /// Required. It is compared case-insensitively with the type of each pair.
        /// </summary>
        public string Type { get; set; } = null;
        public bool FromBottom { get; set; } = false;
        /// <summary>
        /// Zero-based position among the pairs of Type. It is -1 by default, and any out-of-range
        /// index returns the whole input unchanged.
        /// </summary>
        public int IndexOfType { get; set; }

        /// <summary>
        /// ctor calls the base class
        /// </summary>
        public cHealthCardGetFilterDistinguishedName(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            this.IsValid = false;
            try
            {
                string valueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable");
                string valueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn");
                if (String.IsNullOrWhiteSpace(valueTable) || String.IsNullOrWhiteSpace(valueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ValueTable' or 'ValueColumn");
                    return;
                }
                this.Values[0] = new cValueAddress() { ValueTable = valueTable, ValueColumn = valueColumn };

                this.Type = cXmlParser.GetStringFromXmlAttribute(XNode, "Type");
                if (this.Type is null || string.IsNullOrWhiteSpace(this.Type) == true)
                {
                    Parser.AddInvalidAttribute(XNode, null, "Type");
                    return;
                }

                this.FromBottom = cXmlParser.GetBoolFromXmlAttribute(XNode, "FromBottom");
                this.IndexOfType = cXmlParser.GetIntegerFromXmlAttribute(XNode, "IndexOfType", -1);
                this.IsValid = true;
            }
            catch (Exception exc)
            {
                this.IsValid = false;
                cLogManager.LogException(exc);
            }
        }

        /// <summary>
        /// Cuts the first type=value pair off the front of inputString and returns it, with
        /// backslashes removed from the value. The string is passed by ref, so the caller's string
        /// shrinks. Returns null when there is no '=' or when '=' is the first character, which
        /// ends the caller's loop.
        /// </summary>
        private (string type, string value)? GetFirstTrimmedTypeOfString(ref string inputString)
        {
            try
            {
                (string type, string value)? result = null;

                // String looks like: 
                // CN=<name>,OU=<unit>,OU=<unit>,...
                // TL;DR: find the first "=" -> substring before "=" is type and from "=" to "," will be value
                // from the first "=" to the first "," which hasn't a "\" upfront
                int firstEquals = inputString.IndexOf('=');
                // An '=' preceded by a backslash is escaped, so the search moves on to the next
                // '='.
                if (firstEquals > 0)
                {
                    //Jump multiple possible equals
                    while (inputString[firstEquals - 1] == '\\')
                        firstEquals = inputString.IndexOf('=', firstEquals + 1);
                    //The type are the (up to) two characters in front of the equals sign of the type=value pair
                    //The value is between the equals and a comma; the first comma forward is enough, no escaping of commas inside the value further than the length of the value
                    int typeStart = Math.Max(0, firstEquals - 2);
                    // Example: "CN=A\,B,OU=X" has its first '=' at index 2, so the type is "CN".
                    string thisType = inputString.Substring(typeStart, firstEquals - typeStart);
                    int indexOfComma = -1;
                    // Commas preceded by a backslash belong to the value, so the search continues
                    // past them. In the example, the comma at index 5 is escaped and the one at
                    // index 7 ends the value.
                    do
                        indexOfComma = inputString.IndexOf(',', indexOfComma + 1);
                    while (indexOfComma > 0 && inputString[indexOfComma - 1] == '\\');
                    // The last pair has no trailing comma, so its value runs to the end of the
                    // string.
                    if (indexOfComma < 0)
                        indexOfComma = inputString.Length;
                    // In the example, the length is 7 - 2 - 1 = 4, which selects "A\,B".
                    int length = indexOfComma - firstEquals - 1;
                    string thisValue = inputString.Substring(firstEquals + 1, length);
                    // Unescapes by dropping every backslash, so "A\,B" becomes "A,B".
                    thisValue = thisValue.Replace("\\", string.Empty);
                    // Removes the type, '=', value and trailing comma, which is 4 + 2 + 2 = 8
                    // characters in the example and leaves "OU=X". Math.Min caps the count for the
                    // last pair, which has no comma, so the string becomes empty.
                    inputString = inputString.Remove(typeStart, Math.Min(length + (firstEquals - typeStart) + 2, inputString.Length - typeStart)); //length of string and type and type is "DN"
                                                                                       //also delete the following "=" OR "," (=> "+2")
                    result = (thisType, thisValue);
                }
                return result;
            }
            catch (Exception exc) { cLogManager.LogException(exc); return null; }
        }


        /// <summary>
        /// Repeatedly strips pairs from a local copy until none is left, returning every pair in
        /// document order. An exception returns the pairs collected so far.
        /// </summary>
        private List<(string type, string value)> GetTrimmedTypeCollection(string distinguishedName)
        {
            var result = new List<(string type, string value)>();
            try
            {
                (string type, string value)? ret = null;
                do
                {
                    ret = this.GetFirstTrimmedTypeOfString(ref distinguishedName);
                    if (ret.HasValue)
                        result.Add(ret.Value);
                }
                while (ret.HasValue);
            }
            catch (Exception exc) { cLogManager.LogException(exc); }

            return result;
        }

        /// <summary>
        /// Returns null for anything but one non-null input and returns an empty string as is.
        /// Otherwise it returns the selected value, or the whole input when no pair of Type sits at
        /// IndexOfType.
        /// </summary>
        public override object Compute(object[] Values)
        {
            try
            {
                if (Values.Length != 1)
                    return null;

                if (Values[0] == null)
                    return null;

                string value = Values[0].ToString();

                if (string.IsNullOrEmpty(value))
                    return value;

                // CN=<name>,OU=<unit>,OU=<unit>,...
                // TL;DR: find the first "=" -> substring before "=" is type and from "=" to "," will be value
                var srch = this.GetTrimmedTypeCollection(value).FindAll(entry => { return entry.type.ToLowerInvariant().Equals(this.Type.ToLowerInvariant()); }); ;

                // Reversing makes IndexOfType count from the end. Example: for
                // "CN=PC1,OU=Clients,OU=Site,DC=corp" with Type "ou" and index 0, the result is
                // "Clients", or "Site" when FromBottom is set.
                if (this.FromBottom)
                    srch.Reverse();

                if (this.IndexOfType >= 0 && this.IndexOfType < srch.Count)
                    value = srch[this.IndexOfType].value ?? value;

                return value;
            }
            catch (Exception exc) { cLogManager.LogException(exc); return null; }
        }
    }

    /// <summary>
    /// Holds a named value-to-text translation read from XML. Each Translation entry lists the raw
    /// values it covers and carries multilingual text and a state level, and an optional
    /// DefaultTranslation entry can be given as well.
    /// </summary>
    public class cHealthCardTranslator : ITranslatorObject, IConfigNodeValidation
    {
        /// <summary>
        /// Valid when it has at least one &lt;Value&gt; child, or when it is the DefaultTranslation
        /// element, which may have none.
        /// </summary>
        public class cEntry : IConfigNodeValidation
        {
            public cMultiLanguageDictionary Translation { get; set; } = new cMultiLanguageDictionary();
            public List<string> Values { get; set; } = new List<string>();
            public enumHealthCardStateLevel StateLevel { get; set; }

            public bool IsValid { get; private set; }

            public cEntry(XmlElement XNode, cXmlParser Parser)
            {
                IsValid = false;
                if (XNode is null)
                    return;
                try
                {
                    this.Translation.LoadFromXmlAttributeList(XNode, "Name");
                    // StateLevel falls back to None when the attribute is missing.
                    StateLevel = cXmlParser.GetEnumFromAttribute<enumHealthCardStateLevel>(XNode, "StateLevel", enumHealthCardStateLevel.None);
                    XmlNodeList valueNodes = XNode.SelectNodes("Value");
                    if (valueNodes != null && valueNodes.Count > 0)
                    {
                        // Entered around the Value loop and advanced per element, so the parser
                        // stays balanced for the enclosing Translation element.
                        Parser.EnterElement("Value");
                        foreach (var node in valueNodes)
                        {
                            if (node is XmlElement element)
                            {
                                this.Values.Add(cXmlParser.GetInnerTextFromXmlElement(element));
                                Parser.SelectElementNext();
                            }
                        }
                        Parser.LeaveElement("Value");
                        IsValid = true;
                    }
                    else if (XNode.Name == "DefaultTranslation")
                        IsValid = true;
                    else 
                        Parser.AddMessage(XNode, $"<{XNode.Name}> contains no valid <Value> elements.", LogLevels.WARN);
                }
                catch (Exception exc) { cLogManager.LogException(exc); }
            }
        }

        /// <summary>
        /// Null when the element is absent. Its IsValid is not checked here.
        /// </summary>
        public cEntry DefaultTranslation { get; set; }

        /// <summary>
        /// Holds every parsed Translation entry in document order, including invalid ones.
        /// </summary>
        public List<cEntry> Translations { get; set; } = new List<cEntry>();

        public bool IsValid { get; private set; } = false;

        public string Name { get; set; }

        /// <summary>
        /// Requires a Name, and without it the translator stays invalid. A missing default or an
        /// empty Translation list produces at most a message and still leaves the translator valid.
        /// </summary>
        public cHealthCardTranslator(XmlElement XNode, cXmlParser Parser)
        {
            IsValid = false;
            try
            {
                this.Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
                if (string.IsNullOrEmpty(this.Name))
                {
                    Parser.AddInvalidName(XNode, LogLevels.WARN);
                    return;
                }
                var defaultTranslationNode = XNode.SelectSingleNode("DefaultTranslation");
                if (defaultTranslationNode is XmlElement defaultTranslationElement)
                {
                    // The nested entry enters and leaves <Value> itself, so these enter and leave
                    // calls must wrap it to keep the parser's nesting balanced.
                    Parser.EnterElement("DefaultTranslation");
                    this.DefaultTranslation = new cEntry(defaultTranslationElement, Parser);
                    Parser.LeaveElement("DefaultTranslation");
                }
                XmlNodeList translationList = XNode.SelectNodes("Translation");
                if (translationList != null && translationList.Count > 0)
                {
                    Parser.EnterElement("Translation");
                    foreach (var node in translationList)
                    {
                        if (node is XmlElement element)
                        {
                            var newEntry = new cEntry(element, Parser);
                            this.Translations.Add(newEntry);
                            Parser.SelectElementNext();
                        }
                    }
                    Parser.LeaveElement("Translation");
                }
                // Translations is initialised to an empty list, so this fires only when no
                // Translation element was found, and it is only an informational message.
                if (this.Translations?.Count <= 0)
                    Parser.AddMessage(XNode, $"<{XNode.Name}> contains no valid <Translation> elements.", LogLevels.INFO);
                IsValid = true;
            }
            catch (Exception exc) { cLogManager.LogException(exc); }
        }
    }

    /// <summary>
    /// Maps raw values to icons with multilingual descriptions and a state level. Unlike the text
    /// translator, it requires a DefaultIconTranslation and keeps only valid IconTranslation
    /// entries.
    /// </summary>
    public class cHealthCardIconTranslator : ITranslatorObject, IConfigNodeValidation
    {
        /// <summary>
        /// Needs an &lt;Icon&gt; child. Description elements and Value texts are optional, and
        /// values with empty text are skipped.
        /// </summary>
        public class cIconEntry : IConfigNodeValidation
        {
            /// <summary>
            /// Filled only with the non-empty inner text of Value elements, so every item is a
            /// string despite the object type.
            /// </summary>
            public List<object> Values { get; set; } = new List<object>();
            public bool IsValid { get; set; }
            public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();
            public enumHealthCardStateLevel StateLevel { get; set; }
            public cFasdIcon Icon { get; set; }

            public cIconEntry(XmlElement XNode, cXmlParser Parser)
            {
                try
                {
                    IsValid = false;
                    if (XNode is null)
                        return;
                    var iconNode = XNode.SelectSingleNode("Icon");
                    if (iconNode != null && iconNode is XmlElement element)
                        Icon = new cFasdIcon(element, Parser, cFasdIcon.IsIconValidValidation);
                    else
                    {
                        Parser.AddMessage(XNode, "The IconTranslation doesn't contain a valid <Icon> element.", LogLevels.WARN);
                        return;
                    }
                    // Descriptions are loaded only after the icon is accepted, so an entry without
                    // an icon has none.
                    Descriptions.LoadFromXmlElementList(XNode, "Description", false, true);
                    this.StateLevel = cXmlParser.GetEnumFromAttribute<enumHealthCardStateLevel>(XNode, "StateLevel", enumHealthCardStateLevel.None);
                    foreach (XmlElement valueNode in XNode.SelectNodes("Value"))
                    {
                        if (string.IsNullOrEmpty(valueNode.InnerText) == false)
                            this.Values.Add(valueNode.InnerText);
                    }
                    IsValid = true;
                }
                catch (Exception exc) { cLogManager.LogException(exc); }
            }
        }

        public cIconEntry DefaultIconTranslation { get; set; }

        public List<cIconEntry> IconTranslations { get; set; } = new List<cIconEntry>();

        public string Name { get; set; }
        public bool IsValid { get; set; }

        public cHealthCardIconTranslator(XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                IsValid = false;
                if (XNode is null)
                    return;
                this.Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
                if (string.IsNullOrEmpty(this.Name))
                {
                    Parser.AddInvalidAttribute(XNode, null, "Name");
                    return;
                }
                var iconTranslationNode = XNode.SelectSingleNode("DefaultIconTranslation");
                // The default entry is stored even when it is itself invalid. Only its absence
                // fails the translator.
                if (iconTranslationNode != null && iconTranslationNode is XmlElement element)
                {
                    Parser.EnterElement("DefaultIconTranslation");
                    this.DefaultIconTranslation = new cIconEntry(element, Parser);
                    Parser.LeaveElement("DefaultIconTranslation");
                }
                else
                {
                    Parser.AddMessage(XNode, $"{XNode.Name} doesn't contain a valid <DefaultIconTranslation> element.", LogLevels.WARN);
                    return;
                }

                XmlNodeList list = XNode.SelectNodes("IconTranslation");
                if (list != null && list.Count > 0)
                {
                    Parser.EnterElement("IconTranslation");
                    // The finally keeps the parser advancing once per element, even when building
                    // an entry throws.
                    foreach (XmlElement childXNode in list)
                    {
                        try
                        {
                            var newEntry = new cIconEntry(childXNode, Parser);
                            if (newEntry.IsValid)
                                this.IconTranslations.Add(newEntry);
                        }
                        catch (Exception exc) { cLogManager.LogException(exc); }
                        finally { Parser.SelectElementNext(); }
                    }
                    Parser.LeaveElement("IconTranslation");
                }
                // Reached even when no IconTranslation entry is valid, leaving only the default to
                // match against.
                this.IsValid = true;
            }
            catch (Exception exc) { cLogManager.LogException(exc); }
        }
    }
}
