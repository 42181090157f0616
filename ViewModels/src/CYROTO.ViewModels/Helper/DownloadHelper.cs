/*
 * Downloads files described by a manifest entry through the protected API client, writes them to a
 * local path and sets each file's creation time from the manifest's update string. There are four
 * kinds of file: app files, which need an access token, plus patch, demo and installer files. Each
 * Update method deletes the target with RemoveFile and then calls the matching Add method. All
 * public methods catch exceptions, log them and return false, so callers only ever see a bool.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Logger;
using WebServerApi.Helpers;
using WebServerApi.Model;
using CYROTO.Client;

namespace CYROTO.ViewModels.Helper
{
    public class DownloadHelper
    {
        /// <summary>
        /// Set once in the constructor; every Add method gets its file bytes from this client.
        /// </summary>
        private readonly IProtectedApiClient _clProtectedApi;
        public DownloadHelper(IProtectedApiClient clProtectedApi)
        {
            _clProtectedApi = clProtectedApi;
        }

        /// <summary>
        /// adds one file to package
        /// </summary>
        public async Task<bool> AddFileAsync(string accessToken, ManifestFile actualManifest, string path)
        {
            try
            {
                if (actualManifest is null)
                    return false;

                // The manifest is serialized off the calling thread, and the resulting string, not
                // the object, is what the download call receives.
                var stringManifest = await Task.Run(() => ManifestHelper.SerializeItem(actualManifest));

                // The access token is passed only here; the patch, demo and installer downloads
                // take none.
                var fileBytes = await _clProtectedApi.DownloadAppFile(accessToken, stringManifest, 0);
                if (fileBytes is null)
                    return false;

                // Creates any missing parent directories; WriteAllBytes then overwrites an
                // existing file at the path.
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, fileBytes);

                // ParseExact accepts only a day-first, dot-separated date with a four-digit year
                // and 24-hour time; any other shape throws FormatException and the method returns
                // false, although the file has already been written.
                DateTime dateOfCreate = DateTime.ParseExact(actualManifest.update, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                // The parsed value has an unspecified kind, so SetCreationTime treats it as local
                // time.
                File.SetCreationTime(path, dateOfCreate);


                return true;
            }
            catch (Exception ex)
            {
                // Only the exception is logged; callers see a plain false with no reason attached.
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }

        /// <summary>
        /// Returns false only for a null or empty path or a thrown exception; a file that does not
        /// exist counts as success, so the Update methods still go on to download it.
        /// </summary>
        public async Task<bool> RemoveFile(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return false;

                var exist = await Task.Run(() => File.Exists(path));
                if (exist)
                    await Task.Run(() => File.Delete(path));

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }

        public async Task<bool> UpdateFile(string accessToken, ManifestFile actualManifest, string path)
        {
            try
            {
                // Delete first, then download; if the download fails the old file is already gone
                // and is not restored.
                var ret = await RemoveFile(path);
                if (!ret)
                    return false;

                ret = await AddFileAsync(accessToken, actualManifest, path);
                if (!ret)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }

        public async Task<bool> AddPatchFileAsync(ManifestFile actualManifest, string path)
        {
            try
            {

                // There is no early return here for a null manifest; a null byte array makes
                // WriteAllBytes throw, so that case ends in the catch block with false.
                var stringManifest = await Task.Run(() => ManifestHelper.SerializeItem(actualManifest));

                var fileBytes = await _clProtectedApi.DownloadPatchFile(stringManifest, 0);


                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, fileBytes);

                DateTime dateOfCreate = DateTime.ParseExact(actualManifest.update, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                File.SetCreationTime(path, dateOfCreate);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }

        public async Task<bool> UpdatePatchFile(ManifestFile actualManifest, string path)
        {
            try
            {
                var ret = await RemoveFile(path);
                if (!ret)
                    return false;

                ret = await AddPatchFileAsync(actualManifest, path);
                if (!ret)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
            
        }

        /// <summary>
        /// tryCount counts retries already made; outside callers normally leave it at 0.
        /// </summary>
        public async Task<bool> AddDemoFileAsync(ManifestFile actualManifest, string path, int tryCount = 0)
        {
            try
            {
                if (actualManifest is null)
                    return false;

                var stringManifest = await Task.Run(() => ManifestHelper.SerializeItem(actualManifest));

                // The elapsed time is written only to debug output and does not affect the result.
                Stopwatch sw = Stopwatch.StartNew();
                var fileBytes = await _clProtectedApi.DownloadDemoFile(stringManifest, 0);
                sw.Stop();
                if (fileBytes is null)
                    return false;

                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, fileBytes);
                Debug.WriteLine(sw.Elapsed.TotalMinutes + ":" + sw.Elapsed.Seconds);

                DateTime dateOfCreate = DateTime.ParseExact(actualManifest.update, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                File.SetCreationTime(path, dateOfCreate);


                return true;
            }
            catch (Exception ex)
            {
                // Only thrown exceptions are retried, immediately and without delay. Starting from
                // 0, attempts at tryCount 0, 1 and 2 each recurse, giving at most four attempts,
                // and only the final failure is logged. A null manifest or null bytes returns
                // false without a retry.
                if (tryCount < 3)
                {
                    tryCount++;
                    return await AddDemoFileAsync(actualManifest, path, tryCount);
                }

                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }

        public async Task<bool> UpdateDemoFile(ManifestFile actualManifest, string path)
        {
            try
            {
                var ret = await RemoveFile(path);
                if (!ret)
                    return false;

                // Uses the default tryCount of 0, so the full retry budget applies after the
                // delete.
                ret = await AddDemoFileAsync(actualManifest, path);
                if (!ret)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
            
        }

        public async Task<bool> AddInstallerFileAsync(ManifestFile actualManifest, string path)
        {
            try
            {
                if (actualManifest is null)
                    return false;

                var stringManifest = await Task.Run(() => ManifestHelper.SerializeItem(actualManifest));

                // Unlike the demo download, a failure here is not retried.
                var fileBytes = await _clProtectedApi.DownloadInstallerFile(stringManifest, 0);
                if (fileBytes is null)
                    return false;

                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, fileBytes);

                DateTime dateOfCreate = DateTime.ParseExact(actualManifest.update, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                File.SetCreationTime(path, dateOfCreate);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }

        public async Task<bool> UpdateInstallerFile(ManifestFile actualManifest, string path)
        {
            try
            {
                var ret = await RemoveFile(path);
                if (!ret)
                    return false;

                // As in the other Update methods, a false result here leaves no file at the path.
                ret = await AddInstallerFileAsync(actualManifest, path);
                if (!ret)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                return false;
            }
        }
    }
}
