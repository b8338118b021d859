/*
 * Turns the three ways of logging on to Matrix42 into a bearer token and its expiry for the
 * cockpit: a LogonWin call with no explicit credentials, a LogonWin call with a user name and
 * password, and a LogonToken call with an existing token. Each method reads the server name from
 * the shared cockpit configuration through getServer and returns null at once when it is null or
 * empty. Otherwise it calls cM42WebClient and wraps BearerToken and BearerValidUntil in a
 * cF4sdCockpitM42BearerTokenInfo, but only when the answer's reason is ok. Exceptions are logged
 * and also end in null, so callers get the same null for a missing server, a refused logon and a
 * failed call.
 */
using LORDALIX.FASD.Base;
using System;
using LORDALIX.Matrix42.WebClient;
using System.Threading.Tasks;
using System.Net;
using System.Reflection;
using LORDALIX.Logging;

namespace LORDALIX.FASD.Cockpit.Communication
{
    /// <summary>
    /// The web communication class creates one instance of this as its M42 member in its
    /// constructor.
    /// </summary>
    internal class cF4sdCockpitCommunicationM42Web : cF4sdCockpitCommunicationM42Base
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static string getServer()
        {
            // The null-conditional chain gives null when the configuration instance or its M42
            // server section is missing, which every caller treats like an empty name.
            return (cCockpitConfiguration.Instance?.m42ServerConfiguration?.Server);
        }

        public async override Task<cF4sdCockpitM42BearerTokenInfo> ValidateLogonPassthrough()
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                var ServerName = getServer();
                if (string.IsNullOrEmpty(ServerName))
                    return null;

                // Only the server name is passed, so LogonWin is called here without the
                // NetworkCredential that ValidateLogonBasic adds.
                var Res = await cM42WebClient.LogonWin(ServerName, null);
                if ((Res != null) && (Res.Reason == cM42WebClient.eReason.ok))
                {
                    return new cF4sdCockpitM42BearerTokenInfo() { Token = Res.BearerToken, ValidUntil = Res.BearerValidUntil };
                }

            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.Error, "ValidateLogonPassthrough", "C:\\Workspace\\LORDALIX DEV FASD - UI Design Test\\FasdCockpitCommunication\\F4sdCockpitCommunicationM42Web.cs", 52);
            }
            finally
            {
                // Runs on every path, including the early return for a missing server, so begin
                // and end entries stay paired.
                cLogManager.LogMethodEnd(CM);
            }

            // Reached when the answer is null, its reason is anything but ok, or an exception was
            // caught.
            return null;
        }

        public async override Task<cF4sdCockpitM42BearerTokenInfo> ValidateLogonBasic(string User, string Password)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                var ServerName = getServer();
                if (string.IsNullOrEmpty(ServerName))
                    return null;

                // The user name and password go in as a NetworkCredential as the fourth argument,
                // after the same server name and null arguments as the pass-through call.
                var Res = await cM42WebClient.LogonWin(ServerName, null, null, new NetworkCredential(User, Password));
                if ((Res != null) && (Res.Reason == cM42WebClient.eReason.ok))
                {
                    return new cF4sdCockpitM42BearerTokenInfo() { Token = Res.BearerToken, ValidUntil = Res.BearerValidUntil };
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.Error, "ValidateLogonBasic", "C:\\Workspace\\LORDALIX DEV FASD - UI Design Test\\FasdCockpitCommunication\\F4sdCockpitCommunicationM42Web.cs", 85);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return null;
        }

        public async override Task<cF4sdCockpitM42BearerTokenInfo> ValidateLogonToken(string Token)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);

            try
            {
                var ServerName = getServer();
                if (string.IsNullOrEmpty(ServerName))
                    return null;

                // The given token is handed over unchanged; a null or expired token simply yields
                // an answer without reason ok, and so null here.
                var Res = await cM42WebClient.LogonToken(ServerName, Token, null);
                if ((Res != null) && (Res.Reason == cM42WebClient.eReason.ok))
                {
                    return new cF4sdCockpitM42BearerTokenInfo() { Token = Res.BearerToken, ValidUntil = Res.BearerValidUntil };
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e, LogLevels.Error, "ValidateLogonToken", "C:\\Workspace\\LORDALIX DEV FASD - UI Design Test\\FasdCockpitCommunication\\F4sdCockpitCommunicationM42Web.cs", 118);
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }

            return null;
        }
    }
}
