/*
 * Looks up a named dialog in the custom-dialog configuration and turns its container definition
 * into container data through the data provider. It then shows the first container in a
 * CustomDialog with yes/no buttons and text. The dialog is placed in the decorator passed as the
 * UI location and in the details window's quick-action decorator. Any failure is logged, and the
 * UI is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Config;
using FasdDesktopUi.Pages.DetailsPage;

namespace FasdDesktopUi.Basics.UiActions;


public class cShowCustomDialog : cUiActionBase
{
    /// <summary>
    /// Key into the configured custom-dialog containers, set once at construction.
    /// </summary>
    private string dialogName;

    public cShowCustomDialog(string dialogName)
    {
        this.dialogName = dialogName;
    }

    /// <summary>
    /// Returns null when the name is empty, no provider is given, no dialog configuration is loaded
    /// or the name is not configured; exceptions are logged and also give null.
    /// </summary>
    private List<cContainerData> GetDialogDataByName(string name, cDataProviderBase dataProvider)
    {
        List<cContainerData> output = null;
        try
        {
            if (string.IsNullOrEmpty(name) || dataProvider == null)
            {
                return null;
            }

            if (cF4SDCustomDialogConfig.Instance?.CustomDialogContainers == null)
            {
                return null;
            }

            if (cF4SDCustomDialogConfig.Instance.CustomDialogContainers.TryGetValue(name, out var healthCardState))
            {
                output = dataProvider.HealthCardDataHelper.GetContainerDataFromConfig(healthCardState);
            }
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }

        return output;
    }

    public override async Task RunUiActionAsync(object sender, UIElement UiLocation, bool isDetailedLayout, cDataProviderBase dataProvider)
    {
        try
        {
            List<cContainerData> containers = GetDialogDataByName(dialogName, dataProvider);
            // A null list means no matching dialog configuration, so the action ends before any UI
            // element is created.
            if (containers == null) return; 

            CustomDialog customDialog = new CustomDialog();
            // Only the first configured container is shown; an empty list leaves ContainerData
            // null.
            customDialog.ContainerData = containers.FirstOrDefault();
            customDialog.HasYesNoButtons = true;
            customDialog.HasYesNoText = true;

            if (UiLocation is Decorator decorator)
            {
                customDialog.ParentElement = decorator;
                decorator.Child = customDialog;
            }

            var detailsPage = Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault();
            // The dialog goes into the quick-action decorator only when the details window is open
            // and that decorator already holds a child.
            if (detailsPage == null || detailsPage.QuickActionDecorator == null || detailsPage.QuickActionDecorator.Child == null)
            {
                return;
            }

            // An element can have only one visual parent, so the quick-action decorator gets its own
            // dialog when the first one is already placed elsewhere.
            CustomDialog quickActionDialog = customDialog;
            if (customDialog.Parent != null && customDialog.Parent != detailsPage.QuickActionDecorator)
            {
                quickActionDialog = new CustomDialog
                {
                    ContainerData = customDialog.ContainerData,
                    HasYesNoButtons = true,
                    HasYesNoText = true
                };
            }

            detailsPage.QuickActionDecorator.Child = quickActionDialog;
            detailsPage.QuickActionDecorator.Visibility = Visibility.Visible;
            await Task.Delay(0);
        }
        catch (Exception ex)
        {
            cLogManager.LogException(ex);
        }
    }
}
