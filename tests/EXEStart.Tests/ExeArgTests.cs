/*
 * Checks how ExeArg describes a plain file, how shortcut show values map to window styles, and
 * that a shortcut that cannot be read fails with the error from creating the shell object.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EXEStart.Tests;

public class ExeArgTests
{
    [Fact]
    public void A_plain_file_is_its_own_target_started_in_its_folder()
    {
        var exe = new ExeArg("/opt/tools/Setup.BAT");

        // The name drops the extension, the extension is lower-cased, and a plain file is its own
        // target, started in its parent folder.
        Assert.Equal(("Setup", "/opt/tools/Setup.BAT", "/opt/tools/Setup.BAT", "/opt/tools", ".bat"),
            (exe.Name, exe.TargetPath, exe.FullName, exe.WorkingDirectory, exe.TargetExt));
        Assert.True(exe.isExe());
    }

    /// <summary>
    /// A value of 0 also gives Normal.
    /// </summary>
    [Theory]
    [InlineData(1, ProcessWindowStyle.Normal)]
    [InlineData(3, ProcessWindowStyle.Maximized)]
    [InlineData(7, ProcessWindowStyle.Minimized)]
    [InlineData(0, ProcessWindowStyle.Normal)]
    public void GetWindowStyle_maps_the_shortcut_show_values(int style, ProcessWindowStyle expected)
    {
        Assert.Equal(expected, ExeArg.GetWindowStyle(style));
    }

    [Fact]
    public void A_shortcut_that_cannot_be_read_reports_the_cause()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lnk");
        File.WriteAllText(path, "");
        // Without COM the shell object cannot be created: that error, not a failed release of the
        // objects never made, must reach the caller.
        var cause = Record.Exception(() => Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))));

        var error = Record.Exception(() => new ExeArg(path));

        Assert.NotNull(cause);
        Assert.Equal((cause.GetType(), cause.Message), (error.GetType(), error.Message));
        File.Delete(path);
    }
}
