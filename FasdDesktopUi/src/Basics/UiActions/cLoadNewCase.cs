/*
 * Loads a support case from a picked search hit in two steps that share instance state.
 * TrySetCaseIdentities turns the clicked menu item's search results into the Identities list. For
 * a plain hit it looks up related records, and when more than one comes back it fills the result
 * control with a labelled choice list and stops. RunUiActionAsync then closes any open case and
 * picks a main identity, user first and computer second. It gets a data provider, fetches the
 * health card tables through SetViewData, fills the slim and details windows and starts a direct
 * connection in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.CustomMessageBox;
using FasdDesktopUi.Pages.DetailsPage;
using FasdDesktopUi.Pages.DetailsPage.Models;
using FasdDesktopUi.Pages.DetailsPage.UserControls;
using FasdDesktopUi.Pages.SlimPage;
using FasdDesktopUi.Pages.SlimPage.Models;
using FasdDesktopUi.Config;

namespace FasdDesktopUi.Basics.UiActions
{
    /// <summary>
    /// One instance carries Identities, storedRelations and requiredInformationClasses from the
    /// selection step to the load step. The choice list keeps a reference to this same object, so a
    /// later pick from that list builds on the state already gathered.
    /// </summary>
    public class cLoadNewCase: cUiActionBase
    {
        /// <summary>
        /// Relations of a user hit, grouped by the information class mapped from each relation's
        /// Type. It is null when the last default hit was not a user. It is handed to
        /// GetDataProviderFor and then replaced by the provider's own StoredRelations.
        /// </summary>
        private Dictionary<enumFasdInformationClass, List<cF4sdApiSearchResultRelation>> storedRelations;
        /// <summary>
        /// Information classes the health card must match in SetViewData. A new default search
        /// resets it to the hit's single class, and applying additional relations empties it.
        /// </summary>
        private List<enumFasdInformationClass> requiredInformationClasses;

        /// <summary>
        /// Set to true only at the very end of a successful SetViewData. Nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool Status { get; set; }
        /// <summary>
        /// Holds at most one entry per information class, because UpdateCaseIdentitiesAsync updates
        /// an existing entry of the same class instead of adding another.
        /// </summary>
        public List<cF4sdIdentityEntry> Identities { get; set; } = new List<cF4sdIdentityEntry>();
        public cFasdApiSearchResultDefault LastSelectedSearchResult { get; private set; }
        /// <summary>
        /// When non-empty, the first entry of each list is merged into Identities after the
        /// relation lookup, and TrySetCaseIdentities then reports success without offering a
        /// choice.
        /// </summary>
        public Dictionary<string, List<cFasdApiSearchResultDefault>> AdditionalRelations { get; set; }

        /// <summary>
        /// Stores the given list reference itself rather than a copy. A later Clear on
        /// requiredInformationClasses therefore empties the caller's list too.
        /// </summary>
        public void SelectInformationClassesForLoad(List<enumFasdInformationClass> informationClasses)
        {
            try
            {
                requiredInformationClasses = informationClasses;
            }
            catch (Exception CatchException)
            {
                cLogManager.LogException(CatchException);
            }
        }

        /// <summary>
        /// Frees icon slots 0 to 2 by moving every existing positioned entry up by three, then
        /// appends three ticket entries at those slots. For example, existing indices 0 and 2
        /// become 3 and 5. Of the three entries, only "Forward ticket" carries an action, a custom
        /// dialog shown as enabled.
        /// </summary>
        private void AddTicketMenuBarData(List<cMenuDataBase> menuBarData)
        {
            try
            {
                foreach (cMenuDataBase menuData in menuBarData)
                {
                    // Negative indices are left unchanged, so entries without an icon position
                    // stay without one.
                    if (menuData.IconPositionIndex >= 0)
                    {
                        menuData.IconPositionIndex += 3;
                    }
                }

                // The new entries go to the end of the list, but their IconPositionIndex places
                // them first among the icons.
                menuBarData.Add(new cMenuDataBase
                {
                    MenuText = "Create ticket",
                    MenuIcon = "f4sd",
                    MenuIconType = enumIconType.Material,
                    IconPositionIndex = 0
                });

                menuBarData.Add(new cMenuDataBase
                {
                    MenuText = "Forward ticket",
                    MenuIcon = "f4sd",
                    MenuIconType = enumIconType.Material,
                    IconPositionIndex = 1,
                    UiAction = new cShowCustomDialog("ForwardTicket") {
                         Display = enumActionDisplayType.enabled
                    }
                });

                menuBarData.Add(new cMenuDataBase
                {
                    MenuText = "Close ticket",
                    MenuIcon = "f4sd",
                    MenuIconType = enumIconType.Material,
                    IconPositionIndex = 2
                });
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Fills both page views for the given provider. The health card must match
        /// requiredInformationClasses, otherwise an error box is shown and Status stays unchanged.
        /// The table set is the selected card's required tables plus any tables the custom dialog
        /// config needs for the card's classes. The raw data is requested for all current
        /// Identities, and only then are the slim and details data built and pushed to the views.
        /// </summary>
        private async Task SetViewData(cDataProviderBase dataProvider, bool isNewCase)
        {
            try
            {
                if (!dataProvider.HealthCardDataHelper.TryGetHealthcard(requiredInformationClasses))
                {
                    cLogManager.LogEntry("Couldn't find a matching healthcard.", LogLevels.Error);
                    CustomMessageBox.Show(cMultiLanguageSupport.GetItem("SearchBar.NoValidHealthcard"), "Load new case",
                                          enumHealthCardStateLevel.Error);

                    return;
                }

                // Uses the first open SlimPageView and DetailsPageView windows. Both are pointed
                // at the provider before any data is fetched.
                FasdDesktopUi.Pages.SlimPage.SlimPageView SlimPageView = Application.Current.Windows.OfType<SlimPageView>().FirstOrDefault();
                FasdDesktopUi.Pages.DetailsPage.DetailsPageView DetailsPageView = Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault();
                SlimPageView.SetDataProvider(dataProvider);
                DetailsPageView.SetDataProvider(dataProvider);

                // Set Slimpageviews
                HashSet<string> requiredTables = cHealthCard.GetRequiredTables(dataProvider.HealthCardDataHelper.SelectedHealthCard);
                // Adding to the HashSet drops tables the dialog config shares with the health
                // card, so each table is requested once.
                if (cF4SDCustomDialogConfig.Instance != null)
                {
                    var dialogTables = cF4SDCustomDialogConfig.Instance.GetRequiredTables(dataProvider.HealthCardDataHelper.SelectedHealthCard.InformationClasses);
                    foreach (var table in dialogTables)
                    {
                        requiredTables.Add(table);
                    }
                }
                // The wait cursor stays until the finally block clears it. The MaxAge in the
                // request below falls back to 14 when the cockpit config or its health card
                // section is missing.
                Mouse.OverrideCursor = Cursors.Wait;

                // request table rawData for detailview
                bool isDataReceived = await dataProvider.HealthCardDataHelper.GetHealthCardRawDataAsync(new cF4sdHealthCardRawDataRequest() {
                    Identities = Identities,
                    Tables = requiredTables.ToList(),
                    MaxAge = cF4SDCockpitXmlConfig.Instance?.HealthCardConfig?.SearchResultAge ?? 14
                });

                // Only a new case records the request time. Reloading into an existing provider
                // keeps the earlier timestamp.
                if (isNewCase)
                    dataProvider.HealthCardDataHelper.LastDataRequest = DateTime.Now;

                // Both the log entry and the message box list every identity on its own line, e.g.
                // "\nX1 (Type: Computer)".
                if (!isDataReceived)
                {
                    string identities = "";
                    foreach (cF4sdIdentityEntry item in Identities)
                    {
                        identities += "\n" + item.Id + " (Type: " + item.Class + ")";
                    }
                    cLogManager.LogEntry("Error trying to receive healthcard data for following identities: " + identities, LogLevels.Error);
                    CustomMessageBox.Show("Error trying to receive healthcard data for following identities: " + identities, "Data Error",
                                          enumHealthCardStateLevel.Error);
                    return;
                }

                // Slim and details data are built from the raw tables already held by the helper,
                // so they must follow the successful raw data request.
                cSlimPageData SlimpageData = await dataProvider.HealthCardDataHelper.GetSlimPageData();
                cDetailsPageData detailsData = await dataProvider.HealthCardDataHelper.GetDetailsPageData();

                SlimPageView.SetPropertyValues(SlimpageData);
                DetailsPageView.SetPropertyValues(detailsData);

                Status = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                // Runs on every path, including the early returns and exceptions, so the cursor
                // never stays on Wait.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// A null list returns at once and keeps the previous storedRelations. Any other list, even
        /// an empty one, rebuilds the dictionary from scratch. Each group keeps the relations in
        /// the order they were passed in, which is the sorted order coming from
        /// ProcessSearchResultDefault.
        /// </summary>
        private void SetStoredRelations(List<cF4sdApiSearchResultRelation> resultRelations)
        {
            try
            {
                if (resultRelations == null)
                    return;

                storedRelations = new Dictionary<enumFasdInformationClass, List<cF4sdApiSearchResultRelation>>();

                foreach (cF4sdApiSearchResultRelation resultRelation in resultRelations)
                {
                    var sourceClass = cF4sdIdentityEntry.GetFromSearchResult(resultRelation.Type);
                    if (!storedRelations.ContainsKey(sourceClass))
                    {
                        storedRelations.Add(sourceClass, new List<cF4sdApiSearchResultRelation>());
                    }

                    storedRelations[sourceClass].Add(resultRelation);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Merges a search hit into Identities by information class and collects the classes whose
        /// Id changed. A relation hit carries several identities, and each is copied onto the
        /// existing entry of its class or added as a copy, so Identities holds no objects from the
        /// search result. A plain hit contributes one identity, whose class is derived from its
        /// Type. Cached tables of the changed classes are then dropped from the current provider.
        /// </summary>
        private async Task UpdateCaseIdentitiesAsync(cFasdApiSearchResultDefault searchResult)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                var updatedInformationClasses = new List<enumFasdInformationClass>();
                if (searchResult is cF4sdApiSearchResultRelation searchRelation)
                {
                    foreach (cF4sdIdentityEntry relationIdentity in searchRelation.Identities)
                    {
                        cF4sdIdentityEntry existingIdentity =
                            Identities.FirstOrDefault(identity => identity.Class == relationIdentity.Class);
                        if (existingIdentity != null)
                        {
                            //check if not identical id
                            if (!existingIdentity.Id.Equals(relationIdentity.Id))
                                updatedInformationClasses.Add(existingIdentity.Class);
                                
                            // CopyTo also runs when the ids match, so the other fields are
                            // refreshed without the class counting as updated.
                            relationIdentity.CopyTo(existingIdentity);
                        }
                        else
                        {
                            // A class seen for the first time is not added to
                            // updatedInformationClasses, so no tables are removed for it.
                            Identities.Add(relationIdentity.CreateCopy());
                        }
                    }
                }
                else
                {
                    enumFasdInformationClass informationClass = cF4sdIdentityEntry.GetFromSearchResult(searchResult.Type);
                    cF4sdIdentityEntry existingIdentity = Identities.FirstOrDefault(identity => identity.Class == informationClass);
                    if (existingIdentity != null)
                    {
                        // Example: an existing Computer entry with id "A" and a hit with id "B"
                        // changes the entry to "B" and marks Computer as updated. That drops the
                        // Computer tables and stops the direct connection below.
                        if (!existingIdentity.Id.Equals(searchResult.id))
                        {
                            existingIdentity.Id = searchResult.id;
                            updatedInformationClasses.Add(existingIdentity.Class);
                        }
                    }
                    else
                    {
                        Identities.Add(new cF4sdIdentityEntry { Id = searchResult.id, Class = informationClass });
                    }
                }

                cDataProviderBase.CurrentProvider?.HealthCardDataHelper?.RemoveTablesWithUpdatedIdentities(updatedInformationClasses);

                // stop direct connection, if we are in direct connection client and we will get a new machine identity
                if (updatedInformationClasses.Any(informationClass => informationClass == enumFasdInformationClass.Computer) == true)
                {
                    // A changed Computer identity is the only case that stops a running direct
                    // connection. Changes to other classes leave it running.
                    if (cDataProviderBase.CurrentProvider?.DirectConnectionHelper != null)
                    {
                        await cDataProviderBase.CurrentProvider?.DirectConnectionHelper?.DirectConnectionStop();
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        /// <summary>
        /// Returns false without touching any state when there are no additional relations.
        /// Otherwise it empties requiredInformationClasses and merges only the first entry of each
        /// list. It returns true even when every list turned out to be empty.
        /// </summary>
        private async Task<bool> TrySetIdentitiesFromAdditionalDataAsync()
        {
            try
            {
                if (AdditionalRelations == null || AdditionalRelations.Count <= 0)
                    return false;

                //clear previous Additional Relations
                requiredInformationClasses.Clear();

                // Lists are visited in dictionary order. A later list of the same class overwrites
                // the Id set by an earlier one.
                foreach (List<cFasdApiSearchResultDefault> list in AdditionalRelations.Values)
                {
                    cFasdApiSearchResultDefault relation = list.FirstOrDefault();
                    if (relation != null)
                        await UpdateCaseIdentitiesAsync(relation);
                }

                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Starts fresh case state for a plain search. It creates new Identities and required
        /// classes, taking only the first hit's class, and makes the first hit the
        /// LastSelectedSearchResult whose identity is merged. Relations are then fetched for all
        /// the given hits, typed by the first hit. It returns the sorted relations, or null on an
        /// exception.
        /// </summary>
        private async Task<List<cF4sdApiSearchResultRelation>> ProcessSearchResultDefault(List<cFasdApiSearchResultDefault> searchResultDefaultData)
        {
            try
            {
                Identities = new List<cF4sdIdentityEntry>();
                requiredInformationClasses = new List<enumFasdInformationClass>();

                cFasdApiSearchResultDefault firstSearchResultData = searchResultDefaultData.First();
                enumFasdInformationClass informationClass = cF4sdIdentityEntry.GetFromSearchResult(firstSearchResultData.Type);

                SelectInformationClassesForLoad(new List<enumFasdInformationClass> { informationClass });

                LastSelectedSearchResult = firstSearchResultData;
                await UpdateCaseIdentitiesAsync(LastSelectedSearchResult);

                List<cF4sdApiSearchResultRelation> resultRelations =
                    await cFasdCockpitCommunicationBase.Instance.GetSearchResultRelations(firstSearchResultData.Type, searchResultDefaultData);

                // Sorts by Type value descending, then ties by earlier LastUsed first, then by
                // lower UsingLevel. This order decides the order of the choice list and of each
                // storedRelations group.
                if (resultRelations?.Count > 0)
                {
                    // order by source type, last used date und using level.
                    resultRelations = resultRelations.OrderByDescending(relation => relation.Type).
                        ThenBy(relation => relation.LastUsed).ThenBy(relation => relation.UsingLevel).ToList();
                }

                // Only user hits keep their relations. Any other class sets storedRelations to
                // null, so a computer case does not inherit relations from an earlier user search.
                if (cF4sdIdentityEntry.GetFromSearchResult(firstSearchResultData.Type) ==
                    enumFasdInformationClass.User)
                    SetStoredRelations(resultRelations);
                else
                    storedRelations = null;

                return resultRelations;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Applies a relation the agent picked or that came straight from the search. Null does
        /// nothing. For a user relation it fetches that user's relations, using a plain hit that
        /// carries only the relation's id, and keeps requiredInformationClasses as they are. For
        /// any other class it narrows the required classes to that single class.
        /// </summary>
        private async Task ProcessSearchResultRelation(cF4sdApiSearchResultRelation searchResultRelationData)
        {
            try
            {
                if (searchResultRelationData == null)
                    return;

                await UpdateCaseIdentitiesAsync(searchResultRelationData);

                LastSelectedSearchResult = searchResultRelationData;

                if (cF4sdIdentityEntry.GetFromSearchResult(searchResultRelationData.Type) ==
                    enumFasdInformationClass.User)
                {
                    List<cF4sdApiSearchResultRelation> resultRelations =
                        await cFasdCockpitCommunicationBase.Instance.GetSearchResultRelations(searchResultRelationData.Type,
                            new List<cFasdApiSearchResultDefault> { new cFasdApiSearchResultDefault { id = searchResultRelationData.id } });

                    SetStoredRelations(resultRelations);
                }
                else
                {
                    enumFasdInformationClass informationClass = cF4sdIdentityEntry.GetFromSearchResult(searchResultRelationData.Type);
                    SelectInformationClassesForLoad(new List<enumFasdInformationClass> { informationClass });
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Result meaning: (false, null) for an empty list or a failure. (true, null) when the
        /// first item was already a relation and has been applied. (true, list) after a plain-hit
        /// lookup. Only the first item's runtime type picks the path.
        /// </summary>
        private async Task<(bool, List<cF4sdApiSearchResultRelation>)> TryGetSearchResultRelations(List<cFasdApiSearchResultDefault> searchResultData)
        {
            try
            {
                // With a null list the lifted comparison is false, so the check passes. First then
                // throws, and the catch returns (false, null).
                if (searchResultData?.Count <= 0)
                    return (false, null);

                if (searchResultData.First() is cF4sdApiSearchResultRelation searchResultRelationData)
                {
                    await ProcessSearchResultRelation(searchResultRelationData);
                    return (true, null);
                }

                List<cF4sdApiSearchResultRelation> resultRelationData = await ProcessSearchResultDefault(searchResultData);
                return (true, resultRelationData);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return (false, null);
        }

        /// <summary>
        /// Collects account type, account and domain from the relation's Infos. User relations fall
        /// back to the "account" and "domain" keys, computer relations to "relation_account" and
        /// "relation_domain". The account type has no fallback, and any key still missing stays
        /// null. Relations of other types, or with no Infos, give null.
        /// </summary>
        private cUserInfo GetUserInfo(cF4sdApiSearchResultRelation searchRelation)
        {
            try
            {
                if (searchRelation?.Infos == null)
                    return null;

                searchRelation.Infos.TryGetValue("UserAccountType", out string type);
                searchRelation.Infos.TryGetValue("UserAccount", out string account);
                searchRelation.Infos.TryGetValue("UserDomain", out string domain);

                switch (searchRelation.Type)
                {
                    case enumF4sdSearchResultClass.User:
                        if (string.IsNullOrEmpty(account))
                        {
                            searchRelation.Infos.TryGetValue("account", out account);
                        }
                        if (string.IsNullOrEmpty(domain))
                        {
                            searchRelation.Infos.TryGetValue("domain", out domain);
                        }
                        break;
                    case enumF4sdSearchResultClass.Computer:
                        if (string.IsNullOrEmpty(account))
                        {
                            searchRelation.Infos.TryGetValue("relation_account", out account);
                        }
                        if (string.IsNullOrEmpty(domain))
                        {
                            searchRelation.Infos.TryGetValue("relation_domain", out domain);
                        }
                        break;
                    default:
                        return null;
                }

                return new cUserInfo {
                    account = account,
                    domain = domain,
                    type = type
                };
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Builds the choice list in two passes. First it compares the user info of every
        /// non-ticket relation with that of the first one, and any mismatch sets different. Second
        /// it maps a label to each relation. When different is set, non-ticket labels come from a
        /// localized format picked by account type, filled with {0} name, {1} account and {2}
        /// domain.
        /// </summary>
        private void DrawResultRelations2(List<cF4sdApiSearchResultRelation> resultRelations, CustomSearchResultCollection customSearchResultCollection,
            string headerText)
        {
            try
            {
                if (resultRelations?.Count <= 0 || customSearchResultCollection == null)
                    return;

                // look first for user whc different types
                cUserInfo lastUserInfo = null;
                bool different = false;
                foreach (cF4sdApiSearchResultRelation resultRelation in resultRelations)
                {
                    // Tickets are skipped in both passes, so they never affect different and
                    // always keep their plain Name.
                    if (resultRelation.Type == enumF4sdSearchResultClass.Ticket) continue;

                    cUserInfo userInfo = GetUserInfo(resultRelation);
                    if (lastUserInfo == null)
                        lastUserInfo = userInfo;
                    else
                    {
                        // The first non-null user info stays the baseline. All three fields must
                        // match for the relations to count as the same user.
                        if (userInfo != null && !lastUserInfo.compare(userInfo))
                            different = true;
                    }
                }

                Dictionary<string, List<cFasdApiSearchResultDefault>> searchRelations = new Dictionary<string, List<cFasdApiSearchResultDefault>>();
                foreach (cF4sdApiSearchResultRelation resultRelation in resultRelations)
                {
                    string name = resultRelation.Name;
                    if (different && resultRelation.Type != enumF4sdSearchResultClass.Ticket && GetUserInfo(resultRelation) != null)
                    {
                        cUserInfo userInfo = GetUserInfo(resultRelation);
                        // "Local" and "Azure" get their own formats. Any other type, null
                        // included, gets the AdUser format.
                        switch (userInfo.type)
                        {
                            case "Local":
                                name = cMultiLanguageSupport.GetItem("UserSerach.AdvancedInfo.LocalUser");
                                break;
                            case "Azure":
                                name = cMultiLanguageSupport.GetItem("UserSerach.AdvancedInfo.AzureUser");
                                break;
                            default:
                                name = cMultiLanguageSupport.GetItem("UserSerach.AdvancedInfo.AdUser");
                                break;
                        }
                        name = string.Format(name, resultRelation.Name, userInfo.account, userInfo.domain);
                    }

                    // Labels are dictionary keys, so two relations with the same label keep only
                    // the later one.
                    searchRelations[name] = new List<cFasdApiSearchResultDefault>(1) { resultRelation };
                }

                customSearchResultCollection.SearchRelations = searchRelations;
                customSearchResultCollection.HeaderText = headerText;
                customSearchResultCollection.LoadAction = this;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }


        /// <summary>
        /// Builds a choice list from relation names and adds a suffix only to names that occur more
        /// than once. Example: two "Name1" relations with relation_account "acc1" and
        /// relation_domain "dom1" give "Name1 (acc1@dom1)". With only the account set, the label is
        /// "Name1 (acc1)". Duplicates with neither key set collapse into one entry, and the later
        /// relation wins.
        /// </summary>
        private void DrawResultRelations(List<cF4sdApiSearchResultRelation> resultRelations, CustomSearchResultCollection customSearchResultCollection, 
            string headerText)
        {
            try
            {
                if (resultRelations?.Count <= 0 || customSearchResultCollection == null)
                    return;

                Dictionary<string, List<cFasdApiSearchResultDefault>> searchRelations = new Dictionary<string, List<cFasdApiSearchResultDefault>>();
                foreach (cF4sdApiSearchResultRelation resultRelation in resultRelations)
                {
                    string tmp = string.Empty;
                    
                    // Counts the matching names across the whole list for each relation, so the
                    // cost grows with the square of the list length.
                    if (resultRelations.Count(val => val.Name == resultRelation.Name) > 1)
                    {
                        string relationAccount = string.Empty;
                        string relationDomain = string.Empty;
                        string account = null;
                        string domain = null;

                        if (resultRelation.Infos?.TryGetValue("relation_account", out account) == true)
                            relationAccount = account;
                        if (resultRelation.Infos?.TryGetValue("relation_domain", out domain) == true)
                            relationDomain = domain;

                        if (!string.IsNullOrEmpty(relationAccount) && !string.IsNullOrEmpty(relationDomain))
                            tmp = $" ({relationAccount}@{relationDomain})";
                        else if (!string.IsNullOrEmpty(relationAccount))
                            tmp = $" ({relationAccount})";
                        else if (!string.IsNullOrEmpty(relationDomain))
                            tmp = $" ({relationDomain})";
                    }
                        

                    searchRelations[resultRelation.Name + tmp] = new List<cFasdApiSearchResultDefault>() { resultRelation };
                }

                customSearchResultCollection.SearchRelations = searchRelations;
                customSearchResultCollection.HeaderText = headerText;
                customSearchResultCollection.LoadAction = this;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        
        /// <summary>
        /// Returns true when Identities are ready for RunUiActionAsync. Returns false when the
        /// input is unusable or a choice list was shown. A history collection sender returns true
        /// at once and leaves the identities untouched. Otherwise the result control's old results
        /// and relations are cleared and loading text is shown before the lookups run.
        /// </summary>
        public async Task<bool> TrySetCaseIdentities(object sender, UIElement UiLocation)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                if (sender is DetailsPageDataHistoryCollection detailsPageDataHistoryCollection)
                    return true;

                CustomSearchResultCollection customSearchResultCollection = UiLocation as CustomSearchResultCollection;
                if (customSearchResultCollection == null)
                    return false;

                CustomMenuItem selectedResultItem = sender as CustomMenuItem;
                if (selectedResultItem == null)
                    return false;

                cMenuDataSearchResult menuData = selectedResultItem.MenuData as cMenuDataSearchResult;
                if (menuData == null)
                    return false;

                List<cFasdApiSearchResultDefault> searchResultData = menuData.SearchResults;
                if (searchResultData?.Count <= 0)
                    return false;

                customSearchResultCollection.SearchResults = null;
                customSearchResultCollection.SearchRelations = null;
                customSearchResultCollection.LoadingStatusText = cMultiLanguageSupport.GetItem("Searchbar.Loading.Relations");

                (bool success, List<cF4sdApiSearchResultRelation> relations) = await TryGetSearchResultRelations(searchResultData);

                // if we got here, we had additional relation infos. Let this one pass.
                if (await TrySetIdentitiesFromAdditionalDataAsync())
                    return true;

                // A relation hit has already been applied by ProcessSearchResultRelation, so there
                // is nothing left to choose.
                if (success && relations == null)
                    return true;

                //add another stage when more relations to choose
                if (relations.Count > 1)
                {
                    // The user must pick one of the relations first. Returning false keeps the
                    // case from loading until that choice comes back.
                    DrawResultRelations2(relations, customSearchResultCollection, selectedResultItem.MenuData?.MenuText);
                    return false;
                }

                // With one relation it is applied directly. With none, FirstOrDefault gives null,
                // which ProcessSearchResultRelation ignores, so only the hit's own identity
                // remains.
                await ProcessSearchResultRelation(relations.FirstOrDefault());

                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return false;
        }

        /// <summary>
        /// A null dataProvider means a new case: any open case is closed, and the user identity is
        /// the main identity, with the computer identity as fallback. The provider is chosen from
        /// that identity and storedRelations. A provider passed in is reused without StartCase and
        /// without a new LastDataRequest.
        /// </summary>
        public override async Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout = false, cDataProviderBase dataProvider = null)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                bool isNewCase = false;
                cF4sdIdentityEntry mainIdentity =
                    Identities.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.User);

                if (dataProvider == null)
                {
                    // close old data provider and case
                    if (cDataProviderBase.CurrentProvider != null)
                    {
                        await cDataProviderBase.CurrentProvider?.CloseCaseAsync();
                    }

                    isNewCase = true;

                    if (mainIdentity == null)
                        mainIdentity = Identities.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.Computer);

                    if (mainIdentity == null)
                    {
                        cLogManager.LogEntry("Couldn't find neither a user identity nor a computer identity for this case.",
                            LogLevels.Error);
                        return;
                    }

                    // The provider's StoredRelations then replace the local relations at the next
                    // step.
                    dataProvider = cDataProviderBase.GetDataProviderFor(mainIdentity, storedRelations);
                }

                if (dataProvider == null)
                {
                    // Without a provider no case is loaded, and the relations gathered for it are
                    // dropped.
                    storedRelations = null;
                    return;
                }

                storedRelations = dataProvider.StoredRelations;

                if (isNewCase && mainIdentity != null)
                {
                    // start if is needed
                    dataProvider.StartCase(mainIdentity.Id);
                }

                // The view data are loaded before the direct connection starts, so the page shows
                // data even if the connection never comes up.
                await SetViewData(dataProvider, isNewCase);

                if (dataProvider?.DirectConnectionHelper.IsDirectConnectionActive == false)
                {
                    // Runs on the thread pool and is not awaited. Any exception is discarded, so
                    // connection failures never reach the caller or the log.
                    Task.Run(async () =>
                    {
                        try
                        {
                            await dataProvider?.DirectConnectionHelper.DirectConnectionStartAsync();
                        }
                        catch { }
                    });
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        /// <summary>
        /// Account type, account and domain of one relation. compare needs all three strings to be
        /// equal by ordinal string equality, so two null accounts match.
        /// </summary>
        private class cUserInfo
        {
            internal string account;
            internal string domain;
            internal string type;

            internal bool compare(cUserInfo UserInfo)
            {
                return type == UserInfo.type && account == UserInfo.account && domain == UserInfo.domain;
            }
        }
    }
}
