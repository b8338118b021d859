using System.Net;
using System.Xml;
using LORDALIX.Security;
using Xunit;

namespace F4SD.Tests.Base
{
    public class SecurityTests
    {
        [Fact]
        public void LongPasswordsRoundTripThroughAnExportedKey()
        {
            string key;
            string encoded;
            using (var creator = new cSecurePassword("test passphrase"))
            {
                creator.CreateNewKey();
                key = creator.GetRsaKey(true);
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
                Assert.Equal("example.local", credentials["upn"].Domain);
                Assert.Equal("other", credentials["upn"].NwCredential.Password);
            }
        }
    }
}
