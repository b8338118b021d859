/*
 * Builds menu entries that carry a text, an icon and the UI action that runs when the entry is
 * chosen. The base type is built from search results, a quick action or a copy template.
 * Subclasses add submenus, search results, relations and an empty loading type. The search-result
 * subclasses run the base search-result constructor first, then add or override fields.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.UiActions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Basics.Models {
    public class cMenuDataBase {
        public string MenuText { get; set; }
        public string SubMenuText { get; set; }
        public enumIconType MenuIconType { get; set; }
        public string MenuIcon { get; set; }
        public string MenuCategory { get; set; }
        public int IconPositionIndex { get; set; }
        public object Data { get; set; }
        public cUiActionBase UiAction { get; set; }

        public cMenuDataBase() {
        }
        /// <summary>
        /// Only the first result's type counts. Device, User and Ticket get MDL font icons, Phone
        /// switches to an Mdi icon, and any other type leaves MenuIcon null. Every entry built here
        /// gets a cLoadNewCase action. A failure is logged and leaves the entry only partly filled.
        /// </summary>
        public cMenuDataBase(List<cFasdApiSearchResultDefault> searchResults) {
            try {
                if (searchResults?.Count <= 0) { return; }
                MenuIconType = enumIconType.MdlFontAvailable;
                switch (searchResults.First().Type) {
                    case enumF4sdSearchResultClass.Device:
                        MenuIcon = "misc_computer";
                        break;
                    case enumF4sdSearchResultClass.User:
                        MenuIcon = "misc_user";
                        break;
                    case enumF4sdSearchResultClass.Phone:
                        MenuIconType = enumIconType.Mdi;
                        MenuIcon = "ic_phone";
                        break;
                    case enumF4sdSearchResultClass.Ticket:
                        MenuIcon = "misc_ticket";
                        break;
                }
                UiAction = new cLoadNewCase();
            } catch (Exception ex) { LogException(ex, LogLevels.Warning); }
        }
        public cMenuDataBase(cFasdQuickAction quickAction, enumActionDisplayType display) {
            MenuText = quickAction.Names.GetValue();
            MenuIconType = quickAction.Icon.IconType;
            // An icon named "none" is swapped for the "f4sd" icon, so such entries still show an
            // icon.
            MenuIcon = quickAction.Icon.Name != "none" ? quickAction.Icon.Name : "f4sd";
            // Descriptions and AlternativeDescriptions may be null, which leaves those action
            // fields null. Names is read without a null check.
            cUiActionBase uiAction = cUiActionBase.GetUiAction(quickAction);
            uiAction.Name = quickAction.Names.GetValue();
            uiAction.Description = quickAction.Descriptions?.GetValue();
            uiAction.AlternativeDescription = quickAction.AlternativeDescriptions?.GetValue();
            uiAction.Display = display;
            UiAction = uiAction;
        }
        public cMenuDataBase(cCopyTemplate copyTemplate) {
            MenuText = copyTemplate.Names.GetValue();
            // Copy-template entries are always enabled, while quick-action entries take their
            // display state from the caller.
            UiAction = new cUiCopyAction(copyTemplate) {
                Name = copyTemplate.Names.GetValue(),
                Description = copyTemplate.Descriptions.GetValue(),
                Display = enumActionDisplayType.enabled
            };
            MenuIconType = copyTemplate.Icon.IconType;
            MenuIcon = copyTemplate.Icon.Name;
        }
    }

    public class cMenuDataContainer : cMenuDataBase {
        public List<cMenuDataBase> SubMenuData { get; set; }

        public cMenuDataContainer() {
            // Container entries get a submenu action in place of a case load; their children are
            // listed in SubMenuData.
            UiAction = new cSubMenuAction(true);
        }
    }

    public class cMenuDataSearchResult : cMenuDataBase {
        public enumFasdInformationClass InformationClass { get; set; }
        public List<cFasdApiSearchResultDefault> SearchResults { get; set; }

        public cMenuDataSearchResult(List<cFasdApiSearchResultDefault> searchResults) : base(searchResults) {
            SearchResults = searchResults;
            // An empty list falls back to the type value -1 when the information class is derived.
            InformationClass = cF4sdIdentityEntry.GetFromSearchResult(searchResults.FirstOrDefault()?.Type ?? (enumF4sdSearchResultClass)(-1));
        }
    }

    public class cMenuDataSearchRelation : cMenuDataSearchResult {
        public DateTime LastUsed { get; set; }
        public double UsingLevel { get; set; }
        public Dictionary<string, string> Infos { get; set; }
        public bool IsMatchingRelation { get; set; }
        public bool IsUsedForCaseEnrichment { get; set; }

        /// <summary>
        /// Runs after both base constructors, so a relation keeps the icon and cLoadNewCase action
        /// chosen there. MenuText, Data and the usage fields come from the relation. If the first
        /// result is of another type, those fields stay unset.
        /// </summary>
        public cMenuDataSearchRelation(List<cFasdApiSearchResultDefault> searchResults) : base(searchResults) {
            try {
                if (searchResults?.Count <= 0) { return; }
                if (!(searchResults.First() is cF4sdApiSearchResultRelation relation)) { return; }
                MenuText = relation.Name;
                Data = relation;
                LastUsed = relation.LastUsed;
                UsingLevel = relation.UsingLevel;
                Infos = relation.Infos;
            } catch (Exception ex) { LogException(ex, LogLevels.Warning); }
        }
    }

    /// <summary>
    /// Adds no members; only its type sets it apart from other entries.
    /// </summary>
    public class cMenuDataLoading : cMenuDataBase { public cMenuDataLoading() { } }
}
