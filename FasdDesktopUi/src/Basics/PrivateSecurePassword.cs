/*
 * The program's own password store for the credentials it keeps in the user's settings (M42 basic
 * password and api token). Built like FasdSecurity over cSecurePassword, but its RSA key pair
 * lives in the current user's key container, so what one user encoded only that user decodes,
 * and the shared cSecurePassword.Instance stays untouched.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using LORDALIX.Logging;
using LORDALIX.Security;
using static LORDALIX.Logging.cLogManager;

namespace FasdDesktopUi.Basics
{
    public static class PrivateSecurePassword
    {
        private const string PassPhrase = "F4SD.Cockpit.PrivateSecurePassword";
        private const string KeyContainerName = "F4SD.Cockpit.PrivateSecurePassword";

        public static cSecurePassword Instance { get; private set; }

        public static void Init()
        {
            var CM = MethodBase.GetCurrentMethod();
            LogMethodBegin(CM);
            try
            {
                var _oSecurePw = new cSecurePassword(PassPhrase);
                _oSecurePw.Rsa = new RSACryptoServiceProvider(1024, new CspParameters { KeyContainerName = KeyContainerName, Flags = CspProviderFlags.NoPrompt });
                Instance = _oSecurePw;
            }
            catch (Exception E)
            {
                LogException(E);
            }
            finally
            {
                LogMethodEnd(CM);
            }
        }
    }
}
