/*
 * Loads XML configuration files and tracks where each element sits in them. OpenXmlDocument tries
 * a list of locations in order and takes the first content it finds. CheckXmlContent reads that
 * content once with an XmlReader, optionally validated against an embedded XSD, and builds a tree
 * of element names with line and column positions. The same stream is then rewound and loaded into
 * an XmlDocument, whose root element is returned. The returned cXmlParser is the root of that
 * position tree: EnterElement, LeaveElement and SelectElementNext move its cursor in step with the
 * caller's walk over the document, so AddMessage can tag messages with positions. Static helpers
 * turn attribute and text values into typed values, falling back to a caller-supplied default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Xml.Schema;

using LORDALIX.Logging;

namespace LORDALIX.XML
{
    // ************************************************************************
    /// <summary>
    /// Abstract class for nodes that have a name but no content.
    /// </summary>
    /// 
    public abstract class cConfigNodeNamed : IConfigNodeNamed, IConfigNodeValidation
    {
        /// <summary>
        /// Set true by the XML constructor only after a non-empty Name was read; the internal
        /// constructor leaves it false.
        /// </summary>
        public bool IsValid { get; set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Builds a node from a name alone, without XML or parser; IsValid keeps its default false
        /// and Description stays null.
        /// </summary>
        internal cConfigNodeNamed(string Name)
        {
            this.Name = Name;
        }

        /// <summary>
        /// Parses the XML element for name and description entities.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="Parser"></param>
        /// 
        public cConfigNodeNamed(XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                // Reset first, so an early return or a caught exception leaves the node marked
                // invalid.
                IsValid = false;
                Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name", null);
                // An empty attribute (Name="") counts as missing, just like an absent one.
                // GetStringFromXmlAttribute returns "" for it rather than the null default.
                if (string.IsNullOrEmpty(Name))
                {
                    Parser.AddInvalidName(XNode);
                    return;
                }
                // Description is optional and stays null when the attribute is absent.
                Description = cXmlParser.GetStringFromXmlAttribute(XNode, "Description", null);
                IsValid = true;
            }
            catch (Exception e)
            {
                // An exception here is only logged: the node keeps IsValid false and no parser
                // message is added for it.
                cLogManager.LogException(e);
            }
        }
    }

    // ************************************************************************
    /// <summary>
    /// Class that parses the XML from a file and retains log messages.
    /// </summary>
    /// 
    public class cXmlParser : cXmlParserXPathNode, IConfigNodeValidation
    {
        /// <summary>
        /// Extra assembly that CheckXmlContent searches last for the embedded schema resource; a
        /// null value is skipped.
        /// </summary>
        public static System.Reflection.Assembly XsdAssembly = null;

        /// <summary>
        /// Full path of the loaded content. OpenXmlDocument sets it only after CheckXmlContent
        /// succeeded.
        /// </summary>
        public string FilePath;

        private bool _isValid = false;
        /// <summary>
        /// Holds only the file-name part of the path; AddMessage stamps it on each message.
        /// </summary>
        private readonly string FileName;
        /// <summary>
        /// Cursor into the position tree built by CheckXmlContent. It starts at the parser itself,
        /// the tree root, and is moved by EnterElement, LeaveElement and SelectElementNext.
        /// </summary>
        internal cXmlParserXPathNode currentNode;

        /// <summary>
        /// CheckXmlContent sets this true only when it read the whole content without an exception.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }

        /// <summary>
        /// Helper function to get inner text from an XML element.
        /// This function has to be used to properly handle the ampersand character.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static string GetInnerTextFromXmlElement(XmlNode XNode, string Default = null)
        {
            try
            {
                // Only the first text child is returned: for <A>x<B/>y</A> the result is "x". An
                // element with no text child gives Default.
                return XNode.SelectSingleNode ( "text()" )?.Value ?? Default;
            }
            catch ( Exception e )
            {
                // Exceptions, for example from a null node, are logged and mapped to Default.
                cLogManager.LogException ( e );
                return Default;
            }
        }

        /// <summary>
        /// Helper function to get a string from an XML attribute.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static string GetStringFromXmlAttribute ( XmlNode XNode, string AttribName, string Default = null )
        {
            // An attribute that exists but is empty returns "" rather than Default. Only an absent
            // attribute, a node without attributes or a caught exception gives Default.
            string Result = Default;
            try
            {
                // Attributes is null for nodes that cannot carry attributes, such as text nodes;
                // those give Default.
                if ( XNode.Attributes != null )
                {
                    XmlNode Node = XNode.Attributes.GetNamedItem ( AttribName );
                    if ( Node != null )
                        Result = Node.Value;
                }
            }
            catch { /* just return the default string */ }
            return Result;
        }
        
        public static int GetIntegerFromString(string val, int Default)
        {
            try
            {
                // Uses int.TryParse with the current culture's integer rules. "42" and " -7 "
                // parse, while "4.0", "0x10" and an out-of-range value such as "3000000000" all
                // give Default.
                if (string.IsNullOrWhiteSpace(val)) { return Default; }
                if (int.TryParse(val, out int a)) { return a; }
                return Default;
            }
            catch { return Default; }
        }

        /// <summary>
        /// Helper function to get a signed integer from an XML attribute.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static int GetIntegerFromXmlAttribute ( XmlNode XNode, string AttribName, int Default = 0 )
        {
            int Result = Default;
            XmlNode Node = XNode.Attributes.GetNamedItem ( AttribName );
            // A missing attribute gives Default; an attribute holding unparsable text also ends at
            // Default through GetIntegerFromString.
            if ( Node != null )
            {
                Result = GetIntegerFromString ( Node.Value, Default );
            }
            return Result;
        }

        public static uint GetUnsignedIntegerFromString(string val, uint Default)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(val)) { return Default; }
                // Same rules as GetIntegerFromString but unsigned: "3000000000" parses here, while
                // "-1" gives Default.
                if (uint.TryParse(val, out uint a)) { return a; }
                return Default;
            }
            catch { return Default; }
        }

        /// <summary>
        /// Helper function to get an unsigned integer from an XML attribute.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static uint GetUnsignedIntegerFromXmlAttribute ( XmlNode XNode, string AttribName, uint Default = 0 )
        {
            UInt32 Result = Default;
            XmlNode Node = XNode.Attributes.GetNamedItem ( AttribName );
            // A missing attribute gives Default, as does text that GetUnsignedIntegerFromString
            // rejects.
            if ( Node != null )
            {
                Result = GetUnsignedIntegerFromString ( Node.Value, Default );
            }
            return Result;
        }

        /// <summary>
        /// Get double value from a string, using the XSD specified format (currently fixed to US locale).
        /// </summary>
        /// <param name="val"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static double GetDoubleFromString(string val, double Default)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(val)) { return Default; }
                // NumberStyles.Any with the US number format takes a point as decimal separator
                // and a comma as group separator, plus sign, exponent and surrounding white space.
                // "1,234.5" gives 1234.5 and "1e3" gives 1000, whatever the machine's culture.
                if (double.TryParse(val, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US").NumberFormat, out double a)) { return a; }
                return Default;
            }
            catch { return (Default); }
        }

        /// <summary>
        /// Helper function to get a double from an XML attribute.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static double GetDoubleFromXmlAttribute ( XmlNode XNode, string AttribName, double Default )
        {
            double Result = Default;
            XmlNode Node = XNode.Attributes.GetNamedItem ( AttribName );
            // A missing attribute gives Default; otherwise GetDoubleFromString applies its fixed
            // US format.
            if ( Node != null )
            {
                Result = GetDoubleFromString ( Node.Value, Default );
            }
            return Result;
        }

        public static double? GetDoubleOrNullFromString ( string val, double? Default)
        {
            try
            {
                // Same parsing as GetDoubleFromString, but Default may be null, so blank or
                // unparsable text can yield null.
                if ( string.IsNullOrWhiteSpace ( val ) ) { return Default; }
                if ( double.TryParse ( val, NumberStyles.Any, CultureInfo.GetCultureInfo ( "en-US" ).NumberFormat, out double a ) ) { return a; }
                return Default;
            }
            catch { return ( Default ); }
        }

        /// <summary>
        /// Get value from a boolean string, using the XSD format.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        /// 
        public static bool GetBoolFromString(string s)
        {
            var Result = false;
            // Compared after lowering: "TRUE", "Yes" and "1" give true, and any other text, such
            // as "on" or "0", gives false.
            var s2 = s.ToLower();
            if (s2 == "true" || s2 == "1" || s2 == "yes")
            {
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Helper function to get a bool from an XML attribute.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <returns></returns>
        /// 
        public static bool GetBoolFromXmlAttribute(XmlNode XNode, string AttribName)
        {
            var Result = false;
            var Node = XNode.Attributes.GetNamedItem(AttribName);
            // A missing attribute reads as false, the same as an unrecognised value.
            if (Node != null)
            {
                Result = GetBoolFromString(Node.Value);
            }
            return Result;
        }

        /// <summary>
        /// Get value from a GUID string, using the XSD format.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        /// 
        public static Guid GetGuidFromString(string s)
        {
            // Guid.TryParse accepts the common forms, with or without braces and hyphens. Rejected
            // text yields Guid.Empty, which GetGuidFromXmlAttribute also returns for a missing
            // attribute.
            if (Guid.TryParse(s, out Guid Result))
            {
                return Result;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Helper function to get a Guid from an XML attribute.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <returns></returns>
        /// 
        public static Guid GetGuidFromXmlAttribute(XmlNode XNode, string AttribName)
        {
            Guid Result = Guid.Empty;
            var Node = XNode.Attributes.GetNamedItem(AttribName);
            if (Node != null)
            {
                Result = GetGuidFromString(Node.Value);
            }
            return Result;
        }

        // *****************************************************************************

        /// <summary>
        /// Retrieve the value of an enum.
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        /// <param name="s"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        public static TEnum GetEnumFromString<TEnum>(string s, TEnum Default) where TEnum : Enum
        {
            try
            {
                // parse string and return as enum
                if (!string.IsNullOrEmpty(s))
                {
                    // Matching is case-insensitive through invariant upper-casing, so "warning"
                    // and "WARNING" both find a member named Warning. Numeric text such as "2"
                    // matches no name and falls through to Default.
                    string UpperValue = s.ToUpperInvariant();
                    // Names are compared rather than values' ToString, so that every name of a
                    // value that has several (aliases) is found.
                    foreach (var x in Enum.GetNames(Default.GetType()))
                    {
                        if (x.ToUpperInvariant() == UpperValue)
                        {
                            // Enum.Parse receives the member's exact spelling, so case cannot make
                            // it fail here.
                            return (TEnum)Enum.Parse(Default.GetType(), x);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
                // Unlike most helpers here, exceptions are logged and rethrown;
                // GetEnumFromAttribute catches them.
                throw;
            }

            // return default value
            return Default;
        }

        /// <summary>
        /// Get the value of an enum based on the value of an XML attribute.
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static TEnum GetEnumFromAttribute<TEnum>(XmlNode XNode, string AttribName, TEnum Default) where TEnum : Enum
        {
            try
            {
                // An absent attribute gives null, which GetEnumFromString turns into Default.
                string val = XNode.Attributes.GetNamedItem(AttribName)?.Value;
                return GetEnumFromString<TEnum>(val, Default);
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
            // Reached only after an exception, for example from a node without attributes or one
            // rethrown by GetEnumFromString. Passing null makes GetEnumFromString return Default
            // without parsing.
            return GetEnumFromString(null as string, Default);
        }

        /// <summary>
        /// Parses a string to TimeSpan.
        /// </summary>
        /// <param name="TS"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static TimeSpan? GetTimeSpanFromString(string TS, TimeSpan? Default = default)
        {
            try
            {
                // TimeSpan.Parse uses the current culture. "01:30:00" is 90 minutes, "1.02:00:00"
                // is one day and two hours, and a bare "30" is read as 30 days. Null or malformed
                // text throws and is mapped to Default below.
                var Tmp = TimeSpan.Parse(TS);

                return Tmp;
            }
            catch
            {
                return Default;
            }
        }

        /// <summary>
        /// Get value of XML attribute as TimeSpan.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        /// 
        public static TimeSpan? GetTimeSpanFromAttribute(XmlNode XNode, string AttribName, TimeSpan? Default = default)
        {
            string StringVal = XNode.Attributes.GetNamedItem(AttribName)?.Value;
            // Blank text returns Default directly instead of going through the exception path of
            // GetTimeSpanFromString.
            if ( string.IsNullOrWhiteSpace ( StringVal ) )
            { 
                return Default; 
            }
            return GetTimeSpanFromString(StringVal, Default);
        }

        /// <summary>
        /// Converts ID string to TimeZoneInfo.
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        /// 
        public static TimeZoneInfo GetTimeZoneInfoFromIDString(string ID)
        {
            TimeZoneInfo tzi = null;
            try
            {
                // Linear scan of the system time zones; the first whose Id compares equal to ID,
                // case-sensitively, wins. No match, including a null ID, leaves tzi null.
                foreach (System.TimeZoneInfo TimeZone in System.TimeZoneInfo.GetSystemTimeZones())
                {
                    if (TimeZone.Id.CompareTo(ID) == 0)
                    {
                        tzi = TimeZone;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception while enumerating the zones is logged, and null is returned.
                cLogManager.LogException(e);
            }
            return tzi;
        }

        /// <summary>
        /// Converts ID string from XML attribute to TimeZoneInfo.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="AttribName"></param>
        /// <returns></returns>
        /// 
        public static TimeZoneInfo GetTimeZoneInfoFromAttribute(XmlNode XNode, string AttribName)
        {
            string StringVal = XNode.Attributes.GetNamedItem(AttribName)?.Value;
            // A blank or missing attribute gives null without scanning the zones.
            if ( string.IsNullOrWhiteSpace ( StringVal ) ) { return ( null ); }
            return GetTimeZoneInfoFromIDString(StringVal);
        }


        // ************************************************************************

        public DateTime FileTime = DateTime.MinValue;
        /// <summary>
        /// Messages kept for the caller: everything AddMessage receives except Notification level,
        /// plus the Fatal entries that CheckXmlContent and OpenXmlDocument add directly, without
        /// going through AddMessage.
        /// </summary>
        public List<cXmlParserNodeMessage> LogMessages = new List<cXmlParserNodeMessage>();

        /// <summary>
        /// The parser itself is the root node of the position tree. Its Name stays null, which
        /// EnterElement uses to recognise the root. A null or empty FileName is stored as an empty
        /// string.
        /// </summary>
        internal cXmlParser(string FileName) : base()
        {
            currentNode = this;
            if (string.IsNullOrEmpty(FileName))
            {
                this.FileName = string.Empty;
                return;
            }
            this.FileName = Path.GetFileName(FileName);
        }

        public void EnterElement(string Name)
        {
            cXmlParserXPathElement Element;
            // try to enter first element
            if ( currentNode.Elements.TryGetValue (Name, out Element) && 
                Element.SubNodes.Count >= 1)
            {
                if (string.IsNullOrWhiteSpace(currentNode.Name))
                { cLogManager.LogEntry("Enter root XML element <" + Name + ">", LogLevels.Notification); }
                else
                { cLogManager.LogEntry("Enter XML element <" + Name + "> from element <" + currentNode.Name + ">", LogLevels.Notification); }
                currentNode = Element.SubNodes[0];
            }
            else
            { cLogManager.LogEntry(string.Format("Could not find XML element <{0}> within element <{1}> at ({2}, {3})", Name, currentNode.Name, currentNode.Line, currentNode.Column), LogLevels.Warning); }
        }

        public void LeaveElement(string Name)
        {
            // Moves up only when the cursor is on an element of that name that has a parent.
            // Otherwise the cursor stays and a warning is logged, so Enter and Leave calls must be
            // paired with the same names.
            if (currentNode.Name == Name
                && currentNode.ParentNode != null)
            {
                currentNode = currentNode.ParentNode;
                cLogManager.LogEntry("Leave XML element <" + Name + "> to element <" + currentNode.Name + ">", LogLevels.Notification);
            }
            else
            { cLogManager.LogEntry(string.Format("Could not leave XML element <{0}>, current element <{1}> at ({2}, {3})", Name, currentNode.Name, currentNode.Line, currentNode.Column), LogLevels.Warning); }
        }

        public void SelectElementNext()
        {
            // Steps the cursor to the next occurrence of the same element name in the parent's
            // list. For <R><X/><Y/><X/></R> with the cursor on the first X, the call moves to the
            // second X; Y is skipped because it sits in a different list.
            cXmlParserXPathNode Parent = currentNode.ParentNode;
            if (Parent == null)
            {
                cLogManager.LogEntry(string.Format("Could find parent XML element of <{0}> at ({1}, {2}", currentNode.Name, currentNode.Line, currentNode.Column), LogLevels.Warning);
                return;
            }
            cXmlParserXPathElement OwnElement;
            if (!Parent.Elements.TryGetValue(currentNode.Name, out OwnElement))
            {
                cLogManager.LogEntry(string.Format("Could find next XML element <{0}> within element <{1}> at ({2}, {3}", currentNode.Name, Parent.Name, currentNode.Line, currentNode.Column), LogLevels.Warning);
                return;
            }
            var i = OwnElement.SubNodes.IndexOf(currentNode);
            if (i < 0)
            {
                cLogManager.LogEntry(string.Format("Could find current XML element <{0}> within element <{1}> at ({2}, {3}", currentNode.Name, Parent.Name, currentNode.Line, currentNode.Column), LogLevels.Warning);
                return;
            }
            i++;
            // At the last occurrence the index is clamped, so the cursor stays on the last element
            // and repeated calls keep returning it.
            if (i >= OwnElement.SubNodes.Count)
            {
                i = OwnElement.SubNodes.Count - 1;
            }
            currentNode = OwnElement.SubNodes[i];
            cLogManager.LogEntry("Next XML element <" + currentNode.Name + "> found.", LogLevels.Notification);
        }

        public void AddMessage(XmlElement XNode, string Message, LogLevels Level = LogLevels.Error)
        {
            try
            {
                if (currentNode.Name == XNode?.Name)
                { AddMessage(currentNode.Line, currentNode.Column, Message, Level); }
                else
                { AddMessage(0, 0, Message, Level); }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
        }

        public void AddInvalidAttribute(XmlElement XNode, string Name, string Attribute, LogLevels Level = LogLevels.Error)
        {
            string XName = "";
            // When Name is given, it is inserted into the text to identify which element lacks the
            // attribute.
            if (Name != null) { XName = " with Name='" + Name + "'"; }
            AddMessage(XNode, "The <" + XNode.Name + "> element " + XName + " has no valid '" + Attribute + "' attribute", Level);
        }

        public void AddInvalidName(XmlElement XNode, LogLevels Level = LogLevels.Error)
        {
            AddMessage(XNode, "The <" + XNode.Name + "> element has no valid 'Name' attribute", Level);
        }

        public void AddDuplicateName(XmlElement XNode, string Name, LogLevels Level = LogLevels.Error)
        {
            AddMessage(XNode, "There's already an <" + XNode.Name + "> element with Name='" + Name + "'", Level);
        }


        /// <summary>
        /// Builds the message with the parser's file name. A Line or Column of 0 or more is
        /// printed, while -1 makes GetMessageString leave the position out.
        /// </summary>
        public void AddMessage(int Line, int Col, string Message, LogLevels Level = LogLevels.Error)
        {
            var Msg = new cXmlParserNodeMessage()
            {
                FileName = FileName,
                Line = Line,
                Column = Col,
                Message = Message,
                Level = Level
            };

            // don't keep scanner notifications 
            if (Level != LogLevels.Notification)
            { LogMessages.Add(Msg); }
            // Every level, notifications included, is still written to the log.
            cLogManager.LogEntry(GetMessageString(Msg), Level);
        }

        public static string GetMessageString(cXmlParserNodeMessage Msg)
        {
            try
            {
                string LineCol = "";
                if (Msg.Line >= 0 && Msg.Column >= 0)
                {
                    LineCol = string.Format(" at line {0}, column {1}", Msg.Line, Msg.Column);
                }
                return string.Format("{0}: file '{1}'{2}: {3}", Msg.Level.ToString(), Msg.FileName, LineCol, Msg.Message);
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
            // Reached only if formatting threw.
            return "";
        }

        /// <summary>
        /// Reads the content once and records each element with its position in a tree rooted at
        /// the returned parser; IsValid tells whether the read finished. The reader does not close
        /// the stream (CloseInput defaults to false), which lets OpenXmlDocument rewind and read it
        /// again.
        /// </summary>
        private static cXmlParser CheckXmlContent(string FileName, Stream XmlContent, string SchemaFileName = null)
        {
            MethodBase MethodName = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(MethodName);
            cXmlParser Result = new cXmlParser(FileName);
            try
            {
                var settings = new XmlReaderSettings();
                if (!string.IsNullOrEmpty(SchemaFileName))
                {
                    // Schema resource search order: this assembly, the entry assembly, the calling
                    // assembly, then XsdAssembly. Null entries are skipped.
                    var assemblies = new List<Assembly>
                    {
                        Assembly.GetExecutingAssembly(),
                        Assembly.GetEntryAssembly(),
                        Assembly.GetCallingAssembly(),
                        XsdAssembly
                    };
                    Stream sr = null;
                    foreach (var item in assemblies)
                    {
                        if (item == null)
                        {
                            continue;
                        }
                        var ResourceNames = item.GetManifestResourceNames();
                        var SchemaFileNameToFind = SchemaFileName.ToLowerInvariant();
                        foreach (string ResourceName in ResourceNames)
                        {
                            // Matching is by case-insensitive suffix, so "Config.xsd" finds a
                            // resource named "App.Schemas.config.xsd". The first match in search
                            // order is used.
                            if (ResourceName.ToLowerInvariant().EndsWith(SchemaFileNameToFind))
                            {
                                sr = item.GetManifestResourceStream(ResourceName);
                                if (sr != null) { break; }
                            }
                        }
                        if (sr != null) { break; }
                    }
                    // Without the schema the content is not read at all: IsValid stays false and a
                    // Fatal message without position is returned.
                    if (sr == null)
                    {
                        Result.LogMessages.Add(new cXmlParserNodeMessage()
                        {
                            FileName = Path.GetFileName(FileName),
                            Level = LogLevels.Fatal,
                            Line = -1,
                            Column = -1,
                            Message = "Internal error: could not find schema '" + SchemaFileName + "' resource to validate configuration."
                        });
                        return Result;
                    }
                    XmlSchema schema;
                    // The schema stream is disposed as soon as the schema object has been read.
                    using (sr) { schema = XmlSchema.Read(sr, null); }
                    settings.Schemas.Add(schema);
                    // With ValidationType.Schema and no validation event handler, a validation
                    // error surfaces during Read as an XmlSchemaValidationException, which is
                    // caught below.
                    settings.ValidationType = ValidationType.Schema;
                }

                using (XmlReader reader = XmlReader.Create(XmlContent, settings))
                {
                    // The reader's line info supplies each element's line and start position.
                    var XInfo = reader as IXmlLineInfo;
                    // -1 stands for the parser root, so the first element, at depth 0, is attached
                    // directly under it without climbing.
                    int PrevDepth = -1;

                    cXmlParserXPathNode CurrentNode = Result;
                    
                    while ( reader.Read() )
                    {
                        if ( reader.NodeType == XmlNodeType.Element )
                        {
                            // Only start tags are handled, so depth replaces end-tag tracking. An
                            // element at the same or a shallower depth climbs PrevDepth - Depth +
                            // 1 levels. After an element at depth 2, a sibling at depth 2 climbs
                            // one level to their parent, and an element at depth 0 climbs three
                            // levels to the root. A child, one level deeper, climbs none.
                            if (reader.Depth <= PrevDepth)
                            {
                                for (int i = 0, e = PrevDepth - reader.Depth ; i <= e ; i++)
                                {
                                    // The root has no parent, so the climb stops there.
                                    if (CurrentNode.ParentNode != null)
                                    { CurrentNode = CurrentNode.ParentNode; }
                                }
                            }
                            cXmlParserXPathElement Element;
                            // Same-named children of one node share one occurrence list, kept in
                            // document order.
                            if (!CurrentNode.Elements.TryGetValue(reader.Name, out Element))
                            {
                                Element = new cXmlParserXPathElement();
                                CurrentNode.Elements.Add(reader.Name, Element);
                            }
                            var Node = new cXmlParserXPathNode()
                            {
                                Name = reader.Name,
                                ParentNode = CurrentNode,
                                Line = XInfo.LineNumber,
                                Column = XInfo.LinePosition
                            };
                            Element.SubNodes.Add(Node);
                            CurrentNode = Node;

                            PrevDepth = reader.Depth;
                        }
                    }

                    reader.Close();
                }

                // Reached only when every node was read. IsValid therefore also means the XML was
                // well-formed and, when a schema was given, valid.
                Result.IsValid = true;
            }
            catch (XmlSchemaValidationException e)
            {
                // A schema error becomes a Fatal message carrying the reported position; IsValid
                // stays false.
                Result.LogMessages.Add(new cXmlParserNodeMessage()
                {
                    FileName = Path.GetFileName(FileName),
                    Level = LogLevels.Fatal,
                    Line = e.LineNumber,
                    Column = e.LinePosition,
                    Message = e.Message,
                });
                cLogManager.LogException(e);
                cLogManager.LogEntry(string.Format("Schema error at position {0},{1}: {2}", e.LineNumber, e.LinePosition, e.Message), LogLevels.Error);
            }
            catch (Exception e)
            {
                // Other errors, such as malformed XML, are only logged. No entry goes into
                // LogMessages, and IsValid stays false.
                cLogManager.LogEntry(string.Format("Internal error parsing config file '{0}.'", FileName), LogLevels.Error);
                cLogManager.LogException(e);
            }
            finally
            {
                cLogManager.LogMethodEnd(MethodName);
            }

            return Result;
        }

        public static XmlElement OpenXmlDocument(List<cXmlFileLocation> Locations, out cXmlParser Parser, string RootElement = null, string SchemaFile = null, LogLevels Level = LogLevels.Error)
        {
            MethodBase MethodName = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(MethodName);
            // Messages use the first location's name until a location with content is found.
            string FileName = Locations.First()?.Location;
            string FilePath = null;
            Parser = new cXmlParser(FileName);
            Stream Mem = null;
            try
            {
                var Output = new List<string>(Locations.Count + 1)
                {
                    "Try finding the XML file '" + FileName + "'"
                };
                // Consumes the caller's list: entries are removed up to and including the one that
                // has content, and all of them when none does.
                while (Locations.Count > 0)
                {
                    var Location = Locations.First();
                    Locations.RemoveAt(0);
                    Mem = Location.LoadFileContent();
                    if (Mem != null)
                    { 
                        FileName = Location.Location;
                        FilePath = Location.FullPath; 
                        Output.Add("  found at: " + Location.ToString()); 
                        break; 
                    }
                    else
                    { Output.Add("  checked at: " + Location.ToString()); }
                }

                // The search trail is logged as one notification list.
                cLogManager.DefaultLogger.LogList(LogLevels.Notification, Output);

                if (Mem == null)
                {
                    // Not-found is reported through AddMessage at the caller's Level, so it need
                    // not be an error.
                    Parser.AddMessage(null, "Could not find XML file: '" + FileName + "'", Level);
                    return null;
                }

                // From here Parser is the one returned by CheckXmlContent, which carries the
                // position tree and any schema messages.
                Parser = CheckXmlContent(FileName, Mem, SchemaFile);
                if (Parser == null || !Parser.IsValid) { return null; }
                Parser.FilePath = FilePath;
                if (!string.IsNullOrEmpty(FilePath))
                { 
                    // FileTime becomes the file's last write time in UTC; it stays
                    // DateTime.MinValue when the location has no full path.
                    Parser.FileTime = File.GetLastWriteTimeUtc(FilePath); 
                }

                var DocElement = new XmlDocument();
                // Rewinding is needed because CheckXmlContent read the stream to its end; setting
                // Position requires a seekable stream.
                Mem.Position = 0;
                DocElement.Load(Mem);
                if (RootElement != null)
                {
                    // Compared case-sensitively; on a mismatch the message is reported against the
                    // actual root element and null is returned.
                    if (DocElement.DocumentElement?.Name != RootElement)
                    {
                        var Msg = "The root element of the file '" + FileName + "' has to be <" + RootElement + "> not <" + DocElement.DocumentElement.Name + ">";
                        Parser.AddMessage(DocElement.DocumentElement, Msg);
                        cLogManager.LogEntry(Msg, LogLevels.Error);
                        return null;
                    }
                }

                // Places the cursor on the root's position node, so messages about the root and
                // the caller's EnterElement calls for its children start from there.
                Parser.EnterElement(DocElement.DocumentElement.Name);

                return DocElement.DocumentElement;
            }
            catch (Exception e)
            {
                // Both the generic text and the exception text are stored as Fatal without
                // position, directly in LogMessages rather than through AddMessage.
                Parser.LogMessages.Add(new cXmlParserNodeMessage()
                {
                    FileName = FileName,
                    Level = LogLevels.Fatal,
                    Line = -1,
                    Column = -1,
                    Message = string.Format("Internal error parsing config file '{0}.'", FileName),
                });
                Parser.LogMessages.Add(new cXmlParserNodeMessage()
                {
                    FileName = FileName,
                    Level = LogLevels.Fatal,
                    Line = -1,
                    Column = -1,
                    Message = e.Message,
                });
                cLogManager.LogException(e);
            }
            finally
            {
                // The stream is closed on every path. On success this happens after
                // XmlDocument.Load has read it, so the returned element no longer needs it.
                if (Mem != null)
                {
                    try { Mem.Close(); Mem.Dispose(); }
                    catch { }
                }
                cLogManager.LogMethodEnd(MethodName);
            }

            return null;
        }
    }

    // ************************************************************************

    /// <summary>
    /// Class to track XPath information while reading XML config files.
    /// </summary>
    /// 
    public class cXmlParserXPathNode
    {
        /// <summary>
        /// Element name; null only for the parser root.
        /// </summary>
        internal string Name = null;
        /// <summary>
        /// Null only at the root, which stops upward moves in LeaveElement, SelectElementNext and
        /// CheckXmlContent.
        /// </summary>
        internal cXmlParserXPathNode ParentNode = null;
        /// <summary>
        /// Position of the start tag as reported by the reader; -1 when unknown, as for the root.
        /// </summary>
        internal int Line = -1;
        internal int Column = -1;

        /// <summary>
        /// Child occurrences grouped by element name. For
        /// &lt;Root&gt;&lt;A/&gt;&lt;B/&gt;&lt;A/&gt;&lt;/Root&gt;, the root node gets an "A" entry
        /// with two nodes and a "B" entry with one.
        /// </summary>
        internal Dictionary<string, cXmlParserXPathElement> Elements = new Dictionary<System.String, cXmlParserXPathElement>();
    }

    public class cXmlParserXPathElement
    {
        /// <summary>
        /// Each occurrence of one element name under one parent, in document order; EnterElement
        /// takes index 0, and SelectElementNext walks forward from there.
        /// </summary>
        internal List<cXmlParserXPathNode> SubNodes = new List<cXmlParserXPathNode>();
    }


    // ************************************************************************
    /// <summary>
    /// Class to log validation messages of XML nodes.
    /// </summary>
    /// 
    public class cXmlParserNodeMessage
    {
        public string Message;
        public string FileName = "";
        /// <summary>
        /// -1 in Line or Column means no position, and GetMessageString then leaves the position
        /// out of the text.
        /// </summary>
        public int Line = -1;
        public int Column = -1;
        /// <summary>
        /// Messages added without an explicit level count as errors.
        /// </summary>
        public LogLevels Level = LogLevels.Error;
    }
}
