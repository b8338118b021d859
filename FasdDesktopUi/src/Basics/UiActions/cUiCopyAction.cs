/*
 * Copies case data to the clipboard from a copy template. Each template entry has its named
 * parameters filled from the data provider and is stored as Unicode text or HTML in one
 * DataObject. The object is then placed on the clipboard, and a clicked menu item gets a brief
 * check-icon confirmation.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.UserControls;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cUiCopyAction : cUiActionBase
    {
        public cCopyTemplate CopyTemplate { get; set; }

        public cUiCopyAction(cCopyTemplate copyTemplate)
        {
            CopyTemplate = copyTemplate;
        }
        
        public async override Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                // Without a provider, named parameter values or a template there is nothing to
                // fill, so the clipboard is left unchanged.
                if (dataProvider == null || dataProvider.NamedParameterEntries.Count == 0 || CopyTemplate == null)
                {
                    return;
                }

                DataObject ClData = new DataObject();

                // All entries go into the same DataObject, so one copy can offer plain text and
                // HTML together, and the paste target picks the format it supports.
                foreach (cCopyContent Content in CopyTemplate.CopyContentList.Values)
                {
                    SetCopyContent(ClData, Content, dataProvider);
                }

                // Passing true keeps the data on the clipboard after the application exits.
                System.Windows.Forms.Clipboard.SetDataObject(ClData, true);

                if (sender is CustomMenuItem Menu)
                {

                    await cUtility.ChangeIconToCheck(Menu.MenuItemIcon, 500);                    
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

        private void SetCopyContent(DataObject ClData, cCopyContent Content, cDataProviderBase dataProvider)
        {
            string Txt = Content.Content;

            // The replacer is told whether the result is HTML, so values can be inserted in a form
            // suited to that format.
            Txt = dataProvider.HealthCardDataHelper.ReplaceNamedParameters(Txt, Content.Format == enumCopyContentFormat.Html);

            TextDataFormat TextFormat = TextDataFormat.UnicodeText;

            if(Content.Format == enumCopyContentFormat.Html)
            {
                // HTML content is wrapped by GetHtmlFrame before being stored under the Html
                // format.
                Txt = cUtility.GetHtmlFrame(Txt);
                TextFormat = TextDataFormat.Html;
            }
            ClData.SetText(Txt, TextFormat);
        }
    }
}
