/*
 * Async checks and downloads for the full game and the demo; downloads report progress through
 * IProgress<float>.
 */
using System;
using System.Threading.Tasks;

namespace CYROTO.ViewModel.Interfaces
{
    public interface IDownloadViewModel
    {
        Task<bool> CheckIfGameIsInstalled();
        Task<bool> CheckIfDemoIsInstalled();
        Task<bool> CheckIfNewVersionExist();
        Task<bool> DownloadApp(IProgress<float> progress);
        Task<bool> DownloadDemo(IProgress<float> progress);
    }
}
