/*
 * Global hotkeys of the program through user32: each definition (id, modifier keys, key, action)
 * is registered for the given window, whose message hook runs the action of the hotkey that
 * Windows reports with WM_HOTKEY. IsKeyDown reads the current state of a virtual key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics
{
    public class cHotKeyManager
    {
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Added to every registration, so holding down a hotkey does not produce repeated
        /// WM_HOTKEY messages.
        /// </summary>
        private const uint MOD_NOREPEAT = 0x4000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// The only keys IsKeyDown can be asked about.
        /// </summary>
        public enum VirtualKeyStates : int
        {
            VK_CONTROL = 0x11,
            VK_MENU = 0x12,
            VK_F3 = 0x72
        }

        public class cHotKeyDefinition
        {
            /// <summary>
            /// Passed to RegisterHotKey and compared with the wParam of WM_HOTKEY; WndProc runs the
            /// first definition with a matching id, so ids should differ.
            /// </summary>
            public int Id { get; set; }
            /// <summary>
            /// The entries are OR'ed together, so duplicates do not matter; an empty list registers
            /// the key with MOD_NOREPEAT only.
            /// </summary>
            public List<ModifierKeys> Modifier { get; set; } = new List<ModifierKeys>();
            public Key Key { get; set; }
            public Action HotKeyAction { get; set; }
        }

        private readonly IntPtr windowHandle;
        private readonly List<cHotKeyDefinition> hotKeyDefinitions;
        private HwndSource hwndSource;

        public cHotKeyManager(IntPtr windowHandle, List<cHotKeyDefinition> hotKeyDefinitions)
        {
            this.windowHandle = windowHandle;
            // A null list becomes empty: nothing is registered, but the message hook is still
            // added.
            this.hotKeyDefinitions = hotKeyDefinitions ?? new List<cHotKeyDefinition>();
            RegisterHotKeys();
        }

        private void RegisterHotKeys()
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // FromHwnd returns null for a window that is not a WPF HwndSource; the hotkeys are
                // then still registered, but no hook runs their actions.
                hwndSource = HwndSource.FromHwnd(windowHandle);
                hwndSource?.AddHook(WndProc);

                foreach (var hotKey in hotKeyDefinitions)
                {
                    // The ModifierKeys flags (Alt 1, Control 2, Shift 4, Windows 8) are the same
                    // values that RegisterHotKey expects.
                    uint modifiers = hotKey.Modifier.Aggregate(MOD_NOREPEAT, (all, modifier) => all | (uint)modifier);
                    uint virtualKey = (uint)KeyInterop.VirtualKeyFromKey(hotKey.Key);
                    // Example: Control and Alt with F3 give modifiers 0x4000 | 2 | 1 = 0x4003 and
                    // virtual key 0x72. A failure, such as the combination being held by another
                    // window, is only logged and the remaining definitions are still registered.
                    if (!RegisterHotKey(windowHandle, hotKey.Id, modifiers, virtualKey))
                        cLogManager.LogEntry($"Could not register hotkey {hotKey.Id} ({string.Join("+", hotKey.Modifier)}+{hotKey.Key}), error {Marshal.GetLastWin32Error()}", LogLevels.Warning);
                }
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        /// <summary>
        /// Return values are ignored; afterwards the hook is removed and hwndSource is null.
        /// RegisterHotKeys is private, so registering again needs a new manager.
        /// </summary>
        public void UnRegisterHotKeys()
        {
            try
            {
                foreach (var hotKey in hotKeyDefinitions)
                    UnregisterHotKey(windowHandle, hotKey.Id);
                hwndSource?.RemoveHook(WndProc);
                hwndSource = null;
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
        }

        public bool IsKeyDown(VirtualKeyStates key)
        {
            try
            {
                // The high-order bit is set while the key is down.
                return (GetKeyState((int)key) & 0x8000) != 0;
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            return false;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Other messages pass through with handled left false.
            if (msg != WM_HOTKEY)
                return IntPtr.Zero;

            var hotKey = hotKeyDefinitions.FirstOrDefault(definition => definition.Id == wParam.ToInt32());
            // A WM_HOTKEY with an unknown id, or a definition without an action, is left unhandled
            // for other hooks.
            if (hotKey?.HotKeyAction != null)
            {
                hotKey.HotKeyAction();
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
