/*
 * Pairs the time up to which a token is valid with the time up to which it can be renewed.
 */
using System;
using LORDALIX.Logging;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// A class to hold the validity period of the authentication token.
    /// </summary>
    public class cF4SDTokenValidityPeriod
    {
        public DateTime validUntil { get; set; }
        public DateTime renewUntil { get; set; }

        public cF4SDTokenValidityPeriod() { }
        public cF4SDTokenValidityPeriod(DateTime validUntil, DateTime renewUntil)
        {
            this.validUntil = validUntil;
            this.renewUntil = renewUntil;
        }

        public static cF4SDTokenValidityPeriod Create(DateTime validUntil, DateTime renewUntil)
        {
            return new cF4SDTokenValidityPeriod(validUntil, renewUntil);
        }

        /// <summary>
        /// Default holds DateTime.MinValue for both times. It is one shared, writable instance, so
        /// changing its properties changes it for every user of Default.
        /// </summary>
        public static cF4SDTokenValidityPeriod Default = new cF4SDTokenValidityPeriod(DateTime.MinValue, DateTime.MinValue);
    }

}
