/*
 * Gets OAuth access tokens from the identity server set in IdentityServerUrl. Both request methods
 * first make sure the discovery document is loaded, then take its token endpoint. They send either
 * a client-credentials grant or a password grant, both with scope launcherServer, through one
 * HttpClient per instance. A failed token response is logged and turned into an
 * HttpRequestException. A failed discovery lookup throws a plain Exception carrying the discovery
 * error.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;

namespace CYROTO.Client
{
    public class IdentityServerClient : IIdentityServerClient
    {
        private readonly HttpClient _client;
        /// <summary>
        /// Static, so after one successful lookup the document is shared by every instance for the
        /// rest of the process and is never fetched again.
        /// </summary>
        private static DiscoveryDocumentResponse _discoveryDocument;

        public IdentityServerClient()
        {
            _client = new HttpClient();
            var parsed = int.TryParse(ConfigurationManager.AppSettings["HttpClientTimeSpan"], out var httpClientTimeSpan);
            // HttpClientTimeSpan is read in minutes. A missing, non-numeric, zero or negative
            // value falls back to 30 minutes, so "5" gives 5 minutes and "0" gives 30.
            _client.Timeout = parsed && httpClientTimeSpan > 0 ? TimeSpan.FromMinutes(httpClientTimeSpan) : TimeSpan.FromMinutes(30);
        }

        private async Task SetDiscoveryDocument()
        {
            var discoveryDocument = await _client.GetDiscoveryDocumentAsync(ConfigurationManager.AppSettings["IdentityServerUrl"], new CancellationToken());
            // Throwing before the assignment leaves the cached document null, so the next token
            // request tries discovery again instead of using a failed result.
            if (discoveryDocument.IsError) throw new Exception(discoveryDocument.Error);
            _discoveryDocument = discoveryDocument;
        }

        /// <summary>
        /// Authenticate client application on Identity server by clientId and clientSecret
        /// </summary>
        /// <param name="ClientId"></param>
        /// <param name="clientSecret"></param>
        /// <returns>Callback to async by retunig token</returns>
        public async Task<string> RequestClientCredentialsTokenAsync(string ClientId, string clientSecret)
        {
            // Lazy load: the first request in the process pays for the discovery round trip, and
            // later requests reuse the cached token endpoint.
            if (_discoveryDocument == null) await SetDiscoveryDocument();

            var requestToken = new ClientCredentialsTokenRequest
            {
                Address = _discoveryDocument.TokenEndpoint,
                ClientId = ClientId,
                ClientSecret = clientSecret,
                Scope = "launcherServer"
            };

            var tokenResponse = await _client.RequestClientCredentialsTokenAsync(requestToken);
            // The error is logged before the throw, so each failed request leaves one log entry
            // even when the caller catches the exception.
            if (tokenResponse.IsError)
            {
                Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                            string.Empty,
                                            "HttpRequestException " + tokenResponse?.Error, null, "");
                throw new HttpRequestException(tokenResponse?.Error);
            }
            return tokenResponse.AccessToken;
        }
        /// <summary>
        /// Authenticate client application on Identity server by username and password
        /// </summary>
        /// <param name="ClientId"></param>
        /// <param name="clientSecret"></param>
        /// <returns>Callback to async by retunig token</returns>
        public async Task<string> RequestPasswordTokenAsync(string ClientId, string clientSecret)
        {
            // Same lazy discovery step as the client-credentials request; both methods share the
            // one static document.
            if (_discoveryDocument == null) await SetDiscoveryDocument();

            // The same two arguments are sent twice: once as client id and secret, and again as
            // the user name and password of the grant.
            var requestToken = new PasswordTokenRequest
            {
                Address = _discoveryDocument.TokenEndpoint,
                ClientId = ClientId,
                ClientSecret = clientSecret,
                UserName = ClientId,
                Password = clientSecret,
                Scope = "launcherServer"
            };

            var tokenResponse = await _client.RequestPasswordTokenAsync(requestToken);
            if (tokenResponse.IsError)
            {
                Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(), string.Empty, "HttpRequestException " + tokenResponse?.Error, null, "");
                throw new HttpRequestException(tokenResponse?.Error);
            }
            return tokenResponse.AccessToken;
        }
    }
}
