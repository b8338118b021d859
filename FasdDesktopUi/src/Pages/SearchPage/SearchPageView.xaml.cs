/*
 * Runs a search window that starts hidden, takes lookups from the agent, from a named pipe and
 * from two global hotkeys, and hands a chosen result over to the case views. Pipe messages are
 * split into a command and a value; the external searches query cockpit communication on a
 * background task and marshal their results back through Dispatcher.Invoke into the search bar.
 * Hotkeys go through privActivateSearch, which asks OpenCloseCaseDialogsAsync before an open case
 * is closed. Picking a result raises a cLoadNewCase action that UiActionWasTriggered runs,
 * carrying along _additionalRelations from the last result set.
 */
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Pages.CustomMessageBox;
using FasdDesktopUi.Pages.DetailsPage;
using FasdDesktopUi.Pages.SlimPage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace FasdDesktopUi.Pages.SearchPage
{
  /// <summary>
  /// Interaction logic for SearchPageView.xaml
  /// </summary>
  public partial class SearchPageView : Window
  {
    /// <summary>
    /// Created in OnSourceInitialized, disposed in OnClosed and then set to null.
    /// </summary>
    private cF4sdPipeServer _pipeServer;
    /// <summary>
    /// Built in OnSourceInitialized with this window's handle and unregistered in OnClosed.
    /// </summary>
    private cHotKeyManager _hotKeyManager;
    /// <summary>
    /// Relations of the last shown result set, kept so that UiActionWasTriggered can give them to
    /// the load-case action, for example the ticket added by TicketSearch.
    /// </summary>
    private Dictionary<string, List<cFasdApiSearchResultDefault>> _additionalRelations;
    /// <summary>
    /// Setting Visibility to Visible shows the window, which creates its handle (so
    /// OnSourceInitialized starts the pipe and hotkeys) and raises Loaded, whose handler hides it
    /// again at once.
    /// </summary>
    public SearchPageView() {
      try {
        InitializeComponent();
        Visibility = Visibility.Visible;

        Loaded += (s, e) => {
          Hide();
          SearchBarUc.ActivateManualSearch();
        };

        AddCustomEventHandlers();
        // Applies the current position setting once at startup; later changes arrive through the
        // event subscribed in AddCustomEventHandlers.
        UiSettingsChanged(null, null);
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }

    /// <summary>
    /// Used for the pipe "search" command: hides every other visible window and shows the search
    /// with the given text, without asking about or closing an open case.
    /// </summary>
    private void TriggeredSearch(string searchValue) {
      try {
        Application.Current.Windows.Cast<Window>()
          .Where(window => window.IsVisible && !(window is SearchPageView)).ToList()
          .ForEach(window => { window.Visibility = Visibility.Hidden; });

        SearchBarUc.SetSearchText(searchValue);
        Show();
        Activate();
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }

    /// <summary>
    /// Called from background tasks; Dispatcher.Invoke blocks the calling task until the search bar
    /// and result list have been updated on the UI thread.
    /// </summary>
    private void ShowExternalSearchInfo(string strInfo, cFilteredResults _result, enumF4sdSearchResultClass Class) {
      try {
        Dispatcher.Invoke(() => {
          try {
            SearchBarUc.SetFixedSearchResult(Class, strInfo, _result);

            // With AutoContinue and exactly one hit, the first item is picked as if the agent
            // chose it; a null Results list counts as no match.
            if (_result.AutoContinue) {
              if (_result.Results?.Count == 1) {
                ResultMenu.IndexOfSelectedResultItem = 0;
                ResultMenu.SelectCurrentResultItem();
              }
            }
            // The window is shown in every case, also after an automatic pick.
            this.Show();
          } catch (Exception ex) {
            cLogManager.LogException(ex, LogLevels.error);
          }
        });
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }

    /// <summary>
    /// Clears and hides through CancledSearchAction first, so earlier text and results are gone
    /// before the search is shown again.
    /// </summary>
    public void ActivateManualSearch() {
      this.CancledSearchAction();
      SearchBarUc.ActivateManualSearch();
      this.Show();
      this.Activate();
    }

    /// <summary>
    /// Fire-and-forget: the method returns, and logs its end, before the lookup finishes. An empty
    /// or null result shows nothing, unlike the computer and user searches.
    /// </summary>
    public void PhoneCallSearch(cPhoneSearchParameters searchInfo) {
      var traceMethodBase = MethodInfo.GetCurrentMethod();
      cLogManager.LogMethodBegin(traceMethodBase);
      try {
        _ = Task.Run(async () => {
          try {
            var searchResult = await cFasdCockpitCommunicationBase.Instance.GetPhoneSearchResults(searchInfo);

            if (searchResult != null && searchResult.Count > 0) {
              string sourceDisplayText = string.IsNullOrEmpty(searchInfo.name)
                      ? searchInfo.phone  // No name: just use the phone number
                      : $"{searchInfo.name} ({searchInfo.phone})";  // Name exists: format as "Name (Phone)"
              string strResult = string.Format(cMultiLanguageSupport.GetItem("Searchbar.Phonecall.Info"), sourceDisplayText);
              cFilteredResults filteredResults = new cFilteredResults(searchResult);
              this.ShowExternalSearchInfo(strResult, filteredResults, enumF4sdSearchResultClass.Phone);
            }
          } catch (Exception ex) {
            cLogManager.LogException(ex, LogLevels.error);
          }
        });
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      } finally {
        cLogManager.LogMethodEnd(traceMethodBase);
      }
    }

    /// <summary>
    /// A null answer becomes an empty dictionary, so the window still opens with the info text and
    /// no hits; AutoContinue lets a single match load at once.
    /// </summary>
    public void ComputerDomainSearch(cComputerDomainSearchParameters searchInfo) {
      var traceMethodBase = MethodInfo.GetCurrentMethod();
      cLogManager.LogMethodBegin(traceMethodBase);
      try {
        _ = Task.Run(async () => {
          try {
            var searchResult = await cFasdCockpitCommunicationBase.Instance.GetComputerSearchResults(searchInfo.name, searchInfo.domain);

            if (searchResult == null)
              searchResult = new Dictionary<string, List<cFasdApiSearchResultDefault>>();

            cFilteredResults filteredResults = new cFilteredResults(searchResult) { AutoContinue = true };
            string strResult = string.Format(cMultiLanguageSupport.GetItem("Searchbar.ComputerSearch.Info"), searchInfo.name);

            this.ShowExternalSearchInfo(strResult, filteredResults, enumF4sdSearchResultClass.Computer);
          } catch (Exception ex) {
            cLogManager.LogException(ex, LogLevels.error);
          }
        });
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      } finally {
        cLogManager.LogMethodEnd(traceMethodBase);
      }
    }

    /// <summary>
    /// The sids value is a comma-separated list; " a, b " gives "a" and "b", while "a,,b" keeps an
    /// empty middle entry. A null sids (a URL may leave it out) counts as the command line's empty one.
    /// </summary>
    public void UserSidSearch(cUserSidSearchParameters searchInfo) {
      var traceMethodBase = MethodInfo.GetCurrentMethod();
      cLogManager.LogMethodBegin(traceMethodBase);
      try {
        _ = Task.Run(async () => {
          try {
            List<string> sidList = (searchInfo.sids ?? "").Split(',').Select(v => v.Trim()).ToList();
            var searchResult = await cFasdCockpitCommunicationBase.Instance.GetUserSearchResults(searchInfo.name, sidList);

            if (searchResult == null)
              searchResult = new Dictionary<string, List<cFasdApiSearchResultDefault>>();

            cFilteredResults filteredResults = new cFilteredResults(searchResult) { AutoContinue = true };
            string strResult = string.Format(cMultiLanguageSupport.GetItem("Searchbar.UserSearch.Info"), searchInfo.name);

            this.ShowExternalSearchInfo(strResult, filteredResults, enumF4sdSearchResultClass.User);
          } catch (Exception ex) {
            cLogManager.LogException(ex, LogLevels.error);
          }
        });
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      } finally {
        cLogManager.LogMethodEnd(traceMethodBase);
      }
    }

    /// <summary>
    /// Rejects a ticketId that is not a Guid before any lookup, then searches the user by name and
    /// sids and attaches the ticket as an extra relation.
    /// </summary>
    public void TicketSearch(cTicketSearchParameters searchInfo) {
      var traceMethodBase = MethodInfo.GetCurrentMethod();
      cLogManager.LogMethodBegin(traceMethodBase);
      try {
        if (!Guid.TryParse(searchInfo.ticketId, out Guid _ticketId))
          // invalid guid
          return;

        _ = Task.Run(async () => {
          try {
            List<string> sidList = (searchInfo.sids ?? "").Split(',').Select(v => v.Trim()).ToList();

            var searchResult = await cFasdCockpitCommunicationBase.Instance.GetUserSearchResults(searchInfo.userName, sidList);

            if (searchResult == null)
              searchResult = new Dictionary<string, List<cFasdApiSearchResultDefault>>();

            cFilteredResults filteredResults = new cFilteredResults(searchResult) { AutoContinue = true };
            var relatedTicket = new cFasdApiSearchResultDefault {
              Type = enumF4sdSearchResultClass.Ticket,
              Name = searchInfo.ticketName,
              id = _ticketId,
              Status = enumF4sdSearchResultStatus.Allowed
            };
            // Keyed by the ticket name, which ChangedSearchValueAction shows as the list header; a
            // null ticketName makes the dictionary add throw, which the catch below logs.
            filteredResults.AdditionalRelations = new() {
              { 
                relatedTicket.Name, 
                new List<cFasdApiSearchResultDefault> (1){ relatedTicket } 
              }
            };
            string strResult = string.Format(cMultiLanguageSupport.GetItem("Searchbar.TicketSearch.Info"), searchInfo.ticketName);

            ShowExternalSearchInfo(strResult, filteredResults, enumF4sdSearchResultClass.Ticket);
          } catch (Exception ex) {
            cLogManager.LogException(ex, LogLevels.error);
          }
        });
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      } finally {
        cLogManager.LogMethodEnd(traceMethodBase);
      }
    }
    /// <summary>
    /// Messages have the form "command:value". Everything before the first colon, lowercased, is
    /// the command, and the value is the rest with leading colons removed: "PhoneSearch:{...}"
    /// gives "phonesearch" and "{...}". A message without a colon is all command with an empty
    /// value.
    /// </summary>
    private void PipeServer_PipeMessage(string Reply) {
      try {
        string commandType = Reply;
        if (commandType.Contains(':'))
          commandType = Reply.Substring(0, Math.Max(Reply.IndexOf(':'), 0));

        commandType = commandType.ToLowerInvariant();

        // A message that starts with a colon yields an empty command and is dropped here.
        if (string.IsNullOrWhiteSpace(commandType)) {
          cLogManager.LogEntry("No valid pipe reply",LogLevels.warning);
          return;
        }

        // "hello" is dropped before debug logging and before the online check.
        if (commandType == "hello") {
          return;
        }

        if (cLogManager.DefaultLogger.IsDebug) {
          var debugMessages = new List<string>() { "pipe message received:", Reply };
          cLogManager.DefaultLogger.LogList(LogLevels.debug, debugMessages);
        }

        // A missing status helper compares as not offline, so messages still go through.
        if (cConnectionStatusHelper.Instance?.ApiConnectionStatus == cConnectionStatusHelper.enumOnlineStatus.offline)
          // API is not connected, so we cannot perform any search operations.
          return;

        // Removing commandType.Length characters works on the original text because the
        // lowercasing keeps the length.
        var commandValue = Reply.Remove(0, commandType.Length).TrimStart(':');
      
        // Unknown commands fall through without any action or log entry.
        switch (commandType) {
          case "search":
            try {
              // TriggeredSearch touches windows and controls, which WPF allows only on the
              // dispatcher thread.
              Dispatcher.Invoke(() => {
                TriggeredSearch(commandValue);
              });
            } catch (Exception ex) {
              cLogManager.LogException(ex, LogLevels.error);
            }

            break;

          case "phonesearch":
            try {
              // Malformed JSON throws here and is logged for this message only.
              cPhoneSearchParameters searchInfo = JsonConvert.DeserializeObject<cPhoneSearchParameters>(commandValue);
              PhoneCallSearch(searchInfo);
            } catch (Exception ex) {
              cLogManager.LogException(ex, LogLevels.error);
            }

            break;

          case "computerdomainsearch":
            try {
              cComputerDomainSearchParameters searchInfo = JsonConvert.DeserializeObject<cComputerDomainSearchParameters>(commandValue);
              ComputerDomainSearch(searchInfo);
            } catch (Exception ex) {
              cLogManager.LogException(ex, LogLevels.error);
            }

            break;

          case "usersidsearch":
            try {
              cUserSidSearchParameters searchInfo = JsonConvert.DeserializeObject<cUserSidSearchParameters>(commandValue);
              UserSidSearch(searchInfo);
            } catch (Exception ex) {
              cLogManager.LogException(ex, LogLevels.error);
            }

            break;

          case "ticketsearch":
            try {
              cTicketSearchParameters searchInfo = JsonConvert.DeserializeObject<cTicketSearchParameters>(commandValue);
              TicketSearch(searchInfo);
            } catch (Exception ex) {
              cLogManager.LogException(ex, LogLevels.error);
            }

            break;
        }
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }

    /// <summary>
    /// Hides every visible window, this one included, and closes the current case before showing
    /// the search again.
    /// </summary>
    private async Task ShowAsync() {
      try {
        foreach (Window window in Application.Current.Windows.OfType<Window>().Where(window => window.IsVisible)) {
          window.Hide();
        }

        if (cDataProviderBase.CurrentProvider != null)
          await cDataProviderBase.CurrentProvider.CloseCaseAsync();

        Show();
        Activate();
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }

    /// <summary>
    /// Checks if the case is documented.
    /// </summary>
    /// <param name="isSearch">
    /// If true the check is done before a search is started.
    /// </param>
    public static async Task<bool> OpenCloseCaseDialogsAsync(bool isSearch, Window ownerWindow) {
      // Returns true when the caller may go on, having closed the case where needed, and false on
      // abort, refusal or any exception.
      try {
        Window owner = ownerWindow;
        // Only the new-search confirmation uses owner; the not-documented dialog still gets
        // ownerWindow, a slim view included.
        if (owner is SlimPageView)
          owner = null;

        // Missing config instances count as "do not skip" and "no ticket closing", so without
        // configuration the code goes to the isSearch branch.
        if (!(cFasdCockpitConfig.Instance?.DialogPreferences?.SkipNotDocumentedDialog ?? false) &&
          (cCockpitConfiguration.Instance?.ticketSupport.CloseTicket ?? false)) {
          if (ownerWindow != null)
            cUtility.BringWindowToFront(ownerWindow);

          var result = CustomMessageBox.CustomMessageBox.Show(
            Message: cMultiLanguageSupport.GetItem("Dialog.CloseCase.NotDocumented"),
            Caption: "First Aid Service Desk",
            Level: enumHealthCardStateLevel.WARN,
            Owner: ownerWindow,
            HasYesNoButtons: true,
            HasYesNoText: true
          );

          if (result == null)
            // Abort
            return false;

          // Answering yes leaves the outcome to DetailsPageView.CloseCaseWithTicketAsync;
          // answering no closes the case without a ticket and goes on.
          if (result == true) {
            return await DetailsPageView.CloseCaseWithTicketAsync(ownerWindow);
          }
          else {
            if (cDataProviderBase.CurrentProvider != null)
              await cDataProviderBase.CurrentProvider.CloseCaseAsync();
          }
        } else if (isSearch) {
          if (ownerWindow != null)
            cUtility.BringWindowToFront(ownerWindow);

          var result = CustomMessageBox.CustomMessageBox.Show(
            cMultiLanguageSupport.GetItem("Searchbar.NewSearch.Confirmation"),
            "First Aid Service Desk",
            enumHealthCardStateLevel.WARN,
            owner,
            true,
            false,
            true);

          // Only an explicit yes lets the new search go ahead.
          if (result == false || result == null)
            return false;

          if (cDataProviderBase.CurrentProvider != null)
            await cDataProviderBase.CurrentProvider.CloseCaseAsync();
        }

        // Also reached when isSearch is false and no dialog applies; the case is then left open.
        return true;
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
        return false;
      }
    }

    /// <summary>
    /// Closes the current case without asking, so callers run OpenCloseCaseDialogsAsync first.
    /// </summary>
    public async Task ShowSearchViewAsync() {
      try {
        foreach (Window window in Application.Current.Windows.OfType<Window>().Where(window => window.IsVisible)) {
          window.Hide();
        }

        if (cDataProviderBase.CurrentProvider != null)
          await cDataProviderBase.CurrentProvider.CloseCaseAsync();

        ActivateManualSearch();
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }

    /// <summary>
    /// Runs once the window handle exists, which the constructor brings about by making the window
    /// visible.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e) {
      base.OnSourceInitialized(e);

      MethodBase traceMethodBase = MethodInfo.GetCurrentMethod();
      cLogManager.LogMethodBegin(traceMethodBase);
      try {
        _pipeServer = new cF4sdPipeServer();
        _pipeServer.PipeMessage += new DelegateMessage(this.PipeServer_PipeMessage);
        _pipeServer.Listen(App.PipeName, 4096, true, 10000);
        cLogManager.LogEntry($"Start listening on named pipe '{App.PipeName}'...", LogLevels.debug);

        // Setup and register global hotkeys
        IntPtr windowHandle = new WindowInteropHelper(this).Handle;
        // The hotkey manager below is given the same handle that carries this cUtility.WindowProc
        // hook.
        HwndSource.FromHwnd(windowHandle).AddHook(new HwndSourceHook(cUtility.WindowProc));
        
        // Setup hotkey manager
        _hotKeyManager = new cHotKeyManager(
          windowHandle: windowHandle,
          hotKeyDefinitions: new List<cHotKeyManager.cHotKeyDefinition>() {
            new() {
              // Ctrl+F3 opens the search; the second definition, Ctrl+Alt+F3, copies the current
              // selection and searches for it.
              Id = 1, 
              Modifier = new() { ModifierKeys.Control }, 
              Key = Key.F3, 
              HotKeyAction = HotKeyManager_ActivateSearch
            },
            new() {
              Id = 2,
              Modifier = new() { ModifierKeys.Control, ModifierKeys.Alt },
              Key = Key.F3,
              HotKeyAction = HotKeyManager_CopyAndSearch
            }
          }
        );
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      } finally {
        cLogManager.LogMethodEnd(traceMethodBase);
      }
    }

    /// <summary>
    /// Does nothing beyond focusing when the search is already visible. With a visible details or
    /// slim view the agent is asked first, and blockingWindow stays null when only a slim view is
    /// open; otherwise the search opens at once.
    /// </summary>
    private async Task privActivateSearch() {
      this.Focus();
      Window blockingWindow = null;
      if (!IsVisible) {        // Check if any window is currently visible. 
        // If so we need to ask the user if it is ok to close the current case and search for a new one.
        if (Application.Current.Windows.OfType<Window>()
          .Where(window => window is DetailsPageView || window is SlimPageView ).Any(window => window.IsVisible)) {
          // First check if details window is visible
          if (Application.Current.Windows.OfType<DetailsPageView>().Any(window => window.IsVisible)) {
            blockingWindow = Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault(window => window.IsVisible);
          }
          if (await OpenCloseCaseDialogsAsync(true, blockingWindow))
            await ShowSearchViewAsync();
        } else {
          ActivateManualSearch();
        }
      }
    }

    private async void HotKeyManager_ActivateSearch() {
      await privActivateSearch();
    }

    /// <summary>
    /// Polls every 50 ms until F3, Ctrl and Alt (VK_MENU) are all released, so the simulated Ctrl+C
    /// is not mixed with keys the user still holds down.
    /// </summary>
    private async void HotKeyManager_CopyAndSearch() {
      bool isHotKeyDown = true;
      while (isHotKeyDown) { 
        isHotKeyDown = _hotKeyManager.IsKeyDown(cHotKeyManager.VirtualKeyStates.VK_F3)
          || _hotKeyManager.IsKeyDown(cHotKeyManager.VirtualKeyStates.VK_CONTROL)
          || _hotKeyManager.IsKeyDown(cHotKeyManager.VirtualKeyStates.VK_MENU);

        await Task.Delay(50);
      }

      cUtility.SendCtrlCToCurrentWindow();

      // Gives the target window time to put the copied text on the clipboard before it is read.
      await Task.Delay(150);

      string copiedText = Clipboard.GetText();
      copiedText = cUtility.CleanPhoneString(copiedText);
      // Trims and caps the text at 75 characters; a 100-character selection keeps its first 75
      // after trimming.
      copiedText = copiedText.Trim().Substring(0, Math.Min(copiedText.Trim().Length, 75));

      await privActivateSearch();
      if(copiedText != null) { 
        // Need to wait until window was loaded to set the focus correctly.
        await this.Dispatcher.BeginInvoke(new Action(() => {
          Activate();
          SearchBarUc.SetSearchText(copiedText);
        }), DispatcherPriority.Render);
      }
    }

    /// <summary>
    /// Errors from disposing the pipe are suppressed so that the hotkeys are still unregistered and
    /// base.OnClosed still runs.
    /// </summary>
    protected override void OnClosed(EventArgs e) {
      try {
        _pipeServer?.Dispose();
      }
      catch
      {
        // Suppress
      }
      _pipeServer = null;
      
      _hotKeyManager.UnRegisterHotKeys();
      base.OnClosed(e);
    }

    private void AddCustomEventHandlers() {

      // UiActionClickedEvent is a routed event, so actions raised by result items inside this
      // window end up here.
      this.AddHandler(cUiActionBase.UiActionClickedEvent, new cUiActionBase.UiActionEventHandlerDelegate(this.UiActionWasTriggered));

      // custom event handlers for search area
      SearchBarUc.ChangedSearchValue = this.ChangedSearchValueAction;
      SearchBarUc.CancledSearchAction = this.CancledSearchAction;

      cFasdCockpitConfig.Instance.UiSettingsChanged += new EventHandler(UiSettingsChanged);
    }

    /// <summary>
    /// A null result set only collapses the list, keeping the previous results and relations.
    /// Otherwise the relations are replaced, possibly with null, and the header is set only when
    /// some exist.
    /// </summary>
    private void ChangedSearchValueAction(cFilteredResults filteredResults) {
      if (filteredResults?.Results == null) {
        SearchResultBorder.Visibility = Visibility.Collapsed;
        return;
      }

      ResultMenu.SearchResults = filteredResults;
      _additionalRelations = filteredResults.AdditionalRelations;
   
      if (filteredResults.AdditionalRelations?.Count > 0) {
        ResultMenu.HeaderText = filteredResults.AdditionalRelations.First().Key;
      }

      SearchResultBorder.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Shared reset used by Escape, the close button, ActivateManualSearch and a finished case
    /// load: empties the bar and list and hides the window.
    /// </summary>
    private void CancledSearchAction() {
      SearchBarUc.Clear();
      ResultMenu.SearchResults = new cFilteredResults();

      SearchResultBorder.Visibility = Visibility.Collapsed;
      this.Visibility = Visibility.Hidden;
    }

    private void SlimPageWindowStateBar_ClickedClose(object sender, RoutedEventArgs e) {
      CancledSearchAction();
    }

    /// <summary>
    /// Only cLoadNewCase actions are handled; the wait cursor stays until the finally block.
    /// </summary>
    private async void UiActionWasTriggered(object sender, UiActionEventArgs e) {
      try {
        cUiActionBase actionData = e.UiAction;

        if (actionData is cLoadNewCase loadNewCaseAction) {
          Mouse.OverrideCursor = Cursors.Wait;
          Application.Current.Windows.OfType<Window>().Where(window => !(window is SearchPageView)).ToList()
            .ForEach(window => { window.Hide(); });
          loadNewCaseAction.AdditionalRelations = this._additionalRelations;

          bool trySetCaseIdentitiesResult 
            = await loadNewCaseAction.TrySetCaseIdentities(e.OriginalSource, ResultMenu);

          // The result area stays visible whether or not the identities could be set, so a failed
          // pick leaves the list in place.
          SearchResultBorder.Visibility = Visibility.Visible;

          if (!trySetCaseIdentitiesResult)
            return;

          ResultMenu.SearchRelations = null;

          // On "case change" we may loose the selected result because of the search bar re-loading. Therefore we store the result here.
          string labelText = loadNewCaseAction.LastSelectedSearchResult?.Name;

          string displayText = string.Format(cMultiLanguageSupport.GetItem("Searchbar.Loading.CaseData"), labelText);
          ResultMenu.LoadingStatusText = displayText;
          
          await loadNewCaseAction.RunUiActionAsync(e.OriginalSource, ResultMenu);
          // On failure the search stays open with its results.
          if (!loadNewCaseAction.Status)
            return;

          CancledSearchAction();

          // A client_desktop identity, or the preference to skip the slim view, opens the details
          // view; any other case opens the slim view.
          if (loadNewCaseAction.Identities.Any(identity => identity.Class == enumFasdInformationClass.client_desktop)
            || cFasdCockpitConfig.Instance.CockpitPreferences.ShouldSkipSlimView ) { 
            Application.Current.Windows.OfType<DetailsPageView>().FirstOrDefault().Show();
          } else {
            Application.Current.Windows.OfType<SlimPageView>().FirstOrDefault().Show();
          }

        }
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      } finally {
        Mouse.OverrideCursor = null;
      }
    }

    /// <summary>
    /// Up stops at -1 and Down at MainStackPanel.Children.Count, so with three items the index runs
    /// from -1 to 3.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
      switch (e.Key) {
        case Key.Up:
          if (ResultMenu.IndexOfSelectedResultItem >= 0) {
            ResultMenu.IndexOfSelectedResultItem -=1;
          }
          break;
        case Key.Down:
          if (ResultMenu.IndexOfSelectedResultItem <= ResultMenu.MainStackPanel.Children.Count - 1) {
            ResultMenu.IndexOfSelectedResultItem +=1;
          }
          break;
        case Key.Return:
          ResultMenu.SelectCurrentResultItem();
          // Marking Enter handled keeps it from reaching the search bar after the pick.
          e.Handled = true;
          break;
        case Key.Escape:
          CancledSearchAction();
          break;
      }
    }

    private void UiSettingsChanged(object sender, EventArgs e) {
      try {
        switch (cFasdCockpitConfig.Instance.CockpitPreferences.SmallViewPosition) {
          case 0:
            // windows have their left edge fixed to left edge of desktop
            MainBorder.HorizontalAlignment = HorizontalAlignment.Left;
            break;
          case 1:
            // windows have their center fixed to center of desktop
            MainBorder.HorizontalAlignment = HorizontalAlignment.Center;
            break;
          // Any value other than 0 or 1, negatives included, pins the window to the right.
          default:
            // windows have their right edge fixed to right edge of desktop
            MainBorder.HorizontalAlignment = HorizontalAlignment.Right;
            break;
        }
      } catch (Exception ex) {
        cLogManager.LogException(ex, LogLevels.error);
      }
    }
  }
}
