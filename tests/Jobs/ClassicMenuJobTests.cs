using System.Diagnostics;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Jobs;

/// <summary>
/// The Classic panel's menu (Open Application, Open Install Folder, View Logs) and its
/// Release Notes link.
/// </summary>
public class ClassicMenuJobTests : IDisposable
{
    private readonly StandInMachine _machine = new();

    [Fact]
    public void Menu_LaunchesClassic_OpensItsFolders_AndTheLinkShowsTheNotes()
    {
        using var toolbox = new RunningToolbox();
        toolbox.WaitForText("eclipseClassicComponent", "lblRunning", "Running");
        // The last line of xllink.log ends with the started process's pid after the last space;
        // killing that process turns the label to Not Running.
        var started = File.ReadAllLines(@"C:\eclipse\/logs/xllink.log").Last();
        Process.GetProcessById(int.Parse(started.Substring(started.LastIndexOf(' ') + 1))).Kill();
        toolbox.WaitForText("eclipseClassicComponent", "lblRunning", "Not Running", 30);

        toolbox.Click("eclipseClassicComponent", "openApplicationToolStripMenuItem");
        toolbox.WaitForText("eclipseClassicComponent", "lblRunning", "Running", 30);
        toolbox.Click("eclipseClassicComponent", "openInstallFolderToolStripMenuItem");
        toolbox.Click("eclipseClassicComponent", "viewLogsToolStripMenuItem");
        // One line per folder: the install folder and the logs.
        StandIns.WaitFor(() => File.Exists("explorer.log") && File.ReadAllLines("explorer.log").Length == 2, "explorer.exe to open two folders");
        toolbox.ClickLink("eclipseClassicComponent", "lnkReleaseNotes");
        var notes = RunningToolbox.Dialog<ReleaseNotesForm>();

        Assert.False(toolbox.InSight("eclipseClassicComponent", "lblErrors"));
        Assert.Equal("Eclipse Classic 8.5.0.0 Release Notes", notes.Text);
        notes.Invoke(notes.Close);
    }

    public void Dispose() => _machine.Dispose();
}
