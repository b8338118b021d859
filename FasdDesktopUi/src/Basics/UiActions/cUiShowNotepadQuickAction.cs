/*
 * Quick action that shows the notepad on a details page. It does nothing when run from any other
 * UI location; otherwise it asks that page to make its notepad visible.
 */
using System.Threading.Tasks;
using System.Windows;

using FasdDesktopUi.Pages.DetailsPage;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cUiShowNotepadQuickAction : cUiActionBase
    {
        public cUiShowNotepadQuickAction() : base()
        {
        }

        public async override Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            if (!(UiLocation is DetailsPageView detailsPage))
                return;

            detailsPage.NotepadChangeVisibilityAction(this, true);
            await Task.CompletedTask;
        }
    }
}
