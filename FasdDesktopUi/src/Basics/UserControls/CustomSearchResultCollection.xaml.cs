/*
 * The result list of the search window. It shows one CustomMenuItem for each group of search
 * results, or, once a result has more than one relation, one for each relation to choose from,
 * or a single loading entry with LoadingStatusText while nothing else is there to show. Result
 * entries start their own case load; relation entries continue the load (LoadAction) that asked
 * for the choice. The keyboard moves the highlight (IndexOfSelectedResultItem) and
 * SelectCurrentResultItem clicks the highlighted entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UiActions;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics.UserControls
{
    public partial class CustomSearchResultCollection : UserControl
    {
        private cFilteredResults searchResults;
        private Dictionary<string, List<cFasdApiSearchResultDefault>> searchRelations;
        private string loadingStatusText;
        private string headerText;
        private cUiActionBase loadAction;
        private int indexOfSelectedResultItem = -1;

        public cFilteredResults SearchResults
        {
            get { return searchResults; }
            set
            {
                searchResults = value;
                // New results replace the loading entry and a relation choice still on screen.
                if (value?.Results != null)
                {
                    loadingStatusText = null;
                    searchRelations = null;
                }
                DrawItems();
            }
        }

        /// <summary>
        /// The relations to choose from, keyed by their display text; null returns to the results.
        /// </summary>
        public Dictionary<string, List<cFasdApiSearchResultDefault>> SearchRelations
        {
            get { return searchRelations; }
            set
            {
                searchRelations = value;
                DrawItems();
            }
        }

        public string LoadingStatusText
        {
            get { return loadingStatusText; }
            set
            {
                loadingStatusText = value;
                DrawItems();
            }
        }

        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value;
                HeaderTextBlock.Text = value;
                HeaderTextBlock.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The case load that is continued by choosing one of the relations.
        /// </summary>
        public cUiActionBase LoadAction
        {
            get { return loadAction; }
            set
            {
                loadAction = value;
                foreach (var child in MainStackPanel.Children)
                {
                    if ((child as CustomMenuItem)?.MenuData is cMenuDataSearchRelation relationData && value != null)
                        relationData.UiAction = value;
                }
            }
        }

        /// <summary>
        /// Index into MainStackPanel.Children of the highlighted entry; -1 highlights none.
        /// </summary>
        public int IndexOfSelectedResultItem
        {
            get { return indexOfSelectedResultItem; }
            set
            {
                indexOfSelectedResultItem = value;
                UpdateHighlight();
            }
        }

        public CustomSearchResultCollection()
        {
            InitializeComponent();
        }

        private void DrawItems()
        {
            try
            {
                MainStackPanel.Children.Clear();

                if (SearchRelations != null)
                {
                    foreach (var relation in SearchRelations)
                    {
                        var menuData = new cMenuDataSearchRelation(relation.Value) { MenuText = relation.Key };
                        if (LoadAction != null)
                            menuData.UiAction = LoadAction;
                        AddItem(menuData);
                    }
                }
                else if (SearchResults?.Results != null)
                {
                    HeaderText = null;
                    foreach (var result in SearchResults.Results)
                        AddItem(new cMenuDataSearchResult(result.Value) { MenuText = result.Key });
                }
                else if (!string.IsNullOrEmpty(LoadingStatusText))
                {
                    AddItem(new cMenuDataLoading { MenuText = LoadingStatusText });
                }

                IndexOfSelectedResultItem = MainStackPanel.Children.Count > 0 ? 0 : -1;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void AddItem(cMenuDataBase menuData)
        {
            CustomMenuItem menuItem = new CustomMenuItem { MenuData = menuData };
            menuItem.MouseEnter += MenuItem_MouseEnter;
            MainStackPanel.Children.Add(menuItem);
        }

        private void MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is CustomMenuItem menuItem)
                IndexOfSelectedResultItem = MainStackPanel.Children.IndexOf(menuItem);
        }

        private void UpdateHighlight()
        {
            try
            {
                for (int i = 0; i < MainStackPanel.Children.Count; i++)
                {
                    if (MainStackPanel.Children[i] is CustomMenuItem menuItem)
                        menuItem.MenuItemBorder.SetResourceReference(FrameworkElement.StyleProperty, i == IndexOfSelectedResultItem ? "Menu.MainCategory.Hover" : "Menu.MainCategory");
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Clicks the highlighted entry; an index outside the list does nothing.
        /// </summary>
        public void SelectCurrentResultItem()
        {
            try
            {
                if (IndexOfSelectedResultItem < 0 || IndexOfSelectedResultItem >= MainStackPanel.Children.Count)
                    return;
                (MainStackPanel.Children[IndexOfSelectedResultItem] as CustomMenuItem)?.MenuItemBorder_Click();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }
}
