/*
 * Encrypts and decrypts bytes with Windows DPAPI, scoped to the current user, and converts between
 * bytes and unpadded URL-safe base64, which is the form TokenController stores in a credential.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using Logger;

namespace CYROTO.Services
{
    public class DataProtectionDPAPIController
    {
        public static byte[] Protect(byte[] data)
        {
            try
            {
                return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public static byte[] Unprotect(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public static string ConvertProtectedToBase64WithoutEscaped(byte[] data)
        {
            // This is standard base64 with the '=' padding removed, '+' written as '-' and '/'
            // written as '_'. For example, the single byte 1 gives "AQ==", which becomes "AQ".
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] ConvertBase64WithoutEscapedToBytes(string data)
        {
            string base64 = data.Replace('-', '+').Replace('_', '/');
            // Padding is restored to a multiple of four: a length of 2 gets (4 − 2) % 4 = 2 '='
            // signs, and a length of 4 gets (4 − 0) % 4 = 0.
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
