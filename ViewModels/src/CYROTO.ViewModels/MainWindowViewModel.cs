/*
 * Handles startup patch syncing, login with token storage, and saving, reading and deleting the
 * stored login. InitializeApp removes old logs, builds a manifest of the patch folder and applies
 * the server's differential patch entry by entry. Login gets a token from the client id and secret
 * through the TokenController, saves it, and can also store the id and a DPAPI-protected secret as
 * a credential. GetLoginPasswordCredentials reverses that encoding. Every public method logs an
 * exception and throws it on, so callers still see it.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CYROTO.Client;
using CYROTO.Services;
using CYROTO.ProjectTools;
using CYROTO.ViewModel.Interfaces;
using Logger;
using CYROTO.ViewModels.Helper;
using WebServerApi.Helpers;
using WebServerApi.Model;
using Credential = CYROTO.Services.Model.Credential;
using CYROTO.Services.Credentials;
using CYROTO.Services.Model;
using System.Reflection;

namespace CYROTO.ViewModels
{
    /// <summary>
    /// One IdentityServerClient is created and shared with the TokenController. The API client is
    /// shared with the DownloadHelper.
    /// </summary>
    public class MainWindowViewModel : IMainWindowViewModel
    {
        #region Dependencies

        private readonly IIdentityServerClient _clIdentityServer;
        private readonly IProtectedApiClient _clProtectedApi;
        private readonly TokenController _tokenController;
        private DownloadHelper _downloadHelper;

        #endregion

        public MainWindowViewModel()
        {
            _clIdentityServer = new IdentityServerClient();
            _clProtectedApi = new ProtectedApiClient();
            _tokenController = new TokenController(_clIdentityServer);
            _downloadHelper = new DownloadHelper(_clProtectedApi);
        }

        /// <summary>
        /// Returns true when there is no patch diff or when every entry applied. It returns false
        /// if an entry falls outside the patch folder or a file step fails.
        /// </summary>
        public async Task<bool> InitializeApp()
        {
            try
            {
                #region logs

                // remove old logs
                Log.RemoveOldLogs(System.Reflection.MethodBase.GetCurrentMethod());

                #endregion

                #region patch update

                //get patch folder location
                string patchFolderLocation = await Task.Run(() => AppHelper.GetPatchFolderLocation());

                //prepare and set patch structure
                await Task.Run(() => AppHelper.SetBasicPatchFileStructure());

                //generate manifest
                var patchManifestFromTemp = await Task.Run(() => ManifestHelper.CreateActualAppManifest(patchFolderLocation));

                //ask for new version of patch
                string differencialPatchManifest = await Task.Run(() => _clProtectedApi.CheckIfNewPatchVersionExist(patchManifestFromTemp));
                //if is no differences return
                if (string.IsNullOrEmpty(differencialPatchManifest))
                    return true;

                //deserialize manifest with updated files
                var manifestObject = await Task.Run(() => ManifestHelper.DeserializeCollection(differencialPatchManifest));

                //copy all of files
                for (int i = 0; i < manifestObject.manifestFiles.Count(); i++)
                {
                    bool ret = true;
                    var actualManifest = manifestObject.manifestFiles[i];
                    //prepare location
                    string path = ManifestHelper.GetLocation(patchFolderLocation, actualManifest);
                    // A patch entry resolving outside the patch folder stops the patch and makes
                    // startup return false.
                    if (!IsInsideFolder(patchFolderLocation, path))
                        return false;
                    //switch based on state - add, remove, update
                    switch (actualManifest.state)
                    {
                        case ManifestFileState.ADD:
                            // Patch files are fetched without an access token, because startup
                            // runs before any login.
                            ret = await _downloadHelper.AddPatchFileAsync(actualManifest, path);
                            break;
                        case ManifestFileState.REMOVE:
                            ret = await _downloadHelper.RemoveFile(path);
                            break;
                        case ManifestFileState.UPDATE:
                            //no difference - overwrite will be cheaper (the newest file is bigger than differenciall file by 50 bytes)
                            ret = await _downloadHelper.UpdatePatchFile(actualManifest, path);
                            break;
                    }

                    //check if setup is broken
                    if (ret == false)
                        return false;
                }

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Each step must succeed before the next one runs. If any step returns empty, null or
        /// false, the method returns false. Steps that have already completed, such as a saved
        /// token, are left in place.
        /// </summary>
        public async Task<bool> Login(string clientId, string clientSecret, bool saveToCredentials)
        {
            try
            {
                string tokenString = await _tokenController.GetToken(clientId, clientSecret);
                if (string.IsNullOrEmpty(tokenString))
                    return false;

                // The encrypted value only decides whether login goes on. The plain token string
                // is what gets saved below.
                string encryptedToken = await _tokenController.EncryptToken(tokenString);
                if (encryptedToken == null)
                    return false;

                bool tokenSaved = await _tokenController.SaveTokenToCredentials(tokenString);
                if (!tokenSaved)
                    return false;

                // The id and secret are stored only when the caller asks for it.
                if (saveToCredentials)
                {
                    //save login and password
                    bool loginCredentialSaved = await SaveLoginPasswordCredentials(clientId, clientSecret);
                    if (!loginCredentialSaved)
                        return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// The secret is turned into UTF-8 bytes, protected with DPAPI, and encoded as an unescaped
        /// Base64 variant. The result is written under clientId. The method returns whatever
        /// CredentialController.WriteCredential reports.
        /// </summary>
        public async Task<bool> SaveLoginPasswordCredentials(string clientId, string clientSecret)
        {
            try
            {
                bool result = false;

                //encode login
                byte[] loginBytes = Encoding.ASCII.GetBytes(clientId);

                string passwordString = "";
                byte[] passwordBytes = Encoding.UTF8.GetBytes(clientSecret);
                byte[] encryptedPassword = null;

                //encode password by dpapi mechanism
                await Task.Run(() => encryptedPassword = DataProtectionDPAPIController.Protect(passwordBytes));

                //convert protected to base64withoutescaped
                await Task.Run(() => passwordString = DataProtectionDPAPIController.ConvertProtectedToBase64WithoutEscaped(encryptedPassword));

                //save credential
                result = await CredentialController.WriteCredential(clientId, passwordString);

                return result;
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Reads the credential stored under the application name and reverses
        /// SaveLoginPasswordCredentials: Base64 variant to bytes, DPAPI unprotect, then UTF-8
        /// decode. It returns (null, null) when no credential is stored.
        /// </summary>
        public async Task<(string login, string password)> GetLoginPasswordCredentials()
        {
            try
            {
                byte[] passwordBytes = null;
                Credential credential = null;

                //get credential
                credential = await CredentialController.ReadCredential(CredentialManagerController.ApplicationName);
                if (credential == null)
                {
                    return (null, null);
                }

                await Task.Run(() => passwordBytes = DataProtectionDPAPIController.ConvertBase64WithoutEscapedToBytes(credential.Password));

                //decrypt password
                byte[] decryptedPasswordBytes = null;
                // Unprotect has to receive the bytes decoded from the stored string, so these two
                // steps must run in this order.
                await Task.Run(() => decryptedPasswordBytes = DataProtectionDPAPIController.Unprotect(passwordBytes));

                //get password
                string password = Encoding.UTF8.GetString(decryptedPasswordBytes);

                //get login
                byte[] loginBytes = Encoding.UTF8.GetBytes(credential.UserName);
                // Encoding to UTF-8 and back returns the same user name for ordinary text.
                string login = Encoding.UTF8.GetString(loginBytes);

                return (login, password);
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public async Task<bool> RemoveLoginPasswordCredentials()
        {
            try
            {
                // Deletes the stored login credential and returns the controller's result.
                return await CredentialController.DeleteCredential();
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        public async Task<bool> RemoveAllCredentials()
        {
            try
            {
                // Removes every credential kept by the CredentialController, not only the login.
                return await CredentialController.DeleteAllCredential();
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Same check as in the other view models: a full path, a trailing separator so sibling
        /// folders don't match, and a case-insensitive prefix test.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //remove credentials of logged in user
        public async Task<bool> Logout()
        {
            // Both the token credential and the cache are cleared, one after the other.
            try
            {
                //delete tokens credentials
                bool resultWinCredential = await Task.Run(() => CredentialManagerController.DeleteCredential(CredentialManagerController.ApplicationTokenName));
                bool resultCache = await Task.Run(() => CacheManagerController.DeleteAllCredential());

                // The non-short-circuit & only combines the two results. Both deletions have
                // already run, and the method returns true only if both succeeded.
                return resultWinCredential & resultCache;
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }
    }
}
