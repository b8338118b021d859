using LORDALIX.Security;

namespace LORDALIX.FASD.Security
{
    public static class FasdSecurity 
    {
        public static readonly string FFH = "<PASSWORD_KEY_PLACEHOLDER>";
        public static readonly string FFK = "<RSA_KEY_PLACEHOLDER>";
        
        public static void Init()
        {
            var _oSecurePw = new cSecurePassword(FFH);
            _oSecurePw.SetRsaKey(FFK, null, false);
            cSecurePassword.Instance = _oSecurePw;
        }
    }
}
