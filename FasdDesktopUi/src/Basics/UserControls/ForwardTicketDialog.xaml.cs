/*
 * Lets an agent pick a role and a person from two paged, server-searched selectors and type a
 * comment; all three are dependency properties that raise change events. Once initialized, each
 * selector's search callback goes to a handler that stamps the request with the current provider's
 * identities and a fixed table name. The handler refetches the total count only when the search
 * text changes, then fetches one page and turns it into display-text/id pairs for the selector.
 * Person and role follow the same path, each with its own last-search state.
 */
using LORDALIX.Logging;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using FasdDesktopUi.Basics.Models;
using System.Collections.ObjectModel;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for ForwardTicketDialog.xaml
    /// </summary>
    public partial class ForwardTicketDialog : UserControl
    {
        #region Props
        /// <summary>
        /// Empty by default; the markup's PropertyChanged trigger makes every keystroke raise
        /// CommentChanged.
        /// </summary>
        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(string), typeof(ForwardTicketDialog), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnCommentChanged)));
        public string Comment
        {
            get => (string)GetValue(CommentProperty);
            set => SetValue(CommentProperty, value);
        }
        private static void OnCommentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ForwardTicketDialog control = (ForwardTicketDialog)d;
            control.CommentChanged?.Invoke(control, EventArgs.Empty);
        }
        public event EventHandler CommentChanged;

        /// <summary>
        /// The pairs given to the selectors carry display text as Key and id as Value; the default
        /// pair, with null key and value, is the starting state.
        /// </summary>
        public static readonly DependencyProperty SelectedRoleProperty = DependencyProperty.Register("SelectedRole", typeof(KeyValuePair<string, object>), typeof(ForwardTicketDialog), new PropertyMetadata(default(KeyValuePair<string, object>), new PropertyChangedCallback(OnSelectedRoleChanged)));
        public KeyValuePair<string, object> SelectedRole
        {
            get => (KeyValuePair<string, object>)GetValue(SelectedRoleProperty);
            set => SetValue(SelectedRoleProperty, value);
        }
        private static void OnSelectedRoleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ForwardTicketDialog control = (ForwardTicketDialog)d;
            control.SelectedRoleChanged?.Invoke(control, EventArgs.Empty);
        }
        public event EventHandler SelectedRoleChanged;

        public static readonly DependencyProperty SelectedPersonProperty = DependencyProperty.Register("SelectedPerson", typeof(KeyValuePair<string, object>), typeof(ForwardTicketDialog), new PropertyMetadata(default(KeyValuePair<string, object>), new PropertyChangedCallback(OnSelectedPersonChanged)));
        public KeyValuePair<string, object> SelectedPerson
        {
            get => (KeyValuePair<string, object>)GetValue(SelectedPersonProperty);
            set => SetValue(SelectedPersonProperty, value);
        }
        private static void OnSelectedPersonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ForwardTicketDialog control = (ForwardTicketDialog)d;
            control.SelectedPersonChanged?.Invoke(control, EventArgs.Empty);
        }
        public event EventHandler SelectedPersonChanged;

        /// <summary>
        /// An empty value always forces a count fetch, so paging through an empty search refetches
        /// the count on every page.
        /// </summary>
        private string lastPersonSearch = string.Empty;
        #endregion Props

        public ForwardTicketDialog()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Runs after InitializeComponent has created the named elements. Each selector gets
            // its search callback, its host panel and its index there, which is 1 for persons and
            // 0 for roles in the current markup.
            this.PersonSelectionControl.SearchDataChanged = new EventHandler<cF4sdHealthSelectionDataRequest>(HandlePersonSearchDataChangedAsync);
            this.PersonSelectionControl.ParentElement = this.MainStack;
            this.PersonSelectionControl.ParentIndex = this.MainStack.Children.IndexOf(this.PersonSelectionControl);
            RoleSelectionControl.SearchDataChanged = new EventHandler<cF4sdHealthSelectionDataRequest>(HandleRoleSearchDataChangedAsync);
            RoleSelectionControl.ParentElement = MainStack;
            RoleSelectionControl.ParentIndex = MainStack.Children.IndexOf(RoleSelectionControl);
        }

        /// <summary>
        /// An async void event handler; the awaited update catches every exception, so none escapes
        /// to the dispatcher.
        /// </summary>
        private async void HandlePersonSearchDataChangedAsync(object sender, cF4sdHealthSelectionDataRequest e)
        {
            await UpdatePersonSelectionControlAsync(e);
        }
        private async Task UpdatePersonSelectionControlAsync(cF4sdHealthSelectionDataRequest requestData)
        {
            try
            {
                requestData.Identities = cDataProviderBase.CurrentProvider.Identities;
                requestData.Table = "M42Wpm-Ticket-Persons";

                // Example: searches "", "", "ab", "AB" fetch the count on the first three calls
                // only; the case-insensitive match skips it for "AB".
                if (string.IsNullOrEmpty(this.lastPersonSearch) || !this.lastPersonSearch.Equals(requestData.Search, StringComparison.CurrentCultureIgnoreCase))
                {
                    var totalCount = await cFasdCockpitCommunicationBase.Instance.GetPagedDataCount(requestData);
                    this.PersonSelectionControl.TotalItemCount = totalCount;
                }
                // Stored only after the count step succeeds, so a failed count leaves the old text
                // and the next call retries the count.
                this.lastPersonSearch = requestData.Search;

                var table = await cFasdCockpitCommunicationBase.Instance.GetPagedData(requestData);
                this.PersonSelectionControl.ItemData = this.GetPeopleSelectionData(table);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        private ObservableCollection<KeyValuePair<string, object>> GetPeopleSelectionData(cF4SDHealthCardRawData.cHealthCardTable dataTable)
        {
            try
            {
                // The name check rejects a table meant for another request; a null result clears
                // the selector's ItemData.
                if (dataTable == null || dataTable.Name != "M42Wpm-Ticket-Persons") { return null; }

                if (!dataTable.Columns.TryGetValue("id", out var idColumn)) { return null; }
                dataTable.Columns.TryGetValue("LastName", out var lastNameColumn);
                dataTable.Columns.TryGetValue("FirstName", out var firstNameColumn);
                dataTable.Columns.TryGetValue("Position", out var positionColumn);
                
                // Names pair by position as "LastName, FirstName", and Zip stops at the shortest
                // of the id and name columns. Example: id 7 with "Last" and "First" becomes
                // ("Last, First", 7).
                var displayNames = lastNameColumn.Values.Zip(firstNameColumn.Values, (lastName, firstName) => $"{lastName}, {firstName}");
                return new ObservableCollection<KeyValuePair<string, object>>(idColumn.Values.Zip(displayNames, (id, display) => new KeyValuePair<string, object>(display, id)));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }


        #region Roles
        /// <summary>
        /// Kept apart from lastPersonSearch so that role and person searches never affect each
        /// other's count refresh.
        /// </summary>
        private string lastRoleSearch = string.Empty;

        private async void HandleRoleSearchDataChangedAsync(object sender, cF4sdHealthSelectionDataRequest e)
        {
            await UpdateRoleSelectionControlAsync(e);
        }
        /// <summary>
        /// Takes the same steps as the person update, using the role table and the role search
        /// state.
        /// </summary>
        private async Task UpdateRoleSelectionControlAsync(cF4sdHealthSelectionDataRequest requestData)
        {
            try
            {
                requestData.Identities = cDataProviderBase.CurrentProvider.Identities;
                requestData.Table = "M42Wpm-Ticket-Roles";

                if (string.IsNullOrEmpty(this.lastRoleSearch) || !this.lastRoleSearch.Equals(requestData.Search, StringComparison.CurrentCultureIgnoreCase))
                {
                    var totalCount = await cFasdCockpitCommunicationBase.Instance.GetPagedDataCount(requestData);
                    RoleSelectionControl.TotalItemCount = totalCount;
                }
                this.lastRoleSearch = requestData.Search;

                var table = await cFasdCockpitCommunicationBase.Instance.GetPagedData(requestData);
                RoleSelectionControl.ItemData = GetRoleSelectionData(table);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        private ObservableCollection<KeyValuePair<string, object>> GetRoleSelectionData(cF4SDHealthCardRawData.cHealthCardTable dataTable)
        {
            try
            {
                if (dataTable == null || dataTable.Name != "M42Wpm-Ticket-Roles") { return null; }

                if (!dataTable.Columns.TryGetValue("id", out var idColumn)) { return null; }
                dataTable.Columns.TryGetValue("Name", out var nameColumn);
                
                // Key is the Name value as a string and Value the id; Zip cuts the result to the
                // shorter of the two columns.
                return new ObservableCollection<KeyValuePair<string, object>>(idColumn.Values.Zip(nameColumn.Values, (id, display) => new KeyValuePair<string, object>(display.ToString(), id)));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }
        #endregion Roles
    }
}
