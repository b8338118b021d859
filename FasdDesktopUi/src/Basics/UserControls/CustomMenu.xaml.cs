/*
 * Turns a list of cMenuDataBase entries into a vertical, scrollable stack of CustomMenuItem
 * controls and keeps one highlighted entry, so the menu can be driven by keyboard or mouse.
 * Setting MenuDataList rebuilds every item, hands each one the current Caller and rounds the outer
 * corners. When keyboard navigation is on, it also highlights the first entry. Hovering an item
 * moves the highlight to it, and SelectCurrentMenuItem fires the highlighted item's click, which
 * raises that item's UI action. Caller lives on the menu and is copied to every item whenever the
 * caller or the list changes.
 */
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for CustomMenu.xaml
    /// </summary>
    public partial class CustomMenu : UserControl
    {
        public object Caller
        {
            get { return GetValue(CallerProperty); }
            set { SetValue(CallerProperty, value); }
        }


        #region DependencyProperty

        public static readonly DependencyProperty CallerProperty =
            DependencyProperty.Register("Caller", typeof(object), typeof(CustomMenu), new PropertyMetadata(null, CallerObjectChanged));


        /// <summary>
        /// Only reaches items already in the stack; items built later get Caller from the list
        /// callback instead.
        /// </summary>
        private static void CallerObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomMenu menuObject = d as CustomMenu;
            if (menuObject == null) return;

            menuObject.UpdateCallerObjects();
        }


        private void UpdateCallerObjects()
        {
            try 
            {
                foreach (Object child in MainStackPanel.Children)
                {
                    CustomMenuItem customMenuItem = child as CustomMenuItem;
                    if (customMenuItem != null)
                    {
                        customMenuItem.Caller = Caller;
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }



        public List<cMenuDataBase> MenuDataList
        {
            get { return (List<cMenuDataBase>)GetValue(MenuDataListProperty); }
            set { SetValue(MenuDataListProperty, value);}
        }


        public static readonly DependencyProperty MenuDataListProperty =
            DependencyProperty.Register("MenuDataList", typeof(List<cMenuDataBase>), typeof(CustomMenu), new PropertyMetadata(new List<cMenuDataBase>(), MenuDataListChangedCallback));

        /// <summary>
        /// Order matters: items must exist before Caller is copied and corners are rounded.
        /// ClearControl also resets the index to -1, so setting it to 0 afterwards is a real change
        /// and the highlight callback runs even if the index was already 0.
        /// </summary>
        private static void MenuDataListChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomMenu menuWindow = d as CustomMenu;
            if (menuWindow == null) return;

            menuWindow.ClearControl();
            menuWindow.AddCustomMenuItems();
            menuWindow.UpdateCallerObjects();
            menuWindow.UpdateCornerRadius();

            if (menuWindow.IsKeyboardNavigatable)
            {
                menuWindow.IndexOfSelectedMenuItem = 0;
            }
        }




        /// <summary>
        /// Index into MainStackPanel.Children of the highlighted entry; -1 means no entry is
        /// highlighted.
        /// </summary>
        public int IndexOfSelectedMenuItem
        {
            get { return (int)GetValue(IndexOfSelectedMenuItemProperty); }
            set { SetValue(IndexOfSelectedMenuItemProperty, value); }
        }


        public static readonly DependencyProperty IndexOfSelectedMenuItemProperty =
            DependencyProperty.Register("IndexOfSelectedMenuItem", typeof(int), typeof(CustomMenu), new PropertyMetadata(-1, IndexOfSelectedMenuItemChanged));


        /// <summary>
        /// Restyles every item: all get the plain Menu.MainCategory style and only the child at the
        /// new index gets the hover style, so at most one item looks highlighted, and none for -1.
        /// Example: moving from 2 to 3 resets item 2 and highlights item 3. Nothing is restyled
        /// while keyboard navigation is off.
        /// </summary>
        private static void IndexOfSelectedMenuItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomMenu menuObject = d as CustomMenu;
            if ((menuObject == null) || !(e.NewValue is int)) return;

            int index = (int)e.NewValue;

            if (!menuObject.IsKeyboardNavigatable) return;

            foreach (CustomMenuItem child in menuObject.MainStackPanel.Children)
            {
                child.MenuItemBorder.SetResourceReference(FrameworkElement.StyleProperty, "Menu.MainCategory");

                if (((index >= 0) && (index <= menuObject.MainStackPanel.Children.Count))
                    && menuObject.MainStackPanel.Children.IndexOf(child) == index)
                {
                    child.MenuItemBorder.SetResourceReference(FrameworkElement.StyleProperty, "Menu.MainCategory.Hover");
                }
            }
        }




        /// <summary>
        /// When false, the index still changes on hover but items are not restyled and no first
        /// entry is preselected.
        /// </summary>
        public bool IsKeyboardNavigatable
        {
            get { return (bool)GetValue(IsKeyboardNavigatableProperty); }
            set { SetValue(IsKeyboardNavigatableProperty, value); }
        }


        public static readonly DependencyProperty IsKeyboardNavigatableProperty =
            DependencyProperty.Register("IsKeyboardNavigatable", typeof(bool), typeof(CustomMenu), new PropertyMetadata(false));

        #endregion


        public CustomMenu()
        {
            InitializeComponent();
        }


        /// <summary>
        /// With drawWithBorder true, the scroll viewer is wrapped in a padded, rounded border; the
        /// parameterless constructor never does this.
        /// </summary>
        public CustomMenu(bool drawWithBorder = false)
        {
            InitializeComponent();

            if (drawWithBorder)
            {
                DrawControlWithBorder();
            }
        }


        private void DrawControlWithBorder()
        {
            Border borderObject = new Border()
            {
                Padding = new Thickness(10),
                CornerRadius = new CornerRadius(10)
            };
            // Set as a resource reference, so the background follows later changes to that
            // resource.
            borderObject.SetResourceReference(Control.BackgroundProperty, "BackgroundColor.Menu.Categories");

            ScrollViewer mainScrollViewer = MainScrollViewer;

            // The scroll viewer must leave the grid before it becomes the border's child, because
            // a WPF element can have only one logical parent.
            MainGrid.Children.Remove(MainScrollViewer);
            MainGrid.Children.Add(borderObject);

            borderObject.Child = mainScrollViewer;
        }


        private void ClearControl()
        {
            MainStackPanel.Children.Clear();

            IndexOfSelectedMenuItem = -1;
        }


        /// <summary>
        /// A null list leaves the menu empty. Each item gets a MouseEnter handler, so hovering
        /// moves the keyboard highlight to it.
        /// </summary>
        private void AddCustomMenuItems()
        {
            if (MenuDataList == null) return;

            foreach (cMenuDataBase menuData in MenuDataList)
            {
                CustomMenuItem customMenuItem = new CustomMenuItem()
                {
                    MenuData = menuData
                };
                customMenuItem.MouseEnter += MenuItem_MouseEnter;

                MainStackPanel.Children.Add(customMenuItem);
            }
        }


        private void MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            CustomMenuItem menuItem = sender as CustomMenuItem;
            if (menuItem == null) return;

            IndexOfSelectedMenuItem = MainStackPanel.Children.IndexOf(menuItem);
        }


        /// <summary>
        /// CornerRadius is a struct, so it is copied, changed and assigned back. With a single
        /// item, first and last are the same item, and it ends with all four corners at 10.
        /// </summary>
        private void UpdateCornerRadius()
        {
            if (MainStackPanel.Children.Count <= 0) return;

            CustomMenuItem menuItemFirst = MainStackPanel.Children[0] as CustomMenuItem;
            if (menuItemFirst != null)
            {
                CornerRadius cornerRadius = menuItemFirst.MenuItemBorder.CornerRadius;
                cornerRadius.TopLeft = 10;
                cornerRadius.TopRight = 10;
                menuItemFirst.MenuItemBorder.CornerRadius = cornerRadius;
            }

            CustomMenuItem menuItemLast = MainStackPanel.Children[MainStackPanel.Children.Count - 1] as CustomMenuItem;
            if (menuItemLast != null)
            {
                CornerRadius cornerRadius = menuItemLast.MenuItemBorder.CornerRadius;
                cornerRadius.BottomLeft = 10;
                cornerRadius.BottomRight = 10;
                menuItemLast.MenuItemBorder.CornerRadius = cornerRadius;
            }
        }


        /// <summary>
        /// Acts like a click on the highlighted item; an index of -1 or one past the end does
        /// nothing, and any exception is logged.
        /// </summary>
        public void SelectCurrentMenuItem()
        {
            try 
            {

                if (IndexOfSelectedMenuItem >= 0 && IndexOfSelectedMenuItem < MainStackPanel.Children.Count
                    && MainStackPanel.Children[IndexOfSelectedMenuItem] != null)
                {
                    if (MainStackPanel.Children.Count > 0 && MainStackPanel.Children[IndexOfSelectedMenuItem] is CustomMenuItem)
                    {
                        CustomMenuItem customMenuItem = MainStackPanel.Children[IndexOfSelectedMenuItem] as CustomMenuItem;
                        if (customMenuItem != null)
                        {
                            customMenuItem.MenuItemBorder_Click();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }
    }
}
