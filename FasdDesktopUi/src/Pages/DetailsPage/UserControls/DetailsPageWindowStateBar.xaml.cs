/*
 * Turns presses on the four title bar icons into actions on the window that hosts this bar. Each
 * mouse and touch handler pair forwards to one shared action method. Minimize, resize and close
 * find the host window from the pressed icon. The slim switch hides the settings window and the
 * host window, then shows the slim window.
 */
using FasdDesktopUi.Pages.SettingsPage;
using FasdDesktopUi.Pages.SlimPage;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace FasdDesktopUi.Pages.DetailsPage.UserControls
{
    /// <summary>
    /// Interaction logic for DetailsPageWindowStateBar.xaml
    /// </summary>
    public partial class DetailsPageWindowStateBar : UserControl
    {
        public DetailsPageWindowStateBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Finds the window that contains the pressed icon; a sender that is not a UIElement leaves
        /// the window unchanged.
        /// </summary>
        private void Minimize_Click(object sender)
        {
            if (sender is System.Windows.UIElement element)
            {
                System.Windows.Window.GetWindow(element).WindowState = System.Windows.WindowState.Minimized;
            }
        }

        /// <summary>
        /// MouseUp fires for any mouse button, so right or middle clicks also minimize, resize or
        /// close.
        /// </summary>
        private void MinimizeButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Minimize_Click(sender);
        }

        /// <summary>
        /// Touch acts when the finger goes down, not when it is lifted.
        /// </summary>
        private void MinimizeButton_TouchDown(object sender, TouchEventArgs e)
        {
            Minimize_Click(sender);
            e.Handled = true;
        }

        private void WindowSize_Click(object sender)
        {
            if (sender is System.Windows.UIElement element)
            {
                // Maximized goes to Normal, and Normal or Minimized goes to Maximized.
                System.Windows.Window.GetWindow(element).WindowState = System.Windows.Window.GetWindow(element).WindowState == System.Windows.WindowState.Maximized ?
                     System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
            }
        }

        private void WindowSizeButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowSize_Click(sender);
        }

        private void WindowSizeButton_TouchDown(object sender, TouchEventArgs e)
        {
            WindowSize_Click(sender);
            e.Handled = true;
        }

        private void CloseButton_Click(object sender)
        {
            if (sender is System.Windows.UIElement element)
            {
                System.Windows.Window.GetWindow(element).Close();
            }
        }

        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click(sender);
        }

        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Only the first SettingsPageView and the first SlimPageView among the application's
        /// windows are used. The host window comes from this control rather than a sender, so the
        /// handlers pass no arguments.
        /// </summary>
        private void SlimPageButton_Click()
        {
            // Hide rather than Close keeps each window alive so it can be shown again.
            var slimPage = System.Windows.Application.Current.Windows.OfType<SlimPageView>().FirstOrDefault();
            if (slimPage == null)
                return;
            System.Windows.Application.Current.Windows.OfType<SettingsPageView>().FirstOrDefault()?.Hide();
            System.Windows.Window.GetWindow(this).Hide();
            slimPage.Show();
        }

        /// <summary>
        /// Only the left button switches views, while the other icons react to any button.
        /// </summary>
        private void SlimPageButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SlimPageButton_Click();
        }

        private void SlimPageButton_TouchDown(object sender, TouchEventArgs e)
        {
            SlimPageButton_Click();
            e.Handled = true;
        }
    }
}
