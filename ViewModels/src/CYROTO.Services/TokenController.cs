/*
 * Gets an access token either from the identity server, using a login and secret, or from local
 * storage. GetToken() checks the in-process cache first, then the stored token credential, whose
 * password holds the token protected by DPAPI for the current user and encoded as URL-safe base64.
 * SaveTokenToCredentials takes the reverse path and also caches the plain token, so a later
 * GetToken() returns it without reading the store. Storage and cache go through static
 * controllers, so all instances share them.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CYROTO.Client;
using CYROTO.Services.Credentials;
using Logger;

namespace CYROTO.Services
{
    public class TokenController
    {
        private readonly IIdentityServerClient _clIdentityServer;

        public TokenController(IIdentityServerClient clIdentityServer)
        {
            _clIdentityServer = clIdentityServer;
        }

        public async Task<string> GetToken(string clientId, string clientSecret)
        {
            // Only this overload calls the server, and it neither caches nor stores the result.
            return await _clIdentityServer.RequestPasswordTokenAsync(clientId, clientSecret);
        }

        public async Task<string> GetToken()
        {
            try
            {
                string token = CacheManagerController.GetToken();
                if (token != null)
                    return token;

                var credential = await CredentialController.ReadCredential(CredentialManagerController.ApplicationTokenName);
                if (credential == null)
                    return null;

                // This reverses EncryptToken: URL-safe base64 back to bytes, DPAPI unprotect, then
                // UTF-8. A token protected under another Windows user fails to unprotect, and the
                // exception is rethrown.
                byte[] tokenBytes = DataProtectionDPAPIController.Unprotect(DataProtectionDPAPIController.ConvertBase64WithoutEscapedToBytes(credential.Password));
                token = Encoding.UTF8.GetString(tokenBytes);
                CacheManagerController.SetToken(token);
                return token;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public Task<string> EncryptToken(string token)
        {
            return Task.Run(() => DataProtectionDPAPIController.ConvertProtectedToBase64WithoutEscaped(DataProtectionDPAPIController.Protect(Encoding.UTF8.GetBytes(token))));
        }

        public async Task<bool> SaveTokenToCredentials(string token)
        {
            try
            {
                string encryptedToken = await EncryptToken(token);
                bool result = await Task.Run(() => CredentialManagerController.WriteCredential(CredentialManagerController.ApplicationTokenName, CredentialManagerController.ApplicationTokenName, encryptedToken));
                // The cache is set only after the write returns; a write that throws leaves the
                // cache unchanged.
                CacheManagerController.SetToken(token);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }
    }
}
