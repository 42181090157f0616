/*
 * Reads, writes and deletes Windows Credential Manager entries through Meziantou's
 * CredentialManager, keyed by an application name: one entry for the login and one for the token.
 * Each method logs any exception and rethrows it, so failures reach callers as exceptions and the
 * bool results are true whenever no exception occurs.
 */
using System;
using System.Reflection;
using Logger;
using Meziantou.Framework.Win32;
using Credential = CYROTO.Services.Model.Credential;

namespace CYROTO.Services.Credentials
{
    public class CredentialManagerController
    {
        public const string ApplicationName = "ReasonLauncher";
        public const string ApplicationTokenName = "ReasonLauncherToken";

        public static bool WriteCredential(string applicationName, string userName, string secret)
        {
            try
            {
                // LocalMachine persistence keeps the entry across logon sessions of this user on
                // this computer.
                CredentialManager.WriteCredential(applicationName, userName, secret, CredentialPersistence.LocalMachine);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public static Credential ReadCredential(string applicationName)
        {
            try
            {
                var credential = CredentialManager.ReadCredential(applicationName);
                // A missing entry gives null instead of an exception.
                if (credential == null)
                    return null;

                return new Credential { UserName = credential.UserName, Password = credential.Password };
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public static bool DeleteCredential(string applicationName)
        {
            try
            {
                // Reading first turns the deletion of an absent entry into a no-op that still
                // returns true.
                if (CredentialManager.ReadCredential(applicationName) != null)
                    CredentialManager.DeleteCredential(applicationName);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }
    }
}
