using FasdDesktopUi.Basics;
using Xunit;

namespace F4SD.Tests.Program
{
    public class PrivateSecurePasswordTests
    {
        [Fact]
        public void M42CredentialsSavedEncodedAreReadBackAfterTheNextStart()
        {
            // App.Application_Startup runs Init; the M42 settings page saves Encode's result in the registry
            PrivateSecurePassword.Init();
            string saved = PrivateSecurePassword.Instance.Encode("basic-password");

            PrivateSecurePassword.Init(); // the next start of the program
            Assert.NotEqual("basic-password", saved);
            Assert.Equal("basic-password", PrivateSecurePassword.Instance.Decode(saved));
        }
    }
}
