/*
 * Declares every call the launcher makes to the app server: version checks, manifest fetches and
 * file downloads. Methods that take an accessToken fetch protected content; the others send no
 * token of their own. Each method has a repetitions parameter that implementations use as a retry
 * counter passed down through recursive calls. Callers normally leave it at its default of zero.
 * UpdateClientWithProgressMessageHandler lets a caller attach a ProgressHelper before downloading.
 */
using System.Threading.Tasks;
using CYROTO.ProjectTools;

namespace CYROTO.Client
{
    public interface IProtectedApiClient
    {
        Task<string> CheckIfNewVersionExist(string accessToken, string manifest, int repetitions = 0);
        Task<string> GetDifferentialManifest(string accessToken, string manifest, int repetitions = 0);
        Task<string> GetDemoDifferentialManifest(string manifest, int repetitions = 0);
        Task<string> GetExtrasManifest(string accessToken, int repetitions = 0);
        Task<string> GetLauncherInstallerManifest(int repetitions = 0);
        Task<byte[]> DownloadAppFile(string accessToken, string manifest, int repetitions = 0);
        Task<byte[]> DownloadExtrasFile(string accessToken, string manifest, int repetitions = 0);
        Task<byte[]> DownloadDemoFile(string manifest, int repetitions = 0);
        Task<byte[]> DownloadPatchFile(string manifest, int repetitions = 0);
        Task<string> CheckIfNewPatchVersionExist(string manifest, int repetitions = 0);
        Task<(bool status, string result)> CheckIfNewInstallerVersionExist(string clientVersion, int repetitions = 0);
        Task<byte[]> DownloadInstallerFile(string manifest, int repetitions = 0);
        void UpdateClientWithProgressMessageHandler(ProgressHelper progressHelper);
    }
}
