/*
 * Brings the installed game, the demo and single extras files in line with what the server holds.
 * Each sync builds a manifest of the local folder, sends it to the protected API, and gets back a
 * differential manifest whose entries are marked add, remove or update. Each entry is then applied
 * in order through the shared DownloadHelper, after checking that its target stays inside the base
 * folder. Most methods first ask the TokenController for an access token and return false or null
 * when none is available. The demo sync is the exception and never asks for a token. Heavy local
 * work (paths, manifests, JSON) runs on Task.Run so the caller's thread is not blocked.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CYROTO.Client;
using CYROTO.Services;
using CYROTO.ProjectTools;
using CYROTO.ViewModel.Interfaces;
using Logger;
using CYROTO.ViewModels.Helper;
using WebServerApi.Helpers;
using WebServerApi.Model;

namespace CYROTO.ViewModels
{
    /// <summary>
    /// Each instance builds its own API, token and download clients. The DownloadHelper shares the
    /// same API client, so progress handlers set on that client also apply to downloads made
    /// through the helper.
    /// </summary>
    public class DownloadViewModel : IDownloadViewModel
    {
        #region Dependencies

        /// <summary>
        /// The API client that talks to the server. The same instance is given to _downloadHelper
        /// in the constructor.
        /// </summary>
        private readonly IProtectedApiClient _clProtectedApi;
        /// <summary>
        /// Supplies the access token that the game and extras calls require.
        /// </summary>
        private readonly TokenController _tokenController;
        private DownloadHelper _downloadHelper;

        #endregion

        /// <summary>
        /// The TokenController gets a fresh IdentityServerClient of its own rather than one shared
        /// with other view models.
        /// </summary>
        public DownloadViewModel()
        {
            _clProtectedApi = new ProtectedApiClient();
            _tokenController = new TokenController(new IdentityServerClient());
            _downloadHelper = new DownloadHelper(_clProtectedApi);
        }

        /// <summary>
        /// Returns true when the game should be downloaded. That is the case when no folder is
        /// installed yet, or when the server's reply does not parse to "true". Without a token it
        /// returns false, even if nothing is installed.
        /// </summary>
        public async Task<bool> CheckIfNewVersionExist()
        {
            var accessToken = await _tokenController.GetToken();
            if (accessToken == null)
                return false;

            bool convertedRet = false;
            // The out flag is thrown away. Only the location is used here.
            string basePath = await Task.Run(() => AppHelper.GetAppInstallationLocation(out bool isOldVersion));

            // No installation folder means nothing to compare, so an update is reported as needed
            // without calling the server.
            if (!Directory.Exists(basePath))
                return true;

            //generate actual app manifest
            var manifest = await Task.Run(() => ManifestHelper.CreateActualAppManifest(basePath));
            //ask for new one if exist
            string ret = await _clProtectedApi.CheckIfNewVersionExist(accessToken, manifest);

            // If the reply does not parse, convertedRet stays false, so the method returns true. A
            // reply of "false" also returns true, and only "true" returns false.
            bool.TryParse(ret, out convertedRet);
            return !convertedRet;
        }

        /// <summary>
        /// Applies the server's differential manifest to the game folder. It returns false on a
        /// missing token, an empty diff, a path outside the base folder, or any failed file step,
        /// and stops at the first failure. Steps already applied are kept.
        /// </summary>
        public async Task<bool> DownloadApp(IProgress<float> progress)
        {
            var accessToken = await _tokenController.GetToken();
            if (accessToken == null)
                return false;

            string basePath = await Task.Run(() => AppHelper.GetAppInstallationLocation(out bool isOldVersion));
            // The folder structure is created before the manifest is built, so the manifest is
            // built from an existing folder.
            await Task.Run(() => AppHelper.SetBasicAppInstalationFileStructure(basePath));

            //generate actual app manifest
            var manifest = await Task.Run(() => ManifestHelper.CreateActualAppManifest(basePath));
            //ask for new one if exist
            string differencialManifest = await _clProtectedApi.GetDifferentialManifest(accessToken, manifest);
            //if is no differences return
            if (differencialManifest == null || string.IsNullOrEmpty(differencialManifest))
                return false;

            //deserialize collection json to object
            var manifestObject = await Task.Run(() => ManifestHelper.DeserializeCollection(differencialManifest));
            //postprocess it to add real bytes instead of 
            manifestObject = await Task.Run(() => ManifestHelper.PostprocessFileSizes(manifestObject));

            //get sum of all files to calculate 1 byte pecent
            float? sizeSum = manifestObject.manifestFiles?.Sum(x => x.byteSize);
            float hundertPercent = 100.0f;
            // Guards against dividing by zero. If every file has byteSize 0, the sum is treated as
            // 1.
            float? sizeSumForPercentage = ((sizeSum == 0.0f) ? 1.0f : sizeSum);
            // The progress percent each downloaded byte is worth. For example, a total of 2000
            // bytes gives 100 / 2000 = 0.05 percent per byte.
            float? percentForOneByte = hundertPercent / sizeSumForPercentage;

            //files deaslity
            int filesDone = 0;
            float bytesDone = 0.0f;

            //prepare progress helper for progress message handler
            ProgressHelper progressHelper = new ProgressHelper(progress, percentForOneByte);
            //prepare progress to api clients
            await Task.Run(() => _clProtectedApi.UpdateClientWithProgressMessageHandler(progressHelper));

            //for each of download file
            for (int i = 0; i < manifestObject.manifestFiles.Count(); i++)
            {
                bool ret = true;
                var actualManifest = manifestObject.manifestFiles[i];
                //prepare location
                string path = ManifestHelper.GetLocation(basePath, actualManifest);
                // Stops the whole sync if a manifest entry resolves outside the install folder,
                // for example through ".." segments.
                if (!IsInsideFolder(basePath, path))
                    return false;
                //switch based on state - add, remove, update
                switch (actualManifest.state)
                {
                    // New files are fetched with the access token and written to the resolved
                    // path.
                    case ManifestFileState.ADD:
                        ret = await _downloadHelper.AddFileAsync(accessToken, actualManifest, path);
                        break;
                    case ManifestFileState.REMOVE:
                        ret = await _downloadHelper.RemoveFile(path);
                        break;
                    // Existing files are replaced whole by the authenticated download.
                    case ManifestFileState.UPDATE:
                        //no difference - overwrite will be cheaper (the newest file is bigger than differenciall file by 50 bytes)
                        ret = await _downloadHelper.UpdateFile(accessToken, actualManifest, path);
                        break;
                }

                //check if setup is broken
                if (ret == false)
                    return false;
            }

            //progress = 100%
            progress.Report(100);
            // Progress is otherwise driven by the ProgressHelper given to the API client. This
            // final report of 100 marks completion after the last file.
            return true;
        }

        /// <summary>
        /// Same flow as DownloadApp, but it targets the demo folder and uses the demo endpoints and
        /// helper methods. None of these takes an access token, so this method never checks for
        /// one.
        /// </summary>
        public async Task<bool> DownloadDemo(IProgress<float> progress)
        {
            string basePath = await Task.Run(() => AppHelper.GetDemoLocation(out bool isOldVersion));
            // The demo folder structure is prepared before its manifest is built.
            await Task.Run(() => AppHelper.SetBasicDemoInstalationFileStructure(basePath));

            //generate actual app manifest
            var manifest = await Task.Run(() => ManifestHelper.CreateActualAppManifest(basePath));
            //ask for new one if exist
            string differencialManifest = await _clProtectedApi.GetDemoDifferentialManifest(manifest);
            //if is no differences return
            if (differencialManifest == null || string.IsNullOrEmpty(differencialManifest))
                return false;

            //deserialize collection json to object
            var manifestObject = await Task.Run(() => ManifestHelper.DeserializeCollection(differencialManifest));
            //postprocess it to add real bytes instead of 
            manifestObject = await Task.Run(() => ManifestHelper.PostprocessFileSizes(manifestObject));

            //get sum of all files to calculate 1 byte pecent
            float? sizeSum = manifestObject.manifestFiles?.Sum(x => x.byteSize);
            float hundertPercent = 100.0f;
            // Same zero-size guard as in DownloadApp, so an empty total gives 100 percent per byte
            // instead of a division by zero.
            float? sizeSumForPercentage = ((sizeSum == 0.0f) ? 1.0f : sizeSum);
            float? percentForOneByte = hundertPercent / sizeSumForPercentage;

            //files deaslity
            int filesDone = 0;
            float bytesDone = 0.0f;

            //prepare progress helper for progress message handler
            ProgressHelper progressHelper = new ProgressHelper(progress, percentForOneByte);
            //prepare progress to api clients
            await Task.Run(() => _clProtectedApi.UpdateClientWithProgressMessageHandler(progressHelper));

            //for each of download file
            for (int i = 0; i < manifestObject.manifestFiles.Count(); i++)
            {
                bool ret = true;
                var actualManifest = manifestObject.manifestFiles[i];
                //prepare location
                string path = ManifestHelper.GetLocation(basePath, actualManifest);
                // Any entry that would land outside the demo folder aborts the sync.
                if (!IsInsideFolder(basePath, path))
                    return false;
                //switch based on state - add, remove, update
                switch (actualManifest.state)
                {
                    case ManifestFileState.ADD:
                        ret = await _downloadHelper.AddDemoFileAsync(actualManifest, path);
                        break;
                    case ManifestFileState.REMOVE:
                        ret = await _downloadHelper.RemoveFile(path);
                        break;
                    case ManifestFileState.UPDATE:
                        //no difference - overwrite will be cheaper (the newest file is bigger than differenciall file by 50 bytes)
                        ret = await _downloadHelper.UpdateDemoFile(actualManifest, path);
                        break;
                }

                //check if setup is broken
                if (ret == false)
                    return false;
            }

            //progress = 100%
            progress.Report(100);
            // Reaching here means every entry in the diff was applied to the demo folder.
            return true;
        }

        /// <summary>
        /// Downloads one extras file, described by the manifest entry sent as a serialized string,
        /// into the given folder. The file is downloaded first. It is written only if no file
        /// exists at the resolved path, so an existing file is never overwritten and the method
        /// returns false.
        /// </summary>
        public async Task<bool> DownloadExtras(ManifestFile manifest, string path)
        {
            var accessToken = await _tokenController.GetToken();
            if (accessToken == null)
                return false;

            string manifestString = await Task.Run(() => ManifestHelper.SerializeItem(manifest));
            byte[] fileBytes = await _clProtectedApi.DownloadExtrasFile(accessToken, manifestString);

            if (fileBytes == null)
                return false;

            // The folder argument is kept before path is reassigned, so the containment check can
            // compare against it.
            string extrasFolder = path;
            path = ManifestHelper.GetLocation(path, manifest);
            if (!IsInsideFolder(extrasFolder, path))
                return false;

            // Missing parent folders of the target are created, so WriteAllBytes has a directory
            // to write into.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            bool exist = await Task.Run(() => File.Exists(path));

            // An existing file counts as failure here, even though the bytes were already
            // downloaded.
            if (exist)
                return false;

            File.WriteAllBytes(path, fileBytes);
            return true;
        }

        /// <summary>
        /// Fetches the full extras manifest from the server and deserializes it. It returns null
        /// without a token or when the response is null or empty.
        /// </summary>
        public async Task<ManifestFiles> GetExtrasManifest(ManifestFile manifest, string path)
        {
            var accessToken = await _tokenController.GetToken();
            if (accessToken == null)
                return null;

            string stringManifest = await _clProtectedApi.GetExtrasManifest(accessToken);

            if (string.IsNullOrEmpty(stringManifest))
                return null;

            var manifestObject = await Task.Run(() => ManifestHelper.DeserializeCollection(stringManifest));

            return manifestObject;
        }

        /// <summary>
        /// Runs the helper's installed-game check on a worker thread and returns its result
        /// unchanged.
        /// </summary>
        public async Task<bool> CheckIfGameIsInstalled()
        {
            var isInstalled = await Task.Run(() => AppHelper.CheckIfGameIsInstalled());
            return isInstalled;
        }

        public async Task<bool> CheckIfDemoIsInstalled()
        {
            var isInstalled = await Task.Run(() => AppHelper.CheckIfDemoIsInstalled());
            return isInstalled;
        }

        /// <summary>
        /// Tells whether path, once resolved to a full path, lies under baseFolder. An empty or
        /// null base means the current directory, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a sibling from matching by prefix. Without it,
            // "C:\Game" would also match "C:\GameOld\x"; with it, the root is "C:\Game\" and that
            // path is rejected.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            // The base folder itself, without a trailing separator, does not start with root and
            // so counts as outside.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
