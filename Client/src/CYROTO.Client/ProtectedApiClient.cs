/*
 * Wraps every call the launcher makes to the app server at AppServerUrl: version checks, manifest
 * fetches, and file downloads returned as text or byte arrays. Each public method follows the same
 * shape: where it takes a token it puts it on the shared HttpClient, and it sends the manifest
 * string as a JSON string body. It then posts (or gets) a relative path appended to the base
 * address, and on a non-success status it logs and throws the exception built by ErrorHelper.
 * Failures go to RepeatTheCall, which decides whether to sleep and recurse with a higher
 * repetitions count, so one public call can make up to MaxRequestRepetitions plus one requests.
 * UpdateClientWithProgressMessageHandler replaces the shared client, so it has to run before the
 * downloads whose progress should be reported.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WebServerApi.Helper;
using System.Reflection;
using CYROTO.ProjectTools;
using IdentityModel.Client;
using System.Net.Http.Handlers;

namespace CYROTO.Client
{
    public class ProtectedApiClient : IProtectedApiClient
    {
        /// <summary>
        /// Not readonly because UpdateClientWithProgressMessageHandler swaps it for a
        /// progress-reporting client. Default headers set on the old client, such as a bearer
        /// token, do not carry over to the new one.
        /// </summary>
        private HttpClient _client;
        /// <summary>
        /// Upper bound on retries per public call. The first attempt is not counted, so the default
        /// of 10 allows 11 requests in total.
        /// </summary>
        private readonly int _maxRequestRepetitions = 10;
        /// <summary>
        /// Milliseconds slept before each retry; the default of 5000 is five seconds.
        /// </summary>
        private int _pauseBetweenRequests = 5000;

        public ProtectedApiClient()
        {
            _client = new HttpClient();
            var parsed = int.TryParse(ConfigurationManager.AppSettings["HttpClientTimeSpan"], out var httpClientTimeSpan);
            // Minutes. Falls back to 30 only when HttpClientTimeSpan is missing or not an integer;
            // otherwise the parsed number is used.
            _client.Timeout = parsed ? TimeSpan.FromMinutes(httpClientTimeSpan) : TimeSpan.FromMinutes(30);

            parsed = int.TryParse(ConfigurationManager.AppSettings["MaxRequestRepetitions"], out var maxRequestRepetitions);
            // Keeps the default of 10 when MaxRequestRepetitions is absent or not an integer; the
            // same rule applies to PauseBetweenRequests below.
            _maxRequestRepetitions = parsed ? maxRequestRepetitions : _maxRequestRepetitions;

            parsed = int.TryParse(ConfigurationManager.AppSettings["PauseBetweenRequests"], out var pauseBetweenRequests);
            _pauseBetweenRequests = parsed ? pauseBetweenRequests : _pauseBetweenRequests;

            var appServerUrl = ConfigurationManager.AppSettings["AppServerUrl"];
            // Request paths are later appended to this base as plain strings, so a base with a
            // path needs a trailing slash. A base ending in api/ plus download/X gives
            // api/download/X, while a base ending in api gives apidownload/X.
            _client.BaseAddress = new Uri(appServerUrl);
        }

        /// <summary>
        /// Add possibility to progress download status
        /// </summary>
        public void UpdateClientWithProgressMessageHandler(ProgressHelper progressHelper)
        {
            // ProgressMessageHandler raises HttpReceiveProgress as response bytes arrive, and each
            // event is forwarded to the helper. TotalBytes is null when the response declares no
            // length.
            var progressHandler = new ProgressMessageHandler(new HttpClientHandler());
            progressHandler.HttpReceiveProgress += (sender, e) => progressHelper.ReportProcess(e.BytesTransferred, e.TotalBytes);

            // The new client starts with empty default headers, so a bearer token set earlier is
            // gone until the next token-taking method sets it again. Retry count and pause are
            // fields and are left as they were.
            _client = new HttpClient( progressHandler);
            var appServerUrl = ConfigurationManager.AppSettings["AppServerUrl"];
            _client.BaseAddress = new Uri(appServerUrl);
            var parsed = int.TryParse(ConfigurationManager.AppSettings["HttpClientTimeSpan"], out var httpClientTimeSpan);
            _client.Timeout = parsed ? TimeSpan.FromMinutes(httpClientTimeSpan) : TimeSpan.FromMinutes(30);
        }

        /// <summary>
        /// Check differences between local bundle version, components versions and the same on server side
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="manifest">Client Bundle Manifest</param>
        /// <param name="repetitions"></param>
        /// <returns>True if changes exists</returns>
        public async Task<string> CheckIfNewVersionExist(string accessToken, string manifest, int repetitions = 0)
        {
            // Declared outside the try so the catch can see it. It stays null when PostAsync
            // throws, for example on a network failure or timeout, and that is what RepeatTheCall
            // tests first.
            HttpResponseMessage response = null;
            try
            {
                // SetBearerToken writes the Authorization header into the shared client's default
                // headers. The token therefore also goes out on later calls that take no token,
                // until it is replaced.
                await Task.Run(() => _client.SetBearerToken(accessToken));
                // Serializing a string yields a JSON string literal, so the body is the manifest
                // quoted and escaped: a manifest {"a":1} is sent as "{\"a\":1}".
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

               response = await _client.PostAsync(_client.BaseAddress + "download/CheckIfNewVersionExist", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                                 string.Empty,
                                                 $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    // Logging happens before the throw, so every failed attempt writes one log
                    // entry, including attempts that are later retried.
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                // Non-success responses never reach this line because of the throw above. The text
                // is returned exactly as the server sent it, and parsing is left to the caller.
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                // Retries by recursion with the incremented count, and the exception from the last
                // attempt is rethrown once RepeatTheCall returns false. With defaults, a server
                // that always answers with a server-side error gets 11 posts, with about 50
                // seconds of sleep in total, before the caller sees the error.
                if (RepeatTheCall(ref repetitions, response)) return await CheckIfNewVersionExist(accessToken, manifest, repetitions);
                throw ex;

            }
        }
        /// <summary>
        /// Same flow as CheckIfNewVersionExist, but it sets no token of its own and posts to the
        /// patch check endpoint.
        /// </summary>
        public async Task<string> CheckIfNewPatchVersionExist(string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;
            try
            {
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/CheckIfNewPatchVersionExist", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                                 string.Empty,
                                                 $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await CheckIfNewPatchVersionExist(manifest, repetitions);
                throw ex;

            }
        }

        /// <summary>
        /// Getting a list of required updates
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="manifest"></param>
        /// <param name="repetitions"></param>
        /// <returns></returns>
        public async Task<string> GetDifferentialManifest(string accessToken, string manifest, int repetitions = 0)
        {
            // Same request and retry pattern as CheckIfNewVersionExist; only the endpoint differs,
            // and the returned text is the server's list of what needs updating.
            HttpResponseMessage response = null;

            try
            {
                await Task.Run(() => _client.SetBearerToken(accessToken));
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/GetDifferentialManifest", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await GetDifferentialManifest(accessToken, manifest, repetitions);
                throw ex;
            }

        }


        /// <summary>
        /// Token-free counterpart of GetDifferentialManifest that posts to the demo endpoint.
        /// </summary>
        public async Task<string> GetDemoDifferentialManifest(string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;

            try
            {
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/GetDemoDifferentialManifest", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await GetDemoDifferentialManifest(manifest, repetitions);
                throw ex;
            }

        }

        public async Task<string> GetLauncherInstallerManifest(int repetitions = 0)
        {
            HttpResponseMessage response = null;

            try
            {
                // Posts with null content, so no body is sent and there is no manifest to
                // serialize.
                response = await _client.PostAsync(_client.BaseAddress + "installer/GetLauncherInstallerManifest", null);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await GetLauncherInstallerManifest(repetitions);
                throw ex;
            }

        }


        /// <summary>
        /// Posts to the same endpoint as DownloadAppFile and returns the same bytes. The only
        /// difference is that its failure log omits the request method and URI.
        /// </summary>
        public async Task<byte[]> DownloadAppFileByByteArray(string accessToken, string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;
            try
            {
                await Task.Run(() => _client.SetBearerToken(accessToken));
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/DownloadAppFile", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }
                // ReadAsByteArrayAsync buffers the whole file in memory before returning, so peak
                // memory grows with file size.
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await DownloadAppFileByByteArray(accessToken, manifest, repetitions);
                throw ex;
            }
        }
        /// <summary>
        /// The download used through IProtectedApiClient; each call sets the token again, so it
        /// still works after the client has been replaced for progress reporting.
        /// </summary>
        public async Task<byte[]> DownloadAppFile(string accessToken, string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;
            try
            {
                await Task.Run(() => _client.SetBearerToken(accessToken));
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/DownloadAppFile", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    // Adds the request method and URI to the log entry, so a failed download can
                    // be matched to the exact address called.
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode} response request message: {response.RequestMessage?.Method} {response.RequestMessage?.RequestUri}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await DownloadAppFile(accessToken, manifest, repetitions);
                throw ex;
            }
        }


        /// <summary>
        /// Same flow as DownloadAppFile against the extras endpoint, with the shorter log message.
        /// </summary>
        public async Task<byte[]> DownloadExtrasFile(string accessToken, string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;
            try
            {
                await Task.Run(() => _client.SetBearerToken(accessToken));
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/DownloadExtrasFile", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await DownloadExtrasFile(accessToken, manifest, repetitions);
                throw ex;
            }
        }
        public async Task<byte[]> DownloadPatchFile(string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;

            try
            {
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // The server path is DownloadPatchAppFile, which differs from this method's name.
                response = await _client.PostAsync(_client.BaseAddress + "download/DownloadPatchAppFile", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await DownloadPatchFile(manifest, repetitions: repetitions);
                throw ex;
            }
        }

        /// <summary>
        /// Token-free download from the demo endpoint; retry and logging follow the shared pattern.
        /// </summary>
        public async Task<byte[]> DownloadDemoFile(string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;

            try
            {
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/DownloadDemoFile", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await DownloadDemoFile(manifest, repetitions: repetitions);
                throw ex;
            }
        }

        /// <summary>
        /// Posted under the download/ route, whereas the other two installer calls use installer/.
        /// </summary>
        public async Task<byte[]> DownloadInstallerFile(string manifest, int repetitions = 0)
        {
            HttpResponseMessage response = null;

            try
            {
                var json = JsonConvert.SerializeObject(manifest);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "download/DownloadInstallerFile", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await DownloadInstallerFile(manifest, repetitions: repetitions);
                throw ex;
            }
        }

        public async Task<string> GetExtrasManifest(string accessToken, int repetitions = 0)
        {
            HttpResponseMessage response = null;
            try
            {
                await Task.Run(() => _client.SetBearerToken(accessToken));

                // Uses GET with no body, unlike the other calls, so the request carries only the
                // URL and headers.
                response = await _client.GetAsync(_client.BaseAddress + "download/GetExtrasManifest");

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                             string.Empty,
                                             $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");
                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                if (RepeatTheCall(ref repetitions, response)) return await GetExtrasManifest(accessToken, repetitions);
                throw ex;
            }
        }

        /// <summary>
        /// Every normal return yields status true together with the server's text. Failure comes
        /// back as an exception, not as a false status.
        /// </summary>
        public async Task<(bool status,string result)> CheckIfNewInstallerVersionExist(string clientVersion, int repetitions = 0)
        {
            HttpResponseMessage response = null;
            try
            {
                var json = JsonConvert.SerializeObject(clientVersion);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                response = await _client.PostAsync(_client.BaseAddress + "installer/CheckIfNewInstallerVersionExist", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.StatusCode);
                    //Try to repeat the request if it was a hidden server's error
                    if (ErrorHelper.CheckIfStatusCodeIsServerSide(response.StatusCode) && repetitions < _maxRequestRepetitions)
                    {
                        // Server-side statuses are retried here inside the try with a pause twice
                        // as long, 10 seconds with the defaults. With defaults this allows up to
                        // 10 such retries before the error is thrown.
                        repetitions++;
                        Thread.Sleep(_pauseBetweenRequests * 2); //In case server error we will wait twice more longer
                        return await CheckIfNewInstallerVersionExist(clientVersion, repetitions);
                    }

                    // Reached for statuses ErrorHelper does not class as server-side, or once the
                    // retry count has reached its limit.
                    Logger.Log.Error(System.Reflection.MethodBase.GetCurrentMethod(),
                                                 string.Empty,
                                                 $"{response.ReasonPhrase}: status code={response.StatusCode}", null, "");

                    throw ErrorHelper.StatusCodeToError(response.StatusCode, response.ReasonPhrase);
                }

                var serverVersion = await response.Content.ReadAsStringAsync();
                return (true, serverVersion);
            }
            catch (Exception ex)
            {
                // The response == null guard limits this path to requests that got no answer at
                // all. A server-side status whose in-try retries are used up is therefore rethrown
                // here rather than retried again. Both paths share one counter because it is
                // passed down.
                if (response == null && RepeatTheCall(ref repetitions, response)) return await CheckIfNewInstallerVersionExist(clientVersion, repetitions);
                throw ex;

            }
        }



        /// <summary>
        /// Shared retry rule for the catch blocks. A retry is allowed when the request got no
        /// response, or a status ErrorHelper classes as server-side, and the count is still below
        /// _maxRequestRepetitions.
        /// </summary>
        private bool RepeatTheCall(ref int repetitions, HttpResponseMessage response)
        {
            //Try to repeat request if it was a hidden server's error
            if ((response == null
                    || ErrorHelper.CheckIfStatusCodeIsServerSide(response.StatusCode)) && repetitions < _maxRequestRepetitions)
            {
                // Passed by ref so the caller recurses with the new count: 9 becomes 10, and at 10
                // the check fails and the caller rethrows.
                repetitions++;
                // Blocks the current thread for _pauseBetweenRequests milliseconds before the
                // caller recurses.
                Thread.Sleep(_pauseBetweenRequests);
                return true;
            }

            return false;
        }


    }
}
