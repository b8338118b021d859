/*
 * Drives a WPF search box whose text is two-way bound to SearchValue. Every keystroke or code
 * assignment to SearchTextBox.Text therefore runs the SearchValue setter, which starts a backend
 * search only while searchStatus is active. UpdateSearchResults cancels any earlier search through
 * the shared tokenSource, queries the cockpit communication layer, and hands a cFilteredResults,
 * or null for an empty box, to the ChangedSearchValue handler. SetApiStatus and the visibility
 * handler switch the box between an editable state and a disabled message state that shows a
 * localized connection warning. SetFixedSearchResult shows a caller-supplied result with the
 * matching request icon, and closing raises the bubbling CancledSearch routed event before the
 * CancledSearchAction callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// The UserControl for the Searchbar that can trigger a search, or be triggered by the requested calls.
    /// </summary>
    public partial class SearchBar : UserControl, IBlurInvoker
    {
        /// <summary>
        /// The possible states of searchbar, in readonly mode it can have one fixed search result displayed.
        /// </summary>
        public enum eSearchStatus
        {
            /// <summary>
            /// The text box shows a status text or is cleared, and changing SearchValue starts no
            /// search.
            /// </summary>
            message,
            /// <summary>
            /// This is the only state in which a change of SearchValue calls UpdateSearchResults.
            /// </summary>
            active,
            /// <summary>
            /// Set by SetFixedSearchResult, which disables the text box and shows a single call
            /// indicator.
            /// </summary>
            fixedResult,
        }
        /// <summary>
        /// Gets the current Search Status: Displaying a message, active, or showing a fixed result (of a request)
        /// </summary>
        /// <value>The search status.</value>
        public eSearchStatus searchStatus { get; private set; } = eSearchStatus.message;

        /// <summary>
        /// Reference to the current searchToken to be able to cancel a search any time it happens
        /// </summary>
        private CancellationTokenSource tokenSource;

        #region Dependency Properties
        // <summary>
        // The Dependency Property used for SearchPreviewText (Search with autocomplete auto suggest)
        // </summary>
        private static readonly DependencyPropertyKey SearchPreviewTextKey = DependencyProperty.RegisterReadOnly("SearchPreviewText", typeof(string), typeof(SearchBar), new PropertyMetadata(""));

        // <summary>
        // The Dependency Property used for SearchPreviewText (Search with autocomplete auto suggest)
        // </summary>
        private static readonly DependencyProperty SearchPreviewTextProperty = SearchPreviewTextKey.DependencyProperty;
        #endregion
        // <summary>
        // The current search string (or terms). If changed, a new search will be started.
        // </summary>
        // <value>The search value.</value>
        private string searchValue;
        /// <summary>
        /// Gets or sets the search string (or terms). If changed, a new search will be started.
        /// </summary>
        /// <value>The search value.</value>
        public string SearchValue
        {
            get { return searchValue; }
            set
            {
                // Equal values return early, so assigning the current text again starts no second
                // search.
                if (value == searchValue)
                    return;
                searchValue = value;
                // start a new search
                if (searchStatus == eSearchStatus.active)
                {
                    // Also reached when code sets SearchTextBox.Text, because the XAML binding
                    // pushes the text into this setter. Clear, SetFixedSearchResult and
                    // SetApiStatus move searchStatus away from active before setting Text, so
                    // their text starts no search.
                    UpdateSearchResults();
                }
            }
        }

        /// <summary>
        /// Read-only dependency property value; the only shown write is in UpdateSearchResults,
        /// which resets it to an empty string when no ChangedSearchValue handler is set.
        /// </summary>
        private string SearchPreviewText => (string)GetValue(SearchPreviewTextProperty);

        /// <summary>
        /// Maps each request class to its indicator icon; SetFixedSearchResult shows the entry
        /// matching its Class argument and every reset path hides all values.
        /// </summary>
        private Dictionary<enumF4sdSearchResultClass, UIElement> searchIcons;

        /// <summary>
        /// A handler to be called when the user has entered a new search value (created a new search).
        /// Has to create new search results, that are usually shown in the LobbyView.
        /// </summary>
        /// <value>The changed search value.</value>
        public Action<cFilteredResults> ChangedSearchValue { get; set; } = null;
        
        /// <summary>
        /// A handler to be called, if the user has canceled a search.
        /// </summary>
        /// <value>The canceled search action.</value>
        public Action CancledSearchAction { get; set; } = null;

        /// <summary>
        /// Initialize the UserControl.
        /// </summary>
        public SearchBar()
        {
            InitializeComponent();
            // Filled after InitializeComponent because the named indicator fields are assigned
            // only there.
            searchIcons = new Dictionary<enumF4sdSearchResultClass, UIElement>
            {
                { enumF4sdSearchResultClass.phone, SearchBarUc.PhoneCallIndicator },
                { enumF4sdSearchResultClass.user, SearchBarUc.UserCallIndicator },
                { enumF4sdSearchResultClass.computer, SearchBarUc.ComputerCallIndicator }
            };
        }
        /// <summary>
        /// Invoked, if the IsActive property is changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        #region IBlurInvoker
        public bool BlurInvoker_IsActive => IsVisible;

        /// <summary>
        /// Wired to IsVisibleChanged in the XAML, so e.NewValue carries the new IsVisible value.
        /// </summary>
        public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());
            if (e.NewValue is bool isactive)
            {
                // On hiding, the box returns to its editable look, so the next showing starts from
                // a plain search box rather than a fixed result or warning.
                if (!isactive)
                {
                    SearchBarUc.SearchTextBox.IsEnabled = true;
                    SearchBarUc.SearchButton.Visibility=Visibility.Visible;
                    SearchBarUc.WarningIndicator.Visibility = Visibility.Collapsed;
                    foreach (var icon in SearchBarUc.searchIcons.Values)
                    {
                        icon.Visibility = Visibility.Collapsed;
                    }
                }
                // Runs on both showing and hiding; when the API is not online it overrides the
                // reset above with the warning message and a disabled box.
                SetApiStatus();
            }

            // Checks the control's own Visibility property, not IsVisible, so this also runs when
            // an ancestor hides the control while its own Visibility stays Visible.
            if (Visibility == Visibility.Visible)
            {
                // Focus is deferred to Render priority so it is set after the pending layout pass,
                // because focusing an element that is not yet visible does not take effect.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Keyboard.Focus(SearchTextBox);
                }), DispatcherPriority.Render);
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Clears the search bar and waits for the next input
        /// </summary>
        public void Clear()
        {
            // Setting message first means the following Text assignment, which reaches SearchValue
            // through the binding, starts no search.
            searchStatus = eSearchStatus.message;
            SearchTextBox.Text = null;
        }

        /// <summary>
        /// Triggered, if the user has clicked on the New Search Button.
        /// Makes the Search Bar ready for a new search. 
        /// </summary>
        public void ActivateManualSearch()
        {
            // Set before the text is cleared, so the Text assignment below can call
            // UpdateSearchResults when the text was not already empty. That call returns at once
            // if the box is still disabled from a message or fixed result, and otherwise reports
            // null to ChangedSearchValue.
            searchStatus = eSearchStatus.active;
            SearchBarUc.SearchButton.Visibility = Visibility.Visible;
            SearchBarUc.WarningIndicator.Visibility = Visibility.Collapsed;
            foreach (var icon in SearchBarUc.searchIcons.Values)
            {
                icon.Visibility = Visibility.Collapsed;
            }
            SearchTextBox.Text = null;
            // Re-enabled only after the text is cleared, so a previous warning text is replaced
            // and later typing is searched.
            SearchTextBox.IsEnabled = true;
            SearchTextBox.Focus();
            Keyboard.Focus(SearchTextBox);
        }

        /// <summary>
        /// Uses the provided search text.
        /// </summary>
        /// <param name="search">Search.</param>
        public void SetSearchText(string search)
        {
            // Active status makes the following Text assignment start a search with this text,
            // provided the box is enabled.
            searchStatus = eSearchStatus.active;
            SearchTextBox.Text = search;
            // Places the caret after the inserted text; for "abc" the caret index becomes 3.
            SearchTextBox.CaretIndex = search.Length;
            SearchTextBox.Focus();
            Keyboard.Focus(SearchTextBox);
        }

        /// <summary>
        /// Sets a search result that can not be changed. 
        /// </summary>
        /// <param name="Class">Class of the search result.</param>
        /// <param name="search">Search.</param>
        /// <param name="_result">Result.</param>
        public void SetFixedSearchResult(enumF4sdSearchResultClass Class, string search, cFilteredResults _result)
        {
            // fixedResult is set before Text so the assigned search text starts no backend search.
            searchStatus = eSearchStatus.fixedResult;
            // A disabled box also makes any later UpdateSearchResults call return early until a
            // reset path re-enables it.
            SearchTextBox.IsEnabled = false;
            SearchButton.Visibility = Visibility.Collapsed;
            WarningIndicator.Visibility = Visibility.Collapsed;
            // Only the icon whose key equals Class is shown; a class with no entry in searchIcons
            // leaves all three hidden.
            foreach (var icon in searchIcons)
            {
                if (Class == icon.Key)
                    icon.Value.Visibility = Visibility.Visible;
                else
                    icon.Value.Visibility = Visibility.Collapsed;
            }
            SearchTextBox.Text = search;
            // The caller's result is handed on directly in place of a backend query.
            ChangedSearchValue(_result);
        }

        #region API Connection
        /// <summary>
        /// Sets the API status to display the error or success state of connection to API Service
        /// </summary>
        public void SetApiStatus()
        {
            try
            {
                // status is null only when no helper instance exists; in that case the display is
                // left as it is and the timer is not reset.
                var status = cConnectionStatusHelper.Instance?.ApiConnectionStatus;
                if (status == null)
                    return;
                bool online = false;
                string msg = null;
                // online is the only case that keeps the display. Every other value, including any
                // value not listed, gets a localized message, with the offline text as the
                // fallback.
                switch (status)
                {
                    case cConnectionStatusHelper.enumOnlineStatus.online:
                        online = true;
                        break;
                    case cConnectionStatusHelper.enumOnlineStatus.connectionError:
                        msg = cMultiLanguageSupport.GetItem("Searchbar.Status.ConnectError");
                        break;
                    case cConnectionStatusHelper.enumOnlineStatus.incompatibleServerVersion:
                        msg = cMultiLanguageSupport.GetItem("Searchbar.Status.IncompatibleVersion");
                        break;
                    case cConnectionStatusHelper.enumOnlineStatus.illegalConfig:
                        msg = cMultiLanguageSupport.GetItem("Searchbar.Status.IllegalConfig");
                        break;
                    case cConnectionStatusHelper.enumOnlineStatus.unauthorized:
                        msg = cMultiLanguageSupport.GetItem("Searchbar.Status.Unauthorized");
                        break;
                    default:
                        msg = cMultiLanguageSupport.GetItem("Searchbar.Status.Offline");
                        break;
                }
                // Nothing changes when online, so a box disabled by an earlier warning stays
                // disabled until ActivateManualSearch or hiding the control re-enables it.
                if (!online)
                {
                    // Switching to message before writing msg into Text keeps the status text from
                    // being sent to the backend as a search.
                    searchStatus = eSearchStatus.message;

                    SearchTextBox.Text = msg;
                    SearchTextBox.IsEnabled = false;
                    WarningIndicator.Visibility = Visibility.Visible;
                    SearchButton.Visibility = Visibility.Collapsed;
                    foreach (var icon in searchIcons.Values)
                    {
                        icon.Visibility = Visibility.Collapsed;
                    }
                }
                // Reached for every non-null status, online or not.
                TimerView.ResetTimer();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a status refresh from the visibility
                // handler does not propagate an exception into WPF.
                cLogManager.LogException(ex);
            }
            
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// Manages searching, creates a filter graph and invokes the lobby view to update its items and give
        /// input to the parent window.
        /// </summary>
        private async void UpdateSearchResults()
        {
            // As an async void method its exceptions cannot reach a caller, so every failure has
            // to be handled inside this try block.
            try
            {
                // A disabled box means a message or fixed result is displayed, so text changes
                // made by those paths are ignored.
                if (!SearchTextBox.IsEnabled )
                    return;
                if (ChangedSearchValue != null)
                {
                    // Cancelling the previous source stops an earlier search from reporting. After
                    // typing "a" then "ab", the search for "a" is cancelled, and only the search
                    // for "ab" can call ChangedSearchValue.
                    tokenSource?.Cancel();
                    tokenSource?.Dispose();
                    tokenSource = new CancellationTokenSource();

                    // Queued at Input priority; passing the new token lets the queued work be
                    // dropped if a later keystroke cancels it before it starts.
                    await await Dispatcher.InvokeAsync(async () => {
                        // Null or empty text reports null to the handler without querying the
                        // backend.
                        if(string.IsNullOrEmpty(SearchValue))
                            ChangedSearchValue(null);
                        else
                        {
                            // The token is copied into a local so the check after the await refers
                            // to this search even if a later keystroke has replaced tokenSource.
                            var token = tokenSource.Token;
                            // SearchValue is read when the queued work runs, not when it was
                            // scheduled.
                            var searchResult = await cFasdCockpitCommunicationBase.Instance.GetSearchResultsDetailed(SearchValue, 2, token);
                            // Results that arrive after cancellation are dropped, so an older,
                            // slower search never overwrites a newer one.
                            if (!token.IsCancellationRequested)
                            {
                                var _result = new cFilteredResults(searchResult);
                                ChangedSearchValue(_result);
                            }
                        }
                    }, DispatcherPriority.Input, tokenSource.Token);
                }
                else
                {
                    // Without a handler no search runs, and the read-only preview text is only
                    // reset.
                    SetValue(SearchPreviewTextKey, "");                    
                }
            }
            catch (TaskCanceledException) when (tokenSource.IsCancellationRequested)
            {
                // Logged as a plain entry only when the current tokenSource is cancelled; any
                // other cancellation falls through to the general handler below.
                cLogManager.LogEntry("UpdateSearchResults was cancelled by token.");
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        #endregion

        #region Events
        #region SearchButton
        /// <summary>
        /// Called when the user wants to Search.
        /// </summary>
        private void SearchButton_Click()
        {
            // Only moves focus to the text box; the search itself is driven by typing.
            SearchTextBox.Focus();
        }
        /// <summary>
        /// Handles the Button Search Mouse down event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Mouse Button Event Arguments.</param>
        private void SearchButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SearchButton_Click();
        }

        /// <summary>
        /// Handles the Button Search Touch down event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Touch Event Arguments.</param>
        private void SearchButton_TouchDown(object sender, TouchEventArgs e)
        {
            SearchButton_Click();
            e.Handled = true;
        }
        #endregion
        #region CloseButton
        /// <summary>
        /// A bubbling routed event, so ancestors can handle CancledSearch without holding a
        /// reference to this control.
        /// </summary>
        public static readonly RoutedEvent CancledSearchEvent =
    EventManager.RegisterRoutedEvent("CancledSearch", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchBar));

        /// <summary>
        /// The event wrapper stores handlers in the routed event system instead of in a delegate
        /// field.
        /// </summary>
        public event RoutedEventHandler CancledSearch
        {
            add { AddHandler(CancledSearchEvent, value); }
            remove { RemoveHandler(CancledSearchEvent, value); }
        }

        void RaiseCancledSearchEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CancledSearchEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Called if the user wants to leave the search (close the search bar).
        /// </summary>
        private void CloseButton_Click()
        {
            // The routed event is raised before the text is cleared and before CancledSearchAction
            // runs, so its handlers still see the old text.
            RaiseCancledSearchEvent();
            // Text is cleared only while online; otherwise it holds the connection warning from
            // SetApiStatus, which stays visible. Clearing goes through SearchValue and, in active
            // status, reports null to ChangedSearchValue.
            if (cConnectionStatusHelper.Instance?.ApiConnectionStatus == cConnectionStatusHelper.enumOnlineStatus.online)
                SearchTextBox.Text = null;
            // The callback is optional; a null value is skipped.
            CancledSearchAction?.Invoke();
        }

        /// <summary>
        /// Handles the Button Close Mouse down event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Mouse Button Event Arguments.</param>
        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The mouse and touch handlers share CloseButton_Click, so both inputs close the
            // search the same way.
            CloseButton_Click();
        }

        /// <summary>
        /// Handles the Button Close Touch down event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Touch Event Arguments.</param>
        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }
        #endregion
        #endregion
    }
}
