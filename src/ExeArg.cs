/*
 * Reads launch settings for a file into one object: a shortcut (.lnk) is read through a COM shell
 * object, and any other path is taken as the target itself. The constructor picks the reader by
 * extension, and both readers fill the same properties. For shortcuts, the icon location is then
 * split into a file and an index. GetWindowStyle maps stored window-style numbers to
 * ProcessWindowStyle, and isExe tells whether the target has a launchable extension.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace EXEStart;

internal class ExeArg
{
    public string Name { get; set; }
    public string IconLocation { get; set; }
    public string Description { get; set; }
    public string TargetPath { get; set; }
    public string Arguments { get; set; }
    public int WindowStyle { get; set; }
    public string WorkingDirectory { get; set; }
    public string Hotkey { get; set; }

    public string FullName { get; set; }

    public int IcoIndex { get; set; }
    public string TargetExt { get; set; }

    private static readonly Guid CLSID_WshShell = new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8");

    public ExeArg()
    {
    }

    public ExeArg(string filename)
    {
        // The extension is lower-cased, so ".LNK" also counts as a shortcut; a path with any other
        // extension, or none, is read as the target itself.
        if (Path.GetExtension(filename).ToLower() == ".lnk")
            GetExeArgFromLnk(filename);
        else
            GetExeArgFromExe(filename);
    }

    /// <summary>
    /// Splits IconLocation such as "C:\app.exe,2" into the file "C:\app.exe" and IcoIndex 2; an
    /// empty file part (",3") or no comma falls back to TargetPath, so TargetPath must already be
    /// set.
    /// </summary>
    private void getExeIconIndex()
    {
        if (IconLocation.IndexOf(',') >= 0)
        {
            var st = IconLocation.Split(',');
            if (st[0].Length > 0)
                IconLocation = st[0];
            else
                IconLocation = TargetPath;

            try
            {
                IcoIndex = int.Parse(st[1]);
            }
            catch (Exception)
            {
                // A non-numeric index, such as "app.exe,x", leaves the icon at index 0.
                IcoIndex = 0;
            }
        }
        else
        {
            IconLocation = TargetPath;
        }
    }

    /// <summary>
    /// Only 1, 7 and 3 are told apart; any other number, including the 0 stored for plain files,
    /// gives Normal.
    /// </summary>
    public static ProcessWindowStyle GetWindowStyle(int style)
    {
        switch (style)
        {
            case Program.SW_NORMAL:
                return ProcessWindowStyle.Normal;
            case Program.SW_SHOWMINNOACTIVE:
                return ProcessWindowStyle.Minimized;
            case Program.SW_MAXIMIZE:
                return ProcessWindowStyle.Maximized;
            default:
                return ProcessWindowStyle.Normal;
        }
    }

    private void GetExeArgFromLnk(string filename)
    {
        dynamic shell = null;
        dynamic shellLink = null;
        try
        {
            // The shell object is found by class id at run time and used through dynamic, so the
            // member names read below are bound only when this runs.
            var shellType = Type.GetTypeFromCLSID(CLSID_WshShell);
            shell = Activator.CreateInstance(shellType);
            shellLink = shell.CreateShortcut(filename);
            TargetPath = shellLink.TargetPath;
            IconLocation = shellLink.IconLocation;
            Description = shellLink.Description;
            Arguments = shellLink.Arguments;
            WindowStyle = shellLink.WindowStyle;
            WorkingDirectory = shellLink.WorkingDirectory;
            Hotkey = shellLink.Hotkey;
            FullName = shellLink.FullName;
            Name = Path.GetFileNameWithoutExtension(filename);
            // Taken from the shortcut's target, not the .lnk itself, so isExe judges what the
            // shortcut points to.
            TargetExt = Path.GetExtension(TargetPath).ToLower();
            getExeIconIndex();
        }
        finally
        {
            // Each object is released even if reading fails, but only if it was created, so the
            // error that stopped the read reaches the caller.
            if (shellLink != null)
                Marshal.ReleaseComObject(shellLink);
            if (shell != null)
                Marshal.ReleaseComObject(shell);
        }
    }

    private void GetExeArgFromExe(string filename)
    {
        TargetPath = filename;
        IconLocation = filename;
        Description = string.Empty;
        Arguments = string.Empty;
        WindowStyle = 0;
        // The working directory is the folder that holds the file.
        WorkingDirectory = Path.GetDirectoryName(filename);
        Hotkey = string.Empty;
        FullName = filename;
        Name = Path.GetFileNameWithoutExtension(filename);
        TargetExt = Path.GetExtension(filename).ToLower();
    }

    /// <summary>
    /// True only for .exe, .cmd or .bat; this works because TargetExt is stored lower-cased.
    /// </summary>
    public bool isExe()
    {
        return TargetExt == ".exe" || TargetExt == ".cmd" || TargetExt == ".bat";
    }
}
