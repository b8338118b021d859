/*
 * Switches the open details page's quick-action selector to a submenu. The current list and
 * heading are copied into the Temp properties before the new list is assigned, so the previous
 * menu is still held after the switch. A missing DetailsPageView, or a parameter that is not a
 * List<cMenuDataBase>, leaves everything unchanged.
 */
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.DetailsPage.Models;
using FasdDesktopUi.Pages.DetailsPage.UserControls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace FasdDesktopUi.Pages.DetailsPage.Commands
{
    public class SubMenuCommand : BaseCommand
    {
        public override void Execute(object parameter)
        {
            var detailsPageView = Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault();

            if (detailsPageView == null)
                return;

            var quickActionSelectorUserControl = detailsPageView.QuickActionSelectorUc;

            if (parameter is List<cMenuDataBase> subMenu)
            {
                quickActionSelectorUserControl.QuickActionSelectorUc.TempQuickActionList = quickActionSelectorUserControl.QuickActionSelectorUc.QuickActionList;
                quickActionSelectorUserControl.QuickActionSelectorUc.TempQuickActionSelectorHeading = quickActionSelectorUserControl.QuickActionSelectorUc.QuickActionSelectorHeading;
                quickActionSelectorUserControl.QuickActionList = subMenu;
            }
        }
    }
}
