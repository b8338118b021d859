/*
 * Lays out a list of panel data as a left-to-right grid of DetailsPageStateContainerCollection
 * controls, and redraws the whole grid whenever ContainerCollections gets a new value. Each panel
 * is placed using the position and span of the panel added just before it. It wraps to a new
 * star-height row when its span would not fit in the grid's column count. SetEditMode passes the
 * edit flag to every panel currently in the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    public partial class CustomizableSection : UserControl
    {
        #region -----  Define DependencyProperty  -----
        /// <summary>
        /// WPF calls ContainerCollectionsChanged only when the stored reference changes, so
        /// assigning the same list instance again does not redraw.
        /// </summary>
        public static readonly DependencyProperty ContainerCollectionsProperty =
            DependencyProperty.Register("ContainerCollections", typeof(List<cContainerCollectionData>), typeof(CustomizableSection),
                                        new PropertyMetadata(new List<cContainerCollectionData>(), ContainerCollectionsChanged));

        public List<cContainerCollectionData> ContainerCollections
        {
            get => (List<cContainerCollectionData>)GetValue(ContainerCollectionsProperty);
            set => this.SetValue(ContainerCollectionsProperty, value);
        }

        private static void ContainerCollectionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CustomizableSection _thisobj))
            {
                return;
            }

            _thisobj.DrawContainerCollections();
        }

        /// <summary>
        /// Defaults to true; this class only stores the value and never reads it.
        /// </summary>
        public static readonly DependencyProperty IsDataIncompleteProperty =
            DependencyProperty.Register("IsDataIncomplete", typeof(bool), typeof(CustomizableSection), new PropertyMetadata(true));

        public bool IsDataIncomplete
        {
            get => (bool)GetValue(IsDataIncompleteProperty);
            set => SetValue(IsDataIncompleteProperty, value);
        }
        #endregion

        private readonly int initialRowCount;

        public CustomizableSection()
        {
            this.InitializeComponent();
            this.initialRowCount = this.MainGrid.RowDefinitions.Count;
        }

        /// <summary>
        /// Goes through the dependency property, so the redraw happens in
        /// ContainerCollectionsChanged rather than here.
        /// </summary>
        public void UpdateContainerCollection(List<cContainerCollectionData> containerCollectionsData)
        {
            this.ContainerCollections = containerCollectionsData;
        }

        private void DrawContainerCollections()
        {
            this.MainGrid.Children.Clear();
            this.MainGrid.RowDefinitions.RemoveRange(this.initialRowCount, this.MainGrid.RowDefinitions.Count - this.initialRowCount);

            foreach (cContainerCollectionData ccd in this.ContainerCollections)
            {
                var detailsPageStateContainerCollection = new DetailsPageStateContainerCollection
                {
                    CollectionData = ccd
                };

                // Set ColumnSpan of UIElement
                Grid.SetColumnSpan(detailsPageStateContainerCollection, ccd.ColumnSpan);
                // Placement runs before the Add below because SetColumnIndex treats the grid's
                // current last child as the preceding panel; after adding, it would compare the
                // panel with itself.
                this.SetColumnIndex(detailsPageStateContainerCollection, ccd.ColumnSpan);


                this.MainGrid.Children.Add(detailsPageStateContainerCollection);
            }
        }

        /// <summary>
        /// Puts the element right after the last child on that child's row, or at column 0 of a new
        /// row if it would overflow. With four columns, a last child at column 1 with span 2 and a
        /// new span of 2 gives 1+2+2=5 &gt; 4, so it wraps; a new span of 1 gives 4, which fits at
        /// column 3.
        /// </summary>
        private void SetColumnIndex(UIElement element, int columnSpan)
        {
            try
            {
                int maxColumnIndex = this.MainGrid.ColumnDefinitions.Count;

                if (this.MainGrid.Children.Count <= 0)
                {
                    Grid.SetColumn(element, 0);
                    Grid.SetRow(element, 0);
                    return;
                }

                var lastElement = this.MainGrid.Children.OfType<FrameworkElement>().Last();
                int usedColumnCount = Grid.GetColumn(lastElement);
                int lastElementColumnSpan = Grid.GetColumnSpan(lastElement);
                int lastElementRow = Grid.GetRow(lastElement);

                // Exactly filling the columns still counts as fitting.
                if (maxColumnIndex < usedColumnCount + lastElementColumnSpan + columnSpan)
                {
                    this.MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    Grid.SetRow(element, lastElementRow + 1);
                    Grid.SetColumn(element, 0);
                    return;
                }


                Grid.SetRow(element, lastElementRow);
                Grid.SetColumn(element, usedColumnCount + lastElementColumnSpan);
            }
            catch (Exception ex)
            {
                // A failure is only logged; the element keeps its default row 0 and column 0.
                cLogManager.LogException(ex);
            }
        }

        public void SetEditMode(bool isActive)
        {
            try
            {
                // Children that are not panels are skipped.
                foreach (UIElement element in this.MainGrid.Children)
                {
                    if (element is DetailsPageStateContainerCollection detailsPageStateContainerCollection)
                    {
                        detailsPageStateContainerCollection.SetEditMode(isActive);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }
}
