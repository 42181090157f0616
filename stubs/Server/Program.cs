// Stand-in for Reason Launcher's identity server (discovery document, key set, password-grant token endpoint,
// users from users.txt) and update server (the routes ProtectedApiClient calls, serving the folders under data/).
// Manifests are built and compared with the project's own ManifestHelper; errors are mapped with ErrorHelper.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using WebServerApi.Helper;
using WebServerApi.Helpers;
using WebServerApi.Model;

var app = WebApplication.CreateBuilder(args).Build();
string home = Path.GetFullPath(app.Configuration["ServerRoot"] ?? Path.Combine(AppContext.BaseDirectory, "../../.."));
var tokens = new ConcurrentDictionary<string, string>();

string Folder(string name) => Path.Combine(home, "data", name);
string Manifest(string name) => OrEmpty(ManifestHelper.CreateActualAppManifest(Folder(name)));
string OrEmpty(string manifest) => string.IsNullOrEmpty(manifest) ? ManifestHelper.SerializeCollection(new ManifestFiles()) : manifest;
bool Unauthorized(HttpRequest request) => !tokens.ContainsKey(request.Headers.Authorization.ToString().Replace("Bearer ", ""));

async Task<IResult> Answer(HttpRequest request, bool needsToken, Func<string, object> answer)
{
    if (needsToken && Unauthorized(request))
        return Results.Unauthorized();
    try
    {
        string body = await new StreamReader(request.Body).ReadToEndAsync();
        object result = answer(body == "" ? "" : JsonSerializer.Deserialize<string>(body));
        return result is byte[] bytes ? Results.Bytes(bytes) : Results.Text((string)result ?? "");
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine(ex);
        return Results.StatusCode((int)ErrorHelper.ErrorToStatusCode(ex));
    }
}

void File(string route, string folder, bool needsToken) =>
    app.MapPost("/api/download/" + route, (HttpRequest request) => Answer(request, needsToken,
        body => System.IO.File.ReadAllBytes(ManifestHelper.GetLocation(Folder(folder), ManifestHelper.DeserializeItem(body)))));

void Differential(string route, string folder, bool needsToken) =>
    app.MapPost("/api/download/" + route, (HttpRequest request) => Answer(request, needsToken,
        body => ManifestHelper.CompareManifests(Manifest(folder), OrEmpty(body))));

app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
{
    string issuer = $"{request.Scheme}://{request.Host}";
    return Results.Json(new { issuer, jwks_uri = issuer + "/.well-known/jwks", token_endpoint = issuer + "/connect/token" });
});
// The key set here is empty, unlike an OpenID provider's published key set, which lists the keys
// that verify its tokens; tokens here are random hex strings checked only against the in-memory
// dictionary.
app.MapGet("/.well-known/jwks", () => Results.Json(new { keys = Array.Empty<object>() }));
app.MapPost("/connect/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var users = System.IO.File.ReadAllLines(Path.Combine(home, "users.txt")).Select(line => line.Split(' ')).ToDictionary(user => user[0], user => user[1]);
    if (form["grant_type"] != "password" || !users.TryGetValue(form["username"].ToString(), out string password))
        return Results.Json(new { error = "invalid_client" }, statusCode: 400);
    if (password != form["password"])
        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    tokens[token] = form["username"];
    return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
});

app.MapPost("/api/download/CheckIfNewVersionExist", (HttpRequest request) => Answer(request, true,
    body => ManifestHelper.CheckIfManifestsIsIdentical(Manifest("app"), OrEmpty(body)).ToString()));
Differential("CheckIfNewPatchVersionExist", "patch", false);
Differential("GetDifferentialManifest", "app", true);
Differential("GetDemoDifferentialManifest", "demo", false);
File("DownloadAppFile", "app", true);
File("DownloadExtrasFile", "extras", true);
File("DownloadPatchAppFile", "patch", false);
File("DownloadDemoFile", "demo", false);
File("DownloadInstallerFile", "installer", false);
app.MapGet("/api/download/GetExtrasManifest", (HttpRequest request) => Answer(request, true, body => Manifest("extras")));
app.MapPost("/api/installer/GetLauncherInstallerManifest", (HttpRequest request) => Answer(request, false, body => Manifest("installer")));
app.MapPost("/api/installer/CheckIfNewInstallerVersionExist", (HttpRequest request) => Answer(request, false,
    body => System.IO.File.ReadAllText(Path.Combine(Folder("installer"), "version.txt")).Trim()));

app.Run();
