// Stand-in for the outside client library Shared.dll: its symmetric encryption of the config
// settings and passwords. AES with a fixed key, as Base64 text, so the same text always gives the
// same cipher text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Shared
{
    public static class Cryptography
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("WIND.Shared.stand-in.key.32bytes");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("WIND.Shared.IV16");

        public static int Encrypt_String(string sIn, ref string sOut, ref string sErr)
        {
            try
            {
                byte[] bIn = Encoding.UTF8.GetBytes(sIn);
                sOut = Convert.ToBase64String(Transform(bIn, true));
                return 1;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return -1;
            }
        }

        public static int Decrypt_String(string sIn, ref string sOut, ref string sErr)
        {
            try
            {
                byte[] bIn = Convert.FromBase64String(sIn);
                if (bIn.Length == 0)
                    throw new CryptographicException("Nothing to decrypt.");
                sOut = Encoding.UTF8.GetString(Transform(bIn, false));
                return 1;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return -1;
            }
        }

        private static byte[] Transform(byte[] bIn, bool bEncrypt)
        {
            using (Aes oAes = Aes.Create())
            using (ICryptoTransform oTransform = bEncrypt ? oAes.CreateEncryptor(Key, IV) : oAes.CreateDecryptor(Key, IV))
                return oTransform.TransformFinalBlock(bIn, 0, bIn.Length);
        }
    }
}
