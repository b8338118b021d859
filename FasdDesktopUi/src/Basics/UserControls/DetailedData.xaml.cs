/*
 * Renders a table in which the first row of FullDetailedData supplies the column headers and the
 * remaining rows are the items. Assigning DetailedInformationData copies the rows after the first
 * into the read-only ListViewData that the list binds to, then rebuilds the grid columns from the
 * header row. Mouse-wheel input over the list is passed to the parent so the surrounding view
 * scrolls, and the close icon invokes an action supplied by the host.
 */
#pragma warning disable 1591

using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.DetailsPage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaktionslogik für DetailedData.xaml
    /// </summary>
    public partial class DetailedData : UserControl
    {
        /// <summary>
        /// Read-only to outside code: only this class can set it, through the internal key used in
        /// the change callback.
        /// </summary>
        internal static readonly DependencyPropertyKey ListViewDataKey = DependencyProperty.RegisterReadOnly("ListViewData", typeof(List<object>), typeof(DetailedData),
            new PropertyMetadata(new List<object>()));
        public static readonly DependencyProperty ListViewDataProperty = ListViewDataKey.DependencyProperty;

        public List<object> ListViewHeaders
        {
            get
            {
                // Row 0 is read as the list of column titles; with no rows an empty list is
                // returned, which gives a table with no columns.
                if (DetailedInformationData.FullDetailedData != null && DetailedInformationData.FullDetailedData.Count > 0)
                {
                    return DetailedInformationData.FullDetailedData[0] as List<object>;
                }
                return new List<object>();
            }
        }

        public List<object> ListViewData
        {
            get { return (List<object>)GetValue(ListViewDataProperty); }
        }

        public static readonly DependencyProperty DetailedInformationDataProperty = DependencyProperty.Register("DetailedInformationData", typeof(cDetailedDataModel), typeof(DetailedData),
            new PropertyMetadata(new cDetailedDataModel(), new PropertyChangedCallback(DetailedDataChangedCallback)));
        static void DetailedDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DetailedData detailedData = d as DetailedData;
            if (detailedData == null) return;
            // Nothing changes for a null model or one with no rows, so the list keeps its previous
            // rows and columns.
            if (detailedData.DetailedInformationData == null || detailedData.DetailedInformationData.FullDetailedData.Count < 1) return;

            // Rows after the header become the items, and with only a header row the list is
            // empty. For example, three entries give two items.
            var headerData = detailedData.DetailedInformationData.FullDetailedData.Count > 1 ?
                detailedData.DetailedInformationData.FullDetailedData.Skip(1).ToList() :
                new List<object>();
            detailedData.SetValue(ListViewDataKey, headerData);

            detailedData.UpdateListView();
        }

        public cDetailedDataModel DetailedInformationData
        {
            get { return (cDetailedDataModel)GetValue(DetailedInformationDataProperty); }
            set { SetValue(DetailedInformationDataProperty, value); }
        }

        public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(DetailedData),
            new PropertyMetadata(false));
        public bool IsCloseButtonVisible
        {
            get { return (bool)GetValue(IsCloseButtonVisibleProperty); }
            set { SetValue(IsCloseButtonVisibleProperty, value); }
        }

        public Action CloseButtonClickedAction { get; set; }

        public DetailedData()
        {
            InitializeComponent();
        }

        private void UpdateListView()
        {
            // The old view is removed first so that columns from earlier data do not remain.
            DetailedDataListView.ClearValue(ListView.ViewProperty);
            if (ListViewHeaders.Count < 0) return;

            // Each column binds by index into the row, so column i shows element [i] of each item
            // list and header i names it. A header list of three gives the bindings [0], [1] and
            // [2].
            var gridView = new GridView() { AllowsColumnReorder = false };
            for (int i = 0; i < ListViewHeaders.Count; i++)
            {
                BindingBase myBinding = new Binding(String.Format("[{0}]", i));
                gridView.Columns.Add(new GridViewColumn()
                {
                    Header = ListViewHeaders[i],
                    DisplayMemberBinding = myBinding,
                });
            }
            DetailedDataListView.View = gridView;
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the wheel event handled and raises it again as MouseWheel on the list's
            // parent, so scrolling reaches an enclosing scroll viewer instead of stopping at the
            // list.
            if (sender is ListView && !e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                var parent = (sender as Control).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Does nothing when the host has set no close action.
        /// </summary>
        private void CloseButton_Click()
        {
            if (CloseButtonClickedAction != null)
                CloseButtonClickedAction();
        }
        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click();
        }
        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }
    }
}
