/*
 * Checks whether a newer launcher installer exists and downloads its files into a caller-chosen
 * folder. The version check sends the entry assembly's version to the protected API. The download
 * takes the installer manifest from the server and applies each add, remove or update entry
 * through DownloadHelper, rejecting any path outside the folder. Unlike the other sync flows, it
 * reports progress itself after each file. None of these calls needs an access token.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Logger;
using WebServerApi.Helpers;
using WebServerApi.Model;
using CYROTO.Client;
using CYROTO.ProjectTools;
using CYROTO.ViewModels.Helper;

namespace CYROTO.ViewModels
{
    /// <summary>
    /// Only the API client and a DownloadHelper built on it are held, and there is no token
    /// handling.
    /// </summary>
    public class LauncherInstallerViewModel
    {
        #region Dependencies

        private readonly IProtectedApiClient _clProtectedApi;
        private DownloadHelper _downloadHelper;

        #endregion

        public LauncherInstallerViewModel()
        {
            _clProtectedApi = new ProtectedApiClient();
            _downloadHelper = new DownloadHelper(_clProtectedApi);
        }

        // REM donwload launcher

        public async Task<(bool status, string version)> CheckIfNewInstallerVersionExist()
        {
            string clientVersion = "";

            // GetEntryAssembly is the assembly of the running program, so its version is what gets
            // compared.
            var version = await Task.Run(() => System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
            if (version != null)
            {
                clientVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }

            // The server's reply carries a status and a result, which are returned as the status
            // and version of the tuple.
            var ret = await _clProtectedApi.CheckIfNewInstallerVersionExist(clientVersion);
            // REM Just to revert returns types
            return (ret.status, ret.result);
        }

        /// <summary>
        /// Returns false on an empty manifest, an entry outside basePath or any failed file step,
        /// and stops at the first failure. progress may be null, in which case files are still
        /// processed.
        /// </summary>
        public async Task<bool> DownloadLauncherInstaller(IProgress<float> progress, string basePath)
        {
            //ask for new one if exist
            string manifest = await _clProtectedApi.GetLauncherInstallerManifest();
            //if is no differences return
            if (manifest == null || string.IsNullOrEmpty(manifest))
                return false;

            //deserialize collection json to object
            var manifestObject = await Task.Run(() => ManifestHelper.DeserializeCollection(manifest));
            //postprocess it to add real bytes instead of 
            manifestObject = await Task.Run(() => ManifestHelper.PostprocessFileSizes(manifestObject));

            //get sum of all files to calculate 1 byte pecent
            float? sizeSum = manifestObject.manifestFiles?.Sum(x => x.byteSize);
            float hundertPercent = 100.0f;
            // A total size of zero is replaced by 1, so the division below cannot divide by zero.
            float? sizeSumForPercentage = ((sizeSum == 0.0f) ? 1.0f : sizeSum);
            // For example, a total of 4000 bytes gives 0.025 percent per byte.
            float? percentForOneByte = hundertPercent / sizeSumForPercentage;

            //files deaslity
            int filesDone = 0;
            float bytesDone = 0.0f;

            //for each of download file
            for (int i = 0; i < manifestObject.manifestFiles.Count(); i++)
            {
                bool ret = true;
                var actualManifest = manifestObject.manifestFiles[i];
                //prepare location
                string path = ManifestHelper.GetLocation(basePath, actualManifest);
                // An entry that resolves outside basePath aborts the whole installer download.
                if (!IsInsideFolder(basePath, path))
                    return false;
                //switch based on state - add, remove, update
                switch (actualManifest.state)
                {
                    case ManifestFileState.ADD:
                        // Installer files use dedicated helper methods that take no token.
                        ret = await _downloadHelper.AddInstallerFileAsync(actualManifest, path);
                        break;
                    case ManifestFileState.REMOVE:
                        ret = await _downloadHelper.RemoveFile(path);
                        break;
                    case ManifestFileState.UPDATE:
                        //no difference - overwrite will be cheaper (the newest file is bigger than differenciall file by 50 bytes)
                        ret = await _downloadHelper.UpdateInstallerFile(actualManifest, path);
                        break;
                }

                //check if setup is broken
                if (ret == false)
                    return false;

                ++filesDone;
                //progress
                if (progress != null)
                {
                    // bytesDone adds up percentages, not bytes, and each file's share is added
                    // only once that file is done. For example, files of 1000 and 3000 bytes
                    // report 25 and then 100.
                    bytesDone += manifestObject.manifestFiles[i].byteSize * (float)percentForOneByte;
                    progress.Report(bytesDone);
                }
            }

            // No final 100 is reported here. The last per-file report already reaches it, up to
            // float rounding.
            return true;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Same containment rule as the other view models: a full path, a trailing separator,
            // and a case-insensitive prefix test.
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
