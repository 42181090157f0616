/*
 * Declares the two ways to get an access token: each takes a client id and secret and returns the
 * token string.
 */
using System.Threading.Tasks;

namespace CYROTO.Client
{
    public interface IIdentityServerClient
    {
        Task<string> RequestClientCredentialsTokenAsync(string ClientId, string clientSecret);
        Task<string> RequestPasswordTokenAsync(string ClientId, string clientSecret);
    }
}
