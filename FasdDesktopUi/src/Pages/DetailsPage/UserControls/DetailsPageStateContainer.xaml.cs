/*
 * Draws one group of status entries from a cContainerData and can also build a full-size copy of
 * them. When ContainerData is set, the change callback clears the recorded edit pairs and draws
 * each entry into MainStackPanel through cUiElementHelper. That helper reports regular/edit
 * control pairs back through a callback, so SetEditMode can later swap their visibility. A click
 * or touch on FullSizeButton builds a separate, larger rendering of the same entries with
 * DrawMaximizedControl and hands it to the host in a bubbling MaximizeContainer event. The close
 * icon in that view raises CloseMaximizedContainer from this control, and all colours are attached
 * as resource references so both views follow theme changes.
 */
using LORDALIX.Logging;
using DormeTra.Enums;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using MaterialIcons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageStateContainer.xaml
    /// </summary>
    public partial class DetailsPageStateContainer : UserControl
    {
        /// <summary>
        /// Title text style for text-only entries in the full-size view; SetStyles loads it during
        /// initialization and only DrawMaximizedControl reads it.
        /// </summary>
        private Style textBlockStyle;

        /// <summary>
        /// DependencyProperty for the ContainerData that is used to display the container
        /// </summary>
        public static readonly DependencyProperty ContainerDataProperty = DependencyProperty.Register("ContainerData",
            typeof(cContainerData), typeof(DetailsPageStateContainer), new PropertyMetadata(null, ContainerDataChanged));

        public cContainerData ContainerData
        {
            get { return (cContainerData)GetValue(ContainerDataProperty); }
            set { SetValue(ContainerDataProperty, value); }
        }

        /// <summary>
        /// When the property changes this method will call the method to create the containers content
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ContainerDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from d; an owner of any other
            // type is ignored.
            DetailsPageStateContainer detailsPageStateContainer = d as DetailsPageStateContainer;
            if(detailsPageStateContainer == null)
            { return; }

            // Clearing first keeps SetEditMode from toggling pairs recorded for the previous data;
            // DrawContainerContent then records the pairs for the new data.
            detailsPageStateContainer.EditableControls.Clear();
            detailsPageStateContainer.MainStackPanel.Children.Clear();
            detailsPageStateContainer.DrawContainerContent();
        }

        /// <summary>
        /// Stores all controls that should be swapped when the EditMode is activated. Tuple item1 = RegularControl, Tuple item2 = EditControl (=> view should be collapsed on EditModeOff and visible on EditModeOn)
        /// </summary>
        private readonly List<(FrameworkElement, FrameworkElement)> EditableControls = new List<(FrameworkElement, FrameworkElement)>();

        /// <summary>
        /// Constructor
        /// </summary>
        public DetailsPageStateContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the UserControl
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // FindResource throws when the key cannot be found, so the style key must be reachable
            // from this control's resources when it is initialized.
            SetStyles();
        }

        /// <summary>
        /// Creates the containers content and draw it
        /// </summary>
        private void DrawContainerContent()
        {
            try
            {
                // Both buttons follow flags of the current data on every redraw, so a container
                // that gets new data hides a button the new data no longer allows.
                if (ContainerData.IsMaximizable)
                {
                    FullSizeButton.Visibility = Visibility.Visible;
                }
                else
                {
                    FullSizeButton.Visibility = Visibility.Collapsed;
                }

                if (ContainerData.IsAddable)
                {
                    AddButton.Visibility = Visibility.Visible;
                }
                else
                {
                    AddButton.Visibility = Visibility.Collapsed;
                }

                //Draw content of the containerData
                foreach (IContainerData containerDataEntry in ContainerData)
                {
                    // Each entry becomes one element, stacked in order. The helper also hands
                    // every regular/edit pair it creates to the lambda, which is how
                    // EditableControls gets filled.
                    cUiElementHelper.DrawCustomizableContainerComponent(containerDataEntry, this, out FrameworkElement customizableContainerComponent,
                        newEditableControlItem=>EditableControls.Add(newEditableControlItem));

                    MainStackPanel.Children.Add(customizableContainerComponent);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and stops drawing; entries already added stay in
                // MainStackPanel.
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Wraps an HTML fragment in a full page whose body uses the theme's widget title
        /// background and widget font colour, so the WebBrowser content blends with its surrounding
        /// Border. If wrapping fails, the fragment is returned unchanged.
        /// </summary>
        private string GetHtmlString(string maximizeValue, double fontSize = 14)
        {
            string returnValue = maximizeValue;
            try
            {
                // TryFindResource returns null for an absent key, which leaves that CSS colour
                // empty. A resource that is not a SolidColorBrush makes the cast throw, and the
                // catch then returns the fragment unwrapped.
                SolidColorBrush backgroudColor = (SolidColorBrush)TryFindResource("BackgroundColor.DetailsPage.Widget.Title");
                string htmlColorString = string.Empty;
                if(backgroudColor != null)
                {
                    // Example: a brush colour with R 30, G 40, B 50 yields rgb(30, 40, 50 ); the
                    // alpha channel is dropped.
                    htmlColorString = $"rgb({backgroudColor.Color.R}, {backgroudColor.Color.G}, {backgroudColor.Color.B} )";
                }

                SolidColorBrush textColor = (SolidColorBrush)TryFindResource("FontColor.DetailsPage.Widget");
                string htmlFontColorString = string.Empty;
                if (textColor != null)
                {
                    htmlFontColorString = $"rgb({textColor.Color.R}, {textColor.Color.G}, {textColor.Color.B} )";
                }
                // The invariant culture keeps the decimal point, so a size of 13.5 is written as
                // 13.5px, and not 13,5px under a culture that uses a decimal comma.
                string prefixHtmlValue = $"<html><head><meta charset=\"UTF-8\"></head><body style=\"background-color: {htmlColorString}; color: {htmlFontColorString}; font-size: {fontSize.ToString(CultureInfo.InvariantCulture)}px; font-family: Calibri, sans-serif; overflow: auto\"><div>";
                string sufixHtmlValue = "</div></body></html>";
                returnValue = prefixHtmlValue + maximizeValue + sufixHtmlValue;
            }
            catch(Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the full-size rendering of one entry and attaches it to parentElement.
        /// Primary-content and stack-panel entries recurse, so nested data becomes nested elements.
        /// Only a Panel or a Decorator parent receives the element; any other parent leaves it
        /// unattached.
        /// </summary>
        private void DrawMaximizedControl(IContainerData containerDataEntry, FrameworkElement parentElement)
        {
            try
            {
                FrameworkElement element = null;
                switch (containerDataEntry)
                {
                    case cContainerValue dataEntry:
                        // A value without MaximizeValue shows its plain DisplayValue; otherwise
                        // MaximizeValue is treated as HTML and rendered in a WebBrowser.
                        if (string.IsNullOrEmpty(dataEntry?.MaximizeValue))
                        {
                            // Text is enlarged to one and a half times the entry's own size: a
                            // FontSize of 14 becomes 21.
                            element = new TextBlock
                            {
                                Text = dataEntry.DisplayValue,
                                TextWrapping = TextWrapping.Wrap,
                                FontSize = dataEntry.FontSize * 1.5,
                                FontWeight = dataEntry.FontWeight,
                                Margin = new Thickness(0,0,5,0),
                                Style = textBlockStyle
                            };
                            if (!string.IsNullOrEmpty(dataEntry.Description))
                            {
                                element.ToolTip = dataEntry.Description;
                            }
                        }
                        else
                        {
                            WebBrowser webBrowser = new WebBrowser
                            {
                                ClipToBounds = true,
                            };
                            webBrowser.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);

                            // The same 1.5 factor is passed as the CSS pixel size, so HTML text
                            // matches the size of the enlarged plain text.
                            string html = GetHtmlString(dataEntry.MaximizeValue, dataEntry.FontSize * 1.5);
                            webBrowser.NavigateToString(html);

                            // The Border gets the same background key as the HTML body, so the
                            // area around the browser matches the page colour.
                            element = new Border
                            {
                                Child = webBrowser
                            };
                            (element as Border)?.SetResourceReference(Control.BackgroundProperty,
                                                            @"BackgroundColor.DetailsPage.Widget.Title");
                        }
                        break;
                    case cContainerIcon dataEntry:
                        DormeTra.Enums.enumInternIcons? internIcon = null;
                        DormeTra.Enums.enumInternGif? gifIcon = null;
                        MaterialIconType? materialIcon = null;

                        // The name is tried against all three icon sets independently. Every set
                        // in which it parses gets a value and the others stay null; an unknown
                        // name leaves all three null.
                        if (Enum.TryParse(dataEntry.IconName, out DormeTra.Enums.enumInternIcons tmpInternIcon))
                        {
                            internIcon = tmpInternIcon;
                        }
                        if (Enum.TryParse(dataEntry.IconName, out DormeTra.Enums.enumInternGif tmpGifIcon))
                        {
                            gifIcon = tmpGifIcon;
                        }
                        if (Enum.TryParse(dataEntry.IconName, out MaterialIconType tmpMaterialIcon))
                        {
                            materialIcon = tmpMaterialIcon;
                        }

                        element = new Basics.UserControls.AdaptableIcon.AdaptableIcon
                        {
                            SelectedInternIcon = internIcon,
                            SelectedInternGif = gifIcon,
                            SelectedMaterialIcon = materialIcon,
                            ToolTip = dataEntry.ToolTipText,
                            BorderPadding = new Thickness(0),
                            IconHeight = 21,
                            IconWidth = 21,
                            Margin = new Thickness(0,0,5,0)
                        };

                        // This is the default colour for any HighlightColor without its own case;
                        // blue, green, orange and red map to their theme colour keys. A resource
                        // reference is used so the icon recolours on theme change.
                        string resourceKey = @"Color.Menu.Icon";
                        switch (dataEntry.HighlightColor)
                        {
                            case enumHighlightColor.blue:
                                resourceKey = @"Color.Blue";
                                break;
                            case enumHighlightColor.green:
                                resourceKey = @"Color.Green";
                                break;
                            case enumHighlightColor.orange:
                                resourceKey = @"Color.Orange";
                                break;
                            case enumHighlightColor.red:
                                resourceKey = @"Color.Red";
                                break;
                        }
                        (element as Basics.UserControls.AdaptableIcon.AdaptableIcon)?.SetResourceReference(Basics.UserControls.AdaptableIcon.AdaptableIcon.PrimaryIconColorProperty,
                                                                                resourceKey);
                        break;
                    case cContainerPrimaryContent dataEntry:
                        // A primary-content entry gets the remaining height of a Grid parent: the
                        // Grid's last row, which GetMaximizedContainer added for this entry,
                        // changes from Auto to one star. Last() throws if the Grid has no rows.
                        if (parentElement is Grid parentElementGrid)
                        {
                            RowDefinition lastRow = parentElementGrid.RowDefinitions.Last();
                            lastRow.Height = new GridLength(1, GridUnitType.Star);
                        }

                        // The rounded, padded Border becomes the Decorator parent for the wrapped
                        // Value, and the recursive call sets that Value as its Child.
                        element = new Border
                        {
                            Padding = new Thickness(10),
                            Margin = new Thickness(0,5,0,5),
                            CornerRadius = new CornerRadius( 7.5 )
                        };
                        (element as Border)?.SetResourceReference(Control.BackgroundProperty,
                                                                @"BackgroundColor.DetailsPage.Widget.Title");

                        DrawMaximizedControl(dataEntry.Value, element);
                        break;
                    case cContainerStackPanel dataEntry:
                        element = new StackPanel
                        {
                            Orientation = dataEntry.Orientation
                        };
                        // Children are appended in order to the new StackPanel before the panel
                        // itself is attached to its parent.
                        foreach (IContainerData containerDataEntryChild in dataEntry.StackPanelData)
                        {
                            DrawMaximizedControl(containerDataEntryChild, element);
                        }
                        break;
                }

                // An entry of a type without a case produces no element and is skipped.
                if (element == null)
                {
                    return;
                }
                if(parentElement is Panel parentPanelElement)
                {
                    if (parentPanelElement is Grid parentGridElement)
                    {
                        // Placing the element in the last row puts each top-level entry in the row
                        // added for it just before this call; for example, the third entry lands
                        // in row 2.
                        Grid.SetRow(element, parentGridElement.RowDefinitions.Count - 1);
                    }
                    parentPanelElement.Children.Add(element);
                }
                else if(parentElement is Decorator parentDecoratorElement)
                {
                    // A Decorator holds a single child, so a later element drawn into the same
                    // Decorator would replace the earlier one.
                    parentDecoratorElement.Child = element;
                }
            }
            catch(Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Creates the full-size view: a rounded Border around a Grid that holds a close icon and
        /// one Auto row for each top-level entry of ContainerData.
        /// </summary>
        private Decorator GetMaximizedContainer()
        {
            Decorator maximizedContainer = null;
            try
            {
                maximizedContainer = new Border
                {
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(22)
                };
                maximizedContainer.SetResourceReference(Control.BackgroundProperty,
                                                        @"BackgroundColor.DetailsPage.Widget.Value");

                Grid grid = new Grid();
                maximizedContainer.Child = grid;

                Basics.UserControls.AdaptableIcon.AdaptableIcon closeIcon = new Basics.UserControls.AdaptableIcon.AdaptableIcon
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    SelectedInternIcon = DormeTra.Enums.enumInternIcons.close,
                    IconHeight = 35,
                    IconWidth = 35,
                    Margin = new Thickness(0,-10,0,0)
                };
                // The close icon has no row set, so it shares row 0 with the first entry; the
                // higher ZIndex keeps it drawn above that entry.
                Panel.SetZIndex(closeIcon, 1);
                closeIcon.SetResourceReference(StyleProperty, @"SettingsPage.Close.Icon");
                // The close handlers belong to this control, so closing raises
                // CloseMaximizedContainer from this container even while the view is shown by the
                // host.
                closeIcon.MouseLeftButtonUp += CloseIcon_MouseLeftButtonUp;
                closeIcon.TouchDown += CloseIcon_TouchDown;
                grid.Children.Add(closeIcon);

                foreach (IContainerData containerDataEntry in ContainerData)
                {
                    // The per-entry try keeps one failing entry from dropping the rest. Its row is
                    // already added, so it stays behind as an empty Auto row.
                    try
                    {
                        // The row is added before drawing because DrawMaximizedControl places the
                        // element in the last row and may switch that row to star height.
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        DrawMaximizedControl(containerDataEntry, grid);
                    }
                    catch(Exception ex)
                    {
                        cLogManager.LogException(ex);
                    }
                }
            }
            catch(Exception ex)
            {
                cLogManager.LogException(ex);
            }

            // Null is returned only when creating the Border itself failed; a later failure
            // returns the partly built view.
            return maximizedContainer;
        }

        /// <summary>
        /// Each click builds a fresh full-size view from the current ContainerData and passes it in
        /// the event args; showing and later removing it is left to handlers higher in the tree.
        /// </summary>
        private void FullSizeButton_Click()
        {
            try
            {
                Decorator maximizedContainer = GetMaximizedContainer();
                if (maximizedContainer == null)
                {
                    return;
                }
                // The event bubbles, so one ancestor can handle it for every container below it.
                RaiseEvent(new ContainerEventArgs(MaximizeContainerEvent, this, maximizedContainer));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Mouse release and touch both lead to the same action.
        /// </summary>
        private void FullSizeButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FullSizeButton_Click();
        }

        private void FullSizeButton_TouchDown(object sender, TouchEventArgs e)
        {
            FullSizeButton_Click();
            e.Handled = true;
        }

        private void SetStyles()
        {
            textBlockStyle = (Style)FindResource("DetailsPage.Widget.Title");
        }

        #region Mode switching
        /// <summary>
        /// Iterates all registered controls and toggles the visibility of the controls depending on isActive
        /// </summary>
        /// <param name="isActive"></param>
        public void SetEditMode(bool isActive)
        {
            try
            {
                // Item1 is the regular control and Item2 its edit counterpart, and the two always
                // get opposite visibility. With isActive true, the edit controls show and the
                // regular ones collapse; an empty list does nothing.
                foreach ((FrameworkElement regularControl, FrameworkElement editControl) in EditableControls)
                {
                    regularControl.Visibility = isActive ? Visibility.Collapsed : Visibility.Visible;
                    editControl.Visibility = isActive ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        #endregion

        #region MaximizeContainerEvent
        /// <summary>
        /// Event for communication between the container and the hosting UserControl
        /// </summary>
        public event RoutedEventHandler MaximizeContainer
        {
            add
            {
                AddHandler(MaximizeContainerEvent, value);
            }
            remove
            {
                RemoveHandler(MaximizeContainerEvent, value);
            }
        }

        /// <summary>
        /// RoutedEvent for event handling that is raised when the full size button is clicked
        /// </summary>
        public static readonly RoutedEvent MaximizeContainerEvent = EventManager.RegisterRoutedEvent("MaximizeContainer",
            RoutingStrategy.Bubble, typeof(ContainerEventHandlerDelegate), typeof(DetailsPageStateContainer)
        );
        /// <summary>
        /// This is the handler signature registered for MaximizeContainerEvent; ContainerEventArgs
        /// carries the full-size view.
        /// </summary>
        public delegate void ContainerEventHandlerDelegate(object sender, ContainerEventArgs args);

        /// <summary>
        /// Routed event args that carry the full-size view built by the raising container.
        /// </summary>
        public class ContainerEventArgs : RoutedEventArgs
        {
            public Decorator MaximizedControl { get; private set; }

            public ContainerEventArgs(RoutedEvent routedEvent, object source, Decorator maximizedControl)
                : base(routedEvent, source)
            { 
                this.MaximizedControl = maximizedControl;
            }
        }
        #endregion

        #region CloseMaximizedContainerEvent
        /// <summary>
        /// Event for communication between the container and the hosting UserControl
        /// </summary>
        public event RoutedEventHandler CloseMaximizedContainer
        {
            add
            {
                AddHandler(CloseMaximizedContainerEvent, value);
            }
            remove
            {
                RemoveHandler(CloseMaximizedContainerEvent, value);
            }
        }

        /// <summary>
        /// RoutedEvent for event handling that is raised when the close icon of the maximized container is clicked
        /// </summary>
        public static readonly RoutedEvent CloseMaximizedContainerEvent = EventManager.RegisterRoutedEvent("CloseMaximizedContainer",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DetailsPageStateContainer)
        );
        #endregion

        private void CloseIcon_Click()
        {
            try
            {
                // The event is raised with no extra data; RaiseEvent sets this container as the
                // source, so handlers can tell which container's view to close.
                RaiseEvent(new RoutedEventArgs(CloseMaximizedContainerEvent));
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private void CloseIcon_TouchDown(object sender, TouchEventArgs e)
        {
            CloseIcon_Click();
            e.Handled = true;
        }

        private void CloseIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseIcon_Click();
        }
    }
}
