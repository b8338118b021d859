/*
 * Opens a submenu by reusing a QuickActionSelector: it swaps in this action's name as the heading
 * and SubMenuData as the list. With UseTempData set, the selector's current heading and list are
 * first saved in its Temp properties. Otherwise those are cleared. Other UI locations are ignored.
 */
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cSubMenuAction : cUiActionBase
    {
        public bool UseTempData { get; private set; } = false;
        public List<cMenuDataBase> SubMenuData { get; set; }

        public cSubMenuAction(bool UseTempData)
        {
            this.UseTempData = UseTempData;
        }

        public async override Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            if (UiLocation is QuickActionSelector selector)
            {
                selector.Visibility = Visibility.Visible;

                // The save must happen before the overwrite below, or the previous heading and
                // list would be lost.
                selector.TempQuickActionSelectorHeading = UseTempData ? selector.QuickActionSelectorHeading : null;
                selector.TempQuickActionList = UseTempData ? selector.QuickActionList : null;

                selector.QuickActionSelectorHeading = this.Name;
                     
                selector.QuickActionList = SubMenuData;
            }

            await Task.CompletedTask;
        }
    }
}
