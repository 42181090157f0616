// Stand-in for Meziantou.Framework.Win32.CredentialManager (the Windows Credential Manager) off Windows:
// the called members only; entries are kept in a per-user file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Meziantou.Framework.Win32
{
    public enum CredentialPersistence
    {
        Session = 1,
        LocalMachine,
        Enterprise
    }

    public sealed class Credential
    {
        public string ApplicationName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public static class CredentialManager
    {
        static readonly string StorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CredentialManager", "credentials.json");

        static Dictionary<string, Credential> Load()
        {
            return File.Exists(StorePath) ? JsonSerializer.Deserialize<Dictionary<string, Credential>>(File.ReadAllText(StorePath)) : new Dictionary<string, Credential>();
        }

        static void Save(Dictionary<string, Credential> credentials)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, JsonSerializer.Serialize(credentials));
        }

        /// <summary>
        /// The persistence argument is ignored in this stub. The real method passes it to the
        /// Windows Credential Manager, where it decides whether the entry lasts only for the logon
        /// session or stays after it.
        /// </summary>
        public static void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
        {
            lock (StorePath)
            {
                var credentials = Load();
                credentials[applicationName] = new Credential { ApplicationName = applicationName, UserName = userName, Password = secret };
                Save(credentials);
            }
        }

        public static Credential ReadCredential(string applicationName)
        {
            lock (StorePath)
            {
                return Load().TryGetValue(applicationName, out var credential) ? credential : null;
            }
        }

        public static void DeleteCredential(string applicationName)
        {
            lock (StorePath)
            {
                var credentials = Load();
                if (!credentials.Remove(applicationName))
                    throw new KeyNotFoundException(applicationName);
                Save(credentials);
            }
        }
    }
}
