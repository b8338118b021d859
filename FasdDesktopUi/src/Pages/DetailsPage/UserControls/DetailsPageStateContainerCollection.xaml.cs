/*
 * Shows a list of state containers, one DetailsPageStateContainer for each cContainerData in
 * CollectionData, stacked in MainStack. Setting CollectionData clears editControls and redraws all
 * containers, and each new container draws itself when its own ContainerData is assigned.
 * SetEditMode passes the mode on to every container in MainStack. The bubbling maximize and close
 * events of those containers travel up through this control to its ancestors.
 */
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageStateContainerCollection.xaml
    /// </summary>
    public partial class DetailsPageStateContainerCollection : UserControl
    {
        /// <summary>
        /// Controls that are shown only in edit mode at collection level; SetEditMode sets their
        /// visibility, and a data change empties the list.
        /// </summary>
        private List<UIElement> editControls = new List<UIElement>();
        /// <summary>
        /// Dependency property for the cContainerData collection that is used to draw the containers
        /// </summary>
        public static readonly DependencyProperty CollectionDataProperty = DependencyProperty.Register("CollectionData", 
            typeof(cContainerCollectionData), typeof(DetailsPageStateContainerCollection), new PropertyMetadata(null, CollectionDataChanged));

        public cContainerCollectionData CollectionData
        {
            get { return (cContainerCollectionData)GetValue(CollectionDataProperty); }
            set { SetValue(CollectionDataProperty, value); }
        }

        private static void CollectionDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from d; an owner of any other
            // type is ignored.
            DetailsPageStateContainerCollection detailsPageStateContainerCollection = d as DetailsPageStateContainerCollection;
            if (detailsPageStateContainerCollection == null)
            { return; }

            // Clearing before the redraw drops the edit controls that belonged to the previous
            // data.
            detailsPageStateContainerCollection.editControls.Clear();
            detailsPageStateContainerCollection.DrawStateContainers();
        }

        public DetailsPageStateContainerCollection()
        {
            InitializeComponent();
        }

        #region Content drawing
        /// <summary>
        /// Draws the StateContainers inside the UserControl
        /// </summary>
        private void DrawStateContainers()
        {
            // Clearing MainStack first means every data change rebuilds all containers. If
            // CollectionData is null, the loop throws; the exception is logged and the stack stays
            // empty.
            try
            {
                //Remove all children from the main StackPanel
                MainStack.Children.Clear();

                //Draws all containerData entries in the collection
                foreach (cContainerData containerData in CollectionData)
                {                    
                    //Create a StateContainer for the entry
                    DetailsPageStateContainer detailsPageStateContainer = new DetailsPageStateContainer
                    {
                        ContainerData = containerData,
                        Margin = new Thickness(0,0,0,10)
                    };

                    //Adds a FrameworkElement to the main StackPanel
                    MainStack.Children.Add(detailsPageStateContainer);
                }
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the containers created so far in place.
                cLogManager.LogException(ex);
            }
        }
        #endregion

        #region Mode switching
        /// <summary>
        /// Iterates all Controls that should be hidden/shown based on whether the EditModeButton was toggled
        /// </summary>
        /// <param name="isActive"></param>
        public void SetEditMode(bool isActive)
        {
            try
            {
                // Collection-level controls follow isActive directly: visible in edit mode and
                // collapsed otherwise.
                editControls.ForEach(x => x.Visibility = isActive ? Visibility.Visible : Visibility.Collapsed);

                //Get all StateContainers inside the main StackPanel
                foreach (object regularControl in MainStack.Children)
                {
                    // Only DetailsPageStateContainer children receive the mode; other children are
                    // passed over.
                    if (regularControl is DetailsPageStateContainer detailsPageStateContainer)
                    {
                        //Toggles the EditMode on the containers
                        detailsPageStateContainer.SetEditMode(isActive);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        #endregion
    }
}
