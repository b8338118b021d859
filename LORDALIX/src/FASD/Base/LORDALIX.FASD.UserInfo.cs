/*
 * Holds the signed-in user's identity, session limits, roles, token and additional logons, and
 * applies partial updates to them. cF4SdUserInfoChange carries only the parts that changed, and
 * ChangeUserInfo copies them onto an existing cF4sdUserInfo. A new token replaces the old one,
 * roles are only ever added, and logon validity periods are inserted or overwritten per key.
 * cF4SDAdditionalUserInfo describes one additional logon, and cF4SDTokenRegistration carries the
 * data for registering a token.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// A class to hold the details of the authenticated user.
    /// We need this class to maintain the relevant details of the logged in user like name, 
    /// tokens and user IDS. 
    /// </summary>
    public class cF4sdUserInfo
    {
        /// <summary>
        /// Name of the user.
        /// </summary>
        public string Name;

        /// <summary>
        /// Userid of the authenticated user.
        /// </summary>
        public Guid Id = Guid.Empty;

        /// <summary>
        /// Logon time of the authenticated user.
        /// </summary>
        public DateTime LogonTime = DateTime.MinValue;

        /// <summary>
        /// Date until which the authenticated user will be in session.
        /// </summary>
        public Nullable<DateTime> ValidUntil;

        /// <summary>
        /// Date until which the authentication can be renewed.
        /// </summary>
        public Nullable<DateTime> RenewUntil;

        /// <summary>
        /// Account type that has been authenticated.
        /// </summary>
        public enumAccountType AccountType;

        /// <summary>
        /// Active Directory account id of the user.
        /// </summary>
        public string AdAccount;
        public string AdSid;

        /// <summary>
        /// ChangeUserInfo adds to this list without creating it, so it must be non-null before
        /// roles are merged.
        /// </summary>
        public List<string> Roles;

        public string Token;

        /// <summary>
        /// Enumeration containing list of possible account types
        /// that the user might have been logged in from.
        /// </summary>
        public enum enumAccountType
        {
            /// <summary>
            /// This is the first member, so it is the value an unset AccountType holds.
            /// </summary>
            unknown,
            /// <summary>
            /// F4SD request is from an authenticated active directory user.
            /// </summary>
            AdUser,
            Local,
            User = AdUser
        }
        public List<enumAdditionalAuthentication> additionalLogons;
        public List<enumAdditionalAuthentication> possibleLogons;
        /// <summary>
        /// ChangeUserInfo creates this dictionary on first use if it is still null.
        /// </summary>
        public Dictionary<enumAdditionalAuthentication, cF4SDTokenValidityPeriod> ValidLogonsUntil;

        /// <summary>
        /// Language which user had set in the client.
        /// </summary>
        public string Language;
    }

    public class cF4SDAdditionalUserInfo
    {
        public enumAdditionalAuthentication Type;
        public string Name;
        public string Name2;
        public string internalID;
        public DateTime ValidUntil;
    }
    public class cF4SdUserInfoChange
    {
        public Dictionary<enumAdditionalAuthentication, cF4SDTokenValidityPeriod> ValidLogonsUntil;
        public string Token;
        public List<string> Roles;

        /// <summary>
        /// Applies each part that is non-null, and a null part means no change. Nothing here can
        /// therefore clear a token, remove a role or drop a logon.
        /// </summary>
        public void ChangeUserInfo(cF4sdUserInfo userInfo)
        {
            if (Token != null)
            {
                userInfo.Token = Token;
            }
            if (Roles != null)
            {
                foreach (string role in Roles)
                {
                    // The Contains check keeps each role once, so merging ["A","B"] into ["B"]
                    // gives ["B","A"].
                    if (!userInfo.Roles.Contains(role))
                    {
                        userInfo.Roles.Add(role);
                    }
                }
            }
            if (ValidLogonsUntil != null)
            {
                foreach (KeyValuePair<enumAdditionalAuthentication, cF4SDTokenValidityPeriod> logon in ValidLogonsUntil)
                {
                    if (userInfo.ValidLogonsUntil == null)
                    {
                        userInfo.ValidLogonsUntil = new Dictionary<enumAdditionalAuthentication, cF4SDTokenValidityPeriod>();
                    }
                    // The indexer inserts or overwrites, so an existing period for the same key is
                    // replaced. For example, {X:p1} with the change {X:p2, Y:p3} becomes {X:p2,
                    // Y:p3}.
                    userInfo.ValidLogonsUntil[logon.Key] = logon.Value;
                }
            }
        }
    }
    public class cF4SDTokenRegistration
    {
        public enum enumTokenType
        {
            M42Bearer,
            M42Api,
            m42Token = M42Bearer,
            M42AccessToken = M42Bearer
        }
        public enumTokenType TokenType { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public string Name2 { get; set; }
        public string Secret { get; set; }
        public bool AutoCreatePermanent { get; set; }
    }
}
