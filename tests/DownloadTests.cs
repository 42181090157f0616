/*
 * Integration tests of the download and installer view models against the server that serves the
 * folders under stubs/Server/data. Each test runs in a new temporary working folder, set in the
 * constructor and restored in Dispose, so downloads land in relative folders such as app and demo
 * and are compared file by file with the server copies. Sign-in state carries over between view
 * model instances, so tests log out or log in first to fix it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CYROTO.ViewModels;
using WebServerApi.Model;
using Xunit;

public class DownloadTests : IDisposable
{
    /// <summary>
    /// Climbs from the build output folder to stubs/Server/data, the folders the server serves.
    /// </summary>
    public static readonly string ServerData = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Server/data"));
    readonly string previousFolder = Directory.GetCurrentDirectory();

    public DownloadTests()
    {
        // The working folder is process-wide; xUnit runs the tests of one class one after another,
        // so no two of these tests change it at the same time.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(previousFolder);
    }

    static void AssertSameFiles(string serverFolder, string clientFolder)
    {
        var serverFiles = Directory.GetFiles(serverFolder, "*", SearchOption.AllDirectories);
        // Equal counts, together with a match for each server file, mean the client has no extra
        // files.
        Assert.Equal(serverFiles.Length, Directory.GetFiles(clientFolder, "*", SearchOption.AllDirectories).Length);
        foreach (string serverFile in serverFiles)
        {
            string clientFile = Path.Combine(clientFolder, Path.GetRelativePath(serverFolder, serverFile));
            Assert.Equal(File.ReadAllBytes(serverFile), File.ReadAllBytes(clientFile));
            // Creation times are compared to the second in a fixed format, so a download must copy
            // each file's creation time from the server.
            Assert.Equal(File.GetCreationTime(serverFile).ToString("dd.MM.yyyy HH:mm:ss"), File.GetCreationTime(clientFile).ToString("dd.MM.yyyy HH:mm:ss"));
        }
    }

    [Fact]
    public async Task DownloadTheGameWhenSignedInAndCheckForUpdates()
    {
        var download = new DownloadViewModel();
        var reports = new List<float>();
        // After logging out, the update check and the app download both return false and no app
        // folder is created.
        await new MainWindowViewModel().Logout();
        Assert.False(await download.CheckIfNewVersionExist());
        Assert.False(await download.DownloadApp(new SynchronousProgress(reports)));
        Assert.False(Directory.Exists("app"));

        Assert.True(await new MainWindowViewModel().Login("player", "secret", false));
        Assert.True(await download.CheckIfNewVersionExist());
        Assert.False(await download.CheckIfGameIsInstalled());
        Assert.True(await download.DownloadApp(new SynchronousProgress(reports)));
        AssertSameFiles(Path.Combine(ServerData, "app"), "app");
        Assert.True(reports.Count > 1);
        // The last progress report must be exactly 100.
        Assert.Equal(100, reports.Last());
        Assert.True(await download.CheckIfGameIsInstalled());
        Assert.False(await download.CheckIfNewVersionExist());

        // Appending text and backdating the write time make the local files differ from the
        // server's, so an update is reported and a new download restores the server copy.
        File.AppendAllText(Path.Combine("app", "Zero Falls", "CYROTO.exe"), "changed");
        File.SetLastWriteTime(Path.Combine("app", "Zero Falls", "CYROTO.exe"), new DateTime(2020, 1, 1));
        Assert.True(await download.CheckIfNewVersionExist());
        Assert.True(await download.DownloadApp(new SynchronousProgress(reports)));
        AssertSameFiles(Path.Combine(ServerData, "app"), "app");
    }

    [Fact]
    public async Task DownloadTheDemoWithoutSigningIn()
    {
        var download = new DownloadViewModel();
        await new MainWindowViewModel().Logout();
        Assert.False(await download.CheckIfDemoIsInstalled());
        Assert.True(await download.DownloadDemo(new SynchronousProgress(new List<float>())));
        AssertSameFiles(Path.Combine(ServerData, "demo"), "demo");
        Assert.True(await download.CheckIfDemoIsInstalled());
        // Once the demo is installed, a second demo download returns false.
        Assert.False(await download.DownloadDemo(new SynchronousProgress(new List<float>())));
    }

    [Fact]
    public async Task InitializeAppBringsThePatchItemsOnce()
    {
        Assert.True(await new MainWindowViewModel().InitializeApp());
        var files = Directory.GetFiles("patch").OrderBy(x => x).ToArray();
        Assert.Equal(Directory.GetFiles(Path.Combine(ServerData, "patch")).Select(Path.GetFileName).OrderBy(x => x), files.Select(Path.GetFileName));
        var written = files.Select(File.GetLastWriteTimeUtc).ToArray();

        // Waiting more than a second lets a rewrite show up in the write times, so equal times
        // prove the second InitializeApp left the patch files alone.
        await Task.Delay(1100);
        Assert.True(await new MainWindowViewModel().InitializeApp());
        Assert.Equal(written, files.Select(File.GetLastWriteTimeUtc).ToArray());
    }

    [Fact]
    public async Task ExtrasAreListedAndDownloadedOnce()
    {
        var download = new DownloadViewModel();
        Assert.True(await new MainWindowViewModel().Login("player", "secret", false));
        var extras = (await download.GetExtrasManifest(null, null)).manifestFiles;
        string serverExtras = Path.Combine(ServerData, "extras");
        var serverFiles = Directory.GetFiles(serverExtras, "*", SearchOption.AllDirectories).Select(x => Path.GetRelativePath(serverExtras, x)).OrderBy(x => x).ToArray();
        // Only file names are compared, so extras in subfolders are matched by name, not by path.
        Assert.Equal(serverFiles.Select(Path.GetFileName).OrderBy(x => x), extras.Select(x => x.name).OrderBy(x => x));

        string folder = Path.GetFullPath("extras");
        foreach (var extra in extras)
            Assert.True(await download.DownloadExtras(extra, folder));
        foreach (string file in serverFiles)
            Assert.Equal(File.ReadAllBytes(Path.Combine(serverExtras, file)), File.ReadAllBytes(Path.Combine("extras", file)));
        // Downloading an extra that is already present returns false.
        Assert.False(await download.DownloadExtras(extras[0], folder));

        // A location that climbs out of the target folder must throw; the final listing then shows
        // that nothing was written outside extras.
        var outside = new ManifestFile { location = "../../app", name = "CYROTO.exe" };
        await Assert.ThrowsAnyAsync<Exception>(() => download.DownloadExtras(outside, folder));
        Assert.Equal(serverFiles.Select(x => Path.Combine(".", "extras", x)), Directory.GetFiles(".", "*", SearchOption.AllDirectories).OrderBy(x => x));
    }

    [Fact]
    public async Task LauncherInstallerVersionAndDownload()
    {
        var installer = new LauncherInstallerViewModel();
        Assert.Equal((true, File.ReadAllText(Path.Combine(ServerData, "installer", "version.txt")).Trim()), await installer.CheckIfNewInstallerVersionExist());

        var reports = new List<float>();
        Assert.True(await installer.DownloadLauncherInstaller(new SynchronousProgress(reports), "installer"));
        AssertSameFiles(Path.Combine(ServerData, "installer"), "installer");
        // The last report must equal 100 to three decimal places.
        Assert.Equal(100, reports.Last(), 3);

        int requests = 0;
        // A local HttpListener answers every request with status 500 and counts the requests.
        using var failingServer = new HttpListener();
        failingServer.Prefixes.Add("http://127.0.0.1:5081/api/");
        failingServer.Start();
        // The loop runs until the listener is disposed at the end of the test; then
        // GetContextAsync throws and the discarded task ends.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var context = await failingServer.GetContextAsync();
                requests++;
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        });
        // The view model reads AppServerUrl when it is constructed, so the setting is changed only
        // around the constructor and restored in finally for other tests.
        string appServer = SignInTests.SetSetting("AppServerUrl", "http://127.0.0.1:5081/api/");
        try
        {
            installer = new LauncherInstallerViewModel();
        }
        finally
        {
            SignInTests.SetSetting("AppServerUrl", appServer);
        }
        await Assert.ThrowsAnyAsync<Exception>(() => installer.CheckIfNewInstallerVersionExist());
        // The expected count is one first request plus MaxRequestRepetitions retries from the
        // config file; with a value of 3 the listener counts 4.
        Assert.Equal(1 + int.Parse(System.Configuration.ConfigurationManager.AppSettings["MaxRequestRepetitions"]), requests);
    }
}
