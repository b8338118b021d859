/*
 * The small case window: heading, the slim widgets and data history of SlimPageViewModel, the menu
 * bar with the pinned quick actions and an area for a running quick action. Like the details
 * window it is built once at start-up, gets each case through SetDataProvider and
 * SetPropertyValues, and is only hidden when closed. The details button switches to the details
 * window of the same case.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.DetailsPage;
using FasdDesktopUi.Pages.SearchPage;
using FasdDesktopUi.Pages.SlimPage.Models;

namespace FasdDesktopUi.Pages.SlimPage
{
    public partial class SlimPageView : Window
    {
        private readonly SlimPageViewModel viewModel = new SlimPageViewModel();
        private cDataProviderBase dataProvider;

        /// <summary>
        /// True while the window holds a case that has not been closed yet.
        /// </summary>
        public bool isActiveCase = false;

        public SlimPageView()
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            AddHandler(cUiActionBase.UiActionClickedEvent, new cUiActionBase.UiActionEventHandlerDelegate(UiActionWasTriggered));
            MenuBarUc.SetSlimPage();
            MenuBarUc.MoreButtonClickedAction = ShowMenuDrawer;
        }

        public void SetZoomValue(int zoomInPercent)
        {
            viewModel.ZoomInPercent = zoomInPercent;
        }

        public void SetDataProvider(cDataProviderBase dataProvider)
        {
            this.dataProvider = dataProvider;
            viewModel.DataProvider = dataProvider;
            QuickActionDecorator.Child = null;
            QuickActionDecorator.Visibility = Visibility.Collapsed;
            QuickActionSelectorUc.Visibility = Visibility.Collapsed;
        }

        public void SetPropertyValues(cSlimPageData slimPageData)
        {
            try
            {
                viewModel.InitializeProperties(slimPageData);
                isActiveCase = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private async void UiActionWasTriggered(object sender, UiActionEventArgs e)
        {
            try
            {
                switch (e.UiAction)
                {
                    case null:
                    case cUiShowNotepadQuickAction _:
                        return;
                    case cSubMenuAction subMenuAction:
                        await subMenuAction.RunUiActionAsync(e.OriginalSource, QuickActionSelectorUc, false, dataProvider);
                        break;
                    default:
                        if (e.UiAction.Display != Basics.Enums.enumActionDisplayType.enabled)
                            return;
                        QuickActionSelectorUc.Visibility = Visibility.Collapsed;
                        await e.UiAction.RunUiActionAsync(e.OriginalSource, QuickActionDecorator, false, dataProvider);
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// The menu entries without a place in the bar (negative IconPositionIndex) in the selector.
        /// </summary>
        private void ShowMenuDrawer()
        {
            QuickActionSelectorUc.QuickActionSelectorHeading = cMultiLanguageSupport.GetItem("DetailsPage.MoreQuickActions");
            QuickActionSelectorUc.TempQuickActionList = null;
            QuickActionSelectorUc.QuickActionList = viewModel.MenuBarData?.Where(menuData => menuData.IconPositionIndex < 0).ToList();
            QuickActionSelectorUc.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches to the details window, which holds the same case.
        /// </summary>
        private void ShowDetailsPage()
        {
            try
            {
                var detailsPage = Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault();
                if (detailsPage == null)
                    return;
                Hide();
                detailsPage.Show();
                detailsPage.Activate();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void DetailsPageButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { ShowDetailsPage(); }
        private void DetailsPageButton_TouchDown(object sender, TouchEventArgs e) { ShowDetailsPage(); e.Handled = true; }

        private void CloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { Close(); }
        private void CloseButton_TouchDown(object sender, TouchEventArgs e) { Close(); e.Handled = true; }

        /// <summary>
        /// Closing only hides the window, after the open case has been closed (or the agent decided
        /// to leave it).
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            try
            {
                if (isActiveCase)
                {
                    if (!await SearchPageView.OpenCloseCaseDialogsAsync(false, this))
                        return;
                    isActiveCase = false;
                }
                Hide();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SlimPageViewModel.ZoomInPercent))
            {
                double scale = viewModel.ZoomInPercent / 100.0;
                MainStackPanel.LayoutTransform = new ScaleTransform(scale, scale);
            }
        }

        private void SlimPageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel_PropertyChanged(this, new PropertyChangedEventArgs(nameof(SlimPageViewModel.ZoomInPercent)));
        }
    }
}
