/*
 * Checks the security helpers: Base32 coding, time-based one-time passwords built from an XML
 * credential, and the shared secure password instance after FasdSecurity.Init. It also covers
 * encoding through an exported key and credentials read from XML with decoded passwords. The
 * one-time password test supplies the secret in its Base32 form, which the first test shows to
 * decode to Secret.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;
using LORDALIX.FASD.Security;
using LORDALIX.Security;
using Xunit;

namespace F4SD.Tests.Security
{
    public class SecurityTests
    {
        // RFC 4226/6238 test secret.
        const string Secret = "12345678901234567890";
        /// <summary>
        /// The first test asserts that this is the Base32 form of Secret.
        /// </summary>
        const string SecretBase32 = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";

        [Fact]
        public void Base32EncodesAndDecodesTheSecret()
        {
            Assert.Equal(SecretBase32, cBase32.Encode(Secret));
            Assert.Equal(Secret, Encoding.ASCII.GetString(cBase32.Decode(SecretBase32)));
            // A single byte gives two characters and six '=' pads, as standard Base32 does.
            Assert.Equal("MY======", cBase32.Encode(new byte[] { (byte)'f' }));
            Assert.True(cBase32.TryDecode("MZXW6===", out var text));
            Assert.Equal("foo", text);
        }

        [Fact]
        public void OneTimePasswordFromXmlCredentialFollowsTheTimeBasedRule()
        {
            var credential = new cCredential { User = "otp-user" };
            // The stored password is the Base32 secret, from which the one-time passwords are
            // computed.
            credential.SetPassword(SecretBase32);
            var xml = new XmlDocument();
            xml.LoadXml("<Config><OneTimeAuthentication><Authentication Credential=\"otp\" /><Authentication Credential=\"missing\" /></OneTimeAuthentication></Config>");

            // Only the Authentication whose Credential names a known credential is kept; "missing"
            // has none, so one entry remains.
            var otps = cOneTimePW.LoadFromXml(xml.DocumentElement, new Dictionary<string, cCredential> { ["otp"] = credential });

            var otp = Assert.Single(otps).Value;
            // privCalcPW takes the time step: 59 s divided by 30 in integer division is step 1.
            Assert.Equal(287082u, otp.privCalcPW(1)); // 59 s after the epoch
            // 1111111109 / 30 in integer division is 37037036, the step that holds that second.
            Assert.Equal(81804u, otp.privCalcPW(1111111109 / 30));
            Assert.True(otp.Check(otp.CalculateOneTimePassword(0)));
            // A code for offset -2 still passes while -3 fails, so Check tolerates up to two steps
            // back.
            Assert.True(otp.Check(otp.CalculateOneTimePassword(-2)));
            Assert.False(otp.Check(otp.CalculateOneTimePassword(-3)));
        }

        [Fact]
        public void FasdSecurityInitSetsTheKeyForPasswordsAndSignatures()
        {
            FasdSecurity.Init();
            // Instance is the shared object that Init keyed, and every check below uses it.
            var secure = cSecurePassword.Instance;

            var encoded = secure.Encode("Pa55word!");
            Assert.NotEqual("", encoded);
            Assert.Equal("Pa55word!", secure.Decode(encoded));
            // A signature verifies for the signed text and fails for a different one.
            Assert.True(secure.VerifySinature("message", secure.GetSignature("message")));
            Assert.False(secure.VerifySinature("other message", secure.GetSignature("message")));
        }

        [Fact]
        public void LongPasswordsRoundTripThroughAnExportedKey()
        {
            string key;
            string encoded;
            using (var creator = new cSecurePassword("test passphrase"))
            {
                creator.CreateNewKey();
                // Besides the same passphrase, this exported key string is all that the reader
                // receives.
                key = creator.GetRsaKey(true);
                // The text spans more than one block, so this checks that Encode splits it and
                // Decode joins it back.
                encoded = creator.Encode("P@ssw0rd with a rather long tail to span two RSA blocks of data");
            }
            using (var reader = new cSecurePassword("test passphrase"))
            {
                reader.SetRsaKey(key);
                Assert.Equal("P@ssw0rd with a rather long tail to span two RSA blocks of data", reader.Decode(encoded));
            }
        }

        [Fact]
        public void CredentialsAreLoadedFromXmlWithDecodedPasswords()
        {
            using (var secPw = new cSecurePassword("test passphrase"))
            {
                secPw.CreateNewKey();
                var doc = new XmlDocument();
                // The third Credential has no Name and is left out, so the count is two.
                doc.LoadXml("<Config><Credentials>"
                    + "<Credential Name=\"svc\" Domain=\"DOM\" User=\"agent\">" + secPw.Encode("secret") + "</Credential>"
                    + "<Credential Name=\"upn\" User=\"someone@example.local\">" + secPw.Encode("other") + "</Credential>"
                    + "<Credential User=\"nameless\">x</Credential>"
                    + "</Credentials></Config>");

                var credentials = cCredential.LoadListFromXml(doc.DocumentElement, secPw);

                Assert.Equal(2, credentials.Count);
                var svc = credentials["svc"];
                Assert.True(svc.Valid);
                Assert.Equal(@"DOM\agent", svc.GetAccount(false));
                Assert.Equal("agent@DOM", svc.GetAccount(true));
                NetworkCredential nw = svc.NwCredential;
                Assert.Equal("secret", nw.Password);
                // Without a Domain attribute, the domain is taken from the part after '@' in User.
                Assert.Equal("example.local", credentials["upn"].Domain);
                Assert.Equal("other", credentials["upn"].NwCredential.Password);
            }
        }
    }
}
