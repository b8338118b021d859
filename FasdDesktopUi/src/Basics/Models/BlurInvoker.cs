/*
 * Static relay through which any code raises a shared blur-visibility event, which starts with an
 * empty handler.
 */
using System;

namespace FasdDesktopUi.Basics.Models
{
    public static class BlurInvoker
    {
        public static event EventHandler BlurInvokerVisibilityChanged = (sender, e) => { };
        public static void InvokeVisibilityChanged(object sender, EventArgs e) => BlurInvokerVisibilityChanged?.Invoke(sender, e);
    }
}
