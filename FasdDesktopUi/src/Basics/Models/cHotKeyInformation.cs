/*
 * Describes one hotkey: its names per language, its modifier keys, its main key and an optional
 * alternative key. It also turns a WPF Key into the short text shown to users. GetKeyDisplayString
 * starts from the enum name and replaces it with a symbol or short label for arrows, numeric-pad
 * operators, zero keys and a few named keys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;

namespace FasdDesktopUi.Basics.Models
{
    public class cHotKeyInformation
    {
        public cMultiLanguageDictionary Names { get; set; } = new cMultiLanguageDictionary();
        public List<ModifierKeys> Modifiers { get; set; } = new List<ModifierKeys>();
        public Key HotKey { get; set; }
        public Key? AlternativeKey { get; set; }

        /// <summary>
        /// Works on any key passed in, not only HotKey or AlternativeKey. Unlisted keys keep their
        /// enum name, so Key.A shows as "A" but Key.D1 shows as "D1", because only D0 and NumPad0
        /// map to a digit.
        /// </summary>
        public string GetKeyDisplayString(Key key)
        {
            string display = key.ToString();

            try
            {
                switch (key)
                {
                    case Key.Tab:
                        display = "Tab ↹";
                        break;

                    case Key.Return:
                        display = "Enter ↲";
                        break;

                    case Key.Escape:
                        display = "ESC";
                        break;

                    case Key.Space:
                        // Space is shown as a run of five spaces rather than a word.
                        display = "     ";
                        break;

                    case Key.Left:
                        display = "←";
                        break;

                    case Key.Up:
                        display = "↑";
                        break;

                    case Key.Right:
                        display = "→";
                        break;

                    case Key.Down:
                        display = "↓";
                        break;

                    case Key.Multiply:
                        display = "*";
                        break;

                    case Key.Add:
                    case Key.OemPlus:
                        display = "+";
                        break;

                    case Key.Subtract:
                    case Key.OemMinus:
                        display = "-";
                        break;

                    // The numeric-pad separator keeps its enum name.
                    case Key.Separator:
                        break;

                    case Key.Decimal:
                        display = ",";
                        break;

                    case Key.Divide:
                        display = "/";
                        break;

                    case Key.D0:
                    case Key.NumPad0:
                        display = "0";
                        break;

                    default:
                        // nothing to do
                        break;
                }
            }
            catch (Exception error)
            {
                // On an exception the warning is logged and the enum name is returned.
                cLogManager.LogException(error, LogLevels.warn);
            }

            return display;
        }

    }
}
