/*
 * Protects short strings such as passwords with RSA, and keeps the RSA key itself exportable under
 * a passphrase. The constructor derives a TripleDES key from the passphrase. CreateNewKey or
 * SetRsaKey must then supply the Rsa pair before Encode, Decode, GetRsaKey or signing are used.
 * Encode salts the UTF-8 bytes and encrypts them in chunks with Rsa. If SetRsaKey opened a named
 * container, it encrypts them again with RsaStore. Decode removes these layers in reverse order,
 * and Salt and UnSalt serve both password encoding and key export.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security;

namespace LORDALIX
{
    namespace Security
    {
        /// <summary>
        /// The basic helper for password encoding using a PKI keypair.
        /// 
        /// You need a passphrase to encrypt/decrypt the stored keys.
        /// 
        /// </summary>
        public class cSecurePassword : IDisposable
        {
            /// <summary>
            /// RSA-Keypair for encoding/decoding
            /// </summary>
            public RSACryptoServiceProvider Rsa = null;
            /// <summary>
            /// RSA-Keypair for encoding/decoding on secure storage
            /// </summary>
            public RSACryptoServiceProvider RsaStore = null;
            /// <summary>
            /// Algorithm used for storing the private key.
            /// </summary>
            public TripleDESCryptoServiceProvider TDESAlgorithm;

            /// <summary>
            /// Initialize key on given passphrase
            /// </summary>
            /// <param name="Passphrase"></param>
            /// <param name="R"></param>
            private void Init(string Passphrase, int R)
            {
                try
                {
                    // Each pass replaces the passphrase with the Base64 of its UTF-8 bytes, so it
                    // grows by about a third. With R = 8, a 10-character passphrase goes 16, 24,
                    // 32, 44, 60, 80, 108 and ends as 144 characters before hashing.
                    var data = Passphrase;
                    System.Text.UTF8Encoding Encoding = new System.Text.UTF8Encoding();
                    // Encode the passphrase the specified number of times
                    for (int i = 0; i < R; i++)
                    {
                        data = Convert.ToBase64String(Encoding.GetBytes(data));
                    }
                    // Setup the key cache algorithm
                    var MD5 = new MD5CryptoServiceProvider();
                    try
                    {
                        // MD5 yields 16 bytes, which serve directly as the TripleDES key. The same
                        // passphrase therefore always gives the same key, which is what lets
                        // SetRsaKey in another instance read output from GetRsaKey.
                        byte[] Data = MD5.ComputeHash(Encoding.GetBytes(data));
                        // In ECB mode the IV takes no part, so encryptors and decryptors built
                        // from this object depend only on the key. Export and import therefore
                        // need no other shared state.
                        TDESAlgorithm = new TripleDESCryptoServiceProvider() { Key = Data, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
                    }
                    finally
                    {
                        MD5.Clear();
                    }

                }
                catch
                {
                    throw;
                }
            }

            /// <summary>
            /// New keypair
            /// </summary>
            /// <param name="PassPhrase"></param>
            public cSecurePassword(string PassPhrase)
            {
                try
                {
                    // The eight Base64 rounds are fixed here. Keys exported by one instance can be
                    // imported only by an instance built from the same passphrase.
                    Init(PassPhrase, 8);
                }
                catch
                {
                    throw;
                }
            }

            /// <summary>
            /// Clear object
            /// </summary>
            public void Dispose()
            {
                // Each object is released in its own try block, so a failure on one still lets the
                // others be cleared. Rsa and RsaStore are also set to null, while TDESAlgorithm is
                // only cleared and stays assigned.
                try
                {
                    if (RsaStore != null)
                    {
                        RsaStore.Clear();
                        RsaStore.Dispose();
                        RsaStore = null;
                    }
                }
                catch
                {
                    // RSA is not standard do not clear!
                }
                try
                {
                    if (Rsa != null)
                    {
                        Rsa.Clear();
                        Rsa.Dispose();
                        Rsa = null;
                    }
                }
                catch
                {
                    // RSA is not standard do not clear!
                }
                try
                {
                    if (TDESAlgorithm != null)
                        TDESAlgorithm.Clear();

                }
                catch
                {
                    // TDES is not standard do not clear!
                }
            }

            /// <summary>
            /// Create a new keypair
            /// </summary>
            public void CreateNewKey()
            {
                // Replaces Rsa with a fresh 1024-bit pair, which gives 128-byte RSA blocks; the
                // step size in RsaDecode relies on that block size.
                Rsa = new RSACryptoServiceProvider(1024);
            }

            /// <summary>
            /// Get the string with private or public key
            /// </summary>
            /// <param name="WithPrivate">Get public or private key</param>
            /// <returns></returns>
            public string GetRsaKey(bool WithPrivate)
            {
                // Exports the CSP blob, public-only when WithPrivate is false. It then salts the
                // blob, encrypts it with the passphrase-derived key and returns Base64, which
                // SetRsaKey reverses step by step.
                var key = Rsa.ExportCspBlob(WithPrivate);
                var salt = Salt(key);
                byte[] enc;
                using (var crypt = TDESAlgorithm.CreateEncryptor())
                {
                    enc = crypt.TransformFinalBlock(salt, 0, salt.Length);
                }
                return Convert.ToBase64String(enc);
            }

            /// <summary>
            /// Create a new keypair from string
            /// </summary>
            /// <param name="KeyString">KeyString</param>
            /// <param name="StoreName">Name of secure store for key</param>
            public void SetRsaKey(string KeyString, string StoreName = null, bool UseMaschineStore = false)
            {
                // The steps run in the reverse order of GetRsaKey: Base64 decoding, TripleDES
                // decryption, then UnSalt, before the blob is imported into a new Rsa.
                var arr = Convert.FromBase64String(KeyString);
                byte[] key1;
                using (var crypt = TDESAlgorithm.CreateDecryptor())
                {
                    key1 = crypt.TransformFinalBlock(arr, 0, arr.Length);
                }
                var key = UnSalt(key1);
                Rsa = new RSACryptoServiceProvider();
                Rsa.ImportCspBlob(key);
                if (StoreName != null)
                {
                    // When StoreName is given, a persistent named key container is opened or
                    // created with a 1024-bit key. That key is separate from the imported one and
                    // adds a second encryption layer in Encode. NoPrompt suppresses any UI, and
                    // UseMaschineStore selects the machine store instead of the user store.
                    CspParameters cspParams = new CspParameters
                    {
                        KeyContainerName = StoreName,
                        Flags = CspProviderFlags.NoPrompt
                    };
                    if (UseMaschineStore)
                        cspParams.Flags |= CspProviderFlags.UseMachineKeyStore;
                    RsaStore = new RSACryptoServiceProvider(1024, cspParams);
                }

            }

            /// <summary>
            /// Calculate considerable salt data
            /// </summary>
            /// <param name="Salt"></param>
            private void GetSalt(byte[] Salt)
            {
                // Fills the whole array with cryptographically random bytes.
                System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
                rng.GetBytes(Salt);
            }

            /// <summary>
            /// Salt the data
            /// </summary>
            /// <param name="Data"></param>
            /// <returns></returns>
            public byte[] Salt(byte[] Data)
            {
                // Create Salt
                int Len1 = Data.Length * 2;
                // The output holds each data byte next to one random byte, so it is at least twice
                // the input size. Any input under 16 bytes is padded up to 32, so all such inputs
                // give the same 34-byte buffer.
                int len2 = Len1;
                if (len2 < 32)
                    len2 = 32;
                byte[] Salt = new byte[Data.Length];
                GetSalt(Salt);
                byte[] Ret = new byte[len2 + 2];
                // Only the two low bytes of the length are stored, so inputs must stay under 65536
                // bytes for UnSalt to read the length back.
                byte[] Len = BitConverter.GetBytes(Data.Length);
                Ret[0] = Len[0];
                Ret[1] = Len[1];
                // Example: 3 bytes of data give Len1 = 6, len2 = 32 and a 34-byte buffer with
                // header 3,0. The data sits at indices 2, 4 and 6, and the salt at 3, 5 and 7.
                for (int i = 0; i < Data.Length; i++)
                {
                    Ret[2 * i + 2] = Data[i];
                    Ret[2 * i + 3] = Salt[i];
                }
                // The bytes after the interleaved section get extra random padding. UnSalt ignores
                // them because it reads only the even positions that the stored length covers.
                if (Len1 < len2)
                {
                    byte[] ExtraSalt = new byte[len2 - Len1];
                    GetSalt(ExtraSalt);
                    for (int i = Len1; i < len2; i++)
                        Ret[i + 1] = ExtraSalt[i - Len1];
                }
                return Ret;
            }

            /// <summary>
            /// Remove Salt from data
            /// </summary>
            /// <param name="Data"></param>
            /// <returns></returns>
            public byte[] UnSalt(byte[] Data)
            {
                // Reads the little-endian 16-bit length from the header, then takes every second
                // byte starting at index 2. With header 3,0 it reads indices 2, 4 and 6. A length
                // too large for the buffer returns null, which Decode turns into an empty string.
                int Len = Data[0] + 256 * Data[1];
                if (2 * Len > Data.Length)
                    return null;
                byte[] Ret = new byte[Len];
                for (int i = 0; i < Len; i++)
                    Ret[i] = Data[2 * i + 2];
                return Ret;
            }


            /// <summary>
            /// Encode with RSA
            /// </summary>
            /// <param name="Rsa"></param>
            /// <param name="arr"></param>
            /// <returns></returns>
            private byte[] RsaEncode(RSACryptoServiceProvider Rsa, byte[] arr)
            {

                var ColByte = new List<byte[]>();
                int Len = 0;
                // The plaintext is split into 64-byte pieces, each encrypted with OAEP padding
                // (the true argument). With a 1024-bit key every piece becomes 128 bytes. A
                // 34-byte salted password therefore gives 128 bytes, and the RsaStore pass over
                // those bytes gives 256.
                for (int i = 0; i < arr.Length; i += 64)
                {
                    int l = 64;
                    if (i + l > arr.Length)
                        l = arr.Length - i;
                    byte[] tmp = new byte[l];
                    Array.Copy(arr, i, tmp, 0, l);
                    tmp = Rsa.Encrypt(tmp, true);
                    Len += tmp.Length;
                    ColByte.Add(tmp);
                }
                byte[] ret = new byte[Len];
                int cp = 0;
                foreach (var b in ColByte)
                {
                    Array.Copy(b, 0, ret, cp, b.Length);
                    cp += b.Length;
                }
                return ret;
            }

            /// <summary>
            /// Decode with RSA
            /// </summary>
            /// <param name="Rsa"></param>
            /// <param name="arr"></param>
            /// <returns></returns>
            private byte[] RsaDecode(RSACryptoServiceProvider Rsa, byte[] arr)
            {

                var ColByte = new List<byte[]>();
                int Len = 0;
                // The ciphertext is read in 128-byte steps, which matches the block size RsaEncode
                // produces with a 1024-bit key. The decrypted pieces are joined in their original
                // order.
                for (int i = 0; i < arr.Length; i += 128)
                {
                    int l = 128;
                    if (i + l > arr.Length)
                        l = arr.Length - i - 1;
                    byte[] tmp = new byte[l];
                    Array.Copy(arr, i, tmp, 0, l);
                    tmp = Rsa.Decrypt(tmp, true);
                    Len += tmp.Length;
                    ColByte.Add(tmp);
                }
                byte[] ret = new byte[Len];
                int cp = 0;
                foreach (var b in ColByte)
                {
                    Array.Copy(b, 0, ret, cp, b.Length);
                    cp += b.Length;
                }
                return ret;
            }

            /// <summary>
            /// Encode password defined by string using keypair
            /// 
            /// The result is VB compatible string
            /// 
            /// </summary>
            /// <param name="Password"></param>
            /// <returns></returns>
            public string Encode(string Password)
            {
                // Any failure, for example Rsa not yet being set, is swallowed and reported as an
                // empty string.
                try
                {
                    System.Text.UTF8Encoding Encoding = new System.Text.UTF8Encoding();
                    byte[] arr = Encoding.GetBytes(Password);
                    byte[] tmp = Salt(arr);
                    arr = RsaEncode(Rsa, tmp);

                    // use second store key
                    if (RsaStore != null)
                        arr = RsaEncode(RsaStore, arr);
                    return Convert.ToBase64String(arr);
                }
                catch
                {
                }
                return "";
            }


            /// <summary>
            /// Decode password defined by string VB compatible string using keypair
            /// </summary>
            /// <param name="Message"></param>
            /// <returns></returns>
            public string Decode(string Message)
            {
                try
                {
                    System.Text.UTF8Encoding Encoding = new System.Text.UTF8Encoding();
                    byte[] arr = Convert.FromBase64String(Message);

                    // The outer RsaStore layer is removed first. If that fails, the error is
                    // ignored and Rsa is tried on the unchanged bytes, so messages encoded without
                    // a store can still be read.
                    if (RsaStore != null)
                    {
                        try
                        {
                            arr = RsaDecode(RsaStore, arr);
                            // OK Done
                        }
                        catch
                        {
                        }
                    }
                    arr = RsaDecode(Rsa, arr);
                    byte[] tmp = UnSalt(arr);
                    if (tmp == null)
                        return "";
                    return Encoding.GetString(tmp);
                }
                catch
                {
                }
                // Failed results differ by case: an empty string when the length header does not
                // fit, and null on any exception, such as bad Base64 or a wrong key.
                return null;
            }

            /// <summary>
            /// Get signature string for a message
            /// </summary>
            /// <param name="Message"></param>
            /// <returns></returns>
            public string GetSignature(string Message)
            {
                System.Text.UTF8Encoding Encoding = new System.Text.UTF8Encoding();
                byte[] m = Encoding.GetBytes(Message);
                // Signs the UTF-8 bytes with Rsa using an MD5 digest and returns Base64.
                // VerifySinature needs the same message text and a key that holds at least the
                // public part.
                return (Convert.ToBase64String(Rsa.SignData(m, new MD5CryptoServiceProvider())));
            }

            /// <summary>
            /// Verify Sinature for message
            /// </summary>
            /// <param name="Message"></param>
            /// <param name="Signature"></param>
            /// <returns></returns>
            public bool VerifySinature(string Message, string Signature)
            {
                System.Text.UTF8Encoding Encoding = new System.Text.UTF8Encoding();
                byte[] m = Encoding.GetBytes(Message);
                // Invalid Base64 in Signature throws here instead of returning false, because
                // nothing catches it.
                return Rsa.VerifyData(m, new MD5CryptoServiceProvider(), Convert.FromBase64String(Signature));
            }

            public SecureString DecodeSecure(string Message)
            {
                try
                {
                    var data = Decode(Message);
                    // When Decode returns null, reading its Length throws and the catch returns
                    // null. An empty-string result gives an empty SecureString.
                    var ret = new SecureString();
                    for (int i = 0; i < data.Length; i++)
                        ret.AppendChar(data[i]);
                    return ret;
                }
                catch
                {
                }
                return null;
            }

            /// <summary>
            /// Singleton with default instance
            /// </summary>
            public static cSecurePassword Instance = null;
        }
    }
}
