/*
 * Backs a checkbox whose caption and checked state are bound to the Text and IsChecked dependency
 * properties. Ticking or clearing the box raises the Checked or Unchecked handler, which passes
 * true or false to the IsCheckedChanged delegate. Any exception from that delegate is logged and
 * not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for DontShowAgainDialog.xaml
    /// </summary>
    public partial class DontShowAgainDialog : UserControl
    {

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DontShowAgainDialog), new PropertyMetadata(String.Empty));
        /// <summary>
        /// Defaults to false. CheckBox.IsChecked binds two-way by default, so a click updates this
        /// value. Setting it from code ticks or clears the box and also reaches the handlers below.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(DontShowAgainDialog), new PropertyMetadata(false));
        /// <summary>
        /// The handler is a dependency property, not a CLR event, so it can be set or bound from
        /// XAML. It holds a single delegate value.
        /// </summary>
        public static readonly DependencyProperty IsCheckedChangedProperty = DependencyProperty.Register("IsCheckedChanged", typeof(EventHandler<bool>), typeof(DontShowAgainDialog), new PropertyMetadata(null));

        public DontShowAgainDialog()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Event occuring, when IsChecked is changed
        /// </summary>
        public EventHandler<bool> IsCheckedChanged
        {
            get
            {
                return (EventHandler<bool>)GetValue(IsCheckedChangedProperty);
            }
            set
            {
                SetValue(IsCheckedChangedProperty, value);
            }
        }

        private void DontShowAgainCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsCheckedChanged == null)
                    return;
                IsCheckedChanged(this, true);
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.LogException(ex);
            }
        }

        private void DontShowAgainCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no handler assigned, a click only updates IsChecked.
                if (IsCheckedChanged == null)
                    return;
                IsCheckedChanged(this, false);
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
    }
}
