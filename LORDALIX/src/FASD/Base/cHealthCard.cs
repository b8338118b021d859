/*
 * Turns one health card element of the XML configuration into a cHealthCard and later uses the
 * parsed card in two steps: listing the data tables it needs, and deriving computed tables from
 * loaded raw data. The constructor reads the name, the prerequisites, the information classes, the
 * roles, the maximum age, the pinned quick actions, the header, the required static and slim
 * static categories, and the optional history categories and customizable section. It sets IsValid
 * to true only after every required part has passed. GetRequiredTables walks the parsed sections
 * and replaces each "Computation_" pseudo-table with the tables that computation reads.
 * DoComputations writes one "Computation_<key>" table per computation into the raw data's Tables,
 * and sometimes a "_latest" companion, using the two private helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using LORDALIX.Logging;
using LORDALIX.XML;

namespace LORDALIX.FASD.Base
{
    public class cHealthCard : IConfigNodeValidation, IStateNode, IXmlNode
    {
        /// <summary>
        /// Stays null when the constructor gets a null XNode, because it is assigned only after the
        /// null check.
        /// </summary>
        private readonly cF4SDHealthCardConfig parent;
        public bool IsValid { get; private set; }
        public string Name { get; set; }
        public IXmlNode ParentNode { get { return parent; } }
        public cHealthCardPrerequisites Prerequisites { get; private set; }
        public List<enumFasdInformationClass> InformationClasses { get; set; }
        public List<string> RequiredRoles { get; set; }
        /// <summary>
        /// Gets int.MinValue when the parser falls back to the default that is passed in.
        /// </summary>
        public int MaxAgeInDays { get; set; }
        /// <summary>
        /// Initialized here so it is never null, even for a card that fails validation.
        /// </summary>
        public List<string> QuickActionsPinned { get; private set; } = new List<string>();
        public List<cHealthCardHeaderValue> HeaderValues { get; set; } = new List<cHealthCardHeaderValue>();
        public cHealthCardStateCategories CategoriesStatic { get; set; }
        public cHealthCardStateCategories CategoriesStaticSlim { get; set; }
        /// <summary>
        /// Optional, so it may stay null; GetRequiredTables reads it through null-conditional
        /// access.
        /// </summary>
        public cHealthCardStateCategories CategoriesHistory { get; set; }
        /// <summary>
        /// Optional and assigned without a validity check, so it may be null or hold a section that
        /// reported its own errors.
        /// </summary>
        public cHealthCardCustomizableSection CustomizableSection { get; set; }

        public cHealthCard(XmlElement XNode, cXmlParser Parser, cF4SDHealthCardConfig parent)
        {
            var MethodInfo = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(MethodInfo);

            // Created before the null check so Prerequisites is never null; GetRequiredTables
            // reads Prerequisites.Computations directly.
            Prerequisites = new cHealthCardPrerequisites(this);
            IsValid = false;

            // A null node ends construction with IsValid false and no parent set.
            if (XNode == null)
                return;

            this.parent = parent;

            try
            {
                Name = cXmlParser.GetStringFromXmlAttribute(XNode, "Name");

                // A missing or empty Name is reported as an error and stops parsing, so IsValid
                // stays false.
                if (string.IsNullOrEmpty(Name))
                {
                    Parser.AddInvalidName(XNode, LogLevels.Error);
                    return;
                }

                // The prerequisites are filled before the later checks, so they stay populated
                // even if the card turns out invalid.
                Prerequisites.NamedParameters = cF4SDHealthCardConfig.GetNamedParametersOfNode(XNode, Parser, "NamedParameters");
                Prerequisites.Computations = cF4SDHealthCardConfig.GetComputationsOfNode(XNode, Parser, "Computations");
                Prerequisites.Translations = cF4SDHealthCardConfig.GetTranslationsOfNode(XNode, Parser, "Translations");
                Prerequisites.ReferencableStates = cF4SDHealthCardConfig.GetReferencableStatesOfNode(XNode, Parser, "States", this);

                // The attribute is split on single spaces, so "Computer User" gives two tokens,
                // and two spaces in a row give an empty token.
                string[] InformationClass = cXmlParser.GetStringFromXmlAttribute(XNode, "InformationClass").Split(' ');

                // Only one token needs to name an enum member. For "User Foo" the check passes and
                // "Foo" is dropped silently by the loop below.
                if (!InformationClass.Any(c => Enum.TryParse<enumFasdInformationClass>(c, out _)))
                {
                    Parser.AddInvalidAttribute(XNode, null, "InformationClass", LogLevels.Error);
                    return;
                }

                var reqRoles = cXmlParser.GetStringFromXmlAttribute(XNode, "RequiredRoles");

                // When the attribute is absent or empty, RequiredRoles stays null rather than
                // becoming an empty list.
                if (!string.IsNullOrEmpty(reqRoles))
                {
                    RequiredRoles = reqRoles.Split(' ').ToList();
                }

                // Keeps every token that parses, in attribute order and including duplicates.
                InformationClasses = new List<enumFasdInformationClass>();
                foreach (var informationClass in InformationClass)
                {
                    enumFasdInformationClass infoClass;
                    if (Enum.TryParse(informationClass, out infoClass))
                    {
                        InformationClasses.Add(infoClass);
                    }
                }

                // Get Max Age in days attribute
                MaxAgeInDays = cXmlParser.GetIntegerFromXmlAttribute(XNode, "MaxAgeInDays", int.MinValue);

                // Quick Actions
                var quickActionsPinnedNode = XNode.SelectSingleNode("QuickActions-Pinned");

                // The pinned quick actions block is optional; when it is absent,
                // QuickActionsPinned stays empty.
                if (quickActionsPinnedNode != null)
                {
                    Parser.EnterElement("QuickActions-Pinned");

                    var quickActions = quickActionsPinnedNode.SelectNodes("QuickAction");

                    if (quickActions != null && quickActions.Count > 0)
                    {
                        // Each EnterElement is matched by a LeaveElement, and SelectElementNext is
                        // called once per element child, so the parser's position tracks the node
                        // being read for its messages.
                        Parser.EnterElement("QuickAction");

                        foreach (var node in quickActions)
                        {
                            if (node is XmlElement quickActionNode)
                            {
                                // The Name attribute is added without validation, so the list can
                                // hold whatever the parser returns for an absent attribute.
                                QuickActionsPinned.Add(cXmlParser.GetStringFromXmlAttribute(quickActionNode, "Name"));

                                Parser.SelectElementNext();
                            }
                        }

                        Parser.LeaveElement("QuickAction");

                    }

                    Parser.LeaveElement("QuickActions-Pinned");
                }

                // Extract the Header section - there must always be one header!
                var headerNode = XNode.SelectSingleNode("Header");

                // A missing Header element aborts with IsValid false. A Header with no HeaderValue
                // children only logs an error, and parsing goes on, so a valid card can have an
                // empty HeaderValues list.
                if (headerNode is XmlElement headerElement)
                {
                    Parser.EnterElement("Header");

                    var headerValues = headerElement.SelectNodes("HeaderValue");

                    if (headerValues != null && headerValues.Count > 0)
                    {
                        // The finally block always pairs LeaveElement("HeaderValue") with the
                        // EnterElement above. If one header value throws, the exception is logged,
                        // the remaining values are skipped, and card parsing still continues.
                        try
                        {
                            Parser.EnterElement("HeaderValue");

                            foreach (var node in headerValues)
                            {
                                if (node is XmlElement headerValueNode)
                                {
                                    var headerValue = new cHealthCardHeaderValue(headerValueNode, Parser, this);

                                    // Header values that report themselves invalid are left out
                                    // without a message here.
                                    if (headerValue != null && headerValue.IsValid)
                                        HeaderValues.Add(headerValue);

                                    Parser.SelectElementNext();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            cLogManager.LogException(ex);
                        }
                        finally
                        {
                            Parser.LeaveElement("HeaderValue");
                        }
                    }
                    else
                    {
                        Parser.AddMessage(headerElement, $"There was no <HeaderValue> found in <Header>", LogLevels.Error);
                    }

                    Parser.LeaveElement("Header");
                }
                else
                {
                    Parser.AddMessage(XNode, $"<{XNode.Name}> contains no valid <Header> element.", LogLevels.Error);
                    return;
                }


                // Extract the Static State Categories section - there must always be one!
                var categoriesStaticNode = XNode.SelectSingleNode("CategoriesStatic");

                // CategoriesStatic is mandatory; when it is missing or not an element, the card
                // stays invalid.
                if (!(categoriesStaticNode is XmlElement categoriesStaticElement))
                {
                    Parser.AddMessage(XNode, $"There was no element <CategoriesStatic> found in {XNode.Name}", LogLevels.Error);
                    return;
                }

                CategoriesStatic = new cHealthCardStateCategories(categoriesStaticElement, Parser, this);

                if (CategoriesStatic == null || !CategoriesStatic.IsValid)
                {
                    Parser.AddMessage(XNode, $@"<{XNode.Name}> contains no valid <CategoriesStatic> element.", LogLevels.Error);
                    return;
                }

                // The slim static categories are mandatory too and are checked in the same way
                // after CategoriesStatic.
                var categoriesStaticSlimNode = XNode.SelectSingleNode("CategoriesStatic-Slim");

                if (!(categoriesStaticSlimNode is XmlElement categoriesStaticSlimElement))
                {
                    Parser.AddMessage(XNode, $"There was no element <CategoriesStatic-Slim> found in {XNode}", LogLevels.Error);
                    return;
                }

                CategoriesStaticSlim = new cHealthCardStateCategories(categoriesStaticSlimElement, Parser, this);

                if (CategoriesStaticSlim == null || !CategoriesStaticSlim.IsValid)
                {
                    Parser.AddMessage(XNode, $@"<{XNode.Name}> contains no valid <CategoriesStatic-Slim> element", LogLevels.Error);
                    return;
                }


                // Extract the State Categories section. It can be null
                var categoriesHistoryNode = XNode.SelectSingleNode("CategoriesHistory");

                // History categories are optional. An invalid section is logged but still
                // assigned, and it does not prevent the card from becoming valid.
                if (categoriesHistoryNode is XmlElement categoriesHistoryElement)
                {
                    CategoriesHistory = new cHealthCardStateCategories(categoriesHistoryElement, Parser, this);

                    if (!CategoriesHistory.IsValid)
                    {
                        Parser.AddMessage(categoriesHistoryElement, $"CategoriesHistory is not valid.", LogLevels.Error);
                    }
                }


                // Extract the customizable section - it can be null!
                var customizableSectionNode = XNode.SelectSingleNode("CustomizableSection");

                if (customizableSectionNode is XmlElement customizableSectionElement)
                {
                    CustomizableSection = new cHealthCardCustomizableSection(customizableSectionElement, Parser, this);
                }


                // If we reached this point the healthcard is considered valid!
                IsValid = true;
            }
            catch (Exception ex)
            {
                // Any exception thrown while parsing leaves IsValid false, because the assignment
                // at the end of the try block is never reached.
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(MethodInfo);
            }
        }

        /// <summary>
        /// Use this function to list all required tables for this HealthCard
        /// </summary>
        public static HashSet<string> GetRequiredTables(IXmlNode parent)
        {
            // The set removes duplicate table names, so a table referenced by several states or
            // computations appears once.
            var MethodInfo = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(MethodInfo);

            HashSet<string> output = new HashSet<string>();

            try
            {
                // Any parent that is not a cHealthCard gives an empty set.
                if (parent is cHealthCard healthCard)
                {
                    // Named Parameters
                    foreach (var namedParameter in cHealthCardPrerequisites.GetNamedParameters(healthCard).Values)
                    {
                        // Named parameters that have no database info or no value table add
                        // nothing.
                        if (namedParameter.DatabaseInfo?.ValueTable != null)
                        {
                            output.Add(namedParameter.DatabaseInfo.ValueTable);
                        }
                    }

                    // States
                    foreach (var referencableState in cHealthCardPrerequisites.GetReferencableStates(healthCard).Values)
                    {
                        // Each referencable state reports its own table names, which are merged
                        // into the set.
                        referencableState.GetRequiredTables().ForEach((string table) =>
                        {
                            output.Add(table);
                        });
                    }

                    // Computations
                    foreach (var computation in healthCard.Prerequisites.Computations.Values)
                    {
                        // Every computation declared in the prerequisites adds its input tables,
                        // whether or not any state uses it.
                        if (computation.Values?.Length > 0)
                        {
                            // all computations have a set of expected historized tables
                            foreach (var value in computation.Values)
                            {
                                if (value.ValueTable != null)
                                {
                                    output.Add(value.ValueTable);
                                }
                            }
                        }
                    }

                    // Static States
                    foreach (var stateCategory in healthCard.CategoriesStatic.StateCategories)
                    {
                        // CategoriesStatic and CategoriesStaticSlim are read without null checks.
                        // On a card where they are null, the exception is logged and the set
                        // gathered so far is returned.
                        foreach (var state in stateCategory.States)
                        {
                            state.GetRequiredTables().ForEach((string table) =>
                            {
                                output.Add(table);
                            });
                        }
                    }

                    // Static States - Slim
                    foreach (var stateCategory in healthCard.CategoriesStaticSlim.StateCategories)
                    {
                        foreach (var state in stateCategory.States)
                        {
                            state.GetRequiredTables().ForEach((string table) =>
                            {
                                output.Add(table);
                            });
                        }
                    }

                    // History States
                    if (healthCard.CategoriesHistory?.StateCategories != null)
                    {
                        // History categories are walked only when both the section and its
                        // category list exist.
                        foreach (var stateCategory in healthCard.CategoriesHistory.StateCategories)
                        {
                            foreach (var state in stateCategory.States)
                            {
                                state.GetRequiredTables().ForEach((string table) =>
                                {
                                    output.Add(table);
                                });
                            }
                        }
                    }

                    // Customizable Section
                    if (healthCard.CustomizableSection?.ContainerList?.Count > 0)
                    {
                        // Each element of each state container in each container list reports its
                        // own tables.
                        foreach (var containerList in healthCard.CustomizableSection.ContainerList)
                        {
                            foreach (var container in containerList.StateContainers)
                            {
                                foreach (var element in container.StateContainerElements)
                                {
                                    element.GetRequiredTables().ForEach((string table) =>
                                    {
                                        output.Add(table);
                                    });
                                }
                            }
                        }
                    }

                    // process all computations
                    string computationPrefix = "Computation_";
                    // Each pass takes one "Computation_" name, adds that computation's input
                    // tables, and removes the name. Inputs that are themselves computations are
                    // handled in a later pass. For example, {"A","Computation_X"}, where X reads
                    // "B" and "Computation_Y", becomes {"A","B","Computation_Y"} and then Y's
                    // inputs.
                    while (output.Any((string tableName) => { return tableName.StartsWith(computationPrefix); }))
                    {
                        string tableName = output.First((string name) => name.StartsWith(computationPrefix));
                        // Cuts off the prefix, so "Computation_X" looks up the computation named
                        // "X".
                        string computationName = tableName.Substring(computationPrefix.Length);

                        // get all values the computation depends on
                        cHealthCardComputationBase comp = cF4SDHealthCardConfig.GetComputationsWithName(parent, computationName);
                        // An unknown computation name adds nothing, and its pseudo-table name is
                        // still removed below.
                        if (comp != null && comp.Values?.Length > 0)
                        {
                            foreach (var value in comp.Values)
                            {
                                if (value.ValueTable != null)
                                {
                                    output.Add(value.ValueTable);
                                }
                            }
                        }

                        // remove this computation from the output
                        output.Remove(tableName);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(MethodInfo);
            }

            // Also returned after a logged exception, holding whatever was collected before it.
            return output;
        }

        (cF4SDHealthCardRawData.cHealthCardTable, cF4SDHealthCardRawData.cHealthCardTableColumn)[] GetTablesRequiredForComputation(
            cF4SDHealthCardRawData healthCardRawData,
            cHealthCardComputationBase computation)
        {
            (cF4SDHealthCardRawData.cHealthCardTable, cF4SDHealthCardRawData.cHealthCardTableColumn)[] output =
                new (cF4SDHealthCardRawData.cHealthCardTable, cF4SDHealthCardRawData.cHealthCardTableColumn)[computation.Values.Length];
            // The output array runs parallel to computation.Values. Entry i holds the table and
            // column for input i, and either part is null when it is not found; an exception
            // leaves the remaining entries as (null, null).
            try
            {
                for (int i = 0; i < computation.Values.Length; i++)
                {
                    var value = computation.Values[i];

                    var table = healthCardRawData.GetTableByName(value.ValueTable, false);
                    cF4SDHealthCardRawData.cHealthCardTableColumn column = null;
                    if (value?.ValueColumn != null && table != null)
                    {
                        // The column is looked up only when the table exists and the input names a
                        // column; otherwise it stays null.
                        table.Columns.TryGetValue(value.ValueColumn, out column);
                    }

                    output[i] = (table, column);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return output;
        }

        /// <summary>
        /// Builds the static "Computation_&lt;key&gt;_latest" table that DoComputations names as
        /// the alternate static table of the computed table.
        /// </summary>
        void AddStaticComputationTable(cF4SDHealthCardRawData healthCardRawData, KeyValuePair<string, cHealthCardComputationBase> computation)
        {
            try
            {
                List<object> latestValues = new List<object>();
                foreach (var val in computation.Value.Values)
                {
                    // Inputs without a table, a column or a matching entry are left out rather
                    // than passed as null, so the array given to Compute can be shorter than the
                    // computation's input list.
                    if (val != null && !string.IsNullOrEmpty(val.ValueTable) && !string.IsNullOrEmpty(val.ValueColumn))
                    {
                        var table = healthCardRawData.GetTableByName(val.ValueTable, false);
                        if (table != null && table.Columns.TryGetValue(val.ValueColumn, out var column))
                        {
                            // The first stored value of each input column is used as its latest
                            // value.
                            latestValues.Add(column.Values[0]);
                        }
                    }
                }
                // Compute runs once on these values, and the single result is stored in the
                // "default" column.
                object latest = computation.Value.Compute(latestValues.ToArray());

                var latestTable = new cF4SDHealthCardRawData.cHealthCardTable()
                {
                    Name = "Computation_" + computation.Key + "_latest",
                    IsStatic = true,
                    TableType = eDataHistoryTableType.Static,
                    StartingIndex = 0
                };
                latestTable.Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                {
                    ["default"] = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                    {
                        ColumnName = "default",
                        Values = new List<object>(1) { latest },
                    }
                };
                // The indexer assignment replaces any existing table with the same name.
                healthCardRawData.Tables[latestTable.Name] = latestTable;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Call this after the raw data tables are loaded. Every computation's result is stored in
        /// healthCardRawData.Tables under "Computation_&lt;key&gt;", with one "default" column.
        /// </summary>
        public void DoComputations(cF4SDHealthCardRawData healthCardRawData)
        {
            var MethodInfo = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(MethodInfo);

            try
            {
                // Each computation has its own try block, so a failure in one is logged and the
                // loop goes on with the next.
                foreach (var computation in cHealthCardPrerequisites.GetComputations(this))
                {
                    try
                    {
                        // Constant computations ignore their inputs: Compute(null) gives one value
                        // stored in a static table, and continue skips the alignment logic below.
                        if (computation.Value is cHealthCardComputationConstant computationConstant)
                        {
                            // create a simple static table
                            var values = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                            {
                                ColumnName = "default",
                                IsIncomplete = false,
                                Values = new List<object>() { computationConstant.Compute(null) }
                            };
                            var newTable = new cF4SDHealthCardRawData.cHealthCardTable()
                            {
                                Name = "Computation_" + computation.Key,
                                IsStatic = true,
                                TableType = eDataHistoryTableType.Static,
                                IsIncomplete = false,
                                StartingIndex = 0,
                                Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>() { ["default"] = values },
                            };
                            healthCardRawData.Tables[newTable.Name] = newTable;
                            continue;
                        }

                        // If none of the computation's input tables is found, nothing is written
                        // for this computation.
                        var tables = GetTablesRequiredForComputation(healthCardRawData, computation.Value);

                        // check if there is any valid table
                        if (tables.Any((pair) => pair.Item1 != null))
                        {
                            // get start and end index from the available tables
                            int topIndex = tables.Where((pair) => pair.Item1 != null).Max((pair) => pair.Item1.StartingIndex);
                            // History inputs are the non-static tables that were found and whose
                            // column has at least one value; only they limit the row count.
                            var historyTables = tables
                                .Where((pair) => pair.Item1 != null && !pair.Item1.IsStatic && pair.Item2?.Values?.Count > 0)
                                .ToArray();
                            // topIndex is the highest StartingIndex among the found tables.
                            // bottomIndex is the smallest (StartingIndex + Count) among the
                            // history inputs, minus topIndex, plus one. For table A starting at 0
                            // with 10 values and table B starting at 2 with 5 values, topIndex is
                            // 2 and bottomIndex is 7 - 2 + 1 = 6. When every found table is static
                            // the base is 1, so with topIndex 0 bottomIndex is 2.
                            int bottomIndex = (historyTables.Length > 0
                                ? historyTables.Min((pair) => pair.Item1.StartingIndex + pair.Item2.Values.Count)
                                : 1
                                )
                                - topIndex + 1;

                            // are there any non-static tables?
                            bool isStatic = tables.Where((pair) => pair.Item1 != null).All((pair) => pair.Item1.IsStatic);
                            // The result is static only if every found input table is static; a
                            // single history input makes it a History table.
                            eDataHistoryTableType tableType = isStatic ? eDataHistoryTableType.Static : eDataHistoryTableType.History;
                            // The result is marked incomplete if any found input table is
                            // incomplete.
                            bool isIncomplete = tables.Where((pair) => pair.Item1 != null).Any((pair) => pair.Item1.IsIncomplete);
                            // When any input has an alternate static table, the result gets a
                            // "_latest" companion built by AddStaticComputationTable.
                            bool hasStaticAlternative = tables.Where((pair) => pair.Item1 != null).Any((pair) => !string.IsNullOrEmpty(pair.Item1.AlternateStaticTable));

                            // collect input values
                            List<List<object>> inputValues = new List<List<object>>();
                            // inputValues holds one list per usable input, in the order of
                            // computation.Values.
                            for (int i = 0; i < tables.Length; ++i)
                            {
                                try
                                {
                                    var value = tables[i];

                                    // Inputs with a missing table or column are skipped, not
                                    // filled with nulls, so later inputs move down one position in
                                    // the arrays passed to Compute.
                                    if (value.Item1 == null || value.Item2 == null)
                                    {
                                        // OOPS! Something went wrong
                                        continue;
                                    }

                                    // The capacity comes from bottomIndex; a failure while
                                    // building one input is logged and only drops that input.
                                    List<object> values = new List<object>(bottomIndex);

                                    // is this a static table?
                                    if (value.Item1.IsStatic)
                                    {
                                        // A static input has one meaningful value, which is
                                        // repeated so that each of the bottomIndex rows gets it.
                                        object staticValue = value.Item2.Values[0];

                                        // duplicate value for every row
                                        values = new List<object> { staticValue };
                                        // The loop adds bottomIndex - 1 copies after the first,
                                        // giving bottomIndex values in total.
                                        for (int j = 0; j < bottomIndex - 1; ++j)
                                        {
                                            values.Add(staticValue);
                                        }
                                    }
                                    else
                                    {
                                        // skip values that are older than the oldest computed
                                        values = value.Item2.Values.Skip(topIndex - value.Item1.StartingIndex).ToList();
                                    }
                                    // History inputs are shifted so their position 0 matches the
                                    // global index topIndex. In the example above, A skips 2
                                    // values and keeps 8, and B skips 0 and keeps 5.
                                    inputValues.Add(values);
                                }
                                catch (Exception ex)
                                {
                                    cLogManager.LogException(ex);
                                }
                            }

                            // perform the computation itself
                            List<object> resultValues = new List<object>();
                            // Compute is called once per row. A row whose computation throws is
                            // logged and left out, so resultValues can be shorter than
                            // bottomIndex.
                            for (int i = 0; i < bottomIndex; ++i)
                            {
                                try
                                {
                                    object[] inputs = inputValues.Select((List<object> value) =>
                                    {
                                        // An input list shorter than the row index gives null for
                                        // that row; in the example, B supplies null for row 5.
                                        if (value.Count <= i)
                                            return null;
                                        return value[i];
                                    }).ToArray();
                                    // The inputs array always has one entry per collected input
                                    // list, with nulls where a list has run out.
                                    object result = computation.Value.Compute(inputs);

                                    resultValues.Add(result);
                                }
                                catch (Exception ex)
                                {
                                    cLogManager.LogException(ex);
                                }
                            }

                            // also create a normal table
                            var newTable = new cF4SDHealthCardRawData.cHealthCardTable()
                            {
                                Name = "Computation_" + computation.Key,
                                IsStatic = isStatic,
                                TableType = tableType,
                                IsIncomplete = isIncomplete,
                                StartingIndex = topIndex,
                                AlternateStaticTable = hasStaticAlternative ? "Computation_" + computation.Key + "_latest" : null
                            };
                            // The single "default" column holds the per-row results. Its position
                            // 0 corresponds to StartingIndex topIndex, matching the alignment of
                            // the inputs.
                            newTable.Columns = new Dictionary<string, cF4SDHealthCardRawData.cHealthCardTableColumn>()
                            {
                                ["default"] = new cF4SDHealthCardRawData.cHealthCardTableColumn()
                                {
                                    ColumnName = "default",
                                    Values = resultValues
                                }
                            };
                            // Replaces any earlier table with the same name in the raw data.
                            healthCardRawData.Tables[newTable.Name] = newTable;

                            // The "_latest" companion is written after the main table and computes
                            // from the first stored value of each input column.
                            if (hasStaticAlternative)
                            {
                                AddStaticComputationTable(healthCardRawData, computation);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here logs the exception and skips only this computation; any
                        // table already written for it stays in place.
                        cLogManager.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(MethodInfo);
            }
        }
    }
}
