/*
 * Base class for logon validation. Each of its three virtual methods completes at once with null,
 * so a derived class overrides the ones it supports. A result pairs a token with its expiry time.
 */
using System;
using System.Threading.Tasks;


namespace LORDALIX.FASD.Cockpit.Communication
{
    public class cF4sdCockpitCommunicationM42Base
    {
        public virtual async Task<cF4sdCockpitM42BearerTokenInfo> ValidateLogonPassthrough()
        {
            await Task.CompletedTask;
            return null;

        }

        public virtual async Task<cF4sdCockpitM42BearerTokenInfo> ValidateLogonBasic(string User, string Password)
        {
            await Task.CompletedTask;
            return null;
        }
        public virtual async Task<cF4sdCockpitM42BearerTokenInfo> ValidateLogonToken(string Token)
        {
            await Task.CompletedTask;
            return null;
        }


    }

    /// <summary>
    /// Holds a bearer token string and the time until which it counts as valid.
    /// </summary>
    public class cF4sdCockpitM42BearerTokenInfo
    {
        public string Token;
        public DateTime ValidUntil;
    }
}
