/*
 * Shows the loading animation with a text while data is loaded: it is visible while LoadingText
 * holds a text and hides again when the text is cleared.
 */
using System.Windows;
using System.Windows.Controls;

namespace FasdDesktopUi.Basics.UserControls
{
    public partial class LoadingDataIndicator : UserControl
    {
        public static readonly DependencyProperty LoadingTextProperty = DependencyProperty.Register(nameof(LoadingText), typeof(string), typeof(LoadingDataIndicator), new PropertyMetadata(null, LoadingTextChanged));

        public string LoadingText
        {
            get { return (string)GetValue(LoadingTextProperty); }
            set { SetValue(LoadingTextProperty, value); }
        }

        public LoadingDataIndicator()
        {
            InitializeComponent();
        }

        private static void LoadingTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LoadingDataIndicator indicator)
                indicator.LoadingStackPanel.Visibility = string.IsNullOrEmpty(e.NewValue as string) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
