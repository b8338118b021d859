/*
 * A combo box over a paged server search. Typing into the search box or turning the page asks the
 * owner for one page through SearchDataChanged (search text, page, page size); the owner answers
 * by setting TotalItemCount and ItemData. A new search text starts again at the first page and
 * sets ResetFilter, which the owner passes on with its request. The items are pairs of display
 * text and value; SelectedItem holds the chosen pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FasdDesktopUi.Basics.Models;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics.UserControls
{
    public partial class ComboBoxPageable : UserControl, IFocusInvoker
    {
        private const int pageSize = 50;
        private int currentPage = 0;

        public int? ParentIndex { get; set; }

        public UIElement ParentElement { get; set; }

        /// <summary>
        /// Called with the request for a page; the owner fills TotalItemCount and ItemData.
        /// </summary>
        public EventHandler<cF4sdHealthSelectionDataRequest> SearchDataChanged { get; set; }

        /// <summary>
        /// True for the first request after the search text changed.
        /// </summary>
        public bool ResetFilter { get; private set; } = true;

        public static readonly DependencyProperty ItemDataProperty = DependencyProperty.Register(nameof(ItemData), typeof(ObservableCollection<KeyValuePair<string, object>>), typeof(ComboBoxPageable), new PropertyMetadata(null));

        public ObservableCollection<KeyValuePair<string, object>> ItemData
        {
            get { return (ObservableCollection<KeyValuePair<string, object>>)GetValue(ItemDataProperty); }
            set { SetValue(ItemDataProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(KeyValuePair<string, object>), typeof(ComboBoxPageable), new FrameworkPropertyMetadata(default(KeyValuePair<string, object>), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public KeyValuePair<string, object> SelectedItem
        {
            get { return (KeyValuePair<string, object>)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty TotalItemCountProperty = DependencyProperty.Register(nameof(TotalItemCount), typeof(int), typeof(ComboBoxPageable), new PropertyMetadata(0, (d, e) => (d as ComboBoxPageable)?.UpdatePageInfo()));

        public int TotalItemCount
        {
            get { return (int)GetValue(TotalItemCountProperty); }
            set { SetValue(TotalItemCountProperty, value); }
        }

        private int PageCount => Math.Max(1, (TotalItemCount + pageSize - 1) / pageSize);

        public ComboBoxPageable()
        {
            InitializeComponent();
            UpdatePageInfo();
        }

        /// <summary>
        /// The chosen pair, null when nothing is chosen.
        /// </summary>
        public KeyValuePair<string, object>? GetSelectedValue()
        {
            if (SelectedItem.Key == null && SelectedItem.Value == null)
                return null;
            return SelectedItem;
        }

        private void RequestPage()
        {
            try
            {
                UpdatePageInfo();
                SearchDataChanged?.Invoke(this, new cF4sdHealthSelectionDataRequest
                {
                    Search = SearchTextBox.Text,
                    Page = currentPage,
                    PageSize = pageSize,
                    ResetFilter = ResetFilter
                });
                ResetFilter = false;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void UpdatePageInfo()
        {
            PageTextBlock.Text = $"{currentPage + 1} / {PageCount}";
            PreviousPageButton.IsEnabled = currentPage > 0;
            NextPageButton.IsEnabled = currentPage + 1 < PageCount;
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            currentPage = 0;
            ResetFilter = true;
            RequestPage();
        }

        /// <summary>
        /// The open list reports focus through cFocusInvoker with this control, which puts itself
        /// back at ParentElement/ParentIndex when the list closes.
        /// </summary>
        private void ResultComboBox_DropDownOpened(object sender, EventArgs e)
        {
            if (ItemData == null)
                RequestPage();
            cFocusInvoker.InvokeGotFocus(this, e);
        }

        private void ResultComboBox_DropDownClosed(object sender, EventArgs e)
        {
            cFocusInvoker.InvokeLostFocus(this, e);
        }

        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage <= 0)
                return;
            currentPage--;
            RequestPage();
        }

        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage + 1 >= PageCount)
                return;
            currentPage++;
            RequestPage();
        }
    }
}
