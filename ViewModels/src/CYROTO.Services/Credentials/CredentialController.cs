/*
 * Runs CredentialManagerController's synchronous calls on the thread pool so callers can await
 * them. Writes and single deletes use the login entry name, and DeleteAllCredential removes both
 * the login entry and the token entry.
 */
using System.Threading.Tasks;
using CYROTO.Services.Model;

namespace CYROTO.Services.Credentials
{
    public class CredentialController
    {
        public static Task<bool> WriteCredential(string userName, string secret)
        {
            return Task.Run(() => CredentialManagerController.WriteCredential(CredentialManagerController.ApplicationName, userName, secret));
        }

        public static Task<Credential> ReadCredential(string applicationName)
        {
            return Task.Run(() => CredentialManagerController.ReadCredential(applicationName));
        }

        public static Task<bool> DeleteCredential()
        {
            return Task.Run(() => CredentialManagerController.DeleteCredential(CredentialManagerController.ApplicationName));
        }

        public static Task<bool> DeleteAllCredential()
        {
            // The non-short-circuit & runs the second delete even when the first one returns
            // false.
            return Task.Run(() => CredentialManagerController.DeleteCredential(CredentialManagerController.ApplicationName)
                & CredentialManagerController.DeleteCredential(CredentialManagerController.ApplicationTokenName));
        }
    }
}
