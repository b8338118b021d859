/*
 * Builds an in-memory health card configuration tree from XML. Each class's constructor reads one
 * element's attributes and child elements, creates child nodes for nested elements and keeps a
 * reference to its parent node. Constructors leave IsValid false until their required parts have
 * parsed, and they log exceptions through cLogManager instead of letting them propagate; most
 * parents then drop children that come back invalid. Progress is reported to the shared cXmlParser
 * with EnterElement, SelectElementNext and LeaveElement, so every Enter needs a Leave with the
 * same name and each processed sibling advances the parser once. Loaders that accept mixed element
 * names restore document order by keying their results on each element's position, and
 * GetRequiredTables gathers the table names that nested editable descriptors read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// Header entry that resolves its ParameterName attribute to a named parameter so it can reuse
    /// that parameter's database address.
    /// </summary>
    public class cHealthCardHeaderValue
        : IConfigNodeValidation, IXmlNode
    {
        /// <summary>
        /// Assigned only when XNode is non-null, so ParentNode stays null for a node built from
        /// null.
        /// </summary>
        private readonly cHealthCard parent;

        public bool IsValid { get; private set; }

        public enumFasdInformationClass InformationClass { get; set; }

        public string ParameterName { get; set; }

        public cValueAddress DatabaseInfo { get; set; }

        public IXmlNode ParentNode { get => parent; }

        public cHealthCardHeaderValue(
            System.Xml.XmlElement XNode, cXmlParser Parser, cHealthCard parent)
        {
            IsValid = false;

            // A null element leaves the object invalid and without a parent; nothing is reported
            // to the parser.
            if (XNode == null)
                return;

            this.parent = parent;

            try
            {
                // A missing or unparsable attribute falls back to the Unknown value passed as the
                // default.
                this.InformationClass = cXmlParser.GetEnumFromAttribute<enumFasdInformationClass>(XNode, "InformationClass", enumFasdInformationClass.Unknown);
                this.ParameterName = cXmlParser.GetStringFromXmlAttribute(XNode, "ParameterName");
                // A missing or empty name is reported as an invalid attribute and the header stays
                // invalid.
                if (string.IsNullOrEmpty(ParameterName))
                {
                    Parser.AddInvalidAttribute(XNode, null, "ParameterName");
                    return;
                }
                // If the lookup returns null, the member access on the next line throws a
                // NullReferenceException; the catch below logs it and IsValid stays false.
                var namedParam = cF4SDHealthCardConfig.GetNamedParameterWithName(this, ParameterName);
                DatabaseInfo = namedParam.DatabaseInfo;

                // Reached only after both the name check and the lookup have succeeded.
                IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }
    }

    /// <summary>
    /// Holds the StateCategory children of one element, keeping only the categories that parsed as
    /// valid and have a name.
    /// </summary>
    public class cHealthCardStateCategories : IConfigNodeValidation, IXmlNode
    {
        private readonly IXmlNode parent;
        public bool IsValid { get; private set; }

        public IXmlNode ParentNode => this.parent;

        public List<cHealthCardStateCategory> StateCategories { get; set; }
            = new List<cHealthCardStateCategory>();

        /// <summary>
        /// The Parent argument is stored as the IXmlNode parent, and the categories built here
        /// receive this collection as their parent.
        /// </summary>
        public cHealthCardStateCategories(System.Xml.XmlElement XNode, cXmlParser Parser, IStateNode Parent)
        {
            try
            {
                IsValid = false;

                if (XNode == null)
                    return;

                this.parent = Parent;

                // Paired with the LeaveElement in the finally block, so the parser leaves this
                // element even when parsing throws.
                Parser.EnterElement(XNode.LocalName);

                // Only direct children named StateCategory are selected, so other child elements
                // are ignored here.
                var stateCategoryNodes = XNode.SelectNodes("StateCategory");
                if (stateCategoryNodes != null
                    && stateCategoryNodes.Count > 0)
                {
                    // The parser enters the StateCategory name once for the whole group and then
                    // moves through the siblings one at a time.
                    Parser.EnterElement("StateCategory");
                    foreach (var node in stateCategoryNodes)
                    {
                        try
                        {
                            // The finally below still runs on this continue, so the parser moves
                            // on even for a skipped node.
                            if (!(node is System.Xml.XmlElement systemStateNode))
                                continue;

                            var systemState = new cHealthCardStateCategory(systemStateNode, Parser, this);
                            // A category whose Names lack an EN entry has a null Name and is
                            // dropped even if it is otherwise valid.
                            if (systemState == null || !systemState.IsValid || systemState.Name == null)
                                continue;

                            StateCategories.Add(systemState);                            
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex, LogLevels.Error);
                        }
                        finally { Parser.SelectElementNext(); }
                    }
                    Parser.LeaveElement("StateCategory");
                }

                // An empty result only adds a message; the collection is still marked valid below.
                if (this.StateCategories == null || this.StateCategories.Count <= 0)
                    Parser.AddMessage(XNode, $"<{XNode.Name}> contains no valid statecategory elements.");

                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                Parser.LeaveElement(XNode.LocalName);
            }
        }
    }

    /// <summary>
    /// One state category. It has localized names and descriptions, optional quick actions,
    /// required roles, and the states it groups, in document order.
    /// </summary>
    public class cHealthCardStateCategory
    : IConfigNodeNamed, IConfigNodeValidation, IXmlNode
    {
        private readonly cHealthCardStateCategories parent;

        public bool IsValid { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public IXmlNode ParentNode => this.parent;

        /// <summary>
        /// Stays null unless a QuickActions element holds at least one QuickAction child, so
        /// callers must handle null here.
        /// </summary>
        public List<string> QuickActions { get; set; }
        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();

        public cMultiLanguageDictionary Descriptions { get; set; } = new cMultiLanguageDictionary();

        public List<string> RequiredRoles { get; set; } = new List<string>();

        public List<cHealthCardStateBase> States { get; set; } = new List<cHealthCardStateBase>();

        public cHealthCardStateCategory(System.Xml.XmlElement XNode, cXmlParser Parser, cHealthCardStateCategories parent)
        {
            IsValid = false;

            if (XNode == null)
                return;

            try
            {
                this.parent = parent;


                // Name and Description take the EN entry of their localized dictionaries; without
                // an EN entry they stay null.
                this.Names.LoadFromXmlAttributeList(XNode, "Name");
                if (this.Names.ContainsKey("EN"))
                    this.Name = this.Names["EN"];

                this.Descriptions.LoadFromXmlAttributeList(XNode, "Description");
                if (this.Descriptions.ContainsKey("EN"))
                    this.Description = this.Descriptions["EN"];

                // Only the first QuickActions child is read; any further QuickActions elements are
                // ignored.
                var quickActionsNode = XNode.SelectSingleNode("QuickActions");
                if(quickActionsNode != null
                    && quickActionsNode is System.Xml.XmlElement quickActionsElement)
                {
                    Parser.EnterElement("QuickActions");

                    var quickActionNodes = quickActionsElement.SelectNodes("QuickAction");
                    if(quickActionNodes != null
                        && quickActionNodes.Count > 0)
                    {
                        // The parser enters QuickAction once and then advances once per element,
                        // matching the pattern used for the other sibling groups.
                        Parser.EnterElement("QuickAction");

                        this.QuickActions = new List<string>();

                        foreach (var node in quickActionNodes)
                        {
                            if(node is System.Xml.XmlElement quickActionElement)
                            {
                                // Stores the Name attribute of each QuickAction in document order;
                                // no check is made for empty or duplicate names.
                                this.QuickActions.Add(cXmlParser.GetStringFromXmlAttribute(quickActionElement, "Name"));

                                Parser.SelectElementNext();
                            }
                        }

                        Parser.LeaveElement("QuickAction");
                    }

                    Parser.LeaveElement("QuickActions");
                }
                
                var requiredRolesString = cXmlParser.GetStringFromXmlAttribute(XNode, "RequiredRoles");
                if (!string.IsNullOrEmpty(requiredRolesString))
                {
                    // Roles are separated by single spaces, for example "Admin Support" gives
                    // ["Admin", "Support"]; consecutive spaces produce empty entries.
                    this.RequiredRoles = requiredRolesString.Split(' ').ToList();
                }

                // The category itself is passed as CurrentNode, so every state built here gets
                // this category as its parent.
                this.States = GetStates(XNode, Parser, this);
                // A category without at least one valid state is reported and stays invalid, which
                // makes the parent collection drop it.
                if (this.States == null || this.States.Count <= 0)
                {
                    Parser.AddMessage(XNode, $"<{XNode.Name}> has no valid <State> Elements");
                    return;
                }

                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Builds the state objects for all child elements of XNode in their document order. It is
        /// static so other nodes can reuse it with their own CurrentNode. If an exception escapes
        /// the per-group handlers, the empty list is returned and any partial result is discarded.
        /// </summary>
        public static List<cHealthCardStateBase> GetStates(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode CurrentNode)
        {
            var states = new List<cHealthCardStateBase>();
            if (XNode == null)
                return states;

            try
            {
                // Only element nodes are kept, so text and comment nodes do not count toward the
                // positions used as sort keys.
                var elements = XNode.ChildNodes.Cast<System.Xml.XmlNode>()
                    .Where(node => node is System.Xml.XmlElement).ToList();
                // Groups by element name so the parser can enter each name once, which visits
                // elements out of document order. For children A, B, A at positions 0, 1, 2, group
                // A adds keys 0 and 2 before group B adds key 1.
                var elementsByName = elements.GroupBy(element => element.Name);

                // The sorted keys bring the example above back to the order 0, 1, 2 no matter
                // which group was processed first.
                SortedDictionary<int, cHealthCardStateBase> result = new SortedDictionary<int, cHealthCardStateBase>();
                foreach (var element in elementsByName)
                {
                    try
                    {
                        // Selects the direct children with this name. They are the same node
                        // objects as those in elements, so IndexOf below finds them.
                        var elementNodes = XNode.SelectNodes(element.Key);
                        Parser.EnterElement(element.Key);
                        foreach (System.Xml.XmlElement node in elementNodes)
                        {
                            try
                            {
                                // The element name decides which state type is built; a null or
                                // invalid result is skipped, and the finally block still advances
                                // the parser.
                                var item = cHealthCardStateBase.GetStateByNodeName(node, Parser, node.Name, CurrentNode);
                                if (item == null || !item.IsValid)
                                    continue;

                                // Every element appears once in elements, so each index is unique
                                // and Add cannot meet a duplicate key.
                                var index = elements.IndexOf(node);
                                result.Add(index, item);
                            }
                            catch (Exception ex)
                            {
                                cLogManager.LogException(ex, LogLevels.Error);
                            }
                            finally { Parser.SelectElementNext(); }
                        }
                    }
                    catch (Exception ex)
                    {
                        cLogManager.LogException(ex, LogLevels.Error);
                    }
                    finally { Parser.LeaveElement(element.Key); }
                }

                states = result.Values.ToList();

            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return states;
        }
    }

    /// <summary>
    /// Section that collects State-Container-List children. It is marked valid even when none of
    /// them is usable.
    /// </summary>
    public class cHealthCardCustomizableSection : IConfigNodeValidation, IXmlNode
    {
        private readonly IXmlNode parent;

        public bool IsValid { get; set; }

        public IXmlNode ParentNode => this.parent;

        public List<cHealthCardStateContainerList> ContainerList { get; set; } = new List<cHealthCardStateContainerList>();

        public cHealthCardCustomizableSection(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode Parent)
        {
            try
            {
                this.IsValid = false;
                if (XNode == null)
                    return;
                this.parent = Parent;

                // The literal name is entered and left here whatever the actual element name is,
                // and the finally block leaves it on every path.
                Parser.EnterElement("CustomizableSection");

                var containerListNodes = XNode.SelectNodes("State-Container-List");
                if(containerListNodes != null
                    && containerListNodes.Count > 0)
                {
                    Parser.EnterElement("State-Container-List");
                    // Each selected node is cast to XmlElement. Lists that fail to construct are
                    // logged and skipped, and the parser still advances.
                    foreach (System.Xml.XmlElement containerListNode in containerListNodes)
                    {
                        try
                        {
                            var containerList = new cHealthCardStateContainerList(containerListNode, Parser, this);
                            if (containerList.IsValid)
                                this.ContainerList.Add(containerList);
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex, LogLevels.Error);
                        }
                        finally { Parser.SelectElementNext(); }
                    }
                    Parser.LeaveElement("State-Container-List");
                }

                // An empty ContainerList does not make the section invalid.
                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                Parser.LeaveElement("CustomizableSection");
            }
        }
    }

    /// <summary>
    /// A list of state containers that share a ColumnSpan. It does not enter the parser itself; the
    /// caller has already entered State-Container-List.
    /// </summary>
    public class cHealthCardStateContainerList : IConfigNodeValidation, IXmlNode
    {
        private readonly IXmlNode parent;

        public bool IsValid { get; set; }
        public IXmlNode ParentNode => this.parent;

        public int ColumnSpan { get; set; }

        public List<cHealthCardStateContainer> StateContainers { get; set; } = new List<cHealthCardStateContainer>();

        public cHealthCardStateContainerList(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode Parent)
        {
            try
            {
                this.IsValid = false;
                if (XNode == null)
                    return;
                this.parent = Parent;

                // Defaults to 1 when the ColumnSpan attribute is missing.
                this.ColumnSpan = cXmlParser.GetIntegerFromXmlAttribute(XNode, nameof(ColumnSpan), 1);

                var containerNodes = XNode.SelectNodes("State-Container");
                if(containerNodes != null
                    && containerNodes.Count > 0)
                {
                    // The parser enters State-Container once for the group and advances once per
                    // container, including failed ones.
                    Parser.EnterElement("State-Container");
                    foreach(System.Xml.XmlElement containerNode in containerNodes)
                    {
                        try
                        {
                            var container = new cHealthCardStateContainer(containerNode, Parser, this);
                            if (container.IsValid)
                                this.StateContainers.Add(container);
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex, LogLevels.Error);
                        }
                        finally { Parser.SelectElementNext(); }
                    }
                    Parser.LeaveElement("State-Container");
                }

                // The list is initialized and never set to null here, so this is true exactly when
                // no container was valid. The list then stays invalid and the section drops it.
                if(this.StateContainers?.Count <= 0)
                {
                    Parser.AddMessage(XNode, $"{XNode} doesn't contain any valid <State-Container> element");
                    return;
                }

                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }
    }

    /// <summary>
    /// A named container with maximize, add and delete flags, optional information classes and an
    /// ordered list of display elements.
    /// </summary>
    public class cHealthCardStateContainer : IConfigNodeValidation, IXmlNode
    {
        private readonly IXmlNode parent;

        public string Name { get; set; }

        public bool IsValid { get; set; }

        public IXmlNode ParentNode => this.parent;

        public List<enumFasdInformationClass> InformationClasses { get; set; }

        public bool IsMaximizable { get; set; }

        public bool IsAddable { get; set; }

        public bool IsDeletable { get; set; }

        /// <summary>
        /// Factory used by containers, stack panels and content wrappers that maps an element name
        /// to its display element type. Unknown names, a null element or a constructor exception
        /// give null.
        /// </summary>
        public static IStateContainerElement GetContainerElement(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode Parent)
        {
            IStateContainerElement element = null;
            try
            {
                if (XNode == null)
                    return element;

                switch(XNode.Name)
                {
                    case "State-Stylable":
                        return new cHealthCardStateStylable(XNode, Parser, Parent);
                    case "State-IconTranslation":
                        return new cHealthCardStateIconTranslation(XNode, Parser, Parent);
                    case "State-StackPanel":
                        return new cHealthCardStateStackPanel(XNode, Parser, Parent);
                    case "State-Container-Content":
                        return new cHealthCardStateContainerContent(XNode, Parser, Parent);
                    case "State-Editable":
                        return new cHealthCardStateEditable(XNode, Parser, Parent);

                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return element;
        }

        public List<IStateContainerElement> StateContainerElements { get; set; }
            = new List<IStateContainerElement>();

        /// <summary>
        /// Reads the flags and information classes, then builds the child display elements in
        /// document order using the same position-keyed approach as GetStates.
        /// </summary>
        public cHealthCardStateContainer(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode Parent)
        {
            try
            {
                this.IsValid = false;
                if (XNode == null)
                    return;

                this.parent = Parent;

                this.Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");
                this.IsMaximizable = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsMaximizable");
                this.IsAddable = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsAddable");
                this.IsDeletable = cXmlParser.GetBoolFromXmlAttribute(XNode, "IsDeletable");

                // A blank attribute leaves InformationClasses null rather than empty.
                var informationClass = cXmlParser.GetStringFromXmlAttribute(XNode, "InformationClass");
                if (!string.IsNullOrWhiteSpace(informationClass))
                {
                    this.InformationClasses = new List<enumFasdInformationClass>();
                    // Tokens are separated by single spaces; Enum.TryParse is case-sensitive here,
                    // so tokens that do not match a member name (or a numeric value) are silently
                    // dropped.
                    var informationClasses = informationClass.Split(' ');
                    informationClasses.ToList().ForEach(classString =>
                    {
                        if (Enum.TryParse(classString, out enumFasdInformationClass informationClassItem))
                        {
                            this.InformationClasses.Add(informationClassItem);
                        }
                    });
                }

                // Only element children count, so the positions used as keys ignore text and
                // comments.
                var elements = XNode.ChildNodes.Cast<System.Xml.XmlNode>()
                    .Where(node => node is System.Xml.XmlElement).ToList();
                var elementsByName = elements.GroupBy(element => element.Name);

                var result = new SortedList<int, IStateContainerElement>();
                foreach (var element in elementsByName)
                {
                    var elementNodes = XNode.SelectNodes(element.Key);
                    // Unlike GetStates, there is no try/finally per group here, so only failures
                    // inside the per-node block are caught before LeaveElement.
                    Parser.EnterElement(element.Key);
                    foreach (System.Xml.XmlElement node in elementNodes)
                    {
                        try
                        {
                            var index = elements.IndexOf(node);
                            // Child elements receive the container's own Parent as their parent
                            // argument, not the container itself.
                            var item = GetContainerElement(node, Parser, Parent);

                            if (item != null && item.IsValid)
                                result.Add(index, item);
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex, LogLevels.Error);
                        }
                        finally { Parser.SelectElementNext(); }

                    }
                    Parser.LeaveElement(element.Key);
                }

                // SortedList enumerates by key, so the elements end up in document order.
                this.StateContainerElements = result.Select(item => item.Value).ToList();

                // A container is valid even if it holds no display elements.
                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }
    }

    /// <summary>
    /// Display element that groups nested display elements, which may themselves be stack panels,
    /// so nesting can go to any depth.
    /// </summary>
    public class cHealthCardStateStackPanel : IConfigNodeValidation, IXmlNode, IStateContainerElement
    {
        private readonly IXmlNode parent;
        public bool IsValid { get; set; }

        public bool IsRequired { get; set; }
        public IXmlNode ParentNode => this.parent;

        public enumOrientation Orientation { get; set; }

        public List<IStateContainerElement> Children { get; set; } = new List<IStateContainerElement>();

        public cHealthCardStateStackPanel(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode Parent)
        {
            try
            {
                this.IsValid = false;
                if (XNode == null)
                    return;
                this.parent = Parent;

                this.IsRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, nameof(IsRequired));

                // Replaces the initializer's list so the children reflect only this element.
                this.Children = new List<IStateContainerElement>();
                // Every child element is passed to the factory without parser Enter or advance
                // calls, unlike the container's loop.
                foreach (var child in XNode.ChildNodes.OfType<System.Xml.XmlElement>())
                {
                    var item = cHealthCardStateContainer.GetContainerElement(child, Parser, this);
                    // Only null results are dropped; a child that was built but is invalid is
                    // still added.
                    if (item != null)
                        this.Children.Add(item);
                }

                if (this.Children?.Count <= 0)
                {
                    Parser.AddMessage(XNode, $"{XNode} ({XNode.Name}) contains no valid State Elements");
                    return;
                }

                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Concatenates the tables of all children in order without removing duplicates. Two
        /// children that both read table T give [T, T].
        /// </summary>
        public List<string> GetRequiredTables()
        {
            var output = new List<string>();
            try
            {
                this.Children.ForEach(child => output.AddRange(child.GetRequiredTables()));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return output;
        }
    }

    /// <summary>
    /// Wrapper that holds a single display element, taken from the first child element; any further
    /// child elements are ignored.
    /// </summary>
    public class cHealthCardStateContainerContent : IConfigNodeValidation, IXmlNode, IStateContainerElement
    {
        private readonly IXmlNode parent;

        public bool IsValid { get; set; }
        public bool IsRequired { get; set; }

        public IXmlNode ParentNode => this.parent;

        public IStateContainerElement Content { get; set; }

        public cHealthCardStateContainerContent(System.Xml.XmlElement XNode, cXmlParser Parser, IXmlNode Parent)
        {
            try
            {
                this.IsValid = false;
                if (XNode == null)
                    return;

                this.parent = Parent;

                this.IsRequired = cXmlParser.GetBoolFromXmlAttribute(XNode, nameof(IsRequired));

                // An element with no child nodes returns invalid without adding a parser message.
                if (!XNode.HasChildNodes)
                    return;

                // Text-only content has child nodes but no child element, so Content stays null
                // and the message below is reported.
                if (XNode.ChildNodes.OfType<System.Xml.XmlElement>().FirstOrDefault() is System.Xml.XmlElement child)
                {
                    // The child's own name is entered and left around the factory call, so the
                    // parser sees this nested element.
                    Parser.EnterElement(child.Name);
                    this.Content = cHealthCardStateContainer.GetContainerElement(child, Parser, this);
                    Parser.LeaveElement(child.Name);
                }

                if (this.Content == null || !this.Content.IsValid)
                {
                    Parser.AddMessage(XNode, $"{XNode} doesn't contain a valid State element");
                    return;
                }

                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// If Content is null, the call throws, the exception is logged, and an empty list is
        /// returned.
        /// </summary>
        public List<string> GetRequiredTables()
        {
            var output = new List<string>();

            try
            {
                output.AddRange(this.Content.GetRequiredTables());
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return output;
        }
    }

    /// <summary>
    /// Base for editable value descriptors that reads an optional ValueTable and ValueColumn pair.
    /// Its constructor enters the element on the parser, and each derived constructor must leave
    /// it.
    /// </summary>
    public abstract class cStateEditableBase : IConfigNodeValidation
    {
        public bool IsValid { get; set; }

        public cValueAddress DatabaseInfo { get; set; }

        public cStateEditableBase(System.Xml.XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                if (XNode == null
                    || Parser == null)
                    return;

                // This Enter is matched by the LeaveElement in the derived constructors, which run
                // after this base constructor.
                Parser.EnterElement(XNode.Name);

                var valueTable = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueTable");
                var valueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "ValueColumn");
                // DatabaseInfo is set only when both attributes are non-empty; with just one of
                // them it stays null.
                if(!string.IsNullOrEmpty(valueTable)
                    && !string.IsNullOrEmpty(valueColumn))
                {
                    DatabaseInfo = new cValueAddress
                    {
                        ValueTable = valueTable,
                        ValueColumn = valueColumn,
                    };
                }

                // Valid even without DatabaseInfo, because the value address is optional.
                this.IsValid = true;
                
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
        }

        /// <summary>
        /// Chooses the descriptor type from the element name, "Editable-Text" or
        /// "Editable-Selection". Other names or a null element give null.
        /// </summary>
        public static cStateEditableBase GetStateEditableInformationByNode(System.Xml.XmlElement XNode, cXmlParser Parser)
        {
            try
            {
                switch (XNode?.Name)
                {
                    case "Editable-Text":
                        return new cStateEditableText(XNode, Parser);
                    case "Editable-Selection":
                        return new cStateEditableSelection(XNode, Parser);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return null;
        }

        /// <summary>
        /// Returns the value table when a value address exists, otherwise an empty list; derived
        /// types append their own tables.
        /// </summary>
        public virtual List<string> GetRequiredTables()
        {
            var tables = new List<string>();
            try
            {
                if (this.DatabaseInfo != null)
                    tables.Add(this.DatabaseInfo.ValueTable);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return tables;
        }
    }

    /// <summary>
    /// Text descriptor that only needs the base's optional value address.
    /// </summary>
    public class cStateEditableText : cStateEditableBase
    {
        public cStateEditableText(System.Xml.XmlElement XNode, cXmlParser Parser)
            : base(XNode, Parser)
        {
            // Balances the EnterElement done by the base constructor.
            Parser.LeaveElement(XNode.Name);
        }
    }

    /// <summary>
    /// Selection descriptor. Raw values come from a required selection table and column, display
    /// values from an optional column of the same table, and Translation is optional.
    /// </summary>
    public class cStateEditableSelection : cStateEditableBase
    {
        public cValueAddress SelectionRawValueDatabaseInfo { get; set; }
        public cValueAddress SelectionDisplayValueDatabaseInfo { get; set; }

        public string Translation { get; set; }

        public cStateEditableSelection(System.Xml.XmlElement XNode, cXmlParser Parser)
            : base(XNode, Parser)
        {
            try
            {
                // A base failure is kept as is; returning here still runs the finally block, so
                // the element entered by the base is left.
                if (!IsValid)
                    return;

                // Reset so the descriptor counts as valid only after both required selection
                // attributes are present.
                this.IsValid = false;

                var selectionTableInformation = cXmlParser.GetStringFromXmlAttribute(XNode, "SelectionTable");
                if (string.IsNullOrEmpty(selectionTableInformation))
                {
                    Parser.AddInvalidAttribute(XNode, null, "SelectionTable");
                    return;
                }

                var selectionRawValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "SelectionRawValueColumn");
                if (string.IsNullOrEmpty(selectionRawValueColumn))
                {
                    Parser.AddInvalidAttribute(XNode, null, "SelectionRawValueColumn");
                    return;
                }
                SelectionRawValueDatabaseInfo = new cValueAddress
                {
                    ValueTable = selectionTableInformation,
                    ValueColumn = selectionRawValueColumn,
                };

                var selectionDisplayValueColumn = cXmlParser.GetStringFromXmlAttribute(XNode, "SelectionDisplayValueColumn");
                // The display column shares the selection table; without it
                // SelectionDisplayValueDatabaseInfo stays null.
                if (!string.IsNullOrEmpty(selectionDisplayValueColumn))
                {
                    SelectionDisplayValueDatabaseInfo = new cValueAddress
                    {
                        ValueTable = selectionTableInformation,
                        ValueColumn = selectionDisplayValueColumn,
                    };
                }

                this.Translation = cXmlParser.GetStringFromXmlAttribute(XNode, nameof(Translation));

                this.IsValid = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }
            finally
            {
                Parser.LeaveElement(XNode.Name);
            }
        }

        /// <summary>
        /// Adds the selection table once for the raw column and once more if a display column
        /// exists. With value table T1 and selection table S this gives [T1, S, S].
        /// </summary>
        public override List<string> GetRequiredTables()
        {
            var output = base.GetRequiredTables();
            try
            {
                if (this.SelectionRawValueDatabaseInfo != null)
                    output.Add(this.SelectionRawValueDatabaseInfo.ValueTable);
                if (this.SelectionDisplayValueDatabaseInfo != null)
                    output.Add(this.SelectionDisplayValueDatabaseInfo.ValueTable);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error);
            }

            return output;
        }
    }
}
