/*
 * Copies the provider's full protocol of executed support actions to the clipboard. When the
 * protocol is missing or blank, a localized placeholder text is copied instead, so the clipboard
 * is never left empty. If the action came from a CustomMenuItem, its icon briefly switches to a
 * check mark, and any failure is logged rather than thrown.
 */
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.UserControls;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cCopyQuickActionProtocolAction : cUiActionBase
    {
        public override async Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            try
            {
                // Without a provider nothing is copied and the icon is not changed.
                if (dataProvider == null) return;

                DataObject fullQuickActionProtocolData = dataProvider.QuickActionProtocollHelper.GetFullProtocollQuickActionResult(false);

                if (fullQuickActionProtocolData == null || string.IsNullOrWhiteSpace(fullQuickActionProtocolData.GetText()))
                {
                    if (fullQuickActionProtocolData == null)
                        fullQuickActionProtocolData = new DataObject();
                    fullQuickActionProtocolData.SetText(cMultiLanguageSupport.GetItem("QuickAction.Copy.Protocol.Empty"));
                }

                // Passing true asks Windows Forms to keep the data on the clipboard after the
                // application exits.
                System.Windows.Forms.Clipboard.SetDataObject(fullQuickActionProtocolData, true);

                if (sender is CustomMenuItem cmi)
                {
                    // change the icon of the menu item to a check icon
                    await cUtility.ChangeIconToCheck(cmi.MenuItemIcon);
                }
            }
            catch(Exception ex)
            {
                // Clipboard access can throw while another process holds the clipboard. The error
                // is only logged, so the caller sees no exception.
                cLogManager.LogException(ex);
            }
        }
    }
}
