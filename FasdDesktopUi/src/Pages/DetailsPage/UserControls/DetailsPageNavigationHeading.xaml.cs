/*
 * Drives the details-page header that shows the user, computer and ticket of the current case as
 * three stacks. Each stack has a status icon, a text and a copy icon, and the computer and ticket
 * stacks also have a swap icon. Setting HeadingData resets every stack and then refills it from
 * the models. Setting DataProvider re-runs the case highlight and the ticket-role visibility
 * check. Element Tag values carry what the click handlers need: the heading text for copy icons
 * and a cSwapCaseInfo for swap icons and borders. Heading clicks raise HeadingIconClickedEvent
 * after settling any open edit, while edit, save and undo clicks toggle the data provider's edit
 * mode, and SetEditMode switches the matching icons.
 */
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using DormeTra.Enums;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using FasdDesktopUi.Pages.CustomMessageBox;
using MaterialIcons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
	/// <summary>
	/// Interaktionslogik für DetailsPageNavigationHeading.xaml
	/// </summary>
	public partial class DetailsPageNavigationHeading : UserControl
	{
		#region Public Fields

		//Dependency Properties
		public static readonly DependencyProperty HeadingDataProperty = DependencyProperty.Register("HeadingData", typeof(List<cHeadingDataModel>), typeof(DetailsPageNavigationHeading), new PropertyMetadata(new List<cHeadingDataModel>(), HeadingDataChanged));
		/// <summary>
		/// HasDirectConnection defaults to false, and every change swaps the computer icon through
		/// UpdateDirectConnectionIcon.
		/// </summary>
		public static readonly DependencyProperty HasDirectConnectionProperty = DependencyProperty.Register("HasDirectConnection", typeof(bool), typeof(DetailsPageNavigationHeading), new PropertyMetadata(false, DirectConnectionStatusChanged));
		#endregion Public Fields

		#region Public Constructors

		public DetailsPageNavigationHeading()
		{
			try
			{
				this.InitializeComponent();
			}
			catch (Exception)
			{ }
		}
		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// A non-null provider re-applies the case highlight and ticket visibility but does not
		/// re-run InitializeHeadings, so swap icons keep the relation state found when HeadingData
		/// was last set.
		/// </summary>
		public cDataProviderBase DataProvider
		{
			get => this.dataProvider;
			set
			{
				this.dataProvider = value;
				if (value != null)
				{
					this.UpdateHeaderHighlights();
					this.SetTicketHeadingVisibility();
				}
			}
		}

		/// <summary>
		/// Highlights one stack from the selected health card's information classes, with ticket
		/// taking precedence over computer and computer over user. For example, classes
		/// {ComputerName, TicketNo} highlight the ticket stack and its swap icon. All borders and
		/// both swap backgrounds are cleared first, so only the current case stays highlighted.
		/// </summary>
		private void UpdateHeaderHighlights()
		{
			try
			{
				foreach (var highlightBorder in this.highlightBorders)
				{
					highlightBorder.ClearValue(Border.BackgroundProperty);
				}

				this.TicketSwapIcon.ClearValue(AdaptableIcon.IconBackgroundColorProperty);
				this.ComputerSwapIcon.ClearValue(AdaptableIcon.IconBackgroundColorProperty);

				Border highlightBorderForCase = null;
				AdaptableIcon swapIconFroCase = null;

				if (this.DataProvider == null)
					return;

				if (this.DataProvider.HealthCardDataHelper.SelectedHealthCard.InformationClasses.Any(identity => identity == enumFasdInformationClass.TicketNo))
				{
					highlightBorderForCase = this.TicketStackHighlightBorder;
					swapIconFroCase = this.TicketSwapIcon;
				}
				else if (this.DataProvider.HealthCardDataHelper.SelectedHealthCard.InformationClasses.Any(identity => identity == enumFasdInformationClass.ComputerName))
				{
					highlightBorderForCase = this.ComputerStackHighlightBorder;
					swapIconFroCase = this.ComputerSwapIcon;
				}
				else if (this.DataProvider.HealthCardDataHelper.SelectedHealthCard.InformationClasses.Any(identity => identity == enumFasdInformationClass.Email))
					highlightBorderForCase = this.UserStackHighlightBorder;

				// The user case has no swap icon, so only its border is coloured; when no class
				// matched, both null-conditional calls do nothing.
				highlightBorderForCase?.SetResourceReference(Border.BackgroundProperty, "BackgroundColor.Menu.MainCategory");
				swapIconFroCase?.SetResourceReference(AdaptableIcon.IconBackgroundColorProperty, "BackgroundColor.Menu.MainCategory");
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		private void SetTicketHeadingVisibility()
		{
			try
			{
				if (this.DataProvider == null)
					return;

				// The ticket stack shows only for the ticket agent role. The comparison ignores
				// case, so "cockpit.ticketagent" also matches, and missing user info or roles
				// collapse the stack.
				bool isTicketAgent =
					cFasdCockpitCommunicationBase.CockpitUserInfo?.Roles is { } roles &&
					 roles.Any(role => string.Equals(role, "Cockpit.TicketAgent", StringComparison.OrdinalIgnoreCase));
				this.TicketStack.Visibility = isTicketAgent ? Visibility.Visible : Visibility.Collapsed;
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// Set true when a swap click opens a relations menu, and set back to false by
		/// ResetSelectors.
		/// </summary>
		public bool ShowsRelations { get; private set; } = false;
		#endregion Public Properties
		/// <summary>
		/// A null new value leaves the current display untouched. Otherwise ResetControl first
		/// wipes texts, tags and handlers left by the previous data, InitializeHeadings then fills
		/// in the new models, and the highlight is applied last on the freshly reset borders.
		/// </summary>
		private static void HeadingDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (d is not DetailsPageNavigationHeading detailsPageNavigationHeading)
					return;

				if (e.NewValue == null)
					return;

				detailsPageNavigationHeading.ResetControl();
				detailsPageNavigationHeading.SetTicketHeadingVisibility();
				detailsPageNavigationHeading.InitializeHeadings();
				detailsPageNavigationHeading.UpdateHeaderHighlights();
			}
			catch { }
		}


		public List<cHeadingDataModel> HeadingData
		{
			get => (List<cHeadingDataModel>)this.GetValue(HeadingDataProperty);
			set => this.SetValue(HeadingDataProperty, value);
		}

		public bool HasDirectConnection
		{
			get => (bool)this.GetValue(HasDirectConnectionProperty);
			set => this.SetValue(HasDirectConnectionProperty, value);
		}

		private static void DirectConnectionStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not DetailsPageNavigationHeading detailsPageNavigationHeading)
				return;

			detailsPageNavigationHeading.UpdateDirectConnectionIcon();
		}

		#region Private Fields
		/// <summary>
		/// Placeholder models for the three stacks. ResetControl puts their information classes and
		/// the models themselves into element tags until InitializeHeadings replaces them.
		/// </summary>
		private readonly cHeadingDataModel userDataEmpty = new() { IsOnline = false, InformationClass = enumFasdInformationClass.Email, HeadingText = "User auswählen" };
		private readonly cHeadingDataModel computerDataEmpty = new() { IsOnline = false, InformationClass = enumFasdInformationClass.ComputerName, HeadingText = cMultiLanguageSupport.GetItem("Header.Select.Computer") };
		private readonly cHeadingDataModel ticketDataEmpty = new() { IsOnline = false, InformationClass = enumFasdInformationClass.TicketNo, HeadingText = cMultiLanguageSupport.GetItem("Header.Select.Ticket") };
		private cDataProviderBase dataProvider;
		/// <summary>
		/// Filled in OnInitialized with the three highlight borders, so UpdateHeaderHighlights can
		/// clear them all before picking one.
		/// </summary>
		private List<Border> highlightBorders;
		#endregion Private Fields


		#region Private Methods

		/// <summary>
		/// ResetControl runs once here to put every element into its empty state before any
		/// HeadingData arrives.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			try
			{
				base.OnInitialized(e);
				this.ResetControl();
				this.highlightBorders = new List<Border>()
				{
					this.UserStackHighlightBorder,
					this.ComputerStackHighlightBorder,
					this.TicketStackHighlightBorder
				};
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Returns every element to its placeholder state. Texts, colours, styles, tooltips and
		/// visibilities fall back through ClearValue to their XAML or style values, and edit mode
		/// and the selectors are reset too.
		/// </summary>
		private void ResetControl()
		{
			try
			{
				//Reset Values
				this.UserTextBlock.Text = string.Empty;
				this.ComputerTextBlock.Text = cMultiLanguageSupport.GetItem("Header.Select.Computer");
				this.TicketTextBlock.Text = cMultiLanguageSupport.GetItem("Header.Select.Ticket");

				this.UserIcon.ClearValue(AdaptableIcon.PrimaryIconColorProperty);
				this.ComputerIcon.ClearValue(AdaptableIcon.PrimaryIconColorProperty);
				this.TicketIcon.ClearValue(AdaptableIcon.PrimaryIconColorProperty);

				this.UserIcon.Tag = this.userDataEmpty.InformationClass;
				this.ComputerIcon.Tag = this.computerDataEmpty.InformationClass;
				this.TicketIcon.Tag = this.ticketDataEmpty.InformationClass;

				this.UserTextBlock.Tag = this.userDataEmpty.InformationClass;
				this.ComputerTextBlock.Tag = this.computerDataEmpty.InformationClass;
				this.TicketTextBlock.Tag = this.ticketDataEmpty.InformationClass;

				this.UserTextBlock.ClearValue(StyleProperty);
				this.ComputerTextBlock.ClearValue(StyleProperty);
				this.TicketTextBlock.ClearValue(StyleProperty);

				// Swap icons and borders get the empty model as Tag, which is not a cSwapCaseInfo,
				// so SwapIcon_Click ignores them until InitializeHeadings sets real swap info.
				this.ComputerSwapIcon.Tag = this.computerDataEmpty;
				this.TicketSwapIcon.Tag = this.ticketDataEmpty;
				this.ComputerStackHighlightBorder.Tag = this.computerDataEmpty;
				this.TicketStackHighlightBorder.Tag = this.ticketDataEmpty;

				this.ComputerSwapIcon.Style = (System.Windows.Style)this.FindResource("SwapIconStyle");
				this.TicketSwapIcon.Style = (System.Windows.Style)this.FindResource("SwapIconStyle");

				this.ComputerSwapIcon.ClearValue(ToolTipProperty);
				this.TicketSwapIcon.ClearValue(ToolTipProperty);

				this.SaveTicketIcon.Visibility = Visibility.Collapsed;
				this.UndoTicketIcon.Visibility = Visibility.Collapsed;

				this.UserCopyIcon.ClearValue(VisibilityProperty);
				this.ComputerCopyIcon.ClearValue(VisibilityProperty);
				this.TicketCopyIcon.ClearValue(VisibilityProperty);

				// Removes the click and touch handlers InitializeHeadings may attach to the
				// borders, so a new HeadingData starts with none attached.
				this.ComputerStackHighlightBorder.MouseLeftButtonUp -= this.SwapIcon_MouseLeftButtonUp;
				this.ComputerStackHighlightBorder.TouchDown -= this.SwapIcon_TouchDown;

				this.TicketStackHighlightBorder.MouseLeftButtonUp -= this.SwapIcon_MouseLeftButtonUp;
				this.TicketStackHighlightBorder.TouchDown -= this.SwapIcon_TouchDown;

				this.UserStackHighlightBorder.ClearValue(OpacityProperty);
				this.ComputerStackHighlightBorder.ClearValue(OpacityProperty);
				this.TicketStackHighlightBorder.ClearValue(OpacityProperty);

				this.SetEditMode(false);

				this.ResetSelectors();
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// Clearing both menu lists empties any open relations menu. SwapIcon_Click calls this
		/// before opening a new one, so only one selector holds data.
		/// </summary>
		public void ResetSelectors()
		{
			try
			{
				this.ShowsRelations = false;
				this.ComputerSelector.MenuDataList = null;
				this.TicketSelector.MenuDataList = null;
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// Marks a swap icon as unavailable by switching it to the base swap style and showing the
		/// given not-found tooltip.
		/// </summary>
		private void DisableElement(FrameworkElement element, string toolTip)
		{
			try
			{
				element.Style = (System.Windows.Style)this.FindResource("SwapIconStyleBase");
				element.ToolTip = toolTip;
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// Binds each heading model to its stack's elements by information class; any other class
		/// leaves every element null and changes nothing. hasHeadingData is false while the text
		/// still equals a localized placeholder such as the select-computer text. That hides the
		/// copy icon and can make the whole border open the selector.
		/// </summary>
		private void InitializeHeadings()
		{
			try
			{
				foreach (var headingData in this.HeadingData)
				{
					var hasHeadingData = true;
					AdaptableIcon icon = null;
					TextBlock text = null;
					FrameworkElement stack = null;
					AdaptableIcon swapIcon = null;
					AdaptableIcon copyIcon = null;
					string notFoundToolTip = null;

					switch (headingData.InformationClass)
					{
						case enumFasdInformationClass.ComputerName:
							icon = this.ComputerIcon;
							swapIcon = this.ComputerSwapIcon;
							text = this.ComputerTextBlock;
							copyIcon = this.ComputerCopyIcon;
							stack = this.ComputerStackHighlightBorder;
							hasHeadingData = headingData.HeadingText != cMultiLanguageSupport.GetItem("Header.Select.Computer");
							notFoundToolTip = cMultiLanguageSupport.GetItem("Header.NotFound.Computers");
							if (!hasHeadingData)
							{
								this.ComputerCopyIcon.Visibility = Visibility.Hidden;
								this.ComputerStackHighlightBorder.MouseLeftButtonUp += this.SwapIcon_MouseLeftButtonUp;
								this.ComputerStackHighlightBorder.TouchDown += this.SwapIcon_TouchDown;
							}
							break;
						case enumFasdInformationClass.Email:
							icon = this.UserIcon;
							text = this.UserTextBlock;
							copyIcon = this.UserCopyIcon;
							hasHeadingData = headingData.HeadingText != cMultiLanguageSupport.GetItem("Header.Select.User");
							if (!hasHeadingData)
							{
								this.UserCopyIcon.Visibility = Visibility.Hidden;
							}
							break;
						case enumFasdInformationClass.TicketNo:
							text = this.TicketTextBlock;
							swapIcon = this.TicketSwapIcon;
							if (headingData.IsOnline)
								this.TicketIcon.SelectedMaterialIcon = MaterialIconType.router;
							else
								this.TicketIcon.SelectedMaterialIcon = MaterialIconType.router_off;
							copyIcon = this.TicketCopyIcon;
							stack = this.TicketStackHighlightBorder;
							// For tickets, both the select text and the create text count as
							// having no data.
							hasHeadingData = headingData.HeadingText != cMultiLanguageSupport.GetItem("Header.Select.Ticket") && headingData.HeadingText != cMultiLanguageSupport.GetItem("Header.Create.Ticket");
							notFoundToolTip = cMultiLanguageSupport.GetItem("Header.NotFound.Tickets");

							if (!hasHeadingData)
							{
								this.TicketCopyIcon.Visibility = Visibility.Collapsed;
								this.EditTicketIcon.Visibility = Visibility.Collapsed;
							}

							// With no stored ticket relations, the model's HeadingText inside the
							// HeadingData list is overwritten with the create-ticket text.
							// hasHeadingData was computed above, so it still reflects the incoming
							// text.
							List<cF4sdApiSearchResultRelation> ticketRel = null;
							if (this.DataProvider?.StoredRelations?.TryGetValue(headingData.InformationClass, out ticketRel) != true
								|| ticketRel == null || ticketRel.Count <= 0)
								headingData.HeadingText = cMultiLanguageSupport.GetItem("Header.Create.Ticket");

							break;
					}

					// The ticket case never sets icon, so the green colour and tooltips apply only
					// to user and computer; the ticket shows its state through the router glyph.
					// Offline icons keep the default colour that ResetControl restored.
					if (icon != null)
					{
						if (headingData.IsOnline)
						{
							icon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, "Color.Green");
							icon.ToolTip = cMultiLanguageSupport.GetItem("Header.IsOnline");
						}
						else
						{
							icon.ToolTip = cMultiLanguageSupport.GetItem("Header.IsOffline");
						}
					}

					// Blank or whitespace text keeps the placeholder text set by ResetControl.
					if (text != null && !string.IsNullOrWhiteSpace(headingData.HeadingText))
						text.Text = headingData.HeadingText;

					if (stack != null)
					{
						// The border carries its stack's class plus the whole HeadingData list, so
						// a border click can open the same relations menu as its swap icon.
						stack.Tag = new cSwapCaseInfo
						{
							SelectedCaseInformationClass = headingData.InformationClass,
							HeadingDatas = this.HeadingData,
						};
					}

					if (copyIcon != null)
					{
						// This Tag is the exact text CopyIcon_Click puts on the clipboard.
						copyIcon.Tag = headingData.HeadingText;
						if (!hasHeadingData)
						{
							copyIcon.Visibility = Visibility.Collapsed;
						}
					}

					if (swapIcon != null)
					{
						// When no relations are stored for this class, the swap icon is disabled,
						// the stack is dimmed to 0.7 opacity and its border clicks are removed.
						// text and stack are non-null here because only the computer and ticket
						// cases set a swap icon, and both also set text and stack.
						swapIcon.Tag = new cSwapCaseInfo
						{
							SelectedCaseInformationClass = headingData.InformationClass,
							HeadingDatas = this.HeadingData,
						};

						//Disable icon if no relations found
						if (this.DataProvider?.StoredRelations == null ||
							this.DataProvider.StoredRelations.TryGetValue(headingData.InformationClass, out var rel) != true ||
							rel == null || rel.Count == 0)
						{
							DisableElement(swapIcon, notFoundToolTip);

							//Reset Style
							text.SetResourceReference(StyleProperty, "DetailsPage.TitleSection.Header.Base");
							stack.Opacity = 0.7;

							stack.MouseLeftButtonUp -= this.SwapIcon_MouseLeftButtonUp;
							stack.TouchDown -= this.SwapIcon_TouchDown;
						}
						else if (!hasHeadingData)
						{
							// When relations exist but only placeholder text is shown, the whole
							// border becomes clickable to pick a computer or ticket.
							stack.MouseLeftButtonUp -= this.SwapIcon_MouseLeftButtonUp;
							stack.TouchDown -= this.SwapIcon_TouchDown;
							stack.MouseLeftButtonUp += this.SwapIcon_MouseLeftButtonUp;
							stack.TouchDown += this.SwapIcon_TouchDown;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// With a direct connection, the computer icon shows the connect glyph at 35 by 35.
		/// Otherwise the default glyph returns and the size falls back to its style or XAML value.
		/// </summary>
		private void UpdateDirectConnectionIcon()
		{
			try
			{
				if (this.HasDirectConnection)
				{
					this.ComputerIcon.SelectedInternIcon = enumInternIcons.Monitor_Connect;
					this.ComputerIcon.IconHeight = 35;
					this.ComputerIcon.IconWidth = 35;
				}
				else
				{
					this.ComputerIcon.SelectedInternIcon = enumInternIcons.MonitorDefault;
					this.ComputerIcon.ClearValue(AdaptableIcon.IconHeightProperty);
					this.ComputerIcon.ClearValue(AdaptableIcon.IconWidthProperty);
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// When ticket editing is off in the cockpit configuration, all three icons stay collapsed
		/// whatever isActive is. When it is on, active mode shows save and undo and hides edit, and
		/// inactive mode does the reverse. ClearValue restores the XAML visibility rather than
		/// forcing Visible.
		/// </summary>
		public void SetEditMode(bool isActive)
		{
			try
			{
				if (cCockpitConfiguration.Instance?.ticketSupport?.EditTicket == true)
				{
					if (isActive)
					{
						this.EditTicketIcon.Visibility = Visibility.Collapsed;
						this.SaveTicketIcon.ClearValue(VisibilityProperty);
						this.UndoTicketIcon.ClearValue(VisibilityProperty);
					}
					else
					{
						this.EditTicketIcon.ClearValue(VisibilityProperty);
						this.SaveTicketIcon.Visibility = Visibility.Collapsed;
						this.UndoTicketIcon.Visibility = Visibility.Collapsed;
					}
				}
				else
				{
					this.EditTicketIcon.Visibility = Visibility.Collapsed;
					this.SaveTicketIcon.Visibility = Visibility.Collapsed;
					this.UndoTicketIcon.Visibility = Visibility.Collapsed;
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		/// <summary>
		/// Raised by heading icon clicks, with the clicked element as sender.
		/// </summary>
		public event EventHandler HeadingIconClickedEvent;

		/// <summary>
		/// In edit mode the agent is asked first, and only an explicit false answer cancels the
		/// click. Any other result ends edit mode before the event is raised.
		/// </summary>
		private void HeadingIcon_Click(object sender)
		{
			try
			{
				//Check if we have unsaved changes
				if (this.DataProvider.HealthCardDataHelper.IsInEditMode)
				{
					var result = CustomMessageBox.CustomMessageBox.Show("Do you want to save changes and continue?", "Open changes", enumHealthCardStateLevel.Warning, Window.GetWindow(this));
					if (result == false)
						return;

					this.DataProvider.HealthCardDataHelper.IsInEditMode = false;
				}

				this.HeadingIconClickedEvent.Invoke(sender, new EventArgs());
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		private void HeadingIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.HeadingIcon_Click(sender);
		}

		private void HeadingIcon_TouchDown(object sender, TouchEventArgs e)
		{
			this.HeadingIcon_Click(sender);
			e.Handled = true;
		}


		/// <summary>
		/// The clicked element's Tag must be a cSwapCaseInfo set by InitializeHeadings, so
		/// placeholder tags make the click a no-op. Open selectors are cleared and the computer or
		/// ticket selector is chosen as the menu location; other classes leave location null.
		/// </summary>
		private void SwapIcon_Click(object sender)
		{
			try
			{
				if (sender is not FrameworkElement frameworkElement)
					return;

				var info = frameworkElement.Tag as cSwapCaseInfo;
				if (info == null)
					return;

				UIElement location = null;
				//clear all selectors
				this.ResetSelectors();

				//set correct information
				switch (info.SelectedCaseInformationClass)
				{
					case enumFasdInformationClass.ComputerName:
						location = this.ComputerSelector;
						break;
					case enumFasdInformationClass.TicketNo:
						location = this.TicketSelector;
						break;
				}

				var action = new cShowRelations();
				this.ShowsRelations = true;
				// A routed click event goes out first so ancestors can react. The action then runs
				// through the dispatcher, and its task is discarded, so this method returns before
				// the menu finishes loading.
				this.RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent, sender) { UiAction = new cShowRelations() });
				_ = this.Dispatcher.Invoke(async () => await action.RunUiActionAsync(sender, location, false, this.DataProvider));
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		private void SwapIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.SwapIcon_Click(sender);
		}

		private void SwapIcon_TouchDown(object sender, TouchEventArgs e)
		{
			this.SwapIcon_Click(sender);
			e.Handled = true;
		}


		/// <summary>
		/// Copies the icon's Tag, the heading text set by InitializeHeadings, to the clipboard
		/// through Windows Forms, then awaits cUtility.ChangeIconToCheck with 500. A null Tag
		/// copies nothing.
		/// </summary>
		private async Task CopyIcon_Click(object sender)
		{
			try
			{
				if (sender is not AdaptableIcon adaptableIcon)
					return;

				if (adaptableIcon.Tag == null)
					return;

				System.Windows.Forms.Clipboard.SetText(adaptableIcon.Tag.ToString());
				await cUtility.ChangeIconToCheck(adaptableIcon, 500);
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}
		/// <summary>
		/// An async void handler cannot hand exceptions to its caller, so CopyIcon_Click catches
		/// and logs everything itself.
		/// </summary>
		private async void CopyIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			await this.CopyIcon_Click(sender);
		}

		private async void CopyIcon_TouchDown(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			await this.CopyIcon_Click(sender);
		}

		/// <summary>
		/// Enters edit mode only when ticket editing is enabled in the cockpit configuration;
		/// otherwise a click does nothing.
		/// </summary>
		private void EditTicketIcon_Click()
		{
			try
			{
				if (cCockpitConfiguration.Instance?.ticketSupport?.EditTicket == true)
				{
					this.dataProvider.HealthCardDataHelper.IsInEditMode = true;
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		private void EditTicketIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.EditTicketIcon_Click();
		}

		private void EditTicketIcon_TouchDown(object sender, TouchEventArgs e)
		{
			this.EditTicketIcon_Click();
			e.Handled = true;
		}

		/// <summary>
		/// Leaves edit mode at once, without asking.
		/// </summary>
		private void SaveTicketIcon_Click()
		{
			try
			{
				this.dataProvider.HealthCardDataHelper.IsInEditMode = false;
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		private void SaveTicketIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.SaveTicketIcon_Click();
		}

		private void SaveTicketIcon_TouchDown(object sender, TouchEventArgs e)
		{
			this.SaveTicketIcon_Click();
			e.Handled = true;
		}

		/// <summary>
		/// Asks before discarding, and only an explicit true answer leaves edit mode; any other
		/// result keeps the edits open.
		/// </summary>
		private void UndoTicketIcon_Click()
		{
			try
			{
				var result = CustomMessageBox.CustomMessageBox.Show("Do you really want to undo changes?\nAll changes will get lost.", "Undo changes", enumHealthCardStateLevel.Bad, Window.GetWindow(this), HasYesNoButtons: true);
				if (result == true)
				{
					this.dataProvider.HealthCardDataHelper.IsInEditMode = false;
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}
		private void UndoTicketIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.UndoTicketIcon_Click();
		}

		private void UndoTicketIcon_TouchDown(object sender, TouchEventArgs e)
		{
			this.UndoTicketIcon_Click();
			e.Handled = true;
		}

		#endregion Private Methods

	}
}
