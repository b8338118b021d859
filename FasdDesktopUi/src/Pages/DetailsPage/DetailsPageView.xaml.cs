/*
 * The details window of a case: heading, menu bar, widgets, state containers and data history
 * from DetailsPageViewModel, the quick action area (QuickActionDecorator with the data canvas),
 * the quick action selector, the docked or floating notepad and the page settings. It is built
 * once at start-up and only hidden when closed; a new case is handed in by SetDataProvider and
 * SetPropertyValues. Actions clicked anywhere in the window arrive as UiActionClickedEvent and run
 * here with the current case. The page dims behind an active blur invoker and lifts an element
 * that reports focus through cFocusInvoker above the dimmed page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.DetailsPage.Models;
using FasdDesktopUi.Pages.DetailsPage.UserControls;
using FasdDesktopUi.Pages.DetailsPage.ViewModels;
using FasdDesktopUi.Pages.SearchPage;

namespace FasdDesktopUi.Pages.DetailsPage
{
    public partial class DetailsPageView : Window
    {
        /// <summary>
        /// The view model is the DataContext and lives as long as the window; only its content
        /// changes from case to case.
        /// </summary>
        private readonly DetailsPageViewModel viewModel = new DetailsPageViewModel();
        /// <summary>
        /// The case shown now; SetDataProvider replaces it and moves all data event subscriptions
        /// to the new case.
        /// </summary>
        private cDataProviderBase dataProvider;
        private Notepad notepad;
        /// <summary>
        /// Non-null only while the notepad floats in its own window; every notepad method checks it
        /// to decide between docked and floating handling.
        /// </summary>
        private Window notepadWindow;

        /// <summary>
        /// True while the window holds a case that has not been closed yet; closing the window
        /// then asks for the case to be documented first.
        /// </summary>
        public bool isActiveCase = false;

        public DetailsPageView()
        {
            InitializeComponent();
            DataContext = viewModel;
            // The zoom of the page is applied from this handler, so zoom changes in the view model
            // scale MainGrid.
            viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // These are routed events raised by child controls; handlers added on the window
            // receive them from anywhere in its element tree.
            AddHandler(cUiActionBase.UiActionClickedEvent, new cUiActionBase.UiActionEventHandlerDelegate(UiActionWasTriggered));
            AddHandler(DetailsPageStateContainer.MaximizeContainerEvent, new DetailsPageStateContainer.ContainerEventHandlerDelegate(StateContainer_MaximizeContainer));
            AddHandler(DetailsPageStateContainer.CloseMaximizedContainerEvent, new RoutedEventHandler(StateContainer_CloseMaximizedContainer));
            AddHandler(DetailsPageDataHistorySection.HorizontalCollapseClickedEvent, new RoutedEventHandler(DataHistorySection_HorizontalCollapseClicked));
            AddHandler(DataCanvas.DataCanvasWasClosedEvent, new RoutedEventHandler(DataCanvas_DataCanvasWasClosed));

            MenuBarUc.MoreButtonClickedAction = ShowMenuDrawer;
            RefreshControlUc.RefreshButtonClicked += RefreshControl_RefreshButtonClicked;
            NavigationHeadingUc.HeadingIconClickedEvent += NavigationHeading_HeadingIconClicked;

            BlurInvoker.BlurInvokerVisibilityChanged += BlurInvoker_VisibilityChanged;
            // cFocusInvoker and EditModeChanged are reached through their types and are subscribed
            // once here, so their handlers must check that the sender belongs to this window or
            // case.
            cFocusInvoker.GotFocus += ElementGotFocus;
            cFocusInvoker.LostFocus += ElementLostFocus;
            cHealthCardDataHelper.EditModeChanged += HealthCardDataHelper_EditModeChanged;
            // The dialog reports the notepad change through an event; Dispatcher.Invoke runs the
            // visibility change on this window's thread.
            CloseCaseDialogWithTicket.TicketNotepadChanged += (sender, visible) => Dispatcher.Invoke(() => NotepadChangeVisibilityAction(sender, visible));
        }

        #region case data

        public void SetGeometryValues(DetailsPageGeometry geometryValues)
        {
            viewModel.SetGeometryValues(geometryValues);
        }

        public void SetZoomValue(int zoomInPercent)
        {
            viewModel.ZoomInPercent = zoomInPercent;
        }

        /// <summary>
        /// Points every part of the page at the case and follows the case's data events.
        /// </summary>
        public void SetDataProvider(cDataProviderBase dataProvider)
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // The previous case's helpers are unsubscribed before the field is replaced;
                // otherwise their later events would update this page with old data.
                if (this.dataProvider?.DirectConnectionHelper != null)
                    this.dataProvider.DirectConnectionHelper.DirectConnectionChanged -= DirectConnectionHelper_DirectConnectionChanged;
                if (this.dataProvider?.HealthCardDataHelper != null)
                {
                    this.dataProvider.HealthCardDataHelper.DataChanged -= HealthCardDataHelper_DataChanged;
                    this.dataProvider.HealthCardDataHelper.DataFullyLoaded -= HealthCardDataHelper_DataFullyLoaded;
                    this.dataProvider.HealthCardDataHelper.DataRefreshed -= HealthCardDataHelper_DataRefreshed;
                }

                this.dataProvider = dataProvider;
                viewModel.DataProvider = dataProvider;
                NavigationHeadingUc.DataProvider = dataProvider;
                DataCanvasUserControl.DataProvider = dataProvider;
                RefreshControlUc.DataProvider = dataProvider;
                DataHistoryCollectionUserControl.DataProvider = dataProvider;
                // Both controls show incomplete data until DataFullyLoaded of the new case clears
                // the flag.
                RefreshControlUc.IsDataIncomplete = true;
                CustomizableSectionUc.IsDataIncomplete = true;
                // Quick action area and selector are closed so nothing opened for the previous
                // case stays on screen.
                QuickActionDecorator.Visibility = Visibility.Collapsed;
                QuickActionSelectorUc.Visibility = Visibility.Collapsed;

                if (dataProvider?.HealthCardDataHelper != null)
                {
                    dataProvider.HealthCardDataHelper.DataChanged += HealthCardDataHelper_DataChanged;
                    dataProvider.HealthCardDataHelper.DataFullyLoaded += HealthCardDataHelper_DataFullyLoaded;
                    dataProvider.HealthCardDataHelper.DataRefreshed += HealthCardDataHelper_DataRefreshed;
                }
                if (dataProvider?.DirectConnectionHelper != null)
                    dataProvider.DirectConnectionHelper.DirectConnectionChanged += DirectConnectionHelper_DirectConnectionChanged;
                // Sets the starting state of the computer icon; later changes arrive through
                // DirectConnectionChanged.
                NavigationHeadingUc.HasDirectConnection = dataProvider?.DirectConnectionHelper?.IsDirectConnectionActive ?? false;

                // Every case gets a new notepad bound to its data provider.
                SetUpNotepad(dataProvider);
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

        public void SetPropertyValues(cDetailsPageData propertyValues)
        {
            try
            {
                viewModel.SetPropertyValues(propertyValues);
                // The title is the first heading with visible text, or null when there is none;
                // with headings "" and "Smith", the blank one is skipped and the title is "Smith".
                viewModel.PageTitle = propertyValues?.HeadingData?.FirstOrDefault(heading => !string.IsNullOrWhiteSpace(heading.HeadingText))?.HeadingText;
                // A null list becomes an empty one, so the containers of the previous case are
                // cleared rather than kept.
                CustomizableSectionUc.UpdateContainerCollection(propertyValues?.DataContainerCollectionList ?? new List<cContainerCollectionData>());
                RefreshControlUc.UpdateLastDataRequestTime();
                // Reached only when the steps above did not throw; closing the window then asks
                // for the case to be closed.
                isActiveCase = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void HealthCardDataHelper_DataChanged(object sender, EventArgs e)
        {
            // Data events can arrive from other threads; Dispatcher.Invoke runs the update on the
            // UI thread.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // The helper supplies no heading here, so the heading already shown is copied
                    // in before the data is applied.
                    var detailsData = dataProvider?.HealthCardDataHelper?.GetDetailsPageDataWithoutHeading();
                    if (detailsData == null)
                        return;
                    detailsData.HeadingData = viewModel.HeadingData;
                    viewModel.SetPropertyValues(detailsData);
                    CustomizableSectionUc.UpdateContainerCollection(detailsData.DataContainerCollectionList ?? new List<cContainerCollectionData>());
                }
                catch (Exception ex)
                {
                    cLogManager.LogException(ex);
                }
            });
        }

        private void HealthCardDataHelper_DataFullyLoaded(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Clears the incomplete marks that SetDataProvider set for the new case.
                RefreshControlUc.IsDataIncomplete = false;
                CustomizableSectionUc.IsDataIncomplete = false;
            });
        }

        private void HealthCardDataHelper_DataRefreshed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                RefreshControlUc.LoadingDataIndicatorUc.LoadingText = null;
                RefreshControlUc.UpdateLastDataRequestTime();
            });
        }

        /// <summary>
        /// As an async void handler it catches everything itself, since an escaping exception could
        /// not be observed by the caller.
        /// </summary>
        private async void RefreshControl_RefreshButtonClicked(object sender, EventArgs e)
        {
            try
            {
                if (dataProvider?.HealthCardDataHelper == null)
                    return;
                await dataProvider.HealthCardDataHelper.RefreshLatestData();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                // The loading text is cleared whether the refresh succeeded, failed or was
                // skipped.
                RefreshControlUc.LoadingDataIndicatorUc.LoadingText = null;
            }
        }

        private void HealthCardDataHelper_EditModeChanged(object sender, BooleanEventArgs e)
        {
            // EditModeChanged comes from every health card helper, so only the helper of the
            // current case switches this page's edit mode.
            if (dataProvider == null || sender != dataProvider.HealthCardDataHelper)
                return;

            Dispatcher.Invoke(() =>
            {
                WidgetCollectionUc.SetEditMode(e.BooleanArg);
                CustomizableSectionUc.SetEditMode(e.BooleanArg);
                NavigationHeadingUc.SetEditMode(e.BooleanArg);
            });
        }

        /// <summary>
        /// A click on the user, computer or ticket of the heading shows the case from that side:
        /// the case is loaded again with the health card of the clicked information class.
        /// </summary>
        private async void NavigationHeading_HeadingIconClicked(object sender, EventArgs e)
        {
            try
            {
                // The clicked element's Tag carries the information class; a click on an element
                // with another kind of Tag is ignored.
                if (dataProvider == null || !((sender as FrameworkElement)?.Tag is enumFasdInformationClass informationClass))
                    return;

                // The case keeps its identities; only the chosen information class decides which
                // health card is loaded.
                var loadCase = new cLoadNewCase { Identities = dataProvider.Identities };
                loadCase.SelectInformationClassesForLoad(new List<enumFasdInformationClass> { informationClass });
                Mouse.OverrideCursor = Cursors.Wait;
                await loadCase.RunUiActionAsync(sender, this, true, dataProvider);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                // The wait cursor is reset even when loading throws.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion

        #region ui actions

        private async void UiActionWasTriggered(object sender, UiActionEventArgs e)
        {
            try
            {
                switch (e.UiAction)
                {
                    // An event without an action does nothing.
                    case null:
                        return;

                    case cSubMenuAction subMenuAction:
                        // Sub menus open inside the quick action selector.
                        await subMenuAction.RunUiActionAsync(e.OriginalSource, QuickActionSelectorUc, true, dataProvider);
                        break;

                    case cUiShowNotepadQuickAction notepadAction:
                        // The notepad action acts on this window, where the notepad is docked.
                        await notepadAction.RunUiActionAsync(e.OriginalSource, this, true, dataProvider);
                        break;

                    case cShowRelations _:
                        // the heading shows the relations in its own selector
                        break;

                    case cLoadNewCase loadNewCase:
                        await LoadRelatedCaseAsync(loadNewCase, e.OriginalSource);
                        break;

                    default:
                        // Actions that are not displayed as enabled are not run.
                        if (e.UiAction.Display != Basics.Enums.enumActionDisplayType.enabled)
                            return;
                        // An open selector stays visible only when locked; otherwise it closes as
                        // the action starts.
                        QuickActionSelectorUc.Visibility = QuickActionSelectorUc.IsLocked ? Visibility.Visible : Visibility.Collapsed;
                        // Other actions show their result in the quick action area.
                        await e.UiAction.RunUiActionAsync(e.OriginalSource, QuickActionDecorator, true, dataProvider);
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// A relation chosen in the heading (another computer or ticket of the case) replaces that
        /// identity of the case and loads the case data again; when the relation has several
        /// relations of its own, they are offered for choice first.
        /// </summary>
        private async Task LoadRelatedCaseAsync(cLoadNewCase loadNewCase, object sender)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                NavigationHeadingUc.ResetSelectors();
                // The choice control is shown before TrySetCaseIdentities, which is given it to
                // offer the relations of the chosen relation.
                RelationChoiceUc.Visibility = Visibility.Visible;

                if (!await loadNewCase.TrySetCaseIdentities(sender, RelationChoiceUc))
                    return;

                // Hidden once the identities are set, before the case loads.
                RelationChoiceUc.Visibility = Visibility.Collapsed;
                await loadNewCase.RunUiActionAsync(sender, this, true, dataProvider);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void ShowMenuDrawer()
        {
            try
            {
                QuickActionSelectorUc.QuickActionSelectorHeading = cMultiLanguageSupport.GetItem("DetailsPage.MoreQuickActions");
                // Clearing the temporary list makes the selector show the menu drawer list set
                // next.
                QuickActionSelectorUc.TempQuickActionList = null;
                QuickActionSelectorUc.QuickActionList = viewModel.MenuDrawerData;
                QuickActionSelectorUc.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void StateContainer_MaximizeContainer(object sender, DetailsPageStateContainer.ContainerEventArgs args)
        {
            // The maximized control is shown in an overlay border above the page; closing empties
            // the border again.
            MaximizedContainerBorder.Child = args.MaximizedControl;
            MaximizedContainerBorder.Visibility = Visibility.Visible;
        }

        private void StateContainer_CloseMaximizedContainer(object sender, RoutedEventArgs e)
        {
            MaximizedContainerBorder.Child = null;
            MaximizedContainerBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The collapse icon of a history section folds all sections in or out together.
        /// </summary>
        private void DataHistorySection_HorizontalCollapseClicked(object sender, RoutedEventArgs e)
        {
            // The clicked section's collapse state is handed to the collection, which applies it
            // to every section.
            if (e.OriginalSource is DetailsPageDataHistorySection historySection)
                DataHistoryCollectionUserControl.ToggleHorizontalCollapseHistory(historySection.IsHorizontalCollapsed);
        }

        /// <summary>
        /// A closed quick action area gives its room back to the data history.
        /// </summary>
        private void DataCanvas_DataCanvasWasClosed(object sender, RoutedEventArgs e)
        {
            DataHistoryCollectionUserControl.ToggleHorizontalCollapseHistory(true);
        }

        /// <summary>
        /// Follows the direct connection of the case in the computer icon of the heading.
        /// </summary>
        private void DirectConnectionHelper_DirectConnectionChanged(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() => NavigationHeadingUc.HasDirectConnection = dataProvider?.DirectConnectionHelper?.IsDirectConnectionActive ?? false);
        }

        private void SettingsButton_Click()
        {
            DetailsPageSettingsUc.SetUpSettingsControls();
            // The settings are set up on every toggle, also when the click hides them.
            DetailsPageSettingsUc.Visibility = DetailsPageSettingsUc.IsVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SettingsButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { SettingsButton_Click(); }
        /// <summary>
        /// Marking the touch handled keeps WPF from promoting it to a mouse event, which would run
        /// the toggle a second time.
        /// </summary>
        private void SettingsButton_TouchDown(object sender, TouchEventArgs e) { SettingsButton_Click(); e.Handled = true; }

        #endregion

        #region notepad

        private void SetUpNotepad(cDataProviderBase dataProvider)
        {
            // A floating window of the previous case is closed; its Content is cleared first so
            // the old notepad is detached from it.
            if (notepadWindow != null)
            {
                notepadWindow.Content = null;
                notepadWindow.Close();
                notepadWindow = null;
            }

            notepad = new Notepad(dataProvider);
            // The event's visible value is not used: the notepad toggles against the current dock
            // state, so a hidden dock becomes visible and the other way round.
            notepad.NotepadVisibilityChanged += (sender, visible) => NotepadChangeVisibilityAction(sender, !NotepadDockBorder.IsVisible);
            notepad.IsUndockedChanged += (sender, isUndocked) => SetNotepadUndocked(isUndocked);
            // The lock state is stored in the configuration as whether the docked notepad shows
            // when a case opens.
            notepad.LockStatusChanged += (sender, isLocked) => cFasdCockpitConfig.Instance.IsNotepadVisibleDocked = isLocked;
            notepad.IsTextEmptyChanged += (sender, isEmpty) => MenuBarUc.ChangeNotepadNotificationVisibility(!isEmpty);
            NotepadDockBorder.Child = notepad;
            // A new case starts with the docked notepad shown or hidden as stored in the
            // configuration.
            NotepadDockBorder.Visibility = cFasdCockpitConfig.Instance.IsNotepadVisibleDocked ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows or hides the docked notepad (a floating notepad is only brought to the front).
        /// </summary>
        public void NotepadChangeVisibilityAction(object sender, bool isVisible)
        {
            try
            {
                // Before the first SetDataProvider there is no notepad to show.
                if (notepad == null)
                    return;

                // A floating notepad is not hidden; its window is only brought to the front.
                if (notepadWindow != null)
                {
                    notepadWindow.Activate();
                    return;
                }

                NotepadDockBorder.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                // Hiding a locked notepad clears the stored flag, so the next case starts with it
                // hidden.
                if (!isVisible && notepad.IsLocked)
                    cFasdCockpitConfig.Instance.IsNotepadVisibleDocked = false;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void SetNotepadUndocked(bool isUndocked)
        {
            try
            {
                // Both branches check the window field, so repeated calls with the same value do
                // nothing.
                if (isUndocked && notepadWindow == null)
                {
                    // The notepad is removed from the dock first because an element can have only
                    // one parent before it becomes the window's Content.
                    NotepadDockBorder.Child = null;
                    NotepadDockBorder.Visibility = Visibility.Collapsed;
                    notepadWindow = new Window
                    {
                        Title = cMultiLanguageSupport.GetItem("Notepad.Title"),
                        Width = 400,
                        Height = 500,
                        Owner = this,
                        Content = notepad
                    };
                    // Closing the floating window while undocked is cancelled and docks the
                    // notepad back instead; that docking closes the window again, and as
                    // IsUndocked is then false the second close goes through.
                    notepadWindow.Closing += (sender, e) => { if (notepad.IsUndocked) { e.Cancel = true; notepad.IsUndocked = false; SetNotepadUndocked(false); } };
                    notepadWindow.Show();
                }
                else if (!isUndocked && notepadWindow != null)
                {
                    // The field is cleared before Close, so a nested call from the Closing handler
                    // finds no window and skips this branch.
                    var window = notepadWindow;
                    notepadWindow = null;
                    window.Content = null;
                    window.Close();
                    NotepadDockBorder.Child = notepad;
                    NotepadDockBorder.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        #endregion

        #region close case

        /// <summary>
        /// Shows the close case dialog for the current case. True when the case was closed, false
        /// when the agent cancelled or closing failed.
        /// </summary>
        public static async Task<bool> CloseCaseWithTicketAsync(Window ownerWindow)
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // Without a current case there is nothing to close, so this counts as closed.
                var dataProvider = cDataProviderBase.CurrentProvider;
                if (dataProvider == null)
                    return true;

                var closeCaseDialog = new CloseCaseDialogWithTicket { DataProvider = dataProvider };
                bool? result = CustomMessageBox.CustomMessageBox.ShowCustomContent(
                    cMultiLanguageSupport.GetItem("Dialog.CloseCase.Caption"),
                    enumHealthCardStateLevel.Info,
                    ownerWindow,
                    true,
                    true,
                    async (tag, close) =>
                    {
                        // The callback returns false on cancel, true when CloseCase succeeds and
                        // null when it fails; below, only a result of true counts as closed.
                        if (!close)
                            return false;
                        // The user identity's id is passed, or null when the case has no user
                        // identity.
                        return await closeCaseDialog.CloseCase(dataProvider.Identities?.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.User)?.Id) ? true : (bool?)null;
                    },
                    null,
                    closeCaseDialog);

                if (result != true)
                    return false;

                // The case is closed only after the dialog reported success, and every details
                // window then stops treating it as active.
                await dataProvider.CloseCaseAsync();
                foreach (var detailsPage in Application.Current.Windows.OfType<DetailsPageView>())
                    detailsPage.isActiveCase = false;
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
            // Reached only after an exception, which is logged and counts as not closed.
            return false;
        }

        /// <summary>
        /// The window lives as long as the program: closing only hides it, after the open case
        /// has been closed (or the agent decided to leave it).
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            // Cancel is set before the first await because the async void method returns to WPF
            // there, and WPF reads Cancel at that point; the window is hidden later instead.
            e.Cancel = true;
            try
            {
                if (isActiveCase)
                {
                    // When the close dialogs report false the window stays open with its case.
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

        #endregion

        #region blur and focus

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DetailsPageViewModel.ZoomInPercent))
            {
                // The percentage becomes a scale factor, e.g. 125 gives 1.25; a LayoutTransform
                // changes the layout size, so the window content is measured at the zoomed size.
                double scale = viewModel.ZoomInPercent / 100.0;
                MainGrid.LayoutTransform = new ScaleTransform(scale, scale);
            }
        }

        private void DetailsPageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the zoom handler once at load so the transform matches ZoomInPercent even when
            // no change notification has arrived.
            ViewModel_PropertyChanged(this, new PropertyChangedEventArgs(nameof(DetailsPageViewModel.ZoomInPercent)));
        }

        /// <summary>
        /// Dims the page while any window or control of the program that blurs it is active.
        /// </summary>
        private void BlurInvoker_VisibilityChanged(object sender, EventArgs e)
        {
            try
            {
                // && binds tighter than ||: the page dims for any active blurring window, or for
                // the selector while it blurs and is not locked, since a locked selector stays
                // part of the page.
                bool isBlurActive = Application.Current.Windows.OfType<IBlurInvoker>().Any(invoker => invoker.BlurInvoker_IsActive)
                    || (QuickActionSelectorUc as IBlurInvoker).BlurInvoker_IsActive && !QuickActionSelectorUc.IsLocked;
                // A hidden window never shows the dimming border.
                BlurBorder.Visibility = isBlurActive && IsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Lifts an element of this window that reports focus into FocusDecorator above the dimmed
        /// page; a placeholder keeps its slot. cFocusInvoker puts it back when it loses focus.
        /// </summary>
        private void ElementGotFocus(object sender, EventArgs e)
        {
            try
            {
                // Focus events come from elements in every window; only elements of this window
                // are lifted.
                if (!(sender is FrameworkElement gottenElement) || Window.GetWindow(gottenElement) != this)
                    return;

                // An element still lifted from an earlier focus goes back to its slot first.
                if (FocusDecorator.Child is FrameworkElement previousElement && previousElement != gottenElement)
                    cFocusInvoker.InvokeLostFocus(previousElement, e);

                // FocusBorder is hidden again when the element's parent is neither a Decorator nor
                // a Panel and the element is not lifted.
                FocusBorder.Visibility = Visibility.Visible;
                // The placeholder takes the element's size and margin so the surrounding layout
                // does not shift while the element is lifted.
                var placeHolder = new FrameworkElement
                {
                    Height = gottenElement.ActualHeight,
                    Width = gottenElement.ActualWidth,
                    Margin = gottenElement.Margin
                };
                // The decorator includes the margins, so the element keeps its spacing inside it.
                FocusDecorator.Height = gottenElement.ActualHeight + gottenElement.Margin.Top + gottenElement.Margin.Bottom;
                FocusDecorator.Width = gottenElement.ActualWidth + gottenElement.Margin.Left + gottenElement.Margin.Right;
                // The element's top-left corner in window coordinates; the margins are subtracted
                // below because the decorator starts at the outer edge of the margin.
                Point position = gottenElement.TransformToAncestor(this).Transform(new Point(0, 0));

                // The element must leave its parent before it can become FocusDecorator.Child; a
                // Decorator gets the placeholder as its child.
                if (gottenElement.Parent is Decorator decorator)
                {
                    decorator.Child = placeHolder;
                }
                else if (gottenElement.Parent is Panel panel)
                {
                    // In a Grid the placeholder takes the element's row and column so it fills the
                    // same cell.
                    if (panel is Grid)
                    {
                        Grid.SetColumn(placeHolder, Grid.GetColumn(gottenElement));
                        Grid.SetRow(placeHolder, Grid.GetRow(gottenElement));
                    }
                    // Inserting at the element's index before removing it keeps the placeholder in
                    // the element's slot among its siblings.
                    panel.Children.Insert(panel.Children.IndexOf(gottenElement), placeHolder);
                    panel.Children.Remove(gottenElement);
                }
                else
                {
                    FocusBorder.Visibility = Visibility.Collapsed;
                    return;
                }

                Canvas.SetLeft(FocusDecorator, position.X - gottenElement.Margin.Left);
                Canvas.SetTop(FocusDecorator, position.Y - gottenElement.Margin.Top);
                FocusDecorator.Child = gottenElement;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void ElementLostFocus(object sender, EventArgs e)
        {
            // Only the focus border is hidden here, and only when the element that lost focus is
            // the lifted one.
            if (sender is FrameworkElement element && FocusDecorator.Child == element)
                FocusBorder.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
