/*
 * Builds the in-memory quick-action configuration from XML elements. Each constructor reads
 * attributes and child elements of its node through cXmlParser, reports problems to the parser,
 * and catches and logs exceptions instead of throwing them. Constructors chain down the class
 * hierarchy. Most levels go on only if IsValid is still true after the base constructor, set it to
 * false while they parse, and set it back to true only at the end of their own part, so a failure
 * there leaves the object invalid. Child lists are walked between paired EnterElement and
 * LeaveElement calls on the parser, most with one SelectElementNext per node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// Common base for every quick action. It parses the attributes and child elements shared by
    /// all kinds; subclasses add their own fields after this constructor has run and decided
    /// IsValid.
    /// </summary>
    public abstract class cFasdQuickAction : cFasdBaseConfigMenuItem
    {
        /// <summary>
        /// Each concrete subclass returns a fixed string naming its kind, for example "LocalScript"
        /// or "RemoteUser".
        /// </summary>
        public abstract string GetTypeName();

        public Guid Id { get; set; } = default;
        public bool Hidden { get; set; } = default;
        public bool RunImmediate { get; set; } = default;
        public string Parameters { get; set; } = null;
        public string CheckNamedParameter { get; set; } = null;
        public string CheckFilePath { get; set; } = null;
        public string CheckRegistryEntry { get; set; } = null;
        /// <summary>
        /// Stays null when the InformationClass attribute is missing or blank; otherwise holds only
        /// the tokens that parsed as enum members.
        /// </summary>
        public List<enumFasdInformationClass> InformationClasses { get; set; } = null;
        public enumQuickActionExecutionType ExecutionType { get; set; } = enumQuickActionExecutionType.Undefined;
        public enumQuickActionResultType ResultType { get; set; } = enumQuickActionResultType.Undefined;

        /// <summary>
        /// Null when there is no &lt;AdjustableParameters&gt; element, and an empty dictionary when
        /// the element exists but yields no valid entries; callers must handle both cases.
        /// </summary>
        public Dictionary<string, cAdjustableParameter> AdjustableParameters { get; set; } = null;
        public Dictionary<string, cColumnOutputFormatting> ColumnOutputFormattings { get; set; } = null;
        /// <summary>
        /// This initial icon only survives if the constructor body never reaches the icon step, for
        /// example when the base left IsValid false. Otherwise it is replaced by a parsed icon or
        /// by the bolt fallback.
        /// </summary>
        public cFasdIcon Icon { get; set; } = new cFasdIcon() { Name = "none", IconType = enumIconType.intern };

        /// <summary>
        /// Order is the base Section first, then each non-empty &lt;Section&gt; child in document
        /// order; duplicates are not removed.
        /// </summary>
        public List<string> Sections = new List<string>();

        /// <summary>
        /// The order of steps matters for validity: everything up to the InformationClass check can
        /// make the object invalid, while errors in individual sections, adjustable parameters or
        /// column formattings are only logged or reported and then skipped.
        /// </summary>
        public cFasdQuickAction(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                if (IsValid)
                {
                    // Cleared here so that a return or exception before the end leaves the action
                    // invalid; only the final assignment restores it.
                    IsValid = false;
                    Id = cXmlParser.GetGuidFromXmlAttribute(XNode, "Id");
                    Hidden = cXmlParser.GetBoolFromXmlAttribute(XNode, "Hidden");
                    RunImmediate = cXmlParser.GetBoolFromXmlAttribute(XNode, "RunImmediate");
                    Parameters = cXmlParser.GetStringFromXmlAttribute(XNode, "Params");
                    CheckNamedParameter = cXmlParser.GetStringFromXmlAttribute(XNode, "CheckNamedParameter");
                    CheckFilePath = cXmlParser.GetStringFromXmlAttribute(XNode, "CheckFilePath");
                    CheckRegistryEntry = cXmlParser.GetStringFromXmlAttribute(XNode, "CheckRegistryEntry");
                    ExecutionType = cXmlParser.GetEnumFromAttribute<enumQuickActionExecutionType>(XNode, "ExecutionType", enumQuickActionExecutionType.Undefined);
                    ResultType = cXmlParser.GetEnumFromAttribute<enumQuickActionResultType>(XNode, "ResultType", enumQuickActionResultType.Undefined);

                    // Section is set by the base class; a single section given there is kept
                    // alongside any <Section> child elements.
                    if (Section!=null)
                    {
                        Sections.Add(Section);
                    }

                    XmlNodeList SectionNodes = XNode.SelectNodes("Section");
                    if (SectionNodes.Count>0)
                    {
                        // The parser is told it is inside the Section elements, and each loop pass
                        // advances it with SelectElementNext in the finally, so it stays in step
                        // even when a node throws or is skipped.
                        Parser.EnterElement("Section");
                        foreach (var node in SectionNodes)
                        {
                            try
                            {
                                if (node is XmlElement xel)
                                {
                                    string SectionName = cXmlParser.GetInnerTextFromXmlElement(xel);
                                    // Empty or missing inner text is ignored rather than reported.
                                    if (!string.IsNullOrEmpty(SectionName))
                                    {
                                        Sections.Add(SectionName);
                                    }
                                }
                            }
                            catch(Exception e)
                            {
                                cLogManager.LogException(e, LogLevels.ERROR);
                            }
                            finally
                            {
                                Parser.SelectElementNext();
                            }
                        }
                        Parser.LeaveElement("Section");
                    }

                    // Three outcomes: a valid <Icon> element becomes the icon; an invalid one, or
                    // an Icon node that is not an element, falls back to the internal bolt icon;
                    // no Icon node at all also gives the bolt.
                    var mIconElement = XNode.SelectSingleNode("Icon");
                    if (mIconElement != null)
                    {
                        if (mIconElement is XmlElement xel)
                        {
                            // IsIconValidValidation is passed in as the check that decides the
                            // icon's IsValid.
                            var mIcon = new cFasdIcon(xel, Parser, cFasdIcon.IsIconValidValidation);
                            if (mIcon != null && mIcon.IsValid)
                            {
                                Icon = mIcon;
                            }
                            else
                            {
                                Icon = new cFasdIcon(enumInternIcon.misc_functionBolt); // default
                            }
                        }
                        else
                        {
                            Icon = new cFasdIcon(enumInternIcon.misc_functionBolt);
                        }
                    }
                    else
                    {
                        Icon = new cFasdIcon(enumInternIcon.misc_functionBolt);
                    }

                    // The attribute holds space-separated enum names. Splitting on single spaces
                    // turns a double space into an empty token, which fails to parse and is
                    // dropped.
                    string InformationClass = cXmlParser.GetStringFromXmlAttribute(XNode, "InformationClass");
                    if (!string.IsNullOrWhiteSpace(InformationClass))
                    {
                        var icArray = InformationClass.Split(new[] { ' ' });
                        // The whole attribute is rejected only when no token parses. If even one
                        // parses, the unknown tokens are silently dropped: with two tokens where
                        // only the second is a member name, the list gets one entry. Enum.TryParse
                        // also accepts numeric strings, and it is case-sensitive here.
                        if (!icArray.Any(ic => Enum.TryParse<enumFasdInformationClass>(ic, out _)))
                        {
                            Parser.AddInvalidAttribute(XNode, null, "InformationClass", LogLevels.ERROR);
                            // Returning here leaves IsValid false and skips the adjustable
                            // parameters and column formattings entirely.
                            return;
                        }
                        else
                        {
                            InformationClasses = new List<enumFasdInformationClass>();

                            foreach (var ic in icArray)
                            {
                                if (Enum.TryParse(ic, out enumFasdInformationClass i))
                                {
                                    InformationClasses.Add(i);
                                }
                            }
                        }
                    }

                    var xmlNodeAdjustableParameters = XNode.SelectSingleNode("AdjustableParameters");
                    if (xmlNodeAdjustableParameters != null)
                    {
                        if (xmlNodeAdjustableParameters is XmlElement xelAP)
                        {
                            try
                            {
                                Parser.EnterElement("AdjustableParameters");

                                AdjustableParameters = new Dictionary<string, cAdjustableParameter>();

                                // Child elements are grouped by element name, because the name
                                // selects the parameter subclass. Groups come in order of first
                                // appearance, so elements of one type are handled together even
                                // when they are interleaved in the XML.
                                var apGroups = xelAP.ChildNodes.Cast<XmlNode>().Where(node => node is XmlElement).ToList().GroupBy(node => node.Name);
                                foreach (var apGroup in apGroups)
                                {
                                    var apKey = apGroup.Key;
                                    // Each group gets its own Enter/Leave pair named after its
                                    // element, nested inside AdjustableParameters.
                                    Parser.EnterElement(apKey);

                                    foreach (XmlElement apNode in apGroup)
                                    {
                                        try
                                        {
                                            // Unknown element names give null from the factory and
                                            // are skipped; the finally block still advances the
                                            // parser.
                                            cAdjustableParameter adjustableParameter = cAdjustableParameter.GetAdjustableParameterByName(apKey, apNode, Parser);
                                            if (adjustableParameter == null || !adjustableParameter.IsValid)
                                            {
                                                continue;
                                            }

                                            // Keys are the ParameterName attribute, not the
                                            // element name. The first definition wins and later
                                            // ones are only reported as duplicate names.
                                            if (AdjustableParameters.ContainsKey(adjustableParameter.ParameterName))
                                            {
                                                Parser.AddDuplicateName(apNode, adjustableParameter.ParameterName);
                                            }
                                            else
                                            {
                                                AdjustableParameters.Add(adjustableParameter.ParameterName, adjustableParameter);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            cLogManager.LogException(ex, LogLevels.ERROR);
                                        }
                                        finally
                                        {
                                            Parser.SelectElementNext();
                                        }
                                    }
                                    Parser.LeaveElement(apKey);
                                }
                            }
                            catch (Exception ex)
                            {
                                cLogManager.LogException(ex, LogLevels.ERROR);
                            }
                            finally
                            {
                                // The Leave call sits in finally so the AdjustableParameters level
                                // is closed even if grouping throws.
                                Parser.LeaveElement("AdjustableParameters");
                            }
                        }
                    }

                    // Parsed like the adjustable parameters but from one element name, keyed by
                    // each entry's ValueName. As there, the dictionary is empty rather than null
                    // when the container exists with no valid children.
                    var xmlNodeHeadings = XNode.SelectSingleNode("ColumnOutputFormattings");
                    if (xmlNodeHeadings != null)
                    {
                        if (xmlNodeHeadings is XmlElement xelh)
                        {
                            Parser.EnterElement("ColumnOutputFormattings");
                            ColumnOutputFormattings = new Dictionary<string, cColumnOutputFormatting>();

                            XmlNodeList columnOutputFormattings = xelh.SelectNodes("ColumnOutputFormatting");
                            if (columnOutputFormattings != null && columnOutputFormattings.Count > 0)
                            {
                                Parser.EnterElement("ColumnOutputFormatting");
                                foreach (var coFNode in columnOutputFormattings)
                                {
                                    try
                                    {
                                        if (coFNode is XmlElement xelCOF)
                                        {
                                            cColumnOutputFormatting cof = new cColumnOutputFormatting(xelCOF, Parser);
                                            // The continue still runs the finally below, so
                                            // skipped entries advance the parser like accepted
                                            // ones.
                                            if (!cof.IsValid)
                                            {
                                                continue;
                                            }

                                            // With two entries sharing a ValueName, the first is
                                            // kept and the second is reported to the parser.
                                            if (ColumnOutputFormattings.ContainsKey(cof.ValueName))
                                            {
                                                Parser.AddDuplicateName(xelCOF, cof.ValueName);
                                            }
                                            else
                                            {
                                                ColumnOutputFormattings.Add(cof.ValueName, cof);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        cLogManager.LogException(ex, LogLevels.ERROR);
                                    }
                                    finally
                                    {
                                        Parser.SelectElementNext();
                                    }
                                }
                                Parser.LeaveElement("ColumnOutputFormatting");
                            }
                            Parser.LeaveElement("ColumnOutputFormattings");
                        }
                    }


                    // Reached only when no step returned early or threw; errors inside individual
                    // list entries do not block it.
                    IsValid = true;
                }
            }
            catch (Exception e)
            {
                // Any exception that escapes leaves IsValid false, because it was cleared at the
                // start of the body.
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }
    }

    /// <summary>
    /// Intermediate base for actions run on the local machine; it only adds two attribute flags on
    /// top of the common fields.
    /// </summary>
    public abstract class cFasdQuickActionLocal : cFasdQuickAction
    {
        public bool StartWithAlternateCredentials { get; set; } = false;
        public bool RequireAdministrator { get; set; } = false;

        public cFasdQuickActionLocal(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                // Skipped when the common parsing failed, so these flags keep their false defaults
                // on an invalid action.
                if (IsValid)
                {
                    IsValid = false;
                    StartWithAlternateCredentials = cXmlParser.GetBoolFromXmlAttribute(XNode, "StartWithAlternateCredentials");
                    RequireAdministrator = cXmlParser.GetBoolFromXmlAttribute(XNode, "RequireAdministrator");
                    IsValid = true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }
    }

    /// <summary>
    /// Local action whose body is the inner text of a required &lt;Script&gt; child, optionally
    /// given as Base64.
    /// </summary>
    public class cFasdQuickActionLocalScript : cFasdQuickActionLocal
    {
        public string Script { get; set; } = null;
        /// <summary>
        /// Set only when the Script element has IsBase64; it then holds the decoded bytes, and
        /// Script holds their UTF-8 text. Otherwise it stays null.
        /// </summary>
        public byte[] ScriptBinary { get; set; } = null;
        public bool IsBase64 { get; set; } = false;

        public cFasdQuickActionLocalScript(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            // Records whether EnterElement("Script") ran, so the finally block calls LeaveElement
            // only when there is a matching Enter, including on the early return for empty
            // content.
            bool scriptEntered = false;
            try
            {
                if (!(XNode == null) && IsValid)
                {
                    IsValid = false;
                    var ScriptElement = XNode.SelectSingleNode("Script");
                    // A missing Script element is reported on the action's own node, before
                    // anything is entered, and leaves the action invalid.
                    if (ScriptElement == null || !(ScriptElement is XmlElement xelScript))
                    {
                        Parser.AddMessage(XNode, "The <" + XNode.Name + "> element contains no 'Script' element.");
                        return;
                    }

                    Parser.EnterElement("Script");
                    scriptEntered = true;
                    Script = cXmlParser.GetInnerTextFromXmlElement(ScriptElement);
                    if (string.IsNullOrEmpty(Script))
                    {
                        Parser.AddMessage(xelScript, "The <" + xelScript.Name + "> element has no content.");
                        return;
                    }

                    IsBase64 = cXmlParser.GetBoolFromXmlAttribute(ScriptElement, "IsBase64");
                    if (IsBase64)
                    {
                        // Text that is not valid Base64 makes Convert.FromBase64String throw a
                        // FormatException; the catch below logs it and IsValid stays false.
                        ScriptBinary = Convert.FromBase64String(Script);
                        Script = Encoding.UTF8.GetString(ScriptBinary);
                    }

                    IsValid = true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
            finally
            {
                if (scriptEntered) Parser.LeaveElement("Script");
            }
        }

        public override string GetTypeName()
        {
            return "LocalScript";
        }
    }

    /// <summary>
    /// Local action defined by a Cmd attribute and a DontUseShell flag.
    /// </summary>
    public class cFasdQuickActionLocalCmd : cFasdQuickActionLocal
    {
        public string Cmd { get; set; } = null;
        public bool DontUseShell { get; set; } = false;

        public cFasdQuickActionLocalCmd(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                if (!(XNode == null) && IsValid)
                {
                    IsValid = false;
                    Cmd = cXmlParser.GetStringFromXmlAttribute(XNode, "Cmd");
                    DontUseShell = cXmlParser.GetBoolFromXmlAttribute(XNode, "DontUseShell");

                    // The Cmd value is not checked here, so an action without a Cmd attribute can
                    // still end up valid.
                    IsValid = true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

        public override string GetTypeName()
        {
            return "LocalCmd";
        }
    }

    /// <summary>
    /// Local action that builds a web request from a required QueryString object and optional
    /// QueryParameter objects.
    /// </summary>
    public class cF4sdQuickActionLocalWebRequest : cFasdQuickActionLocal
    {
        public string BrowserName { get; set; } = null;
        public cQueryObject QueryString { get; set; } = null;
        public List<cQueryObject> QueryParameters { get; set; } = new List<cQueryObject>();

        public cF4sdQuickActionLocalWebRequest(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                // This constructor does not look at the IsValid value left by the base; it decides
                // validity only from the query string check below.
                if (XNode == null || Parser == null)
                {
                    return;
                }

                BrowserName = cXmlParser.GetStringFromXmlAttribute(XNode, "Browser");
                var QueryStringNode = XNode.SelectSingleNode("QueryString");
                if (QueryStringNode != null)
                {
                    var QueryStringElement = QueryStringNode as XmlElement;
                    if (QueryStringElement != null)
                    {
                        Parser.EnterElement("QueryString");
                        QueryString = new cQueryObject(QueryStringElement, Parser);
                        Parser.LeaveElement("QueryString");
                    }
                }

                // Covers both a missing <QueryString> element and one that failed its own check,
                // for example ValueRequired with neither a ParameterName nor text.
                if (QueryString == null || !QueryString.IsValid)
                {
                    Parser.AddMessage(XNode, "There was no valid <QueryString> element found.");
                    IsValid = false;
                    return;
                }

                // Each <QueryParameter> becomes a cQueryObject; invalid ones are dropped here
                // without a further message, since cQueryObject reports its own problem to the
                // parser.
                var qpNodes = XNode.SelectNodes("QueryParameter");
                if (qpNodes != null && qpNodes.Count > 0)
                {
                    Parser.EnterElement("QueryParameter");
                    foreach (var node in qpNodes)
                    {
                        try
                        {
                            if (node is XmlElement xelQP)
                            {
                                var QueryParameter = new cQueryObject(xelQP, Parser);
                                if (QueryParameter.IsValid)
                                {
                                    QueryParameters.Add(QueryParameter);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex, LogLevels.ERROR);
                        }
                        finally
                        {
                            Parser.SelectElementNext();
                        }
                    }
                    Parser.LeaveElement("QueryParameter");
                }
                IsValid = true;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

        public override string GetTypeName()
        {
            return "WebRequest";
        }
    }

    /// <summary>
    /// One query value taken either from a named parameter or from constant element text. It is
    /// also used for the web request's query string.
    /// </summary>
    public class cQueryObject : IConfigNodeValidation
    {
        public bool IsValid { get; private set; } = false;
        public bool ValueRequired { get; set; } = false;
        public bool UseHtmlValue { get; set; } = false;
        public string QueryParameterName { get; set; } = null;
        public string ParameterName { get; set; } = null;
        public string ConstValue { get; set; } = null;

        public cQueryObject(XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                if (XNode == null || Parser == null)
                {
                    return;
                }

                ValueRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, "ValueRequired");
                UseHtmlValue = cXmlParser.GetBoolFromXmlAttribute(XNode, "UseHtmlValue");
                QueryParameterName = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
                ParameterName = cXmlParser.GetStringFromXmlAttribute(XNode, "ParameterName");
                // The element's inner text is kept as the constant value, even when ParameterName
                // is also set.
                ConstValue = cXmlParser.GetInnerTextFromXmlElement(XNode);

                // Validation only applies when ValueRequired is true. A required object needs a
                // ParameterName or non-empty text; a non-required one is valid even with neither.
                if (ValueRequired && string.IsNullOrEmpty(ParameterName) && string.IsNullOrEmpty(ConstValue))
                {
                    Parser.AddMessage(XNode, "There was neither a valid ParameterName attribute nor a constant value for QueryObject.");
                    return;
                }

                IsValid = true;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }
    }

    /// <summary>
    /// Base for actions run by an agent, identified by ScriptId or ScriptName, with optional
    /// measures keyed by MeasureId.
    /// </summary>
    public abstract class cF4sdQuickActionRemote : cFasdQuickAction
    {
        public int AgentScriptId { get; set; } = 0;
        public string ScriptName { get; set; } = null;
        /// <summary>
        /// Keyed by MeasureId, so measure ids must be unique within one action.
        /// </summary>
        public Dictionary<int, cF4sdQuickActionMeasure> QuickActionMeasures { get; set; } = new Dictionary<int, cF4sdQuickActionMeasure>();

        public cF4sdQuickActionRemote(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                if (XNode == null || !IsValid)
                {
                    return;
                }

                IsValid = false;
                // A missing ScriptId attribute yields int.MinValue rather than 0; the value is not
                // checked here.
                AgentScriptId = cXmlParser.GetIntegerFromXmlAttribute(XNode, "ScriptId", int.MinValue);
                ScriptName = cXmlParser.GetStringFromXmlAttribute(XNode, "ScriptName");

                var QAMEasuresNode = XNode.SelectSingleNode("QuickActionMeasures");
                if (QAMEasuresNode != null)
                {
                    Parser.EnterElement("QuickActionMeasures");
                    var QAMEasureNodes = QAMEasuresNode.SelectNodes("QuickActionMeasure");
                    if (QAMEasureNodes != null && QAMEasureNodes.Count>0)
                    {
                        Parser.EnterElement("QuickActionMeasure");
                        foreach(var node in QAMEasureNodes)
                        {
                            if (node is XmlElement QAMElement)
                            {
                                try
                                {
                                    var QAMeasure = new cF4sdQuickActionMeasure(QAMElement, Parser);
                                    if (!QAMeasure.IsValid)
                                    {
                                        continue;
                                    }

                                    // The first measure with a given id is kept; later ones are
                                    // reported as duplicates at warning level and skipped. The
                                    // continue still runs the finally.
                                    if (QuickActionMeasures.ContainsKey(QAMeasure.MeasureId))
                                    {
                                        Parser.AddDuplicateName(QAMElement, null, LogLevels.WARNING);
                                        continue;
                                    }
                                    else
                                    {
                                        QuickActionMeasures[QAMeasure.MeasureId] = QAMeasure;
                                    }
                                }
                                catch(Exception e)
                                {
                                    cLogManager.LogException(e, LogLevels.ERROR);
                                }
                                finally
                                {
                                    Parser.SelectElementNext();
                                }
                            }
                        }
                        Parser.LeaveElement("QuickActionMeasure");
                    }
                    Parser.LeaveElement("QuickActionMeasures");
                }
                IsValid = true;
            }
            catch(Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

    }

    /// <summary>
    /// One measure of a remote action: an id, a plain and a multi-language name, and a display
    /// type.
    /// </summary>
    public class cF4sdQuickActionMeasure : IConfigNodeValidation
    {
        public bool IsValid { get; private set; } = false;

        public int MeasureId { get; set; } = 0;
        public string Name { get; set; } = null;
        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();
        public enumHealthCardDisplayTypes Display { get; set; }

        /// <summary>
        /// Leaves every property at its default, including IsValid false.
        /// </summary>
        public cF4sdQuickActionMeasure()
        {
        }

        public cF4sdQuickActionMeasure(XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                IsValid = false;
                if (XNode == null)
                {
                    return;
                }

                Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
                Names.LoadFromXmlAttributeList(XNode, "Name");
                // A missing MeasureId gives 0, so two measures without the attribute collide in
                // QuickActionMeasures: the second is reported as a duplicate and dropped.
                MeasureId = cXmlParser.GetIntegerFromXmlAttribute(XNode, "MeasureId", 0);
                // Falls back to STRING when the Display attribute is absent.
                Display = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display", enumHealthCardDisplayTypes.STRING);

                // Every element that reaches this point is valid; there is no required attribute.
                IsValid = true;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }
    }

    /// <summary>
    /// Remote action that differs from the computer variant only in the name returned by
    /// GetTypeName.
    /// </summary>
    public class cF4sdQuickActionRemoteUser : cF4sdQuickActionRemote
    {
        public cF4sdQuickActionRemoteUser(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
        }

        public override string GetTypeName()
        {
            return "RemoteUser";
        }

    }

    /// <summary>
    /// Remote action that differs from the user variant only in the name returned by GetTypeName.
    /// </summary>
    public class cF4sdQuickActionRemoteComputer : cF4sdQuickActionRemote
    {
        public cF4sdQuickActionRemoteComputer(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
        }

        public override string GetTypeName()
        {
            return "RemoteComputer";
        }

    }

    /// <summary>
    /// Action that runs other quick actions, referenced by name in document order.
    /// </summary>
    public class cF4sdQuickActionChained : cFasdQuickAction
    {
        public List<string> QuickActionNames { get; set; } = new List<string>();

        public cF4sdQuickActionChained(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                if (!IsValid)
                {
                    return;
                }

                IsValid = false;
                if (XNode == null || Parser == null)
                {
                    return;
                }

                // Each <QuickAction-Reference> adds its Name attribute as given; the names are not
                // resolved, checked for emptiness or deduplicated here.
                var QANodes = XNode.SelectNodes("QuickAction-Reference");
                if (QANodes != null && QANodes.Count>0)
                {
                    Parser.EnterElement("QuickAction-Reference");
                    foreach(var node in QANodes)
                    {
                        var xml = node as XmlElement;
                        if (xml != null)
                        {
                            QuickActionNames?.Add(cXmlParser.GetStringFromXmlAttribute(xml, "Name"));
                        }
                    }
                    Parser.LeaveElement("QuickAction-Reference");
                }

                // An action with no references is still valid and keeps an empty name list.
                IsValid = true;
            }
            catch(Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

        public override string GetTypeName()
        {
            return "ActionChained";
        }

    }

    /// <summary>
    /// Base for user-adjustable parameters of a quick action. The subclasses add a typed default
    /// and turn a runtime value into a string through GetValueString.
    /// </summary>
    public abstract class cAdjustableParameter : IConfigNodeNamed, IConfigNodeValidation
    {
        /// <summary>
        /// Settable from outside so that subclass constructors can clear it and restore it around
        /// their own parsing.
        /// </summary>
        public bool IsValid { get; set; } = false;

        public string ParameterName { get; set; } = null;
        public bool IsOptional { get; set; } = false;
        public string Name { get; set; } = null;
        public string Description { get; set; } = null;
        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();
        public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();

        public cAdjustableParameter()
        {
        }

        public cAdjustableParameter(XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                if (XNode == null || Parser == null)
                {
                    return;
                }

                ParameterName = cXmlParser.GetStringFromXmlAttribute(XNode, "ParameterName");
                // ParameterName is the only required attribute; without it the parser gets an
                // invalid-attribute report and the object stays invalid.
                if (string.IsNullOrEmpty(ParameterName))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ParameterName");
                    return;
                }

                Names.LoadFromXmlAttributeList(XNode, "Name");
                Descriptions.LoadFromXmlElementList(XNode, "Description", false, true);

                // The single-language Name and Description are taken from the "EN" entries only.
                // If there is no EN entry they stay null, even when other languages are present.
                if (Names.ContainsKey("EN"))
                {
                    Name = Names["EN"];
                }
                if (Descriptions.ContainsKey("EN"))
                {
                    Description = Descriptions["EN"];
                }

                IsOptional = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsOptional");

                IsValid = true;
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

        /// <summary>
        /// Maps an element name to the matching subclass. Any other name returns null, and an
        /// exception from a constructor is logged and also gives null, so callers must check both
        /// null and IsValid.
        /// </summary>
        public static cAdjustableParameter GetAdjustableParameterByName(string name, XmlElement XNode, cXmlParser Parser)
        {
            cAdjustableParameter ap = null;
            try
            {
                switch (name)
                {
                    case "AdjustableParameter-Boolean": ap = new cAdjustableParameterBoolean(XNode, Parser); break;
                    case "AdjustableParameter-Numerical": ap = new cAdjustableParameterNumerical(XNode, Parser); break;
                    case "AdjustableParameter-DropDown": ap = new cAdjustableParameterDropDown(XNode, Parser); break;
                }
            }
            catch(Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
            return ap;
        }
        /// <summary>
        /// Converts a value chosen for this parameter into the string form used when the parameter
        /// is applied.
        /// </summary>
        public abstract string GetValueString(object value);
    }

    /// <summary>
    /// Parameter that takes a true/false value.
    /// </summary>
    public class cAdjustableParameterBoolean : cAdjustableParameter
    {
        public bool Default { get; set; }

        public cAdjustableParameterBoolean(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                if (IsValid)
                {
                    IsValid = false;
                    Default = cXmlParser.GetBoolFromXmlAttribute(XNode, "Default");
                    IsValid = true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

        public override string GetValueString(object value)
        {
            // Null becomes an empty string; any other value uses its own ToString, so a bool true
            // gives "True".
            return (value ?? "").ToString();
        }
    }

    /// <summary>
    /// Parameter that takes a floating-point value.
    /// </summary>
    public class cAdjustableParameterNumerical : cAdjustableParameter
    {
        public double Default { get; set; }

        public cAdjustableParameterNumerical(XmlElement XNode, cXmlParser Parser) : base(XNode, Parser)
        {
            try
            {
                if (IsValid)
                {
                    IsValid = false;
                    // A missing Default attribute gives 0.
                    Default = cXmlParser.GetDoubleFromXmlAttribute(XNode, "Default", 0d);
                    IsValid = true;
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.ERROR);
            }
        }

        public override string GetValueString(object value)
        {
            try
            {
                double fValue = Convert.ToDouble(value ?? 0);
                return fValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }
            // Reached when the conversion throws, for example for a non-numeric string, so the
            // result is "0" rather than an exception.
            return "0";
        }
    }

}
