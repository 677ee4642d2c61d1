using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace EXEStart;

/// <summary>
/// The main window: lists the programs and shortcuts of the folder the program is started in, and
/// starts them.
/// </summary>
internal class FrmMain : Form
{
    private readonly ListViewDBuf lvExe;
    private readonly ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();

    public FrmMain()
    {
        // Every copy carries the same title: Program looks for an open copy by it.
        Text = "EXEStart";
        ClientSize = new System.Drawing.Size(720, 400);
        lvExe = new ListViewDBuf
        {
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            MultiSelect = false,
            ListViewItemSorter = lvwColumnSorter,
            ContextMenuStrip = new ContextMenuStrip(),
        };
        lvExe.Columns.Add("Name", 150);
        lvExe.Columns.Add("Description", 150);
        lvExe.Columns.Add("Target", 300);
        lvExe.Columns.Add("Arguments", 100);
        lvExe.ContextMenuStrip.Items.Add("Properties", null, mnuProperties_Click);
        lvExe.ColumnClick += lvExe_ColumnClick;
        lvExe.ItemActivate += lvExe_ItemActivate;
        Controls.Add(lvExe);
        Load += FrmMain_Load;
    }

    /// <summary>
    /// Runs on Load, not in the constructor: Program sets msgTitle after building the form, and a
    /// duplicate copy never shows it.
    /// </summary>
    private void FrmMain_Load(object sender, EventArgs e)
    {
        lvExe.BeginUpdate();
        foreach (var file in Directory.GetFiles(Environment.CurrentDirectory))
        {
            try
            {
                var exe = new ExeArg(file);
                if (exe.isExe())
                    lvExe.Items.Add(new ListViewItem(new[] { exe.Name, exe.Description, exe.TargetPath, exe.Arguments }) { Tag = exe });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Program.msgTitle, MessageBoxButtons.OK);
            }
        }
        lvExe.EndUpdate();
    }

    /// <summary>
    /// A new column sorts ascending; the same column again flips the order.
    /// </summary>
    private void lvExe_ColumnClick(object sender, ColumnClickEventArgs e)
    {
        if (e.Column == lvwColumnSorter.SortColumn)
        {
            lvwColumnSorter.OrderOfSort = lvwColumnSorter.OrderOfSort == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        }
        else
        {
            lvwColumnSorter.SortColumn = e.Column;
            lvwColumnSorter.OrderOfSort = SortOrder.Ascending;
        }
        lvExe.Sort();
    }

    private void lvExe_ItemActivate(object sender, EventArgs e)
    {
        var exe = (ExeArg)lvExe.SelectedItems[0].Tag;
        try
        {
            Process.Start(new ProcessStartInfo(exe.TargetPath, exe.Arguments)
            {
                WorkingDirectory = exe.WorkingDirectory,
                WindowStyle = ExeArg.GetWindowStyle(exe.WindowStyle),
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, Program.msgTitle, MessageBoxButtons.OK);
        }
    }

    private void mnuProperties_Click(object sender, EventArgs e)
    {
        if (lvExe.SelectedItems.Count > 0)
            Program.ShowFileProperties(((ExeArg)lvExe.SelectedItems[0].Tag).FullName);
    }
}
