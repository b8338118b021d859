/*
 * Generates and checks six-digit time-based one-time codes from an HMAC-SHA1 key. The key comes
 * either from a cSecurePassword's TDES key or, through LoadFromXml, from the Base32-decoded
 * password of a named credential. Codes are derived from 30-second steps of Unix time. privCalcPW
 * hashes a step; CalculateOneTimePassword and GetCredential produce the current code, and Check
 * accepts any code within two steps either side of the current step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LORDALIX.Logging;
using System.Xml;

namespace LORDALIX.Security
{
    public class cOneTimePW
    {
        public string Name;
        private HMACSHA1 privSecret;
        public UInt32[] CurrentCodes = new UInt32[5];
        public Int64 LastTimeStamp;

        public cOneTimePW() { }
        public cOneTimePW(string Name, cSecurePassword SP)
        {
            this.Name = Name;
            privSecret = new HMACSHA1(SP.TDESAlgorithm.Key);
        }

        /// <summary>
        /// Looks up the credential named by the Credential attribute. Only when it is found does
        /// the instance get a name (the credential's user) and a key, and only then is true
        /// returned.
        /// </summary>
        private bool privLoadFromXml(XmlNode Cfg, Dictionary<string, cCredential> Credentials)
        {
            bool retVal = false;

            var sCredential = XML.cXmlParser.GetStringFromXmlAttribute(Cfg, "Credential", "");
            cCredential Credential;
            if (!string.IsNullOrEmpty(sCredential) && Credentials.TryGetValue(sCredential, out Credential))
            {
                Name = Credential.User;
                var key = cBase32.Decode(Credential.NwCredential.Password);
                privSecret = new HMACSHA1(key);
                retVal = true;
            }
            return retVal;
        }


        public bool Check(UInt32 Code)
        {
            bool retVal = false;
            // Integer division turns seconds into a 30-second step. At Unix second 95 the step is
            // 3, so the codes for steps 1 through 5 are accepted.
            Int64 Timestamp = Convert.ToInt64(GetUnixTimestamp() / 30);
            // The lock keeps one caller from reading the array while another call rewrites it. The
            // five codes are recomputed whenever the step differs from LastTimeStamp.
            lock (CurrentCodes)
            {
                if (Timestamp != LastTimeStamp)
                {
                    CurrentCodes[0] = privCalcPW(Timestamp - 2);
                    CurrentCodes[1] = privCalcPW(Timestamp - 1);
                    CurrentCodes[2] = privCalcPW(Timestamp);
                    CurrentCodes[3] = privCalcPW(Timestamp + 1);
                    CurrentCodes[4] = privCalcPW(Timestamp + 2);
                }
                if (Code == CurrentCodes[2]
                    || Code == CurrentCodes[1] || Code == CurrentCodes[3]
                    || Code == CurrentCodes[0] || Code == CurrentCodes[4])
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        public UInt32 privCalcPW(Int64 Timestamp)
        {
            // The step is written as 8 bytes, most significant first, because BitConverter gives
            // little-endian bytes on common platforms. The low 4 bits of the hash's last byte pick
            // an offset from 0 to 15, and offset + 3 stays inside the 20-byte hash. The 4 bytes at
            // that offset, with the top bit cleared, form a non-negative 31-bit number, which
            // modulo 1,000,000 gives 0–999999.
            byte[] tBytes = BitConverter.GetBytes(Timestamp).Reverse().ToArray();
            byte[] hash = privSecret.ComputeHash(tBytes);
            int offset = hash.Last() & 0x0F;
            return (UInt32)(((hash[offset + 0] & 0x7f) << 24)
                        | ((hash[offset + 1] & 0xff) << 16)
                        | ((hash[offset + 2] & 0xff) << 8)
                        | ((hash[offset + 3] & 0xff) << 0)) % 1000000;
        }

        public UInt32 CalculateOneTimePassword(int Diff)
        {
            // Diff shifts the step: 0 gives the current code, -1 the previous 30-second window and
            // 1 the next.
            Int64 Timestamp = Convert.ToInt64((GetUnixTimestamp() / 30) + Diff);
            return privCalcPW(Timestamp);
        }

        public cCredential GetCredential()
        {
            var retVal = new cCredential();
            retVal.User = Name;
            // ToString adds no leading zeros, so a code such as 42 gives a two-character password.
            var pw = CalculateOneTimePassword(0).ToString();
            retVal.SetPassword(pw);
            return retVal;
        }

        static Int64 GetUnixTimestamp()
        {
            // Seconds since the epoch, rounded to the nearest whole second.
            return Convert.ToInt64(Math.Round(((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds)));
        }

        /// <summary>
        /// Reads the Authentication children of the OneTimeAuthentication node and keeps each entry
        /// whose credential resolved, keyed by that credential's user. A missing section gives an
        /// empty dictionary. A duplicate user makes Add throw; the exception is logged and the
        /// entries added so far are returned.
        /// </summary>
        public static Dictionary<string, cOneTimePW> LoadFromXml(XmlNode Cfg, Dictionary<string, cCredential> Credentials)
        {
            var retVal = new Dictionary<string, cOneTimePW>();
            try
            {

                var OtpCfg = Cfg.SelectSingleNode("OneTimeAuthentication");
                if (OtpCfg == null) return retVal;
                foreach (XmlNode node in OtpCfg.SelectNodes("Authentication"))
                {
                    var OTP = new cOneTimePW();
                    if (OTP.privLoadFromXml(node, Credentials))
                    {
                        retVal.Add(OTP.Name, OTP);
                    }
                }
            }
            catch (Exception ex)
            {
                LORDALIX.Logging.cLogManager.DefaultLogger.LogException(LogLevels.Error, "cOnTimePw.LoadFromXml", ex);
            }

            return retVal;
        }
    }
}
