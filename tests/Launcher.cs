/*
 * Starts the launcher build as a child dotnet process with a working folder and home of its own,
 * then waits for its visible X window. The other members act on that window by shelling out
 * through Run. Each helper that sends input sleeps afterwards, so the UI can settle before the
 * next step or pixel read. A background reader collects the launcher's standard output into a
 * locked buffer, and Output takes a snapshot of it. Dispose kills the process if it is still
 * running and waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

// Runs the launcher as a user does (its own process under the X display, stubs/bin first on PATH,
// a folder and a home of its own) and drives it with xdotool; reads pixels with ImageMagick's import.
public sealed class Launcher : IDisposable
{
    /// <summary>
    /// Four levels above the test binaries' folder; the launcher build, its log file and stubs/bin
    /// are all located from here.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    public static readonly string LogFile = Path.Combine(Root, "ReasonLauncher/bin/Debug/net10.0/logs/ReasonLauncher.log");
    public readonly string Folder;
    public readonly string Home;
    public readonly Process Process;
    readonly StringBuilder output = new StringBuilder();
    public readonly string Window;

    public Launcher(string folder = null, string home = null)
    {
        Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
        Home = home ?? Directory.CreateTempSubdirectory().FullName;
        var start = new ProcessStartInfo("dotnet", Path.Combine(Root, "ReasonLauncher/bin/Debug/net10.0/ReasonLauncher.dll"))
        {
            WorkingDirectory = Folder,
            RedirectStandardOutput = true
        };
        // stubs/bin goes first, so any command the launcher runs by name is found there before the
        // system copy.
        start.Environment["PATH"] = Path.Combine(Root, "stubs/bin") + ":" + Environment.GetEnvironmentVariable("PATH");
        start.Environment["HOME"] = Home;
        // Without this variable, data paths fall back under the temporary HOME, which is where the
        // tests look for the credential store.
        start.Environment.Remove("XDG_DATA_HOME");
        Process = Process.Start(start);
        // The handler is attached before BeginOutputReadLine so no line is missed, and it locks
        // because lines arrive on a thread-pool thread.
        Process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
        Process.BeginOutputReadLine();
        // Polls up to 300 times at 100 ms, about 30 seconds, keeping the last non-empty window id
        // printed; Window stays null if none appears.
        for (int i = 0; i < 300 && Window == null; i++)
        {
            Thread.Sleep(100);
            Window = Run("xdotool", $"search --onlyvisible --pid {Process.Id}").Split('\n').LastOrDefault(x => x != "");
        }
        // Fixed pauses let the window finish drawing before focus is forced and the first input
        // arrives.
        Thread.Sleep(1500);
        Run("xdotool", $"windowfocus --sync {Window}");
        Thread.Sleep(500);
    }

    public static string Run(string file, string arguments, string input = null)
    {
        // Standard input is redirected only when there is input; closing it after writing gives
        // the child end-of-input.
        var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardInput = input != null });
        if (input != null)
        {
            process.StandardInput.Write(input);
            process.StandardInput.Close();
        }
        // Standard output is read to the end before WaitForExit so a full pipe cannot block the
        // child; the exit code is ignored.
        string result = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return result;
    }

    public string Output
    {
        get { lock (output) return output.ToString(); }
    }

    public string Geometry => Run("xdotool", $"getwindowgeometry {Window}");

    public void Click(int x, int y)
    {
        Run("xdotool", $"mousemove --window {Window} {x} {y} mousedown 1 sleep 0.15 mouseup 1");
        Thread.Sleep(700);
    }

    public void Type(string text)
    {
        Run("xdotool", $"type --delay 80 {text}");
        Thread.Sleep(300);
    }

    public void Xdotool(string arguments)
    {
        Run("xdotool", arguments);
        Thread.Sleep(700);
    }

    public void Key(string key) => Xdotool($"key --delay 150 {key}");

    /// <summary>
    /// In ImageMagick's txt format the first '#' starts a header comment, so the piece after the
    /// second '#' begins with the colour, and its first six hex digits are kept; timeout caps the
    /// capture at 10 seconds.
    /// </summary>
    public string Pixel(int x, int y) => Run("timeout", $"10 import -window {Window} -crop 1x1+{x}+{y} -depth 8 txt:-").Split('#')[2].Substring(0, 6);

    public bool PopupOpen => Pixel(271, 125) == "1F292D";

    /// <summary>
    /// With seconds = 15 this checks at most 150 times, 100 ms apart, then evaluates once more so
    /// the result reflects the final state.
    /// </summary>
    public bool WaitFor(Func<bool> condition, int seconds = 15)
    {
        for (int i = 0; i < seconds * 10 && !condition(); i++)
            Thread.Sleep(100);
        return condition();
    }

    public void Dispose()
    {
        // Kills the process only if it is still running, then always waits, so a test that already
        // made the launcher exit still disposes cleanly.
        if (!Process.HasExited)
            Process.Kill();
        Process.WaitForExit();
    }
}
