/*
 * Loads the health card configuration from its root XML element. Global named parameters,
 * computations, translations and referencable states go into a shared Prerequisites object, pinned
 * quick action names go into a list, and each valid health card goes into a dictionary keyed by
 * name. The static Get…OfNode helpers share one pattern: find a named child, build one object per
 * element, skip invalid ones, report duplicate names and keep the first. The Get…WithName helpers
 * resolve a name by climbing ParentNode links from a starting node, so the nearest definition is
 * found first. DoXmlUpdates rewrites one column mapping in the document and reports whether it
 * changed anything.
 */
using LORDALIX.Logging;
using LORDALIX.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// This config class implements the parsing of the health card configuration (config file: "F4SD-HealthCard-Configuration.xml").
    /// </summary>
    public class cF4SDHealthCardConfig : cFasdBaseConfig, IStateNode, IXmlNode
    {
        /// <summary>
        /// These three constants are handed to the base constructor as the file name, the schema
        /// name and the name of the expected root element.
        /// </summary>
        private const string constFileNameFasdConfig = "F4SD-HealthCard-Configuration.xml";
        private const string constFileNameFasdConfigSchema = "F4SD-HealthCard-Configuration.xsd";
        private const string constConfigRootElement = "F4SD-HealthCard-Configuration";
        /// <summary>
        /// The Get…WithName helpers follow this link upward when a name is not found on the current
        /// node.
        /// </summary>
        public IXmlNode ParentNode { get; set; }

        /// <summary>
        /// Created in the constructor with this config as its owner and filled by
        /// InstantiateProperties. The lookup helpers reach it through IStateNode.
        /// </summary>
        public cHealthCardPrerequisites Prerequisites { get; private set; }

        /// <summary>
        /// Holds the Name attribute of each QuickAction element under QuickActions-Pinned, in
        /// document order.
        /// </summary>
        public List<string> QuickActionsPinned { get; private set; } = new List<string>();

        /// <summary>
        /// The list with the health cards by name.
        /// </summary>
        public Dictionary<string, cHealthCard> HealthCards { get; private set; } = new Dictionary<string, cHealthCard>();
        /// <summary>
        /// Stays 0 until the HealthCards element is read. It then takes the SearchResultAge
        /// attribute, with 14 passed as the fallback.
        /// </summary>
        public int SearchResultAge { get; set; } = 0;
        /// <summary>
        /// Stays null unless the HealthCards element supplies a ProtocollLanguage attribute.
        /// </summary>
        public string ProtocollLanguage { get; private set; } = null;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public cF4SDHealthCardConfig()
            : base(constFileNameFasdConfig, constFileNameFasdConfigSchema, constConfigRootElement)
        {
            // The config passes itself in, so the global prerequisites belong to the root of the
            // lookup chain.
            Prerequisites = new cHealthCardPrerequisites(this);
        }

        /// <summary>
        /// Instantiates the properties of this class using the config file.
        /// Interface of the base class.
        /// </summary>
        /// <param name="RootElement"></param>
        /// <param name="Parser"></param>
        /// <returns></returns>
        public override bool InstantiateProperties(XmlElement RootElement, cXmlParser Parser)
        {
            /// Enter Method
            MethodBase oMB = System.Reflection.MethodBase.GetCurrentMethod();
            // The begin marker here is paired with LogMethodEnd in finally, which runs on every
            // return path.
            cLogManager.LogMethodBegin(oMB);

            try
            {
                /// Get the parameters and computations  required by the states
                Prerequisites.NamedParameters = GetNamedParametersOfNode(RootElement, Parser, "Global-NamedParameters");
                // The globals are read before the health cards, so the shared definitions are
                // already in Prerequisites when each cHealthCard is built with this config.
                Prerequisites.Computations = GetComputationsOfNode(RootElement, Parser, "Global-Computations");
                Prerequisites.Translations = GetTranslationsOfNode(RootElement, Parser, "Global-Translations");
                // Passing this as the current node lets each referencable state resolve names
                // upward into this config's prerequisites.
                Prerequisites.ReferencableStates = GetReferencableStatesOfNode(RootElement, Parser, "Global-ReferencableStates", this);

                // get globally defined quick actions
                XmlNode xNodeQuickActionsPinned = RootElement.SelectSingleNode("QuickActions-Pinned");
                // This section is optional. Without it QuickActionsPinned stays empty and nothing
                // is reported.
                if (xNodeQuickActionsPinned != null)
                {
                    Parser.EnterElement("QuickActions-Pinned");
                    XmlNodeList qaList = xNodeQuickActionsPinned.SelectNodes("QuickAction");
                    if (qaList != null)
                    {
                        if (qaList.Count > 0)
                        {
                            // The nested EnterElement and LeaveElement calls keep the parser's
                            // position in step with the QuickAction children being read.
                            Parser.EnterElement("QuickAction");
                            foreach (XmlNode xNode in qaList)
                            {
                                //avoids comments
                                XmlElement childElement = xNode as XmlElement;
                                if (childElement != null)
                                {
                                    QuickActionsPinned.Add(cXmlParser.GetStringFromXmlAttribute(childElement, "Name"));
                                    // The parser moves forward only for real elements. Comment
                                    // nodes in qaList are passed over without moving it.
                                    Parser.SelectElementNext();
                                }
                            }
                            Parser.LeaveElement("QuickAction");
                        }
                    }
                    Parser.LeaveElement("QuickActions-Pinned");
                }

                /// The health cards
                XmlNode xNodeHealthCards = RootElement.SelectSingleNode("HealthCards");
                // The method returns true only when a HealthCards element exists. In every other
                // case it adds a Fatal message and returns false.
                if (xNodeHealthCards != null)
                {
                    // Skip comments
                    XmlElement xElementHealthCards = xNodeHealthCards as XmlElement;
                    if (xElementHealthCards != null)
                    {
                        Parser.EnterElement("HealthCards");

                        //Get default values
                        SearchResultAge = cXmlParser.GetIntegerFromXmlAttribute(xElementHealthCards, "SearchResultAge", 14);
                        ProtocollLanguage = cXmlParser.GetStringFromXmlAttribute(xElementHealthCards, "ProtocollLanguage", null);

                        XmlNodeList xNodeList = xElementHealthCards.SelectNodes("HealthCard");
                        if (xNodeList != null && xNodeList.Count > 0)
                        {
                            // MaxAgeInDays on the HealthCards element is the default for cards
                            // that set no value of their own, with 0 as the fallback.
                            int DefaultMaxAgeInDays = cXmlParser.GetIntegerFromXmlAttribute(xElementHealthCards, "MaxAgeInDays", 0);

                            Parser.EnterElement("HealthCard");
                            foreach (XmlNode xNode in xNodeList)
                            {
                                try
                                {
                                    //avoids comments
                                    XmlElement childElement = xNode as XmlElement;
                                    // continue still runs the finally block, so the parser moves
                                    // past comment nodes as well.
                                    if (childElement == null) continue;

                                    cHealthCard HealthCard = new cHealthCard(childElement, Parser, this);

                                    // int.MinValue marks a card with no MaxAgeInDays of its own.
                                    // For example, with MaxAgeInDays="30" on HealthCards, such a
                                    // card gets 30, while a card that sets 7 keeps 7.
                                    if (HealthCard.MaxAgeInDays == int.MinValue)
                                    {
                                        HealthCard.MaxAgeInDays = DefaultMaxAgeInDays;
                                    }

                                    if (HealthCard.IsValid == true)
                                    {
                                        // When two valid cards share a name, the first in document
                                        // order is kept and the later one only produces a warning.
                                        if (HealthCards.ContainsKey(HealthCard.Name) == true)
                                        {
                                            Parser.AddDuplicateName(childElement, HealthCard.Name, LogLevels.Warning);
                                        }
                                        else
                                        {
                                            HealthCards.Add(HealthCard.Name, HealthCard);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    cLogManager.LogException(ex, LogLevels.Error);
                                }
                                finally
                                {
                                    // Done in finally so the parser advances once per node,
                                    // whether the card was valid, invalid or threw.
                                    Parser.SelectElementNext();
                                }
                            }
                            Parser.LeaveElement("HealthCard");
                        }
                        Parser.LeaveElement("HealthCards");
                        // Returning from inside try still runs the finally block, so LogMethodEnd
                        // is written.
                        return (true);
                    }
                }
                // Reached when HealthCards is missing or is not an element. The result is then
                // false even though the global sections may already be loaded.
                Parser.AddMessage(RootElement, String.Format("There is no '{0}' element in {1}", "HealthCards", RootElement), LogLevels.Fatal);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                /// Leave Method
                cLogManager.LogMethodEnd(oMB);
            }
            return (false);
        }

        /// <summary>
        /// Returns true only if at least one detail element was rewritten. The caller gets a flag
        /// saying whether the document changed.
        /// </summary>
        public override bool DoXmlUpdates(XmlElement XmlRoot)
        {
            /// Enter Method
            MethodBase oMB = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(oMB);

            bool FileModified = false;

            try
            {
                // The XPath selects only the State-Details elements whose ValueTable is
                // agnt-computer-event-details-processorUsage, at this exact nesting under the
                // health cards.
                foreach (XmlNode xNode in XmlRoot.SelectNodes("HealthCards/HealthCard/CategoriesHistory/StateCategory/State-Level/State-Details[@ValueTable='agnt-computer-event-details-processorUsage']"))
                {
                    XmlElement xElementDetail = xNode as XmlElement;
                    if (xElementDetail != null)
                    {
                        // Swap/Change the ValueColumn attribute of the columns with the names From and To
                        XmlElement xElementDetailFrom = xElementDetail.SelectSingleNode("State-Details-Column[@Name='From' and @ValueColumn='Duration']") as XmlElement;
                        XmlElement xElementDetailTo = xElementDetail.SelectSingleNode("State-Details-Column[@Name='To' and @ValueColumn='time']") as XmlElement;

                        // Both columns must match their old mapping before anything is changed. A
                        // detail with only one of them matching is left alone.
                        if (xElementDetailFrom != null && xElementDetailTo != null)
                        {
                            // After the rewrite the two XPath conditions no longer match, so
                            // running the update a second time changes nothing and returns false.
                            xElementDetailFrom.SetAttribute("ValueColumn", "time");
                            xElementDetailTo.SetAttribute("ValueColumn", "Duration.add");
                            FileModified = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                /// Leave Method
                cLogManager.LogMethodEnd(oMB);
            }
            return FileModified;
        }

        /// <summary>
        /// Reads the named parameters of a node and returns them in a dictionary mapped by their parameter names.
        /// </summary>
        /// <param name="XParentNode"></param>
        /// <param name="Parser"></param>
        /// <param name="namedParameterNodeName"></param>
        /// <returns></returns>
        public static Dictionary<string, cHealthCardNamedParameter> GetNamedParametersOfNode(XmlElement XParentNode, cXmlParser Parser, string namedParameterNodeName)
        {
            /// Enter Method
            MethodBase oMB = System.Reflection.MethodBase.GetCurrentMethod();
            // A null parent returns an empty dictionary right away, without any parser message.
            cLogManager.LogMethodBegin(oMB);

            Dictionary<string, cHealthCardNamedParameter> Parameters = new Dictionary<string, cHealthCardNamedParameter>();
            if (XParentNode == null)
            {
                return Parameters;
            }

            try
            {
                // A missing section is reported with an informational message, and an empty
                // dictionary is returned.
                XmlNode xNodeHCs = XParentNode.SelectSingleNode(namedParameterNodeName);
                if (xNodeHCs != null)
                {
                    // Skip comments
                    XmlElement xElementHCs = xNodeHCs as XmlElement;
                    if (xElementHCs != null)
                    {
                        // The section name is entered first and NamedParameter inside it. Both are
                        // left in reverse order before returning, which keeps the parser's path
                        // balanced.
                        Parser.EnterElement(namedParameterNodeName);

                        XmlNodeList xNodeList = xElementHCs.SelectNodes("NamedParameter");
                        if (xNodeList != null && xNodeList.Count > 0)
                        {
                            Parser.EnterElement("NamedParameter");
                            foreach (XmlNode xNode in xNodeList)
                            {
                                //avoids comments
                                XmlElement childElement = xNode as XmlElement;
                                if (childElement != null)
                                {
                                    try
                                    {
                                        cHealthCardNamedParameter HCNamedParameter = new cHealthCardNamedParameter(childElement, Parser);

                                        // continue inside try still runs the finally block, so
                                        // rejected parameters also advance the parser.
                                        if (HCNamedParameter == null || !HCNamedParameter.IsValid || HCNamedParameter.ParameterName == null) continue;

                                        // When ParameterName repeats, the first one in the
                                        // document wins and the later one is reported as a
                                        // duplicate warning.
                                        if (Parameters.ContainsKey(HCNamedParameter.ParameterName))
                                        {
                                            Parser.AddDuplicateName(childElement, HCNamedParameter.ParameterName, LogLevels.Warning);
                                        }
                                        else
                                        {
                                            Parameters.Add(HCNamedParameter.ParameterName, HCNamedParameter);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        cLogManager.LogException(ex, LogLevels.Error);
                                    }
                                    finally
                                    {
                                        Parser.SelectElementNext();
                                    }
                                }
                            }
                            Parser.LeaveElement("NamedParameter");
                        }

                        Parser.LeaveElement(namedParameterNodeName);
                        return Parameters;
                    }
                }
                Parser.AddMessage(XParentNode, "The <" + XParentNode.Name + "> element contains no '" + namedParameterNodeName + "' element.");
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                /// Leave Method
                cLogManager.LogMethodEnd(oMB);
            }
            return Parameters;
        }

        /// <summary>
        /// Builds computations by element name through GetComputationByNodeName and returns them
        /// keyed by Name, inserted in document order. A missing section gives an empty dictionary
        /// and an informational message.
        /// </summary>
        public static Dictionary<string, cHealthCardComputationBase> GetComputationsOfNode(XmlElement XParentNode, cXmlParser Parser, string computationsNodeName)
        {
            /// Enter Method
            MethodBase oMB = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(oMB);

            Dictionary<string, cHealthCardComputationBase> Computations = new Dictionary<string, cHealthCardComputationBase>();
            if (XParentNode == null)
            {
                return Computations;
            }

            try
            {
                XmlNode xNodeHCs = XParentNode.SelectSingleNode(computationsNodeName);
                if (xNodeHCs != null)
                {
                    // Skip comments
                    XmlElement xElementHCs = xNodeHCs as XmlElement;
                    if (xElementHCs != null)
                    {
                        Parser.EnterElement(computationsNodeName);

                        // Only element children are kept, so each entry's index in this list is
                        // its position among the elements, with comments not counted.
                        List<XmlNode> xmlNodes = xElementHCs.ChildNodes.Cast<XmlNode>().Where(node => node is XmlElement).ToList();

                        // Group by Element-Name to ensure the order of the elements in the settings file and for faster parsing.
                        var groupings = xmlNodes
                            .GroupBy(element => element.Name);
                        // The key is each element's position in xmlNodes. Every element has one
                        // position, so keys cannot collide, and iterating the dictionary gives
                        // document order again.
                        SortedDictionary<int, cHealthCardComputationBase> Computationslist = new SortedDictionary<int, cHealthCardComputationBase>();

                        foreach (var grouping in groupings)
                        {
                            try
                            {
                                // Re-selecting by name gives the elements of one group in document
                                // order, for the parser to walk through.
                                XmlNodeList xNodeList = xElementHCs.SelectNodes(grouping.Key);
                                Parser.EnterElement(grouping.Key);
                                foreach (XmlElement computationElement in xNodeList)
                                {
                                    try
                                    {
                                        // The element name decides which computation type is
                                        // built. Null or invalid results are dropped.
                                        cHealthCardComputationBase LORDALIXComputation = cHealthCardComputationBase.GetComputationByNodeName(computationElement, Parser, computationElement.Name);

                                        if (LORDALIXComputation == null || !LORDALIXComputation.IsValid) continue;

                                        // Add elements to the sorted list with the position as items in the original list as key for insertion
                                        var index = xmlNodes.IndexOf(computationElement);
                                        Computationslist.Add(index, LORDALIXComputation);
                                    }
                                    catch (Exception ex)
                                    {
                                        cLogManager.LogException(ex, LogLevels.Error);
                                    }
                                    finally
                                    {
                                        // Runs for every element of the group, so the parser's
                                        // position follows the node list even when a computation
                                        // is dropped.
                                        Parser.SelectElementNext();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cLogManager.LogException(ex, LogLevels.Error);
                            }
                            finally
                            {
                                // In finally so that an exception inside a group still leaves that
                                // group's element before the next group is entered.
                                Parser.LeaveElement(grouping.Key);
                            }
                        }
                        // insert the computations into the dictionary in the correct order
                        foreach (var sortedInsertion in Computationslist)
                        {
                            // Duplicates are checked in document order, so the earliest
                            // computation with a name is kept and later ones are reported at Error
                            // level.
                            if (Computations.ContainsKey(sortedInsertion.Value.Name))
                            {
                                Parser.AddDuplicateName(xElementHCs, sortedInsertion.Value.Name, LogLevels.Error);
                            }
                            else
                            {
                                Computations.Add(sortedInsertion.Value.Name, sortedInsertion.Value);
                            }
                        }
                        Parser.LeaveElement(computationsNodeName);
                        return Computations;
                    }
                }
                Parser.AddMessage(XParentNode, "The <" + XParentNode.Name + "> element contains no '" + computationsNodeName + "' element.");
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                /// Leave Method
                cLogManager.LogMethodEnd(oMB);
            }
            return Computations;
        }

        /// <summary>
        /// Accepts only Translator and IconTranslator children and returns them keyed by Name in
        /// document order. Unlike its sibling helpers, it has a single exit after the else branch.
        /// </summary>
        public static Dictionary<string, ITranslatorObject> GetTranslationsOfNode(XmlElement XParentNode, cXmlParser Parser, string translationNodeName)
        {
            /// Enter Method
            MethodBase oMB = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(oMB);

            Dictionary<string, ITranslatorObject> Translations = new Dictionary<string, ITranslatorObject>();
            if (XParentNode == null)
            {
                return Translations;
            }

            try
            {
                XmlNode xNodeList = XParentNode.SelectSingleNode(translationNodeName);
                // The node must be an element. A missing section or a non-element one is reported
                // through the else branch.
                if (xNodeList != null && xNodeList is XmlElement)
                {
                    Parser.EnterElement(translationNodeName);

                    List<XmlNode> xmlNodes = xNodeList.ChildNodes.Cast<XmlNode>().Where(node => node is XmlElement).ToList();

                    // Group by Element-Name to ensure the order of the elements in the settings file and for faster parsing.
                    var groupings = xmlNodes
                        .GroupBy(element => element.Name);
                    // A sorted list keyed by element position restores document order across the
                    // name groups, just as in GetComputationsOfNode.
                    var translationslist = new SortedList<int, ITranslatorObject>();

                    foreach (var grouping in groupings)
                    {
                        XmlNodeList xChildNodeList = xNodeList.SelectNodes(grouping.Key);
                        Parser.EnterElement(grouping.Key);
                        foreach (XmlElement LORDALIXElement in xChildNodeList)
                        {
                            try
                            {
                                var index = xmlNodes.IndexOf(LORDALIXElement);
                                ITranslatorObject newTranslatorObject = null;
                                // The group key is the element name, so every element in one group
                                // is built with the same translator type.
                                switch (grouping.Key)
                                {
                                    case "Translator":
                                        newTranslatorObject = new cHealthCardTranslator(LORDALIXElement, Parser);
                                        break;
                                    case "IconTranslator":
                                        newTranslatorObject = new cHealthCardIconTranslator(LORDALIXElement, Parser);
                                        break;
                                    // continue skips other element names, and the finally block
                                    // still moves the parser past them.
                                    default: continue;
                                }

                                if (newTranslatorObject != null && newTranslatorObject.IsValid)
                                {
                                    translationslist.Add(index, newTranslatorObject);

                                }
                            }
                            catch (Exception ex)
                            {
                                cLogManager.LogException(ex, LogLevels.Error);
                            }
                            finally
                            {
                                Parser.SelectElementNext();
                            }
                        }
                        Parser.LeaveElement(grouping.Key);
                    }
                    // insert the translator into the dictionary in the correct order
                    foreach (var item in translationslist.Values)
                    {
                        // When two translators share a name, the first in document order is kept
                        // and the later one is reported at Error level.
                        if (Translations.ContainsKey(item.Name))
                            Parser.AddDuplicateName((XmlElement)xNodeList, item.Name, LogLevels.Error);
                        else
                            Translations.Add(item.Name, item);
                    }
                    Parser.LeaveElement(translationNodeName);
                }
                else
                {
                    Parser.AddMessage(XParentNode, "The <" + XParentNode.Name + "> element contains no '" + translationNodeName + "' element.");
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                /// Leave Method
                cLogManager.LogMethodEnd(oMB);
            }
            return Translations;
        }

        /// <summary>
        /// Builds states through GetStateByNodeName with CurrentNode as their parent reference.
        /// Only states that carry a RefName end up in the result, keyed by that RefName.
        /// </summary>
        public static Dictionary<string, cHealthCardStateBase> GetReferencableStatesOfNode(XmlElement XParentNode, cXmlParser Parser, string referencableStatesNodeName, IXmlNode CurrentNode)
        {
            /// Enter Method
            MethodBase oMB = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(oMB);

            Dictionary<string, cHealthCardStateBase> ReferencableStates = new Dictionary<string, cHealthCardStateBase>();

            if (XParentNode == null)
            {
                return ReferencableStates;
            }

            try
            {
                XmlNode xNodeHCs = XParentNode.SelectSingleNode(referencableStatesNodeName);
                if (xNodeHCs != null)
                {
                    // Skip comments
                    XmlElement xElementHCs = xNodeHCs as XmlElement;
                    if (xElementHCs != null)
                    {
                        Parser.EnterElement(referencableStatesNodeName);

                        List<XmlNode> xmlNodes = xElementHCs.ChildNodes.Cast<XmlNode>().Where(node => node is XmlElement).ToList();

                        // Group by Element-Name to ensure the order of the  elements  in the settings file and for faster parsing.
                        var groupings = xmlNodes
                            .GroupBy(element => element.Name);
                        SortedDictionary<int, cHealthCardStateBase> stateList = new SortedDictionary<int, cHealthCardStateBase>();

                        foreach (var grouping in groupings)
                        {
                            try
                            {
                                XmlNodeList xNodeList = xElementHCs.SelectNodes(grouping.Key);
                                Parser.EnterElement(grouping.Key);
                                foreach (XmlElement State in xNodeList)
                                {
                                    try
                                    {
                                        // CurrentNode is handed to each state, so names used
                                        // inside the state can later be resolved upward through
                                        // it.
                                        cHealthCardStateBase HCState = cHealthCardStateBase.GetStateByNodeName(State, Parser, State.Name, CurrentNode);
                                        if (HCState == null || !HCState.IsValid) continue;

                                        var index = xmlNodes.IndexOf(State);
                                        // The key is the state's position among the element
                                        // children, which restores document order in the insertion
                                        // loop below.
                                        stateList.Add(index, HCState);
                                    }
                                    catch (Exception ex)
                                    {
                                        cLogManager.LogException(ex, LogLevels.Error);
                                    }
                                    finally
                                    {
                                        Parser.SelectElementNext();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                cLogManager.LogException(ex, LogLevels.Error);
                            }
                            finally
                            {
                                Parser.LeaveElement(grouping.Key);
                            }
                        }
                        // insert the states into the dictionary in the correct order
                        foreach (var sortedInsertion in stateList)
                        {
                            // States without a RefName are parsed and validated but not stored,
                            // because they have no key to be referenced by.
                            if (sortedInsertion.Value.RefName != null)
                            {
                                if (ReferencableStates.ContainsKey(sortedInsertion.Value.RefName))
                                {
                                    // A RefName that repeats keeps its first state. The later one
                                    // is reported at Error level.
                                    Parser.AddDuplicateName(xElementHCs, sortedInsertion.Value.RefName, LogLevels.Error);
                                }
                                else
                                {
                                    ReferencableStates.Add(sortedInsertion.Value.RefName, sortedInsertion.Value);
                                }
                            }
                        }

                        Parser.LeaveElement(referencableStatesNodeName);
                        return ReferencableStates;
                    }
                }
                Parser.AddMessage(XParentNode, "The <" + XParentNode.Name + "> element contains no '" + referencableStatesNodeName + "' element.");
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                /// Leave Method
                cLogManager.LogMethodEnd(oMB);
            }
            return ReferencableStates;
        }

        /// <summary>
        /// Starting at CurrentStateNode, checks each node that implements IStateNode and climbs
        /// ParentNode until the name is found or the chain ends. For example, a parameter defined
        /// both on a state and globally resolves to the state's own definition.
        /// </summary>
        public static cHealthCardNamedParameter GetNamedParameterWithName(IXmlNode CurrentStateNode, string NamedParameterName)
        {
            cHealthCardNamedParameter Parameter = null;

            try
            {
                if (CurrentStateNode == null)
                {
                    ///No parameter with the specified name was found
                    return (Parameter);
                }

                IStateNode CurrentIStateNode = CurrentStateNode as IStateNode;

                // Nodes that are not IStateNode are skipped but not ended on, so the search
                // continues past them to their parent.
                if (CurrentIStateNode != null && cHealthCardPrerequisites.GetNamedParameters(CurrentIStateNode).TryGetValue(NamedParameterName, out Parameter))
                {
                    return (Parameter);
                }

                // The recursion stops at a null parent, which yields null. The depth equals the
                // number of ancestors visited.
                return (GetNamedParameterWithName(CurrentStateNode.ParentNode, NamedParameterName));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return (Parameter);
        }

        /// <summary>
        /// Works like GetNamedParameterWithName but reads Prerequisites.Computations directly on
        /// each IStateNode while it climbs the parent chain.
        /// </summary>
        public static cHealthCardComputationBase GetComputationsWithName(IXmlNode CurrentStateNode, string ComputationName)
        {
            cHealthCardComputationBase Computation = null;

            try
            {
                if (CurrentStateNode == null)
                {
                    ///No computation with the specified name was found
                    return (Computation);
                }

                IStateNode CurrentIStateNode = CurrentStateNode as IStateNode;

                if (CurrentIStateNode != null && CurrentIStateNode.Prerequisites.Computations.TryGetValue(ComputationName, out Computation))
                {
                    return (Computation);
                }

                // When the computation is not found here, the search moves one level up. At the
                // top it returns null.
                return (GetComputationsWithName(CurrentStateNode.ParentNode, ComputationName));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return (Computation);
        }

        /// <summary>
        /// At each level, the IStateNode prerequisites are checked first and then the node's own
        /// Translations as an ITranslationConfigNode. Only after both fail does the search move to
        /// the parent.
        /// </summary>
        public static ITranslatorObject GetTranslationsWithName(IXmlNode CurrentStateNode, string TranslationName)
        {
            ITranslatorObject Translation = null;

            try
            {
                if (CurrentStateNode == null)
                {
                    ///No translation with the specified name was found
                    return (Translation);
                }

                IStateNode CurrentIStateNode = CurrentStateNode as IStateNode;

                if (CurrentIStateNode != null && CurrentIStateNode.Prerequisites.Translations.TryGetValue(TranslationName, out Translation))
                {
                    return (Translation);
                }

                ITranslationConfigNode TConfigNode = CurrentStateNode as ITranslationConfigNode;

                // A null Translations dictionary is treated as holding no entries, not as an
                // error.
                if (TConfigNode != null && TConfigNode.Translations != null && TConfigNode.Translations.TryGetValue(TranslationName, out Translation))
                {
                    {
                        return (Translation);
                    }
                }

                // Climbs to the parent once both sources on this node have no entry with this
                // name.
                return (GetTranslationsWithName(CurrentStateNode.ParentNode, TranslationName));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return (Translation);
        }

        /// <summary>
        /// Climbs the parent chain like the other lookups, but a node whose Prerequisites is null
        /// is passed over instead of being searched.
        /// </summary>
        public static cHealthCardStateBase GetReferencableStateWithName(IXmlNode CurrentStateNode, string ReferencableStateName)
        {
            cHealthCardStateBase State = null;

            try
            {
                if (CurrentStateNode == null)
                {
                    ///No state with the specified name was found
                    return (State);
                }

                IStateNode CurrentIStateNode = CurrentStateNode as IStateNode;

                if (CurrentIStateNode != null && CurrentIStateNode.Prerequisites != null && cHealthCardPrerequisites.GetReferencableStates(CurrentIStateNode).TryGetValue(ReferencableStateName, out State))
                {
                    return (State);
                }

                // At the top of the chain the recursion returns null, which means no state with
                // this name exists on the path.
                return (GetReferencableStateWithName(CurrentStateNode.ParentNode, ReferencableStateName));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            return (State);
        }
    }

    /// <summary>
    /// Represents a named parameter element of the health card config.
    /// </summary>
    public class cHealthCardNamedParameter : IConfigNodeNamed, IConfigNodeValidation
    {
        /// <summary>
        /// Set true only after ParameterName, ValueTable and ValueColumn are all present. Any
        /// earlier return leaves the parameter invalid.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// The Name and Description properties are each filled from the EN entry of their
        /// dictionaries. They stay null when no EN entry exists.
        /// </summary>
        public MultiLanguage.cMultiLanguageDictionary Names { get; set; } = new MultiLanguage.cMultiLanguageDictionary();

        /// <summary>
        /// base name of the result set
        /// </summary>
        public string Name { get; set; }

        public MultiLanguage.cMultiLanguageDictionary Descriptions { get; set; } = new MultiLanguage.cMultiLanguageDictionary();

        /// <summary>
        /// explanation of this parameter
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The key under which GetNamedParametersOfNode stores this parameter.
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// The display type of the parameter.
        /// </summary>
        public enumHealthCardDisplayTypes Display { get; set; }

        /// <summary>
        /// The unit format of the parameter - optional.
        /// </summary>
        public string UnitFormat { get; set; }

        /// <summary>
        /// DB Infos about this parameter.
        /// </summary>
        public cValueAddress DatabaseInfo { get; set; }

        /// <summary>
        /// Initializes a new instance from the config XML data.
        /// </summary>
        /// <param name="XNode"></param>
        /// <param name="Parser"></param>
        public cHealthCardNamedParameter(XmlElement XNode, cXmlParser Parser)
        {
            IsValid = false;
            if (XNode == null)
            {
                return;
            }

            try
            {
                // the result name and descriptions as multi language dictionaries
                Names.LoadFromXmlAttributeList(XNode, "Name");
                if (Names.ContainsKey("EN"))
                {
                    Name = Names["EN"];
                }
                Descriptions.LoadFromXmlAttributeList(XNode, "Description");
                if (Descriptions.ContainsKey("EN"))
                {
                    Description = Descriptions["EN"];
                }

                //the parameter name
                ParameterName = cXmlParser.GetStringFromXmlAttribute(XNode, "ParameterName");
                // Name is passed to the invalid-attribute report only as context. It may be null
                // when no EN name was given.
                if (string.IsNullOrEmpty(ParameterName))
                {
                    Parser.AddInvalidAttribute(XNode, Name, "ParameterName", LogLevels.Error);
                    return;
                }

                //Display-Type
                Display = cXmlParser.GetEnumFromAttribute<enumHealthCardDisplayTypes>(XNode, "Display", enumHealthCardDisplayTypes.STRING);

                //info about the result and its value unit
                UnitFormat = cXmlParser.GetStringFromXmlAttribute(XNode, "UnitFormat");

                string ValueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable"); //the database the table result is stored in
                string ValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn"); //the column of the state this value is in
                // DatabaseInfo is built only when both the table and the column are non-empty, and
                // it stays null otherwise.
                if (!String.IsNullOrEmpty(ValueTable) && !String.IsNullOrEmpty(ValueColumn))
                {
                    DatabaseInfo = new cValueAddress
                    {
                        ValueTable = ValueTable,
                        ValueColumn = ValueColumn
                    };
                }
                // Each missing part is reported on its own. A missing ValueTable returns before
                // ValueColumn is checked, so only the first gap is logged.
                if (string.IsNullOrEmpty(ValueTable))
                {
                    Parser.AddInvalidAttribute(XNode, ParameterName, "ValueTable", LogLevels.Error);
                    return;
                }
                if (string.IsNullOrEmpty(ValueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, ParameterName, "ValueColumn", LogLevels.Error);
                    return;
                }

                // everything is fine
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

    }
}
