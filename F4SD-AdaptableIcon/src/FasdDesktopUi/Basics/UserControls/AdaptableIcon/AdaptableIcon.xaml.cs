/*
 * Hosts one icon inside a Border and a Grid, and acts as a command source. The four Selected*
 * dependency properties pick the kind of icon, and their shared callback records that choice in
 * the single cIconInformation instance. The appearance properties (sizes, colours, padding and
 * corner radius) share a second callback, which copies their current values into the same
 * instance. Both paths end in UpdateIconInformation, which asks cIconPainter for a fresh element
 * to place in MainGrid and then restyles IconBorder. Releasing the left mouse button or touching
 * the control runs Command, but only when it reports that it can execute.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DormeTra.Enums;
using LORDALIX.Logging;
using MaterialIcons;

namespace FasdDesktopUi.Basics.UserControls.AdaptableIcon
{
    /// <summary>
    /// Interaktionslogik für AdaptableIcon.xaml
    /// </summary>
    public partial class AdaptableIcon : UserControl, ICommandSource
    {
        #region Variables

        /// <summary>
        /// The one mutable description of the icon, shared by both property callbacks and passed to
        /// cIconPainter.GetIcon. It keeps the last selected icon kind until another selection
        /// replaces it.
        /// </summary>
        private readonly cIconPainter.cIconInformation iconInformation = new cIconPainter.cIconInformation();

        #endregion

        #region Constructors

        public AdaptableIcon()
        {
            // Creates IconBorder and MainGrid, which UpdateIcon and UpdateIconBorder write to.
            InitializeComponent();
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Runs the command when the left mouse button is released over the control. Nothing
        /// happens when Command is null or when CanExecute returns false. Any exception thrown by
        /// the command is logged and not rethrown, so a failing command never escapes this handler.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            try
            {
                if (Command == null)
                {
                    return;
                }
                if (!Command.CanExecute(CommandParameter))
                {
                    return;
                }

                // A RoutedCommand is executed with CommandTarget so that it is routed from that
                // element. Any other ICommand receives only the parameter.
                if (Command is RoutedCommand command)
                {
                    command.Execute(CommandParameter, CommandTarget);
                }
                else
                {
                    Command.Execute(CommandParameter);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Uses the same checks and dispatch as OnMouseLeftButtonUp, but runs as soon as a finger
        /// touches the control rather than on release.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            try
            {
                if (Command == null)
                {
                    return;
                }
                if (!Command.CanExecute(CommandParameter))
                {
                    return;
                }

                if (Command is RoutedCommand command)
                {
                    command.Execute(CommandParameter, CommandTarget);
                }
                else
                {
                    Command.Execute(CommandParameter);
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Name of the most recently recorded icon, set by cIconInformation from the enum member
        /// name. It is not cleared when a selection is set back to null.
        /// </summary>
        public string IconName
        { get => iconInformation?.IconName; }

        /// <summary>
        /// The command to invoke when this button is activated.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
          DependencyProperty.Register("Command",
            typeof(ICommand), typeof(AdaptableIcon),
            new PropertyMetadata((ICommand)null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The parameter that will be passed to the Command.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter",
                typeof(object), typeof(AdaptableIcon),
                new PropertyMetadata((object)null));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The element at which the command will be targeted.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget",
                typeof(IInputElement), typeof(AdaptableIcon),
                new PropertyMetadata((IInputElement)null));

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        


        /// <summary>
        /// Brush painted behind the icon by IconBorder. Like the other appearance properties below,
        /// a change here rebuilds the icon element and reapplies the border through
        /// IconInformationChanged.
        /// </summary>
        public Brush IconBackgroundColor
        {
            get
            {
                return (Brush)GetValue(IconBackgroundColorProperty);
            }
            set
            {
                SetValue(IconBackgroundColorProperty, value);
            }
        }
        public static readonly DependencyProperty IconBackgroundColorProperty =
            DependencyProperty.Register(
                "IconBackgroundColor",
                typeof(Brush),
                typeof(AdaptableIcon),
                new PropertyMetadata(Brushes.Transparent, IconInformationChanged)
            );

        public double IconHeight
        {
            get
            {
                return (double)GetValue(IconHeightProperty);
            }
            set
            {
                SetValue(IconHeightProperty, value);
            }
        }
        /// <summary>
        /// Together with IconWidth, this sets the outer size of IconBorder, and that size includes
        /// BorderPadding. With the defaults of 30 and 7.5, the icon gets 30 - 2 × 7.5 = 15 units in
        /// each direction.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register(
                "IconHeight",
                typeof(double),
                typeof(AdaptableIcon),
                new PropertyMetadata(30.0, IconInformationChanged)
            );

        public double IconWidth
        {
            get
            {
                return (double)GetValue(IconWidthProperty);
            }
            set
            {
                SetValue(IconWidthProperty, value);
            }
        }
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register(
                "IconWidth",
                typeof(double),
                typeof(AdaptableIcon),
                new PropertyMetadata(30.0, IconInformationChanged)
            );

        public Thickness BorderPadding
        {
            get
            {
                return (Thickness)GetValue(BorderPaddingProperty);
            }
            set
            {
                SetValue(BorderPaddingProperty, value);
            }
        }
        public static readonly DependencyProperty BorderPaddingProperty =
            DependencyProperty.Register(
                "BorderPadding",
                typeof(Thickness),
                typeof(AdaptableIcon),
                new PropertyMetadata(new Thickness(7.5), IconInformationChanged)
            );

        public CornerRadius IconCornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(IconCornerRadiusProperty);
            }
            set
            {
                SetValue(IconCornerRadiusProperty, value);
            }
        }
        public static readonly DependencyProperty IconCornerRadiusProperty =
            DependencyProperty.Register(
                "IconCornerRadius",
                typeof(CornerRadius),
                typeof(AdaptableIcon),
                new PropertyMetadata(new CornerRadius(5), IconInformationChanged)
            );

        /// <summary>
        /// Typed as SolidColorBrush, unlike SecondaryIconColor. It fills the main path of built-in
        /// icons and is the foreground of Material icons.
        /// </summary>
        public SolidColorBrush PrimaryIconColor
        {
            get
            {
                return (SolidColorBrush)GetValue(PrimaryIconColorProperty);
            }
            set
            {
                SetValue(PrimaryIconColorProperty, value);
            }
        }
        public static readonly DependencyProperty PrimaryIconColorProperty =
            DependencyProperty.Register(
                "PrimaryIconColor",
                typeof(SolidColorBrush),
                typeof(AdaptableIcon),
                new PropertyMetadata(Brushes.Black, IconInformationChanged)
            );

        /// <summary>
        /// Used only by built-in icons, where it fills the second path, which is drawn over the
        /// primary one.
        /// </summary>
        public Brush SecondaryIconColor
        {
            get
            {
                return (Brush)GetValue(SecondaryIconColorProperty);
            }
            set
            {
                SetValue(SecondaryIconColorProperty, value);
            }
        }
        public static readonly DependencyProperty SecondaryIconColorProperty =
            DependencyProperty.Register(
                "SecondaryIconColor",
                typeof(Brush),
                typeof(AdaptableIcon),
                new PropertyMetadata(Brushes.White, IconInformationChanged)
            );

        // internal Icons
        public enumInternIcons? SelectedInternIcon
        {
            get
            {
                return (enumInternIcons?)GetValue(SelectedInternIconProperty);
            }
            set
            {
                SetValue(SelectedInternIconProperty, value);
            }
        }
        /// <summary>
        /// The four Selected* properties share SelectedIconChanged. WPF calls it only when the
        /// value actually changes, so assigning the same icon twice does not redraw.
        /// </summary>
        public static readonly DependencyProperty SelectedInternIconProperty =
            DependencyProperty.Register(
                "SelectedInternIcon",
                typeof(enumInternIcons?),
                typeof(AdaptableIcon),
                new PropertyMetadata(null, SelectedIconChanged), ValidateInternIcon
            );
        private static bool ValidateInternIcon(object o)
        {
            return true;
        }        

        // internal Gif icons
        public enumInternGif? SelectedInternGif
        {
            get
            {
                return (enumInternGif?)GetValue(SelectedInternGifProperty);
            }
            set
            {
                SetValue(SelectedInternGifProperty, value);
            }
        }
        public static readonly DependencyProperty SelectedInternGifProperty =
            DependencyProperty.Register(
                "SelectedInternGif",
                typeof(enumInternGif?),
                typeof(AdaptableIcon),
                new PropertyMetadata(null, SelectedIconChanged)
            );
        // materialIcons
        public MaterialIconType? SelectedMaterialIcon
        {
            get
            {
                return (MaterialIconType?)GetValue(SelectedMaterialIconProperty);
            }
            set
            {
                SetValue(SelectedMaterialIconProperty, value);
            }
        }
        public static readonly DependencyProperty SelectedMaterialIconProperty =
            DependencyProperty.Register(
                "SelectedMaterialIcon",
                typeof(MaterialIconType?),
                typeof(AdaptableIcon),
                new PropertyMetadata(null, SelectedIconChanged)
            );

        // CountryCodeIcons
        public enumCountryCode? SelectedCountryCode
        {
            get
            {
                return (enumCountryCode?)GetValue(SelectedCountryCodeProperty);
            }
            set
            {
                SetValue(SelectedCountryCodeProperty, value);
            }
        }
        public static readonly DependencyProperty SelectedCountryCodeProperty =
            DependencyProperty.Register(
                "SelectedCountryCode",
                typeof(enumCountryCode?),
                typeof(AdaptableIcon),
                new PropertyMetadata(null, SelectedIconChanged)
            );

        #endregion

        #region methods

        /// <summary>
        /// Shared callback of the appearance properties. It never changes which icon is shown; it
        /// only refreshes sizes, colours and the border.
        /// </summary>
        private static void IconInformationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is AdaptableIcon ai)
                {
                    ai.UpdateIconInformation();
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Records a new icon selection and redraws. In the designer it returns before touching
        /// anything, so no icon appears at design time. The runtime type of the new value alone
        /// decides which cIconInformation.UpdateIconInformation overload runs. A null NewValue
        /// matches none of them, so clearing a selection keeps the previous icon kind and the old
        /// icon is drawn again.
        /// </summary>
        private static void SelectedIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(d))
                {
                    return;
                }
                if (!(d is AdaptableIcon ai))
                {
                    return;
                }
                if (e.NewValue is enumInternIcons)
                {
                    var newValue = (enumInternIcons)e.NewValue;
                    ai.iconInformation.UpdateIconInformation(newValue);
                }
                if (e.NewValue is enumInternGif)
                {
                    var newValue = (enumInternGif)e.NewValue;
                    ai.iconInformation.UpdateIconInformation(newValue);
                }
                if (e.NewValue is MaterialIconType)
                {
                    var newValue = (MaterialIconType)e.NewValue;
                    ai.iconInformation.UpdateIconInformation(newValue);
                }
                if (e.NewValue is enumCountryCode)
                {
                    var newValue = (enumCountryCode)e.NewValue;
                    ai.iconInformation.UpdateIconInformation(newValue);
                }
                
                // Runs for every change, including null, so the current sizes and colours are
                // copied in before the element is rebuilt.
                ai.UpdateIconInformation();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Renders once after XAML attribute values have been applied. Default values fire no
        /// property callbacks, so without this call a control left at its defaults would never get
        /// its border styled.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            UpdateIconInformation();
        }

        /// <summary>
        /// Returns all four selections at once, so a caller can save the current icon and later
        /// restore it through SetIcon.
        /// </summary>
        public (enumInternIcons? internIcon, enumInternGif? internGif, MaterialIconType? materialIcon, enumCountryCode? countryCode) GetCurrentIcon()
        {
            return (
                SelectedInternIcon,
                SelectedInternGif,
                SelectedMaterialIcon,
                SelectedCountryCode
            );
        }

        /// <summary>
        /// Assigns the four selections in a fixed order, each through its property so that
        /// SelectedIconChanged runs for it. cIconInformation keeps only the last kind it recorded.
        /// So when several values are non-null, the last one in this order whose value actually
        /// changed wins; for example, (null, null, a Material icon, DE) shows the DE flag. Null
        /// entries never reset the icon that is shown.
        /// </summary>
        public void SetIcon((enumInternIcons? internIcon, enumInternGif? internGif, MaterialIconType? materialIcon, enumCountryCode? countryCode) IconValues)
        {
            try
            {
                SelectedInternIcon = IconValues.internIcon;
                SelectedInternGif = IconValues.internGif;
                SelectedMaterialIcon = IconValues.materialIcon;
                SelectedCountryCode = IconValues.countryCode;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        /// <summary>
        /// Copies the current sizes and colours into iconInformation before calling UpdateIcon,
        /// because cIconPainter reads colours only from that object. The border is restyled last.
        /// </summary>
        private void UpdateIconInformation()
        {
            try
            {
                iconInformation.IconHeightInPx = IconHeight;
                iconInformation.IconWidthInPx = IconWidth;
                iconInformation.PrimaryIconColor = PrimaryIconColor;
                iconInformation.SecondaryIconColor = SecondaryIconColor;
                UpdateIcon();
                UpdateIconBorder();
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        private void UpdateIcon()
        {
            try
            {
                // The old element is removed first, so MainGrid never holds more than one icon.
                // When GetIcon returns null, for example for a country code without a flag, the
                // grid stays empty.
                MainGrid.Children.Clear();

                FrameworkElement icon = cIconPainter.GetIcon(iconInformation);
                if (icon != null)
                {
                    MainGrid.Children.Add(icon);
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }
        private void UpdateIconBorder()
        {
            try
            {
                // IconBorder gets an explicit Height and Width equal to the icon size, so the
                // control's own size follows IconHeight and IconWidth.
                IconBorder.Background = IconBackgroundColor;
                IconBorder.Height = IconHeight;
                IconBorder.Width = IconWidth;
                IconBorder.CornerRadius = IconCornerRadius;
                IconBorder.Padding = BorderPadding;
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex);
            }
        }

        #endregion
    }
}
