/*
 * Holds one recommendation model and a close-button flag as dependency properties a hosting view
 * can bind, and turns presses on the close icon into a call to a callback the host supplies. Mouse
 * release and touch press on the icon both go through one private method, which invokes the
 * callback if one is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FasdDesktopUi.Basics.Models;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for DetailedRecommendation.xaml
    /// </summary>
    public partial class DetailedRecommendation : UserControl
    {
        // -------------------- constructor --------------------

        public DetailedRecommendation()
        {
            // Loads the markup and wires the icon's mouse and touch handlers, so it must run
            // before anything uses CloseButton.
            InitializeComponent();
        }

        // -------------------- dependency properties --------------------

        public static readonly DependencyProperty RecommendationDataProperty =
        DependencyProperty.Register("RecommendationData",
        typeof(cRecommendationDataModel), typeof(DetailedRecommendation),
        new PropertyMetadata(new cRecommendationDataModel()));

        /// <summary>
        /// Until set, reads return the registered default, one model object shared by every
        /// instance.
        /// </summary>
        public cRecommendationDataModel RecommendationData
        {
            get => (cRecommendationDataModel)GetValue(RecommendationDataProperty);
            set => SetValue(RecommendationDataProperty, value);
        }

        public static readonly DependencyProperty IsCloseButtonVisibleProperty =
        DependencyProperty.Register("IsCloseButtonVisible",
        typeof(Boolean), typeof(DetailedRecommendation),
        new PropertyMetadata(false));

        public Boolean IsCloseButtonVisible
        {
            get => (Boolean)GetValue(IsCloseButtonVisibleProperty);
            set => SetValue(IsCloseButtonVisibleProperty, value);
        }

        /// <summary>
        /// A plain property, not bindable, so the host assigns it in code.
        /// </summary>
        public Action CloseButtonClickedAction { get; set; }

        // -------------------- event manager - user interaction --------------------

        private void CloseButton_Click()
        {
            // With no action assigned, a press does nothing.
            CloseButtonClickedAction?.Invoke();
        }

        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click();
        }

        private void CloseButton_TouchDown(object sender, TouchEventArgs e)
        {
            CloseButton_Click();
            e.Handled = true;
        }
    }
}
