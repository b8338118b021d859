/*
 * Turns the items of a state container (values, icons, stack panels, primary content) into WPF
 * elements, the regular-size counterpart of the state container's maximized view. An editable value
 * gets its text block and an EditWidgetValueControl in one cell; the pair is handed to the caller,
 * who switches their visibility in edit mode. Also finds the first visual ancestor of a type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FasdDesktopUi.Basics.Enums;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using LORDALIX.Logging;
using MaterialIcons;

namespace FasdDesktopUi.Basics.Helper
{
    public static class cUiElementHelper
    {
        /// <summary>
        /// Builds the element of one container item; nested items are drawn into their stack panel
        /// or border. Returns false when the item has no element (unknown type or an error).
        /// </summary>
        public static bool DrawCustomizableContainerComponent(IContainerData containerData, FrameworkElement parentElement, out FrameworkElement element, Action<(FrameworkElement, FrameworkElement)> addEditableControls = null)
        {
            // The out value starts as null, so an item type that no case below matches, such as a
            // plain IContainerData, returns false.
            element = null;
            try
            {
                switch (containerData)
                {
                    case cContainerValue valueData:
                        TextBlock textBlock = new TextBlock
                        {
                            Text = valueData.DisplayValue,
                            TextWrapping = TextWrapping.Wrap,
                            FontSize = valueData.FontSize,
                            FontWeight = valueData.FontWeight,
                            Margin = new Thickness(0, 0, 5, 0)
                        };
                        // A resource reference rather than a fixed brush, so the text colour
                        // follows later changes to that resource key.
                        textBlock.SetResourceReference(TextBlock.ForegroundProperty, "FontColor.DetailsPage.Widget");
                        if (!string.IsNullOrEmpty(valueData.Description))
                            textBlock.ToolTip = valueData.Description;

                        // Without edit information the bare text block is the element: no grid is
                        // built and addEditableControls is not called.
                        if (valueData.EditableValueInformation == null)
                        {
                            element = textBlock;
                            break;
                        }

                        // An edit-only value shows nothing outside edit mode.
                        if (valueData.IsEditOnly)
                            textBlock.Text = string.Empty;

                        // The edit control starts collapsed, so outside edit mode only the text
                        // block shows until the caller switches the pair.
                        EditWidgetValueControl editControl = new EditWidgetValueControl
                        {
                            EditableValueInformation = valueData.EditableValueInformation,
                            Visibility = Visibility.Collapsed
                        };
                        // The grid has no row or column definitions, so both children share its
                        // single cell and overlap, which lets either one replace the other by
                        // visibility alone.
                        Grid valueGrid = new Grid();
                        valueGrid.Children.Add(textBlock);
                        valueGrid.Children.Add(editControl);
                        editControl.ParentElement = valueGrid;
                        // The text block went in first, so this index is 1. Adding children in
                        // another order would change it.
                        editControl.ParentIndex = valueGrid.Children.IndexOf(editControl);
                        // The same callback is passed down through the stack panel and border
                        // recursion, so editable values at any depth reach the caller.
                        addEditableControls?.Invoke((textBlock, editControl));
                        element = valueGrid;
                        break;

                    case cContainerIcon iconData:
                        AdaptableIcon adaptableIcon = new AdaptableIcon
                        {
                            ToolTip = iconData.ToolTipText,
                            BorderPadding = new Thickness(0),
                            IconHeight = 14,
                            IconWidth = 14,
                            Margin = new Thickness(0, 0, 5, 0)
                        };
                        // The three parses are independent. A name that parses in more than one
                        // enum sets several properties, and a name that parses in none leaves the
                        // icon with no selection.
                        if (Enum.TryParse(iconData.IconName, out DormeTra.Enums.enumInternIcons internIcon))
                            adaptableIcon.SelectedInternIcon = internIcon;
                        if (Enum.TryParse(iconData.IconName, out DormeTra.Enums.enumInternGif gifIcon))
                            adaptableIcon.SelectedInternGif = gifIcon;
                        if (Enum.TryParse(iconData.IconName, out MaterialIconType materialIcon))
                            adaptableIcon.SelectedMaterialIcon = materialIcon;
                        // The icon colour is a resource reference to the key
                        // GetHighlightColorResourceKey picks, for example red gives "Color.Red".
                        adaptableIcon.SetResourceReference(AdaptableIcon.PrimaryIconColorProperty, GetHighlightColorResourceKey(iconData.HighlightColor));
                        element = adaptableIcon;
                        break;

                    case cContainerStackPanel stackPanelData:
                        StackPanel stackPanel = new StackPanel { Orientation = stackPanelData.Orientation };
                        if (stackPanelData.StackPanelData != null)
                        {
                            foreach (IContainerData childData in stackPanelData.StackPanelData)
                            {
                                // Each child call catches its own exceptions, so a failing child
                                // is left out and its siblings are still added. An empty
                                // StackPanelData yields an empty panel, which still counts as
                                // success.
                                if (DrawCustomizableContainerComponent(childData, parentElement, out FrameworkElement childElement, addEditableControls))
                                    stackPanel.Children.Add(childElement);
                            }
                        }
                        element = stackPanel;
                        break;

                    case cContainerPrimaryContent primaryContentData:
                        Border border = new Border
                        {
                            Padding = new Thickness(10),
                            Margin = new Thickness(0, 5, 0, 5),
                            CornerRadius = new CornerRadius(7.5)
                        };
                        border.SetResourceReference(Border.BackgroundProperty, "BackgroundColor.DetailsPage.Widget.Title");
                        // The border is returned even when its content fails to draw, so the
                        // result is true with an empty border.
                        if (DrawCustomizableContainerComponent(primaryContentData.Value, parentElement, out FrameworkElement contentElement, addEditableControls))
                            border.Child = contentElement;
                        element = border;
                        break;
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
                // Resetting here drops any element built before the exception, so the method
                // reports false rather than a half-built element.
                element = null;
            }
            return element != null;
        }

        private static string GetHighlightColorResourceKey(enumHighlightColor highlightColor)
        {
            // Values other than the four named colours, including undefined enum values, fall back
            // to the menu icon colour key.
            switch (highlightColor)
            {
                case enumHighlightColor.blue:
                    return "Color.Blue";
                case enumHighlightColor.green:
                    return "Color.Green";
                case enumHighlightColor.orange:
                    return "Color.Orange";
                case enumHighlightColor.red:
                    return "Color.Red";
                default:
                    return "Color.Menu.Icon";
            }
        }

        /// <summary>
        /// The nearest visual (or, for elements outside the visual tree, logical) ancestor of type T,
        /// null when there is none.
        /// </summary>
        public static T GetFirstParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            try
            {
                // The search starts at the parent, so the element itself is never returned even
                // when it is of type T. A null element gives null.
                DependencyObject parent = element == null ? null : GetParent(element);
                while (parent != null)
                {
                    if (parent is T typedParent)
                        return typedParent;
                    // Climbs one level per pass until a match or the root, where GetParent returns
                    // null and the loop ends with a null result.
                    parent = GetParent(parent);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            // VisualTreeHelper.GetParent accepts only Visual and Visual3D objects, so other
            // elements go straight to the logical tree. A visual element with no visual parent,
            // such as the root of a popup's content, falls back to its logical parent.
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
