/*
 * End-to-end tests that start one or more Launcher instances and drive each window by fixed client
 * coordinates and keys. They judge results from pixel colours, files under the launcher's folder
 * or home, the shared log file, and lines captured from the launcher's output. Pixels are mostly
 * compared with one another rather than with fixed colours, so a check asserts that two regions
 * differ or that one region changed. Log checks count occurrences before and after an action,
 * because every run appends to the same log file.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

public class LauncherTests
{
    /// <summary>
    /// Returns an empty string when no store file exists, so Contains and DoesNotContain checks on
    /// the token work either way.
    /// </summary>
    static string Token(Launcher launcher)
    {
        string store = Path.Combine(launcher.Home, ".local/share/CredentialManager/credentials.json");
        return File.Exists(store) ? File.ReadAllText(store) : "";
    }

    /// <summary>
    /// Counts occurrences: splitting "a x b x" on "x" gives three pieces, so two matches; with no
    /// log file the count is 0.
    /// </summary>
    static int LogLines(string text) => File.Exists(Launcher.LogFile) ? File.ReadAllText(Launcher.LogFile).Split(text).Length - 1 : 0;

    /// <summary>
    /// Types the test account into the fields at (420,163) and (420,215), presses the button at
    /// (339,276), and requires the popup to close within WaitFor's default 15 seconds.
    /// </summary>
    static void SignIn(Launcher launcher)
    {
        launcher.Click(420, 163);
        launcher.Type("player");
        launcher.Click(420, 215);
        launcher.Type("secret");
        launcher.Click(339, 276);
        Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
    }

    /// <summary>
    /// Keeps each file's path relative to the server copy under folder/name; File.Copy throws if a
    /// target already exists.
    /// </summary>
    static void CopyServerFolder(string name, string folder)
    {
        foreach (string file in Directory.GetFiles(Path.Combine(DownloadTests.ServerData, name), "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(folder, name, Path.GetRelativePath(Path.Combine(DownloadTests.ServerData, name), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    [Fact]
    public void StartsWithTheSignInPopupOverTheWindow()
    {
        using var launcher = new Launcher();
        Assert.Contains("Geometry: 840x500", launcher.Geometry);
        Assert.True(launcher.PopupOpen);
        launcher.Key("Escape");
        Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
        // Body, top bar and side entries must each be drawn in a colour of their own.
        Assert.NotEqual(launcher.Pixel(120, 400), launcher.Pixel(120, 20));
        Assert.NotEqual(launcher.Pixel(100, 20), launcher.Pixel(46, 46));
        Assert.NotEqual(launcher.Pixel(100, 20), launcher.Pixel(822, 18));
    }

    [Fact]
    public void SignInByTypingTabBackspacePasteAndEnter()
    {
        using var launcher = new Launcher();
        // Tab moves focus into the first field; typing "playerx" and then pressing BackSpace
        // leaves "player".
        launcher.Key("Tab");
        launcher.Type("playerx");
        launcher.Key("BackSpace");
        launcher.Key("Tab");
        // The password arrives by clipboard paste, with separate key down and up events and
        // pauses, so the field's paste handling is exercised.
        Launcher.Run("xsel", "--clipboard --input", "secret");
        launcher.Xdotool("keydown ctrl keydown v sleep 0.2 keyup v sleep 0.2 keyup ctrl");
        launcher.Key("Return");
        Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
        Assert.Contains("ReasonLauncherToken", Token(launcher));
    }

    [Fact]
    public void UnknownUserAndWrongPasswordAreShownAndLogged()
    {
        // Baselines are taken before the launcher starts, because earlier runs have already
        // written to the shared log.
        int unknown = LogLines("invalid_client");
        int wrong = LogLines("invalid_grant");
        using var launcher = new Launcher();
        // Captured before the failure, so any later change at this pixel shows that a message
        // appeared.
        string messageBar = launcher.Pixel(300, 94);
        launcher.Click(420, 163);
        launcher.Type("nobody");
        launcher.Key("Return");
        Assert.True(launcher.WaitFor(() => LogLines("invalid_client") > unknown));
        Assert.NotEqual(messageBar, launcher.Pixel(300, 94));
        // Six BackSpaces erase the six letters of "nobody".
        for (int i = 0; i < 6; i++)
            launcher.Key("BackSpace");
        launcher.Type("player");
        launcher.Click(420, 215);
        launcher.Type("wrong");
        launcher.Key("Return");
        Assert.True(launcher.WaitFor(() => LogLines("invalid_grant") > wrong));
        Assert.True(launcher.PopupOpen);
        Assert.DoesNotContain("ReasonLauncherToken", Token(launcher));
    }

    [Fact]
    public void RememberMeFillsTheFieldsAtTheNextStartOnlyWhenTicked()
    {
        // The folder and home are shared by all three runs, so whatever the first run saves is
        // visible to the next.
        string folder = Directory.CreateTempSubdirectory().FullName;
        string home = Directory.CreateTempSubdirectory().FullName;
        using (var launcher = new Launcher(folder, home))
        {
            // Ticks remember-me at (548,246) before signing in.
            launcher.Click(548, 246);
            SignIn(launcher);
        }
        using (var launcher = new Launcher(folder, home))
        {
            // Return alone signs in only if the saved fields were filled; the user button at
            // (741,17) then reopens the popup, remember-me is unticked and the account signs in
            // again.
            launcher.Key("Return");
            Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
            launcher.Click(741, 17);
            launcher.Click(548, 246);
            launcher.Key("Return");
            Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
        }
        using (var launcher = new Launcher(folder, home))
        {
            // In the third run nothing is filled, so Return sends an empty user, which is logged
            // as invalid_client while the popup stays open.
            int unknown = LogLines("invalid_client");
            launcher.Key("Return");
            Assert.True(launcher.WaitFor(() => LogLines("invalid_client") > unknown));
            Assert.True(launcher.PopupOpen);
        }
    }

    [Fact]
    public void ContinueOfflineEscapeUserButtonAndClose()
    {
        using (var launcher = new Launcher())
        {
            // Continue offline closes the popup; the user button reopens it and Escape closes it.
            // A further Escape with no popup must end the process within 10 seconds.
            launcher.Click(420, 332);
            Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
            launcher.Click(741, 17);
            Assert.True(launcher.WaitFor(() => launcher.PopupOpen));
            launcher.Key("Escape");
            Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
            launcher.Key("Escape");
            Assert.True(launcher.Process.WaitForExit(10000));
        }
        using (var launcher = new Launcher())
        {
            launcher.Key("Escape");
            // The window's close button at (822,18) must also end the process.
            launcher.Click(822, 18);
            Assert.True(launcher.Process.WaitForExit(10000));
        }
    }

    [Fact]
    public void SelectorShowsTheLaunchPanelWhenInstalledElseDownload()
    {
        using var launcher = new Launcher();
        // Only the app is installed here, so the launch panel is expected for the app entry
        // (46,46) but not for the demo entry (46,126).
        CopyServerFolder("app", launcher.Folder);
        launcher.Key("Escape");
        launcher.Click(46, 126);
        launcher.Click(46, 46);
        // The launch panel counts as shown when the pixel at (120,150) differs from the plain body
        // at (120,400).
        Assert.True(launcher.WaitFor(() => launcher.Pixel(120, 150) != launcher.Pixel(120, 400)));
        launcher.Click(46, 126);
        Assert.True(launcher.WaitFor(() => launcher.Pixel(120, 150) == launcher.Pixel(120, 400)));
        Assert.NotEqual(launcher.Pixel(120, 400), launcher.Pixel(120, 20));
    }

    [Fact]
    public void DownloadCheckUpdateAndPatchWhenSignedInOfflineOpensSignIn()
    {
        // Offline, the download button at (192,41) opens the sign-in popup instead of downloading;
        // after sign-in the same button downloads.
        using var launcher = new Launcher();
        launcher.Click(420, 332);
        Assert.True(launcher.WaitFor(() => !launcher.PopupOpen));
        launcher.Click(192, 41);
        Assert.True(launcher.WaitFor(() => launcher.PopupOpen));
        SignIn(launcher);
        launcher.Click(192, 41);
        string game = Path.Combine(launcher.Folder, "app", "Zero Falls", "CYROTO.exe");
        // The file is written with its content starting "Zero Falls", so this waits for the
        // content rather than just for the file to exist.
        Assert.True(launcher.WaitFor(() => File.Exists(game) && File.ReadAllText(game).StartsWith("Zero Falls")));

        launcher.Click(46, 126);
        launcher.Click(46, 46);
        Assert.True(launcher.WaitFor(() => launcher.Pixel(120, 150) != launcher.Pixel(120, 400)));
        // With nothing changed, check update at (192,83) must leave the patch area at (192,192)
        // unchanged.
        string patchArea = launcher.Pixel(192, 192);
        launcher.Click(192, 83);
        Assert.Equal(patchArea, launcher.Pixel(192, 192));

        // Appending text makes the local file differ, so check update should show the patch
        // button, and patching should restore the content.
        File.AppendAllText(game, "changed");
        launcher.Click(192, 83);
        Assert.True(launcher.WaitFor(() => launcher.Pixel(192, 192) != patchArea));
        launcher.Click(192, 192);
        Assert.True(launcher.WaitFor(() => !File.ReadAllText(game).Contains("changed")));
    }

    [Fact]
    public void DemoDownloadsWithoutSignIn()
    {
        using var launcher = new Launcher();
        launcher.Key("Escape");
        launcher.Click(46, 126);
        launcher.Click(192, 41);
        Assert.True(launcher.WaitFor(() => File.Exists(Path.Combine(launcher.Folder, "demo", "Zero Falls Demo", "CYROTO.exe"))));
        Assert.False(launcher.PopupOpen);
    }

    [Fact]
    public void MinimiseAsksTheWindowSystemToIconifyTheWindow()
    {
        using var launcher = new Launcher();
        launcher.Key("Escape");
        // xev watches structure events on the root window. It starts listening a second before the
        // minimise click so the request is not missed.
        var xev = Process.Start(new ProcessStartInfo("xev", "-root -event substructure") { RedirectStandardOutput = true });
        var events = new StringBuilder();
        xev.OutputDataReceived += (sender, e) => { lock (events) events.AppendLine(e.Data); };
        xev.BeginOutputReadLine();
        Thread.Sleep(1000);
        launcher.Click(790, 18);
        // xdotool prints window ids in decimal and xev prints them in hex, so 41943041 becomes
        // 0x2800001 before matching.
        Assert.True(launcher.WaitFor(() => { lock (events) return events.ToString().Contains("WM_CHANGE_STATE") && events.ToString().Contains($"0x{long.Parse(launcher.Window):x}"); }));
        xev.Kill();
    }

    [Fact]
    public void NewsTilesShowAndOpenTheirLinks()
    {
        using var launcher = new Launcher();
        launcher.Key("Escape");
        // Tiles count as shown when the top area at (400,60) differs from the body at (400,200);
        // opening a tile is seen through the xdg-open line in the output.
        Assert.True(launcher.WaitFor(() => launcher.Pixel(400, 60) != launcher.Pixel(400, 200)));
        launcher.Click(567, 104);
        Assert.True(launcher.WaitFor(() => launcher.Output.Contains("xdg-open: https://store.steampowered.com/app/392080")));
        // Exactly three tile images must be saved under the patch folder.
        Assert.Equal(3, Directory.GetFiles(Path.Combine(launcher.Folder, "patch"), "*.png").Length);
    }

    [Fact]
    public void LaunchStartsTheGameOrTheDemoInItsFolderElseSaysExeNotFound()
    {
        using var launcher = new Launcher();
        launcher.Key("Escape");
        CopyServerFolder("app", launcher.Folder);
        CopyServerFolder("demo", launcher.Folder);
        launcher.Click(46, 126);
        launcher.Click(46, 46);
        Assert.True(launcher.WaitFor(() => launcher.Pixel(120, 150) != launcher.Pixel(120, 400)));
        launcher.Click(192, 41);
        // The output line shows that the launcher started the executable with the install folder
        // as its working directory.
        Assert.True(launcher.WaitFor(() => launcher.Output.Contains($"CYROTO.EXE started in {Path.Combine(launcher.Folder, "app", "Zero Falls")}")));
        launcher.Click(192, 113);
        // The button at (192,113) opens the install folder through explorer.exe.
        Assert.True(launcher.WaitFor(() => launcher.Output.Contains("explorer.exe: app/Zero Falls") && launcher.Output.Contains("data:")));

        launcher.Click(46, 126);
        launcher.Click(192, 41);
        Assert.True(launcher.WaitFor(() => launcher.Output.Contains($"CYROTO.EXE started in {Path.Combine(launcher.Folder, "demo", "Zero Falls Demo")}")));
        launcher.Click(192, 113);
        Assert.True(launcher.WaitFor(() => launcher.Output.Contains("explorer.exe: demo/")));

        File.Delete(Path.Combine(launcher.Folder, "demo", "Zero Falls Demo", "CYROTO.exe"));
        // No WaitFor here: the message bar must have changed within Click's 700 ms pause.
        string messageBar = launcher.Pixel(300, 94);
        launcher.Click(192, 41);
        Assert.NotEqual(messageBar, launcher.Pixel(300, 94));
    }

    [Fact]
    public void StoreSteamCreateAccountAndForgottenPasswordOpenTheirAddresses()
    {
        using var launcher = new Launcher();
        // Two links come from the sign-in popup, and after Escape two more come from the main
        // panel buttons.
        launcher.Click(480, 276);
        launcher.Click(420, 304);
        launcher.Key("Escape");
        launcher.Click(192, 83);
        launcher.Click(192, 113);
        // Waits for exactly four xdg-open lines. The next assertion compares every non-empty
        // output line in order, so any other output fails the test.
        Assert.True(launcher.WaitFor(() => launcher.Output.Split('\n').Count(x => x.StartsWith("xdg-open")) == 4));
        Assert.Equal(new[] { "xdg-open: http://store.gamestudio.example/register", "xdg-open: http://store.gamestudio.example/passwordrecovery",
            "xdg-open: http://store.gamestudio.example", "xdg-open: https://store.steampowered.com/app/392080" }, launcher.Output.Split('\n').Where(x => x != ""));
    }
}
