/*
 * Shows a modal pause window. A click on its play area switches the hero animation, waits, closes
 * the window, and only then calls TimerView.PlayButton_Click. Every visibility change of the
 * window is forwarded to the blur notification.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;

using WpfAnimatedGif;

using LORDALIX.Logging;
using static FasdDesktopUi.Basics.UserControls.TimerView;

namespace FasdDesktopUi.Pages.PausePage
{
    /// <summary>
    /// Interaktionslogik für PausePage.xaml
    /// </summary>
    public partial class PausePage : Window, IBlurInvoker
    {
        public PausePage()
        {
            InitializeComponent();
        }

        bool IBlurInvoker.BlurInvoker_IsActive { get => IsVisible; }

        /// <summary>
        /// Opens a new PausePage instance, not this one, and blocks until that instance closes.
        /// </summary>
        public void CreateAndShow()
        {
            try
            {
                PausePage pauseWindow = new PausePage();
                pauseWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        public async void PlayButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Switches HeroGif to the forward animation before the closing delay starts.
                BitmapImage img = new BitmapImage();

                img.BeginInit();
                img.UriSource = new Uri("pack://application:,,,/Resources/F4SD_logo_forward.gif");
                img.EndInit();
                ImageBehavior.SetAnimatedSource(HeroGif, img);

                // The window stays open for 700 ms while the forward animation shows, and the
                // timer call runs only after the window has closed.
                await ClosingTask();

                TimerView.PlayButton_Click();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        private async Task ClosingTask()
        {
            await Task.Delay(700);
            Close();
        }


        public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());
        }

        /// <summary>
        /// Wired to IsVisibleChanged in the XAML, so every show and hide raises the blur
        /// notification.
        /// </summary>
        private void Pause_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BlurInvoker_IsActiveChanged(sender, e);
        }
    }
}
