/*
 * In-process unit tests for the manifest, error-mapping and progress helpers, with no launcher
 * window involved. Folder writes each relative path as a file whose content is that path, so file
 * sizes follow from name lengths. The assembly attribute makes every test class in this assembly
 * run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Authentication;
using CYROTO.ProjectTools;
using WebServerApi.Helper;
using WebServerApi.Helpers;
using WebServerApi.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProjectToolsTests
{
    /// <summary>
    /// With no arguments this returns an empty folder.
    /// </summary>
    static string Folder(params string[] files)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        foreach (string file in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
            File.WriteAllText(Path.Combine(folder, file), file);
        }
        return folder;
    }

    [Fact]
    public void ManifestListsEachFileAndComparesFolders()
    {
        // The server holds four files; "sub/b.txt" holds its own 9-character path, which is why
        // its size is "9".
        string server = Folder("a.txt", Path.Combine("sub", "b.txt"), "changed.txt", "dated.txt");
        string client = Folder("a.txt", "old.txt", "dated.txt");
        // The client has a.txt with its write time set to the server's creation time, so it
        // matches. It has old.txt only on its side, changed.txt with 10 characters against the
        // server's 11, and dated.txt with a changed creation time.
        File.SetCreationTime(Path.Combine(client, "dated.txt"), new DateTime(2020, 1, 2, 3, 4, 5));
        File.WriteAllText(Path.Combine(client, "changed.txt"), "other size");
        File.SetLastWriteTime(Path.Combine(client, "changed.txt"), new DateTime(2020, 1, 2, 3, 4, 5));
        File.SetLastWriteTime(Path.Combine(client, "a.txt"), File.GetCreationTime(Path.Combine(server, "a.txt")));

        string serverManifest = ManifestHelper.CreateActualAppManifest(server);
        var files = ManifestHelper.DeserializeCollection(serverManifest).manifestFiles;
        var sub = files.Find(x => x.name == "b.txt");
        Assert.Equal(4, files.Count);
        Assert.Equal(Path.DirectorySeparatorChar + "sub", sub.location);
        Assert.Equal("9", sub.size);
        // The update field is the file's creation time formatted as dd.MM.yyyy HH:mm:ss.
        Assert.Equal(File.GetCreationTime(Path.Combine(server, "sub", "b.txt")).ToString("dd.MM.yyyy HH:mm:ss"), sub.update);

        string clientManifest = ManifestHelper.CreateActualAppManifest(client);
        var difference = ManifestHelper.DeserializeCollection(ManifestHelper.CompareManifests(serverManifest, clientManifest)).manifestFiles;
        Assert.Equal(ManifestFileState.ADD, difference.Find(x => x.name == "b.txt").state);
        var changed = difference.Find(x => x.name == "changed.txt");
        Assert.Equal(ManifestFileState.UPDATE, changed.state);
        // The difference entry carries the server's size, 11 for "changed.txt", not the client's
        // 10.
        Assert.Equal("11", changed.size);
        Assert.Equal(ManifestFileState.UPDATE, difference.Find(x => x.name == "dated.txt").state);
        Assert.Equal(ManifestFileState.REMOVE, difference.Find(x => x.name == "old.txt").state);
        Assert.DoesNotContain(difference, x => x.name == "a.txt");

        // Identical manifests compare to null rather than to an empty list, and an empty folder
        // yields an empty manifest string.
        Assert.Null(ManifestHelper.CompareManifests(serverManifest, serverManifest));
        Assert.True(ManifestHelper.CheckIfManifestsIsIdentical(serverManifest, serverManifest));
        Assert.False(ManifestHelper.CheckIfManifestsIsIdentical(serverManifest, clientManifest));
        Assert.Equal("", ManifestHelper.CreateActualAppManifest(Folder()));
    }

    [Fact]
    public void GetLocationBuildsThePathUnderTheBaseAndRefusesOneOutside()
    {
        string location = ManifestHelper.GetLocation("base", new ManifestFile { location = "sub", name = "file.txt" });
        Assert.Equal(Path.Combine("base", "sub", "file.txt"), location);
        Assert.Equal(Path.Combine("base", "file.txt"), ManifestHelper.GetLocation("base", new ManifestFile { location = "", name = "file.txt" }));
        // A location that climbs out with "..", or an empty name, is refused with
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => ManifestHelper.GetLocation("base", new ManifestFile { location = "..", name = "file.txt" }));
        Assert.Throws<ArgumentException>(() => ManifestHelper.GetLocation("base", new ManifestFile { location = "", name = "" }));
    }

    [Fact]
    public void ErrorHelperMapsErrorsToStatusCodesAndBack()
    {
        Assert.Equal(HttpStatusCode.BadRequest, ErrorHelper.ErrorToStatusCode(new ArgumentException()));
        Assert.Equal(HttpStatusCode.MethodNotAllowed, ErrorHelper.ErrorToStatusCode(new NotSupportedException()));
        Assert.Equal(HttpStatusCode.NotFound, ErrorHelper.ErrorToStatusCode(new FileNotFoundException()));
        Assert.Equal(HttpStatusCode.Forbidden, ErrorHelper.ErrorToStatusCode(new AuthenticationException()));
        Assert.Equal(HttpStatusCode.InternalServerError, ErrorHelper.ErrorToStatusCode(new InvalidOperationException()));

        Assert.IsType<FileNotFoundException>(ErrorHelper.StatusCodeToError(HttpStatusCode.NotFound, "gone"));
        Assert.IsType<UnauthorizedAccessException>(ErrorHelper.StatusCodeToError(HttpStatusCode.Unauthorized, "who"));
        Assert.IsType<AuthenticationException>(ErrorHelper.StatusCodeToError(HttpStatusCode.Forbidden, "no"));
        Assert.Equal("bad", ErrorHelper.StatusCodeToError(HttpStatusCode.BadRequest, "bad").Message);
        Assert.IsType<System.Web.Http.HttpResponseException>(ErrorHelper.StatusCodeToError(HttpStatusCode.Conflict, "conflict"));

        Assert.True(ErrorHelper.CheckIfStatusCodeIsServerSide(HttpStatusCode.BadGateway));
        // Status 429 counts as server side along with 5xx codes, while 404 does not.
        Assert.True(ErrorHelper.CheckIfStatusCodeIsServerSide((HttpStatusCode)429));
        Assert.False(ErrorHelper.CheckIfStatusCodeIsServerSide(HttpStatusCode.NotFound));
    }

    [Fact]
    public void ProgressHelperReportsTheRunningPercentageAndResetsBetweenFiles()
    {
        var reports = new List<float>();
        // The factor 100/300 turns bytes into a percentage of 300 total bytes. Half of the first
        // 100-byte file gives 16.67, finishing it gives 33.33, and the whole 200-byte second file
        // on top of the finished 100 gives 300 × 100/300 = 100.
        var helper = new ProgressHelper(new SynchronousProgress(reports), 100f / 300);
        helper.ReportProcess(50, 100);
        helper.ReportProcess(100, 100);
        helper.ReportProcess(200, 200);
        Assert.Equal(new[] { 50f / 3, 100f / 3, 100f }, reports.ToArray(), new FloatComparer());
    }

    /// <summary>
    /// Equal within 0.01; the constant hash code leaves every decision to Equals.
    /// </summary>
    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float x, float y) => Math.Abs(x - y) < 0.01f;
        public int GetHashCode(float obj) => 0;
    }
}

/// <summary>
/// Records each value on the calling thread, unlike Progress&lt;T&gt;, which posts to a
/// synchronization context; so the list is complete as soon as ReportProcess returns.
/// </summary>
public class SynchronousProgress : IProgress<float>
{
    readonly List<float> reports;

    public SynchronousProgress(List<float> reports)
    {
        this.reports = reports;
    }

    public void Report(float value) => reports.Add(value);
}
