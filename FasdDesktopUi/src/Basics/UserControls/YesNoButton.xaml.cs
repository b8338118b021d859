/*
 * Shows a confirm choice and a cancel choice, each a panel holding an icon and a text. Two flags
 * decide whether icons and texts appear, and IsClosingBusy hides both while it is set; the three
 * change callbacks recompute the derived YesNoButtonsVisible and YesNoTextVisible values that the
 * XAML binds to. A mouse-up or touch on a panel reads that panel's boolean Tag and raises the
 * bubbling ButtonHasBeenClicked event with it, unless that side was switched off.
 * SetButtonStateYes and SetButtonStateNo queue that switching, plus a hover hint, onto the UI
 * thread.
 */
using FasdDesktopUi.Basics.UserControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORDALIX.Logging;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Effects;
using FasdDesktopUi.Pages.DetailsPage;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MaterialIcons;
using System.Security.Principal;

namespace FasdDesktopUi.Basics.UserControls
{
    /// <summary>
    /// Interaktionslogik für YesNoButton.xaml
    /// </summary>
    public partial class YesNoButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Click gates for the confirm and cancel sides, changed only by SetButtonStateYes and
        /// SetButtonStateNo. They are needed because those methods disable only the inner icon and
        /// text, while the outer panel that receives the click stays enabled.
        /// </summary>
        private bool ButtonOkEnabled = true;
        private bool ButtonCancelEnabled = true;

        public YesNoButton()
        {
            InitializeComponent();
        }

        #region public HasYesNoButtons
        public bool HasYesNoButtons
        {
            get { return (bool)GetValue(HasYesNoButtonsProperty); }
            set { SetValue(HasYesNoButtonsProperty, value); }
        }

        public static readonly DependencyProperty HasYesNoButtonsProperty = DependencyProperty.Register(
          "HasYesNoButtons", typeof(bool), typeof(YesNoButton),
          new PropertyMetadata(false, new PropertyChangedCallback(HasYesNoButtonsChangedCallback)));

        /// <summary>
        /// Derived value: icons show only when requested and no close is in progress. For example,
        /// HasYesNoButtons true with IsClosingBusy true gives false.
        /// </summary>
        public static void HasYesNoButtonsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            YesNoButton control = d as YesNoButton;
            if (control == null)
                return;
            control.YesNoButtonsVisible = control.HasYesNoButtons && (!control.IsClosingBusy);
        }
        #endregion public HasYesNoButtons

        #region public HasYesNoText
        public bool HasYesNoText
        {
            get { return (bool)GetValue(HasYesNoTextProperty); }
            set { SetValue(HasYesNoTextProperty, value); }
        }

        public static readonly DependencyProperty HasYesNoTextProperty = DependencyProperty.Register(
          "HasYesNoText", typeof(bool), typeof(YesNoButton),
          new PropertyMetadata(false, new PropertyChangedCallback(HasYesNoTextChangedCallback)));

        public static void HasYesNoTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            YesNoButton control = d as YesNoButton;
            if (control == null)
                return;
            control.YesNoTextVisible = control.HasYesNoText && (!control.IsClosingBusy);
        }
        #endregion public HasYesNoText

        #region public IsClosingBusy
        public bool IsClosingBusy
        {
            get { return (bool)GetValue(IsClosingBusyProperty); }
            set { SetValue(IsClosingBusyProperty, value); }
        }

        public static readonly DependencyProperty IsClosingBusyProperty = DependencyProperty.Register(
          "IsClosingBusy", typeof(bool), typeof(YesNoButton),
          new PropertyMetadata(false, new PropertyChangedCallback(IsClosingBusyChangedCallback)));

        /// <summary>
        /// Recomputes both derived flags, so setting busy hides icons and texts together, and
        /// clearing it restores whatever HasYesNoButtons and HasYesNoText ask for.
        /// </summary>
        public static void IsClosingBusyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            YesNoButton control = d as YesNoButton;
            if (control == null)
                return;
            control.YesNoTextVisible = control.HasYesNoText && (!control.IsClosingBusy);
            control.YesNoButtonsVisible = control.HasYesNoButtons && (!control.IsClosingBusy);
        }
        #endregion public IsClosingBusy

        #region public YesNoButtonsVisible
        /// <summary>
        /// Plain backing field rather than a dependency property; the setter raises PropertyChanged
        /// only on a real change, which is what the element bindings on the icons listen to.
        /// </summary>
        private bool _YesNoButtonsVisible;
        public bool YesNoButtonsVisible
        {
            get { return _YesNoButtonsVisible; }
            set
            {
                if (value != _YesNoButtonsVisible)
                {
                    _YesNoButtonsVisible = value;
                    if (null != PropertyChanged)
                        PropertyChanged(this, new PropertyChangedEventArgs("YesNoButtonsVisible"));
                }
            }
        }
        #endregion public YesNoButtonsVisible

        #region public YesNoTextVisible
        /// <summary>
        /// Same pattern as YesNoButtonsVisible, driving the visibility of the two text blocks.
        /// </summary>
        private bool _YesNoTextVisible;
        public bool YesNoTextVisible
        {
            get { return _YesNoTextVisible; }
            set
            {
                if (value != _YesNoTextVisible)
                {
                    _YesNoTextVisible = value;
                    if (null != PropertyChanged)
                        PropertyChanged(this, new PropertyChangedEventArgs("YesNoTextVisible"));
                }
            }
        }
        #endregion public YesNoTextVisible

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by the mouse and touch handlers. The confirm panel carries Tag true and the
        /// cancel panel Tag false; any element without a boolean Tag is ignored.
        /// </summary>
        private void DialogButton_Click(object sender) // sender shall be a Panel (Stackpanel)
        {
            try
            {
                var s = sender as FrameworkElement;
                if (s is null)
                    return;
                bool result;
                if (s.Tag is bool)
                    result = (bool)s.Tag;
                else
                    return;

                // Drops the click when its side has been switched off, e.g. Tag true while
                // ButtonOkEnabled is false raises nothing.
                if ((result && !ButtonOkEnabled) || !result && !ButtonCancelEnabled)
                    return;

                // Bubbles up the element tree, so any ancestor registered for ButtonHasBeenClicked
                // receives the choice in BooleanEventArgs.
                RaiseEvent(new BooleanEventArgs(ButtonHasBeenClickedEvent, result));
            }
            catch (Exception Ex)
            {
                cLogManager.LogException(Ex, LogLevels.Error);
            }
        }

        private void DialogButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogButton_Click(sender);
        }

        private void DialogButton_TouchDown(object sender, TouchEventArgs e)
        {
            DialogButton_Click(sender);
            e.Handled = true;
        }

        public delegate void BooleanEventHandlerDelegate(object sender, BooleanEventArgs e);
        /// <summary>
        /// Registered as a bubbling routed event with its own handler type; the CLR event below
        /// only forwards add and remove to AddHandler and RemoveHandler.
        /// </summary>
        public static readonly RoutedEvent ButtonHasBeenClickedEvent = EventManager.RegisterRoutedEvent("ButtonHasBeenClicked", RoutingStrategy.Bubble, typeof(BooleanEventHandlerDelegate), typeof(YesNoButton));

        public event BooleanEventHandlerDelegate ButtonHasBeenClicked
        {
            add { AddHandler(ButtonHasBeenClickedEvent, value); }
            remove { RemoveHandler(ButtonHasBeenClickedEvent, value); }
        }

        /// <summary>
        /// Switches the confirm side and sets its hover hint. The work is queued with BeginInvoke,
        /// so callers on any thread may use it, but the change lands later and ButtonOkEnabled is
        /// not yet updated when this method returns.
        /// </summary>
        public void SetButtonStateYes(bool Enabled, String MouseOverMessage)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    ToolTip tooltip = null;
                    // A null or empty message yields a null tooltip, which removes any hint set
                    // before.
                    if (!String.IsNullOrEmpty(MouseOverMessage))
                    {
                        tooltip = new ToolTip();
                        tooltip.Content = MouseOverMessage;
                    }

                    // Only the parts currently shown are toggled; a hidden icon or text keeps its
                    // earlier IsEnabled value, while the click gate below is always updated.
                    if (YesNoButtonsVisible)
                        ConfirmButton.IsEnabled = Enabled;
                    if (YesNoTextVisible)
                        ConfirmText.IsEnabled = Enabled;

                    StackPanelConfirm.ToolTip = tooltip;
                    ButtonOkEnabled = Enabled;
                } catch(Exception Ex)
                {
                    cLogManager.LogException(Ex, LogLevels.Error);
                }
                
            }));
        }

        /// <summary>
        /// Cancel-side counterpart of SetButtonStateYes, acting on CancelButton, CancelText,
        /// StackPanelCancel and ButtonCancelEnabled.
        /// </summary>
        public void SetButtonStateNo(bool Enabled, String MouseOverMessage)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    ToolTip tooltip = null;
                    if (!String.IsNullOrEmpty(MouseOverMessage))
                    {
                        tooltip = new ToolTip();
                        tooltip.Content = MouseOverMessage;
                    }

                    if (YesNoButtonsVisible)
                        CancelButton.IsEnabled = Enabled;
                    if (YesNoTextVisible)
                        CancelText.IsEnabled = Enabled;
                    StackPanelCancel.ToolTip = tooltip;
                    ButtonCancelEnabled = Enabled;
                } catch (Exception Ex)
                {
                    cLogManager.LogException(Ex, LogLevels.Error);
                }
            }));
        }
    }
}
