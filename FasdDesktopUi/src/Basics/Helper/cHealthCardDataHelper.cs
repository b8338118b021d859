/*
 * Caches the health card raw tables fetched for the current identities and turns them into view
 * models for the compact and detailed pages. GetHealthCardRawDataAsync fetches only tables not yet
 * cached, merges them and runs the selected card's computations. If tables arrive incomplete, it
 * hands the rest to a background loop that polls by data set id and merges day ranges until
 * nothing is incomplete; that loop releases LoadingRawDataCriticalSection. RefreshLatestData later
 * re-polls every cached table and overwrites only the newest values. Page builders read columns
 * padded so that list index equals day offset, colour them against state thresholds, and use the
 * named parameter entries stored in the data provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using DormeTra.Enums;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Pages.DetailsPage.Models;
using FasdDesktopUi.Pages.SlimPage.Models;
using Microsoft.Win32;

namespace FasdDesktopUi.Basics.Helper
{
    /// <summary>
    /// Class to store the generated Healthcard-Data and to perform Operation on them. 
    /// It is also used to prepare all information to display on the client side.
    /// </summary>
    public class cHealthCardDataHelper
    {
        #region Properties
        /// <summary>
        /// The merged table set that every page builder reads from. GetHealthCardRawDataAsync
        /// assigns the result of Combine to this property, while RefreshLatestData and the
        /// background loading loop change the tables, their starting indices and their column value
        /// lists in place.
        /// </summary>
        public cF4SDHealthCardRawData HealthCardRawData { get; private set; } = new cF4SDHealthCardRawData();

        /// <summary>
        /// The currently selected healthcard for the current user, the current window displays.
        /// </summary>
        public cHealthCard SelectedHealthCard { get; private set; }

        /// <summary>
        /// The heading data containing the heading text as well as the online status of the selected agent, ticket or identity.
        /// </summary>
        public Dictionary<enumFasdInformationClass, cHeadingDataModel> HeadingData { get; private set; }

        /// <summary>
        /// Gets and sets the date of the cached healthcard raw data.
        /// </summary>
        public DateTime? LastDataRequest { get; set; } = null;

        /// <summary>
        /// Source of the identities, named parameter entries, stored relations and direct
        /// connection state used throughout. GetHealthCardRawDataAsync also writes the request
        /// identities back into it, so later refreshes, edits and menu checks work on the last
        /// requested identity set.
        /// </summary>
        private readonly cDataProviderBase dataProvider;

        /// <summary>
        /// Backing field for IsInEditMode; the property setter is the only place that changes it.
        /// </summary>
        private bool isInEditMode;
        public bool IsInEditMode {
            get => isInEditMode;
            set {
                isInEditMode = value;
                // Raised on every assignment, even when the value does not change. The event is
                // static, so subscribers hear every helper instance and must use the sender to
                // tell them apart.
                EditModeChanged?.Invoke(this, new BooleanEventArgs() { BooleanArg = value });
            }
        }      
        #endregion

        #region Events
        /// <summary>
        /// Raised after SelectedHealthCard.DoComputations has run on changed raw data, so handlers
        /// can rebuild page data from fully computed tables. Initial loading passes
        /// BooleanEventArgs with true; the other paths pass plain event args.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Raised once no non-computation table is left incomplete. It comes either directly from
        /// GetHealthCardRawDataAsync, from the background loading loop, or at the end of
        /// RefreshLatestData.
        /// </summary>
        public event EventHandler DataFullyLoaded;
        /// <summary>
        /// Raised only by RefreshLatestData, after its polling loop has finished and
        /// LastDataRequest has been stamped.
        /// </summary>
        public event EventHandler DataRefreshed;

        /// <summary>
        /// Shared across all instances because it is static; it carries the new edit mode flag in
        /// BooleanArg.
        /// </summary>
        public static event EventHandler<BooleanEventArgs> EditModeChanged; 
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the provider only; no data is loaded here. SelectedHealthCard must be set through
        /// TryGetHealthcard before any loading or page building method can produce data.
        /// </summary>
        public cHealthCardDataHelper(cDataProviderBase dataProvider)
        {
            this.dataProvider = dataProvider;
        } 
        #endregion

        /// <summary>
        /// Resets the Cache of the Healthcard Data.
        /// </summary>
        public void Reset() {
            try {
                // Clearing the cached heading models makes the next heading build start from an
                // empty dictionary instead of reusing stale entries and online flags.
                HeadingData = null;
                if (HealthCardRawData?.Tables?.Count > 0)
                {
                    // Takes the information class of every cached table, so passing them all on
                    // removes every cached table rather than a subset.
                    var updatedInformationClasses = HealthCardRawData.Tables.Values.Select(value => value.InformationClass).Distinct().ToList();

                    // The removal runs on the raw data of the helper exposed by the data provider,
                    // not directly on this instance's property.
                    RemoveTablesWithUpdatedIdentities(updatedInformationClasses);
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Removes HealthCard-Tables from the cache, with updated Identities.
        /// </summary>
        /// <param name="updatedInformationClasses">Information Class of updated identities.</param>
        public void RemoveTablesWithUpdatedIdentities(List<enumFasdInformationClass> updatedInformationClasses) {
            try {
                // An empty list means nothing changed, so the cache is left untouched.
                if (updatedInformationClasses.Count <= 0) return;
                if (dataProvider == null) return;

                // The matching keys are copied into an array first, because removing entries from
                // the dictionary while its own enumeration is still running would throw.
                var updatedTableKeys = dataProvider.HealthCardDataHelper.HealthCardRawData?.Tables?.Where(table => updatedInformationClasses.Contains(table.Value.InformationClass)).Select(table => table.Key).ToArray();
                foreach (var key in updatedTableKeys)
                    dataProvider.HealthCardDataHelper.HealthCardRawData?.Tables?.Remove(key);
               
                // Special case agnt infos are not neccessarily in the health card raw data, so make sure they are removed.
                dataProvider.HealthCardDataHelper.HealthCardRawData?.Tables?.Remove("agnt-user");
                // These two entries are removed by fixed key even when their information class was
                // not in the list, so agent tables are always fetched again after any identity
                // update.
                dataProvider.HealthCardDataHelper.HealthCardRawData?.Tables?.Remove("agnt-computer");
            } catch (Exception e) {
                cLogManager.LogException(e);
            }           
        }

        /// <summary>
        /// Checks if a healthcard is available based on a list of information classes.
        /// </summary>
        /// <param name="informationClasses">The informationclasses to check.</param>
        /// <returns>Returns true if there is a healthcard available with the specified information classes.</returns>
        public static bool HasAvailableHealthCard(List<enumFasdInformationClass> informationClasses) {
            try {
                // A null list counts as no match. An empty list, in contrast, matches the first
                // card that passes the role check, because the inner loop never runs.
                if (informationClasses == null) {
                    return false;
                }

                // The config may still be unloaded; every level is null-checked and then the
                // method simply answers false.
                var healthCards = cF4SDCockpitXmlConfig.Instance?.HealthCardConfig?.HealthCards?.Values;
                if (healthCards != null)
                {
                    // Cards are checked in the dictionary's enumeration order and the first card
                    // that qualifies ends the search. A card may hold more classes than requested;
                    // it only has to contain all of them.
                    foreach (cHealthCard healthCard in healthCards)
                    {
                        bool containsAllInformationClasses = true;
                        foreach (enumFasdInformationClass informationClass in informationClasses)
                        {
                            // Example: a request for User and Computer fails on a card that lists
                            // only Computer, because the User check turns the flag false and the
                            // loop breaks.
                            containsAllInformationClasses = containsAllInformationClasses && healthCard.InformationClasses.Any(healthCardInformationClass => healthCardInformationClass == informationClass);
                            if (!containsAllInformationClasses)
                            {
                                break;
                            }
                        }
                        // The role check runs only after the class test, so a card that matches on
                        // classes is still skipped for a cockpit user without one of its roles.
                        containsAllInformationClasses = containsAllInformationClasses && HasCockpitUserRequiredRoles(healthCard.RequiredRoles);
                        if (containsAllInformationClasses)
                        {
                            return true;
                        }
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Tries to set the SelectedHealthCard based on a list of information classes.
        /// </summary>
        /// <param name="informationClasses">The information classes of the healthcard to search for.</param>
        /// <returns>Returns true if a healthcard with the specified information classes was found.</returns>
        public bool TryGetHealthcard(List<enumFasdInformationClass> informationClasses)
        {
            try
            {
                if (informationClasses == null)
                {
                    return false;
                }

                // Uses the same first-match rule as HasAvailableHealthCard, so both methods agree
                // on which card a class list leads to. If the card dictionary is missing, the
                // exception is caught and false is returned.
                foreach (cHealthCard healthCard in cF4SDCockpitXmlConfig.Instance?.HealthCardConfig?.HealthCards.Values)
                {
                    bool containsAllInformationClasses = true;
                    foreach (enumFasdInformationClass informationClass in informationClasses)
                    {
                        containsAllInformationClasses = containsAllInformationClasses && healthCard.InformationClasses.Any(healthCardInformationClass => healthCardInformationClass == informationClass);
                        if (!containsAllInformationClasses)
                        {
                            break;
                        }
                    }
                    containsAllInformationClasses = containsAllInformationClasses && HasCockpitUserRequiredRoles(healthCard.RequiredRoles);
                    if (containsAllInformationClasses)
                    {
                        // Only a successful match changes SelectedHealthCard. A failed lookup
                        // keeps the card chosen earlier.
                        SelectedHealthCard = healthCard;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Triggers the FASD-Engine to actualize the agent or computer training data, based on the current configuration. 
        /// Currently there is no way to update user data withot actualizing the computer data.
        /// </summary>
        /// <returns>The status result of the performed actualization.</returns>
        private async Task<enumActualizeStatus> ActualizeData() {
            enumActualizeStatus output = enumActualizeStatus.Undefined;
            try {
                // Actualizing needs a computer identity; a user alone cannot be actualized, and
                // the status stays Undefined.
                if (!dataProvider.Identities.Any(identity => identity.Class == enumFasdInformationClass.Computer)) {
                    cLogManager.LogEntry("Coudldn't acutalize data. There was no information class of type computer found.", LogLevels.Error);
                    return output;
                }

                // The agent device id comes from the named parameter entries and has to parse as
                // an integer. Otherwise the method returns Undefined without calling the server.
                if (!dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out cNamedParameterEntryBase agentDeviceIdParameter) || !int.TryParse(agentDeviceIdParameter.GetValue(), out int agentDeviceId)) {
                    cLogManager.LogEntry("Coudldn't acutalize data. There was no valid AgentDeviceId found.", LogLevels.Error);
                    return output;
                }

                int? agentUserId = null;
                // The user id is optional. It is sent only when a user identity exists and its
                // parameter parses, so the server updates user data together with the computer.
                if (dataProvider.Identities.Any(identity => identity.Class == enumFasdInformationClass.User)
                    && dataProvider.NamedParameterEntries.TryGetValue("AgentUserId", out cNamedParameterEntryBase agentUserIdParameter)
                    && int.TryParse(agentUserIdParameter.GetValue(), out int agentUserIdTemp)) {
                    agentUserId = agentUserIdTemp;
                }

                System.Guid actualizeId = await cFasdCockpitCommunicationBase.Instance.ActualizeAgentData(agentDeviceId, agentUserId);
                // An empty id means the server did not start the job, so the method reports
                // ExternalCallFailed instead of polling.
                if (actualizeId == Guid.Empty) {
                    return enumActualizeStatus.ExternalCallFailed;
                }

                // Whether a user id was sent decides which information class is polled for status.
                // Example: with device 12 and user 7 the status is asked for User; with device 12
                // alone, for Computer.
                enumFasdInformationClass informationClass = agentUserId.HasValue ? enumFasdInformationClass.User : enumFasdInformationClass.Computer;

                int pollCount = 0;
                // Polls until the server returns a status other than Undefined. Trace: call 1 is
                // Undefined, so pollCount becomes 1 and the loop waits 500 ms. After the twentieth
                // Undefined answer the method returns at once, so it waits at most 19 delays,
                // about 9.5 seconds, plus call time.
                while (output == enumActualizeStatus.Undefined) {
                    output = await cFasdCockpitCommunicationBase.Instance.GetActualizeAgentDataStatus(actualizeId, informationClass);
                    if (output == enumActualizeStatus.Undefined) {
                        ++pollCount;
                        if(pollCount >= 20) {
                            return output;
                        }

                        await Task.Delay(500);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }

        /// <summary>
        /// Updates the latest table values of the cached healthcard data with the incoming healthcard data.
        /// Tables of type Static will be updated by taking the latest value of the new incoming healthcard data. Tables of type DateTime and Duration will be updated by simply replacing it. 
        /// </summary>
        /// <param name="newRawData">The resulting health card raw data of the getHealthcardData-Endpoint</param>
        private void UpdateLatestValues(cF4SDHealthCardRawData newRawData) {
            try {
                if (newRawData == null) {
                    return;
                }

                // Only tables present in both the incoming and the cached set are touched. New
                // tables are never added here, and the initial loading path remains the only one
                // that widens the cache.
                foreach (string key in newRawData.Tables.Keys) {
                    try {
                        // A table missing from the cache is ignored, so a refresh cannot bring
                        // tables back that Reset or identity updates removed.
                        if (!HealthCardRawData.Tables.TryGetValue(key, out cF4SDHealthCardRawData.cHealthCardTable cachedTable)) {
                            // Skip tables that are currently not chached
                            continue;
                        }

                        if (!newRawData.Tables.TryGetValue(key, out cF4SDHealthCardRawData.cHealthCardTable newTable)) {
                            // Skip tables that are not provided by the new incoming healthcard raw data.
                            continue;
                        }

                        // The loop runs over the cached columns, so columns that appear only in
                        // the new data are dropped.
                        foreach (KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTableColumn> column in cachedTable.Columns) {
                            try {
                                if (!newTable.Columns.TryGetValue(column.Key, out cF4SDHealthCardRawData.cHealthCardTableColumn newColumn)) {
                                    // Skip columns that are not provided by the new incoming healthcard raw data.
                                    continue;
                                }

                                // Dynamic tables hold one value per day, with index 0 as the
                                // newest day. Only that slot is overwritten, so older days already
                                // loaded are kept.
                                if (newTable.TableType != eDataHistoryTableType.StaticData) {
                                    if (newColumn.Values == null || newColumn.Values?.Count <= 0) {
                                        // Skip columns, whithout values.
                                        continue;
                                    }

                                    // Only replace latest day value if it is a dynamic table.
                                    if (column.Value?.Values == null || column.Value.Values.Count <= 0) {
                                        // Skip columns, whithout values.
                                        continue;
                                    }

                                    // Example: cached [5, 4, 3] and incoming [6] give [6, 4, 3].
                                    // Both lists must have at least one value, which the two
                                    // checks above ensure.
                                    column.Value.Values[0] = newColumn.Values[0];
                                } else {
                                    // Just replace the values entirely in static tables, as the values stands for themself only.
                                    column.Value.Values = newColumn.Values;
                                }
                            } catch (Exception e) {
                                cLogManager.LogException(e, LogLevels.Error);
                            }
                        }
                    } catch (Exception e) {
                        cLogManager.LogException(e, LogLevels.Error);
                    }
                }

                // Perform the computations and refrehs the content of the client window, based on the new healthcard raw data.
                SelectedHealthCard.DoComputations(HealthCardRawData);
                cLogManager.LogEntry("DataChanged - Update Latest Values finished.");
                // DoComputations runs first so that listeners rebuilding page data see derived
                // values computed from the updated raw tables.
                DataChanged?.Invoke(this, EventArgs.Empty);
            } catch (Exception e) {
                cLogManager.LogException(e);
            }
        }

        /// <summary>
        /// Requests all cached values in their recentmost forms.
        /// Will refresh the client window if any values where updated during the update request.
        /// </summary>
        public async Task RefreshLatestData() {
            // The method object is kept so that the begin and end log entries name this method.
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try {
                try {
                    // Actualizing only happens over a direct connection. A server timeout is
                    // logged but does not stop the refresh, which then returns whatever the server
                    // already has.
                    if (dataProvider.DirectConnectionHelper.IsDirectConnectionActive) {
                        enumActualizeStatus result = await ActualizeData();
                        if (result == enumActualizeStatus.ExternalCallFailed) {
                            cLogManager.LogEntry("Failed to actualize data, due to server timeout.", LogLevels.Error);
                        }
                    }

                    // Every cached table except those whose key starts with "Computation_" is
                    // requested again, the same exclusion used by the other loading and
                    // completeness checks in this class. An empty cache skips the whole request.
                    List<string> requiredTables = HealthCardRawData.Tables.Keys.Where(tableKey => !tableKey.StartsWith("Computation_")).ToList();
                    if (requiredTables != null && requiredTables.Count > 0) {
                        // MaxAge falls back to 14 when no search result age is configured.
                        cF4sdHealthCardRawDataRequest healthCardRawDataRequest = new cF4sdHealthCardRawDataRequest() {
                            Identities = dataProvider.Identities,
                            Tables = requiredTables,
                            MaxAge = cF4SDCockpitXmlConfig.Instance?.HealthCardConfig?.SearchResultAge ?? 14
                        };

                        // Waits until no initial load or background completion holds the section,
                        // so refreshed values cannot be merged while another path is changing the
                        // same tables.
                        await LoadingRawDataCriticalSection.EnterAsync();
                        try {
                            // Get the first healthcard raw data set updtate
                            cF4SDHealthCardRawData cF4sdHealthCardRawData = await cFasdCockpitCommunicationBase.Instance.GetHealthCardData(healthCardRawDataRequest);                                
                            // The first answer may already hold some complete tables; they are
                            // applied right away. The result's Id is then used to poll for the
                            // rest.
                            UpdateLatestValues(cF4sdHealthCardRawData);

                            bool IsDataIncomplete = false;
                            // Keeps asking for the same data set by id until no returned table is
                            // marked incomplete. A null answer stops the loop, because neither the
                            // follow-up call nor the incomplete check runs.
                            do {
                                IsDataIncomplete = false;
                                if (cF4sdHealthCardRawData != null) {
                                    // Each poll result goes through UpdateLatestValues, so every
                                    // round refreshes the newest values and raises DataChanged.
                                    cF4sdHealthCardRawData = await cFasdCockpitCommunicationBase.Instance.GetHealthCardData(cF4sdHealthCardRawData.Id);
                                    UpdateLatestValues(cF4sdHealthCardRawData);
                                }

                                if (cF4sdHealthCardRawData?.Tables?.Count > 0 && cF4sdHealthCardRawData.Tables.Values.Any(table => table.IsIncomplete)) {
                                    IsDataIncomplete = true;
                                }
                            } while (IsDataIncomplete);

                            // Stamped only after the polling loop ends, so the time marks when the
                            // refresh finished rather than when it started.
                            LastDataRequest = DateTime.Now;
                            DataRefreshed?.Invoke(this, EventArgs.Empty);

                            DataFullyLoaded?.Invoke(this, EventArgs.Empty);
                        } catch (Exception e) {
                            cLogManager.LogException(e);
                        }

                        // Releases the section entered above. Exceptions from the request block
                        // are caught first, so this line is reached after a failed request too.
                        LoadingRawDataCriticalSection.Leave();
                    }
                } catch (Exception e) {
                    cLogManager.LogException(e);
                }
            } finally {
                cLogManager.LogMethodEnd(CM);
            }
        }

        /// <summary>
        /// Checks the updated table for changes.
        /// </summary>
        /// <param name="table">Current cached table.</param>
        /// <param name="updatedHealthCardRawData">Updated HeathCard raw data.</param>
        /// <returns>Returns true if the table was updated.</returns>
        private bool CheckUpdatedTable(KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTable> table, cF4SDHealthCardRawData updatedHealthCardRawData) {
            // A table missing from the update counts as not updated, which also covers a null
            // update or null table set.
            if(updatedHealthCardRawData?.Tables?.ContainsKey(table.Key) != true) {
                return false;
            }
            // The decision is left to WasTableUpdated, which compares completeness, starting index
            // and value counts.
            return WasTableUpdated(table.Value, updatedHealthCardRawData.Tables[table.Key]);
        }

        /// <summary>
        /// Task which requests complete healthcard tables. 
        /// It requests a complete table, replaces the incomplete one, with the complete one and calls for next incomplete table.
        /// </summary>
        /// <returns></returns>
        private async Task ContinueHealthCardDataLoading() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try {
                // Starts as true so that at least one request runs. After that, the completeness
                // of the merged cache decides whether another round follows.
                bool IsDataIncomplete = true;
                do {
                    try {
                        // Asks for the data set by the id of the cached raw data, so the server
                        // returns the remaining parts of the same request rather than a new one.
                        cF4SDHealthCardRawData updatedHealthCardRawData = await cFasdCockpitCommunicationBase.Instance.GetHealthCardData(HealthCardRawData.Id);

                        // The lock on the cached object keeps the merge from overlapping with the
                        // computation step in GetHealthCardRawDataAsync, which locks the same
                        // object.
                        lock (HealthCardRawData) {
                            // The incomplete tables are snapshotted before merging, so a table
                            // that becomes complete during this round is still compared and
                            // merged.
                            Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable> incompleteTabels = HealthCardRawData.Tables.Where(table => (table.Value.IsIncomplete && !table.Key.StartsWith("Computation_"))).ToDictionary(table => table.Key, table => table.Value);
                            // A null answer ends the loop for good. Every incomplete table and
                            // column is marked complete so that the computations and loading flags
                            // treat the partial data as final.
                            if (updatedHealthCardRawData == null) {
                                cLogManager.LogEntry("Couldn't recieve complete healthcard raw data.", LogLevels.Error);
                                // In offline-mode there is no complete dataset, so just acknowledge all incomplete businessobjects and do the computation
                                foreach (KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTable> item in HealthCardRawData.Tables.Where(table => table.Value.IsIncomplete)) {
                                    foreach (cF4SDHealthCardRawData.cHealthCardTableColumn column in item.Value.Columns.Values.Where(column => column.IsIncomplete)) {
                                        column.IsIncomplete = false;
                                    }
                                    item.Value.IsIncomplete = false;
                                }
                                // The computations run on the partial data that is now marked
                                // final, and DataChanged lets the pages drop their loading
                                // indicators.
                                SelectedHealthCard.DoComputations(HealthCardRawData);

                                cLogManager.LogEntry("DataChanged - Couldn't complete healthcard raw data.");
                                DataChanged?.Invoke(this, EventArgs.Empty);
                                // Leaving the loop here still reaches DataFullyLoaded below and
                                // the finally block, so the critical section is released in
                                // offline mode too.
                                break;
                            }

                            // Only tables that were incomplete before and actually changed
                            // according to CheckUpdatedTable are merged. Unchanged tables are
                            // skipped to avoid needless work.
                            Dictionary<string, cF4SDHealthCardRawData.cHealthCardTable> updatedTables = incompleteTabels.Where(table => CheckUpdatedTable(table, updatedHealthCardRawData)).ToDictionary(table => table.Key, table => table.Value);

                            foreach (KeyValuePair<string, cF4SDHealthCardRawData.cHealthCardTable> table in updatedTables) {
                                cF4SDHealthCardRawData.cHealthCardTable updateTable = updatedHealthCardRawData.Tables[table.Key];
                                cF4SDHealthCardRawData.cHealthCardTable cachedTable = HealthCardRawData.Tables[table.Key];

                                // Runs over the update's columns, so a column the server adds to a
                                // table is created empty in the cache before values are merged
                                // into it.
                                foreach (string columnKey in updateTable.Columns.Keys) {
                                    if (!cachedTable.Columns.ContainsKey(columnKey)) {
                                        cachedTable.Columns[columnKey] = new cF4SDHealthCardRawData.cHealthCardTableColumn();
                                    }

                                    int cachedValueCountTemp = cachedTable.Columns[columnKey].Values.Count;
                                    // The buffer is indexed by absolute day so that both sets can
                                    // be placed at their real offsets. Example: cached start 0
                                    // with 3 values and update start 3 with 4 values give a length
                                    // of max(0 + 3, 3 + 4) = 7.
                                    object[] cachedValuesTemp = new object[Math.Max(cachedTable.StartingIndex + cachedValueCountTemp, updateTable.StartingIndex + updateTable.Columns[columnKey].Values.Count)];

                                    // Add cached Values
                                    for (int i = cachedTable.StartingIndex; i < cachedTable.StartingIndex + cachedValueCountTemp; i++) {
                                        // Cached values are written first, at their absolute
                                        // positions, so overlapping days are later overwritten by
                                        // the update.
                                        cachedValuesTemp[i] = cachedTable.Columns[columnKey].Values[i - cachedTable.StartingIndex];
                                    }

                                    // Add new values
                                    for (int i = updateTable.StartingIndex; i < updateTable.StartingIndex + updateTable.Columns[columnKey].Values.Count; i++) {
                                        // Update values win on overlap. Example: cached start 0
                                        // [a, b, c] and update start 2 [C, d] give [a, b, C, d].
                                        cachedValuesTemp[i] = updateTable.Columns[columnKey].Values[i - updateTable.StartingIndex];
                                    }

                                    int newStartingIndex = Math.Min(cachedTable.StartingIndex, updateTable.StartingIndex);
                                    // Slots before the smaller start stay null and are cut off.
                                    // Example: cached start 2 with 2 values and update start 2
                                    // with 3 values give a buffer of 5, a new start of 2, and the
                                    // last 3 slots are kept.
                                    cachedTable.Columns[columnKey].Values = cachedValuesTemp.Skip(newStartingIndex).ToList();
                                    // Completeness flags are copied from the update for each
                                    // column, and the table flag after each column as well, so the
                                    // server's final state replaces the cached one.
                                    cachedTable.Columns[columnKey].IsIncomplete = updateTable.Columns[columnKey].IsIncomplete;

                                    cachedTable.StartingIndex = newStartingIndex;
                                    cachedTable.IsIncomplete = updateTable.IsIncomplete;
                                }
                                HealthCardRawData.Tables[table.Key] = cachedTable;
                            }

                            // Computation tables are ignored because they are never requested;
                            // only server-delivered tables keep the loop running.
                            IsDataIncomplete = HealthCardRawData.Tables.Where(table => !table.Key.StartsWith("Computation_")).Any(table => table.Value.IsIncomplete);

                            // Computation and notification happen once per round, and only when
                            // something merged, so polls that bring nothing new cause no redraw.
                            if (updatedTables?.Count > 0) {
                                SelectedHealthCard.DoComputations(HealthCardRawData);
                                cLogManager.LogEntry($"DataChanged - {updatedTables.Count} Tables where updated with last GetHealthcardData-Request.");
                                DataChanged?.Invoke(this, EventArgs.Empty);
                            }
                        }
                    } catch (Exception e) {
                        cLogManager.LogException(e);
                    }

                } while (IsDataIncomplete);

                // Raised after the loop ends, whether the data completed normally or the offline
                // branch forced it complete. An exception thrown outside the inner catch skips
                // this event.
                DataFullyLoaded?.Invoke(this, new EventArgs());
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                // This task owns the section that GetHealthCardRawDataAsync entered and left held
                // when it started this task. Releasing it here lets waiting refreshes and loads
                // continue, even after an exception.
                LoadingRawDataCriticalSection.Leave();
                cLogManager.LogMethodEnd(CM);
            }
        }

        /// <summary>
        /// Requests the latest relevant data for the selected healthcard's configuration.
        /// </summary>
        /// <param name="requestData">The complete request Payload.</param>
        /// <returns></returns>
        public async Task<bool> GetHealthCardRawDataAsync(cF4sdHealthCardRawDataRequest requestData) {
            MethodBase CM = MethodBase.GetCurrentMethod();
            // Starts as true so that the finally block does not release a section that was never
            // entered, for example when no card is selected or an exception occurs before
            // EnterAsync.
            bool IsDataIncomplete = true;
            cLogManager.LogMethodBegin(CM);
            try {
                if (SelectedHealthCard == null) {
                    cLogManager.LogEntry("No valid healthcard was found.");
                    return false;
                }

                // The request identities become the provider's identities, which later refreshes,
                // edits and quick action checks all read.
                dataProvider.Identities = requestData.Identities;
                List<string> requiredTables = requestData.Tables;

                HealthCardRawData.RemoveEmptyTables();

                // Filter out allready cached HealthCardRawData-tables
                List<string> requiredTablesOptimized = requiredTables.Where(value => (!HealthCardRawData.Tables.ContainsKey(value) && !value.StartsWith("Computation_"))).ToList();

                // Shows the wait cursor for the whole load. The finally block resets it on every
                // path, including early returns.
                Mouse.OverrideCursor = Cursors.Wait;

                cF4SDHealthCardRawData newHealthCardRawData = null;

                // From here the section is held. It is released by the finally block when loading
                // completes here, or by the background task once that task is started.
                await LoadingRawDataCriticalSection.EnterAsync();
                // Setting false now marks that the section is held and must be released in
                // finally, unless the data later turns out incomplete.
                IsDataIncomplete = false;
                // Just load the differing rawTables.
                if (requiredTablesOptimized?.Count > 0) {
                    // The caller's request object is changed in place so that only the missing
                    // tables are sent.
                    requestData.Tables = requiredTablesOptimized;
                    newHealthCardRawData = await cFasdCockpitCommunicationBase.Instance.GetHealthCardData(requestData);

                    // A failed request returns false. Since IsDataIncomplete is false at this
                    // point, the finally block still releases the section and resets the cursor.
                    if (newHealthCardRawData == null) {
                        return false;
                    }
                }

                //Combine the new raw table set with the older ones.
                if (newHealthCardRawData != null) {
                    // When every table was already cached, no request is made and the cache stays
                    // as it is. The computations below still run on it.
                    HealthCardRawData = HealthCardRawData.Combine(newHealthCardRawData);
                }
                // Named parameters are registered before computing, so values that refer to named
                // parameters can resolve against the newly merged tables.
                UpdateNamedParameterEntries();

                // Incompleteness is judged on the merged cache, so a table left incomplete by an
                // earlier load also starts background loading.
                IsDataIncomplete = HealthCardRawData.Tables.Where(table => !table.Key.StartsWith("Computation_")).ToList().Any(table => table.Value.IsIncomplete);
                if (IsDataIncomplete) {
                    // The background task is not awaited. It keeps polling, and this method
                    // returns right after the first computation so that the page can show partial
                    // data.
                    Task.Run(ContinueHealthCardDataLoading);
                }

                // Perform complete computation on the complete merged healthcard rawdata.
                lock (HealthCardRawData) {
                    // Locking the same object as the background loop keeps the first computation
                    // from overlapping with a merge already running on that thread.
                    SelectedHealthCard.DoComputations(HealthCardRawData);
                }

                cLogManager.LogEntry("DataChanged - Finished getting Healthcard rawdata.");
                // BooleanArg true marks this notification as coming from the initial load, unlike
                // the plain event args used by the refresh and background paths.
                DataChanged?.Invoke(this, new BooleanEventArgs { BooleanArg = true });

                // Called a second time after computation. Entries that already exist are kept, so
                // this only adds parameters that were missing earlier.
                UpdateNamedParameterEntries();

                // When the data is incomplete, DataFullyLoaded comes later from the background
                // task instead.
                if (!IsDataIncomplete) {
                    DataFullyLoaded?.Invoke(this, new EventArgs());
                }

                return true;
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                // Releases the section only when no background task took it over.
                if (!IsDataIncomplete) {
                    LoadingRawDataCriticalSection.Leave();
                }
                Mouse.OverrideCursor = null;
                cLogManager.LogMethodEnd(CM);
            }
            return false; 
        }

        #region Helper methods

        /// <summary>
        /// Checks if a cUser has any of the required roles in order to view this content.
        /// </summary>
        /// <param name="requiredRoles">The roles to be checked</param>
        /// <returns>Returns true if there are no required roles or at least one of them is matched with the roles of cockpit user.</returns>
        private static bool HasCockpitUserRequiredRoles(List<string> requiredRoles) {
            try {
                // No required roles means the content is open to every cockpit user.
                if (requiredRoles == null || requiredRoles.Count == 0) {
                    return true;
                }

                List<string> userRoles = null;
                // Only the reference to the role list is read under the cockpit user info lock.
                // The membership checks below run outside the lock on that list.
                lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock) { userRoles = cFasdCockpitCommunicationBase.CockpitUserInfo?.Roles; }
                // A user without roles is refused whenever roles are required.
                if (userRoles == null || userRoles.Count == 0) {
                    return false;
                }

                foreach (string requiredRole in requiredRoles) {
                    // One match is enough and the comparison ignores case. Example: required
                    // "Admin" matches a user role "admin".
                    if (userRoles.Contains(requiredRole, StringComparer.InvariantCultureIgnoreCase)) {
                        return true;
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Gets the values of a healthCardTableColumn and fills them based on their startindex.
        /// </summary>
        /// <param name="startingIndex">From start the values are not guaranteed to start on their own and have to be shifted by the startindex to be alligned with the dates.</param>
        /// <param name="healthCardColumn">The healthCardColumn to get the values from.</param>
        private List<object> GetValuesOfHealthCardTableColumn(int startingIndex, cF4SDHealthCardRawData.cHealthCardTableColumn healthCardColumn) {
            List<object> values = new List<object>();

            try {
                // Start with empty entries until the startingIndex to shift the values to the right time-window
                for (int i = 0; i < startingIndex; ++i) {
                    values.Add(null);
                }

                // The padding makes list index equal day offset. Example: starting index 2 and
                // stored values [a, b] give [null, null, a, b], so index 2 is a.
                values.AddRange(healthCardColumn.Values);
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return values;
        }

        /// <summary>
        /// Gets the state values (from rawdata) of a state definition.
        /// </summary>
        /// <param name="DatabaseInfo">The destination this value resides in.</param>
        /// <param name="isStatic">If true, the value belongs to a static table otherwise it belongs to a dynamic table.</param>
        /// <returns>Returns the state values.</returns>
        private List<object> GetStateValues(cValueAddress DatabaseInfo, bool isStatic) {
            List<object> values = new List<object>();
            try {
                if (DatabaseInfo != null) {
                    // GetTableByName receives isStatic to choose between static and dynamic
                    // tables. A missing table or column gives an empty list, never null.
                    cF4SDHealthCardRawData.cHealthCardTable healthCardTable = HealthCardRawData.GetTableByName(DatabaseInfo.ValueTable, isStatic);
                    if (healthCardTable != null && healthCardTable.Columns.TryGetValue(DatabaseInfo.ValueColumn, out cF4SDHealthCardRawData.cHealthCardTableColumn healthCardColumn)) {
                        int startingIndex = healthCardTable.StartingIndex;
                        values = GetValuesOfHealthCardTableColumn(startingIndex, healthCardColumn);

                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return values;
        }

        /// <summary>
        /// Gets the State Value of a StateDefinition (from the rawdata) based on index.
        /// </summary>
        /// <param name="DatabaseInfo">The destination the value resides in.</param>
        /// <param name="index">The index of the value.</param>
        /// <param name="isStatic">If true, the value belongs a table with one colun otherwise it belongs to a table with multiple columns.</param>
        /// <returns>Returns the value at specified index.</returns>
        private object GetStateValueAt(cValueAddress DatabaseInfo, int index, bool isStatic) {
            List<object> values = GetStateValues(DatabaseInfo, isStatic);
            // An index past the end, including any index on an empty list, yields null. Callers
            // treat null as no value.
            if (values.Count <= index) {
                return null;
            }

            return values[index];
        }

        /// <summary>
        /// Gets the highlightcolor of a state defintion with a raw value.
        /// </summary>
        /// <param name="value">The raw value of the state definition.</param>
        /// <param name="stateDefinition">The corresponding state definition.</param>
        /// <param name="referenceDays">The index of the column (rel. to when).</param>
        private enumHighlightColor GetHighlightColor(object value, cHealthCardStateBase stateDefinition, int referenceDays = 0)
            => GetHighlightColor(new cStateThresholdValues {
                Value = value,
                StateDefinition = stateDefinition,
                ReferenceDays = referenceDays
            });

        /// <summary>
        /// Gets the highlightcolor of a state defintion with a raw value.
        /// </summary>
        /// <param name="thresholdValues">The raw value, the corresponding state definition and the index of the column (rel. to when).</param>
        private enumHighlightColor GetHighlightColor(cStateThresholdValues thresholdValues) {
            // none is the result for null values, unknown state kinds and values that cannot be
            // converted.
            enumHighlightColor highlightResult = enumHighlightColor.none;

            try {
                if (thresholdValues.Value == null) {
                    return highlightResult;
                }

                // Level thresholds are compared as doubles; a value that cannot be converted to a
                // double leaves the result as none.
                if (thresholdValues.StateDefinition is cHealthCardStateLevel levelStateDefinition) {
                    if (cF4SDHealthCardRawData.GetDouble(thresholdValues.Value) is double getDoubleResult) {
                        // With direction up, bigger is worse. Example: Warning 70, Error 90: 95
                        // gives red, 85 orange, 40 green when the state is not transparent and
                        // none otherwise. With direction down the checks flip, so 5 with Error 10
                        // and Warning 20 gives red.
                        highlightResult = levelStateDefinition.IsDirectionUp ?
                            getDoubleResult >= levelStateDefinition.Error
                            ? enumHighlightColor.red
                            : getDoubleResult >= levelStateDefinition.Warning
                            ? enumHighlightColor.orange
                            : thresholdValues.StateDefinition.IsNotTransparent
                            ? enumHighlightColor.green
                            : enumHighlightColor.none
                            : getDoubleResult <= levelStateDefinition.Error
                            ? enumHighlightColor.red
                            : getDoubleResult <= levelStateDefinition.Warning
                            ? enumHighlightColor.orange
                            : thresholdValues.StateDefinition.IsNotTransparent
                            ? enumHighlightColor.green
                            : enumHighlightColor.none;
                    }
                } else if (thresholdValues.StateDefinition is cHealthCardStateVersion versionStateDefinition) {
                    Version getVersionResult = cF4SDHealthCardRawData.GetVersion(thresholdValues.Value);
                    if (getVersionResult != null) {
                        // Versions are compared part by part with Version's operators. Example:
                        // direction down, Error 1.2 and Warning 2.0: 1.5 is above 1.2 but at most
                        // 2.0, so it gives orange.
                        highlightResult = versionStateDefinition.IsDirectionUp ?
                            getVersionResult >= versionStateDefinition.Error
                            ? enumHighlightColor.red
                            : getVersionResult >= versionStateDefinition.Warning
                            ? enumHighlightColor.orange
                            : thresholdValues.StateDefinition.IsNotTransparent
                            ? enumHighlightColor.green
                            : enumHighlightColor.none
                            : getVersionResult <= versionStateDefinition.Error
                            ? enumHighlightColor.red
                            : getVersionResult <= versionStateDefinition.Warning
                            ? enumHighlightColor.orange
                            : thresholdValues.StateDefinition.IsNotTransparent
                            ? enumHighlightColor.green
                            : enumHighlightColor.none;
                    }
                } else if (thresholdValues.StateDefinition is cHealthCardStateDateTime dateTimeStateDefinition) {
                    if (cF4SDHealthCardRawData.GetDateTime(thresholdValues.Value) is DateTime getDateTimeResult) {
                        // Age in whole hours, measured from the moment the column stands for, in
                        // UTC. Example: a value taken 53 hours ago in column 1 gives floor(53 -
                        // 24) = 29 hours; with WarningHours 24 and ErrorHours 48, direction up
                        // gives orange.
                        double hours = Math.Floor((DateTime.UtcNow.AddDays(-thresholdValues.ReferenceDays) - getDateTimeResult).TotalHours);

                        highlightResult = dateTimeStateDefinition.IsDirectionUp ?
                            hours >= dateTimeStateDefinition.ErrorHours
                            ? enumHighlightColor.red
                            : hours >= dateTimeStateDefinition.WarningHours
                            ? enumHighlightColor.orange
                            : thresholdValues.StateDefinition.IsNotTransparent
                            ? enumHighlightColor.green
                            : enumHighlightColor.none
                            : hours <= dateTimeStateDefinition.ErrorHours
                            ? enumHighlightColor.red
                            : hours <= dateTimeStateDefinition.WarningHours
                            ? enumHighlightColor.orange
                            : thresholdValues.StateDefinition.IsNotTransparent
                            ? enumHighlightColor.green
                            : enumHighlightColor.none;
                    }
                } else if (thresholdValues.StateDefinition is cHealthCardStateInfo) {
                    // Info states never carry a warning level; they show blue only when not
                    // transparent.
                    highlightResult = (thresholdValues.StateDefinition.IsNotTransparent ? enumHighlightColor.blue : enumHighlightColor.none);
                } else if (thresholdValues.StateDefinition is cHealthCardStateTranslation translationStateDefinition) {
                    ITranslatorObject translator = cF4SDHealthCardConfig.GetTranslationsWithName(translationStateDefinition, translationStateDefinition.Translation);
                    if (translator is cHealthCardTranslator recommendationTranslator) {
                        // With no matching entry, the default translation's level applies, or Info
                        // when there is no default translation.
                        enumHealthCardStateLevel stateLevel = recommendationTranslator.DefaultTranslation?.StateLevel ?? enumHealthCardStateLevel.Info;

                        foreach (cHealthCardTranslator.cEntry translation in recommendationTranslator.Translations) {
                            // The raw value's string form is compared with each entry while
                            // ignoring case. The loop does not stop, so the last matching entry
                            // wins when several match.
                            if (translation.Values.Any(translationValue => thresholdValues.Value.ToString().Equals(translationValue, StringComparison.InvariantCultureIgnoreCase))) {
                                stateLevel = translation.StateLevel;
                            }
                        }

                        // Warning and Error always colour. Ok and Info colour only when the state
                        // is not transparent, and None never does.
                        switch (stateLevel) {
                            case enumHealthCardStateLevel.None:
                                highlightResult = enumHighlightColor.none;
                                break;
                            case enumHealthCardStateLevel.Ok:
                                highlightResult = (thresholdValues.StateDefinition.IsNotTransparent ? enumHighlightColor.green : enumHighlightColor.none);
                                break;
                            case enumHealthCardStateLevel.Warning:
                                highlightResult = enumHighlightColor.orange;
                                break;
                            case enumHealthCardStateLevel.Error:
                                highlightResult = enumHighlightColor.red;
                                break;
                            case enumHealthCardStateLevel.Info:
                                highlightResult = (thresholdValues.StateDefinition.IsNotTransparent ? enumHighlightColor.blue : enumHighlightColor.none);
                                break;
                        }
                    }
                } else if (thresholdValues.StateDefinition is cHealthCardStateRefLink refLinkStateDefiniton) {
                    // A reference link has no thresholds of its own. The same value and day are
                    // coloured with the referenced state's rules, and an unresolved reference
                    // stays none.
                    if (cHealthCardPrerequisites.GetReferencableStates(SelectedHealthCard).TryGetValue(refLinkStateDefiniton.Reference, out cHealthCardStateBase refStateDefinition)) {
                        highlightResult = GetHighlightColor(thresholdValues.Value, refStateDefinition, thresholdValues.ReferenceDays);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return highlightResult;
        }

        /// <summary>
        /// Gets the most highlighted Highlightcolor from a list of states and a column index.
        /// </summary>
        /// <param name="stateDefinitions">The statedefinitions, which will be checked for the most highlighted value.</param>
        /// <param name="isStatic">Defines if the tables containing they value are static or dynamic. Asume a healtcard knows best...</param>
        /// <param name="dayIndex">The index of the column wich the value was calculated with.</param>
        /// <returns>Returns the highlightcolor, colored the most.</returns>
        private enumHighlightColor GetSummaryStatusColor(List<cHealthCardStateBase> stateDefinitions, bool isStatic, int dayIndex = 0) {
            enumHighlightColor summaryStatus = enumHighlightColor.none;
            try {
                foreach (cHealthCardStateBase state in stateDefinitions) {
                    // Calculate the highlightcolor from states
                    enumHighlightColor highlightState = enumHighlightColor.none;
                    // The value is read for every state, aggregations included, because the green
                    // fallback below depends on whether the state itself has data.
                    object stateValue = GetStateValueAt(state.DatabaseInfo, dayIndex, isStatic);
                    if (state is cHealthCardStateAggregation aggregationState) {
                        // Aggregations take the worst colour of their child states for the same
                        // day, at any depth.
                        highlightState = GetSummaryStatusColor(aggregationState.States, isStatic, dayIndex);
                    } else {
                        highlightState = GetHighlightColor(stateValue, state, dayIndex);
                    }

                    // Any state that has a value but no highlight counts as green, so the summary
                    // marks data as present even when no state is transparent.
                    if (highlightState == enumHighlightColor.none && stateValue != null) {
                        highlightState = enumHighlightColor.green;
                    }

                    // The numerically greatest enum value wins, so the declared order of the
                    // highlight colours decides which one dominates the summary.
                    summaryStatus = (enumHighlightColor)Math.Max((int)highlightState, (int)summaryStatus);
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return summaryStatus;
        }

        /// <summary>
        /// Gets the action-type based on existing registry entries, files or named parameters defined in the quickaction config.
        /// </summary>
        /// <param name="quickAction">the quick action config object.</param>
        /// <returns>Returns an enumActionDisplayType stating the current availability.</returns>
        private enumActionDisplayType GetActionDisplayType(cFasdQuickAction quickAction) {
            try {
                // Hidden actions return before any checks, so their parameter, file and registry
                // conditions are never evaluated.
                if (quickAction.Hidden) {
                    return enumActionDisplayType.hidden;
                }

                // If there is a check for a Named Parameter, validate them
                // Only disable it for a missing value, but keep the position.
                if (!string.IsNullOrWhiteSpace(quickAction.CheckNamedParameter)) {
                    // A missing or blank named parameter disables the action but keeps it listed.
                    if (!dataProvider.NamedParameterEntries.TryGetValue(quickAction.CheckNamedParameter, out cNamedParameterEntryBase namedParameterEntry)) {
                        return enumActionDisplayType.disabled;
                    }

                    if (string.IsNullOrWhiteSpace(namedParameterEntry.GetValue())) {
                        return enumActionDisplayType.disabled;
                    }
                }

                // If there is a check for a file path, validate that file if it exists
                if (!string.IsNullOrWhiteSpace(quickAction.CheckFilePath)) {
                    string filePath = quickAction.CheckFilePath;
                    // Tokens named after SpecialFolder members are replaced first. Example:
                    // "%Desktop%\tool.exe" becomes the user's desktop path followed by
                    // "\tool.exe".
                    foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)).Cast<Environment.SpecialFolder>()) {
                        string folderToken = "%" + folder.ToString() + "%";
                        string folderPath = Environment.GetFolderPath(folder);
                        filePath = filePath.Replace(folderToken, folderPath);
                    }

                    // Any remaining "%NAME%" tokens are then expanded from the process
                    // environment, and the final path must point to an existing file.
                    filePath = Environment.ExpandEnvironmentVariables(filePath);

                    if (!System.IO.File.Exists(filePath)) {
                        return enumActionDisplayType.disabled;
                    }
                }

                // If there is a check for a Registry-Entry, validate it.
                if (!string.IsNullOrWhiteSpace(quickAction.CheckRegistryEntry)) {
                    string entryName = quickAction.CheckRegistryEntry;
                    // The first path segment picks the hive. Example: "HKLM\Software\Vendor"
                    // splits to "HKLM", the Replace removes that text, and Remove drops the
                    // leading backslash, leaving "Software\Vendor".
                    string subKeyIdentifier = entryName.Split('\\')[0];
                    entryName = entryName.Replace(subKeyIdentifier, "").Remove(0, 1);

                    // Only the presence of the subkey is tested, not a value inside it. A hive
                    // written in any other way disables the action.
                    switch (subKeyIdentifier) {
                        case "HKEY_LOCAL_MACHINE":
                        case "HKLM":
                            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(entryName)) {
                                if (registryKey == null) {
                                    return enumActionDisplayType.disabled;
                                }
                            }
                            break;
                        case "HKEY_CURRENT_USER":
                        case "HKCU":
                            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(entryName)) {
                                if (registryKey == null) {
                                    return enumActionDisplayType.disabled;
                                }
                            }
                            break;
                        default:
                            return enumActionDisplayType.disabled;
                    }

                }

                // Reached only when every configured check passed. Actions with no checks are
                // always enabled.
                return enumActionDisplayType.enabled;
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            // An exception during any check, such as a malformed registry path, also leaves the
            // action disabled.
            return enumActionDisplayType.disabled;
        }

        /// <summary>
        /// Checks if two HealtCardTables are differing in their startindex and their values count.
        /// </summary>
        /// <param name="oldTable">The old table.</param>
        /// <param name="newTable">The newer table.</param>
        /// <returns>Returns true if the tables are differing.</returns>
        private bool WasTableUpdated(cF4SDHealthCardRawData.cHealthCardTable oldTable, cF4SDHealthCardRawData.cHealthCardTable newTable) {
            try {
                /* There are two factors, which indicate a HealthCardTable was updated.
                   When the old data is incomplete and the new one is complete, it was unpacked via the raw data response.
                   When the starting indices are not the same, there is more data in us for the same healthcard raw data.id request. (and not for the next one). */
                if (oldTable.IsIncomplete && !newTable.IsIncomplete) {
                    return true;
                }

                // Different starting indices mean that another day range of the same data set
                // arrived, so the table counts as changed even when the value counts match.
                if (oldTable.StartingIndex != newTable.StartingIndex) {
                    return true;
                }

                // Only columns present in both tables are compared. A column that is new or
                // missing does not by itself count as a change.
                foreach (cF4SDHealthCardRawData.cHealthCardTableColumn oldColumn in oldTable.Columns.Values) {
                    if (newTable.Columns.TryGetValue(oldColumn.ColumnName, out cF4SDHealthCardRawData.cHealthCardTableColumn newColumn)) {
                        if (oldColumn.Values.Count != newColumn.Values.Count) {
                            return true;
                        }
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return false;
        }
        #endregion

        #region Edit Methods
        /// <summary>
        /// Gets the selection values for an editinformation with type equal to cEditInformationSelection. 
        /// First gets the raw selection values based on the state definition or i.e. the state definitions rawdata database information.
        /// If there is a translation in the definition, the display values are also being translated.
        /// </summary>
        /// <param name="stateDefinition">The state definition, the selection is for.</param>
        /// <param name="isStatic">If true the value belongs to a static table otherwise a dynamic one.</param>
        /// <returns>Returns a list of key value pairs contaning raw value in key and display value in value part.</returns>
        public List<KeyValuePair<object, string>> GetEditInformationSelectionValues(cHealthCardStateBase stateDefinition, bool isStatic) {
            List<KeyValuePair<object, string>> output = null;
            try {
                // Only selection edit definitions produce values. Other edit kinds and states
                // without edit info return null.
                if (!((stateDefinition.EditInfo) is cStateEditableSelection editInformationSelection)) {
                    return output;
                }

                List<object> selectionValues = null;
                if (editInformationSelection.SelectionRawValueDatabaseInfo != null) {
                    // Selection values are always read from dynamic tables, whatever isStatic
                    // says, and come padded by the table's starting index.
                    selectionValues = GetStateValues(editInformationSelection.SelectionRawValueDatabaseInfo, false);
                }

                // The display texts start out as the raw values in string form and are replaced
                // below if a separate display column is configured.
                List<string> selectionDisplayValues = selectionValues.Select(value => value.ToString()).ToList();

                if (editInformationSelection.SelectionDisplayValueDatabaseInfo != null) {
                    selectionDisplayValues = GetStateValues(editInformationSelection.SelectionDisplayValueDatabaseInfo, false).Select(value => value.ToString()).ToList();
                }

                // Try to get a translation for the selection values
                if (editInformationSelection.Translation != null) {
                    ITranslatorObject translator = cF4SDHealthCardConfig.GetTranslationsWithName(stateDefinition, editInformationSelection.Translation);
                    if (translator != null) {
                        if (translator is cHealthCardTranslator recommendationTranslator) {
                            // Runs over a copy so that entries can be replaced by index during the
                            // loop. Example: display values [1, 2] with an entry mapping "1" to
                            // "Low" and a default "Other" become [Low, Other].
                            foreach (string displayValue in selectionDisplayValues.ToArray()) {
                                cHealthCardTranslator.cEntry translation = recommendationTranslator.Translations.FirstOrDefault(translatorTranslation => translatorTranslation.Values.Any(value => value.Equals(displayValue, StringComparison.InvariantCultureIgnoreCase)));
                                if (translation != null) {
                                    // IndexOf finds the first equal text, so when the same display
                                    // value appears twice, the first position is replaced on each
                                    // pass.
                                    selectionDisplayValues[selectionDisplayValues.IndexOf(displayValue)] = translation.Translation.GetValue();
                                } else {
                                    selectionDisplayValues[selectionDisplayValues.IndexOf(displayValue)] = recommendationTranslator.DefaultTranslation?.Translation?.GetValue() ?? displayValue;
                                }
                            }
                        }
                    }
                }

                // Validate if the count of display values matches the count of selection values. If not there might be wrong selection values.
                if (selectionValues.Count != selectionDisplayValues.Count) {
                    // A count mismatch is only logged. The pairing below then drops the extra
                    // items of the longer list.
                    cLogManager.LogEntry($"The count of edit-values and edit-display-values doesn't match in the State '{stateDefinition.Name}'.", LogLevels.Warning);
                }

                // Zip pairs values by position and stops at the shorter list, so each key is a raw
                // value and each value is the text shown for it.
                output = selectionValues.Zip(selectionDisplayValues, (value, displayValue) => new KeyValuePair<object, string>(value, displayValue ?? value.ToString())).ToList();
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }

        /// <summary>
        /// Updates the table values of the rawdata based on the database origin and the new value.
        /// </summary>
        /// <param name="databaseInfo">The origin the value resides in.</param>
        /// <param name="newValue">The new value to set in the rawdata.</param>
        /// <returns></returns>
        public async Task<bool> UpdateHealthcardTableData(cValueAddress databaseInfo, object newValue) {
            bool output = false;

            try {
                // Writes always target dynamic tables. An unknown table ends the method before any
                // server call.
                cF4SDHealthCardRawData.cHealthCardTable table = HealthCardRawData.GetTableByName(databaseInfo.ValueTable, false);

                if (table == null) {
                    return false;
                }

                // The write goes to the identity whose class matches the table's, and Guid.Empty
                // is sent when no such identity exists.
                Guid guidOfIdentity = dataProvider.Identities.FirstOrDefault(identityEnty => identityEnty.Class == table.InformationClass)?.Id ?? Guid.Empty;

                // Only a single column value is sent per call, keyed by the column name from the
                // address.
                cF4SDWriteParameters updateParameters = new cF4SDWriteParameters {
                    id = guidOfIdentity,
                    TableName = databaseInfo.ValueTable,
                    Values = new Dictionary<string, object> { { databaseInfo.ValueColumn, newValue } }
                };

                output = await cFasdCockpitCommunicationBase.Instance.UpdateHealthcardTableData(updateParameters);
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }
        #endregion Edit Methods

        #region Container
        /// <summary>
        /// Gets a List of cContainerDatas a HealthCardStateContainer will consist of and generates its value-ranged deep copy.
        /// </summary>
        /// <param name="containerConfig">The config of a statcontainer.</param>
        public List<cContainerData> GetContainerDataFromConfig(cHealthCardStateContainer containerConfig) {
            List<cContainerData> listWithContainerDatasToKeep = new List<cContainerData>();

            try {
                if (containerConfig == null) {
                    return null;
                }

                // Generate a list with the relevant helper classes
                List<IContainerHelperClass> containerHelpers = new List<IContainerHelperClass>();
                // Helpers are built once per element. Each holds every value of its element, so
                // the loop below only picks items by index.
                foreach (IStateContainerElement stateContainerElementConfig in containerConfig.StateContainerElements) {
                    IContainerHelperClass helperClass = GetContainerHelperFromConfigElement(stateContainerElementConfig);
                    containerHelpers.Add(helperClass);
                }

                if (containerHelpers?.Count <= 0) {
                    return null;
                }

                // Iterate through the helperClass to generate the containerDatasToKeep:
                // Assumes, that all stateContainerElements have the same amount of values. If they don't, the ones with the higher value count will be used.   
                int maxValueCount = containerHelpers.Max(helper => helper.MaxValueCount);
                // The longest helper decides how many rows are built. Example: one helper with 3
                // values and one with 5 give 5 rows, and rows 3 and 4 hold empty items for the
                // shorter helper.
                for (int i = 0; i < maxValueCount; i++) {
                    // Contstruct containerData for each value set based on its type => container value, container icon, container stackpanel, container primary content
                    cContainerData cln_containerDataValueSetItemToKeep = new cContainerData() {
                        IsMaximizable = containerConfig.IsMaximizable,
                        IsAddable = containerConfig.IsAddable,
                        IsDeletable = containerConfig.IsDeletable
                    };

                    // Only keep containerData if all required items have a value.
                    bool hasContainerStateRequiredValueMissing = false;
                    // Helper order is kept, so the items in each row follow the order of the
                    // container's elements.
                    foreach (IContainerHelperClass containerHelper in containerHelpers) {
                        IContainerData refreshedContainerData = GetContainerDataAtIndexFromHelper(containerHelper, i);
                        cln_containerDataValueSetItemToKeep.Add(refreshedContainerData);

                        // One required element without a value drops the whole row. Example: a
                        // required name with 3 values and an optional icon with 5 keep only rows 0
                        // to 2.
                        if (containerHelper.IsValueRequired && !refreshedContainerData.HasValue) {
                            hasContainerStateRequiredValueMissing = true;
                        }
                    }

                    if (!hasContainerStateRequiredValueMissing) {
                        listWithContainerDatasToKeep.Add(cln_containerDataValueSetItemToKeep);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return listWithContainerDatasToKeep;
        }
        #endregion Container

        #region Header
        /// <summary>
        /// Gets the header value without the online status, as the header might be partially deprecated already in this state.
        /// </summary>
        /// <returns>Returns oa list if cHeadingDataModels.</returns>
        public List<cHeadingDataModel> GetHeadingDataWithoutOnlineStatus() {
            // A fresh dictionary is the fallback when nothing is cached; otherwise the cached
            // dictionary itself is reused and changed in place.
            Dictionary<enumFasdInformationClass, cHeadingDataModel> headingDataDictionary = new Dictionary<enumFasdInformationClass, cHeadingDataModel>();
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try {
                if (HeadingData != null) {
                    headingDataDictionary = HeadingData;
                }

                // Header values come from the selected card, so this throws and is logged when no
                // card is selected.
                List<cHealthCardHeaderValue> headerValues = SelectedHealthCard.HeaderValues;
                bool informationClassOnlineStatus = false;
                foreach (cHealthCardHeaderValue headerValue in headerValues) {
                    string headingText = null;
                    // Heading texts are read from static tables, from the first value of the
                    // configured column.
                    cF4SDHealthCardRawData.cHealthCardTable healthCardTable = HealthCardRawData.GetTableByName(headerValue.DatabaseInfo.ValueTable, true);
                    if (healthCardTable != null && healthCardTable.Columns.TryGetValue(headerValue.DatabaseInfo.ValueColumn, out cF4SDHealthCardRawData.cHealthCardTableColumn healthCardColumn)) {
                        headingText = cF4SDHealthCardRawData.GetString(healthCardColumn.Values[0]);
                    }

                    cHeadingDataModel informationClassHeadingData = null;
                    // A cached entry is rebuilt when it is missing, offline or its text differs.
                    // An entry that is online with the same text keeps its flag, which is why this
                    // variant can skip the status queries.
                    if (headingDataDictionary?.TryGetValue(headerValue.InformationClass, out informationClassHeadingData) != true || !informationClassHeadingData.IsOnline || !informationClassHeadingData.HeadingText.Equals(headingText)) {
                        List<cF4sdIdentityEntry> headingIdentities = dataProvider.Identities;
                        // New entries are always marked offline here. The real status comes later
                        // from GetHeadingData or UpdateOnlineStatus.
                        informationClassHeadingData = new cHeadingDataModel() { InformationClass = headerValue.InformationClass, HeadingText = headingText, IsOnline = informationClassOnlineStatus, Identities = headingIdentities };
                        headingDataDictionary[headerValue.InformationClass] = informationClassHeadingData;
                    }
                }

                // Every information class gets an entry, so the heading area always has a model
                // for each class even when the card does not cover it.
                foreach (enumFasdInformationClass informationClass in Enum.GetValues(typeof(enumFasdInformationClass))) {
                    if (!headingDataDictionary.ContainsKey(informationClass)) {
                        string headingText = string.Empty;

                        // Only Computer and Ticket get a localized selection prompt; the other
                        // classes get an empty text.
                        switch (informationClass) {
                            case enumFasdInformationClass.Computer:
                                headingText = cMultiLanguageSupport.GetItem("Header.Select.Computer");
                                break;
                            case enumFasdInformationClass.Ticket:
                                headingText = cMultiLanguageSupport.GetItem("Header.Select.Ticket");
                                break;
                        }

                        headingDataDictionary[informationClass] = new cHeadingDataModel() { InformationClass = informationClass, HeadingText = headingText };
                    }
                }

                // The dictionary is stored back, so later heading calls and online status updates
                // start from these entries.
                HeadingData = headingDataDictionary;

            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return headingDataDictionary.Values.ToList();
        }

        /// <summary>
        /// Gets the heading data as well as the Online status of the objects by requesting the online status asynchronously.
        /// Heading data field only consists of the heading texts without any online status information.
        /// </summary>
        /// <returns>List with cHeadingDataModels.</returns>
        private async Task<List<cHeadingDataModel>> GetHeadingData() {
            Dictionary<enumFasdInformationClass, cHeadingDataModel> headingDataDictionary = new Dictionary<enumFasdInformationClass, cHeadingDataModel>();
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try {
                if (HeadingData != null) {
                    headingDataDictionary = HeadingData;
                }

                List<cHealthCardHeaderValue> headerValues = SelectedHealthCard.HeaderValues;
                bool informationClassOnlineStatus = false;
                foreach (cHealthCardHeaderValue headerValue in headerValues) {
                    string headingText = null;
                    cF4SDHealthCardRawData.cHealthCardTable healthCardTable = HealthCardRawData.GetTableByName(headerValue.DatabaseInfo.ValueTable, true);
                    if (healthCardTable != null && healthCardTable.Columns.TryGetValue(headerValue.DatabaseInfo.ValueColumn, out cF4SDHealthCardRawData.cHealthCardTableColumn healthCardColumn)) {
                        headingText = cF4SDHealthCardRawData.GetString(healthCardColumn.Values[0]);
                    }

                    cHeadingDataModel informationClassHeadingData = null;
                    // Same rebuild rule as the variant without online status: online entries with
                    // unchanged text are kept without asking the server again.
                    if (headingDataDictionary?.TryGetValue(headerValue.InformationClass, out informationClassHeadingData) != true || !informationClassHeadingData.IsOnline || !informationClassHeadingData.HeadingText.Equals(headingText)) {
                        List<cF4sdIdentityEntry> headingIdentities = dataProvider.Identities;
                        informationClassOnlineStatus = false;

                        switch (headerValue.InformationClass) {
                            case enumFasdInformationClass.Computer:
                                // A computer's status is asked by agent device id alone and needs
                                // a parsable AgentDeviceId.
                                if (dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out cNamedParameterEntryBase agentDeviceIdEntry) && int.TryParse(agentDeviceIdEntry.GetValue(), out int agentDeviceId)) {
                                    informationClassOnlineStatus = await cFasdCockpitCommunicationBase.Instance.GetAgentOnlineStatus(agentDeviceId);
                                }
                                break;
                            case enumFasdInformationClass.User:
                                // A user's status needs both the device id and the user id to
                                // parse. Otherwise the flag is not set in this branch.
                                if (dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out cNamedParameterEntryBase agentDeviceIdEntry2) && int.TryParse(agentDeviceIdEntry2.GetValue(), out int agentDeviceId2) &&
                                    dataProvider.NamedParameterEntries.TryGetValue("AgentUserId", out cNamedParameterEntryBase agentUserIdEntry) && int.TryParse(agentUserIdEntry.GetValue(), out int agentUserId)) {
                                    informationClassOnlineStatus = await cFasdCockpitCommunicationBase.Instance.GetAgentOnlineStatus(agentDeviceId2, agentUserId);
                                }
                                break;
                            case enumFasdInformationClass.Ticket:
                                // A ticket counts as online while it is open. Its relation is
                                // found by comparing its name with the heading text.
                                if (dataProvider.StoredRelations != null && dataProvider.StoredRelations.TryGetValue(enumFasdInformationClass.Ticket, out List<cF4sdApiSearchResultRelation> relations)) {
                                    cF4sdApiSearchResultRelation ticketRelation = relations.FirstOrDefault(value => ((cFasdApiSearchResultDefault)value).Name.Equals(headingText));
                                    if (ticketRelation != null && ((cFasdApiSearchResultDefault)ticketRelation).Infos.TryGetValue("StatusId", out string statusId)) {
                                        enumTicketStatus ticketStatus;
                                        Enum.TryParse(statusId, out ticketStatus);
                                        // Any parsed status other than Closed counts as online.
                                        informationClassOnlineStatus = ticketStatus != enumTicketStatus.Closed;
                                    }
                                }
                                break;
                        }

                        // Identities are attached to each rebuilt heading, so the header can tell
                        // which identity set it describes.
                        informationClassHeadingData = new cHeadingDataModel() { InformationClass = headerValue.InformationClass, HeadingText = headingText, IsOnline = informationClassOnlineStatus, Identities = headingIdentities };
                        headingDataDictionary[headerValue.InformationClass] = informationClassHeadingData;
                    }
                }

                // Fills classes the card does not cover with placeholder headings, the same way as
                // GetHeadingDataWithoutOnlineStatus.
                foreach (enumFasdInformationClass informationClass in Enum.GetValues(typeof(enumFasdInformationClass))) {
                    if (!headingDataDictionary.ContainsKey(informationClass)) {
                        string headingText = string.Empty;

                        switch (informationClass) {
                            case enumFasdInformationClass.Computer:
                                headingText = cMultiLanguageSupport.GetItem("Header.Select.Computer");
                                break;
                            case enumFasdInformationClass.Ticket:
                                headingText = cMultiLanguageSupport.GetItem("Header.Select.Ticket");
                                break;
                        }

                        headingDataDictionary[informationClass] = new cHeadingDataModel() { InformationClass = informationClass, HeadingText = headingText };
                    }
                }

                HeadingData = headingDataDictionary;

            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return headingDataDictionary.Values.ToList();
        }

        /// <summary>
        /// Updates the online status of the computer and user heading data.
        /// </summary>
        /// <returns>Returns the list with new heading data.</returns>
        public async Task<List<cHeadingDataModel>> UpdateOnlineStatus() {
            Dictionary<enumFasdInformationClass, cHeadingDataModel> headingDataDictionary = new Dictionary<enumFasdInformationClass, cHeadingDataModel>();
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try {
                // Works on the cached heading models, so the status changes appear in every list
                // handed out earlier that holds these models.
                if (HeadingData != null) {
                    headingDataDictionary = HeadingData;
                }
                // Only computer and user headings are updated. Ticket status is set only when the
                // headings are rebuilt.
                if (headingDataDictionary.TryGetValue(enumFasdInformationClass.Computer, out cHeadingDataModel headingData)) {
                    if (dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out cNamedParameterEntryBase agentDeviceIdEntry) && int.TryParse(agentDeviceIdEntry.GetValue(), out int agentDeviceId)) {
                        headingData.IsOnline = await cFasdCockpitCommunicationBase.Instance.GetAgentOnlineStatus(agentDeviceId);
                    }
                }
                // The user lookup reuses the headingData variable; a heading that cannot be parsed
                // keeps its previous status.
                if (headingDataDictionary.TryGetValue(enumFasdInformationClass.User, out headingData)) {
                    if (dataProvider.NamedParameterEntries.TryGetValue("AgentDeviceId", out cNamedParameterEntryBase agentDeviceIdEntry2) && int.TryParse(agentDeviceIdEntry2.GetValue(), out int agentDeviceId2) &&
                        dataProvider.NamedParameterEntries.TryGetValue("AgentUserId", out cNamedParameterEntryBase agentUserIdEntry) && int.TryParse(agentUserIdEntry.GetValue(), out int agentUserId)) {
                        headingData.IsOnline = await cFasdCockpitCommunicationBase.Instance.GetAgentOnlineStatus(agentDeviceId2, agentUserId);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }
            // When nothing is cached, an empty list is returned, since no headings exist to
            // update.
            return headingDataDictionary.Values.ToList();
        }
        #endregion Header

        #region Menubar
        /// <summary>
        /// Gets the list of sections with their quick actions and copy templates.
        /// </summary>
        /// <returns>Returns the list with sections.</returns>
        private List<cMenuDataBase> GetMenuBarData(bool isSlimPage = false) {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            List<cMenuDataBase> sections = new List<cMenuDataBase>();
            try {
                List<cMenuDataBase> menuData = new List<cMenuDataBase>();

                // Each configured section becomes a container entry whose submenu holds that
                // section's quick actions followed by its copy templates.
                foreach (KeyValuePair<string, cFasdMenuSection> quickActionSection in cF4SDCockpitXmlConfig.Instance?.MenuSectionConfig.Sections.MenuSections) {
                    try {
                        // Position index -1 keeps a container out of the icon positions that the
                        // slim page reserves for pinned entries.
                        cMenuDataContainer menu = new cMenuDataContainer {
                            IconPositionIndex = -1, // Not apperaing in slimtool
                            MenuText = quickActionSection.Value.Names.GetValue(),
                            MenuIconType = quickActionSection.Value.Icon.IconType,
                            MenuIcon = quickActionSection.Value.Icon.Name,
                            SubMenuData = new List<cMenuDataBase>()
                        };

                        // A quick action can belong to several sections and then appears in each
                        // of them.
                        Dictionary<string, cFasdQuickAction> quickActions = cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.Where(quickAction => quickAction.Value.Sections.Contains(quickActionSection.Key)).ToDictionary(i => i.Key, i => i.Value);

                        List<cMenuDataBase> subMenuList = new List<cMenuDataBase>();

                        foreach (cFasdQuickAction value in quickActions.Values.ToList()) {
                            try {
                                enumActionDisplayType displayType = enumActionDisplayType.enabled;
                                // A required information class without a matching identity
                                // disables the action at once, and the file and registry checks
                                // are skipped.
                                if (value.InformationClasses.Any(informationClass => !dataProvider.Identities.Any(identity => identity.Class == informationClass))) {
                                    displayType = enumActionDisplayType.disabled;
                                } else {
                                    displayType = GetActionDisplayType(value);
                                }

                                // Hidden actions are left out entirely, while disabled ones stay
                                // visible.
                                if (displayType == enumActionDisplayType.hidden) {
                                    continue;
                                }

                                subMenuList.Add(new cMenuDataBase(value, displayType));
                            } catch (Exception e) {
                                cLogManager.LogException(e);
                            }
                        }

                        // Copy templates are added without any availability check, so they are
                        // never disabled or hidden.
                        Dictionary<string, cCopyTemplate> copyTemplates = cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.CopyTemplates.Where(copyTemplate => copyTemplate.Value.Sections.Contains(quickActionSection.Key)).ToDictionary(i => i.Key, i => i.Value);

                        List<cMenuDataBase> subMenuCopyTemplateList = new List<cMenuDataBase>();
                        copyTemplates.Values.ToList().ForEach(copyTemplate => subMenuCopyTemplateList.Add(new cMenuDataBase(copyTemplate)));

                        List<cMenuDataBase> listToAdd = new List<cMenuDataBase>();
                        // Quick actions come before copy templates in every section.
                        listToAdd = listToAdd.Concat(subMenuList).Concat(subMenuCopyTemplateList).ToList();
                           
                        menu.SubMenuData = listToAdd;

                        // The same submenu list is shared by the menu entry and its action, so
                        // both show identical content.
                        menu.UiAction = new cSubMenuAction(true) {
                            Name = quickActionSection.Value.Names.GetValue(),
                            Description = quickActionSection.Value.Descriptions.GetValue(),
                            SubMenuData = listToAdd
                        };

                        menuData.Add(menu);
                    } catch (Exception e) {
                        cLogManager.LogException(e);
                    }
                }

                // Second pass: quick actions that are neither pinned nor assigned to a section
                // appear directly at the top level.
                foreach (var quickAction in cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.Values) {
                    try {
                        // When no health card config is loaded, every action counts as pinned and
                        // is skipped here, so nothing is added at the top level.
                        bool root = cF4SDCockpitXmlConfig.Instance?.HealthCardConfig?.QuickActionsPinned.Contains(quickAction.Name) ?? true;
                        if (root) {
                            continue;
                        }

                        // Actions with a single section or a section list were already placed in a
                        // section container and are not repeated here.
                        if (!string.IsNullOrWhiteSpace(quickAction.Section) || (quickAction.Sections != null && quickAction.Sections.Count > 0)) {
                            continue;
                        }

                        enumActionDisplayType displayType = enumActionDisplayType.enabled;
                        if (quickAction.InformationClasses.Any(informationClass => !dataProvider.Identities.Any(identity => identity.Class == informationClass))) {
                            displayType = enumActionDisplayType.disabled;
                        } else {
                            displayType = GetActionDisplayType(quickAction);
                        }

                        if (displayType == enumActionDisplayType.hidden) {
                            continue;
                        }

                        // Top level actions also get position index -1, so only pinned entries
                        // compete for slim page icon positions.
                        menuData.Add(new cMenuDataBase(quickAction, displayType) { 
                            IconPositionIndex = -1 // Not apperaing in slimtool
                        });
                    } catch (Exception e) {
                        cLogManager.LogException(e);
                    }
                }

                // Card-specific pins come first, so they claim slim page icon positions before the
                // globally pinned entries. A name listed in both adds two entries.
                List<string> quickActionsPinned = new List<string>();
                quickActionsPinned.AddRange(SelectedHealthCard.QuickActionsPinned);
                quickActionsPinned.AddRange(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.QuickActionsPinned);
                foreach (string quickActionName in quickActionsPinned) {
                    try {
                        // Each pinned name is looked up as a quick action first and only then as a
                        // copy template, so a quick action wins when both share the name.
                        if (cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.TryGetValue(quickActionName, out cFasdQuickAction quickAction) == true) {
                            enumActionDisplayType displayType = enumActionDisplayType.enabled;

                            if (quickAction.InformationClasses.Any(informationClass => !dataProvider.Identities.Any(identity => identity.Class == informationClass))) {
                                displayType = enumActionDisplayType.disabled;
                            } else {
                                displayType = GetActionDisplayType(quickAction);
                            }

                            if (displayType == enumActionDisplayType.hidden) {
                                continue;
                            }

                            cMenuDataBase menuDataItem = new cMenuDataBase(quickAction, displayType);

                            if (isSlimPage) {
                                // On the slim page only five entries keep an icon position.
                                // Example: after five positioned entries the sixth pinned one gets
                                // -1 and moves to the overflow.
                                if (menuData.Count(entry => entry.IconPositionIndex != -1) >= 5) {
                                    menuDataItem.IconPositionIndex = -1;
                                }
                            }

                            menuData.Add(menuDataItem);
                        } else if (cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.CopyTemplates.TryGetValue(quickActionName, out cCopyTemplate copyTemplate) == true) {
                            // Pinned copy templates follow the same five-position rule as pinned
                            // quick actions.
                            cMenuDataBase menuDataItem = new cMenuDataBase(copyTemplate);

                            if (isSlimPage) {
                                if (menuData.Count(entry => entry.IconPositionIndex != -1) >= 5) {
                                    menuDataItem.IconPositionIndex = -1;
                                }
                            }
                            menuData.Add(menuDataItem);
                        }
                    } catch (Exception e) {
                        cLogManager.LogException(e);
                    }
                } 

                // Reached only when the whole build succeeded. An exception outside the inner
                // catches returns an empty list.
                sections = menuData;
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return sections;
        }
        #endregion Menubar

        #region SlimPageData
        /// <summary>
        /// Gets various values of the current healthcard's statecategoriesstaticslim.
        /// </summary>
        /// <returns>Returns all values to display and all icons ordered in lists.
        /// Each list with values matches one category, with its value display configuration.</returns>
        private List<List<cWidgetValueModel>> GetWidgetDataSlim() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            List<List<cWidgetValueModel>> widgetValues = new List<List<cWidgetValueModel>>();
            try {
                // Uses the compact page's own static categories, which are separate from the
                // details page categories.
                foreach (cHealthCardStateCategory stateCategory in SelectedHealthCard.CategoriesStaticSlim.StateCategories) {
                    // Categories the user lacks roles for are skipped entirely.
                    if (HasCockpitUserRequiredRoles(stateCategory.RequiredRoles)) {
                        List<cWidgetValueModel> widgetCategory = new List<cWidgetValueModel>();
                        foreach (cHealthCardStateBase healthCardState in stateCategory.States) {
                            if (!healthCardState.IsHidden) {
                                // States whose table is not cached produce no widget instead of an
                                // empty one.
                                if (HealthCardRawData.Tables.ContainsKey(healthCardState.DatabaseInfo?.ValueTable)) {
                                    cHealthCardStateBase stateWithThresholds = healthCardState;
                                    cWidgetValueModel widgetData = new cWidgetValueModel() {
                                        TechnicalName = healthCardState.ParameterName,
                                    };
                                    // The title is shown only when it is not marked optional and a
                                    // name exists.
                                    if (healthCardState.IsTitleOptional == false && healthCardState.Names.Count > 0) {
                                        widgetData.Title = healthCardState.Names.GetValue();
                                    }

                                    if (healthCardState.DatabaseInfo != null) {
                                        // Static value for the current day, i.e. index 0 after
                                        // padding.
                                        object stateValue = GetStateValueAt(healthCardState.DatabaseInfo, 0, true);

                                        // The widget shows the state's own value even for a
                                        // reference link; only the colour comes from the
                                        // referenced state.
                                        widgetData.Value = cHealthCardStateBase.GetDisplayValue(stateValue, healthCardState.DisplayType, false);

                                        if (healthCardState is cHealthCardStateRefLink refLinkDefinition) {
                                            stateWithThresholds = cF4SDHealthCardConfig.GetReferencableStateWithName(healthCardState.ParentNode, refLinkDefinition.Reference);
                                            // The colour comes from the referenced state's own
                                            // value. Example: a link pointing to a disk usage
                                            // state is coloured by that state's current value and
                                            // its thresholds.
                                            if (stateWithThresholds?.DatabaseInfo != null) {
                                                stateValue = GetStateValueAt(stateWithThresholds.DatabaseInfo, 0, true);
                                            }
                                        }

                                        // Colour is taken for day 0 against the thresholds of the
                                        // referenced state, or of the state itself when there is
                                        // no link.
                                        enumHighlightColor highlightIn = GetHighlightColor(stateValue, stateWithThresholds);

                                        widgetData.HighlightIn = highlightIn;

                                        widgetCategory.Add(widgetData);
                                    }
                                }
                            }
                        }

                        // Categories with no visible widgets are dropped, so the page does not
                        // show empty groups.
                        if (widgetCategory?.Count <= 0) {
                            continue;
                        }

                        widgetValues.Add(widgetCategory);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return widgetValues;
        }

        /// <summary>
        /// Gets the data history configuration of the historic statecategory.
        /// The logic runs parallel to the Details page, except that it can't be persited with multi columns in slim page configuration.
        /// </summary>
        /// <returns>Returns various research values for all the days requested in the healthcard configuration. And additional line for the week values to display.
        /// The each with all its statedefinition values, one for each column.</returns>
        private List<cSlimPageDataHistoryModel> GetSlimPageHistoryData() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            List<cSlimPageDataHistoryModel> historyData = new List<cSlimPageDataHistoryModel>();
            try {
                // Uses the same history categories as the details page but shows far fewer
                // columns.
                cHealthCardStateCategories healthCardStateCategories = SelectedHealthCard.CategoriesHistory;

                if (healthCardStateCategories == null) {
                    return historyData;
                }

                foreach (cHealthCardStateCategory historyCategory in healthCardStateCategories?.StateCategories) {
                    if (HasCockpitUserRequiredRoles(historyCategory.RequiredRoles)) {
                        cSlimPageDataHistoryModel widgetValues = new cSlimPageDataHistoryModel() {
                            Content = historyCategory.Names.GetValue(),
                            ContentDescription = historyCategory.Descriptions.GetValue(),
                            ValueColumns = new List<cDataHistoryValueModel>()
                        };
                      
                        // Six fixed day cells are built: today and the five days before, in that
                        // order.
                        for (int cellNumber = 0; cellNumber < 6; cellNumber++) {
                            bool isLoading = false;

                            // A cell is marked as loading when it falls outside a table's loaded
                            // range while that table is incomplete. The last state checked decides
                            // the flag.
                            foreach (cHealthCardStateBase stateDefinition in historyCategory?.States) {
                                if (stateDefinition.DatabaseInfo != null) {
                                    cF4SDHealthCardRawData.cHealthCardTable table = HealthCardRawData.GetTableByName(stateDefinition.DatabaseInfo.ValueTable, false);
                                    if (table != null) {
                                        int maxColumnLength = 0;
                                        try {
                                            if (table?.Columns?.Count > 0) {
                                                // Columns without a value list count as length 1;
                                                // the longest column sets the loaded range.
                                                maxColumnLength = (int)table.Columns.Max(column => column.Value?.Values?.Count ?? 1);
                                            }
                                        } catch { }

                                        // Example: a table starting at 0 with 3 values loaded and
                                        // still incomplete marks cells 3 to 5 as loading.
                                        if (cellNumber < table.StartingIndex || cellNumber >= table.StartingIndex + maxColumnLength) {
                                            isLoading = table.IsIncomplete;
                                        }
                                    }
                                }
                            }

                            // The first cell shows the localized word for today; the others show
                            // day and month.
                            string displayContent = cellNumber == 0 ? cMultiLanguageSupport.GetItem("Global.Date.Today") : DateTime.Today.AddDays(-cellNumber).ToString("dd.MM");
                            // Day colours are read from dynamic tables, with the cell number used
                            // as the day offset.
                            enumHighlightColor highlightColor = GetSummaryStatusColor(historyCategory.States, false, cellNumber);
                            cDataHistoryValueModel cellCotentItem = new cDataHistoryValueModel() { 
                                Content = displayContent, 
                                HighlightColor = highlightColor,
                                IsLoading = isLoading
                            };
                            widgetValues.ValueColumns.Add(cellCotentItem);
                        }

                        // The extra cell covers days 7 to 13. Its label is built from the dates 7
                        // and 14 days back.
                        string content = $"{DateTime.Today.AddDays(-7):dd.MM} - {DateTime.Today.AddDays(-14):dd.MM}";
                        enumHighlightColor lastWeekHighlightColor = enumHighlightColor.none;
                        bool isLoadingWeekValue = false;
                        // The week's colour is the worst daily summary over those seven days.
                        for (int day = 7; day < 14; day++) {
                            foreach (cHealthCardStateBase stateDefinition in historyCategory?.States) {
                                if (stateDefinition.DatabaseInfo != null) {
                                    cF4SDHealthCardRawData.cHealthCardTable table = HealthCardRawData.GetTableByName(stateDefinition.DatabaseInfo.ValueTable, false);
                                    if (table != null) {
                                        int maxColumnLength = 0;
                                        try {
                                            if (table?.Columns?.Count > 0) {
                                                maxColumnLength = (int)table.Columns.Max(column => column.Value?.Values?.Count ?? 1);
                                            }
                                        } catch { }

                                        if (day < table.StartingIndex || day >= table.StartingIndex + maxColumnLength) {
                                            isLoadingWeekValue = table.IsIncomplete;
                                            // In the week cell, the first table found outside its
                                            // loaded range ends the state loop for that day.
                                            break;
                                        }
                                    }
                                }
                            }
                            // Combining with Math.Max keeps the worst colour of any day in the
                            // range.
                            lastWeekHighlightColor = (enumHighlightColor)Math.Max((int)lastWeekHighlightColor, (int)GetSummaryStatusColor(historyCategory.States, false, day));
                        }

                        widgetValues.ValueColumns.Add(new cDataHistoryValueModel() { 
                            Content = content, 
                            HighlightColor = lastWeekHighlightColor, 
                            IsLoading = isLoadingWeekValue
                        });

                        historyData.Add(widgetValues);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return historyData;
        }

        /// <summary>
        /// Gets the complete datacontext configuration for the SlimPage.
        /// It consists of all headerdata, datahistorydata, widgetdata and menubar information.
        /// </summary>
        /// <returns>Returns a cSlimPageData containing every relevant config information for the SlimPage.</returns>
        public async Task<cSlimPageData> GetSlimPageData() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            cSlimPageData dataToReturn = new cSlimPageData();
                
            try {
                // Without a selected card, an empty model is returned and the page has nothing to
                // show.
                if (SelectedHealthCard == null) {
                    return dataToReturn;
                }

                dataToReturn.DataProvider = dataProvider;
                // The headings are awaited first, because they include online status requests to
                // the server. The other parts are built synchronously.
                dataToReturn.HeadingData = await GetHeadingData();
                dataToReturn.WidgetData = GetWidgetDataSlim();             
                dataToReturn.DataHistoryList = GetSlimPageHistoryData();
                // The slim flag limits pinned entries to five icon positions.
                dataToReturn.MenuBarData = GetMenuBarData(true);
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return dataToReturn;
        }
        #endregion SlimPageData

        #region DetailsPageData
        /// <summary>
        /// Gets the value list with strings representing the widget for state definition in category static.
        /// Also includes a UiAction for interaction with all further information.
        /// </summary>
        /// <returns>Returns a list of list with strings, each sublist representing one category, each string representing one widget.</returns>
        private List<List<cWidgetValueModel>> GetWidgetData() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            List<List<cWidgetValueModel>> widgetValues = new List<List<cWidgetValueModel>>();
            try {
                widgetValues = new List<List<cWidgetValueModel>>();
                // Unlike the slim page, categories are added even when they end up empty.
                foreach (cHealthCardStateCategory stateCategory in SelectedHealthCard.CategoriesStatic.StateCategories) {
                    if (HasCockpitUserRequiredRoles(stateCategory.RequiredRoles)) {
                        List<cWidgetValueModel> widgetCategory = new List<cWidgetValueModel>();
                        foreach (cHealthCardStateBase healthCardState in stateCategory.States) {
                            if (!healthCardState.IsHidden) {
                                // States whose table is not cached are skipped, so the widgets of
                                // one category can change as tables arrive.
                                if (HealthCardRawData.Tables.ContainsKey(healthCardState.DatabaseInfo?.ValueTable)) {
                                    cHealthCardStateBase stateWithThresholds = healthCardState;
                                    cWidgetValueModel widgetValueToAdd = new cWidgetValueModel() {
                                        TechnicalName = healthCardState.ParameterName,
                                    };

                                    // The title here does not depend on whether it is marked
                                    // optional; any configured name is shown.
                                    if ( healthCardState.Names.Count > 0) {
                                        widgetValueToAdd.Title = healthCardState.Names.GetValue();
                                    }

                                    if (healthCardState.DatabaseInfo != null) {
                                        object stateRawValue = null;
                                        // The raw value is read from the static table, from the
                                        // first value without padding.
                                        cF4SDHealthCardRawData.cHealthCardTable secondaryTable = HealthCardRawData.GetTableByName(healthCardState.DatabaseInfo.ValueTable, true);
                                        if (secondaryTable != null && secondaryTable.Columns.TryGetValue(healthCardState.DatabaseInfo.ValueColumn, out cF4SDHealthCardRawData.cHealthCardTableColumn healthCardColumn)) {
                                            stateRawValue = healthCardColumn.Values[0];
                                        }
                                        // The display value is formatted before edit info and
                                        // translation are applied. Translation later replaces it,
                                        // while the edit info keeps the raw value.
                                        widgetValueToAdd.Value = cHealthCardStateBase.GetDisplayValue(stateRawValue, healthCardState.DisplayType, false);

                                        cEditableValueInformationBase editableValueInformation = null;
                                        if (healthCardState.EditInfo != null) {
                                            switch (healthCardState.EditInfo) {
                                                case cStateEditableSelection selection:
                                                    // Selection values are looked up with static tables
                                                    // passed in, but GetEditInformationSelectionValues
                                                    // always reads them from dynamic tables.
                                                    List<KeyValuePair<object, string>> selectionValues = GetEditInformationSelectionValues(healthCardState, true);

                                                    editableValueInformation = new cEditValueInformationSelection {
                                                        CurrentValue = stateRawValue,
                                                        Description = healthCardState.Names.GetValue(),
                                                        DatabaseInfo = healthCardState.DatabaseInfo,
                                                        SelectionValues = selectionValues
                                                    };

                                                    break;
                                                case cStateEditableText text:
                                                    editableValueInformation = new cEditValueInformationText {
                                                        CurrentValue = stateRawValue,
                                                        Description = healthCardState.Names.GetValue(),
                                                        DatabaseInfo = healthCardState.DatabaseInfo
                                                    };

                                                    break;
                                            }

                                            widgetValueToAdd.EditValueInformation = editableValueInformation;
                                        }

                                        // Generate an UiAction for the widget and fill it with the quick action configuration
                                        if (healthCardState.QuickActions != null && healthCardState.QuickActions.Count > 0) {
                                            // If there are multiple quickactions, put them into a submenu.
                                            if(healthCardState.QuickActions.Count > 1) {
                                                // Several quick actions become a submenu named after
                                                // the widget title. The submenu itself is always
                                                // enabled, while each entry has its own
                                                // availability.
                                                cSubMenuAction quickActionWidgetValue = new cSubMenuAction(false) {
                                                    SubMenuData = new List<cMenuDataBase>(),
                                                    Name = widgetValueToAdd.Title,
                                                    Display = enumActionDisplayType.enabled
                                                };

                                                foreach (string value in healthCardState.QuickActions) {
                                                    if (cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.TryGetValue(value, out cFasdQuickAction quickAction) == true) {
                                                        // Unlike the menu bar, hidden entries are kept here
                                                        // and receive the hidden display type.
                                                        enumActionDisplayType subDisplay = GetActionDisplayType(quickAction);

                                                        quickActionWidgetValue.SubMenuData.Add(new cMenuDataBase(quickAction, subDisplay));
                                                    }
                                                }

                                                widgetValueToAdd.UiAction = quickActionWidgetValue;
                                            } else { // If there is only one action, directly assign it to the widget UiAction
                                                string value = healthCardState.QuickActions[0];

                                                if (cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.TryGetValue(value, out cFasdQuickAction quickAction) == true) {
                                                    // A single action is attached directly, with its
                                                    // display type taken from the availability checks.
                                                    cUiActionBase action = cUiActionBase.GetUiAction(quickAction);
                                                    action.Display = GetActionDisplayType(quickAction);

                                                    widgetValueToAdd.UiAction = action;
                                                }
                                            }
                                        }

                                        enumHighlightColor highlightIn = enumHighlightColor.none;
                                        // A reference link takes its colour from the referenced
                                        // state's value; an unresolved link keeps the state and
                                        // value it already had.
                                        if (healthCardState is cHealthCardStateRefLink refLinkDefinition) {
                                            stateWithThresholds = cF4SDHealthCardConfig.GetReferencableStateWithName(healthCardState.ParentNode, refLinkDefinition.Reference);
                                            if (stateWithThresholds != null && stateWithThresholds.DatabaseInfo != null) {
                                                stateRawValue = GetStateValueAt(stateWithThresholds.DatabaseInfo, 0, true);
                                            }
                                        }

                                        // An aggregation's colour is the worst of its child states
                                        // for day 0 in static tables.
                                        if (stateWithThresholds is cHealthCardStateAggregation aggregation) {
                                            highlightIn = GetSummaryStatusColor(aggregation.States, true);
                                        } else {
                                            highlightIn = GetHighlightColor(stateRawValue, stateWithThresholds);
                                        }

                                        widgetValueToAdd.HighlightIn = highlightIn;

                                        if (healthCardState is cHealthCardStateTranslation translation) {
                                            ITranslatorObject translator = cF4SDHealthCardConfig.GetTranslationsWithName(translation, translation.Translation);
                                            if (translator != null) {
                                                if (translator is cHealthCardTranslator translatorElement) {
                                                    // The default translation replaces any value that
                                                    // matches no entry. Without a default, the formatted
                                                    // value is kept.
                                                    string newDisplayValue = translatorElement.DefaultTranslation?.Translation.GetValue() ?? widgetValueToAdd.Value;

                                                    // Entries are compared with the formatted display
                                                    // value, not the raw value, ignoring case. The last
                                                    // matching entry wins.
                                                    foreach (cHealthCardTranslator.cEntry translation1 in translatorElement.Translations) {
                                                        if (translation1.Values.Any(value => widgetValueToAdd.Value.Equals(value, StringComparison.InvariantCultureIgnoreCase))) {
                                                            newDisplayValue = translation1.Translation.GetValue();
                                                        }
                                                    }

                                                    widgetValueToAdd.Value = newDisplayValue;
                                                }
                                            }
                                        }
                                    } else {
                                        widgetValueToAdd.Value = "N/A"; // display not availbale for text only widgets     
                                    }

                                    widgetCategory.Add(widgetValueToAdd);
                                }
                            }
                        }

                        // The category is added even when empty, keeping its position in the
                        // layout.
                        widgetValues.Add(widgetCategory);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return widgetValues;
        }
        /// <summary>
        /// Generates the quickaction from a quickaction namelist.
        /// Can differetiate if there are multiple or just one action, so it can either directly return the uiaction or a submenuaction with all action in the submenu.
        /// Properly fills in display and additinal quick action recommendation attributes if needed.
        /// </summary>
        /// <param name="quickActionNameList">Quickaction namelist from config.</param>
        /// <param name="name">The name of the recommendation.</param>
        /// <param name="description">The description of the recommendation.</param>
        /// <returns>Returns the generated uiaction, based on the named list.</returns>
        private cUiActionBase GetQuickActionByQuickActionNameList(List<string> quickActionNameList, string name, string description) {
            cUiActionBase uiAction = null;

            try {
                if (quickActionNameList?.Count > 0) {
                    // Several names are built into a submenu, leaving out hidden actions and names
                    // that are blank or unknown.
                    if (quickActionNameList.Count > 1) {
                        List<cMenuDataBase> additionalDataList = new List<cMenuDataBase>();
                        foreach (string quickActionName in quickActionNameList) {
                            if (string.IsNullOrWhiteSpace(quickActionName)) {
                                continue;
                            }

                            if (cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.TryGetValue(quickActionName, out cFasdQuickAction additionalAction) == true) {
                                enumActionDisplayType displayType = GetActionDisplayType(additionalAction);
                                if(displayType != enumActionDisplayType.hidden) {
                                    additionalDataList.Add(new cMenuDataBase(additionalAction, displayType));
                                }
                            }

                        }

                        // Example: three names of which two are visible give a two-entry submenu;
                        // one visible gives that action directly; none gives null.
                        uiAction = additionalDataList?.Count > 1 
                            ? new cSubMenuAction(false) {
                                Name = name,
                                Display = enumActionDisplayType.enabled,
                                SubMenuData = additionalDataList
                            }
                            : additionalDataList?.Count == 1 
                            ? additionalDataList[0].UiAction
                            : null;                      
                    } else {
                        // A single name returns the action itself, which also carries the
                        // recommendation category and text.
                        string quickActionName = quickActionNameList[0];

                        if (string.IsNullOrWhiteSpace(quickActionName)) {
                            return uiAction;
                        }

                        if (cF4SDCockpitXmlConfig.Instance?.QuickActionConfig?.F4SDQuickActions.QuickActions.TryGetValue(quickActionName, out cFasdQuickAction quickAction) == true) {
                            cUiActionBase newUiAction = cUiActionBase.GetUiAction(quickAction);

                            // Only real quick actions receive the recommendation text; other
                            // action kinds are returned without it.
                            if(newUiAction is cUiQuickAction uiQuickAction) {
                                uiQuickAction.QuickActionRecommendation = new cRecommendationDataModel() {
                                    Category = name,
                                    Recommendation = description
                                };
                            }

                            enumActionDisplayType displayType = GetActionDisplayType(quickAction);
                            newUiAction.Display = displayType;

                            // A hidden single action yields null, so no action is attached to the
                            // title.
                            if (displayType != enumActionDisplayType.hidden) {
                                uiAction = newUiAction;
                            }
                        }
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return uiAction;
        }

        /// <summary>
        /// Generates a history data titel column based on the statedefintion title-nameconfiguration and its quickactionslist.
        /// </summary>
        /// <param name="stateDefinition">Statedefinition.</param>
        /// <returns>Returns the titlevalue for a details page historydatacolumn.</returns>
        private DetailsPageDataHistoryValueModel GetTitleColumnOfHealthCardState(cHealthCardStateBase stateDefinition) {
            DetailsPageDataHistoryValueModel titleColumnValue = null;

            try {
                string title = stateDefinition.Names.GetValue();
                string description = stateDefinition.Descriptions.GetValue(null, title);

                // Aggregations are styled as summary rows; all other states as value rows.
                enumHistoryTitleType titleType = stateDefinition is cHealthCardStateAggregation
                    ? enumHistoryTitleType.mainsum
                    : enumHistoryTitleType.mainvalue;

                // Recommendations are passed the description with null as its second argument,
                // whereas the tooltip above passes the title there.
                cUiActionBase recommendationAction = GetQuickActionByQuickActionNameList(stateDefinition.QuickActions, stateDefinition.Names.GetValue(), stateDefinition.Descriptions.GetValue(null, null));

                titleColumnValue = new DetailsPageDataHistoryValueModel {
                    Content = title,
                    ContentDescription = description,
                    PresentationStyle = titleType,
                    UiAction = recommendationAction
                };
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return titleColumnValue;
        }

        /// <summary>
        /// Processes a healthcard state definition tree path. 
        /// Computes its value for each DateTime.Today.AddDays(X) where X is between 0 and the healthcard configured daycounter and maps ot to the correct column.
        /// All computed values of the tree path are then displayed::
        /// Itereate through 24 hours and split 24 hours in ammount of hours needed to display => if there are 30 days configured, splits 24 hours in 29 parts, as the current value will not be displayed.
        /// For each day-hour ammount, it checks all roots, if there is a value given, caluclates the value at the given date, skip otherwise.
        /// </summary>
        /// <param name="stateDefinition">State definition.</param>
        /// <param name="valueColumnCount">Column value count.</param>
        /// <param name="isStatic">If true, the value belongs a static table.</param>
        /// <param name="historySectionValueColumns">The history details page datarows to add the generated value to.</param>
        private void ProcessHealthCardState(cHealthCardStateBase stateDefinition, int valueColumnCount, bool isStatic, ref List<DetailsPageDataHistroyColumnModel> historySectionValueColumns) {
            // Values are padded by the table's starting index, so index day lines up with the
            // column for DateTime.Today minus day days.
            List<object> values = GetStateValues(stateDefinition.DatabaseInfo, isStatic);

            cHealthCardStateTranslation translationDefinition = null;
            cHealthCardTranslator translationTable = null;

            // Get translation settings for this state.
            if (stateDefinition is cHealthCardStateTranslation translationState) {
                translationDefinition = translationState;

                // A translation that is not a value translator is ignored, and the formatted
                // values are shown unchanged.
                if (cF4SDHealthCardConfig.GetTranslationsWithName(translationState, translationDefinition.Translation) is cHealthCardTranslator translator) {
                    translationTable = translator;
                }
            }

            // Each call adds exactly one cell to every column, so the rows across all columns stay
            // in step with the title list built by the caller.
            for (int day = 0; day < valueColumnCount; day++) {
                // Without data, aggregations show "Ø" and ordinary states show "-".
                string cellContentString = stateDefinition is cHealthCardStateAggregation ? "Ø" : "-";
                enumHighlightColor cellHighlightColor = enumHighlightColor.none;
                cStateThresholdValues thresholdValues = null;

                // Days beyond the loaded values keep the placeholder, no colour and no threshold
                // data.
                if (values.Count > day) {
                    thresholdValues = new cStateThresholdValues {
                        Value = values[day],
                        StateDefinition = stateDefinition,
                        ReferenceDays = day
                    };
                    // The day index is passed on to the formatting so that values which depend on
                    // the day can be shown correctly.
                    cellContentString = cHealthCardStateBase.GetDisplayValue(values[day], stateDefinition.DisplayType, false, day);
                    if(string.IsNullOrWhiteSpace(cellContentString)) {
                        cellContentString = "-";
                    }
                    // The threshold data is also stored on the cell, so the view can show how the
                    // colour was reached.
                    cellHighlightColor = GetHighlightColor(thresholdValues);
                }

                // For aggregations, the colour is the worst of the children for that day,
                // replacing the value-based colour.
                if (stateDefinition is cHealthCardStateAggregation aggregation) {
                    cellHighlightColor = GetSummaryStatusColor(aggregation.States, isStatic, day);
                }

                // Placeholder cells are never translated, so "-" stays visible even when a default
                // translation exists.
                if (translationDefinition != null && translationTable != null && cellContentString != "-") {
                    string newDisplayValue = translationTable.DefaultTranslation?.Translation.GetValue() ?? cellContentString;

                    foreach (cHealthCardTranslator.cEntry translation in translationTable.Translations) {
                        // Uses the current culture for case-insensitive matching, while the widget
                        // translation uses the invariant culture.
                        if (cellContentString != null && translation.Values.Any(value => cellContentString.Equals(value, StringComparison.CurrentCultureIgnoreCase))) {
                            newDisplayValue = translation.Translation.GetValue();
                        }
                    }

                    cellContentString = newDisplayValue;
                }

                bool isLoading = false;
                if(stateDefinition.DatabaseInfo != null) {
                    cF4SDHealthCardRawData.cHealthCardTable table = HealthCardRawData.GetTableByName(stateDefinition.DatabaseInfo.ValueTable, isStatic);
                    if (table != null) {
                        int maxColumnLength = 0;
                        if (table?.Columns?.Count > 0) {
                            maxColumnLength = (int)table.Columns.Max(column => column.Value?.Values?.Count ?? 1);
                        }

                        // A day outside the loaded range is marked as loading while the table is
                        // incomplete. Example: start 0 with 5 values leaves days 5 and later
                        // loading.
                        if (day < table.StartingIndex || day >= table.StartingIndex + maxColumnLength) {
                            isLoading = table.IsIncomplete;
                        }
                    }
                }

                if (stateDefinition.DatabaseInfo != null) {
                    cF4SDHealthCardRawData.cHealthCardTable table = HealthCardRawData.GetTableByName(stateDefinition.DatabaseInfo.ValueTable, isStatic);
                    if (table != null && table.Columns.TryGetValue(stateDefinition.DatabaseInfo.ValueColumn, out var column)) {
                        // When the column exists, its own completeness flag replaces the
                        // range-based flag computed above.
                        isLoading = column.IsIncomplete;
                    }
                }

                var cellContentItem = new DetailsPageDataHistoryValueModel() { 
                    Content = cellContentString, 
                    HighlightColor = cellHighlightColor,
                    IsLoading = isLoading,
                    ThresholdValues = thresholdValues
                };
                // The drill-down action is only offered for days that have a non-null value and
                // states with a details config.
                if (stateDefinition.Details != null && values?.Count > day && values[day] != null) {
                    cellContentItem.UiAction = new cShowDetailedDataAction(stateDefinition) { 
                        DetailsTitle = stateDefinition.Names.GetValue(), 
                        DayIndex = day
                    };
                }

                // historySectionValueColumns must hold at least valueColumnCount entries, one for
                // each day, or this indexer throws.
                historySectionValueColumns[day].ColumnValues.Add(cellContentItem);
            }
        }

        /// <summary>
        /// Gets the datahistorydata for the details page historysection, which lays in the middle-right.
        /// </summary>
        /// <returns>Returns a the model for the historysection v-list-history data in the <see cref="DetailsPage">DetailsPage</see> view.</returns>
        private List<cDetailsPageDataHistoryDataModel> GetDetailsPageHistoryData() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            List<cDetailsPageDataHistoryDataModel> historyData = new List<cDetailsPageDataHistoryDataModel>();
            try {
                // Without history categories the section is empty.
                cHealthCardStateCategories healthCardStateCategories = SelectedHealthCard.CategoriesHistory;

                if (healthCardStateCategories == null) {
                    return historyData;
                }               

                foreach (cHealthCardStateCategory historyCategory in healthCardStateCategories?.StateCategories) {
                    if (HasCockpitUserRequiredRoles(historyCategory.RequiredRoles)) {
                        // Generate the header row
                        string title = historyCategory.Names.GetValue();
                        string description = historyCategory.Descriptions.GetValue(null, title);

                        // The category's recommendation action is attached to the header row.
                        cUiActionBase recommandationAction = GetQuickActionByQuickActionNameList(historyCategory.QuickActions, historyCategory.Names.GetValue(), historyCategory.Descriptions.GetValue(null, null));

                        DetailsPageDataHistroyColumnModel titleColumnValue = new DetailsPageDataHistroyColumnModel {
                            Content = title,
                            ContentDescription = description,
                            UiAction = recommandationAction,
                            ColumnValues = new List<DetailsPageDataHistoryValueModel>()
                        };

                        // Generate the columns
                        int valueColumnCount = SelectedHealthCard.MaxAgeInDays;
                        // One column per day of the card's MaxAgeInDays. Example: 14 gives today
                        // plus 13 earlier days.
                        List<DetailsPageDataHistroyColumnModel> historySectionValueColumns = new List<DetailsPageDataHistroyColumnModel>(valueColumnCount);

                        for (int columnValueIndex = 0; columnValueIndex < valueColumnCount; ++columnValueIndex) {
                            // Date names follow the current UI language rather than the system
                            // culture.
                            CultureInfo ci = new CultureInfo(cMultiLanguageSupport.CurrentLanguage);

                            // The localized short date format falls back to "ddd. dd.MM." when no
                            // format text is configured.
                            string displayContent = columnValueIndex == 0 ? cMultiLanguageSupport.GetItem("Global.Date.Today") : DateTime.Today.AddDays(-columnValueIndex).ToString(cMultiLanguageSupport.GetItem("Global.Date.Format.ShortDateWithDay", "ddd. dd.MM."), ci);
                            // Column header colours summarize the whole category for that day,
                            // from dynamic tables.
                            enumHighlightColor highlightColor = GetSummaryStatusColor(historyCategory.States, false, columnValueIndex);
                       
                            var CellContentItem = new DetailsPageDataHistroyColumnModel {
                                ColumnValues = new List<DetailsPageDataHistoryValueModel>(),
                                Content = displayContent,
                                HighlightColor = highlightColor
                            };

                            historySectionValueColumns.Add(CellContentItem);
                        }

                        // Fill the columns with the Content
                        foreach (cHealthCardStateBase healthCardState in historyCategory.States) {
                            if (!healthCardState.IsHidden) {
                                // States without a table address, such as aggregations, are always
                                // shown; states whose table is not cached are skipped.
                                if (!(healthCardState.DatabaseInfo != null && !HealthCardRawData.Tables.ContainsKey(healthCardState.DatabaseInfo.ValueTable))) {
                                    // Add Title Value for the row
                                    DetailsPageDataHistoryValueModel valueColumn = GetTitleColumnOfHealthCardState(healthCardState);

                                    // A null title is left out of the title column, while the
                                    // values are still added below.
                                    if (valueColumn != null) {
                                        titleColumnValue.ColumnValues.Add(valueColumn);
                                    }

                                    // add values to the column
                                    ProcessHealthCardState(healthCardState, valueColumnCount, false, ref historySectionValueColumns);

                                    // fill in all subtree states as well
                                    if (healthCardState is cHealthCardStateAggregation aggregation) {
                                        // The direct children of an aggregation follow as sub
                                        // rows, each with its own title and cells.
                                        foreach (cHealthCardStateBase state in aggregation.States) {
                                            if (!state.IsHidden) {
                                                DetailsPageDataHistoryValueModel titleColumn = GetTitleColumnOfHealthCardState(state);

                                                if (state != null) {
                                                    // Sub rows get the sub value style so the view can
                                                    // indent them under their aggregation.
                                                    titleColumn.PresentationStyle = enumHistoryTitleType.subValue;
                                                    titleColumnValue.ColumnValues.Add(titleColumn);
                                                }

                                                // Each child adds its own cells to every column,
                                                // keeping the rows in step with the titles just
                                                // added.
                                                ProcessHealthCardState(state, valueColumnCount, false, ref historySectionValueColumns);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Finally add generated columns with title to the historysection's value list
                        historyData.Add(new cDetailsPageDataHistoryDataModel() { 
                            TitleColumn = titleColumnValue,
                            ValueColumns = historySectionValueColumns
                        });
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return historyData;
        }

        /// <summary>
        /// Gets a cContainerData containing the refreshed version of a ContainerHelper.
        /// The ContainerHelper is a deep copy of the actual containerstate definition except, that all value based properties arent current. 
        /// So this function returns the current containerdata only containing the value of an item inside the container at the current point in time requested via index.
        /// </summary>
        /// <param name="containerHelper">The index of value inside the container collection.</param>
        /// <param name="index">The container collection element (value) to return.</param>
        /// <returns>Returns a current value version of the requested containercollection element.</returns>
        private IContainerData GetContainerDataAtIndexFromHelper(IContainerHelperClass containerHelper, int index = 0) {
            IContainerData containerData = null;

            try {
                // Construct a valid containerData based on the current state values and structure depending on the its containerDataHelper type.
                switch (containerHelper) {
                    // Just replace the containerData with the current value.
                    case cContainerValueHelper containerValueHelper: {
                        // An index past the helper's values gives an empty display text instead of
                        // an error.
                        string displayValue = string.Empty;
                        cEditableValueInformationBase editableValueInformation = containerValueHelper.EditableValueInformation;
                        if (containerValueHelper.RawValues.Count > index) {
                            displayValue = cHealthCardStateBase.GetDisplayValue(containerValueHelper.RawValues[index], containerValueHelper.DisplayType, false);

                            if (editableValueInformation != null) {
                                // The edit info object comes from the helper, so the raw value for
                                // this index is written onto that shared instance.
                                editableValueInformation.CurrentValue = containerValueHelper.RawValues[index];
                            }
                        }

                        string maximizeValue = string.Empty;
                        // Maximized values are indexed the same way and fall back to an empty
                        // text.
                        if (containerValueHelper.RawMaximizeValues.Count > index) {
                            maximizeValue = cHealthCardStateBase.GetDisplayValue(containerValueHelper.RawMaximizeValues[index], containerValueHelper.DisplayType, false);
                        }

                        containerData = new cContainerValue {
                            DisplayValue = displayValue,
                            MaximizeValue = maximizeValue,
                            FontSize = containerValueHelper.FontSize,
                            FontWeight = containerValueHelper.FontWeight,
                            Description = containerValueHelper.Description,
                            IsEditOnly = containerValueHelper.IsEditOnly,
                            EditableValueInformation = editableValueInformation
                        };
                        break;
                    }
                    // Replace the icon and color values based on the index.
                    case cContainerIconHelper containerIconHelper:
                        // An index past the icon list yields a placeholder icon with no colour.
                        containerData = new cContainerIcon(enumInternIcons.Undefined, enumHighlightColor.none);
                        if (containerIconHelper.Icons.Count > index) {
                            // The icon instance from the helper's list is returned itself, not a
                            // copy.
                            containerData = containerIconHelper.Icons[index];
                        }

                        break;
                    // Replace the values of the stackPanelData based on the given index. Maintain all the stackpanelData elements except for their avlue versions.
                    case cContainerStackPanelHelper containerStackPanelHelper: {
                        List<IContainerData> stackPanelContainerDatas = new List<IContainerData>();
                        // Children of a stack panel are resolved recursively with the same index,
                        // so nested elements show the same value row.
                        foreach (IContainerHelperClass helperClass in containerStackPanelHelper.StackPanelHelperData) {
                            try {
                                IContainerData containerDataItem = GetContainerDataAtIndexFromHelper(helperClass, index);
                                stackPanelContainerDatas.Add(containerDataItem);
                            } catch (Exception e) {
                                // A failing child is logged and left out of the panel, while its
                                // siblings are still shown.
                                cLogManager.LogException(e);
                            }
                        }

                        containerData = new cContainerStackPanel {
                            StackPanelData = stackPanelContainerDatas,
                            Orientation = containerStackPanelHelper.Orientation
                        };
                        break;
                    }
                    // Contentcontainer are the only one which aren't based on values and do not have an idex, so just get the content and add it into a new container content and return.
                    case cContainerContentHelper containerContentHelper: {
                        // The content wrapper passes the index through to its single child.
                        IContainerData containerData1 = GetContainerDataAtIndexFromHelper(containerContentHelper.Content, index);

                        containerData = new cContainerPrimaryContent {
                            Value = containerData1
                        };
                        break;
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return containerData;
        }

        /// <summary>
        /// Converts the System.Enum based font-weight to a valid font-weight.
        /// </summary>
        /// <param name="configFontWeight">The fontweight to convert to System.Windows.FontWeight.</param>
        private FontWeight GetFontWeightFromConfigFontWeight(enumFontWeights configFontWeight) {
            // Normal is the result for any enum value without a matching case.
            FontWeight output = FontWeights.Normal;
            try {
                switch (configFontWeight) {
                    case enumFontWeights.Thin: {
                        output = FontWeights.Thin;
                        break;
                    }
                    case enumFontWeights.ExtraLight: {
                        output = FontWeights.ExtraLight;
                        break;
                    }
                    case enumFontWeights.UltraLight: {
                        output = FontWeights.UltraLight;
                        break;
                    }
                    case enumFontWeights.Light: {
                        output = FontWeights.Light;
                        break;
                    }
                    case enumFontWeights.Normal: {
                        output = FontWeights.Normal;
                        break;
                    }
                    case enumFontWeights.Regular: {
                        output = FontWeights.Regular;
                        break;
                    }
                    case enumFontWeights.Medium: {
                        output = FontWeights.Medium;
                        break;
                    }
                    case enumFontWeights.DemiBold: {
                        output = FontWeights.DemiBold;
                        break;
                    }
                    case enumFontWeights.SemiBold: {
                        output = FontWeights.SemiBold;
                        break;
                    }
                    case enumFontWeights.Bold: {
                        output = FontWeights.Bold;
                        break;
                    }
                    case enumFontWeights.ExtraBold: {
                        output = FontWeights.ExtraBold;
                        break;
                    }
                    case enumFontWeights.UltraBold: {
                        output = FontWeights.UltraBold;
                        break;
                    }
                    case enumFontWeights.Black: {
                        output = FontWeights.Black;
                        break;
                    }
                    case enumFontWeights.Heavy: {
                        output = FontWeights.Heavy;
                        break;
                    }
                    case enumFontWeights.ExtraBlack: {
                        output = FontWeights.ExtraBlack;
                        break;
                    }
                    case enumFontWeights.UltraBlack: {
                        output = FontWeights.UltraBlack;
                        break;
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }

        /// <summary>
        /// Gets a dummy container data for the modifypage selection dialogs.
        /// </summary>
        /// <param name="stateContainerElementConfig">The container element to get the placeholder from.</param>
        /// <returns>Returns a placeholder container data.</returns>
        private IContainerData GetPlaceHolderContainerDataFromConfigElement(IStateContainerElement stateContainerElementConfig) {
            IContainerData output = null;

            try {
                switch (stateContainerElementConfig) {
                    case cHealthCardStateStylable stateStylable: {
                        FontWeight fontWeight = GetFontWeightFromConfigFontWeight(stateStylable.FontWeight);
                        // Placeholders show the state's name instead of a value, for the selection
                        // dialogs of the modify page.
                        output = new cContainerValue {
                            DisplayValue = stateStylable.Names.GetValue(),
                            FontSize = stateStylable.FontSize,
                            FontWeight = fontWeight,
                            Description = GetTitleColumnOfHealthCardState(stateStylable).ContentDescription
                        };
                        break;
                    }
                    case cHealthCardStateIconTranslation _:
                        // Icon placeholders always show the same fixed internal icon, whatever
                        // their translation.
                        output = new cContainerIcon {
                            IconType = enumIconType.Internal,
                            IconName = "f4sd"
                        };
                        break;
                    case cHealthCardStateStackPanel stackPanelState: {
                        Orientation orientation = Orientation.Horizontal;
                        // The orientation is parsed by name. A failed parse leaves Horizontal, the
                        // default of the WPF enum.
                        Enum.TryParse(stackPanelState.Orientation.ToString(), out orientation);

                        List<IContainerData> stackPanelData = new List<IContainerData>();
                        // Children are turned into placeholders recursively, keeping the panel's
                        // structure.
                        foreach (IStateContainerElement container in stackPanelState.Children) {
                            IContainerData item = GetPlaceHolderContainerDataFromConfigElement(container);
                            stackPanelData.Add(item);
                        }

                        output = new cContainerStackPanel {
                            Orientation = orientation,
                            StackPanelData = stackPanelData
                        };

                        break;
                    }
                    case cHealthCardStateContainerContent contentContainer: {
                        // The wrapped element is turned into a placeholder the same way.
                        IContainerData containerData = GetPlaceHolderContainerDataFromConfigElement(contentContainer.Content);

                        output = new cContainerPrimaryContent {
                            Value = containerData
                        };

                        break;
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }

        /// <summary>
        /// Gets a valid container helper class object based on a statecontainer element definition.
        /// </summary>
        /// <param name="stateContainerElementConfig">The config element to get the container helper for.</param>
        /// <returns>Returns a valid helperclass object or null if there comes a null object in or no type matches.</returns>
        private IContainerHelperClass GetContainerHelperFromConfigElement(IStateContainerElement stateContainerElementConfig) {
            IContainerHelperClass output = null;

            try {
                // Case order decides the branch when an element matches more than one of these
                // types. Types that match none give null.
                switch (stateContainerElementConfig) {
                    case cHealthCardStateStylable stateStylable: {
                        // Container values are always read from dynamic tables and padded by
                        // starting index, so index i means i days back.
                        List<object> rawValues = GetStateValues(stateStylable.DatabaseInfo, false);
                        enumHealthCardDisplayTypes displayType = stateStylable.DisplayType;
                        // The maximized values use their own address and the same day alignment.
                        List<object> rawMaximizedValues = GetStateValues(stateStylable.MaximizedDatabaseInfo, false);
                        FontWeight fontWeight = GetFontWeightFromConfigFontWeight(stateStylable.FontWeight);
                        cEditableValueInformationBase editInformation = null;
                        if (stateStylable.EditInfo != null) {
                            switch (stateStylable.EditInfo) {
                                case cStateEditableSelection selection:
                                    List<KeyValuePair<object, string>> selectionValues = GetEditInformationSelectionValues(stateStylable, false);


                                    editInformation = new cEditValueInformationSelection {
                                        DatabaseInfo = stateStylable.DatabaseInfo,
                                        SelectionValues = selectionValues,
                                        Description = stateStylable.Names.GetValue()
                                    };

                                    break;
                                case cStateEditableText text:
                                    editInformation = new cEditValueInformationText {
                                        DatabaseInfo = stateStylable.DatabaseInfo,
                                        Description = stateStylable.Names.GetValue()
                                    };

                                    break;
                            }
                        }

                        // Required is taken from the element's own flag, and
                        // GetContainerDataFromConfig uses it to drop incomplete rows.
                        output = new cContainerValueHelper {
                            RawValues = rawValues,
                            RawMaximizeValues = rawMaximizedValues,
                            DisplayType = displayType,
                            Description = GetTitleColumnOfHealthCardState(stateStylable).ContentDescription,
                            FontSize = stateStylable.FontSize,
                            FontWeight = fontWeight,
                            EditableValueInformation = editInformation,
                            IsValueRequired = stateContainerElementConfig.IsRequired
                        };
                        break;
                    }
                    case cHealthCardStateIconTranslation iconTranslationState: {
                        // One icon is produced per raw value, aligned by day offset like the other
                        // helpers.
                        List<object> rawValues = GetStateValues(iconTranslationState.DatabaseInfo, false);
                        ITranslatorObject iconTranslation = cF4SDHealthCardConfig.GetTranslationsWithName(iconTranslationState, iconTranslationState.Translation);
                        List<cContainerIcon> icons = new List<cContainerIcon>();
                        foreach (object rawValue in rawValues) {
                            string iconName = "none";
                            enumIconType iconType = enumIconType.Internal;
                            enumHighlightColor highlightColor = enumHighlightColor.none;

                            // Get a valid translator preset.
                            if (iconTranslation is cHealthCardIconTranslator healthCardIconTranslator) {
                                // The raw value is matched with Contains against each entry's
                                // value list, and the default entry is used when nothing matches.
                                cHealthCardIconTranslator.cIconEntry iconEntry = healthCardIconTranslator.IconTranslations.FirstOrDefault(tempTranslation => tempTranslation.Values.Contains(rawValue)) ?? healthCardIconTranslator.DefaultIconTranslation;
                                if (iconEntry != null) {
                                    iconName = iconEntry.Icon.Name;
                                    iconType = iconEntry.Icon.IconType;
                                    // The state level is mapped to a colour; None and other levels
                                    // stay without colour.
                                    switch (iconEntry.StateLevel) {
                                        case enumHealthCardStateLevel.Ok:
                                            highlightColor = enumHighlightColor.green;
                                            break;
                                        case enumHealthCardStateLevel.Warning:
                                            highlightColor = enumHighlightColor.orange;
                                            break;
                                        case enumHealthCardStateLevel.Error:
                                            highlightColor = enumHighlightColor.red;
                                            break;
                                        case enumHealthCardStateLevel.Info:
                                            highlightColor = enumHighlightColor.blue;
                                            break;
                                    }

                                    // The tooltip falls back to an empty text when no description
                                    // is configured.
                                    string toolTipText = iconEntry.Descriptions.GetValue(null, string.Empty);

                                    icons.Add(new cContainerIcon {
                                        IconName = iconName,
                                        IconType = iconType,
                                        HighlightColor = highlightColor,
                                        ToolTipText = toolTipText
                                    });

                                }
                            }
                        }
                        // A raw value with neither a matching entry nor a default adds no icon, so
                        // later icons move up one index.
                        output = new cContainerIconHelper {
                            Icons = icons,
                            IsValueRequired = stateContainerElementConfig.IsRequired
                        };
                        break;
                    }
                    case cHealthCardStateStackPanel stackPanelState: {
                        // Get the StackPanel direction
                        Orientation orientation = Orientation.Horizontal;
                        // Orientation is parsed by name as in the placeholder builder.
                        Enum.TryParse(stackPanelState.Orientation.ToString(), out orientation);

                        // Get the stackPanel children to insert regarding to their value count property
                        List<IContainerHelperClass> stackPanelHelperData = new List<IContainerHelperClass>();
                        foreach (IStateContainerElement container in stackPanelState.Children) {
                            // Children are built recursively, so nested panels hold their
                            // children's values per index.
                            IContainerHelperClass helperClass = GetContainerHelperFromConfigElement(container);

                            stackPanelHelperData.Add(helperClass);
                        }

                        output = new cContainerStackPanelHelper {
                            Orientation = orientation,
                            StackPanelHelperData = stackPanelHelperData,
                            IsValueRequired = stateContainerElementConfig.IsRequired
                        };

                        break;
                    }
                    case cHealthCardStateContainerContent contentContainer: {
                        IContainerHelperClass containerData = GetContainerHelperFromConfigElement(contentContainer.Content);
                        // The wrapper counts as required when it or its content is marked
                        // required.
                        output = new cContainerContentHelper {
                            Content = containerData,
                            IsValueRequired = stateContainerElementConfig.IsRequired || containerData.IsValueRequired
                        };
                        break;
                    }
                    // Editable states without an address produce nothing unless they have edit
                    // info.
                    case cHealthCardStateEditable state: {
                        cEditableValueInformationBase editInformation = null;
                        if (state.EditInfo != null) {
                            switch (state.EditInfo) {
                                case cStateEditableSelection selection:
                                    List<KeyValuePair<object, string>> selectionValues = GetEditInformationSelectionValues(state, false);

                                    editInformation = new cEditValueInformationSelection {
                                        DatabaseInfo = state.DatabaseInfo,
                                        SelectionValues = selectionValues,
                                        Description = state.Names.GetValue()
                                    };

                                    break;
                                case cStateEditableText text:
                                    editInformation = new cEditValueInformationText {
                                        DatabaseInfo = state.DatabaseInfo,
                                        Description = state.Names.GetValue()
                                    };
                                    break;
                            }

                            // The state name is the only raw value, so the element fills exactly
                            // one row and is shown only in edit mode.
                            output = new cContainerValueHelper {
                                RawValues = new List<object>() { state.Names.GetValue() },
                                IsEditOnly = true,
                                EditableValueInformation = editInformation,
                                IsValueRequired = stateContainerElementConfig.IsRequired
                            };
                        }
                        break;
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }

        /// <summary>
        /// Gets the containerCollectionData containing the current configuration of the container collections.
        /// </summary>
        /// <returns>Returns a list of cContainerCollectionData based on the current healthcard container collection configuration.</returns>
        private List<cContainerCollectionData> GetContainerCollectionData() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            List<cContainerCollectionData> output = new List<cContainerCollectionData>();
            try {
                // A card without a customizable section yields an empty list.
                cHealthCardCustomizableSection customizableSection = SelectedHealthCard.CustomizableSection;
                
                if(customizableSection == null) {
                    return output;
                }

                // Get all containerCollections from the helath card data 
                foreach (cHealthCardStateContainerList healthCardStateContainerList in customizableSection.ContainerList) {
                    try {
                        // Null lists in the config are skipped instead of ending the loop.
                        if (healthCardStateContainerList == null) {
                            continue;
                        }

                        // Generate a container data collection for each healthCardStateContainerList.
                        cContainerCollectionData containerDataCollection = new cContainerCollectionData() {
                            ColumnSpan = healthCardStateContainerList.ColumnSpan,
                        };

                        // Get all container collections from healthCardStateContainerList collection
                        foreach (cHealthCardStateContainer containerConfig in healthCardStateContainerList.StateContainers) {
                            // Each container can add several rows, one per value index that passed
                            // the required check.
                            List<cContainerData> containerDatas = GetContainerDataFromConfig(containerConfig);

                            containerDataCollection.AddRange(containerDatas);
                        }

                        // An exception in one container list is logged and only that list is left
                        // out; the others are still built.
                        output.Add(containerDataCollection);
                    } catch (Exception e) {
                        cLogManager.LogException(e);
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return output;
        }

        /// <summary>
        /// Gets the cDetailsPageData:
        /// Includes the data context for the <see cref="DetailsPage">DetailsPage</see> view.
        /// Containing the header data, data history data, widget data and menu data.
        /// It also ignores the header data, as there might be header data which is outdated now.        
        /// </summary>
        /// <returns>Retruns the data context of the DetailsPage view, but without any header information, as there are called asynchronously.</returns>
        public cDetailsPageData GetDetailsPageDataWithoutHeading() {
            cDetailsPageData dataToReturn = new cDetailsPageData();

            try {
                // Without a selected card, an empty model is returned.
                if (SelectedHealthCard == null) {
                    return dataToReturn;
                }

                dataToReturn.DataProvider = dataProvider;
                
                // The parts are built in order on the calling thread; the headings are left out so
                // that cached headings are not replaced by outdated ones.
                dataToReturn.WidgetData = GetWidgetData();                
                dataToReturn.DataHistoryList = GetDetailsPageHistoryData();
                dataToReturn.DataContainerCollectionList = GetContainerCollectionData();
                dataToReturn.MenuBarData = GetMenuBarData();
                
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return dataToReturn;
        }

        /// <summary>
        /// Gets the cDetailsPageData:
        /// Includes the data context for the <see cref="DetailsPage">DetailsPage</see> view.
        /// Containing the header data, data history data, widget data and menu data.
        /// </summary>
        /// <returns>Retruns the complete data context of the DetailsPage view.</returns>
        public async Task<cDetailsPageData> GetDetailsPageData() {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            cDetailsPageData dataToReturn = new cDetailsPageData();
            try {
                if (SelectedHealthCard == null) {
                    return dataToReturn;
                }

                dataToReturn.DataProvider = dataProvider;
                // Unlike the variant without headings, the headings and their online status are
                // awaited first.
                dataToReturn.HeadingData = await GetHeadingData();
                dataToReturn.WidgetData = GetWidgetData();                
                dataToReturn.DataHistoryList = GetDetailsPageHistoryData();
                dataToReturn.DataContainerCollectionList = GetContainerCollectionData();
                dataToReturn.MenuBarData = GetMenuBarData();
            } catch (Exception e) {
                cLogManager.LogException(e);
            } finally {
                cLogManager.LogMethodEnd(CM);
            }

            return dataToReturn;
        }
        #endregion DetailsPageData

        /// <summary>
        /// Replaces cached named parameters in a string.
        /// </summary>
        /// <param name="rawString">String with "%" as wildcard indices as open and close tokens.</param>
        /// <returns>Returns the named parameters replaced in the string.</returns>
        public string ReplaceNamedParameters(string rawString, bool shouldUseHtml = false) {
            string output = rawString;
            try {
                // Every named parameter except copy templates is replaced, in both its label and
                // its value form.
                foreach (KeyValuePair<string, cNamedParameterEntryBase> item in dataProvider.NamedParameterEntries) {
                    try {
                        if (item.Value is cNamedParameterEntryCopyTemplate) {
                            continue;
                        }

                        string parameterName = item.Key;

                        // The label gets a colon appended. Example: a title "User" and value
                        // "jdoe" turn "%U.Label% %U.Value%" into "User: jdoe".
                        var (titleValue, contentValue) = item.Value.GetTitleValuePair();
                        string title = $"{titleValue}:";
                        string content = contentValue;

                        // For HTML output only the value form changes; the label stays plain text.
                        if(shouldUseHtml) {
                            content = item.Value.GetHtmlValue();
                        }

                        output = output.Replace("%" + parameterName + ".Label%", title);
                        output = output.Replace("%" + parameterName + ".Value%", content);
                    } catch {
                    }
                }

                // Replace unused Parameters.
                bool stopReplace = false;
                // Any token still present after the replacements is removed, so unknown parameters
                // do not appear in the output.
                while (!stopReplace) {
                    int labelTokenIndex = output.IndexOf(".Label%");
                    int valueTokenIndex = output.IndexOf(".Value%");
                    int firstTokenIndex = -1;

                    // The earliest of the two token ends is chosen, and -1 means none is left.
                    if (labelTokenIndex < 0) {
                        firstTokenIndex = valueTokenIndex;
                    } else if (valueTokenIndex < 0) {
                        firstTokenIndex = labelTokenIndex;
                    } else {
                        firstTokenIndex = Math.Min(labelTokenIndex, valueTokenIndex);
                    }

                    if (firstTokenIndex < 0) {
                        stopReplace = true;
                        continue;
                    }

                    string substring = output.Substring(0, firstTokenIndex);
                    // The opening percent sign is the last one before the token end.
                    labelTokenIndex = substring.LastIndexOf("%");

                    if (labelTokenIndex >= 0) {
                        // The seven added characters cover ".Label%" or ".Value%". Example: in "a
                        // %X.Value% b" the opening sign is at 2 and the token at 4, giving a
                        // length of 4 + 7 - 2 = 9, i.e. "%X.Value%".
                        substring = output.Substring(labelTokenIndex, firstTokenIndex + 7 - labelTokenIndex);
                        output = output.Replace(substring, "");
                    } else {
                        // The loop also stops when no opening sign is found before the token end.
                        stopReplace = true;
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }

            return output;
        }

        /// <summary>
        /// Checks for updates on named parameter config elements. If the configuration changed it generates a new named parameter object.
        /// </summary>
        /// <returns></returns>
        public void UpdateNamedParameterEntries() {
            try {
                // Each named parameter of the selected card is added once. Existing entries are
                // kept, so the first registration of a name stays in place.
                foreach (KeyValuePair<string, cHealthCardNamedParameter> item in cHealthCardPrerequisites.GetNamedParameters(SelectedHealthCard)) {
                    // Named parameters without a parameter name cannot be keyed and are skipped.
                    if (item.Value.ParameterName == null) {
                        continue;
                    }

                    string title = item.Value.Names.GetValue();

                    cHealthCardStateBase.GetDisplayValue(GetStateValueAt(item.Value.DatabaseInfo, 0, true), item.Value.Display, false);

                    // The pointer entry keeps the address and display settings and is not given a
                    // fixed value.
                    if (!dataProvider.NamedParameterEntries.ContainsKey(item.Value.ParameterName)) {
                        dataProvider.NamedParameterEntries.Add(item.Value.ParameterName, new cNamedParameterEntryPointer(dataProvider, item.Value.DatabaseInfo, item.Value.Display) {
                            Title = title
                        });
                    }
                }

                // The default copy template is always available under "Copy_default".
                if (!dataProvider.NamedParameterEntries.ContainsKey("Copy_default")) {
                    string defaultItemTemplateName = cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.DefaultTemplate.Name;

                    dataProvider.NamedParameterEntries.Add("Copy_default", new cNamedParameterEntryCopyTemplate(dataProvider, defaultItemTemplateName));
                }

                // Each copy template is added under "Copy_" plus its key, unless that name is
                // already taken.
                foreach (KeyValuePair<string, cCopyTemplate> item in cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.CopyTemplates) {
                    string parameterName = "Copy_" + item.Key;

                    if (!dataProvider.NamedParameterEntries.ContainsKey(parameterName)) {
                        dataProvider.NamedParameterEntries.Add(parameterName, new cNamedParameterEntryCopyTemplate(dataProvider, item.Key));
                    }
                }
            } catch (Exception e) {
                cLogManager.LogException(e);
            }
        }
    }
}
