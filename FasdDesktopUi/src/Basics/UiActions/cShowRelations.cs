/*
 * Fills a CustomMenu with the stored search relations of the case class selected in a swap-case
 * control, so the agent can load one of them as a new case. The sender's Tag supplies the selected
 * class and heading list. The data provider supplies the relations, keyed by information class.
 * Each relation becomes a menu entry whose action loads a new case with the provider's identities,
 * and matching assets are flagged.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UiActions
{
    public class cShowRelations : cUiActionBase
    {
        /// <summary>
        /// A relation matches only when it is an Asset whose "Asset" info value exactly equals
        /// (ordinal, case-sensitive) a non-blank heading text. Every other type, or a missing info
        /// value, gives false.
        /// </summary>
        private bool IsMatchingRelation(cF4sdApiSearchResultRelation relationData, List<cHeadingDataModel> headingData)
        {
            try
            {
                if (relationData.Type == enumF4sdSearchResultClass.Asset)
                {
                    if (relationData.Infos.TryGetValue(nameof(cSearchAsset.Asset), out string assetName))
                    {
                        return headingData.Any(heading => !string.IsNullOrWhiteSpace(heading.HeadingText) && heading.HeadingText.Equals(assetName));
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return false; // If the check is not working, then it's probably not a matching relation
        }

        public async override Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
        {
            try
            {
                // Each of the three guards below returns silently, so a wrong sender, Tag or
                // location leaves the menu untouched.
                if (sender is not FrameworkElement frameworkElement)
                {
                    return;
                }

                if (frameworkElement.Tag is not cSwapCaseInfo swapCaseData)
                {
                    return;
                }

                if (UiLocation is not CustomMenu guiCustomMenu)
                {
                    return;
                }

                // Without a heading for the selected class there is nothing to relate, so the menu
                // is not even shown.
                cHeadingDataModel headingData = swapCaseData.HeadingDatas.FirstOrDefault(data => data.InformationClass == swapCaseData.SelectedCaseInformationClass);

                if (headingData == null)
                {
                    return;
                }

                // The menu is shown before the entries are built. If no relations are stored, it
                // stays visible with its previous MenuDataList.
                guiCustomMenu.Visibility = Visibility.Visible;

                List<Models.cMenuDataBase> hoData = [];

                if (dataProvider.StoredRelations != null && dataProvider.StoredRelations.TryGetValue(swapCaseData.SelectedCaseInformationClass, out List<cF4sdApiSearchResultRelation> relationDatas))
                {
                    foreach (cF4sdApiSearchResultRelation relationData in relationDatas)
                    {
                        bool isMatchingRelation = IsMatchingRelation(relationData, swapCaseData.HeadingDatas);

                        // Each relation is wrapped in its own single-item result list, so every
                        // menu entry loads exactly one record.
                        hoData.Add(new cMenuDataSearchRelation(new List<cFasdApiSearchResultDefault>() { relationData })
                        {
                            IsMatchingRelation = isMatchingRelation,
                            IsUsedForCaseEnrichment = true,
                            UiAction = new cLoadNewCase() { Identities = dataProvider.Identities }
                        });
                    }
                }

                if (hoData.Count > 0)
                {
                    guiCustomMenu.MenuDataList = hoData;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            await Task.Delay(0);
        }
    }
}
