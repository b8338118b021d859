/*
 * Shows only one modal message window at a time, filled with either a text message or
 * caller-supplied elements, and turns the way it was closed into a nullable result. The result is
 * true or false from the yes/no control. It is null when the close control or Escape cancels, when
 * another box is already open, or on error. The static Show and ShowCustomContent build the
 * window, set its dependency properties and block in ShowDialog, and the Level callback picks the
 * status icon. A yes/no click goes through DoCloseAction, which may await a caller's
 * ProcessClosing check before setting DialogResult. Focus events from cFocusInvoker move the
 * focused element into an overlay decorator to highlight it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using DormeTra.Enums;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Models;
using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Pages.CustomMessageBox
{
    /// <summary>
    /// The custom message box SHOULD ALWAYS be used instead of a WPF builtin one!
    /// </summary>
    public partial class CustomMessageBox : Window, IBlurInvoker, INotifyPropertyChanged
    {
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Set only by Close_Click. Both Show methods read it after ShowDialog returns and report
        /// null instead of the dialog result when it is true.
        /// </summary>
        public bool isCanceled = false;
        /// <summary>
        /// Check run when a yes/no button is pressed. It receives ProcessClosingTag and the pressed
        /// choice, and its result becomes the DialogResult. A null result keeps the window open.
        /// </summary>
        public delegate Task<bool?> ProcessClosingDelegate(object Tag, bool Close);
        public ProcessClosingDelegate ProcessClosing;
        /// <summary>
        /// Value handed back unchanged to ProcessClosing; ShowCustomContent sets it.
        /// </summary>
        public object ProcessClosingTag = null;
        #region Property Section
        public static readonly DependencyProperty CaptionProperty=DependencyProperty.Register("Caption", typeof(string), typeof(CustomMessageBox), new PropertyMetadata(default(string)));
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty=DependencyProperty.Register("Message", typeof(string), typeof(CustomMessageBox), new PropertyMetadata(default(string)));
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty LevelProperty=DependencyProperty.Register("Level", typeof(enumHealthCardStateLevel), typeof(CustomMessageBox), new PropertyMetadata(enumHealthCardStateLevel.Neutral, LevelChanged));

        /// <summary>
        /// Maps the severity to the StatusIcon glyph and colour. The icon is made visible first, so
        /// only Neutral hides it. Colours are looked up by key in application resources, and
        /// FindResource throws if a key is missing. The default branch changes only the glyph and
        /// keeps whatever colour the icon already had. WPF calls this only when the value changes,
        /// so assigning Neutral to a new window does not run it.
        /// </summary>
        static void LevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CustomMessageBox View)) return;
            if (!(e.NewValue is enumHealthCardStateLevel State)) return;
            View.StatusIcon.Visibility=Visibility.Visible;
            switch (State)
            {
               case enumHealthCardStateLevel.Neutral:
                   View.StatusIcon.Visibility=Visibility.Collapsed;
                   View.StatusIcon.SelectedInternIcon=default(enumInternIcons);
                   break;
               case enumHealthCardStateLevel.Ok:
                   View.StatusIcon.SelectedInternIcon=enumInternIcons.Ok;
                   View.StatusIcon.PrimaryIconColor=(SolidColorBrush)Application.Current.FindResource("Color.Green");
                   break;
               case enumHealthCardStateLevel.Warning:
                   View.StatusIcon.SelectedInternIcon=enumInternIcons.ErrorFilledWarning;
                   View.StatusIcon.PrimaryIconColor=(SolidColorBrush)Application.Current.FindResource("Color.Orange");
                   break;
               case enumHealthCardStateLevel.Error:
                   View.StatusIcon.SelectedInternIcon=enumInternIcons.Error;
                   View.StatusIcon.PrimaryIconColor=(SolidColorBrush)Application.Current.FindResource("Color.Red");
                   break;
               case enumHealthCardStateLevel.Information:
                   View.StatusIcon.SelectedInternIcon=enumInternIcons.InformationFilled;
                   View.StatusIcon.PrimaryIconColor=(SolidColorBrush)Application.Current.FindResource("Color.Blue");
                   break;
               default:
                   View.StatusIcon.SelectedInternIcon=enumInternIcons.InformationCircle;
                   break;
            }
        }
        public enumHealthCardStateLevel Level
        { get => (enumHealthCardStateLevel)GetValue(LevelProperty); set => SetValue(LevelProperty, value);}

        public static readonly DependencyProperty HasYesNoButtonsProperty=DependencyProperty.Register("HasYesNoButtons", typeof(bool), typeof(CustomMessageBox), new PropertyMetadata(default(bool)));
        public bool HasYesNoButtons
        {
            get { return (bool)GetValue(HasYesNoButtonsProperty); }
            set { SetValue(HasYesNoButtonsProperty, value); }
        }

		public static readonly DependencyProperty HasYesNoTextProperty=DependencyProperty.Register("HasYesNoText", typeof(bool), typeof(CustomMessageBox), new PropertyMetadata(default(bool)));
		public bool HasYesNoText
        {
            get { return (bool)GetValue(HasYesNoTextProperty); }
            set { SetValue(HasYesNoTextProperty, value); }
        }

        /// <summary>
        /// True only while DoCloseAction awaits ProcessClosing. The setter raises PropertyChanged
        /// only on a real change, so repeated assignments do not refresh bindings.
        /// </summary>
        bool _WaitForClosing = false;
        public bool WaitForClosing
        {
            get => _WaitForClosing;
            set
            {
                if (value != _WaitForClosing)
                {
                    _WaitForClosing = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WaitForClosing)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Property Section

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cFocusInvoker events are static, so ElementGotFocus and ElementLostFocus run for
        /// every element reported there.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            cFocusInvoker.GotFocus += ElementGotFocus;
            cFocusInvoker.LostFocus += ElementLostFocus;
        }

        protected override void OnClosed(EventArgs e)
        {
            cFocusInvoker.GotFocus -= ElementGotFocus;
            cFocusInvoker.LostFocus -= ElementLostFocus;
            base.OnClosed(e);
        }

        /// <summary>
        /// Placeholder holding the old slot of the element currently inside FocusDecorator.
        /// </summary>
        FrameworkElement FocusedPlaceHolder = null;

        private void RestoreFocusedElement()
        {
            if (!(FocusDecorator.Child is FrameworkElement oPrevious) || FocusedPlaceHolder == null) return;
            FocusDecorator.Child = null;
            if (FocusedPlaceHolder.Parent is Decorator oDecorator)
                oDecorator.Child = oPrevious;
            else if (FocusedPlaceHolder.Parent is Panel oPanel)
            {
                oPanel.Children.Insert(oPanel.Children.IndexOf(FocusedPlaceHolder), oPrevious);
                oPanel.Children.Remove(FocusedPlaceHolder);
            }
            FocusedPlaceHolder = null;
        }

        /// <summary>
        /// Show a custommessagebox. If it already exists, bring it to the front
        /// </summary>
        /// <param name="Message">Body of the messagebox</param>
        /// <param name="Caption">Caption of the messagebox</param>
        /// <param name="Level">The Level of this messagebox</param>
        /// <param name="Owner">Window Owner</param>
        /// <param name="HasYesNoButtons">Shows yes and no buttons</param>
        /// <param name="HasYesNoText">Shows yes and no as text</param>
        /// <param name="TopMost">Shows the messagebox on top of all windows</param>
        /// <returns>Returns a value which determines with whichh button the message was closed</returns>
        public static bool? Show(string Message, string Caption = null, enumHealthCardStateLevel Level = enumHealthCardStateLevel.Neutral, Window Owner = null, bool HasYesNoButtons = false, bool HasYesNoText = false, bool TopMost = false)
        {
            try
            {
                // The owner is raised even if it later proves hidden and the box is centred on
                // screen instead.
                if (Owner != null)
                {
                    cUtility.BringWindowToFront(Owner);
                }

                // If any CustomMessageBox is already open, it is shown again and this call returns
                // null at once without waiting for it, which callers cannot tell apart from a
                // cancel.
                Window oExistingWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is CustomMessageBox);

                if (oExistingWindow != null)
                {
                    oExistingWindow.Show();
                    return null;
                }

                CustomMessageBox MBView = new CustomMessageBox();
                MBView.Message = Message;
                MBView.Caption = Caption;
                MBView.Level = Level;
                MBView.HasYesNoButtons = HasYesNoButtons;
                MBView.HasYesNoText = HasYesNoText;
                MBView.Topmost = TopMost;
                // Ownership is taken only from a visible owner; otherwise the box is centred on
                // the screen.
                if (Owner != null && Owner.Visibility == Visibility.Visible)
                {

                    MBView.Owner = Owner;
                }
                else
                {
                    MBView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                // ShowDialog blocks until the window closes. A close through Close_Click sets
                // isCanceled, which turns any result into null; yes/no closes return the
                // DialogResult set in DoCloseAction.
                var Result = MBView.ShowDialog();
                return MBView.isCanceled ? null : Result;
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the box is logged and reported as null,
                // the same value as a cancel.
                LogException(ex);
            }

            return null; // returns if exception thrown
        }

        /// <summary>
        /// Unlike Show, there is no Message text, and the owner is used even when hidden. The
        /// caller's elements are stacked in ContentStackPanel, and an optional processClosing check
        /// is attached only for the lifetime of this dialog.
        /// </summary>
        public static bool? ShowCustomContent(string Caption = null,
                                              enumHealthCardStateLevel Level = enumHealthCardStateLevel.Neutral,
                                              Window Owner = null,
                                              bool HasYesNoButtons = false,
                                              bool HasYesNoText = false,
                                              ProcessClosingDelegate processClosing = null,
                                              object processClosingTag = null,
                                              params FrameworkElement[] ContentElements)
        {
            try
            {
                Window oExistingWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is CustomMessageBox);

                if (oExistingWindow != null)
                {
                    oExistingWindow.Show();
                    return null;
                }

                CustomMessageBox MBView = new CustomMessageBox();
                MBView.Caption = Caption;
                MBView.Level = Level;
                MBView.HasYesNoButtons = HasYesNoButtons;
                MBView.HasYesNoText = HasYesNoText;
                MBView.ProcessClosingTag = processClosingTag;
                foreach (FrameworkElement oContentElement in ContentElements)
                {
                    // Every element except the last gets a 10-unit bottom margin as spacing,
                    // replacing its own margin; with three elements, the first two get it.
                    if (oContentElement != ContentElements.Last())
                        oContentElement.Margin = new Thickness(0, 0, 0, 10);
                    MBView.ContentStackPanel.Children.Add(oContentElement);
                }

                if (Owner != null)
                {
                    MBView.Owner = Owner;
                }
                else
                {
                    MBView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                if (processClosing != null)
                    MBView.ProcessClosing += processClosing;

                // ShowDialog has its own try so that the handler below is always detached even
                // when the dialog throws; the result then stays null.
                bool? isShowDialog = null;
				try
                {
                    isShowDialog = MBView.ShowDialog();
                }
                catch (Exception ex)
                {
                    LogException(ex);
				}
                if (processClosing != null)
                    MBView.ProcessClosing -= processClosing;

				return MBView.isCanceled ? null : isShowDialog;
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return null; // returns if exception thrown
        }

        /// <summary>
        /// Cancel path shared by the close control and Escape. isCanceled makes both Show methods
        /// return null whatever ShowDialog yields.
        /// </summary>
        public void Close_Click()
        {
            DialogResult = null;
            isCanceled = true;
            Close();
        }

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close_Click();
        }

        private void Close_TouchDown(object sender, TouchEventArgs e)
        {
            Close_Click();
            e.Handled = true;
        }

        /// <summary>
        /// Highlights a focused element by lifting it out of its layout into FocusDecorator, which
        /// is positioned on a canvas above the content. The position is taken while the element is
        /// still in this window's tree. A placeholder of the same size and margin then takes its
        /// old slot before it is removed, so the surrounding layout does not shift. Example: a
        /// 100x30 element with margin 5 on every side gives a 110x40 decorator placed 5 units left
        /// of and above the element's origin.
        /// </summary>
        void ElementGotFocus(object sender, EventArgs e)
        {
            try
            {
                FocusBorder.Visibility = Visibility.Visible;
                if (!(sender is FrameworkElement GottenElement)) return;
                if (!FocusBorder.IsVisible) return; //This elements is displayed partly, don't show the focus decorator

                double dActualHeight = GottenElement.ActualHeight;
                double dActualWidth = GottenElement.ActualWidth;
                FrameworkElement oPlaceHolder = new FrameworkElement()
                {
                    Height = dActualHeight,
                    Width = dActualWidth,
                    Margin = GottenElement.Margin
                };

                FocusDecorator.Height = dActualHeight + GottenElement.Margin.Top + GottenElement.Margin.Bottom;
                FocusDecorator.Width = dActualWidth + GottenElement.Margin.Left + GottenElement.Margin.Right;

                Point Position = GottenElement.TransformToAncestor(this).Transform(new Point(0, 0));
                RestoreFocusedElement();

                // A Decorator holds one child, so the placeholder simply replaces it. In a Panel,
                // it is inserted at the element's index, taking over its Grid row and column,
                // before the element is removed.
                if (GottenElement.Parent is Decorator Decorator)
                {
                    Decorator.Child = oPlaceHolder;
                }
                else if (GottenElement.Parent is Panel Panel)
                {
                    if (Panel is Grid)
                    {
                        Grid.SetColumn(oPlaceHolder, Grid.GetColumn(GottenElement));
                        Grid.SetRow(oPlaceHolder, Grid.GetRow(GottenElement));
                    }
                    Panel.Children.Insert(Panel.Children.IndexOf(GottenElement), oPlaceHolder);
                    Panel.Children.Remove(GottenElement);
                }


                Canvas.SetLeft(FocusDecorator, Position.X - GottenElement.Margin.Left);
                Canvas.SetTop(FocusDecorator, Position.Y - GottenElement.Margin.Top);
                // The element can become the decorator's child only after it has been detached
                // from its old parent above.
                FocusedPlaceHolder = oPlaceHolder;
                FocusDecorator.Child = GottenElement;
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Only hides the frame; the element stays inside FocusDecorator.
        /// </summary>
        void ElementLostFocus(object sender, EventArgs e)
        {
            try
            {
                FocusBorder.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Escape cancels like the close control, so the Show methods yield null.
        /// </summary>
        private void CustomMessageBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close_Click();
        }


        /// <summary>
        /// Turns a yes/no choice into the dialog result. Without ProcessClosing, the window closes
        /// at once with that choice. Otherwise WaitForClosing is true while the check is awaited. A
        /// true or false result becomes DialogResult and closes the window, while null or an
        /// exception leaves it open. The finally block always clears WaitForClosing.
        /// </summary>
        async Task DoCloseAction(bool IsClose)
        {
            if (ProcessClosing == null)
            {
                DialogResult=IsClose;
                Close();
                return;
            }
            var CM = System.Reflection.MethodBase.GetCurrentMethod();
            LogMethodBegin(CM);
            try
            {
                WaitForClosing=true;
                var Result = await ProcessClosing?.Invoke(ProcessClosingTag, IsClose);
                if (Result.HasValue)
                {
                    DialogResult = Result;
                    Close();
                }
            }
            catch(Exception ex)
            {
                LogException(ex);
            }
            finally
            {
                WaitForClosing=false;
                LogMethodEnd(CM);
            }
        }
        
		#region IBlurInvoker implementation
		/// <summary>
		/// Reports visibility changes to BlurInvoker, and the active flag mirrors IsVisible, so the
		/// blur state follows whether this window is shown.
		/// </summary>
		public void BlurInvoker_IsActiveChanged(object sender, DependencyPropertyChangedEventArgs e) => BlurInvoker.InvokeVisibilityChanged(this, new EventArgs());
		public bool BlurInvoker_IsActive => IsVisible;
		#endregion

		/// <summary>
		/// In this async void handler, the catch keeps exceptions from DoCloseAction away from the
		/// dispatcher. The event's boolean is passed on as the user's choice.
		/// </summary>
		private async void YesNoButton_ButtonHasBeenClicked(object sender, BooleanEventArgs e)
        {
            try
            {
                await DoCloseAction(e.BooleanArg);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Forwards to YesNoButtonControl so code holding the window can enable or disable the yes
        /// button and set its hover message.
        /// </summary>
        public void SetButtonStateYes(bool Enabled, string MouseOverMessage)
        {
            YesNoButtonControl.SetButtonStateYes(Enabled, MouseOverMessage);
        }

        /// <summary>
        /// Same as SetButtonStateYes, for the no button.
        /// </summary>
        public void SetButtonStateNo(bool Enabled, string MouseOverMessage)
        {
            YesNoButtonControl.SetButtonStateNo(Enabled, MouseOverMessage);
        }

    }
}
