/*
 * Interfaces of the program: a window or control that blurs the case pages while it is shown
 * (IBlurInvoker), a control that cFocusInvoker puts back into its own parent after focus
 * (IFocusInvoker), an item of a state container (IContainerData) and the helper that holds all
 * values of one container element (IContainerHelperClass).
 */
using System.Windows;

namespace FasdDesktopUi.Basics.Models
{
    public interface IBlurInvoker
    {
        bool BlurInvoker_IsActive { get; }

        void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e);
    }

    public interface IFocusInvoker
    {
        int? ParentIndex { get; }

        UIElement ParentElement { get; }
    }

    public interface IContainerData
    {
        bool HasValue { get; }
    }

    public interface IContainerHelperClass
    {
        int MaxValueCount { get; }

        bool IsValueRequired { get; set; }
    }
}
