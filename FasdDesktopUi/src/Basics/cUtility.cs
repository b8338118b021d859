/*
 * Collects static helpers for a WPF desktop client in one class. A window hook answers
 * WM_GETMINMAXINFO by reading the native MINMAXINFO block, setting its maximized position and size
 * from the work area of the monitor nearest the window, and writing it back. It uses the marshaled
 * POINT, RECT and MONITORINFO layouts declared here. Quick-action results become copy text along
 * two parallel chains, plain text and HTML, and each chain appends a description, error, output
 * and measurement section in that order; GetHtmlFrame can then add the clipboard header to an HTML
 * string. The remaining helpers drive focus, a synthetic copy chord, a check-mark flash, a ticker
 * margin animation, value smoothing, phone cleanup and threshold tooltips, and nearly all of them
 * catch and log exceptions, returning whatever they had built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdCockpitBase.Models;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Basics.UserControls;
using FasdDesktopUi.Basics.UserControls.AdaptableIcon;
using static FasdDesktopUi.Basics.UserControls.QuickActionStatusMonitor;
using DormeTra.Enums;
using MaterialIcons;


namespace FasdDesktopUi.Basics
{
    /// <summary>
    /// All members are static and keep no state between calls; the structs below mirror native
    /// layouts, so their field order must stay as it is for marshaling to work.
    /// </summary>
    public static class cUtility
    {
        /// <summary>
        /// Sequential layout makes the two ints match the native point structure, so it can sit
        /// inside MINMAXINFO when that block is copied to and from unmanaged memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

        }



        /// <summary>
        /// Declared as a class rather than a struct so GetMonitorInfo receives it by reference and
        /// fills rcMonitor, rcWork and dwFlags in place on the same instance the caller reads
        /// afterwards.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// The native call reads this size field to know which structure it was given, so it is
            /// initialised from the marshaled size of this class; every new instance carries it
            /// already.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            /// <summary>
            /// Both rectangles come back in virtual-screen coordinates, and rcWork is the monitor
            /// area minus space reserved by docked bars such as the taskbar.
            /// </summary>
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// A C# struct defaults to sequential layout, so even without an attribute the four ints
        /// keep the left, top, right, bottom order the native rectangle uses inside MONITORINFO.
        /// </summary>
        public struct RECT
        {
            public int left, top, right, bottom;

            /// <summary>
            /// The all-zero rectangle; ToString compares against it, and it also counts as IsEmpty
            /// because left is not less than right.
            /// </summary>
            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Width takes the absolute difference, so it is never negative, while Height below is
            /// plain bottom minus top and turns negative when bottom lies above top; for left 100,
            /// right 40 Width is 60.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }
            }
            public int Height { get { return bottom - top; } }
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            public bool IsEmpty
            {
                get
                {
                    // A rectangle is empty when it has zero or inverted extent on either axis, so
                    // RECT(10, 0, 10, 50) is empty even though its height is 50.
                    return (left >= right || top >= bottom);
                }
            }

            public override string ToString()
            {
                // Uses the field-wise equality operator, so any rectangle whose four values are
                // all zero prints the short form.
                if (this == RECT.Empty)
                { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary>
            /// Equality is field by field through the operator below; the hash simply adds the four
            /// fields, so equal rectangles always hash alike while, for example, (1, 2, 3, 4) and
            /// (4, 3, 2, 1) collide.
            /// </summary>
            public override bool Equals(object obj)
            {
                // A value of any other type, or null, is never equal, which keeps the unboxing
                // cast below from throwing.
                if (!(obj is RECT))
                { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not guaranteed to be unique)</summary>
            public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            { return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom); }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            { return !(rect1 == rect2); }
        }

        /// <summary>
        /// Field order follows the native block Windows passes with WM_GETMINMAXINFO; only
        /// ptMaxSize and ptMaxPosition are changed here, and the other points go back as received.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        /// <summary>
        /// Fills the MONITORINFO instance passed in for the given monitor handle.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Asks Windows to make the given window the foreground window; Windows may decline when
        /// the calling process may not change the foreground, and then the call returns false.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetForegroundWindow();

        // Make sure the send keystrokes go to this application 
        // see http://www.pinvoke.net/default.aspx/user32.setforegroundwindow

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

        /// <summary>
        /// Steps a displayed number toward a target, one call per step. Rising: 10 to 50 gives 30,
        /// then 50; 10 to 25 jumps straight to 25. Falling: 100 to 30 removes ceil(70 / 7) = 10 and
        /// gives 90; 31 to 30 removes ceil(0.14) = 1 and lands on 30.
        /// </summary>
        public static int SmoothedInt(int oldValue, int newValue)
        {
            // asymmetric smoothing :
            // Increasing values are applied fast (at most 20 per step), to keep the ui up to date.
            // Decreasing values approach the new value by a seventh of the difference per step.

            if (oldValue < newValue)
            {
                // A gap of exactly 20 also takes the capped step, which lands on the target
                // anyway.
                if (newValue - oldValue >= 20) { return oldValue + 20; }
                return newValue;
            }

            if (oldValue > newValue)
            {
                // Dividing by 7.0 keeps the fraction; rounding it up with Ceiling means every
                // falling step moves by at least 1, so repeated calls always reach the target and
                // never stall above it.
                double diff = (oldValue - newValue) / 7.0;
                // The result never drops below newValue, because the ceiling of a seventh of a
                // positive whole-number gap is never larger than the gap itself.
                return Convert.ToInt32(oldValue - Math.Ceiling(diff));
            }

            return oldValue;
        }

        /// <summary>
        /// Has the shape of an HwndSourceHook so it can be added to a window's HwndSource; it acts
        /// only on the min-max query and leaves handled as it was for every other message, so their
        /// normal processing still runs.
        /// </summary>
        public static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Windows sends this before maximizing or resizing, and rewriting the reply is
                // what keeps a maximized window inside the work area rather than over reserved
                // bars.
                case 0x0024:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Marking it handled stops WPF from passing the message on, so the MINMAXINFO
                    // edited in place is what Windows uses.
                    handled = true;
                    break;
            }

            // Zero is the usual reply to this message; for messages left unhandled WPF ignores the
            // returned value.
            return (IntPtr)0;
        }

        /// <summary>
        /// Shows a green success icon for transitionTimeInMilliSeconds, then puts back the icon and
        /// colour that were showing. It sets dependency properties and awaits, so it must be called
        /// on the UI thread, where the continuation resumes on the same dispatcher.
        /// </summary>
        public static async Task ChangeIconToCheck(AdaptableIcon copyIcon, int transitionTimeInMilliSeconds = 500)
        {
            try {
                // If the icon already shows success, a flash is already running; returning here
                // keeps a second call from saving the success icon as the one to restore, which
                // would leave the check mark showing for good.
                if (copyIcon.SelectedInternIcon == enumInternIcons.success) { return; }

                // ReadLocalValue captures only the locally set colour, not one coming from a style
                // or inheritance, so the restore below puts back exactly the local state from
                // before.
                object currentPrimaryIconColorValue = copyIcon.ReadLocalValue(AdaptableIcon.PrimaryIconColorProperty);
                (enumInternIcons? tempSelectedInternIcon, enumInternGif? selectedGif, MaterialIconType? tempSelectedMaterialIcon, enumCountryCode? tempSelectedCountryCode) tempSelectedIcon = copyIcon.GetCurrentIcon();
                copyIcon.SelectedInternIcon = enumInternIcons.success;
                copyIcon.PrimaryIconColor = (SolidColorBrush)Application.Current.FindResource("Color.Green");
                // Any change other code makes to the icon during this delay is overwritten by the
                // restore that follows.
                await Task.Delay(transitionTimeInMilliSeconds);
                copyIcon.SetIcon(tempSelectedIcon);
                copyIcon.SetValue(AdaptableIcon.PrimaryIconColorProperty, currentPrimaryIconColorValue);
            } catch (Exception ex) { cLogManager.LogException(ex); }
        }

        /// <summary>
        /// Makes text that is wider than its container scroll back and forth by animating its left
        /// margin. It reads ActualWidth of the parent, so it only gives a useful offset after
        /// layout has run.
        /// </summary>
        public static void SetTickerTextAnimation(FrameworkElement TickerElement, FrameworkElement ParentElement)
        {
            try {
                // set width to current, so size can be measured
                ParentElement.Width = ParentElement.ActualWidth;
                // remove trimming, so the full single lined text width can be measured
                if (TickerElement is TextBlock textBlock)
                {
                    textBlock.TextTrimming = TextTrimming.None;
                }
                // ask how large it wants to be without any size constraint
                TickerElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // DesiredSize now holds the full single-line width, not the width the layout had
                // given the element.
                Size desiredSize = TickerElement.DesiredSize;

                // Positive only when the text is wider than the parent; for a 300-wide text in a
                // 180-wide parent the offset is 120 pixels. The width and trimming changes above
                // stay in place even when the method returns below.
                double animationOffset = desiredSize.Width - ParentElement.ActualWidth;

                // text fits into the parent, so no need to animate
                if (animationOffset <= 0) { return; }

                // The slide runs from 0.5 seconds to this time and covers the offset at 60 pixels
                // per second: an offset of 120 gives 120 / 60 + 0.5 = 2.5 seconds, so two seconds
                // of movement.
                double animationTimePerKeyFrameInSeconds = (animationOffset / 60.0) + 0.5;

                // AutoReverse plays the frames backwards after each forward run, and Forever
                // repeats the pair, giving a back-and-forth scroll that never stops on its own.
                ThicknessAnimationUsingKeyFrames animation = new ThicknessAnimationUsingKeyFrames
                {
                    RepeatBehavior = RepeatBehavior.Forever,
                    AutoReverse = true
                };

                // The first frame holds the margin at zero for half a second so the start of the
                // text stays readable before it moves.
                animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
                // A left margin of minus the offset shifts the text left until its right end lines
                // up with the parent's right edge.
                animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(-animationOffset, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(animationTimePerKeyFrameInSeconds))));
                // This frame holds the end position for another half second, so with the example
                // offset the forward run lasts 3 seconds and the reverse run 3 more.
                animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(-animationOffset, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(animationTimePerKeyFrameInSeconds + 0.5))));

                // BeginAnimation replaces any animation already running on the margin, so calling
                // this again after a resize starts over with the new offset instead of stacking.
                TickerElement.BeginAnimation(FrameworkElement.MarginProperty, animation);
            } catch (Exception ex) { cLogManager.LogException(ex); }
        }

        /// <summary>
        /// Edits the MINMAXINFO block that lParam points to, so Windows reads the new maximized
        /// bounds from the same memory.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the native block into a managed struct; changes reach Windows only through
            // the write-back at the end.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            const int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // The nearest-monitor flag makes the lookup pick the closest monitor even when the
            // window is not on any of them.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;

                // The maximized position is relative to the monitor's own top-left corner, so the
                // work area's offset from the monitor origin is used. Example: monitor 1920,0 to
                // 3840,1080 with a 60-wide bar on its left gives work area 1980,0 to 3840,1080 and
                // a position of 60,0.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // The maximized size is the work area's size; in the example 3840 - 1980 = 1860
                // wide and 1080 high, so the bar stays visible.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // The write-back also runs when no monitor was found, and then hands Windows back the
            // values it supplied.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// The handle is zero until the window's native handle has been created, in which case the
        /// foreground request has no window to raise; Focus then moves WPF keyboard focus to the
        /// window.
        /// </summary>
        public static void BringWindowToFront(Window w)
        {
            IntPtr handle = new WindowInteropHelper(w).Handle;
            SetForegroundWindow(handle);
            w.Focus();
        }

        /// <summary>
        /// Sends the copy chord to whatever window is in the foreground, which can belong to
        /// another application.
        /// </summary>
        public static void SendCtrlCToCurrentWindow()
        {
            IntPtr activeWindow = GetForegroundWindow();

            const uint KEYEVENTF_KEYUP = 0x0002;
            uint KEYDOWN = 0x0000;
            byte CONTROLCODE = 17; // CONTROL Keystroke

            // Reasserting the current foreground window before typing aims the synthetic keys at
            // it; they go to whichever control there has keyboard focus.
            SetForegroundWindow(activeWindow);
            // The order matters: control down, key 67 down, key 67 up, control up, so the target
            // sees the key while control is held; releasing control first would deliver the plain
            // key.
            keybd_event(CONTROLCODE, 0, KEYDOWN, 0);
            keybd_event(67, 0, KEYDOWN, 0);
            keybd_event(67, 0, KEYEVENTF_KEYUP, 0);
            keybd_event(CONTROLCODE, 0, KEYEVENTF_KEYUP, 0);
        }

        /// <summary>
        /// Reduces a phone number to digits only, or returns the input as given when it contains
        /// any letter. Example: "+49 (30) 123-45" loses its spaces, then its first three
        /// characters, then every non-digit, giving "3012345".
        /// </summary>
        public static string CleanPhoneString(string input)
        {
            // Starting from the input means a failure before any cleanup returns it unchanged; a
            // null input makes Any throw, which is logged, and null comes back.
            string result = input;
            try {
                // if there is a letter in the input, we assume it's not a phone number at all, so kaboom no number
                if (input.Any(inputChar => char.IsLetter(inputChar))) { return result; }

                // remove a leading country code like +49
                result = input.Replace(" ", "");
                if (result.StartsWith("+"))
                {
                    // Exactly three characters are dropped, the plus sign and the two after it; an
                    // input of "+1" makes Remove throw, which is logged, and the space-free "+1"
                    // is returned.
                    result = result.Remove(0, 3);
                }

                // Every remaining non-digit, such as brackets, dashes or slashes, is removed here.
                result = new string(result.Where(inputChar => char.IsDigit(inputChar)).ToArray());
            } catch (Exception ex) { cLogManager.LogException(ex); }
            return result;
        }

        /// <summary>
        /// Builds the plain-text copy of a quick-action run. Each section builder catches its own
        /// errors, so one failing section does not drop the others; a null copyData fails at the
        /// first line and gives an empty result.
        /// </summary>
        public static string GetQuickActionAsciiString(cQuickActionCopyData copyData, cFasdQuickAction quickActionDefinition)
        {
            string result = string.Empty;
            try {
                // ResultCode is read through ?. so a run without any output counts as successful
                // in the description.
                result += GetQuickActionAsciiDescriptionString(copyData.Name, copyData.AffectedDeviceName, copyData.WasRunningOnAffectedDevice, copyData.ExecutionTime, copyData.QuickActionOutput?.ResultCode);
                result += GetQuickActionAsciiErrorString(copyData.QuickActionOutput?.ErrorDescription);
                result += GetQuickActionAsciiOutputString(copyData.QuickActionOutput, quickActionDefinition);
                result += GetQuickActionAsciiValueComparisonString(copyData.MeasureValues);
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Chooses the local or remote template and fills placeholders 0 to 3 with name, device,
        /// execution time and status; "g" gives short date and short time in the current culture. A
        /// missing result code or ResultOk gives the success text, ExecutionError the error text,
        /// any other code an empty status.
        /// </summary>
        private static string GetQuickActionAsciiDescriptionString(string quickActionName, string deviceName, bool wasRunningOnAffectedDevice, DateTime executionTime, enumQuickActionSuccess? quickActionStatus)
        {
            string result = string.Empty;
            try {
                string status = string.Empty;
                if (quickActionStatus is null or enumQuickActionSuccess.ResultOk)
                {
                    status = cMultiLanguageSupport.GetItem("QuickAction.Copy.RevisionStatus.Successfull");
                } else if (quickActionStatus is enumQuickActionSuccess.ExecutionError)
                {
                    status = cMultiLanguageSupport.GetItem("QuickAction.Copy.RevisionStatus.Error");
                }

                result = string.Format(wasRunningOnAffectedDevice ? cMultiLanguageSupport.GetItem("QuickAction.Remote.Copy.Description") : cMultiLanguageSupport.GetItem("QuickAction.Local.Copy.Description"),
                                       quickActionName,
                                       deviceName,
                                       executionTime.ToString("g"),
                                       status);
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// The error text follows a blank line, keeping it apart from the description; blank or
        /// whitespace-only messages add nothing.
        /// </summary>
        private static string GetQuickActionAsciiErrorString(string errorMessage)
        {
            string result = string.Empty;
            try {
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    result = "\n\n" + errorMessage;
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Renders the output in one of three shapes chosen by its runtime type; a null output or
        /// any other type matches no case and yields an empty string.
        /// </summary>
        private static string GetQuickActionAsciiOutputString(cQuickActionOutput quickActionOutput, cFasdQuickAction quickActionDefinition)
        {
            string result = string.Empty;
            try {
                // When the run reported an error, the error section already carries the message,
                // so no output is written.
                if (!string.IsNullOrWhiteSpace(quickActionOutput?.ErrorDescription)) { return result; }
                switch (quickActionOutput)
                {
                    case cQuickActionOutputSingle singleOutput:
                        {
                            // A single output with no value adds nothing, not even the label.
                            if (singleOutput.Value == null) { return result; }

                            result += "\n\n";
                            result += cMultiLanguageSupport.GetItem("QuickAction.Copy.Output") + " ";
                            result += singleOutput.GetDisplayValue(quickActionDefinition.ColumnOutputFormattings);
                            break;
                        }
                    case cQuickActionOutputList listOutput:
                        {
                            result += "\n\n";
                            result += cMultiLanguageSupport.GetItem("QuickAction.Copy.Output") + "\n";

                            // The header takes its keys from the first row only, so every row is
                            // expected to share those columns; an empty list throws here, which is
                            // logged, and only the label is kept.
                            foreach (KeyValuePair<string, object> columnData in listOutput.Values[0])
                            {
                                // A column with a formatting entry shows its configured display
                                // name, or is skipped entirely when hidden; columns without an
                                // entry show their raw key.
                                if (quickActionDefinition.ColumnOutputFormattings != null && quickActionDefinition.ColumnOutputFormattings.TryGetValue(columnData.Key, out var columnOutputFormatting))
                                {
                                    if (columnOutputFormatting.Hidden) { continue; }

                                    result += columnOutputFormatting.Names.GetValue();
                                }
                                else
                                {
                                    result += columnData.Key;
                                }

                                // Every name, the last included, is followed by the separator, so
                                // two columns give "Name | Size | ".
                                result += " | ";
                            }


                            // Each row starts on a new line and lists its cells in column order,
                            // each followed by the separator, like "a | 1 | ".
                            for (int rowIndex = 0; rowIndex < listOutput.Values.Count; rowIndex++)
                            {
                                result += "\n";

                                for (int columnIndex = 0; columnIndex < listOutput.Values[rowIndex].Count; columnIndex++)
                                {
                                    string singleValueText = listOutput.GetDisplayValue(rowIndex, columnIndex, quickActionDefinition.ColumnOutputFormattings);

                                    // Cells whose display text is blank are left out rather than
                                    // written empty, so which cells appear is decided by
                                    // GetDisplayValue, with no hidden check here.
                                    if (string.IsNullOrWhiteSpace(singleValueText)) { continue; }

                                    result += singleValueText;
                                    result += " | ";
                                }
                            }

                            break;
                        }
                    // Objects are written as one "label: value" line per property, in the order of
                    // Values.
                    case cQuickActionOutputObject objectOutput:
                        result += "\n\n";
                        result += cMultiLanguageSupport.GetItem("QuickAction.Copy.Output") + "\n";

                        for (int propertyIndex = 0; propertyIndex < objectOutput.Values.Count; propertyIndex++)
                        {
                            KeyValuePair<string, object> objectPropertyValues = objectOutput.Values[propertyIndex];

                            // Hidden properties are skipped whole, label included.
                            if (quickActionDefinition.ColumnOutputFormattings != null && quickActionDefinition.ColumnOutputFormattings.TryGetValue(objectPropertyValues.Key, out var columnOutputFormatting))
                            {
                                if (columnOutputFormatting.Hidden) { continue; }

                                result += columnOutputFormatting.Names.GetValue();
                            }
                            else
                            {
                                result += objectPropertyValues.Key;
                            }

                            result += ": ";

                            string singleValueText = objectOutput.GetDisplayValue(propertyIndex, quickActionDefinition.ColumnOutputFormattings);
                            // Appending null adds nothing, so a blank value leaves the line as
                            // "label: ".
                            result += !string.IsNullOrWhiteSpace(singleValueText) ? singleValueText : null;

                            result += "\n";
                        }

                        break;
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Lists each measured value as "name: before ➜ after", adding the difference in brackets
        /// when one is present, e.g. "name: 80 ➜ 20 (∆ 60)", each number formatted by the measure's
        /// display type.
        /// </summary>
        private static string GetQuickActionAsciiValueComparisonString(List<cQuickActionMeasureValue> measureValues)
        {
            string result = string.Empty;
            try {
                // A missing or empty list adds nothing, not even the heading.
                if (measureValues == null || measureValues.Count <= 0) { return result; }

                result += "\n\n" + cMultiLanguageSupport.GetItem("QuickAction.Copy.Measure");

                foreach (cQuickActionMeasureValue measureValue in measureValues)
                {
                    // The inner try makes one bad measure drop only its own line; the remaining
                    // measures are still written.
                    try {
                        string preValue = cHealthCardStateBase.GetDisplayValue(measureValue.Value, measureValue.Display);
                        string postValue = cHealthCardStateBase.GetDisplayValue(measureValue.PostValue, measureValue.Display);
                        string difference = string.Empty;

                        if (measureValue.Difference != null)
                        {
                            difference = " (∆ " + cHealthCardStateBase.GetDisplayValue(measureValue.Difference, measureValue.Display) + ")";
                        }

                        // Names come in the protocol language from the health card configuration,
                        // not through the multi-language lookup used for the labels.
                        result += $"\n{measureValue.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage)}: {preValue} ➜ {postValue}{difference}";
                    } catch (Exception ex) { cLogManager.LogException(ex); }
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Adds the Windows clipboard HTML header, whose fields give character offsets of the
        /// document and fragment. Start offsets are fixed and end offsets grow with the content:
        /// content of 20 characters gives EndFragment 0000000161 and EndHTML 0000000193.
        /// </summary>
        public static string GetHtmlFrame(string Content)
        {
            // D10 pads to ten digits, so the header keeps the same length for any content length,
            // which is what lets the start offsets stay fixed.
            string endFragment = (Content.Length + 141).ToString("D10");
            string endHtml = (Content.Length + 173).ToString("D10");
            return ("Version:0.9\r\n" +
                "StartHTML:0000000105\r\n" +
                $"EndHTML:{endHtml}\r\n" +
                "StartFragment:0000000139\r\n" +
                $"EndFragment:{endFragment}\r\n" +
                "<html><body><!--StartFragment-->\r\n" +
                $"{Content}\r\n" +
                $"<!--EndFragment--></body></html>");
        }

        /// <summary>
        /// HTML counterpart of the plain-text builder, with the same four sections, order and
        /// failure behaviour; the result is a bare fragment without the clipboard header.
        /// </summary>
        public static string GetQuickActionHtmlString(cQuickActionCopyData copyData, cFasdQuickAction quickActionDefinition)
        {
            string result = string.Empty;
            try {
                result += GetQuickActionHtmlDescriptionString(copyData.Name, copyData.AffectedDeviceName, copyData.WasRunningOnAffectedDevice, copyData.ExecutionTime, copyData.QuickActionOutput?.ResultCode);
                result += GetQuickActionHtmlErrorString(copyData.QuickActionOutput?.ErrorDescription);
                result += GetQuickActionHtmlOutputString(copyData.QuickActionOutput, quickActionDefinition);
                result += GetQuickActionHtmlValueComparisonString(copyData.MeasureValues);
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Same status rules as the plain-text version, but it fills the Html variants of the local
        /// and remote templates.
        /// </summary>
        private static string GetQuickActionHtmlDescriptionString(string quickActionName, string deviceName, bool wasRunningOnAffectedDevice, DateTime executionTime, enumQuickActionSuccess? quickActionStatus)
        {
            string result = string.Empty;
            try {
                string status = string.Empty;
                if (quickActionStatus is null or enumQuickActionSuccess.ResultOk)
                {
                    status = cMultiLanguageSupport.GetItem("QuickAction.Copy.RevisionStatus.Successfull");
                } else if (quickActionStatus is enumQuickActionSuccess.ExecutionError)
                {
                    status = cMultiLanguageSupport.GetItem("QuickAction.Copy.RevisionStatus.Error");
                }

                result = string.Format(wasRunningOnAffectedDevice ? cMultiLanguageSupport.GetItem("QuickAction.Remote.Copy.Description.Html") : cMultiLanguageSupport.GetItem("QuickAction.Local.Copy.Description.Html"),
                                       quickActionName,
                                       deviceName,
                                       executionTime.ToString("g"),
                                       status);
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// The error is shown as a red paragraph after a line break; blank messages add nothing.
        /// </summary>
        private static string GetQuickActionHtmlErrorString(string errorMessage)
        {
            string result = string.Empty;
            try {
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    result = "<br/>" +
                             "<p style=\"color:red\">" +
                             errorMessage +
                             "</p>";
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Mirrors the plain-text output builder, but writes a paragraph for single values and
        /// bordered tables for lists and objects.
        /// </summary>
        public static string GetQuickActionHtmlOutputString(cQuickActionOutput quickActionOutput, cFasdQuickAction quickActionDefinition)
        {
            string result = string.Empty;
            try {
                if (!string.IsNullOrWhiteSpace(quickActionOutput?.ErrorDescription)) { return result; }

                // The line break is added before the type is checked, so a null or unknown output,
                // or a single output without a value, returns just "<br/>".
                result += "<br/>";

                switch (quickActionOutput)
                {
                    case cQuickActionOutputSingle singleOutput:
                        {
                            if (singleOutput.Value == null) { return result; }
                            // Only this case reads the definition through ?., so a null definition
                            // still renders a single value.
                            string singleValueText = singleOutput.GetDisplayValue(quickActionDefinition?.ColumnOutputFormattings);
                            result += "<p>" + cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Html") + " " + singleValueText + "</p>";


                            break;
                        }
                    case cQuickActionOutputList listOutput:
                        {
                            result += "<p>" + cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Html") + "</p>";
                            // The header row is built from the first row's keys, with hidden
                            // columns left out, as in the plain-text version.
                            result += "<table border=\"1\">";

                            result += "<tr>";
                            foreach (KeyValuePair<string, object> columnData in listOutput.Values[0])
                            {
                                string columnName = string.Empty;
                                if (quickActionDefinition.ColumnOutputFormattings != null && quickActionDefinition.ColumnOutputFormattings.TryGetValue(columnData.Key, out cColumnOutputFormatting columnOutputFormatting))
                                {
                                    if (columnOutputFormatting.Hidden) { continue; }

                                    columnName = columnOutputFormatting.Names.GetValue();
                                }
                                else
                                {
                                    columnName = columnData.Key;
                                }
                                result += "<th align=\"left\">";
                                result += columnName;
                                result += "</th>";
                            }
                            result += "</tr>";

                            // Rows follow with one cell per non-blank display value; blank cells
                            // are omitted rather than written as empty cells, so a row can hold
                            // fewer cells than the header.
                            for (int rowIndex = 0; rowIndex < listOutput.Values.Count; rowIndex++)
                            {
                                result += "<tr>";

                                for (int columnIndex = 0; columnIndex < listOutput.Values[rowIndex].Count; columnIndex++)
                                {
                                    string singleValueText = listOutput.GetDisplayValue(rowIndex, columnIndex, quickActionDefinition.ColumnOutputFormattings);

                                    if (string.IsNullOrWhiteSpace(singleValueText)) { continue; }

                                    result += "<td>";
                                    result += singleValueText;
                                    result += "</td>";
                                }
                                result += "</tr>";
                            }
                            result += "</table>";

                            break;
                        }
                    // Objects become a two-column table, label in the first cell and value in the
                    // second.
                    case cQuickActionOutputObject objectOutput:
                        result += "<p>" + cMultiLanguageSupport.GetItem("QuickAction.Copy.Output.Html") + "</p>";
                        result += "<table border=\"1\">";

                        for (int propertyIndex = 0; propertyIndex < objectOutput.Values.Count; propertyIndex++)
                        {
                            KeyValuePair<string, object> objectPropertyValues = objectOutput.Values[propertyIndex];
                            // The raw key is the default label; a formatting entry replaces it
                            // with the display name or, when hidden, skips the whole row.
                            string propertyName = objectPropertyValues.Key;

                            if (quickActionDefinition.ColumnOutputFormattings != null && quickActionDefinition.ColumnOutputFormattings.TryGetValue(objectPropertyValues.Key, out var columnOutputFormatting))
                            {
                                if (columnOutputFormatting.Hidden) { continue; }

                                propertyName = columnOutputFormatting.Names.GetValue();
                            }

                            result += "<tr>";
                            result += "<td>";
                            result += propertyName;
                            result += "</td>";

                            result += "<td>";
                            string singleValueText = objectOutput.GetDisplayValue(propertyIndex, quickActionDefinition.ColumnOutputFormattings);
                            // A blank value appends null, which adds nothing and leaves an empty
                            // cell.
                            result += !string.IsNullOrWhiteSpace(singleValueText) ? singleValueText : null;
                            result += "</td>";

                            result += "</tr>";
                        }
                        result += "</table>";

                        break;
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Same content as the plain-text measurement section, with each measure in its own
        /// paragraph and its name in bold.
        /// </summary>
        public static string GetQuickActionHtmlValueComparisonString(List<cQuickActionMeasureValue> measureValues)
        {
            string result = string.Empty;
            try {
                if (measureValues == null || measureValues.Count <= 0) { return result; }

                result += "<p>" + cMultiLanguageSupport.GetItem("QuickAction.Copy.Measure.Html") + "</p>";

                foreach (cQuickActionMeasureValue measureValue in measureValues)
                {
                    // Per-measure try, so one failure drops only that paragraph.
                    try {
                        string preValue = cHealthCardStateBase.GetDisplayValue(measureValue.Value, measureValue.Display);
                        string postValue = cHealthCardStateBase.GetDisplayValue(measureValue.PostValue, measureValue.Display);
                        string difference = string.Empty;

                        if (measureValue.Difference != null)
                        {
                            difference = $" (∆ {cHealthCardStateBase.GetDisplayValue(measureValue.Difference, measureValue.Display)})";
                        }

                        result += "<p>";
                        result += "<b>" + $"{measureValue.Names.GetValue(cF4SDCockpitXmlConfig.Instance.HealthCardConfig.ProtocollLanguage)}: " + "</b>" + $"{preValue} ➜ {postValue}{difference}";
                        result += "</p>";
                    } catch (Exception ex) { cLogManager.LogException(ex); }
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }

            return result;
        }

        /// <summary>
        /// Fills the three texts of a threshold tooltip: the current value and the warning and
        /// error limits. Which limits show depends on the definition's runtime type, checked in the
        /// order level, version, date-time, translation; any other type clears both limits.
        /// Exceptions, such as from a null value or definition, are logged and leave the texts set
        /// so far.
        /// </summary>
        public static void FillTresholdToolTip(cStateThresholdValues _v, StatusTreshholdTooltip _t)
        {
            try {
                // The raw value is set first and stays unless the translation branch below
                // replaces it with a translated text.
                string t = cHealthCardStateBase.GetDisplayValue(_v.Value, _v.StateDefinition.DisplayType, false, _v.ReferenceDays);
                _t.rawValue.Text = t;
                {
                    if (_v.StateDefinition is cHealthCardStateLevel levelData)
                    {
                        // Level limits use the definition's own display type, so they read in the
                        // same units as the value.
                        t = cHealthCardStateBase.GetDisplayValue(levelData.Warning, _v.StateDefinition.DisplayType, false, _v.ReferenceDays);
                        _t.tresholdWarning.Text = t;
                        t = cHealthCardStateBase.GetDisplayValue(levelData.Error, _v.StateDefinition.DisplayType, false, _v.ReferenceDays);
                        _t.tresholdError.Text = t;
                    } else if (_v.StateDefinition is cHealthCardStateVersion versionData)
                    {
                        t = cHealthCardStateBase.GetDisplayValue(versionData.Warning, _v.StateDefinition.DisplayType, false, _v.ReferenceDays);
                        _t.tresholdWarning.Text = t;
                        t = cHealthCardStateBase.GetDisplayValue(versionData.Error, _v.StateDefinition.DisplayType, false, _v.ReferenceDays);
                        _t.tresholdError.Text = t;
                    } else if (_v.StateDefinition is cHealthCardStateDateTime dateTimeData)
                    {
                        // Date-time limits are stored as hours and always shown as a duration,
                        // whatever display type the definition has.
                        t = cHealthCardStateBase.GetDisplayValue(dateTimeData.WarningHours, enumHealthCardDisplayTypes.Duration, false, _v.ReferenceDays);
                        _t.tresholdWarning.Text = t;
                        t = cHealthCardStateBase.GetDisplayValue(dateTimeData.ErrorHours, enumHealthCardDisplayTypes.Duration, false, _v.ReferenceDays);
                        _t.tresholdError.Text = t;
                    } else if (_v.StateDefinition is cHealthCardStateTranslation translationData)
                    {
                        // Resolves the referenced translator by name; when the result is not a
                        // cHealthCardTranslator, only the raw value is shown and the limit texts
                        // keep their earlier content.
                        var xTranslationData = cF4SDHealthCardConfig.GetTranslationsWithName(translationData, translationData.Translation);

                        // The value is matched as text, so a number and its string form find the
                        // same entry.
                        string strVal = _v.Value.ToString();

                        if (xTranslationData is cHealthCardTranslator translationDataInternal)
                        {
                            t = null;

                            cHealthCardTranslator.cEntry selectedEntry = null;

                            // The first entry listing the value, compared case-insensitively and
                            // culture-invariantly, wins; later matching entries are ignored.
                            foreach (cHealthCardTranslator.cEntry entry in translationDataInternal.Translations)
                            {
                                if (entry.Values.Any(v => v.Equals(strVal, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    selectedEntry = entry;
                                    break;
                                }
                            }

                            // Without a match the default entry is used.
                            if (selectedEntry == null)
                            {
                                selectedEntry = translationDataInternal.DefaultTranslation;
                                t = translationDataInternal.DefaultTranslation.Translation.GetValue(_v.Value.ToString());
                            }

                            // The selected entry's translation is read with the raw value passed
                            // as its second argument; only when no entry exists at all does the
                            // raw string show.
                            if (selectedEntry == null) { t = _v.Value.ToString(); }
                            else { t = selectedEntry.Translation.GetValue(null, _v.Value.ToString()); }

                            _t.rawValue.Text = t;

                            // The warning text joins the translations of all warning-level entries
                            // with single spaces, in list order.
                            string warningText = "";
                            foreach (var entry in translationDataInternal.Translations.Where(v => v.StateLevel == enumHealthCardStateLevel.Warning))
                            {
                                if (warningText != "") { warningText += " "; }

                                warningText += entry.Translation.GetValue();
                            }

                            string errorText = "";
                            foreach (var entry in translationDataInternal.Translations.Where(v => v.StateLevel == enumHealthCardStateLevel.Error))
                            {
                                if (errorText != "") { errorText += " "; }

                                errorText += entry.Translation.GetValue();
                            }

                            // The default entry counts too when it has warning or error level, and
                            // goes last: entries A and B plus a warning-level default C give "A B
                            // C".
                            if (translationDataInternal.DefaultTranslation.StateLevel == enumHealthCardStateLevel.Warning)
                            {
                                if (warningText != "") { warningText += " "; }

                                warningText += translationDataInternal.DefaultTranslation.Translation.GetValue();
                            }

                            if (translationDataInternal.DefaultTranslation.StateLevel == enumHealthCardStateLevel.Error)
                            {
                                if (errorText != "") { errorText += " "; }

                                errorText += translationDataInternal.DefaultTranslation.Translation.GetValue();
                            }



                            // Both limit fields are overwritten, even with empty text, so no text
                            // from an earlier value remains.
                            _t.tresholdWarning.Text = warningText;
                            _t.tresholdError.Text = errorText;
                        }
                    } else
                    {
                        /* handling of byte and strings is obsolete for now */
                        _t.tresholdWarning.Text = "";
                        // Other definition types have no limits to show, so both fields are
                        // emptied while the raw value stays.
                        _t.tresholdError.Text = "";
                    }
                }
            } catch (Exception ex) { cLogManager.LogException(ex); }
        }
    }
}
