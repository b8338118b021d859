/*
 * Creates a small icon marker that sits in a widget panel and passes clicks or touches on to a
 * delegate supplied by the caller. SetUpFunctionMarker builds the marker hidden and puts it first
 * in the panel. For content markers it also wires the panel's first Border, so that clicking or
 * hovering the widget body acts like the marker. The static hover handlers find their partner
 * through the shared parent Panel, going from marker to Border or from Border to marker. Entering
 * paints the border in the marker color, and leaving clears the locally set value again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DormeTra.Enums;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaction logic for FunctionMarker.xaml
    /// </summary>
    public partial class FunctionMarker : UserControl
    {
        /// <summary>
        /// Written on every mouse enter. The Border path then reads it to decide whether to
        /// highlight; it is never used to restore the background.
        /// </summary>
        public Brush PreviousColor;

        public Brush FunctionMarkerColor;

        public Style TitleFunctionMarkerStyle;

        /// <summary>
        /// Set only by SetUpFunctionMarker. A marker built with the plain constructor has no
        /// delegate, so clicks on it do nothing.
        /// </summary>
        private FunctionMarkerClick functionMarkerClick;

        /// <summary>
        /// Defaults to the Settings icon when no other icon is chosen.
        /// </summary>
        public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon", typeof(enumInternIcons), typeof(FunctionMarker), new PropertyMetadata(enumInternIcons.Settings));
        public enumInternIcons SelectedIcon
        {
            get
            {
                return (enumInternIcons)GetValue(SelectedIconProperty);
            }
            set
            {
                SetValue(SelectedIconProperty, value);
            }
        }

        public FunctionMarker()
        {
            InitializeComponent();

            // FindResource throws if the key is missing. The control is not yet in a visual tree
            // here, so both keys must come from its own or the application resources.
            FunctionMarkerColor = (SolidColorBrush)FindResource("Color.FunctionMarker");
            TitleFunctionMarkerStyle = (Style)FindResource("Basic.FunctionMarker.Title");
        }
        
        /// <summary>
        /// Always receives the FunctionMarker, even when the click landed on the widget's Border.
        /// </summary>
        public delegate void FunctionMarkerClick(object sender);

        public static FunctionMarker SetUpFunctionMarker(Panel parent, FunctionMarkerClick function, bool isTitleFunctionMarker = false, enumInternIcons selectedMarker = enumInternIcons.Settings)
        {
            // Hidden keeps the layout space. The Border hover highlight only acts while the marker
            // is Visible, so content markers stay inert until someone shows them.
            FunctionMarker functionMarker = new FunctionMarker
                {
                    Visibility = Visibility.Hidden,
                    SelectedIcon = selectedMarker
            };

            functionMarker.functionMarkerClick = function;
            // Both handlers are instance methods of this marker, so they call this marker's
            // delegate whatever element raised the event.
            functionMarker.MouseUp += functionMarker.FunctionMarker_MouseUp;
            functionMarker.TouchDown += functionMarker.FunctionMarker_TouchDown;

            // If the function marker is not the function marker for the widget title, we need to also register the click on the Widget Content Border
            if (!isTitleFunctionMarker)
            {
                // Register on the Widget Content Border
                Border border = parent.Children.OfType<Border>().FirstOrDefault();
                if (border != null)
                {
                    border.Cursor = Cursors.Hand;
                    border.MouseEnter += FunctionMarker_MouseEnter;
                    border.MouseLeave += FunctionMarker_MouseLeave;
                    border.MouseUp += functionMarker.FunctionMarker_MouseUp;
                    border.TouchDown += functionMarker.FunctionMarker_TouchDown;
                    border.Tag = functionMarker.Tag;
                }
                
                // Register MouseEnter and MouseLeave on the Function Marker Content so that the widget stays highlighted as long as one of the function markers has the mouse over it
                functionMarker.MouseEnter += FunctionMarker_MouseEnter;
                functionMarker.MouseLeave += FunctionMarker_MouseLeave;
            }
            // Else, if the function marker is the function marker for the widget title, give the FunctionDot the title style
            else
            {
                functionMarker.FunctionDot.Style = functionMarker.TitleFunctionMarkerStyle;
            }
            // Index 0 makes the marker the first child, which a Panel draws beneath later
            // siblings. Lookups with OfType<Border> still find the border because the marker is
            // not a Border.
            parent.Children.Insert(0, functionMarker);
            return functionMarker;
        }

        /// <summary>
        /// If the sender is the marker, it is passed straight to the delegate. Otherwise the sender
        /// is taken to be the Border, and the first FunctionMarker among its panel siblings is
        /// passed instead.
        /// </summary>
        private void FunctionMarker_Click(object sender)
        {
            FunctionMarker functionMarker = sender as FunctionMarker;
            if (functionMarker != null && functionMarkerClick != null)
            {
                functionMarkerClick(functionMarker);
                return;
            }

            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                if (fe.Parent is Panel parent)
                {
                    FunctionMarker fm = parent.Children.OfType<FunctionMarker>().FirstOrDefault();
                    if (fm != null && functionMarkerClick != null)
                    {
                        functionMarkerClick(fm);
                    }
                }
            }
        }

        private void FunctionMarker_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FunctionMarker_Click(sender);
        }

        private void FunctionMarker_TouchDown(object sender, TouchEventArgs e)
        {
            FunctionMarker_Click(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Static so the same handler instance can be attached to many markers and borders. It
        /// assumes the marker's Parent is a Panel, which SetUpFunctionMarker guarantees.
        /// </summary>
        private static void FunctionMarker_MouseEnter(object sender, MouseEventArgs e)
        {
            FunctionMarker functionMarker = sender as FunctionMarker;
            if (functionMarker != null)
            {
                Border border = ((Panel) functionMarker.Parent).Children.OfType<Border>().FirstOrDefault();
                if (border != null)
                {
                    functionMarker.PreviousColor = border.Background;
                    border.Background = functionMarker.FunctionMarkerColor;
                }
            }
            else
            {
                Border border = sender as Border;
                if (border != null)
                {
                    if (border.Parent is Panel panel)
                    {
                        FunctionMarker fm = panel.Children.OfType<FunctionMarker>().FirstOrDefault();
                        if (fm.Visibility == Visibility.Visible)
                        {
                            fm.PreviousColor = border.Background;
                            // Brushes.Transparent is compared by reference. A border whose
                            // background is exactly that shared brush stays transparent and gets
                            // no hand cursor; any other background is replaced by the marker
                            // color.
                            border.Background = fm.PreviousColor == Brushes.Transparent ? Brushes.Transparent : fm.FunctionMarkerColor;
                            border.Cursor = fm.PreviousColor == Brushes.Transparent ? null : Cursors.Hand;
                        }
                    }
                   
                }
            }
        }

        /// <summary>
        /// ClearValue removes only the local value, so the background falls back to its style or
        /// default value rather than to PreviousColor.
        /// </summary>
        private static void FunctionMarker_MouseLeave(object sender, MouseEventArgs e)
        {
            FunctionMarker functionMarker = sender as FunctionMarker;
            if (functionMarker != null)
            {
                Border border = ((Panel) functionMarker.Parent).Children.OfType<Border>().FirstOrDefault();
                if (border != null)
                {
                    border.ClearValue(BackgroundProperty);
                }
            }
            else
            {
                Border border = sender as Border;
                if (border != null)
                {
                    border.ClearValue(BackgroundProperty);
                    // This also removes the hand cursor assigned during setup, so after the first
                    // leave the cursor comes from the style again.
                    border.ClearValue(CursorProperty);
                }
            }
        }
    }
}
