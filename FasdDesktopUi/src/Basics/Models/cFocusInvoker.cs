/*
 * Moves a focused WPF element back into the container it sat in before it gained focus.
 * InvokeGotFocus stores the element's parent in an attached property, and for a Panel parent also
 * its child index. InvokeLostFocus later detaches the element from where it now sits and puts it
 * back into that parent. Elements that implement IFocusInvoker supply the target parent and index
 * themselves instead. Only Panel and Decorator parents are handled; any other parent leaves the
 * element where it is.
 */
using LORDALIX.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Basics.Models {
    public static class cFocusInvoker {
        /// <summary>
        /// The default null means no index was stored. In that case the element is added to the end
        /// of the target panel instead of being put back at a slot.
        /// </summary>
        public static readonly DependencyProperty PreFocusChildIndexProperty = DependencyProperty.RegisterAttached("PreFocusChildIndex", typeof(int?), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty PreFocusParentProperty = DependencyProperty.RegisterAttached("PreFocusParent", typeof(DependencyObject), typeof(UIElement), new PropertyMetadata(null));
        /// <summary>
        /// Both hooks start as empty lambdas, so the null-conditional invokes below run a no-op
        /// unless other code replaces them.
        /// </summary>
        public static EventHandler GotFocus = (a, c) => { };
        public static EventHandler LostFocus = (a, c) => { };

        private static void ReAllocate(this IFocusInvoker focusInvoker) {
            try {
                if (!(focusInvoker is FrameworkElement focusInvokerElement)) { return; }
                if (focusInvoker.ParentElement is null) { return; }
                bool isInParentElement = ReferenceEquals(focusInvokerElement.Parent, focusInvoker.ParentElement);
                // A WPF element can have only one logical parent, so it must be detached here
                // before the target can take it. Adding it while it is still attached would throw.
                if (focusInvokerElement.Parent is Panel currentPanel) {
                    currentPanel.Children.Remove(focusInvokerElement);
                } else if (focusInvokerElement.Parent is Decorator currentDecorator) {
                    currentDecorator.Child = null;
                } else { return; }

                if ((focusInvoker.ParentElement as Panel) is Panel targetPanel) {
                    if (focusInvoker.ParentIndex.HasValue) {
                        // Removing the child at the stored index and inserting at that same index
                        // replaces whatever now holds the slot, so the child count stays the same.
                        // Example: stored index 2 in panel A; on return A.Children[2] is removed
                        // and the element takes position 2. An element that never left the panel
                        // is only put back at its index. An index past the current count throws,
                        // and the exception is only logged.
                        if (!isInParentElement) { targetPanel.Children.RemoveAt(focusInvoker.ParentIndex.Value); }
                        targetPanel.Children.Insert(focusInvoker.ParentIndex.Value, focusInvokerElement);
                    } else {
                        targetPanel.Children.Add(focusInvokerElement);
                    }
                } else if ((focusInvoker.ParentElement as Decorator) is Decorator targetDecorator) {
                    targetDecorator.Child = focusInvokerElement;
                }
            } catch (Exception ex) { LogException(ex, LogLevels.Warning); }
        }

        /// <summary>
        /// Does the same move as the IFocusInvoker overload, but the target parent and index come
        /// from the attached properties written by InvokeGotFocus. Without an earlier focus event
        /// the parent is null and nothing happens.
        /// </summary>
        private static void ReAllocate(this FrameworkElement focusInvokerElement) {
            try {
                DependencyObject preFocusParent = GetPreFocusParent(focusInvokerElement);
                if (preFocusParent is null) { return; }
                bool isInPreFocusParent = ReferenceEquals(focusInvokerElement.Parent, preFocusParent);

                if (focusInvokerElement.Parent is Panel currentPanel) {
                    currentPanel.Children.Remove(focusInvokerElement);
                } else if (focusInvokerElement.Parent is Decorator currentDecorator) {
                    currentDecorator.Child = null;
                } else { return; }

                if (preFocusParent as Panel is Panel targetPanel) {
                    int? preFocusChildIndex = GetPreFocusChildIndex(focusInvokerElement);
                    if (preFocusChildIndex.HasValue) {
                        if (!isInPreFocusParent) { targetPanel.Children.RemoveAt(preFocusChildIndex.Value); }
                        targetPanel.Children.Insert(preFocusChildIndex.Value, focusInvokerElement);
                    } else {
                        targetPanel.Children.Add(focusInvokerElement);
                    }
                } else if (preFocusParent as Decorator is Decorator targetDecorator) {
                    targetDecorator.Child = focusInvokerElement;
                }
            } catch (Exception ex) { LogException(ex, LogLevels.Warning); }
        }

        public static void InvokeGotFocus(object sender, EventArgs e) {
            try {
                if (sender is FrameworkElement focusInvokerElement) {
                    // The parent is stored for any parent type, but the index only for a Panel.
                    SetPreFocusParent(focusInvokerElement, focusInvokerElement.Parent);
                    if (focusInvokerElement.Parent is Panel panel) {
                        SetPreFocusChildIndex(focusInvokerElement, panel.Children.IndexOf(focusInvokerElement));
                    }
                }
                GotFocus?.Invoke(sender, e);
            } catch (Exception ex) { LogException(ex, LogLevels.Warning); }
        }

        public static void InvokeLostFocus(object sender, EventArgs e) {
            // LostFocus subscribers run before the element is moved back, so they still see it in
            // its focused position. The IFocusInvoker check comes first, so such elements never
            // use the attached properties.
            LostFocus?.Invoke(sender, e);
            if (sender is IFocusInvoker focusInvoker) {
                focusInvoker.ReAllocate();
            } else if (sender is FrameworkElement focusInvokerElement) {
                ReAllocate(focusInvokerElement);
            }
        }

        public static int? GetPreFocusChildIndex(DependencyObject obj) { return (int?)obj.GetValue(PreFocusChildIndexProperty); }
        public static void SetPreFocusChildIndex(DependencyObject obj, int? value) { obj.SetValue(PreFocusChildIndexProperty, value); }

        public static DependencyObject GetPreFocusParent(DependencyObject obj) { return (DependencyObject)obj.GetValue(PreFocusParentProperty); }
        public static void SetPreFocusParent(DependencyObject obj, DependencyObject value) { obj.SetValue(PreFocusParentProperty, value); }
    }
}
