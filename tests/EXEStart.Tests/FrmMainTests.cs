/*
 * Shows a FrmMain over a fresh folder of runnable scripts and one text file, and checks the list
 * that Load fills, column sorting, starting an entry and the Properties menu. The folder is made
 * current before the form is built. Tests reach the list's protected On... methods by reflection,
 * and they read native output by pointing descriptor 1 at a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms share one X display and one current folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EXEStart.Tests;

public class FrmMainTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "exestart-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Kept so Dispose can put the current folder back before deleting this one.
    /// </summary>
    private readonly string startFolder = Environment.CurrentDirectory;
    private readonly FrmMain frm;
    private readonly ListViewDBuf list;

    public FrmMainTests()
    {
        Directory.CreateDirectory(folder);
        // The upper-case .EXE checks that the extension test ignores case, and 10 and 9 feed the
        // numeric sort.
        foreach (var name in new[] { "10.bat", "9.bat", "alpha.cmd", "Beta.EXE" })
            WriteScript(Path.Combine(folder, name), "true");
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a program");

        // Must come before the form is shown, since Load reads the current folder.
        Environment.CurrentDirectory = folder;
        frm = new FrmMain();
        list = frm.Controls.OfType<ListViewDBuf>().Single();
        frm.Show();
    }

    public void Dispose()
    {
        frm.Dispose();
        // Lets the form's X window go, so that a started copy does not find it.
        Application.DoEvents();
        Environment.CurrentDirectory = startFolder;
        Directory.Delete(folder, true);
    }

    internal static void WriteScript(string path, string body)
    {
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        // Waiting for chmod makes the file runnable before any test starts it.
        System.Diagnostics.Process.Start("chmod", $"+x \"{path}\"").WaitForExit();
    }

    /// <summary>Calls a control's protected On... method, as the window system would.</summary>
    private static void Raise(Control control, string method, EventArgs e)
    {
        control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
            .Invoke(control, new object[] { e });
    }

    private string[] Names() => list.Items.Cast<ListViewItem>().Select(x => x.Text).ToArray();

    [Fact]
    public void Load_lists_the_runnable_files_of_the_current_folder()
    {
        Assert.Equal(new[] { "Name", "Description", "Target", "Arguments" }, list.Columns.Cast<ColumnHeader>().Select(x => x.Text));
        // The list is unsorted until a column click, so the names are sorted here; ordinal order
        // puts "10" before "9" and "Beta" before "alpha".
        Assert.Equal(new[] { "10", "9", "Beta", "alpha" }, Names().OrderBy(x => x, StringComparer.Ordinal));
        var beta = list.Items.Cast<ListViewItem>().Single(x => x.Text == "Beta");
        Assert.Equal(Path.Combine(folder, "Beta.EXE"), beta.SubItems[2].Text);
    }

    [Fact]
    public void A_column_click_sorts_numbers_as_numbers_and_text_by_case_and_a_second_click_reverses()
    {
        Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
        // Ascending, with 9 before 10 because numbers compare by value, and both before the text.
        Assert.Equal(new[] { "9", "10", "alpha", "Beta" }, Names());

        Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
        Assert.Equal(new[] { "Beta", "alpha", "10", "9" }, Names());
    }

    [Fact]
    public void Activating_an_item_starts_its_target_with_its_arguments_in_its_working_directory()
    {
        var output = Path.Combine(folder, "out.txt");
        var item = list.Items.Cast<ListViewItem>().Single(x => x.Text == "alpha");
        // The script writes a .part file and renames it, so the wait loop below never reads it
        // half written.
        WriteScript(Path.Combine(folder, "alpha.cmd"), $"echo \"$(pwd) $@\" > {output}.part && mv {output}.part {output}");
        // Only a shortcut carries arguments and another working directory, and shortcuts cannot
        // be read here, so they are set by hand.
        var exe = (ExeArg)item.Tag;
        exe.Arguments = "one two";
        exe.WorkingDirectory = Path.GetTempPath();

        // The activate handler reads SelectedItems[0], so an item must be selected first.
        item.Selected = true;
        Raise(list, "OnItemActivate", EventArgs.Empty);

        // The start does not wait for the script; this polls for up to 100 × 100 ms, ten seconds.
        for (var i = 0; i < 100 && !File.Exists(output); i++)
            Thread.Sleep(100);
        // pwd prints the folder without its trailing slash, and $@ prints the two arguments.
        Assert.Equal(Path.GetTempPath().TrimEnd('/') + " one two", File.ReadAllText(output).Trim());
    }

    [DllImport("libc")]
    private static extern int dup(int fd);

    [DllImport("libc")]
    private static extern int dup2(int fd, int fd2);

    /// <summary>The shell32 stand-in prints on the process's standard output; this reads it.</summary>
    private string NativeOutputOf(Action action)
    {
        var path = Path.Combine(folder, "stdout.txt");
        // A copy of standard output, kept so descriptor 1 can be restored afterwards.
        var saved = dup(1);
        using (var file = File.Create(path))
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
        action();
        dup2(saved, 1);
        return File.ReadAllText(path);
    }

    [Fact]
    public void Properties_opens_the_selected_entry_and_does_nothing_without_one()
    {
        var properties = list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(x => x.Text == "Properties");
        Assert.Equal("", NativeOutputOf(properties.PerformClick));

        list.Items.Cast<ListViewItem>().Single(x => x.Text == "9").Selected = true;
        Assert.Equal($"properties {Path.Combine(folder, "9.bat")}\n", NativeOutputOf(properties.PerformClick));
    }
}
