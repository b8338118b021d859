/*
 * Shows a success window that closes itself shortly after it appears. When the window becomes
 * visible, it reports the change to BlurInvoker, stays fully visible for 750 ms, fades MainBorder
 * to transparent over 750 ms, and then closes. The close icon ends it at once by mouse or touch.
 */
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WpfAnimatedGif;

namespace FasdDesktopUi.Pages.SuccessPage
{
    /// <summary>
    /// Interaction logic for SuccessPage.xaml
    /// </summary>
    public partial class SuccessPage : Window, IBlurInvoker
    {
        public SuccessPage()
        {
            InitializeComponent();
        }

        private void CloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            // Closing from touch
            Close();
        }

        #region Blur invoker

        /// <summary>
        /// Wired to IsVisibleChanged in the XAML, so it runs on both show and hide. Both changes
        /// are reported to BlurInvoker, but only a show starts the timed close, about 1.5 s later.
        /// </summary>
        public async void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());

                // Nothing to do if hidden
                if (!IsVisible)
                {
                    return;
                }

                await Task.Delay(750);

                var disappearAnimation = new DoubleAnimation(0, duration: TimeSpan.FromMilliseconds(750));
                this.MainBorder.BeginAnimation(OpacityProperty,
                    animation: disappearAnimation);

                // This wait matches the fade duration, so Close runs once opacity has reached 0.
                await Task.Delay(750);

                Close();

            }catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.Error, "BlurInvoker_IsActiveChanged");
            }
        }

        /// <summary>
        /// Active exactly while the window is shown.
        /// </summary>
        public bool BlurInvoker_IsActive => IsVisible;

        #endregion
    }
}
