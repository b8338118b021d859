/*
 * Shows loading status in a splash window: callers push text through SetStatusText, and a
 * half-second dispatcher timer cycles a dot indicator only while the window is visible. Tapping or
 * clicking the minimize icon reveals the application's tray icon and closes the window. Handlers
 * log exceptions rather than rethrowing them.
 */
using LORDALIX.Logging;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace FasdDesktopUi.Pages.SplashScreenView {
    public partial class SplashScreenView : Window {
        DispatcherTimer timer;

        public SplashScreenView() {
            InitializeComponent();
        }

        /// <summary>
        /// Invoke runs the update synchronously on the window's UI thread, so worker threads can
        /// report progress; failures are logged, not thrown.
        /// </summary>
        public void SetStatusText(string text) {
            try {
                Dispatcher.Invoke(() => StatusTextBlock.Text = text);
            }
            catch (Exception ex) {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Priority Loaded with this window's Dispatcher keeps ticks on the UI thread; the timer
        /// stays stopped until the window becomes visible.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);

            // Dispatcher Timer for updating dots
            timer = new DispatcherTimer(TimeSpan.FromSeconds(0.5), DispatcherPriority.Loaded, (sender, args) => UpdateLoadingDots(), Dispatcher);
        }

        /// <summary>
        /// Cycles empty, one, two, three dots, then empty again: four ticks of 0.5 s give a
        /// two-second loop.
        /// </summary>
        private void UpdateLoadingDots() {
            try {
                // Toggle visibility of dots
                if (string.IsNullOrEmpty(LoadingDotBlock.Text))
                    LoadingDotBlock.Text = ".";
                else if (LoadingDotBlock.Text == ".")
                    LoadingDotBlock.Text = "..";
                else if (LoadingDotBlock.Text == "..")
                    LoadingDotBlock.Text = "...";
                else
                    LoadingDotBlock.Text = string.Empty;
            }
            catch (Exception ex) {
                cLogManager.LogException(ex);
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            try {
                // Stopping on hide keeps a hidden or closing splash from ticking on.
                if (e.NewValue is bool isVisible) {
                    if (isVisible) {
                        timer?.Start(); // Start timer when visible
                    }
                    else {
                        timer?.Stop(); // Stop timer when hidden
                    }
                }
            }
            catch (Exception ex) {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// The tray icon is shown before Close so the app remains reachable; if the current
        /// application is not an App, the failure is logged and the window stays open.
        /// </summary>
        private void MinimizeButton_Click() {
            try {
                // Show tray icon and close splash screen
                (Application.Current as App).notifyIcon.Visible = true;
                Close();
            }
            catch (Exception ex) {
                cLogManager.LogException(ex);
            }
        }

        private void MinimizeButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => MinimizeButton_Click();
        private void MinimizeButton_TouchDown(object sender, TouchEventArgs e) { MinimizeButton_Click(); e.Handled = true; }
    }


}
