/*
 * Reads one generic credential from the Windows credential store through advapi32 CredRead and
 * copies its UTF-16 blob into a read-only SecureString. It then hands the user name and that
 * password to the caller's cCredential. Once the native buffer has been obtained it is freed with
 * CredFree, and any exception is logged and turned into false.
 */
using LORDALIX.Logging;
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace LORDALIX.Security {
    /// <summary>
    /// Reads generic credentials from the Windows credential store (advapi32 CredRead).
    /// </summary>
    public static class cWindowsCredentialStore {
        private const int CRED_TYPE_GENERIC = 1;

        /// <summary>
        /// Marshal.PtrToStructure copies fields by position, so the order, the field types and the
        /// Unicode strings must match the native CREDENTIAL layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDENTIAL {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, int type, int reservedFlag, out IntPtr credentialPtr);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr cred);

        /// <summary>
        /// Fills user and password of Credential from the generic credential stored under Name.
        /// Returns false when there is no such entry or the store can't be read.
        /// </summary>
        public static bool GetGenericCredential(cCredential Credential, string Name) {
            try {
                // When CredRead fails no buffer is allocated, so the method returns false before
                // the finally that frees it.
                if (!CredRead(Name, CRED_TYPE_GENERIC, 0, out IntPtr CredPtr))
                    return false;
                try {
                    var Cred = (CREDENTIAL)Marshal.PtrToStructure(CredPtr, typeof(CREDENTIAL));
                    var Password = new SecureString();
                    // The blob holds two bytes per character, so a size of 10 gives 5 characters;
                    // integer division drops an odd trailing byte.
                    for (int i = 0; i < Cred.CredentialBlobSize / 2; i++)
                        Password.AppendChar((char)Marshal.ReadInt16(Cred.CredentialBlob, i * 2));
                    // Locked before it is handed out, so the receiver cannot append to the
                    // password.
                    Password.MakeReadOnly();
                    Credential.User = Cred.UserName;
                    Credential.Password = Password;
                    return true;
                }
                finally {
                    // Runs on both success and a marshalling error, so the buffer is released
                    // exactly once. A null Credential also throws here and ends as a logged false.
                    CredFree(CredPtr);
                }
            }
            catch (Exception ex) {
                cLogManager.DefaultLogger.LogException(ex, LogLevels.Error);
            }
            return false;
        }
    }
}
