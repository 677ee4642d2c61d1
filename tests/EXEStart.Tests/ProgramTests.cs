using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EXEStart.Tests;

/// <summary>Starts the built program as a user does, in a folder, and watches its windows.</summary>
public class ProgramTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "exestart-" + Guid.NewGuid().ToString("N"));
    private Process first;

    public ProgramTests()
    {
        Directory.CreateDirectory(folder);
        FrmMainTests.WriteScript(Path.Combine(folder, "app.bat"), "true");
        File.WriteAllText(Path.Combine(folder, "Broken.lnk"), "");
    }

    public void Dispose()
    {
        if (!first.HasExited)
            first.Kill();
        Directory.Delete(folder, true);
    }

    private Process StartCopy() =>
        Process.Start(new ProcessStartInfo("mono", $"\"{typeof(Program).Assembly.Location}\"") { WorkingDirectory = folder, UseShellExecute = false });

    private static string Xdotool(string arguments)
    {
        var run = Process.Start(new ProcessStartInfo("timeout", "30 xdotool " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
        var output = run.StandardOutput.ReadToEnd().Trim();
        run.WaitForExit();
        return output;
    }

    [Fact]
    public void A_start_opens_the_window_and_a_second_start_restores_it_and_exits()
    {
        first = StartCopy();
        // A shortcut cannot be read here, so the start reports it in a box titled with the
        // product name and version; once it is answered the window opens.
        var box = Xdotool("search --sync --onlyvisible --name \"^EXEStart  v1\\.0$\"");
        Assert.NotEqual("", box);
        Xdotool($"key --window {box} Return");
        var window = Xdotool("search --sync --onlyvisible --name ^EXEStart$");
        Assert.NotEqual("", window);
        Xdotool($"windowunmap --sync {window}");

        var second = StartCopy();

        Assert.True(second.WaitForExit(20000));
        Assert.Equal(0, second.ExitCode);
        Assert.False(first.HasExited);
        Assert.Equal(window, Xdotool("search --onlyvisible --name ^EXEStart$"));
        Assert.Equal(window, Xdotool("getwindowfocus"));
    }
}
