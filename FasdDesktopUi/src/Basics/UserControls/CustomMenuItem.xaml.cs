/*
 * Renders one menu entry from its cMenuDataBase: the MenuData callback picks the icon, applies the
 * action's enabled or disabled look, then fills the extra columns according to the data's concrete
 * type. Container entries show a sub-menu count and loading entries show LoadingIcon. Search
 * relations show either a ticket summary and status, or a last-used text with a usage bar; other
 * entries show an optional second text line. A left click, a touch or a call from the owning menu
 * raises the routed UiActionClickedEvent, carrying the action and Caller. Hovering starts a ticker
 * animation on the text lines, and leaving stops it.
 */
using FasdDesktopUi.Basics.Models;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for CustomMenuItem.xaml
    /// </summary>
    public partial class CustomMenuItem : UserControl
    {
        public cMenuDataBase MenuData
        {
            get { return (cMenuDataBase)GetValue(MenuDataProperty); }
            set { SetValue(MenuDataProperty, value); }
        }

        /// <summary>
        /// Sent along with the action on click; when null, the item itself is sent as the caller.
        /// </summary>
        public object Caller
        {
            get { return GetValue(CallerProperty); }
            set { SetValue(CallerProperty, value); }
        }



        #region DependencyProperty

        public static readonly DependencyProperty MenuDataProperty =
             DependencyProperty.Register("MenuData", typeof(cMenuDataBase), typeof(CustomMenuItem), new PropertyMetadata(new cMenuDataBase(), MenuDataChanged));

        public static readonly DependencyProperty CallerProperty =
            DependencyProperty.Register("Caller", typeof(object), typeof(CustomMenuItem), new PropertyMetadata(null));


        private static void MenuDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomMenuItem menuItem = d as CustomMenuItem;
            if (menuItem == null) return;

            cMenuDataBase menuData = e.NewValue as cMenuDataBase;

            // MenuIcon is a string parsed into the icon enum of the chosen library; a name that
            // does not parse leaves the icon unchanged.
            switch (menuData.MenuIconType)
            {
                case LORDALIX.FASD.Base.enumIconType.AdaptableIcon:
                    DormeTra.Enums.enumInternIcons internalIcon;
                    if (Enum.TryParse(menuData.MenuIcon, out internalIcon))
                    {
                        menuItem.MenuItemIcon.SelectedInternIcon = internalIcon;
                    }
                    break;
                case LORDALIX.FASD.Base.enumIconType.MaterialIcon:
                    MaterialIcons.MaterialIconType materialIcon;
                    if (Enum.TryParse(menuData.MenuIcon, out materialIcon))
                    {
                        menuItem.MenuItemIcon.SelectedMaterialIcon = materialIcon;
                    }
                    break;
                case LORDALIX.FASD.Base.enumIconType.None:
                default:
                    break;
            }

            // With no action, or a hidden one, the item keeps its default look and its click and
            // touch handlers.
            switch (menuData.UiAction?.Display)
            {
                case FasdDesktopUi.Basics.Enums.enumActionDisplayType.hidden:
                case null:
                    break;
                // Disabled items are dimmed to half opacity, lose their hover style and show
                // AlternativeDescription as a tooltip, falling back to Description when that is
                // blank. The mouse and touch handlers are detached, so clicking or touching does
                // nothing.
                case FasdDesktopUi.Basics.Enums.enumActionDisplayType.disabled:
                    menuItem.MenuItemContent.SetValue(OpacityProperty, 0.5);
                    menuItem.MenuItemBorder.SetResourceReference(StyleProperty, "Menu.MainCategory.NoHover");
                    menuItem.MenuItemBorder.SetValue(ToolTipProperty, string.IsNullOrWhiteSpace(menuData.UiAction.AlternativeDescription)
                        ? menuData.UiAction.Description
                        : menuData.UiAction.AlternativeDescription);
                    try { menuItem.MenuItemBorder.MouseLeftButtonUp -= menuItem.MenuItemBorder_MouseLeftButtonUp; } catch { }
                    try { menuItem.MenuItemBorder.TouchDown -= menuItem.MenuItemBorder_TouchDown; } catch { }
                    break;
                case FasdDesktopUi.Basics.Enums.enumActionDisplayType.enabled:
                    menuItem.MenuItemContent.ClearValue(OpacityProperty);
                    menuItem.MenuItemBorder.ClearValue(IsHitTestVisibleProperty);
                    menuItem.MenuItemBorder.SetResourceReference(StyleProperty, "Menu.MainCategory");
                    menuItem.MenuItemBorder.ClearValue(ToolTipProperty);
                    menuItem.MenuItemBorder.MouseLeftButtonUp -= menuItem.MenuItemBorder_MouseLeftButtonUp;
                    menuItem.MenuItemBorder.MouseLeftButtonUp += menuItem.MenuItemBorder_MouseLeftButtonUp;
                    menuItem.MenuItemBorder.TouchDown -= menuItem.MenuItemBorder_TouchDown;
                    menuItem.MenuItemBorder.TouchDown += menuItem.MenuItemBorder_TouchDown;
                    break;
            }

            menuItem.DrawEnhancedMenuInformation(menuData);
        }

        #endregion


        public CustomMenuItem()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Only one branch runs, chosen by the runtime type of the data. The early returns inside
        /// leave the remaining parts collapsed as the XAML declares them.
        /// </summary>
        private void DrawEnhancedMenuInformation(cMenuDataBase menuData)
        {
            try 
            {
                SubMenuCounterBorder.Visibility = Visibility.Collapsed;
                SearchRelationGrid.Visibility = Visibility.Collapsed;
                LoadingIcon.Visibility = Visibility.Collapsed;
                CustomTextBlockBorderBottom.Visibility = Visibility.Collapsed;
                CustomTextBlockBottom.Text = string.Empty;

                if (menuData is cMenuDataContainer)
                {
                    SubMenuCounterBorder.Visibility = Visibility.Visible;

                    SubMenuCounterTextBlock.Text = (menuData as cMenuDataContainer).SubMenuData.Count.ToString();
                }
                else if (menuData is cMenuDataSearchRelation)
                {
                    LORDALIX.FASD.Base.cF4sdApiSearchResultRelation relation = (menuData as cMenuDataSearchRelation).Data as LORDALIX.FASD.Base.cF4sdApiSearchResultRelation;
                    if (relation == null) return;

                    // A matching relation shows a check in LoadingIcon, and clearing its locally
                    // set Style lets the style come from elsewhere again.
                    if ((menuData as cMenuDataSearchRelation).IsMatchingRelation)
                    {
                        LoadingIcon.SelectedMaterialIcon = MaterialIcons.MaterialIconType.check;
                        LoadingIcon.ClearValue(FrameworkElement.StyleProperty);
                        LoadingIcon.Visibility = Visibility.Visible;
                    }

                    // ITSM relations carry their text in Infos: Summary becomes the second line,
                    // and StatusId, parsed case-insensitively, swaps the main icon. An open ticket
                    // keeps its icon, started, awaiting or on-hold tickets get local_florist, and
                    // closed ones get checkmark.
                    if (relation.Type == LORDALIX.FASD.Base.enumF4sdSearchResultClass.ITSM)
                    {
                        if (relation.Infos == null) return;

                        string summary;
                        if (relation.Infos.TryGetValue("Summary", out summary))
                        {
                            CustomTextBlockBottom.Text = summary;
                            CustomTextBlockBorderBottom.Visibility = Visibility.Visible;
                        }

                        string statusIdString;
                        if (relation.Infos.TryGetValue("StatusId", out statusIdString))
                        {
                            LORDALIX.FASD.Base.enumTicketStatus statusId;
                            Enum.TryParse(statusIdString, true, out statusId);
                            switch (statusId)
                            {
                                case LORDALIX.FASD.Base.enumTicketStatus.TicketOpen:
                                    break;
                                case LORDALIX.FASD.Base.enumTicketStatus.ProcessingStarted:
                                case LORDALIX.FASD.Base.enumTicketStatus.AwaitingResponse:
                                case LORDALIX.FASD.Base.enumTicketStatus.OnHold:
                                    MenuItemIcon.SelectedMaterialIcon = MaterialIcons.MaterialIconType.local_florist;
                                    break;
                                case LORDALIX.FASD.Base.enumTicketStatus.TicketClosed:
                                    MenuItemIcon.SelectedMaterialIcon = MaterialIcons.MaterialIconType.checkmark;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        SearchRelationGrid.Visibility = Visibility.Visible;
                        TimeSpan timeSpan = DateTime.UtcNow - (menuData as cMenuDataSearchRelation).LastUsed;

                        string lessThanText = null;

                        Converter.LanguageDefinitionsConverter converter = new Converter.LanguageDefinitionsConverter();
                        // The unit is chosen from whole hours, but the shown number rounds up. For
                        // 30 h, floor 30 > 24 gives days with ceil(1.25) = 2; for 24.5 h, floor 24
                        // gives hours with 25; for 40 min, floor 0 gives minutes with 40. The
                        // number is passed to LanguageDefinitionsConverter with one key per unit.
                        if (Math.Floor(timeSpan.TotalHours) > 24)
                        {
                            lessThanText = converter.Convert(Math.Ceiling(timeSpan.TotalDays), null, "Searchbar.LessThan.Days", null) as string;
                        }
                        else if (Math.Floor(timeSpan.TotalHours) >= 1)
                        {
                            lessThanText = converter.Convert(Math.Ceiling(timeSpan.TotalHours), null, "Searchbar.LessThan.Hours", null) as string;
                        }
                        else
                        {
                            lessThanText = converter.Convert(Math.Ceiling(timeSpan.TotalMinutes), null, "Searchbar.LessThan.Min", null) as string;
                        }

                        LessThanTextBlock.Text = lessThanText;

                        // Scales the bar from its XAML width of 40 by UsingLevel, with 10 percent
                        // as the floor: a level of 0.5 gives 20, and a level of 0.02 gives 4
                        // rather than 0.8.
                        ActivityIndicator.Width = Math.Max(40 * relation.UsingLevel, 40 * 0.1);
                    }
                }
                else if(menuData is cMenuDataLoading)
                {
                    LoadingIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    // A blank SubMenuText leaves the second line collapsed.
                    if (string.IsNullOrWhiteSpace(menuData.SubMenuText)) return;

                    CustomTextBlockBottom.Text = menuData.SubMenuText;
                    CustomTextBlockBorderBottom.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }


        /// <summary>
        /// Public so the owning menu can trigger it from the keyboard; with no UiAction, nothing is
        /// raised. The event is raised as a routed event from this control, so ancestors registered
        /// for it can handle it.
        /// </summary>
        public void MenuItemBorder_Click()
        {
            if (MenuData.UiAction == null) return;

            RaiseEvent(new UiActions.UiActionEventArgs(UiActions.cUiActionBase.UiActionClickedEvent, this)
            {
                UiAction = MenuData.UiAction,
                Caller = Caller ?? this
            });
        }


        private void MenuItemBorder_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MenuItemBorder_Click();
        }


        private void MenuItemBorder_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            MenuItemBorder_Click();
            e.Handled = true;
        }


        /// <summary>
        /// The second line is animated only when it has text, since otherwise it stays collapsed.
        /// </summary>
        private void MenuItemBorder_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            cUtility.SetTickerTextAnimation(CustomTextBlock, CustomTextBlockBorder);
            if(!string.IsNullOrWhiteSpace(CustomTextBlockBottom.Text))
                cUtility.SetTickerTextAnimation(CustomTextBlockBottom, CustomTextBlockBorderBottom);
        }


        /// <summary>
        /// Undoes the hover state: it restores ellipsis trimming, removes the margin animation by
        /// passing null, and clears any local width on both text borders so layout sizes them
        /// again.
        /// </summary>
        private void MenuItemBorder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CustomTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
            CustomTextBlock.BeginAnimation(MarginProperty, null);
            CustomTextBlockBorder.ClearValue(WidthProperty);
            CustomTextBlockBorderBottom.ClearValue(WidthProperty);

            if(!string.IsNullOrWhiteSpace(CustomTextBlockBottom.Text))
            {
                CustomTextBlockBottom.TextTrimming = TextTrimming.CharacterEllipsis;
                CustomTextBlockBottom.BeginAnimation(MarginProperty, null);
            }
        }
    }
}
