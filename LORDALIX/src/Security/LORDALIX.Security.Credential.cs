/*
 * Holds one named account (user, domain and a SecureString password) and converts it into the
 * forms other code needs: a domain or UPN account name, an HTTP Basic credential value, a
 * NetworkCredential and a Windows logon token. An account is filled either from a Credential
 * element of the configuration, with the password decoded by cSecurePassword, or from the Windows
 * credential store when the element names a store entry. LoadListFromXml builds a dictionary of
 * these accounts keyed by Name. The logon token is obtained lazily on the first read of UserHandle
 * and lives until Dispose closes it. Load and logon errors are logged, not thrown.
 */
using LORDALIX.Logging;
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace LORDALIX.Security {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Text;
    using System.Xml;

    public class cCredential : IDisposable, ICloneable {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, IntPtr lpszPassword, LogonType dwLogonType, LogonProvider dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hHandle);

        /// <summary>
        /// The key under which LoadListFromXml stores the credential; entries without a Name are
        /// dropped there.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The User setter also writes this field when the assigned value carries a domain part.
        /// </summary>
        public string Domain;
        string privUser;
        /// <summary>
        /// Splits a qualified name. For "DOM\acct" the text before the backslash becomes Domain and
        /// the text after it becomes the user; for "acct@dom" the roles of the two parts swap. The
        /// backslash form is checked first, only the first two split parts are used, and a plain
        /// name leaves Domain unchanged.
        /// </summary>
        public string User {
            get {
                return privUser;
            }
            set {
                if (value == null) {
                    privUser = null;
                    return;
                }
                if (value.Contains('\\')) {
                    string[] UserDomainArr = value.Split(new char[] { '\\' } );
                    Domain = UserDomainArr[0];
                    privUser = UserDomainArr[1];
                    return;
                }
                if (value.Contains('@')) {
                    string[] UserDomainArr = value.Split(new char[] { '@' });
                    Domain = UserDomainArr[1];
                    privUser = UserDomainArr[0];
                    return;
                }
                privUser = value;
            }
        }

        /// <summary>
        /// Null when no password was loaded. The conversion methods marshal it to unmanaged memory.
        /// </summary>
        public SecureString Password;
        /// <summary>
        /// Set to true when an XML load reaches its end, or to the result of the credential store
        /// lookup. It is not reset at the start of a load.
        /// </summary>
        public bool Valid;

        IntPtr privUserHandle = IntPtr.Zero;
        /// <summary>
        /// Logs on at the first read and caches the token. A failed logon yields IntPtr.Zero, so
        /// every later read calls LogonUser again. The handle belongs to this object and Dispose
        /// closes it.
        /// </summary>
        public IntPtr UserHandle {
            get {
                if (privUserHandle == IntPtr.Zero) {
                    privUserHandle = privLogonUser();
                }
                return privUserHandle;
            }
        }

        /// <summary>
        /// Builds a new SecureString from PW on every call; a null PW throws in the loop.
        /// </summary>
        public void SetPassword(string PW) {
            Password = new SecureString();
            foreach (char C in PW) {
                Password.AppendChar(C);
            }
        }

        /// <summary>
        /// Resets the fields first so a reused object keeps no old values. A CredentialManager
        /// attribute takes priority: its value names a store entry, and the Domain and User
        /// attributes and the inner text are then ignored. Otherwise Domain is read before User, so
        /// a domain written inside User wins.
        /// </summary>
        public void LoadFromXml(XmlNode XNode, cSecurePassword SecPW) {
            Name = "";
            Domain = "";
            User = "";
            Password = null;
            try {
                XmlNode Node = XNode.Attributes.GetNamedItem("Name");
                if (Node != null) {
                    Name = Node.Value;
                }
                Node = XNode.Attributes.GetNamedItem("CredentialManager");
                if (Node == null) {
                    Node = XNode.Attributes.GetNamedItem("Domain");
                    if (Node != null) {
                        Domain = Node.Value;
                    }
                    Node = XNode.Attributes.GetNamedItem("User");
                    if (Node != null) {
                        User = Node.Value;
                    }
                    if (!string.IsNullOrEmpty(XNode.InnerText)) {
                        // InnerText, which also includes the text of any child nodes, holds the
                        // encoded password that cSecurePassword turns into a SecureString.
                        Password = SecPW.DecodeSecure(XNode.InnerText);
                    }
                    Valid = true;
                } else {
                    string CmdKey = Node.Value;
                    LoadFromCredentialManager(CmdKey);
                }
            }
            catch (Exception ex) {
                // Any failure is logged; fields set so far stay as they are and Valid keeps its
                // earlier value.
                cLogManager.DefaultLogger.LogException(ex, LogLevels.logERROR);
            }
        }

        /// <summary>
        /// Passes this object to the credential store lookup and keeps the boolean result as Valid.
        /// </summary>
        public void LoadFromCredentialManager(string Name) {
            Valid = cWindowsCredentialStore.GetGenericCredential(this, Name);
        }

        /// <summary>
        /// With User "acct" and Domain "DOM" this gives "acct@DOM" for UPN and "DOM\acct"
        /// otherwise. An empty Domain gives the user name alone.
        /// </summary>
        public string GetAccount(bool UPN) {
            string User = this.User;
            if (!string.IsNullOrEmpty(Domain)) {
                if (UPN) {
                    User = User + "@" + Domain;
                } else {
                    User = Domain + "\\" + User;
                }
            }
            return User;
        }

        /// <summary>
        /// Builds "account:password", converts it to ISO-8859-1 and Base64-encodes it, giving the
        /// value that follows "Basic " in an Authorization header; the prefix itself is not
        /// included. Characters outside Latin-1 are replaced during the conversion. Password must
        /// be set, because marshalling a null SecureString throws.
        /// </summary>
        public string GetHttpBasicAuthenticationString(bool UPN) {
            string User = GetAccount(UPN);

            User += ":";

            IntPtr unmanagedString = IntPtr.Zero;
            String managedStringPassword = null;

            try {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(this.Password);
                managedStringPassword = Marshal.PtrToStringUni(unmanagedString);

            }
            finally {

                // Runs even when reading the marshalled string fails.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }

            if (managedStringPassword != null) {
                User += managedStringPassword;
            }

            Encoding iso8859 = Encoding.GetEncoding("ISO-8859-1");
            Encoding unicode = Encoding.Unicode;
            byte[] unicodeBytes = unicode.GetBytes(User);
            byte[] isoBytes = Encoding.Convert(unicode, iso8859, unicodeBytes);
            return System.Convert.ToBase64String(isoBytes);
        }

        /// <summary>
        /// Plain decides whether Credential elements are direct children of XNode or sit under a
        /// Credentials child. Without SecPW the shared cSecurePassword.Instance is used; if that is
        /// null too, an empty dictionary is returned. Optional only silences the error log for an
        /// empty list.
        /// </summary>
        public static Dictionary<string, cCredential> LoadListFromXml(XmlNode XNode, cSecurePassword SecPW = null, bool Plain = false, bool Optional = false) {
            Dictionary<string, cCredential> retval = new Dictionary<string, cCredential>();
            try {
                if (SecPW == null) {
                    SecPW = cSecurePassword.Instance;
                }
                if (SecPW == null) {
                    cLogManager.DefaultLogger.LogEntry(LogLevels.logFAILURE, "The static instance of 'cSecurePassword' if not initialized.");
                    return retval;
                }
                XmlNodeList Credentials;
                if (Plain) {
                    Credentials = XNode.SelectNodes("Credential");
                } else {
                    Credentials = XNode.SelectNodes("Credentials/Credential");
                }
                if (Credentials.Count == 0) {
                    if (!Optional) {
                        cLogManager.DefaultLogger.LogEntry(LogLevels.logERROR, "No credential entries could be found in the configuration.");
                    }
                    return retval;
                }
                foreach (XmlNode Node in Credentials) {
                    try {
                        cCredential Credential = new cCredential();
                        Credential.LoadFromXml(Node, SecPW);
                        if (!string.IsNullOrEmpty(Credential.Name)) {
                            // Dictionary.Add throws on a duplicate Name, and the inner catch logs
                            // it, so the first entry with that name is kept. An entry whose load
                            // failed is still added if its Name was read, with Valid left false.
                            retval.Add(Credential.Name, Credential);
                        }
                    }
                    catch (Exception ex) {
                        cLogManager.DefaultLogger.LogException(LogLevels.logERROR, ex);
                    }
                }
            }
            catch (Exception ex1) {
                cLogManager.DefaultLogger.LogException(LogLevels.logERROR, ex1);
            }
            return retval;
        }
        /// <summary>
        /// Performs an interactive logon with the default provider, passing the unmanaged password
        /// copy straight to LogonUser. On failure it returns IntPtr.Zero and logs the Win32 error
        /// only at debug level. A null Password ends in the catch and also yields IntPtr.Zero.
        /// </summary>
        IntPtr privLogonUser() {
            var tokenHandle = IntPtr.Zero;
            IntPtr unmanagedString = IntPtr.Zero;

            try {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(this.Password);
                String managedStringPassword = Marshal.PtrToStringUni(unmanagedString);

                var userLoggedIn = LogonUser(User, Domain, unmanagedString, LogonType.Interactive, LogonProvider.Default, out tokenHandle);
                if (!userLoggedIn) {
                    if (cLogManager.DefaultLogger.IsDebug) {
                        var errorCode = new Win32Exception(Marshal.GetLastWin32Error());
                        cLogManager.DefaultLogger.LogException(errorCode, LogLevels.logTRACE);
                    }
                    tokenHandle = IntPtr.Zero;
                }
            }
            catch (Exception ex) {
                cLogManager.DefaultLogger.LogException(ex, LogLevels.logERROR);
            }
            finally {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
            return tokenHandle;
        }

        /// <summary>
        /// These values go to LogonUser unchanged, so they must match the Win32 logon type
        /// constants.
        /// </summary>
        private enum LogonType : int {
            /// <summary>
            /// This logon type is intended for users who will be interactively using the computer, 
            /// such as a user being logged on  
            /// by a terminal server, remote shell, or similar process.
            /// This logon type has the additional expense of caching logon information for disconnected operations;
            /// therefore, it is inappropriate for some client/server applications,
            /// such as a mail server.
            /// </summary>
            Interactive = 2,

            /// <summary>
            /// This logon type is intended for high performance servers to authenticate plaintext passwords.
            /// The LogonUser function does not cache credentials for this logon type.
            /// </summary>
            Network = 3,

            /// <summary>
            /// This logon type is intended for batch servers, where processes may be executing on behalf of a user without 
            /// their direct intervention. This type is also for higher performance servers that process many plaintext
            /// authentication attempts at a time, such as mail or Web servers. 
            /// The LogonUser function does not cache credentials for this logon type.
            /// </summary>
            Batch = 4,

            /// <summary>
            /// Indicates a service-type logon. The account provided must have the service privilege enabled. 
            /// </summary>
            Service = 5,

            /// <summary>
            /// This logon type preserves the name and password in the authentication package, which allows the server to make
            /// connections to other network servers while impersonating the client. A server can accept plaintext credentials
            /// from a client, call LogonUser, verify that the user can access the system across the network, and still
            /// communicate with other servers.
            /// </summary>
            NetworkCleartext = 8,

            /// <summary>
            /// This logon type clones the caller's token and uses the given credentials only for outbound network connections.
            /// </summary>
            NewCredentials = 9,
        }

        private enum LogonProvider : int {
            /// <summary>
            /// Use the standard logon provider for the system. 
            /// The default security provider is negotiate, unless you pass NULL for the domain name and the user name 
            /// is not in UPN format. In this case, the default provider is NTLM. 
            /// NOTE: Windows 2000/NT:   The default security provider is NTLM.
            /// </summary>
            Default = 0,
        }

        /// <summary>
        /// Read-only property containing a NetworkCredential object with valid Username, Domain and Password.
        /// </summary>
        public NetworkCredential NwCredential {
            // Puts the domain into the user name as "DOM\acct" and leaves the NetworkCredential's
            // own Domain empty. Each read builds a new object from the current fields.
            get {
                string User = privUser;
                if (!string.IsNullOrEmpty(Domain)) {
                    User = Domain + "\\" + privUser;
                }
                return new NetworkCredential(User, this.Password);
            }
        }

        /// <summary>
        /// Clears the handle after closing it, so a second Dispose does nothing and a later
        /// UserHandle read logs on again.
        /// </summary>
        public void Dispose() {
            if(privUserHandle != IntPtr.Zero) {
                CloseHandle(privUserHandle);
                privUserHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The password is duplicated with SecureString.Copy, and the logon token is not carried
        /// over. The copy therefore logs on separately, and disposing one object leaves the other's
        /// token intact.
        /// </summary>
        public cCredential Copy() {
            return new cCredential() {
                Name = this.Name,
                Domain = this.Domain,
                User = this.User,
                Password = this.Password?.Copy(),
                Valid = this.Valid
            };
        }

        /// <summary>
        /// The ICloneable entry point; it returns the same result as Copy, typed as object.
        /// </summary>
        public object Clone() {
            return Copy();
        }
    }
}
