// Stand-in for System.Security.Cryptography.ProtectedData (Windows DPAPI) off Windows: the called members only;
// data is encrypted with AES under a random key kept in a per-user file.
using System;
using System.IO;

namespace System.Security.Cryptography
{
    public enum DataProtectionScope
    {
        CurrentUser,
        LocalMachine
    }

    public static class ProtectedData
    {
        static readonly string KeyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ProtectedData", "key");

        static Aes CreateAes()
        {
            lock (KeyPath)
            {
                var aes = Aes.Create();
                if (File.Exists(KeyPath))
                {
                    aes.Key = File.ReadAllBytes(KeyPath);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(KeyPath));
                    File.WriteAllBytes(KeyPath, aes.Key);
                    File.SetUnixFileMode(KeyPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }
                return aes;
            }
        }

        /// <summary>
        /// This stub ignores optionalEntropy and scope, here and in Unprotect. Real DPAPI needs the
        /// same entropy to unprotect, and under LocalMachine it lets any user on the machine
        /// unprotect.
        /// </summary>
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(userData, aes.IV);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return result;
            }
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            using (var aes = CreateAes())
            {
                return aes.DecryptCbc(encryptedData.AsSpan(16), encryptedData.AsSpan(0, 16));
            }
        }
    }
}
