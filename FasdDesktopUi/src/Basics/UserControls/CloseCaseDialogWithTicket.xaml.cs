/*
 * Runs the case-closing dialog that either finalizes a ticket on the backend or copies a summary
 * to the clipboard. Setting DataProvider starts everything: it builds the ticket list, the
 * create/select/skip pills, the copy-template pills, the computer and service choices and the
 * quick-call list. SelectedTicket is the shared state: its setter refreshes the ticket display,
 * the labels, the change warnings and the Hold action. Every user change runs ValidateProperty,
 * which gathers all messages from GetErrors and enables or disables the host window's Yes button.
 * CloseCase is the single exit: it goes to CloseCaseWithTicket when ticket integration is active
 * and Skip is off, and to CloseCaseWithCopy otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics.Converter;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.CustomMessageBox;
using DormeTra.Enums;
using MaterialIcons;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for CloseCaseDialogWithTicket.xaml
    /// </summary>
    public partial class CloseCaseDialogWithTicket : UserControl
    {
        #region Variables
        /// <summary>
        /// Created in OnInitialized and used for labels and tooltips bound in code. Those bindings
        /// have no path and pass a resource key as ConverterParameter, so the converter returns the
        /// localized text for that key.
        /// </summary>
        IValueConverter languageConverter;

        /// <summary>
        /// Maps each validation key (a property name or a sub-dialog key such as "ReminderDate") to
        /// one localized message. GetErrors adds or removes one entry per key, so a key never shows
        /// twice. ValidateProperty shows all the values together, so one open entry keeps Yes
        /// disabled.
        /// </summary>
        Dictionary<string, string> errors = new Dictionary<string, string>();

        /// <summary>
        /// Written once, in OnInitialized, from the user's roles. It decides whether the pills get
        /// wired, which sections are visible and which path CloseCase takes.
        /// </summary>
        private bool isTicketIntegrationActive = false;
        /// <summary>
        /// Backing field of SelectedTicket. Some code reads it directly so the getter is skipped,
        /// but any write meant to refresh the UI must go through the property.
        /// </summary>
        private cF4sdApiSearchResultRelation selectedTicket = null;
        /// <summary>
        /// Set by the Skip pill's handler. While true, the ticket and status sections are hidden
        /// and CloseCase takes the clipboard path.
        /// </summary>
        private bool skipTicketPillSelected = false;
        /// <summary>
        /// Backing field of NewTicketPillSelected. It is read by the label methods, by
        /// UpdateTicketSelection and by GetErrors.
        /// </summary>
        private bool newTicketPillSelected = false;

        /// <summary>
        /// The hosting CustomMessageBox whose Yes and No buttons the validation drives. It is taken
        /// from the window on Loaded and again on every validation.
        /// </summary>
        CustomMessageBox parentWindow = null;

        /// <summary>
        /// Each window in this list is closed when the control becomes invisible (see
        /// CloseCaseDialogUc_IsVisibleChanged).
        /// </summary>
        readonly List<Window> openedWindows = new List<Window>();

        /// <summary>
        /// Sentinel for "create a new ticket", compared by reference through
        /// selectedTicketIsNewTicket. Each dialog instance gets its own Guid. The Special value
        /// "TicketCreation" makes the icon logic show the badge icon.
        /// </summary>
        readonly cF4sdApiSearchResultRelation newTicketRelation = new cF4sdApiSearchResultRelation
        {
            id = Guid.NewGuid(),
            Name = cMultiLanguageSupport.GetItem("Header.Create.Ticket"),
            Type = enumF4sdSearchResultClass.Misc,
            Infos = new Dictionary<string, string>
            {
                { "Special", "TicketCreation" }
            }
        };

        /// <summary>
        /// Placeholder for "no existing ticket chosen yet". While it is selected and neither the
        /// Create nor the Skip pill is on, GetErrors reports a missing ticket. It is also the
        /// fallback value that DataProviderChanged and the Create pill assign.
        /// </summary>
        readonly cF4sdApiSearchResultRelation selectTicketRelation = new cF4sdApiSearchResultRelation
        {
            id = Guid.NewGuid(),
            Name = cMultiLanguageSupport.GetItem("Header.Select.Ticket"),
            Type = enumF4sdSearchResultClass.Misc,
            Infos = new Dictionary<string, string>
            {
                { "Special", "TicketSelect" }
            }
        };

        /// <summary>
        /// Stands for "no ticket". It sets no id, and when SelectedTicket equals it,
        /// CloseCaseWithTicket returns false before writing anything.
        /// </summary>
        readonly cF4sdApiSearchResultRelation noTicketRelation = new cF4sdApiSearchResultRelation
        {
            Name = cMultiLanguageSupport.GetItem("Header.Skip.Ticket"),
            Type = enumF4sdSearchResultClass.Misc,
            Infos = new Dictionary<string, string>
            {
                { "Special", "NoTicket" }
            }
        };

        /// <summary>
        /// Pseudo computer that is appended to the computer list when the ticket already has an
        /// asset. UpdateAffectedAssetComboBox rewrites its Name with the asset name formatted in.
        /// When it is chosen, its Special value is sent as the asset, in place of a computer name.
        /// </summary>
        readonly cF4sdApiSearchResultRelation RemoveAffectedAssetEntry = new cF4sdApiSearchResultRelation
        {
            Name = cMultiLanguageSupport.GetItem("Dialog.CloseCase.RemoveAffectedAssetEntry"),
            Type = enumF4sdSearchResultClass.ComputerAsset,
            Infos = new Dictionary<string, string>
            {
                { "Special", "RemoveAffectedAssetEntry" }
            }
        };
        #endregion


        #region Properties


        /// <summary>
        /// True only when the ticket's ActivityType info equals the ticket activity type, ignoring
        /// case. A null ticket or a missing key yields a default pair with a null Value, so the
        /// result is false.
        /// </summary>
        public bool IsTicket
            => String.Equals(SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ActivityType").Value, "SPSActivityTypeTicket", StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Read-only to callers. Only OnInitialized sets it, through the private setter.
        /// </summary>
        public bool IsTicketIntegrationActive
        {
            get { return isTicketIntegrationActive; }
            private set { isTicketIntegrationActive = value; }
        }



        /// <summary>
        /// Bound to IsEnabled of the Hold item in the action combobox. The default is true. The
        /// SelectedTicket setter recomputes it on every ticket change.
        /// </summary>
        public static readonly DependencyProperty EnableHoldTicketActionProperty = DependencyProperty.Register(nameof(EnableHoldTicketAction), typeof(bool), typeof(CloseCaseDialogWithTicket), new PropertyMetadata(true));
        public bool EnableHoldTicketAction
        {
            get { return (bool)GetValue(EnableHoldTicketActionProperty); }
            set { SetValue(EnableHoldTicketActionProperty, value); }
        }

        /// <summary>
        /// Bound to IsEnabled of the Close item. Like the Save and Forward flags below, it defaults
        /// to true, so the action stays selectable until someone sets it false.
        /// </summary>
        public static readonly DependencyProperty EnableCloseTicketActionProperty = DependencyProperty.Register(nameof(EnableCloseTicketAction), typeof(bool), typeof(CloseCaseDialogWithTicket), new PropertyMetadata(true));
        public bool EnableCloseTicketAction
        {
            get { return (bool)GetValue(EnableCloseTicketActionProperty); }
            set { SetValue(EnableCloseTicketActionProperty, value); }
        }

        public static readonly DependencyProperty EnableSaveTicketActionProperty = DependencyProperty.Register(nameof(EnableSaveTicketAction), typeof(bool), typeof(CloseCaseDialogWithTicket), new PropertyMetadata(true));
        public bool EnableSaveTicketAction
        {
            get { return (bool)GetValue(EnableSaveTicketActionProperty); }
            set { SetValue(EnableSaveTicketActionProperty, value); }
        }

        public static readonly DependencyProperty EnableForwardTicketActionProperty = DependencyProperty.Register(nameof(EnableForwardTicketAction), typeof(bool), typeof(CloseCaseDialogWithTicket), new PropertyMetadata(true));
        public bool EnableForwardTicketAction
        {
            get { return (bool)GetValue(EnableForwardTicketActionProperty); }
            set { SetValue(EnableForwardTicketActionProperty, value); }
        }

        /// <summary>
        /// Central state of the dialog. Writing it refreshes every control that depends on the
        /// ticket, so assign it through this property and not through the field.
        /// </summary>
        public cF4sdApiSearchResultRelation SelectedTicket
        {
            get
            {
                return selectedTicket;
            }
            // The order matters. The display and the summary box are updated first. Next come the
            // asset and service checks and labels, then the computer list, which can change
            // SelectedComputer. Validation follows, and the Hold flag is worked out last. A value
            // assigned to itself still runs this whole chain again.
            set
            {
                selectedTicket = value;
                UpdateSelectedTicketControl();
                CheckAffectedAssetIsCurrentAsset();
                CheckAffectedServiceIsCurrentService();
                UpdateAffectedAssetLabel();
                UpdateAffectedServiceLabel();
                UpdateAffectedAssetComboBox();
                ShowAssetWarningTicketAction = IsTicket;

                ValidateProperty("SelectedTicket");

                // Hold is first allowed only for "no real ticket" states: null, the select
                // placeholder or the new-ticket sentinel. For example, an existing ticket without
                // a StatusId ends with Hold disabled.
                EnableHoldTicketAction = (selectedTicket == null || SelectedTicket == selectTicketRelation || selectedTicketIsNewTicket);

                // A StatusId overrides the value above. Hold is enabled for any status except
                // TicketOnHold: a ticket with StatusId "Open" can be held, one already
                // "TicketOnHold" can't. Enum.Parse is called without ignoreCase here, so the text
                // must match a member name in exact case or be a numeric value.
                if (selectedTicket?.Infos.TryGetValue("StatusId", out string StatusId) == true)
                {
                    object statusEnum = Enum.Parse(typeof(enumTicketStatus), StatusId);
                    if (statusEnum is enumTicketStatus status)
                    {
                        EnableHoldTicketAction = (status != enumTicketStatus.TicketOnHold);
                    }
                }
            }
        }

        /// <summary>
        /// Reference comparison with the per-instance sentinel, so only that exact object counts as
        /// a new ticket.
        /// </summary>
        private bool selectedTicketIsNewTicket => SelectedTicket == newTicketRelation;

        /// <summary>
        /// Bound to the computer combobox's SelectedItem, which binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty SelectedComputerProperty = DependencyProperty.Register(nameof(SelectedComputer), typeof(cF4sdApiSearchResultRelation), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(default(cF4sdApiSearchResultRelation)));
        public cF4sdApiSearchResultRelation SelectedComputer
        {
            get
            {
                return (cF4sdApiSearchResultRelation)GetValue(SelectedComputerProperty);
            }
            // Values that the binding pushes in go through SetValue and never reach this setter.
            // That is why ComputerSelection_SelectionChanged assigns the property from code, so
            // the asset check runs.
            set
            {
                SetValue(SelectedComputerProperty, value);
                CheckAffectedAssetIsCurrentAsset();
            }
        }


        /// <summary>
        /// Drives the visibility of the warning icon beside the action combobox through
        /// BoolToVisibility. The SelectedTicket setter and the TicketStatusCombobox case in
        /// GetErrors both write it.
        /// </summary>
        public static readonly DependencyProperty ShowAssetWarningTicketActionProperty = DependencyProperty.Register(nameof(ShowAssetWarningTicketAction), typeof(bool), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(false));
        public bool ShowAssetWarningTicketAction
        {
            get
            {
                return (bool)GetValue(ShowAssetWarningTicketActionProperty);
            }
            set
            {
                SetValue(ShowAssetWarningTicketActionProperty, value);
            }
        }


        /// <summary>
        /// Unlike SelectedComputer, this property has a change callback, so a value pushed by the
        /// two-way binding from the pageable control also runs the service check.
        /// </summary>
        public static readonly DependencyProperty SelectedServiceProperty = DependencyProperty.Register(nameof(SelectedService), typeof(KeyValuePair<string, object>), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(default(KeyValuePair<string, object>), OnSelectedServiceChanged));
        /// <summary>
        /// When set from code, the change callback and this setter both run the same comparison, so
        /// it happens twice.
        /// </summary>
        public KeyValuePair<string, object> SelectedService
        {
            get
            {
                return (KeyValuePair<string, object>)GetValue(SelectedServiceProperty);
            }
            set
            {
                SetValue(SelectedServiceProperty, value);
                CheckAffectedServiceIsCurrentService();
            }
        }


        /// <summary>
        /// Static change callback. It only forwards to the instance check; the new value is read
        /// again from the property there.
        /// </summary>
        private static void OnSelectedServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (CloseCaseDialogWithTicket)d;
            var newValue = (KeyValuePair<string, object>)e.NewValue;
            target.CheckAffectedServiceIsCurrentService();
        }

        /// <summary>
        /// Plain CLR property without change notification. A binding reads it only when the binding
        /// is applied, which is why both check methods call SetBinding again after they update the
        /// flags.
        /// </summary>
        public bool ShowServiceHasBeenChangedWarning => ServiceHasBeenChanged && SetOrUpdateServiceInTicket;
        /// <summary>
        /// True only when the asset differs and the checkbox says the computer will be written.
        /// Unticking therefore hides the warning.
        /// </summary>
        public bool ShowAssetHasBeenChangedWarning => AssetHasBeenChanged && SetOrUpdateComputerInTicket;




        /// <summary>
        /// Set only by CheckAffectedAssetIsCurrentAsset, which compares the ticket's Asset with the
        /// chosen computer name.
        /// </summary>
        public static readonly DependencyProperty AssetHasBeenChangedProperty = DependencyProperty.Register(nameof(AssetHasBeenChanged), typeof(bool), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(false));
        public bool AssetHasBeenChanged
        {
            get
            {
                return (bool)GetValue(AssetHasBeenChangedProperty);
            }
            set
            {
                SetValue(AssetHasBeenChangedProperty, value);
            }
        }

        /// <summary>
        /// The warning depends on the checkbox, so toggling it must run the asset comparison again
        /// and re-apply the visibility binding.
        /// </summary>
        private static void OnSetOrUpdateComputerInTicketChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CloseCaseDialogWithTicket target)
            {
                target.CheckAffectedAssetIsCurrentAsset();
            }
        }


        /// <summary>
        /// Bound two-way to the computer checkbox and also enables the computer combobox. The
        /// default is true, but UpdateAffectedAssetComboBox overrides it depending on the ticket.
        /// </summary>
        public static readonly DependencyProperty SetOrUpdateComputerInTicketProperty = DependencyProperty.Register(nameof(SetOrUpdateComputerInTicket), typeof(bool), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(true, OnSetOrUpdateComputerInTicketChanged));
        public bool SetOrUpdateComputerInTicket
        {
            get
            {
                return (bool)GetValue(SetOrUpdateComputerInTicketProperty);
            }
            set
            {
                SetValue(SetOrUpdateComputerInTicketProperty, value);
            }
        }

        /// <summary>
        /// Public view of the Skip state. The setter only stores the value; the Skip pill handler
        /// writes the field directly and refreshes visibility itself.
        /// </summary>
        public bool SkipTicketPillSelected
        {
            get
            {
                return skipTicketPillSelected;
            }
            set
            {
                skipTicketPillSelected = value;
            }
        }

        /// <summary>
        /// Setting this runs the SelectedTicket validation again, because the missing-ticket error
        /// is lifted while the Create pill is on.
        /// </summary>
        public bool NewTicketPillSelected
        {
            get
            {
                return newTicketPillSelected;
            }
            set
            {
                newTicketPillSelected = value;
                ValidateProperty("SelectedTicket");
            }
        }

        /// <summary>
        /// The service warning depends on the service checkbox, so a toggle runs the service check
        /// again.
        /// </summary>
        private static void OnSetOrUpdateServiceInTicketChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CloseCaseDialogWithTicket target)
            {
                target.CheckAffectedServiceIsCurrentService();
            }
        }


        /// <summary>
        /// The default is false, so no service is sent to the backend unless the agent ticks the
        /// box.
        /// </summary>
        public static readonly DependencyProperty SetOrUpdateServiceInTicketProperty = DependencyProperty.Register(nameof(SetOrUpdateServiceInTicket), typeof(bool), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(false, OnSetOrUpdateServiceInTicketChanged));
        public bool SetOrUpdateServiceInTicket
        {
            get
            {
                return (bool)GetValue(SetOrUpdateServiceInTicketProperty);
            }
            set
            {
                SetValue(SetOrUpdateServiceInTicketProperty, value);
            }
        }


        /// <summary>
        /// Set only by CheckAffectedServiceIsCurrentService.
        /// </summary>
        public static readonly DependencyProperty ServiceHasBeenChangedProperty = DependencyProperty.Register(nameof(ServiceHasBeenChanged), typeof(bool), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(false));
        public bool ServiceHasBeenChanged
        {
            get
            {
                return (bool)GetValue(ServiceHasBeenChangedProperty);
            }
            set
            {
                SetValue(ServiceHasBeenChangedProperty, value);
            }
        }

        private static void OnComputerRelationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Feeds the computer combobox's ItemsSource. List raises no change events, so the combobox
        /// sees a new list only when a new instance is assigned.
        /// </summary>
        public static readonly DependencyProperty ComputerRelationsProperty = DependencyProperty.Register(nameof(ComputerRelations), typeof(List<cF4sdApiSearchResultRelation>), typeof(CloseCaseDialogWithTicket),
            new PropertyMetadata(new List<cF4sdApiSearchResultRelation>(),OnComputerRelationsChanged));

        /// <summary>
        /// UpdateAffectedAssetComboBox rebuilds the list from the provider's stored computer
        /// relations each time the ticket changes.
        /// </summary>
        public List<cF4sdApiSearchResultRelation> ComputerRelations
        {
            get
            {
                return (List<cF4sdApiSearchResultRelation>)GetValue(ComputerRelationsProperty);
            }
            set
            {
                SetValue(ComputerRelationsProperty, value);
            }
        }


        /// <summary>
        /// Set true in the constructor. When false, clicking the notes preview does nothing.
        /// </summary>
        public bool SupportNotepad { get; private set; }

        /// <summary>
        /// Static, so one handler serves every instance. It is invoked with true when the agent
        /// clicks the case-notes preview.
        /// </summary>
        public static EventHandler<bool> TicketNotepadChanged { get; set; }

        /// <summary>
        /// Assigning a provider is what starts the dialog; see DataProviderChanged.
        /// </summary>
        public static readonly DependencyProperty DataProviderProperty = DependencyProperty.Register(nameof(DataProvider), typeof(cDataProviderBase), typeof(CloseCaseDialogWithTicket), new PropertyMetadata(null, DataProviderChanged));
        public cDataProviderBase DataProvider
        {
            get
            {
                return (cDataProviderBase)GetValue(DataProviderProperty);
            }
            set
            {
                SetValue(DataProviderProperty, value);
            }
        }

        /// <summary>
        /// async void because it is a dependency-property callback. Only the final quick-call load
        /// is awaited, so every synchronous setup step is done before the method first yields.
        /// </summary>
        private static async void DataProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CloseCaseDialogWithTicket target))
            {
                return;
            }

            // Makes sure a ticket value exists (the placeholder by default) before the list and
            // the pills read it.
            target.SelectedTicket = target.SelectedTicket ?? target.selectTicketRelation;
            target.UpdateSelectedTicketControl();
            // This can replace SelectedTicket with the ticket from the provider's identities. The
            // label, computer-list and pill steps below therefore work from that ticket.
            target.UpdateTicketSelection();
            target.AddCopyTemplates();
            target.UpdateAffectedAssetLabel();
            target.UpdateAffectedServiceLabel();
            target.UpdateAffectedAssetComboBox();
            // Lets the pageable service control ask for server data. Each search or page change
            // goes through HandleServiceSearchDataChangedAsync.
            target.ServiceSelectionControl.SearchDataChanged = target.HandleServiceSearchDataChangedAsync;
            target.ServiceSelectionControl.ParentElement = target.MainStack;
            target.ServiceSelectionControl.ParentIndex = target.MainStack.Children.IndexOf(target.ServiceSelectionControl);
            // Must follow UpdateTicketSelection, because which pill starts selected depends on the
            // chosen ticket and its status.
            target.AddNewOrExistingOrNoneTicketSelection();
            target.UpdateCaseNotesPreview();
            target.UpdateTicketComponentVisibility();
            // Last step, because it awaits two backend calls. The combobox fills in once they
            // return.
            await target.UpdateQuickCallsComboBoxAsync();
        }
        #endregion Properties

        /// <summary>
        /// Search text of the previous service request. The total item count is fetched again only
        /// when the text changes.
        /// </summary>
        private string lastServiceSearch = string.Empty;

        #region Methods

        /// <summary>
        /// Loaded and Unloaded attach and detach the host-window Closing handler.
        /// </summary>
        public CloseCaseDialogWithTicket()
        {
            InitializeComponent();
            Unloaded += CloseCaseDialogWithTicket_Unloaded;
            Loaded += CloseCaseDialogWithTicket_Loaded;

            SupportNotepad = true;
        }

        /// <summary>
        /// Yes starts disabled with a fixed reason text and No offers to abort without
        /// documentation. The two validations that follow then enable Yes, or show the error list,
        /// based on the current summary and action.
        /// </summary>
        private void CloseCaseDialogWithTicket_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Closing += ParentWindow_Closing;
            }

            if (window is CustomMessageBox cmb)
            {
                parentWindow = cmb;
            }
            // parentWindow is assigned only when the host window is a CustomMessageBox; these
            // calls expect that host.
            parentWindow.SetButtonStateYes(false, "Initial gesperrt.");
            parentWindow.SetButtonStateNo(true, cMultiLanguageSupport.GetItem("Dialog.CloseCase.AbortWithoutDocumentation"));

            // Both keys are validated, and each call takes into account all errors gathered so
            // far. The Yes state left by the second call reflects both keys.
            ValidateProperty(nameof(TicketSummaryTextBox));
            ValidateProperty(nameof(TicketStatusCombobox));
        }

        /// <summary>
        /// Detaches the Closing handler, so a window that outlives this control no longer calls
        /// into it.
        /// </summary>
        private void CloseCaseDialogWithTicket_Unloaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Closing -= ParentWindow_Closing;
            }
        }

        /// <summary>
        /// When the host window closes, every create/select/skip pill and every copy-template pill
        /// is handed to SelectionPill.RemovePill.
        /// </summary>
        private void ParentWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (SelectionPill pill in NewOrExistingOrNoneTicketWrap.Children.OfType<SelectionPill>())
            {
                SelectionPill.RemovePill(pill);
            }

            foreach (SelectionPill pill in CopyTemplateWrap.Children.OfType<SelectionPill>())
            {
                SelectionPill.RemovePill(pill);
            }
        }

        /// <summary>
        /// Runs during InitializeComponent-time initialization, before DataProvider is set, so the
        /// role check and the converter are ready for DataProviderChanged.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            try
            {
                base.OnInitialized(e);
                // Integration counts as active when any role matches "Cockpit.TicketAgent",
                // ignoring case. Missing user info or a null role list gives false.
                IsTicketIntegrationActive = cFasdCockpitCommunicationBase.CockpitUserInfo?.Roles?.Any(role => string.Equals(role, "Cockpit.TicketAgent", StringComparison.OrdinalIgnoreCase)) ?? false;
                languageConverter = new LanguageDefinitionsConverter();
                // Static event. Every case-notes change refreshes this dialog's preview text.
                cDataProviderBase.CaseNotesChanged += (sender, args) =>
                {
                    UpdateCaseNotesPreview();
                };
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }


        /// <summary>
        /// Picks the label text key. The "set" text is shown for a new ticket or a ticket without
        /// an Asset, the "update" text otherwise. For example, an existing ticket with Asset
        /// "PC-01" reads as update, and the Create pill reads as set.
        /// </summary>
        private void UpdateAffectedAssetLabel()
        {
            var affectedAssetName = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "Asset").Value;
            var binding = new Binding
            {
                Converter = languageConverter,
                ConverterParameter = ((NewTicketPillSelected || string.IsNullOrEmpty(affectedAssetName)) ? "Dialog.CloseCase.SetAffectedAssetLabel" : "Dialog.CloseCase.UpdateAffectedAssetLabel"),
            };
            SetOrUpdateComputerInTicketLabel.SetBinding(TextBlock.TextProperty, binding);
        }

        /// <summary>
        /// Same choice for the service label. A ServiceId counts as present only when it is
        /// non-empty and not the string form of Guid.Empty. Otherwise, or when Create is selected,
        /// the "set" text is used.
        /// </summary>
        private void UpdateAffectedServiceLabel()
        {
            var affectedServiceName = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ServiceId").Value;
            var binding = new Binding
            {
                Converter = languageConverter,
                ConverterParameter =
                    ((!NewTicketPillSelected
                      && !string.IsNullOrEmpty(affectedServiceName)
                      && affectedServiceName != Guid.Empty.ToString())
                     ? "Dialog.CloseCase.UpdateAffectedServiceLabel"
                     : "Dialog.CloseCase.SetAffectedServiceLabel"),
            };
            SetOrUpdateServiceInTicketLabel.SetBinding(TextBlock.TextProperty, binding);
        }

        /// <summary>
        /// Nothing changes until a provider exists, so the initial layout from the XAML stays in
        /// place until then.
        /// </summary>
        private void UpdateTicketComponentVisibility()
        {
            try
            {
                if (DataProvider == null)
                {
                    return;
                }

                // The ticket and status sections are shown only for an active integration with
                // Skip off. The copy disclaimer takes the opposite state, so exactly one of the
                // two modes is visible.
                TicketSelectionCategory.Visibility = (IsTicketIntegrationActive && !skipTicketPillSelected) ? Visibility.Visible : Visibility.Collapsed;
                StatusSelectionBorder.Visibility = (IsTicketIntegrationActive && !skipTicketPillSelected) ? Visibility.Visible : Visibility.Collapsed;
                CopyDisclaimerTextBox.Visibility = (IsTicketIntegrationActive && !skipTicketPillSelected) ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Builds one clickable row for the ticket popup. The relation is stored in Tag, where
        /// TicketRelation_Click reads it back. On any exception null is returned, and
        /// UpdateTicketSelection skips null.
        /// </summary>
        private UIElement GetTicketUiElement(cF4sdApiSearchResultRelation ticketRelation)
        {
            try
            {
                // Clicks and touches on the row both lead to TicketRelation_Click.
                Border relationBorder = new Border { };
                relationBorder.MouseLeftButtonUp += TicketRelation_MouseLeftButtonUp;
                relationBorder.TouchDown += TicketRelation_TouchDown;
                relationBorder.SetResourceReference(StyleProperty, "Menu.SubCategory");
                relationBorder.Tag = ticketRelation;


                Grid itemGrid = new Grid { };
                relationBorder.Child = itemGrid;

                itemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                AdaptableIcon.AdaptableIcon ticketIcon = new AdaptableIcon.AdaptableIcon() { SelectedInternIcon = enumInternIcons.ActivityType_Ticket };
                

                // Special entries get fixed icons: TicketCreation shows the badge, NoTicket an
                // error icon, and any other Special value keeps the default ticket icon.
                if (ticketRelation.Infos.TryGetValue("Special", out string special))
                {
                    if (special.Equals("TicketCreation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ticketIcon.SelectedInternIcon = enumInternIcons.Badge_Assigned_to_Rule;
                    }
                    else if (special.Equals("NoTicket", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ticketIcon.SelectedMaterialIcon = MaterialIconType.error_outline;
                    }
                }
                else
                {
                    // Real tickets get their icon from the status. Open, in progress and on hold
                    // show the alarm icon, and Closed shows the done icon. A ticket without a
                    // StatusId also shows the done icon.
                    if (ticketRelation.Infos.TryGetValue("StatusId", out string statusId))
                    {
                        // Case-insensitive parse. If the text does not parse, status keeps the
                        // enum's default value, and the icon follows whichever member that is.
                        Enum.TryParse(statusId, true, out enumTicketStatus status);
                        // in Progress
                        if (status == enumTicketStatus.Open || status == enumTicketStatus.InProgress || status == enumTicketStatus.TicketOnHold)
                        {
                            ticketIcon.SelectedMaterialIcon = MaterialIconType.alarm;
                        }
                        // Closed
                        else if (status == enumTicketStatus.Closed)
                        {
                            ticketIcon.SelectedMaterialIcon = MaterialIconType.task_alt;
                        }
                    }
                    else
                    {
                        ticketIcon.SelectedMaterialIcon = MaterialIconType.task_alt;
                    }
                }

                itemGrid.Children.Add(ticketIcon);

                // Not hit-testable, so pointer input over the texts lands on the row border that
                // owns the handlers.
                StackPanel informationStack = new StackPanel()
                {
                    Margin = new Thickness(15, 0, 15, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false
                };
                Grid.SetColumn(informationStack, 1);
                itemGrid.Children.Add(informationStack);

                // Clipping keeps the ticker animation, which moves the text's margin, from drawing
                // past the row.
                Border ticketNameBorder = new Border { ClipToBounds = true };
                informationStack.Children.Add(ticketNameBorder);

                TextBlock ticketNameTextBlock = new TextBlock
                {
                    Text = ticketRelation.Name,
                    TextTrimming = TextTrimming.CharacterEllipsis
                };
                ticketNameBorder.Child = ticketNameTextBlock;

                Border ticketDescriptionBorder = new Border { ClipToBounds = true };
                informationStack.Children.Add(ticketDescriptionBorder);

                TextBlock ticketDescriptionTextBlock = null;
                if (ticketRelation.Infos.TryGetValue("Summary", out string summary))
                {
                    ticketDescriptionTextBlock = new TextBlock
                    {
                        Text = summary,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        FontWeight = FontWeights.UltraLight,
                    };
                    ticketDescriptionBorder.Child = ticketDescriptionTextBlock;
                }

                // While the pointer is over the row, cUtility runs a ticker animation on the name,
                // and on the summary when there is one, so long text can be read.
                relationBorder.MouseEnter += (sender, e) =>
                {
                    try
                    {
                        cUtility.SetTickerTextAnimation(ticketNameTextBlock, ticketNameBorder);
                        if (ticketDescriptionTextBlock != null)
                        {
                            cUtility.SetTickerTextAnimation(ticketDescriptionTextBlock, ticketDescriptionBorder);
                        }
                    }
                    catch (Exception ex)
                    {
                        cLogManager.LogException(ex);
                    }
                };

                // Restores the static look: ellipsis trimming returns and the widths of the name
                // and its border are cleared.
                relationBorder.MouseLeave += (sender, e) =>
                {
                    try
                    {
                        ticketNameTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                        // Passing null to BeginAnimation removes the margin animation, so the text
                        // snaps back to its base margin.
                        ticketNameTextBlock.BeginAnimation(MarginProperty, null);
                        ticketNameBorder.ClearValue(WidthProperty);
                        ticketNameTextBlock.ClearValue(WidthProperty);

                        if (ticketDescriptionTextBlock != null)
                        {
                            ticketDescriptionTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                            ticketDescriptionTextBlock.BeginAnimation(MarginProperty, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        cLogManager.LogException(ex);
                    }
                };

                return relationBorder;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// A null ticket leaves the display unchanged. Otherwise the name, the icon and the summary
        /// box all follow the ticket.
        /// </summary>
        private void UpdateSelectedTicketControl()
        {
            try
            {
                if (SelectedTicket == null)
                {
                    return;
                }

                // Both icon slots are cleared first, so an icon kind from the previous ticket
                // can't remain when the new one uses the other kind.
                TicketIcon.SelectedInternIcon = null;
                TicketIcon.SelectedMaterialIcon = null;

                TicketTextBlock.Text = SelectedTicket.Name;
                // Writing the summary box fires TicketSummaryTextBox_TextChanged, which stores the
                // text back into the ticket's Infos and validates it. A ticket without a Summary
                // empties the box, which shows the empty-summary error.
                if (SelectedTicket.Infos.TryGetValue("Summary", out string summary))
                {
                    TicketSummaryTextBox.Text = summary;
                }
                else
                {
                    TicketSummaryTextBox.Text = string.Empty;
                }

                // Same icon rules as GetTicketUiElement, applied to the icon of the selection
                // border.
                if (SelectedTicket.Infos.TryGetValue("Special", out string special))
                {
                    if (special.Equals("TicketCreation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        TicketIcon.SelectedInternIcon = enumInternIcons.Badge_Assigned_to_Rule;
                    }
                    else if (special.Equals("NoTicket", StringComparison.InvariantCultureIgnoreCase))
                    {
                        TicketIcon.SelectedMaterialIcon = MaterialIconType.error_outline;
                    }
                }
                else
                {
                    if (SelectedTicket.Infos.TryGetValue("StatusId", out string statusId))
                    {
                        Enum.TryParse(statusId, true, out enumTicketStatus status);
                        // in Progress
                        if (status == enumTicketStatus.Open || status == enumTicketStatus.InProgress || status == enumTicketStatus.TicketOnHold)
                        {
                            TicketIcon.SelectedMaterialIcon = MaterialIconType.alarm;
                        }
                        // Closed
                        else if (status == enumTicketStatus.Closed)
                        {
                            TicketIcon.SelectedMaterialIcon = MaterialIconType.task_alt;
                        }
                    }
                    else
                    {
                        TicketIcon.SelectedMaterialIcon = MaterialIconType.task_alt;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Sets AssetHasBeenChanged, which together with the checkbox decides whether the warning
        /// icon is shown.
        /// </summary>
        private void CheckAffectedAssetIsCurrentAsset()
        {
            try
            {
                // set DataContext so that binding on visibility works
                WarningAssetHasBeenChanged.DataContext = this;
                // Created on every call. Applying it again at the end makes the binding read the
                // non-notifying ShowAssetHasBeenChangedWarning afresh.
                Binding visibilityBinding = new Binding("ShowAssetHasBeenChangedWarning")
                {
                    Converter = new BooleanToVisibilityConverter()
                };

                // Without a provider the check stops before the binding is applied, so the icon
                // keeps its collapsed visibility from the XAML.
                if (this.DataProvider == null)
                {
                    return;
                }
                // A missing Asset key gives a default pair with a null Value, which counts as no
                // asset.
                var affectedAssetName = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "Asset").Value;

                // no affected asset or no selected computer => there can be no change of asset
                if (string.IsNullOrEmpty(affectedAssetName) || this.SelectedComputer == null)
                {
                    this.AssetHasBeenChanged = false;
                }
                else
                {
                    // Case-insensitive name comparison. Asset "PC-01" with computer "pc-01" is
                    // unchanged; with "PC-02" the flag turns true. The remove pseudo entry's name
                    // differs from the asset, so choosing it also counts as a change.
                    this.AssetHasBeenChanged = !this.SelectedComputer.Name.Equals(affectedAssetName, StringComparison.InvariantCultureIgnoreCase);
                }

                // The binding is applied after the flag, so the icon shows the new value.
                WarningAssetHasBeenChanged.SetBinding(VisibilityProperty, visibilityBinding);
            }
            catch (Exception ex)
            {

                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Sets ServiceHasBeenChanged by comparing the ticket's ServiceId with the chosen service's
        /// value.
        /// </summary>
        private void CheckAffectedServiceIsCurrentService()
        {
            try
            {
                // set DataContext so that binding on visibility works
                WarningServiceHasBeenChanged.DataContext = this;
                Binding visibilityBinding = new Binding("ShowServiceHasBeenChangedWarning")
                {
                    Converter = new BooleanToVisibilityConverter()
                };

                if (this.DataProvider == null)
                {
                    return;
                }
                // A missing key gives a null Value, which counts as no service.
                var affectedServiceId = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ServiceId").Value;

                // no affected service or no selected service => there can be no change of service
                if (string.IsNullOrEmpty(affectedServiceId)
                    || affectedServiceId == Guid.Empty.ToString()
                    || SelectedService.Value == null)
                {
                    this.ServiceHasBeenChanged = false;
                }
                else
                {
                    // The service value is turned into a string and compared ignoring case.
                    // Choosing the remove entry, whose value is the text
                    // "RemoveAffectedServiceEntry", therefore always counts as a change.
                    this.ServiceHasBeenChanged = !SelectedService.Value.ToString().Equals(affectedServiceId, StringComparison.InvariantCultureIgnoreCase);
                }

                // Applied again so the binding reads the current ShowServiceHasBeenChangedWarning.
                WarningServiceHasBeenChanged.SetBinding(VisibilityProperty, visibilityBinding);
            }
            catch (Exception ex)
            {

                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the computer list for the current ticket, picks the starting computer and sets
        /// the checkbox default.
        /// </summary>
        private void UpdateAffectedAssetComboBox()
        {
            try
            {
                // Leaves the list untouched when there is no provider or no stored computer
                // relations.
                if (DataProvider?.StoredRelations.TryGetValue(enumFasdInformationClass.ComputerAsset, out List<cF4sdApiSearchResultRelation> computer_relations) != true)
                {
                    return;
                }

                // Works on a copy, so the removals below don't change the provider's stored list.
                ComputerRelations = new List<cF4sdApiSearchResultRelation>(computer_relations);
                var computerName = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "Asset").Value;

                List<cF4sdApiSearchResultRelation> dynamicRelations = new List<cF4sdApiSearchResultRelation>();
                // An existing ticket with an asset gets the remove entry. Stored [PC-01, PC-02]
                // and Asset "PC-01" become [PC-02, remove entry]. A new ticket keeps the stored
                // list unchanged.
                if (SelectedTicket != this.newTicketRelation && !string.IsNullOrEmpty(computerName))
                {
                    // always show delete entry for affected asset
                    string content = cMultiLanguageSupport.GetItem("Dialog.CloseCase.RemoveAffectedAssetEntry");
                    // The shared pseudo entry's Name is overwritten each time, so it always
                    // carries the current ticket's asset name.
                    this.RemoveAffectedAssetEntry.Name = string.Format(content, computerName);
                    dynamicRelations.AddRange(new cF4sdApiSearchResultRelation[] { RemoveAffectedAssetEntry });
                }
                else
                {
                    // remove delete entry from existing entries
                    ComputerRelations.Remove(RemoveAffectedAssetEntry);
                }

                // remove the affected asset computer from combobox entries
                var existingAffectedAsset = ComputerRelations.FirstOrDefault(relation => relation.Name == computerName);
                // The ticket's own asset is taken out for existing tickets, so the list only
                // offers other computers or the remove entry.
                if (existingAffectedAsset != null && !selectedTicketIsNewTicket)
                {
                    ComputerRelations.Remove(existingAffectedAsset);
                }

                // Concat and ToList build a new list instance, so the ItemsSource binding picks up
                // the change.
                ComputerRelations = ComputerRelations.Concat(dynamicRelations).ToList();

                // The starting selection follows the computer in the provider's identities,
                // matched by id.
                cF4sdIdentityEntry currentlySelectedComputer = this.DataProvider.Identities.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.ComputerAsset);
                if (currentlySelectedComputer != null)
                {
                    // The assignment goes through the setter, so the asset check runs. If the
                    // identity's computer was the removed asset, no entry matches and the
                    // selection becomes null.
                    this.SelectedComputer = ComputerRelations.FirstOrDefault(c => c.id == currentlySelectedComputer.Id);
                }
                else if (this.ComputerSelection.Items.Count > 0)
                {
                    // if not initialized => select no asset
                    ComputerSelection.SelectedIndex = 0;
                }

                // With no known computer, or when the remove entry is present for an existing
                // ticket's asset, the checkbox starts unticked. The asset then changes only if the
                // agent asks for it.
                if (currentlySelectedComputer == null || ComputerRelations.Any(x => ((x.Infos.ContainsKey("Special")) && (x.Infos["Special"] == "RemoveAffectedAssetEntry"))))
                {
                    SetOrUpdateComputerInTicket = false;
                }

                // A new ticket always starts with the computer box ticked, overriding the rule
                // above.
                if (NewTicketPillSelected == true)
                {
                    SetOrUpdateComputerInTicket = true;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// async void adapter, because the pageable control calls a plain event-style delegate.
        /// </summary>
        private async void HandleServiceSearchDataChangedAsync(object sender, cF4sdHealthSelectionDataRequest e)
        {
            await UpdateServiceSelectionControlAsync(e);
        }

        /// <summary>
        /// Fills a paged request for the service list, limited to the affected user's directory
        /// name. Without that name it returns and leaves the list as it was.
        /// </summary>
        private async Task UpdateServiceSelectionControlAsync(cF4sdHealthSelectionDataRequest requestData)
        {
            try
            {
                string userAccount = string.Empty;
                // The user DN is taken from the named parameter "ad-dn-User" and must be
                // non-empty.
                if (DataProvider.NamedParameterEntries.TryGetValue("ad-dn-User", out var userDnValue) && !string.IsNullOrEmpty(userDnValue.GetValue()))
                {
                    userAccount = userDnValue.GetValue();
                }
                else
                {
                    return;
                }

                // The identities come from the static current provider, not from this control's
                // DataProvider property.
                requestData.Identities = cDataProviderBase.CurrentProvider.Identities;
                requestData.Table = "M42Wpm-Ticket-CloseCase-Services";
                requestData.FilterParams = new List<string> { userAccount };
                // The pageable control's reset flag is passed on with the request.
                requestData.ResetFilter = ServiceSelectionControl.ResetFilter;
                // The count is requested again only when the search text changes. A second search
                // for "mail" or "Mail" reuses the stored TotalItemCount, because the comparison
                // uses current-culture case-insensitive rules. An empty last search always fetches
                // the count again.
                if (!string.IsNullOrEmpty(lastServiceSearch) && lastServiceSearch.Equals(requestData.Search, StringComparison.CurrentCultureIgnoreCase))
                {
                    // We already requested this data
                }
                else
                {
                    // The search is remembered only after the count has come back, so a failed
                    // count call is retried on the next request.
                    int totalItemCount = await cFasdCockpitCommunicationBase.Instance.GetPagedDataCount(requestData);
                    ServiceSelectionControl.TotalItemCount = totalItemCount;
                    lastServiceSearch = requestData.Search;
                }

                // Page rows are fetched on every request, even when the count was reused.
                var dataTable = await cFasdCockpitCommunicationBase.Instance.GetPagedData(requestData);
                var result = GetServiceSelectionData(dataTable);

                // A missing ServiceId or ServiceName gives a null Value.
                var service = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ServiceId").Value;
                var serviceName = SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ServiceName").Value;
                // When the ticket already has a service, a remove entry naming that service is
                // appended, and the service itself is taken out of the page, just like the asset
                // list.
                if (!string.IsNullOrEmpty(service) && service != Guid.Empty.ToString())
                {
                    // always show  entry for remove ticket service
                    result.Add(new KeyValuePair<string, object>(string.Format(cMultiLanguageSupport.GetItem("Dialog.CloseCase.RemoveAffectedServiceEntry"), serviceName), "RemoveAffectedServiceEntry"));
                    // Only string values are matched, and the match against the ticket's ServiceId
                    // is exact.
                    var existingService = result.FirstOrDefault(item => item.Value is string && (string)item.Value == service);
                    // A default pair means no match was found, so nothing is removed.
                    if (!existingService.Equals(default(KeyValuePair<string, object>)))
                    {
                        result.Remove(existingService);
                    }
                }
                else
                {
                    // remove the remove entry when no service is assigned
                    var toRemove = result.FirstOrDefault(x => x.Value.ToString() == "RemoveAffectedServiceEntry");
                    // A found entry always has a non-null display text as Key, so a null Key means
                    // no entry matched.
                    if (toRemove.Key != null)
                    {
                        result.Remove(toRemove);
                    }
                }

                // The finished list replaces the control's items for this page.
                ServiceSelectionControl.ItemData = result;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Turns the service table into display/value pairs. A missing table, a different table
        /// name or a missing id column gives null.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, object>> GetServiceSelectionData(cF4SDHealthCardRawData.cHealthCardTable dataTable)
        {
            try
            {
                // invalid
                if (dataTable == null || dataTable.Name != "M42Wpm-Ticket-CloseCase-Services" || !dataTable.Columns.TryGetValue("id", out cF4SDHealthCardRawData.cHealthCardTableColumn idColumn))
                {
                    return null;
                }

                // If the Name column is missing, nameColumn stays null; the Zip below then fails,
                // the exception is logged and null is returned.
                dataTable.Columns.TryGetValue("Name", out cF4SDHealthCardRawData.cHealthCardTableColumn nameColumn);
                // Zip pairs ids and names by position and stops at the shorter column. Each pair
                // uses the name text as Key and the raw id as Value, which is what
                // SelectedService.Value carries later.
                return new ObservableCollection<KeyValuePair<string, object>>(idColumn.Values.Zip(nameColumn.Values, (id, display) => new KeyValuePair<string, object>(display.ToString(), id)));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return null;
        }


        /// <summary>
        /// Fills the quick-call combobox from the backend. Each item shows the name and keeps the
        /// id in Tag, which CloseCaseWithTicket sends as QuickCallId.
        /// </summary>
        private async Task UpdateQuickCallsComboBoxAsync()
        {
            try
            {
                // Uses the static current provider's identities and the quick-call table, with no
                // search or filter set.
                cF4sdHealthSelectionDataRequest requestData = new cF4sdHealthSelectionDataRequest();
                requestData.Identities = cDataProviderBase.CurrentProvider.Identities;
                requestData.Table = "M42Wpm-Ticket-QuickCalls";
                await cFasdCockpitCommunicationBase.Instance.GetPagedDataCount(requestData);
                var dataTable = await cFasdCockpitCommunicationBase.Instance.GetPagedData(requestData);

                // invalid
                if (dataTable == null || !dataTable.Columns.TryGetValue("Name", out cF4SDHealthCardRawData.cHealthCardTableColumn nameColumn) || !dataTable.Columns.TryGetValue("id", out cF4SDHealthCardRawData.cHealthCardTableColumn idColumn))
                {
                    return;
                }

                // Each row is turned into a small dictionary with ID and DisplayName before the
                // items are built.
                var list = new List<Dictionary<string, object>>();
                // The loop runs over the id column's length and reads the same index from the name
                // column.
                for (int i = 0; i < idColumn.Values.Count; i++)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>
                    {
                        { "ID", idColumn.Values[i] },
                        { "DisplayName", nameColumn.Values[i] }
                    };
                    list.Add(dict);
                }

                var quickCallsComboBox = QuickTicketSelection;
                // Existing items are cleared so that repeated loads don't duplicate them.
                quickCallsComboBox.Items.Clear();

                // mark quickcall "unknown" as default in combobox
                var unknownQuickcallId = "7bbe64e2-94d0-ee11-4285-00155d010a04";
                foreach (var row in list)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem
                    {
                        Content = row["DisplayName"],
                        Tag = row["ID"],
                    };

                    quickCallsComboBox.Items.Add(comboBoxItem);

                    // Tags are compared as strings. The item whose Tag equals the fixed id is
                    // assigned as the selected item.
                    if(comboBoxItem.Tag.ToString() == unknownQuickcallId) {
                        quickCallsComboBox.SelectedItem = comboBoxItem;
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the popup rows from the provider's stored ticket relations and then selects the
        /// ticket found in the provider's identities.
        /// </summary>
        private void UpdateTicketSelection()
        {
            try
            {
                // Cleared before any early return, so with no provider or no tickets the popup
                // ends up empty and not stale.
                TicketSelectionContainer.Children.Clear();

                if (DataProvider == null)
                {
                    return;
                }

                // With no stored tickets the method returns before changing SelectedTicket.
                if (!this.DataProvider.StoredRelations.TryGetValue(enumFasdInformationClass.Ticket, out List<cF4sdApiSearchResultRelation> ticket_relations))
                {
                    return;
                }

                // Iterates a copy, so the loop is unaffected if the stored list changes meanwhile.
                var ticketRelations = new List<cF4sdApiSearchResultRelation>(ticket_relations);
                foreach (var ticketRelation in ticketRelations)
                {
                    var element = GetTicketUiElement(ticketRelation);
                    if (element is Border childBorder)
                    {
                        // The first row gets rounded top corners and the last row rounded bottom
                        // corners. A single row matches the first check only, so just its top
                        // corners are rounded.
                        if (ticketRelations.FirstOrDefault() == ticketRelation)
                        {
                            childBorder.CornerRadius = new CornerRadius(7.5, 7.5, 0, 0);
                        }
                        else if (ticketRelations.LastOrDefault() == ticketRelation)
                        {
                            childBorder.CornerRadius = new CornerRadius(0, 0, 7.5, 7.5);
                        }
                    }

                    if (element != null)
                    {
                        TicketSelectionContainer.Children.Add(element);
                    }

                }

                // The provider's ticket identity decides the selection unless the Create pill is
                // on.
                var currentlySelectedTicket = DataProvider.Identities.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.Ticket);
                if (currentlySelectedTicket != null && !this.NewTicketPillSelected)
                {
                    // If that identity's id is not among the stored tickets, FirstOrDefault yields
                    // null and SelectedTicket becomes null.
                    this.SelectedTicket = ticketRelations.FirstOrDefault(ticket => ticket.id == currentlySelectedTicket.Id);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the case notes as plain text in the preview. Called during setup and on every
        /// CaseNotesChanged event.
        /// </summary>
        private void UpdateCaseNotesPreview()
        {
            try
            {
                if (DataProvider == null)
                {
                    return;
                }

                var documentToUse = DataProvider.GetCaseNotes();
                StringBuilder textBuilder = new StringBuilder();

                // The case-notes document is turned into plain Unicode text for the preview.
                cRichTextBoxHelper.TraverseBlockAsUnicode(documentToUse.Blocks, textBuilder, false);
                CaseNotesPreview.Text = textBuilder.ToString();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Decides whether the dialog starts on Create or on Select, and builds the three mutually
        /// exclusive pills.
        /// </summary>
        private void AddNewOrExistingOrNoneTicketSelection()
        {
            try
            {
                // The dialog starts on Create when there is no real ticket: null, the placeholder
                // or the sentinel.
                bool selectNewOrUpdateEnabled = (selectedTicket == null || SelectedTicket == selectTicketRelation || selectedTicketIsNewTicket);

                // A StatusId overrides this. Only a Closed ticket starts on Create; an Open or
                // in-progress ticket starts on Select.
                if (selectedTicket?.Infos.TryGetValue("StatusId", out string StatusId) == true)
                {
                    object statusEnum = Enum.Parse(typeof(enumTicketStatus), StatusId);
                    if (statusEnum is enumTicketStatus status)
                    {
                        selectNewOrUpdateEnabled = status == enumTicketStatus.Closed;
                        // Inside this branch the ticket is already non-null, so the ticket is
                        // assigned to itself, which runs the setter's refresh chain once more.
                        SelectedTicket = SelectedTicket ?? this.selectTicketRelation;
                    }
                }
                // The ticket picker is usable only when the dialog starts on Select.
                TicketSelectionBorder.IsEnabled = !selectNewOrUpdateEnabled;

                // One row per pill: the text resource key, the Tag id, the icon name, whether it
                // is a material icon, and the initial selection. Skip never starts selected.
                var pillDefinitions = new (string Text, string UniqueId, string IconId, bool IsMaterialIcon, bool IsSelected)[]
                {
                    ("Header.Create.Ticket", "CreateTicket", "misc_plus", false, selectNewOrUpdateEnabled),
                    ("Header.Select.Ticket", "SelectTicket", "ic_drafts", true, !selectNewOrUpdateEnabled),
                    ("Header.Skip.Ticket", "SkipTicket", "ic_block", true, false),
                };

                // Set before the pills are built. The setter runs validation, so the
                // missing-ticket error already reflects the starting pill.
                NewTicketPillSelected = selectNewOrUpdateEnabled;
                foreach (var pillDefinition in pillDefinitions)
                {
                    var content = cMultiLanguageSupport.GetItem(pillDefinition.Text);
                    SelectionPill newOrExistingSelectionPill = new SelectionPill
                    {
                        PillText = content,
                        Tag = pillDefinition.UniqueId,
                        SelectOne = true,
                        GroupName = "NewUpdateNoTicketSelection",
                        IsSelected = pillDefinition.IsSelected,
                    };
                    // The icon name from the table is parsed into the matching enum, either the
                    // material icon enum or the internal icon enum.
                    if (pillDefinition.IsMaterialIcon)
                    {
                        newOrExistingSelectionPill.SelectedMaterialIcon = (MaterialIconType)Enum.Parse(typeof(MaterialIconType), pillDefinition.IconId);
                    }
                    else
                    {
                        newOrExistingSelectionPill.SelectedInternIcon = (enumInternIcons)Enum.Parse(typeof(enumInternIcons), pillDefinition.IconId);
                    }

                    // Pills are wired and added only for an active integration. Otherwise the wrap
                    // stays empty and only the copy path is available.
                    if (IsTicketIntegrationActive)
                    {
                        if (pillDefinition.UniqueId == "SelectTicket")
                        {
                            // Selecting Select enables the ticket picker, and unselecting it
                            // disables the picker. If the ticket is null, the identity's ticket is
                            // restored. All three keys are then validated again.
                            newOrExistingSelectionPill.IsSelectedChanged += (s, e) =>
                            {
                                TicketSelectionBorder.IsEnabled = newOrExistingSelectionPill.IsSelected;

                                // With no stored tickets the handler stops after updating the
                                // picker, without validating.
                                if (!DataProvider.StoredRelations.TryGetValue(enumFasdInformationClass.Ticket, out List<cF4sdApiSearchResultRelation> ticket_relations))
                                {
                                    return;
                                }

                                var ticketRelations = new List<cF4sdApiSearchResultRelation>(ticket_relations);
                                var currentlySelectedTicket = DataProvider.Identities.FirstOrDefault(identity => identity.Class == enumFasdInformationClass.Ticket);

                                // reset selection if no value has been set so it can be checked in validation
                                SelectedTicket = SelectedTicket ?? ticketRelations.FirstOrDefault(ticket => ticket.id == currentlySelectedTicket.Id);

                                // Validated after the ticket update, so the errors match the new
                                // ticket.
                                this.ValidateProperty(nameof(SelectedTicket));
                                this.ValidateProperty(nameof(TicketSummaryTextBox));
                                this.ValidateProperty(nameof(TicketStatusCombobox));
                            };
                        }
                        else if (pillDefinition.UniqueId == "CreateTicket")
                        {
                            // Creating a ticket lifts the missing-ticket error through
                            // NewTicketPillSelected.
                            newOrExistingSelectionPill.IsSelectedChanged += (s, e) =>
                            {
                                NewTicketPillSelected = newOrExistingSelectionPill.IsSelected;
                                // This line and the branch below both end with the placeholder
                                // selected, whichever way the pill toggled, so the summary box is
                                // emptied and the labels switch to their "set" texts.
                                SelectedTicket = newOrExistingSelectionPill.IsSelected ? SelectedTicket : this.selectTicketRelation;

                                if (newOrExistingSelectionPill.IsSelected)
                                {
                                    SelectedTicket = this.selectTicketRelation;
                                }
                                this.ValidateProperty(nameof(SelectedTicket));
                                this.ValidateProperty(nameof(TicketSummaryTextBox));
                                this.ValidateProperty(nameof(TicketStatusCombobox));
                            };
                        }
                        else if (pillDefinition.UniqueId == "SkipTicket")
                        {
                            // Skip hides the ticket sections and switches CloseCase to the
                            // clipboard path.
                            newOrExistingSelectionPill.IsSelectedChanged += (s, e) =>
                            {
                                this.skipTicketPillSelected = newOrExistingSelectionPill.IsSelected;
                                // All errors are dropped first, including sub-dialog keys, so
                                // messages about hidden fields no longer block Yes.
                                this.errors.Clear();
                                UpdateTicketComponentVisibility();

                                // The summary and action checks ignore controls that are not
                                // visible, so after collapsing the sections these keys clear.
                                this.ValidateProperty(nameof(this.SelectedTicket));
                                this.ValidateProperty(nameof(this.TicketSummaryTextBox));
                                this.ValidateProperty(nameof(this.TicketStatusCombobox));
                                // Resetting the action to the first item fires SelectionChanged,
                                // which removes the sub-dialog keys and collapses the extra action
                                // panel.
                                if (newOrExistingSelectionPill.IsSelected)
                                {
                                    TicketStatusCombobox.SelectedIndex = 0;
                                }
                            };
                        }

                        // Added inside the integration check, so pills exist only when they are
                        // wired.
                        NewOrExistingOrNoneTicketWrap.Children.Add(newOrExistingSelectionPill);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Adds one pill per configured copy template unless it is hidden in the ticket dialog.
        /// GetCopyText reads the selected pills' Tag templates later.
        /// </summary>
        private void AddCopyTemplates()
        {
            try
            {
                foreach (var item in cF4SDCockpitXmlConfig.Instance.CopyTemplateConfig.CopyTemplates.CopyTemplates)
                {
                    // Templates flagged as hidden in the ticket dialog get no pill.
                    if (item.Value.HiddenInTicketDialog)
                    {
                        continue;
                    }

                    // The template object is kept in Tag for GetCopyText.
                    SelectionPill copyTemplateSelectionPill = new SelectionPill
                    {
                        PillText = item.Value.Names.GetValue(),
                        Tag = item.Value
                    };

                    // The tooltip is set only when the description has visible text.
                    if (!string.IsNullOrWhiteSpace(item.Value.Descriptions.GetValue()))
                    {
                        copyTemplateSelectionPill.ToolTip = item.Value.Descriptions.GetValue();
                    }

                    // The icon name is parsed for the declared icon kind. A name that does not
                    // parse leaves the pill without that icon, and no exception is raised.
                    switch (item.Value.Icon.IconType)
                    {
                        case enumIconType.InternalIcon:
                            if (Enum.TryParse(item.Value.Icon.Name, out enumInternIcons internalIcon))
                            {
                                copyTemplateSelectionPill.SelectedInternIcon = internalIcon;
                            }
                            break;
                        case enumIconType.MaterialIcon:
                            if (Enum.TryParse(item.Value.Icon.Name, out MaterialIconType materialIcon))
                            {
                                copyTemplateSelectionPill.SelectedMaterialIcon = materialIcon;
                            }
                            break;
                        case enumIconType.InternalGif:
                            if (Enum.TryParse(item.Value.Icon.Name, out enumInternGif internalGif))
                            {
                                copyTemplateSelectionPill.SelectedGif = internalGif;
                            }
                            break;
                    }

                    CopyTemplateWrap.Children.Add(copyTemplateSelectionPill);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Joins the content of every selected template pill in the requested format. If a template
        /// lacks that format, its plain-text content is used.
        /// </summary>
        private string GetCopyText(enumCopyContentFormat format)
        {
            string copyText = string.Empty;
            try
            {
                // No pills gives an empty string at once.
                if (this.CopyTemplateWrap.Children?.Count <= 0)
                {
                    return string.Empty;
                }

                // Pills are read in wrap order, so that order sets the order of the text.
                foreach (object child in this.CopyTemplateWrap.Children)
                {
                    if (child is SelectionPill pill && pill.IsSelected && pill.Tag is cCopyTemplate template)
                    {
                        cCopyContent templateContent = null;
                        // The requested format is tried first, then plain text. A template with
                        // neither is skipped.
                        if (template.CopyContentList.TryGetValue(format, out templateContent) || template.CopyContentList.TryGetValue(enumCopyContentFormat.PlainText, out templateContent))
                        {
                            // A null content entry is skipped, so it adds no separator.
                            if (templateContent == null)
                            {
                                continue;
                            }

                            // A separator goes only between parts. With two templates A and B,
                            // plain text gives "A\n\nB", and rich text gives
                            // "<div>A</div></br></br><div>B</div>".
                            if(!String.IsNullOrEmpty(copyText))
                            {
                                copyText += format == enumCopyContentFormat.RichText ? "</br></br>" : "\n\n";
                            }
                            string contentText = templateContent.Content;
                            // Named placeholders are filled from the provider's health-card data.
                            // The flag tells the helper whether the output is HTML.
                            contentText = DataProvider.HealthCardDataHelper.ReplaceNamedParameters(contentText, format == enumCopyContentFormat.RichText);
                            // Rich text wraps each part in a div, matching the break separators
                            // above.
                            if (format == enumCopyContentFormat.RichText)
                            {
                                copyText += "<div>" + contentText + "</div>";
                            }
                            else
                            {
                                copyText += contentText;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

            return copyText;
        }

        /// <summary>
        /// Builds a plain-text and an HTML version side by side and puts both on the clipboard as
        /// one data object. Returns true only when the clipboard write was reached without an
        /// exception.
        /// </summary>
        private bool CloseCaseWithCopy()
        {
            try
            {
                StringBuilder finalTextBuilder = new StringBuilder();
                StringBuilder finalHtmlBuilder = new StringBuilder();
                // The notes section is added only when the transfer box is ticked. Its heading is
                // added even when the notes are empty.
                if (this.TransferCaseNotesCheck.IsChecked.GetValueOrDefault())
                {
                    finalTextBuilder.AppendLine(cMultiLanguageSupport.GetItem("Dialog.CloseCase.Summary") + ": \n");
                    finalHtmlBuilder.AppendLine("<u>" + cMultiLanguageSupport.GetItem("Dialog.CloseCase.Summary") + ":</u></br>");
                    DataProvider.GetCaseNotes();

                    StringBuilder textBuilder = new StringBuilder();
                    cRichTextBoxHelper.TraverseBlockAsUnicode(DataProvider.GetCaseNotes().Blocks, textBuilder, false);
                    // Blank notes add nothing after the heading.
                    if (!string.IsNullOrWhiteSpace(textBuilder.ToString()))
                    {
                        finalTextBuilder.Append(textBuilder);
                    }

                    // The HTML version falls back to the plain notes when the HTML traversal gives
                    // only whitespace.
                    StringBuilder htmlBuilder = new StringBuilder();
                    cRichTextBoxHelper.TraverseBlockAsHtml(DataProvider.GetCaseNotes().Blocks, htmlBuilder, false);
                    if (!string.IsNullOrWhiteSpace(htmlBuilder.ToString()))
                    {
                        finalHtmlBuilder.Append(htmlBuilder);
                    }
                    else
                    {
                        // Appending the plain notes keeps the two versions matching in content.
                        finalHtmlBuilder.Append(System.Net.WebUtility.HtmlEncode(textBuilder.ToString()));
                    }
                }

                // A blank line, or a rule in HTML, separates the notes from what follows, but only
                // when there is content before it.
                if (!string.IsNullOrEmpty(finalTextBuilder.ToString()))
                {
                    finalTextBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(finalHtmlBuilder.ToString()))
                {
                    finalHtmlBuilder.AppendLine("<hr/></br>");
                }

                // The template section appears only when at least one selected template gives
                // plain text. The plain and rich parts are built by separate GetCopyText calls.
                if (!string.IsNullOrEmpty(this.GetCopyText(enumCopyContentFormat.PlainText)))
                {
                    finalTextBuilder.AppendLine(cMultiLanguageSupport.GetItem("Dialog.CloseCase.Heading.CopyTemplates") + ": \n");
                    finalHtmlBuilder.AppendLine("<u>" + cMultiLanguageSupport.GetItem("Dialog.CloseCase.Heading.CopyTemplates") + ":</u></br>");
                    finalTextBuilder.AppendLine(this.GetCopyText(enumCopyContentFormat.PlainText));
                    finalHtmlBuilder.AppendLine(this.GetCopyText(enumCopyContentFormat.RichText));
                }

                // The quick-action protocol is taken from the provider's helper in both formats,
                // with its own heading and separator.
                if (this.TransferQuickActionHistoryCheck.IsChecked.GetValueOrDefault())
                {
                    var protocolDataObject = DataProvider.QuickActionProtocollHelper.GetFullProtocollQuickActionResult(true);
                    if (!string.IsNullOrEmpty(finalTextBuilder.ToString()))
                    {
                        finalTextBuilder.AppendLine();
                    }
                    if (!string.IsNullOrEmpty(finalHtmlBuilder.ToString()))
                    {
                        finalHtmlBuilder.AppendLine("<hr/></br>");
                    }


                    finalTextBuilder.AppendLine(cMultiLanguageSupport.GetItem("Dialog.CloseCase.Heading.QuickActions") + ": \n");
                    finalHtmlBuilder.AppendLine("<u>" + cMultiLanguageSupport.GetItem("Dialog.CloseCase.Heading.QuickActions") + ":</u></br></br>");
                    finalTextBuilder.AppendLine(protocolDataObject.GetText());
                    finalHtmlBuilder.AppendLine("<br/>" + protocolDataObject.GetText(TextDataFormat.Html));
                }

                // Both formats go into one data object, so the target application can choose plain
                // text or HTML.
                DataObject protocolPlainText = new DataObject();
                protocolPlainText.SetText(finalTextBuilder.ToString());
                protocolPlainText.SetText(cUtility.GetHtmlFrame(finalHtmlBuilder.ToString()), TextDataFormat.Html);
                // The second argument true keeps the data on the clipboard after the application
                // exits.
                System.Windows.Forms.Clipboard.SetDataObject(protocolPlainText, true);
                return true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Writes the case to the backend. It updates the ticket row, adds the history entries,
        /// then sends one finalization object with every collected value. Returns true only when
        /// all calls complete; exceptions are logged and give false.
        /// </summary>
        private async Task<bool> CloseCaseWithTicket(Guid? userId = null)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // Choosing "no ticket" ends the method before anything is sent.
                if (this.SelectedTicket.Equals(this.noTicketRelation))
                {
                    return false;
                }

                // send close infomation to backend
                var fieldsToUpdate = new Dictionary<string, object>
                {
                    { "UserId", userId },
                    { "id", this.SelectedTicket.id },
                    { "Summary", this.TicketSummaryTextBox.Text },
                    { "CreationSource", 3 },
                    { "Status", enumTicketStatus.New },
                    { "time", DateTime.UtcNow },
                    { "Classification", String.Empty },
                    { "Priority", 2 },
                };

                // A quick call adds its display text as Category and its id as QuickCallId. The
                // Guid copy stays Guid.Empty when the Tag is not a Guid.
                var quickCallId = Guid.Empty;
                var quickCallComboItem = this.QuickTicketSelection.SelectedItem as ComboBoxItem;
                if (quickCallComboItem != null)
                {
                    fieldsToUpdate.Add("Category", quickCallComboItem.Content);
                    fieldsToUpdate.Add("QuickCallId", quickCallComboItem.Tag);
                    Guid.TryParse(quickCallComboItem.Tag?.ToString(), out quickCallId);
                }

                enumCloseCaseTicketStatus? ticketStatus = null;
                int errorType = -1;
                string comment = string.Empty;
                DateTime? reminderDate = null;
                Guid? responsibleRoleGuid = null;
                Guid? responsiblePersonGuid = null;
                // The action item's Tag is parsed into the close-case status. The first item has
                // no Tag, so ticketStatus stays null and the status stays New.
                var comboBoxItem = this.TicketStatusCombobox.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    // A Tag that parses to a member other than the three handled below ends in the
                    // default branch with status Open.
                    if (Enum.TryParse(comboBoxItem.Tag?.ToString(), out enumCloseCaseTicketStatus selectedTicketStatus))
                    {
                        ticketStatus = selectedTicketStatus;
                        switch (selectedTicketStatus)
                        {
                            // End Ticket (provides a solution for the user)
                            case enumCloseCaseTicketStatus.EndingTicket:
                                // Closing records a UTC closing date and the Closed status.
                                fieldsToUpdate.Add("ClosingDate", DateTime.UtcNow);
                                fieldsToUpdate["Status"] = enumTicketStatus.Closed;
                                // The solution and error type come from the CloseTicketDialog in
                                // the extra action panel. errorType stays -1 when the chosen Tag
                                // is not an integer.
                                if (this.DynamicStatusAdditionBorder.Child is CloseTicketDialog closeTicketDialog)
                                {
                                    fieldsToUpdate.Add("Solution", closeTicketDialog.Solution);
                                    if (closeTicketDialog.ErrorTypeComboBox.SelectedItem is ComboBoxItem comboBoxItemClose)
                                    {
                                        int.TryParse(comboBoxItemClose.Tag?.ToString(), out errorType);
                                        fieldsToUpdate.Add("ErrorType", comboBoxItemClose.Tag);
                                    }
                                }
                                break;

                            // Hold Ticket (sets a reminder where the user will be reminded automatically of their ticket)
                            case enumCloseCaseTicketStatus.ReminderTicket:
                                // Hold takes its comment here; the reminder date, escalation flag
                                // and reason are read further down.
                                if (this.DynamicStatusAdditionBorder.Child is HoldTicketDialog holdDialog)
                                {
                                    comment = holdDialog.Comment;
                                }
                                // Hold sets the TicketOnHold status.
                                fieldsToUpdate["Status"] = enumTicketStatus.TicketOnHold;
                                break;

                            // Forward Ticket
                            case enumCloseCaseTicketStatus.Forward:
                                // Forward reads role and person from their selection controls.
                                // Each becomes a Guid only if its value parses as one, and stays
                                // null otherwise.
                                if (this.DynamicStatusAdditionBorder.Child is ForwardTicketDialog forwardTicketDialog)
                                {
                                    var selectedRole = forwardTicketDialog.RoleSelectionControl.GetSelectedValue();
                                    if (selectedRole != null)
                                    {
                                        if (Guid.TryParse(selectedRole.Value.Value.ToString(), out var roleGuid))
                                        {
                                            responsibleRoleGuid = roleGuid;
                                        }
                                    }

                                    var selectedPerson = forwardTicketDialog.PersonSelectionControl.GetSelectedValue();
                                    if (selectedPerson != null)
                                    {
                                        if (Guid.TryParse(selectedPerson.Value.Value.ToString(), out var personGuid))
                                        {
                                            responsiblePersonGuid = personGuid;
                                        }
                                    }

                                    comment = forwardTicketDialog.Comment;
                                }
                                // Forwarding sets the InProgress status.
                                fieldsToUpdate["Status"] = enumTicketStatus.InProgress;
                                break;

                            default:
                                fieldsToUpdate["Status"] = enumTicketStatus.Open;
                                break;
                        }
                    }
                }

                string affectedUserDisplayName = string.Empty;
                // The affected user's full name is sent, or an empty string when the parameter is
                // missing.
                if (DataProvider.NamedParameterEntries.TryGetValue("UserFullName", out var affectedUserDisplayValue) && affectedUserDisplayValue != null)
                {
                    affectedUserDisplayName = affectedUserDisplayValue.GetValue();
                }
                fieldsToUpdate.Add("AffectedUser", affectedUserDisplayName);

                // The asset field has three outcomes: the remove entry sends its Special text, a
                // ticked box sends the chosen computer's name, and an unticked box sends an empty
                // string.
                var affectedAssetName = String.Empty;
                if (this.SelectedComputer == this.RemoveAffectedAssetEntry)
                {
                    var relationInfo = this.RemoveAffectedAssetEntry.Infos.First(x => x.Key.Equals("Special", StringComparison.InvariantCultureIgnoreCase));
                    affectedAssetName = relationInfo.Value.ToString();

                }
                else if (this.SetOrUpdateComputerInTicket && this.SelectedComputer != null)
                {
                    affectedAssetName = this.SelectedComputer.Name;
                }
                fieldsToUpdate.Add("Asset", affectedAssetName);

                // The service is sent only when its box is ticked. The remove entry becomes
                // Guid.Empty, a parsable value becomes that Guid, and anything else stays null.
                Guid? affectedServiceGuid = null;
                if (this.SetOrUpdateServiceInTicket)
                {
                    if (this.SelectedService.Value != null)
                    {
                        if (String.Equals(this.SelectedService.Value.ToString(), "RemoveAffectedServiceEntry", StringComparison.InvariantCultureIgnoreCase))
                        {
                            affectedServiceGuid = Guid.Empty;
                        }
                        else if (Guid.TryParse(this.SelectedService.Value.ToString(), out var serviceGuid))
                        {
                            affectedServiceGuid = serviceGuid;
                        }
                    }
                }

                // The user DN goes into the finalization object as User; it is empty when the
                // parameter is missing.
                var newResultRelationDN = String.Empty;
                if (this.DataProvider.NamedParameterEntries.TryGetValue("ad-dn-User", out var userDnValue))
                {
                    newResultRelationDN = userDnValue.GetValue();
                }


                // htmlBuilder stays empty when notes are not transferred, and its content is
                // reused as DescriptionHtml in the finalization object.
                StringBuilder htmlBuilder = new StringBuilder();
                if (TransferCaseNotesCheck.IsChecked.GetValueOrDefault())
                {
                    DataProvider.GetCaseNotes();

                    StringBuilder textBuilder = new StringBuilder();
                    cRichTextBoxHelper.TraverseBlockAsUnicode(DataProvider.GetCaseNotes().Blocks, textBuilder, false);
                    if (!string.IsNullOrWhiteSpace(textBuilder.ToString()))
                    {
                        fieldsToUpdate.Add("Description", textBuilder.ToString());
                    }

                    // The notes are turned into HTML separately from the plain text, and each
                    // field is added only when it is not blank.
                    cRichTextBoxHelper.TraverseBlockAsHtml(DataProvider.GetCaseNotes().Blocks, htmlBuilder, false);
                    if (!string.IsNullOrWhiteSpace(htmlBuilder.ToString()))
                    {
                        fieldsToUpdate.Add("DescriptionHtml", htmlBuilder.ToString());
                    }
                }

                // solutionHtml goes into the finalization object, so it stays empty unless a
                // solution was merged below.
                string solutionHtml = String.Empty;
                Dictionary<string, object> historyData = null;
                if (TransferQuickActionHistoryCheck.IsChecked.GetValueOrDefault())
                {
                    DataObject protocolDataObject = DataProvider.QuickActionProtocollHelper.GetFullProtocollQuickActionResult(true);
                    // When a Solution exists (Close action), the protocol is appended to it.
                    // Otherwise it becomes its own history entry. A Solution key that holds null
                    // takes neither branch, so the protocol is not added.
                    if (fieldsToUpdate.TryGetValue("Solution", out var solutionValue))
                    {
                        var solutionString = solutionValue as string;
                        if (solutionString != null)
                        {
                            // Solution "Reset password" becomes "Reset password\n\n\n" plus the
                            // protocol text. solutionHtml is built from that already-extended
                            // string plus three breaks and the HTML protocol. A blank solution
                            // gets the protocol with no separators.
                            if (!String.IsNullOrWhiteSpace(solutionString))
                            {
                                solutionString += "\n\n\n";
                                solutionHtml = solutionString + "</br></br></br>";
                            }
                            solutionHtml += protocolDataObject.GetText(TextDataFormat.Html);
                            solutionString += protocolDataObject.GetText();

                            fieldsToUpdate["Solution"] = solutionString;
                            fieldsToUpdate["SolutionHtml"] = solutionHtml;
                        }
                    }
                    else
                    {

                        // The history entry is hidden from the user, and its HTML falls back to
                        // plain text when the protocol has no HTML.
                        var entry = new Dictionary<string, object>
                        {
                            { "UserId", userId },
                            { "id", this.SelectedTicket.id },
                            { "Header", "Commented by F4SD" },
                            { "IsVisibleForUser", false },
                            { "time", DateTime.UtcNow },
                            { "Description", protocolDataObject.GetText() },
                            { "DescriptionHtml", String.IsNullOrWhiteSpace(protocolDataObject.GetText(TextDataFormat.Html)) ? protocolDataObject.GetText() : protocolDataObject.GetText(TextDataFormat.Html) },
                        };
                        // An empty protocol produces no history entry.
                        if (!String.IsNullOrWhiteSpace(protocolDataObject.GetText()))
                        {
                            historyData = entry;
                        }
                    }
                }


                // The ticket row is written first, and the history entries follow in order.
                await cFasdCockpitCommunicationBase.Instance.UpdateHealthcardTableData(new cF4SDWriteParameters
                {
                    id = this.SelectedTicket.id,
                    TableName = "M42Wpm-Tickets",
                    Values = fieldsToUpdate
                });

                // Written only when the protocol went into its own entry and not into the
                // solution.
                if (historyData != null)
                {
                    await cFasdCockpitCommunicationBase.Instance.UpdateHealthcardTableData(new cF4SDWriteParameters
                    {
                        id = this.SelectedTicket.id,
                        TableName = "M42Wpm-Tickets-History",
                        Values = historyData
                    });
                }

                // Selected copy templates become one more hidden history entry. Its HTML falls
                // back to plain text.
                var copyText = this.GetCopyText(enumCopyContentFormat.PlainText);
                var copyHtml = this.GetCopyText(enumCopyContentFormat.RichText);
                // Skipped when no template gives visible plain text.
                if (!String.IsNullOrWhiteSpace(copyText))
                {
                    var entry = new Dictionary<string, object>
                    {
                        { "UserId", userId },
                        { "id", this.SelectedTicket.id },
                        { "Header", "Commented by F4SD" },
                        { "IsVisibleForUser", false },
                        { "time", DateTime.UtcNow },
                        { "Description", copyText },
                        { "DescriptionHtml", String.IsNullOrWhiteSpace(copyHtml) ? copyText : copyHtml },
                    };

                    await cFasdCockpitCommunicationBase.Instance.UpdateHealthcardTableData(new cF4SDWriteParameters
                    {
                        id = this.SelectedTicket.id,
                        TableName = "M42Wpm-Tickets-History",
                        Values = entry
                    });
                }

                // The ticket's original status text is passed on; it is null for relations without
                // a StatusId.
                string statusIdValue = null;
                if (this.selectedTicket != null && this.selectedTicket.Infos.TryGetValue("StatusId", out var statusIdString))
                {
                    statusIdValue = statusIdString;
                }

                // The timer's work times get a localized description before they are sent.
                Dictionary<string, object> workTimes = TimerView.GetWorkTimes();
                workTimes.Add("Description", cMultiLanguageSupport.GetItem("Dialog.CloseCase.WorkingTimeEntryDescription"));

                bool DoNotEscalateWhilePaused = false;
                int reasonValue = 0;
                // The reminder values are read from any HoldTicketDialog in the extra action
                // panel.
                var holdTicketDialog = this.DynamicStatusAdditionBorder.Child as HoldTicketDialog;
                if (holdTicketDialog != null)
                {
                    // The reminder is built from the picked date plus the hour and minute, with
                    // seconds at zero.
                    reminderDate = new DateTime(holdTicketDialog.SelectedDate.Year, holdTicketDialog.SelectedDate.Month, holdTicketDialog.SelectedDate.Day, holdTicketDialog.SelectedHour, holdTicketDialog.SelectedMinute, 0);
                    DoNotEscalateWhilePaused = holdTicketDialog.DoNotEscalate.IsChecked.Value;
                    var selectedReason = holdTicketDialog.ReasonSelection.SelectedItem as ComboBoxItem;
                    // The reason is sent only when the chosen item's Tag parses as an integer;
                    // otherwise it stays 0.
                    if (selectedReason != null && int.TryParse(selectedReason.Tag.ToString(), out var reason))
                    {
                        reasonValue = reason;
                    }
                }

                // The ticket id is sent only when the relation carries Identities; otherwise
                // Guid.Empty is sent. CopyTemplates prefers the HTML text and falls back to plain
                // text.
                var ticket = new cApiM42Ticket
                {
                    Ticket = this.selectedTicket.Identities == null ? Guid.Empty : this.SelectedTicket.id,
                    Action = ticketStatus,
                    User = newResultRelationDN,
                    AffectedAsset = affectedAssetName,
                    AffectedService = affectedServiceGuid,
                    Summary = this.TicketSummaryTextBox.Text,
                    DescriptionHtml = htmlBuilder.ToString(),
                    Quickcall = quickCallId,
                    CopyTemplates = String.IsNullOrWhiteSpace(copyHtml) ? copyText : copyHtml,
                    SolutionHtml = solutionHtml,
                    ErrorType = errorType,
                    ReminderDate = reminderDate,
                    DoNotEscalateWhilePaused = DoNotEscalateWhilePaused,
                    Reason = reasonValue,
                    ResponsibleRole = responsibleRoleGuid,
                    ResponsiblePerson = responsiblePersonGuid,
                    Comment = comment,
                    QuickActionHistory = TransferQuickActionHistoryCheck.IsChecked.GetValueOrDefault() ? this.DataProvider.QuickActionProtocollHelper.QuickActionHistoryProtocolEnhanced : null,
                    workTimes = workTimes,
                    StatusIdValue = statusIdValue
                };
                // Extra values travel with the ticket: the ticket flag, the activity type and two
                // localized texts for the backend to use.
                ticket.AdditionalValues.Add("IsTicket", this.IsTicket);
                ticket.AdditionalValues.Add("ActivityType", this.SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ActivityType").Value);
                ticket.AdditionalValues.Add("Dialog.CloseCase.AssetNotFoundInMatrix42", cMultiLanguageSupport.GetItem("Dialog.CloseCase.AssetNotFoundInMatrix42"));
                ticket.AdditionalValues.Add("Dialog.CloseCase.ReopenReasonText", cMultiLanguageSupport.GetItem("Dialog.CloseCase.ReopenReasonText"));

                // The finalization call is the last backend step.
                await cFasdCockpitCommunicationBase.Instance.Matrix42TicketFinalization(ticket);
                // The enhanced history is replaced with an empty list after a successful
                // finalization, so later closings don't send these actions again.
                this.DataProvider.QuickActionProtocollHelper.QuickActionHistoryProtocolEnhanced = new List<cQuickActionResult>();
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

            return false;
        }


        /// <summary>
        /// Public entry point for the host. The ticket path needs an active integration and Skip
        /// off; every other case copies to the clipboard.
        /// </summary>
        public async Task<bool> CloseCase(Guid? userId = null)
        {
            try
            {
                // Both paths report success as a bool, and any exception here also gives false.
                if (IsTicketIntegrationActive && !this.skipTicketPillSelected)
                {
                    return await this.CloseCaseWithTicket(userId);
                }
                else
                {
                    return this.CloseCaseWithCopy();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Updates the entry for the given key and returns every current message, not just this
        /// key's, so the caller judges the whole dialog. Unknown keys change nothing.
        /// </summary>
        public List<string> GetErrors(string propertyName)
        {
            switch (propertyName)
            {
                // A missing ticket is reported only while the placeholder is selected and neither
                // Create nor Skip is on.
                case nameof(SelectedTicket):
                    // Reference comparison with the placeholder; a null ticket therefore raises no
                    // missing-ticket error.
                    if ((SelectedTicket == this.selectTicketRelation) && (this.NewTicketPillSelected == false) && (this.SkipTicketPillSelected == false))
                    {
                        if (!errors.ContainsKey(propertyName))
                        {
                            errors.Add(propertyName, cMultiLanguageSupport.GetItem("Header.Select.Ticket"));
                        }
                    }
                    else
                    {
                        if (errors.ContainsKey(propertyName))
                        {
                            errors.Remove(propertyName);
                        }
                    }
                    break;

                // Besides the message, the summary box's border is colored by
                // validateTextboxNotEmpty.
                case nameof(TicketSummaryTextBox):
                    validateTextboxNotEmpty(this.TicketSummaryTextBox);
                    // A summary box that is not visible never blocks, which is what lets Skip
                    // clear this key.
                    if (!string.IsNullOrEmpty(this.TicketSummaryTextBox.Text) || !this.TicketSummaryTextBox.IsVisible)
                    {
                        if (errors.ContainsKey(propertyName))
                        {
                            errors.Remove(propertyName);
                        }
                    }
                    else
                    {
                        if (!errors.ContainsKey(propertyName))
                        {
                            errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorSummaryEmpty"));
                        }
                    }
                    break;

                // Checked only while a CloseTicketDialog is in the extra action panel. Otherwise
                // the key keeps its last state, and SelectionChanged removes it when the action
                // changes.
                case "SolutionTextbox":
                    var closeTicketDialog = this.DynamicStatusAdditionBorder.Child as CloseTicketDialog;
                    if (closeTicketDialog != null)
                    {
                        if(String.IsNullOrEmpty(closeTicketDialog.Solution))
                        {
                            setTextboxErrorState(closeTicketDialog.SolutionTextbox, true);
                            if (!errors.ContainsKey(propertyName))
                            {
                                errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorSolutionEmpty"));
                            }
                        }
                        else
                        {
                            setTextboxErrorState(closeTicketDialog.SolutionTextbox, false);
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                    }
                    break;

                // Applies only to the hold dialog's picked reminder date.
                case "ReminderDate":
                    var holdTicketDialog = this.DynamicStatusAdditionBorder.Child as HoldTicketDialog;
                    if (holdTicketDialog != null)
                    {
                        // Dates up to two minutes before the current UTC time still pass. At 10:00
                        // UTC, 09:59 is accepted and 09:58 is rejected.
                        if (holdTicketDialog.SelectedReminderDate <= DateTime.UtcNow.AddMinutes(-2))
                        {
                            if (!errors.ContainsKey(propertyName))
                            {
                                errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorReminderDate"));
                            }
                        }
                        else
                        {
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                    }
                    break;

                // An error type item without a Tag, or no selection at all, counts as missing.
                case "ErrorTypeValue":
                    closeTicketDialog = this.DynamicStatusAdditionBorder.Child as CloseTicketDialog;
                    if (closeTicketDialog != null)
                    {
                        // A missing error type is reported with its own message key.
                        if (closeTicketDialog.SelectedErrorType == null || closeTicketDialog.SelectedErrorType.Tag == null)
                        {
                            if (!errors.ContainsKey(propertyName))
                            {
                                errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorTypeEmpty"));
                            }
                        }
                        else
                        {
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                    }

                    break;

                // Forwarding needs a person or a role. The error appears only when both the person
                // and the role lack a key or a value.
                case "SelectedRoleAndPerson":
                    var forwardTicketDialog = this.DynamicStatusAdditionBorder.Child as ForwardTicketDialog;
                    if (forwardTicketDialog != null)
                    {
                        // A complete person clears the key whatever the role holds.
                        if (forwardTicketDialog.SelectedPerson.Key == null || forwardTicketDialog.SelectedPerson.Value == null)
                        {
                            if (forwardTicketDialog.SelectedRole.Key == null || forwardTicketDialog.SelectedRole.Value == null)
                            {
                                if (!errors.ContainsKey(propertyName))
                                {
                                    errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorRoleAndPersonEmpty"));
                                }
                            }
                            else
                            {
                                if (errors.ContainsKey(propertyName))
                                {
                                    errors.Remove(propertyName);
                                }
                            }
                        }
                        else
                        {
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                    }
                    break;

                // Forwarding needs a non-empty comment. The comment box's border shows the state.
                case "ForwardComment":
                    forwardTicketDialog = this.DynamicStatusAdditionBorder.Child as ForwardTicketDialog;
                    if (forwardTicketDialog != null)
                    {
                        if (String.IsNullOrEmpty(forwardTicketDialog.Comment))
                        {

                            setTextboxErrorState(forwardTicketDialog.CommentTextbox, true);
                            if (!errors.ContainsKey(propertyName))
                            {
                                errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ForwardTicket.ValidationErrorCommentEmpty"));
                            }
                        }
                        else
                        {
                            setTextboxErrorState(forwardTicketDialog.CommentTextbox, false);
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                    }
                    break;

                // Holding needs a non-empty comment, checked the same way as the forward comment.
                case "HoldComment":
                    holdTicketDialog = this.DynamicStatusAdditionBorder.Child as HoldTicketDialog;
                    if (holdTicketDialog != null)
                    {
                        if (String.IsNullOrEmpty(holdTicketDialog.Comment))
                        {
                            setTextboxErrorState(holdTicketDialog.CommentTextBox, true);
                            if (!errors.ContainsKey(propertyName))
                            {
                                errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.HoldTicket.ValidationErrorCommentEmpty"));
                            }
                        }
                        else
                        {
                            setTextboxErrorState(holdTicketDialog.CommentTextBox, false);
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                    }
                    break;

                // Checks that an action is chosen and updates the warning icon beside the
                // combobox.
                case nameof(TicketStatusCombobox):
                    validateComboboxNotEmpty(this.TicketStatusCombobox);
                    var selectedTicketStatus = TicketStatusCombobox.SelectedItem as ComboBoxItem;
                    if (selectedTicketStatus != null)
                    {

                        // Without a parsable StatusId the ticket counts as New, so the reopen
                        // warning below is not shown.
                        enumTicketStatus statusValue = enumTicketStatus.New;
                        string activityType = this.SelectedTicket?.Infos.FirstOrDefault(x => x.Key == "ActivityType").Value;
                        // Enum.Parse here also matches case-sensitively.
                        if (this.SelectedTicket != null && this.SelectedTicket.Infos.TryGetValue("StatusId", out string StatusId))
                        {
                            object statusEnum = Enum.Parse(typeof(enumTicketStatus), StatusId);
                            if (statusEnum is enumTicketStatus status)
                            {
                                statusValue = status;
                            }
                        }

                        // The first item has no Tag and means "not chosen". It blocks only while
                        // the combobox is visible, which lets Skip clear this key.
                        if (selectedTicketStatus.Tag != null || !this.TicketStatusCombobox.IsVisible)
                        {
                            if (errors.ContainsKey(propertyName))
                            {
                                errors.Remove(propertyName);
                            }
                        }
                        else
                        {
                            if (!errors.ContainsKey(propertyName))
                            {
                                errors.Add(propertyName, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorTicketActionEmpty"));
                            }
                        }

                        // The warning order: no action hides it. Any action other than Forward on
                        // a ticket of the ticket activity type shows the ticket-to-incident hint.
                        // Otherwise an originally Closed ticket shows the reopen hint, and
                        // everything else hides it.
                        if (selectedTicketStatus.Tag == null)
                        {
                            this.ShowAssetWarningTicketAction = false;
                        }
                        else if (!String.Equals(selectedTicketStatus.Tag.ToString(), "Forward", StringComparison.InvariantCultureIgnoreCase) && String.Equals(activityType, "SPSActivityTypeTicket", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The tooltip binding is set each time, so the icon shows the hint
                            // that matches the case.
                            this.ShowAssetWarningTicketAction = true;
                            var bindingIcon = new Binding
                            {
                                Converter = languageConverter,
                                ConverterParameter = "Dialog.CloseCase.ValidationErrorTicketToIncident",
                            };
                            WarningTicketAction.SetBinding(ToolTipProperty, bindingIcon);
                        }
                        else if (statusValue == enumTicketStatus.Closed)
                        {
                            // For example, choosing Close on an incident whose StatusId is
                            // "Closed" shows the reopen hint.
                            this.ShowAssetWarningTicketAction = true;
                            var bindingIcon = new Binding
                            {
                                Converter = languageConverter,
                                ConverterParameter = "Dialog.CloseCase.ValidationErrorTicketWillBeReopened",
                            };
                            WarningTicketAction.SetBinding(ToolTipProperty, bindingIcon);
                        }
                        else
                        {
                            this.ShowAssetWarningTicketAction = false;
                        }
                    }
                    break;
            }

            // A new list is returned, so callers can't change the stored messages.
            return new List<string>(errors.Values);
        }

        /// <summary>
        /// Turns the collected errors into the state of the host window's Yes button. The button
        /// text lists each message as a bullet.
        /// </summary>
        private void ValidateProperty(string propertyName)
        {
            // GetErrors always returns a List, so the cast never gives null.
            List<string> errorsList = GetErrors(propertyName) as List<string>;

            // With messages "A" and "B", the reason reads as the heading text, then "\r\n• A\r\n•
            // B".
            if (errorsList != null && errorsList.Any())
            {
                if (Window.GetWindow(this) is CustomMessageBox cmb)
                {
                    parentWindow = cmb;
                    // Only a CustomMessageBox host is updated. Any other host window keeps its
                    // buttons.
                    parentWindow.SetButtonStateYes(false, cMultiLanguageSupport.GetItem("Dialog.CloseCase.ValidationErrorsList") + "\r\n• " + String.Join("\r\n• ", errorsList));
                }
            }
            else
            {
                // With no errors Yes is enabled and given an empty reason.
                if (Window.GetWindow(this) is CustomMessageBox cmb)
                {
                    parentWindow = cmb;
                    parentWindow.SetButtonStateYes(true, String.Empty);
                }
            }
        }

        #endregion Methods


        #region EventMethods

        /// <summary>
        /// Shared by the click and touch handlers of the popup rows. The chosen relation comes from
        /// the row's Tag.
        /// </summary>
        private void TicketRelation_Click(object sender)
        {
            try
            {
                FrameworkElement clickedButton = sender as FrameworkElement;
                if (clickedButton == null)
                {
                    return;
                }
                cF4sdApiSearchResultRelation clickedRelation = clickedButton.Tag as cF4sdApiSearchResultRelation;
                if (clickedRelation == null)
                {
                    return;
                }
                // The setter already refreshes the display, labels, warnings, computer list and
                // validation.
                SelectedTicket = clickedRelation;

                // Runs the display update again after the setter's own update.
                UpdateSelectedTicketControl();
                // The popup closes once a ticket is chosen.
                TicketSelectionPopUp.IsOpen = false;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Touch and left-click lead to the same handler.
        /// </summary>
        private void TicketRelation_TouchDown(object sender, TouchEventArgs e)
        {
            TicketRelation_Click(sender);
            e.Handled = true;
        }

        private void TicketRelation_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TicketRelation_Click(sender);
        }

        /// <summary>
        /// Asks listeners of the static TicketNotepadChanged event to open the notepad, but only
        /// when the notepad is supported.
        /// </summary>
        private void EditCaseNotesButton_Click()
        {
            try
            {
                // With SupportNotepad false the click does nothing.
                if (!this.SupportNotepad)
                {
                    return;
                }

                // The value true is passed to the static listeners, and nothing happens when there
                // are none.
                TicketNotepadChanged?.Invoke(this, true);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }

        }

        private void EditCaseNotesButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EditCaseNotesButton_Click();
        }

        private void EditCaseNotesButton_TouchDown(object sender, TouchEventArgs e)
        {
            EditCaseNotesButton_Click();
            e.Handled = true;
        }

        /// <summary>
        /// Swaps the extra action panel to match the chosen action and validates its fields once it
        /// is loaded.
        /// </summary>
        private void TicketStatusCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex="0" in the XAML can fire this during loading, before the
            // later-declared border field is assigned.
            if (DynamicStatusAdditionBorder == null)
            {
                return;
            }

            var senderComboBox = sender as ComboBox;
            if (senderComboBox == null)
            {
                return;
            }

            // Errors from the previous action's panel are dropped first, so they can't keep Yes
            // disabled after the switch.
            Array.ForEach(new[] { "SolutionTextbox", "ErrorTypeValue", "ReminderDate", "SelectedRoleAndPerson", "ForwardComment", "HoldComment" }, key => errors.Remove(key));
            ValidateProperty("TicketStatusCombobox");

            var selectedComboBoxItem = senderComboBox.SelectedItem as ComboBoxItem;
            if (selectedComboBoxItem == null)
            {
                return;
            }

            // The first item has no Tag and doesn't parse, so the panel is hidden and nothing more
            // is done.
            if (!Enum.TryParse(selectedComboBoxItem.Tag?.ToString(), out enumCloseCaseTicketStatus selectedTicketStatus))
            {
                DynamicStatusAdditionBorder.Visibility = Visibility.Collapsed;
                return;
            }

            // Actions without a case below leave dialog null, which collapses the panel and keeps
            // its current child.
            FrameworkElement dialog = null;
            switch (selectedTicketStatus)
            {
                case enumCloseCaseTicketStatus.EndingTicket:
                    // The close dialog gets the provider, and its error-type and solution changes
                    // trigger their validations.
                    var closeTicketDialog = new CloseTicketDialog { DataProvider = this.DataProvider, };
                    closeTicketDialog.ErrorTypeValueChanged += this.Dialog_ErrorTypeValueChanged;
                    closeTicketDialog.SolutionValueChanged += this.SolutionTextboxValueChanged;

                    // Scheduled at Loaded priority so the new dialog is in the tree first. If it
                    // still isn't loaded when this runs, the first validation waits for its change
                    // events.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (closeTicketDialog.IsLoaded)
                        {
                            this.ValidateProperty("SolutionTextbox");
                            this.ValidateProperty("ErrorTypeValue");
                        }
                    }), System.Windows.Threading.DispatcherPriority.Loaded);

                    dialog = closeTicketDialog;
                    break;

                case enumCloseCaseTicketStatus.ReminderTicket:
                    // The hold dialog's reminder-date and comment changes trigger their
                    // validations.
                    var holdTicketDialog = new HoldTicketDialog(this.DataProvider = this.DataProvider);
                    dialog = holdTicketDialog;
                    holdTicketDialog.SelectedReminderDateChanged += this.ReminderDateValueChanged;
                    holdTicketDialog.CommentChanged += this.HoldCommentChanged;

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (holdTicketDialog.IsLoaded)
                        {
                            this.ValidateProperty("ReminderDate");
                            this.ValidateProperty("HoldComment");
                        }
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                    break;

                case enumCloseCaseTicketStatus.Forward:
                    // The forward dialog's person, role and comment changes trigger the
                    // role/person and comment validations.
                    var forwardTicketDialog = new ForwardTicketDialog();
                    dialog = forwardTicketDialog;
                    forwardTicketDialog.SelectedPersonChanged += this.SelectedPersonChanged;
                    forwardTicketDialog.SelectedRoleChanged += this.SelectedRoleChanged;
                    forwardTicketDialog.CommentChanged += this.ForwardCommentChanged;

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (forwardTicketDialog.IsLoaded)
                        {
                            this.ValidateProperty("SelectedRoleAndPerson");
                            this.ValidateProperty("ForwardComment");
                        }
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                    break;
            }

            // The new dialog replaces the previous child, and the panel becomes visible.
            if (dialog != null)
            {
                DynamicStatusAdditionBorder.Visibility = Visibility.Visible;
                DynamicStatusAdditionBorder.Child = dialog;
            }
            else
            {
                DynamicStatusAdditionBorder.Visibility = Visibility.Collapsed;
            }
            this.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// These small handlers link the sub-dialog events to their validation keys.
        /// </summary>
        private void ForwardCommentChanged(object sender, EventArgs e)
        {
            ValidateProperty("ForwardComment");
        }

        private void HoldCommentChanged(object sender, EventArgs e)
        {
            ValidateProperty("HoldComment");
        }

        /// <summary>
        /// Role and person share one key, because either one is enough.
        /// </summary>
        private void SelectedRoleChanged(object sender, EventArgs e)
        {
            this.ValidateProperty("SelectedRoleAndPerson");
        }

        private void SelectedPersonChanged(object sender, EventArgs e)
        {
            ValidateProperty("SelectedRoleAndPerson");
        }

        private void ReminderDateValueChanged(object sender, EventArgs e)
        {
            this.ValidateProperty("ReminderDate");
        }

        private void SolutionTextboxValueChanged(object sender, EventArgs e)
        {

            this.ValidateProperty("SolutionTextbox");
        }

        /// <summary>
        /// Validates the error-type choice of the close dialog.
        /// </summary>
        private void Dialog_ErrorTypeValueChanged(object sender, EventArgs e)
        {
            this.ValidateProperty("ErrorTypeValue");
        }

        private static void validateComboboxNotEmpty(object sender)
        {
        }

        /// <summary>
        /// Toggles the ticket popup from the selection border. When opening, DropDownOpened is
        /// raised for the border first.
        /// </summary>
        private void TicketSelectionBorder_Click()
        {
            // The async lambda runs as async void, so Invoke returns at the first await and the
            // toggle happens later.
            Dispatcher.Invoke(async () =>
            {
                // The open state is read only after a 50 ms delay.
                await Task.Delay(50);
                // Only the opening direction raises DropDownOpened; closing is handled by
                // TicketSelectionPopUp_Closed.
                bool opening = !this.TicketSelectionPopUp.IsOpen;
                if (opening)
                {
                    this.DropDownOpened(this.TicketSelectionBorder, EventArgs.Empty);
                }
                TicketSelectionPopUp.IsOpen = !TicketSelectionPopUp.IsOpen;
            });
        }



        private void TicketSelectionBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TicketSelectionBorder_Click();
        }

        private void TicketSelectionBorder_TouchDown(object sender, TouchEventArgs e)
        {
            TicketSelectionBorder_Click();
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the edited summary in the ticket's Infos, so selecting the same relation again
        /// restores the text through UpdateSelectedTicketControl.
        /// </summary>
        private void TicketSummaryTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (SelectedTicket == null)
                {
                    return;
                }

                // This also writes into the placeholder and sentinel relations when one of them is
                // selected.
                SelectedTicket.Infos["Summary"] = TicketSummaryTextBox.Text;
                ValidateProperty("TicketSummaryTextBox");
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Turns the box's border red for blank or whitespace text, and back to the default color
        /// used in the XAML otherwise.
        /// </summary>
        private static void validateTextboxNotEmpty(object sender)
        {
            var box = sender as TextBox;
            if (box != null)
            {
                if (String.IsNullOrWhiteSpace(box.Text))
                {
                    box.BorderBrush = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    box.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#DEE2E6");
                }
            }
        }

        /// <summary>
        /// Same colors as above, but driven by the given flag; used for the solution and comment
        /// boxes of the sub-dialogs.
        /// </summary>
        private static void setTextboxErrorState(object sender, bool hasError)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                if (hasError)
                {
                    box.BorderBrush = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    box.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#DEE2E6");
                }
            }
        }


        /// <summary>
        /// Gives the nearest Border ancestor of the control a got-focus call through cFocusInvoker
        /// while a dropdown or the popup is open.
        /// </summary>
        private void DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                FrameworkElement sendingControl = sender as FrameworkElement;
                if (sendingControl == null)
                {
                    return;
                }

                // The Border ancestor is found by cUiElementHelper.
                cFocusInvoker.InvokeGotFocus(cUiElementHelper.GetFirstParentOfType<Border>(sendingControl), e);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Gives the nearest Border ancestor a lost-focus call, then moves focus to the extra
        /// action panel, which the XAML makes focusable.
        /// </summary>
        private void DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                FrameworkElement sendingControl = sender as FrameworkElement;
                if (sendingControl == null)
                {
                    return;
                }

                // Mirrors DropDownOpened, so the Border ancestor's focus state is undone.
                cFocusInvoker.InvokeLostFocus(cUiElementHelper.GetFirstParentOfType<Border>(sendingControl), e);
                // The null check covers calls made before the panel exists.
                if (this.DynamicStatusAdditionBorder != null)
                {
                    this.DynamicStatusAdditionBorder.Focus();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Closing the ticket popup is treated as the selection border's dropdown closing.
        /// </summary>
        private void TicketSelectionPopUp_Closed(object sender, EventArgs e)
        {
            DropDownClosed(this.TicketSelectionBorder, e);
        }

        /// <summary>
        /// Clearing the values returns the preview to its normal opacity and makes it clickable
        /// again.
        /// </summary>
        private void TransferCaseNotesCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CaseNotesPreview != null)
                {
                    CaseNotesPreview.ClearValue(TextBlock.OpacityProperty);
                }
                if (CaseNotesPreviewBorder != null)
                {
                    CaseNotesPreviewBorder.ClearValue(IsHitTestVisibleProperty);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Assigns through the CLR setter, so the asset comparison and warning update run for user
        /// choices too.
        /// </summary>
        private void ComputerSelection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SelectedComputer = (cF4sdApiSearchResultRelation)ComputerSelection.SelectedItem;
        }

        /// <summary>
        /// Dims the preview and blocks clicks, so the notepad can't be opened for notes that won't
        /// be sent.
        /// </summary>
        private void TransferCaseNotesCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CaseNotesPreview != null)
                {
                    CaseNotesPreview.Opacity = 0.7;
                }
                if (CaseNotesPreviewBorder != null)
                {
                    CaseNotesPreviewBorder.IsHitTestVisible = false;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// When the control becomes hidden, every window in openedWindows is closed; null entries
        /// are skipped.
        /// </summary>
        private void CloseCaseDialogUc_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the change to false triggers the close; showing the control again does
                // nothing.
                if (e.NewValue is bool val && val == false)
                {
                    foreach (Window window in openedWindows)
                    {
                        if (window != null)
                        {
                            window.Close();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Escape in an open combobox closes it through the ComboBox itself, so the close handler
        /// runs once from the real close; while the list is closed the key is left to the ComboBox.
        /// </summary>
        private void Combobox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && sender is ComboBox comboBox && comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = false;
                e.Handled = true;
            }
        }
        
        #endregion EventMethods
    }
}
