/*
 * Async start-up, sign-in and sign-out operations for the main window, plus saving, reading and
 * removing the stored login and password.
 */
using System.Threading.Tasks;

namespace CYROTO.ViewModel.Interfaces
{
    public interface IMainWindowViewModel
    {
        Task<bool> InitializeApp();
        Task<bool> Login(string clientId, string clientSecret, bool saveToCredentials);
        Task<bool> SaveLoginPasswordCredentials(string clientId, string clientSecret);
        Task<bool> RemoveLoginPasswordCredentials();
        Task<(string login, string password)> GetLoginPasswordCredentials();
        Task<bool> Logout();
    }
}
