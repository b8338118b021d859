/*
 * Builds a bar of pinned quick-action icons from MenuBarItemData and routes clicks on them and on
 * the fixed search, more and notepad buttons. Each time MenuBarItemData is replaced, the generated
 * icons are removed and rebuilt between the fixed children of MenuBarStackPanel, sorted by
 * IconPositionIndex, with an extra copy-template icon when a default template is configured.
 * Clicking an icon raises UiActionClickedEvent carrying the item's action, so an element further
 * up the tree executes it. SearchBarIsVisible is mirrored into the read-only PopUpIsVisible. The
 * search button leaves the current case window and shows the search page.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.UiActions;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using FasdDesktopUi.Pages.DetailsPage;
using FasdDesktopUi.Pages.SearchPage;
using FasdDesktopUi.Pages.SlimPage;
using DormeTra.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Basics.UserControls
{
	/// <summary>
	/// Interaction logic for MenuBar.xaml
	/// </summary>
	public partial class MenuBar : UserControl
	{

		#region Properties

		#region PopUpIsVisible

		/// <summary>
		/// Only this class holds the key, and it sets the value only from SearchBarIsVisible's
		/// change callback, so outside code can read or bind PopUpIsVisible but cannot set it.
		/// </summary>
		internal static readonly DependencyPropertyKey PopUpIsVisibleKey
			= DependencyProperty.RegisterReadOnly("PopUpIsVisible", typeof(bool), typeof(MenuBar),
				new PropertyMetadata(false));

		public static readonly DependencyProperty PopUpIsVisibleProperty
			= PopUpIsVisibleKey.DependencyProperty;

		public bool PopUpIsVisible
		{
			get
			{
				return (bool)GetValue(PopUpIsVisibleProperty);
			}
		}

		#endregion

		#region SearchBarIsVisible

		public static readonly DependencyProperty SearchBarIsVisibleProperty =
			DependencyProperty.Register("SearchBarIsVisible", typeof(bool), typeof(MenuBar),
				new PropertyMetadata(false, new PropertyChangedCallback(SearchBarIsVisibleChangedCallback)));

		private static void SearchBarIsVisibleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is MenuBar menubar)
			{
				if (e.NewValue is bool searchbarVisibility)
				{
					menubar.SetValue(PopUpIsVisibleKey, searchbarVisibility);
				}
			}
		}

		public bool SearchBarIsVisible
		{
			get
			{
				return (bool)GetValue(SearchBarIsVisibleProperty);
			}
			set
			{
				SetValue(SearchBarIsVisibleProperty, value);
			}
		}

		#endregion

		#region MenuBarItemData

		/// <summary>
		/// Both styles are looked up once in SetStyles during initialization. Icons for disabled
		/// items get the no-hover variant.
		/// </summary>
		private Style menuPinnedIconStyle;
		private Style menuPinnedIconNoHoverStyle;

		/// <summary>
		/// The default list instance is shared by every MenuBar as its default value. Only
		/// assigning a different list fires the rebuild; adding to or removing from the current
		/// list does not.
		/// </summary>
		public static readonly DependencyProperty MenuBarItemDataProperty =
			DependencyProperty.Register("MenuBarItemData", typeof(List<cMenuDataBase>), typeof(MenuBar), new PropertyMetadata(new List<cMenuDataBase>(), new PropertyChangedCallback(MenuBarChangedCallBack)));

		public List<cMenuDataBase> MenuBarItemData { get { return (List<cMenuDataBase>)GetValue(MenuBarItemDataProperty); } set { SetValue(MenuBarItemDataProperty, value); } }

		private static void MenuBarChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is MenuBar menubar)
			{
				// Keeps the first two children and the last one, which are the fixed parts of the
				// bar, and removes everything inserted between them. For example, with 7 children
				// it removes indexes 2 to 5. The call needs at least three children.
				menubar.MenuBarStackPanel.Children.RemoveRange(2, menubar.MenuBarStackPanel.Children.Count - 3);
				menubar.SetUpMenuBar();
			}
		}

		private void SetUpMenuBar()
		{
			var CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);

			try
			{
				if (MenuBarItemData == null) return;
				// Each icon is inserted just before the last child, so the sorted order becomes
				// left-to-right order. For example, indexes 3, 1, 2 appear as 1, 2, 3.
				var listOfMenuItems = MenuBarItemData.OrderBy(x => x.IconPositionIndex).ToList();

				for (int i = 0; i < listOfMenuItems.Count; i++)
				{
					var NewIcon = new AdaptableIcon.AdaptableIcon
					{
						Style = menuPinnedIconStyle
					};
					switch (listOfMenuItems[i].MenuIconType)
					{
						case enumIconType.Intern:
							// MenuIcon must name a member of the matching enum. If parsing fails,
							// the icon keeps its default, and Custom icons get no icon assigned
							// here.
							if (Enum.TryParse(listOfMenuItems[i].MenuIcon, out enumInternIcons icon2))
								NewIcon.SelectedInternIcon = icon2;
							break;
						case enumIconType.Material:
							if (Enum.TryParse(listOfMenuItems[i].MenuIcon, out MaterialIcons.MaterialIconType icon3))
								NewIcon.SelectedMaterialIcon = icon3;
							break;
						case enumIconType.Custom:
						default:
							break;
					}
					NewIcon.Tag = listOfMenuItems[i];

					string Tooltip = listOfMenuItems[i].MenuText;

					// Any display state other than enabled, including a missing UiAction, counts
					// as disabled. Such an icon is dimmed to half opacity, shows
					// AlternativeDescription on a second tooltip line, loses the hover style and
					// gets no click handlers.
					if (listOfMenuItems[i].UiAction?.Display != enumActionDisplayType.enabled)
					{
						NewIcon.Opacity = 0.5;
						if (!string.IsNullOrEmpty(listOfMenuItems[i].UiAction?.AlternativeDescription))
						{
							Tooltip += "\n" + listOfMenuItems[i].UiAction?.AlternativeDescription;
						}
						NewIcon.Style = menuPinnedIconNoHoverStyle;
					}
					else
					{
						if (!string.IsNullOrEmpty(listOfMenuItems[i].UiAction?.Description))
						{
							Tooltip += "\n" + listOfMenuItems[i].UiAction?.Description;
						}
						NewIcon.MouseLeftButtonUp += MenuItem_MouseUp;
						NewIcon.TouchDown += MenuItem_TouchDown;
					}
					NewIcon.ToolTip = Tooltip;

					// Items with a negative IconPositionIndex are built but never added, so they
					// never appear in the bar.
					if (listOfMenuItems[i].IconPositionIndex >= 0)
					{
						MenuBarStackPanel.Children.Insert(MenuBarStackPanel.Children.Count - 1, NewIcon);
					}
				}

				// The copy icon is inserted at index 2, right after the two leading fixed
				// children, so it comes before all pinned items. Its Tag is a cMenuDataBase, so
				// MenuItem_Click handles it like any other item.
				if (cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.DefaultTemplate != null)
				{
					// add template copy button
					var cIcon = new AdaptableIcon.AdaptableIcon
					{
						Style = menuPinnedIconStyle,
						SelectedInternIcon = enumInternIcons.copyLarge,
						ToolTip = cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.DefaultTemplate.Descriptions.GetValue(null),
					};
					cIcon.Tag = new cMenuDataBase
					{
						IconPositionIndex = 2,
						MenuIcon = "menuBar_copy",
						MenuIconType = enumIconType.Intern,
						UiAction = new cUiCopyAction(cF4SDCockpitXmlConfig.Instance?.CopyTemplateConfig?.CopyTemplates.DefaultTemplate)
					};
					cIcon.MouseLeftButtonUp += MenuItem_MouseUp;
					cIcon.TouchDown += MenuItem_TouchDown;
					MenuBarStackPanel.Children.Insert(2, cIcon);
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, cLogManager.defaultLogLevel,"SetUpMenuBar", typeof(MenuBar).Name + ".xaml.cs");
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
		}

		private void SetStyles()
		{
			menuPinnedIconStyle = FindResource("Menu.MenuBar.PinnedIcon") as Style;
			menuPinnedIconNoHoverStyle = FindResource("Menu.MenuBar.PinnedIcon.Base") as Style;
		}

		/// <summary>
		/// Dispatcher.Invoke runs the change on the control's UI thread and blocks until it
		/// finishes, so other threads can call this.
		/// </summary>
		public void SetSlimPage()
		{
			Dispatcher.Invoke(new Action(() =>
			{
				NotepadButton.Visibility = Visibility.Collapsed;
			}));
		}

		#endregion MenuBarItemData

		#region Actions

		public Action SearchButtonClickedAction { get; set; }
		public Action MoreButtonClickedAction { get; set; }

		#endregion

		#endregion

		#region Constructors

		public MenuBar()
		{
			InitializeComponent();
		}

		#endregion

		#region Functions

		/// <summary>
		/// The styles must be found before SetUpMenuBar builds icons. Otherwise the icons get a
		/// null Style.
		/// </summary>
		private void UserControl_Initialized(object sender, EventArgs e)
		{
			SetStyles();

			SearchBarIsVisible = false;
		}

		/// <summary>
		/// Raises the action for a handler up the element tree instead of running it here. Senders
		/// without a cMenuDataBase Tag or without an action are ignored. For copy actions, the icon
		/// is afterwards passed to cUtility.ChangeIconToCheck with 500.
		/// </summary>
		private async Task MenuItem_Click(object sender)
		{
			var frameworkElement = sender as FrameworkElement;
			if (frameworkElement == null) return;

			var menuData = frameworkElement.Tag as cMenuDataBase;
			if (menuData == null) return;
			if (menuData.UiAction == null) return;

			RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent,this) { UiAction = menuData.UiAction });
			if (menuData.UiAction is cUiCopyAction) // show check icon if this is copy action
			{
				var adaptableIcon = frameworkElement as AdaptableIcon.AdaptableIcon;
				if (adaptableIcon != null) await cUtility.ChangeIconToCheck(adaptableIcon, 500);
			}
		}

		/// <summary>
		/// These are async void because WPF event handlers must return void. Exceptions from
		/// MenuItem_Click are not caught here.
		/// </summary>
		private async void MenuItem_TouchDown(object sender, TouchEventArgs e) { e.Handled = true; await MenuItem_Click(sender); }
		private async void MenuItem_MouseUp(object sender, MouseButtonEventArgs e) { await MenuItem_Click(sender); }

		/// <summary>
		/// Hides the search bar, which also clears PopUpIsVisible, then notifies listeners through
		/// the bubbling routed event and the direct callback.
		/// </summary>
		private void MoreButton_Click()
		{
			SearchBarIsVisible = false;

			// invoke also direct callback for show/hide
			RaiseMoreQuickActionsButtonWasClickedEvent();
			if (MoreButtonClickedAction != null) MoreButtonClickedAction();
		}

		private void MoreButton_MouseUp(object sender, MouseButtonEventArgs e) { MoreButton_Click(); }
		private void MoreButton_TouchDown(object sender, TouchEventArgs e) { MoreButton_Click(); e.Handled = true; }

		/// <summary>
		/// OpenCloseCaseDialogsAsync decides whether the current case may be left. Only when it
		/// returns true is the window marked as no longer holding an active case, closed, and the
		/// first open SearchPageView shown. If GetWindow returns null, Close throws and the
		/// exception is only logged.
		/// </summary>
		private async Task SearchButton_Click()
		{
			try
			{
				var detailsPageView = Window.GetWindow(this);

				if (await SearchPageView.OpenCloseCaseDialogsAsync(true, detailsPageView))
				{
					if (detailsPageView is DetailsPageView detailsView)
					{
						detailsView.isActiveCase = false;
					}
					else if (detailsPageView is SlimPageView slimPageView)
					{
						slimPageView.isActiveCase = false;
					}

					detailsPageView.Close();

					var searchPage = Application.Current.Windows.OfType<SearchPageView>().FirstOrDefault();

					if (searchPage != null) await searchPage.ShowSearchViewAsync();
				}
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}
		}

		private async void SearchButton_MouseUp(object sender, MouseButtonEventArgs e) { await SearchButton_Click(); }
		private async void SearchButton_TouchDown(object sender, TouchEventArgs e) { e.Handled = true; await SearchButton_Click(); }


		/// <summary>
		/// Bubble routing lets any ancestor of the bar handle the click with a single handler.
		/// </summary>
		public static readonly RoutedEvent MoreQuickActionsButtonWasClicked = EventManager.RegisterRoutedEvent(
			"MoreQuickActionsButtonWasClickedEventHandler", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MenuBar));

		public event RoutedEventHandler MoreQuickActionsButtonWasClickedEventHandler
		{
			add { AddHandler(MoreQuickActionsButtonWasClicked, value); }
			remove { RemoveHandler(MoreQuickActionsButtonWasClicked, value); }
		}

		private void RaiseMoreQuickActionsButtonWasClickedEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(MoreQuickActionsButtonWasClicked);
			RaiseEvent(newEventArgs);
		}

		private void NotepadButton_Click()
		{
			try
			{
				// While the notepad is docked and visible, the button does nothing. Otherwise it
				// raises a show-notepad action the same way a menu item raises its action.
				if (cFasdCockpitConfig.Instance.IsNotepadVisibleDocked) return;
				RaiseEvent(new UiActionEventArgs(cUiActionBase.UiActionClickedEvent, this) { UiAction = new cUiShowNotepadQuickAction() });
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex, LogLevels.Error);
			}
		}

		private void NotepadButton_TouchDown(object sender, TouchEventArgs e) { NotepadButton_Click(); e.Handled = true; }
		private void NotepadButton_MouseUp(object sender, MouseButtonEventArgs e) { NotepadButton_Click(); }

		/// <summary>
		/// Collapsed, rather than Hidden, removes the marker from layout when no notification is
		/// pending.
		/// </summary>
		public void ChangeNotepadNotificationVisibility(bool visible)
		{
			if (visible)
			{
				NotepadNotificationBorder.Visibility = Visibility.Visible;
			}
			else
			{
				NotepadNotificationBorder.Visibility = Visibility.Collapsed;
			}
		}

		#endregion Functions
	}
}
