/*
 * Asks the user for an account and password in the Windows credential dialog (credui) and returns
 * them as a cCredential; null when the dialog is cancelled or fails. Nothing is stored.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using LORDALIX.Logging;
using LORDALIX.Security;

namespace FasdDesktopUi.Basics
{
    /// <summary>
    /// The user dialog is driven entirely by the native call below; this class adds the buffers,
    /// flags and the mapping to a cCredential.
    /// </summary>
    public static class cInputCredentials
    {
        /// <summary>
        /// Sequential layout with Unicode strings lets the struct marshal field by field to what
        /// credui reads, so the field order must stay as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        /// <summary>
        /// These limits size the StringBuilder buffers and are also passed as the maximum lengths,
        /// so each buffer is as large as the length the dialog may fill.
        /// </summary>
        private const int CREDUI_MAX_USERNAME_LENGTH = 513;
        private const int CREDUI_MAX_PASSWORD_LENGTH = 256;
        private const int CREDUI_FLAGS_DO_NOT_PERSIST = 0x2;
        private const int CREDUI_FLAGS_EXCLUDE_CERTIFICATES = 0x8;
        private const int CREDUI_FLAGS_GENERIC_CREDENTIALS = 0x40000;
        private const int CREDUI_FLAGS_ALWAYS_SHOW_UI = 0x80;
        private const int NO_ERROR = 0;

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern int CredUIPromptForCredentials(ref CREDUI_INFO creditUR, string targetName, IntPtr reserved1, int iError,
            StringBuilder userName, int maxUserName, StringBuilder password, int maxPassword, [MarshalAs(UnmanagedType.Bool)] ref bool pfSave, int flags);

        /// <summary>
        /// Shows the dialog on every call and returns a new credential marked Valid, or null on
        /// cancel, an empty account name or an exception, which is logged.
        /// </summary>
        public static cCredential GetCredentials(string caption, string message)
        {
            var CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                var info = new CREDUI_INFO
                {
                    pszCaptionText = caption,
                    pszMessageText = message
                };
                // cbSize can only be set once the struct exists; Marshal.SizeOf gives its
                // unmanaged size, which the dialog checks.
                info.cbSize = Marshal.SizeOf(info);

                var user = new StringBuilder(CREDUI_MAX_USERNAME_LENGTH);
                var password = new StringBuilder(CREDUI_MAX_PASSWORD_LENGTH);
                bool save = false;
                int flags = CREDUI_FLAGS_GENERIC_CREDENTIALS | CREDUI_FLAGS_ALWAYS_SHOW_UI | CREDUI_FLAGS_DO_NOT_PERSIST | CREDUI_FLAGS_EXCLUDE_CERTIFICATES;

                // The caption doubles as the target name, and a null caption becomes an empty
                // string; error code 0 shows no earlier failed attempt.
                int result = CredUIPromptForCredentials(ref info, caption ?? string.Empty, IntPtr.Zero, 0,
                    user, CREDUI_MAX_USERNAME_LENGTH, password, CREDUI_MAX_PASSWORD_LENGTH, ref save, flags);
                // A nonzero result, as on cancel, and an empty account name both lead to null, so
                // callers need only a null check.
                if (result != NO_ERROR || user.Length == 0)
                    return null;

                var credential = new cCredential { User = user.ToString() };
                credential.SetPassword(password.ToString());
                credential.Valid = true;
                // The builder is emptied once SetPassword has the text.
                password.Clear();
                return credential;
            }
            catch (Exception E)
            {
                cLogManager.LogException(E);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }
    }
}
