using System.ServiceProcess;
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Jobs;

/// <summary>
/// The Supervisor panel.
/// </summary>
public class SupervisorJobTests : IDisposable
{
    /// <summary>
    /// On Linux the backslashes are ordinary characters, so the relative part becomes a single
    /// folder, whose name keeps both backslashes, under the common application data folder.
    /// </summary>
    private static readonly string LogsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRADEREX Controls\DRADEREX.Eclipse\logs");
    private readonly StandInMachine _machine = new();

    private static ServiceControllerStatus ServiceStatus()
    {
        using var service = new ServiceController("DRADEREXEclipse");
        return service.Status;
    }

    [Fact]
    public void Panel_InstallsControlsOpensAndUninstalls_TheSupervisor()
    {
        using var toolbox = new RunningToolbox();

        // Before install, the link opens the product page in the browser; after install, the same
        // link opens the Release Notes dialog.
        toolbox.ClickLink("supervisorComponent", "lnkReleaseNotes");
        StandIns.WaitFor(() => File.Exists("browser.log") && File.ReadAllLines("browser.log").Length == 1, "the browser to open the product page");
        Assert.Equal(["https://www.vendor.example/product/eclipse-supervisor/"], File.ReadAllLines("browser.log"));
        toolbox.Click("supervisorComponent", "btnInstall");
        toolbox.WaitForText("supervisorComponent", "lblRunning", "Running");
        Assert.Equal("2.0.0", toolbox.Text("supervisorComponent", "lblCurrentVersion"));
        Assert.True(toolbox.InSight("supervisorComponent", "lblCurrentVersion"));
        // After install, the version label shows and nothing on the panel covers it.
        Assert.Empty(toolbox.Overlapping("supervisorComponent", "lblCurrentVersion"));
        Assert.Equal("Release Notes", toolbox.Text("supervisorComponent", "lnkReleaseNotes"));
        Assert.False(toolbox.InSight("supervisorComponent", "btnInstall"));
        // With the logs folder removed, View Logs reports it missing; recreating the folder lets
        // the later View Logs open it, which gives the second explorer.log line.
        if (Directory.Exists(LogsFolder))
        {
            Directory.Delete(LogsFolder, true);
        }
        toolbox.Click("supervisorComponent", "viewLogsToolStripMenuItem");
        toolbox.WaitForText("supervisorComponent", "lblErrors", "Log folder not found");
        Directory.CreateDirectory(LogsFolder);

        // The stop and start items change the service itself, as the fresh ServiceController reads
        // show.
        toolbox.Click("supervisorComponent", "stopServiceToolStripMenuItem");
        toolbox.WaitForText("supervisorComponent", "lblRunning", "Not Running");
        Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus());
        toolbox.Click("supervisorComponent", "startServiceToolStripMenuItem");
        toolbox.WaitForText("supervisorComponent", "lblRunning", "Running");
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus());

        toolbox.Click("supervisorComponent", "openInstallFolderToolStripMenuItem");
        toolbox.Click("supervisorComponent", "viewLogsToolStripMenuItem");
        StandIns.WaitFor(() => File.Exists("explorer.log") && File.ReadAllLines("explorer.log").Length == 2, "explorer.exe to open two folders");
        toolbox.ClickLink("supervisorComponent", "lnkReleaseNotes");
        var notes = RunningToolbox.Dialog<ReleaseNotesForm>();
        Assert.Equal("Eclipse Supervisor 2.0.0.0 Release Notes", notes.Text);
        notes.Invoke(notes.Close);

        // Answering No leaves the Supervisor installed and running; Yes uninstalls it, removes its
        // exe and brings back the Install button.
        toolbox.Click("supervisorComponent", "uninstallToolStripMenuItem");
        RunningToolbox.Answer(DialogResult.No);
        Assert.Equal("Running", toolbox.Text("supervisorComponent", "lblRunning"));
        toolbox.Click("supervisorComponent", "uninstallToolStripMenuItem");
        RunningToolbox.Answer(DialogResult.Yes);
        toolbox.WaitForText("supervisorComponent", "lblRunning", "Not Installed");
        Assert.Equal("Install", toolbox.Text("supervisorComponent", "btnInstall"));
        Assert.False(File.Exists(@"C:\Program Files\DRADEREX Controls\DRADEREX.Eclipse/DRADEREX.Eclipse.Supervisor.exe"));
    }

    [Fact]
    public void Update_UpgradesAnOlderSupervisor_AndRefusesADowngrade()
    {
        _machine.Choco("install draderex-eclipse-supervisor --version 1.9.0.0 -y");
        using (var toolbox = new RunningToolbox())
        {
            Assert.Equal("Update", toolbox.Text("supervisorComponent", "btnInstall"));
            toolbox.Click("supervisorComponent", "btnInstall");
            toolbox.WaitForText("supervisorComponent", "lblCurrentVersion", "2.0.0");
        }

        StandIns.WritePortalData(_machine.PortalData, data => data["Supervisor"]!["Version"] = "1.9.0.0");
        using (var toolbox = new RunningToolbox())
        {
            toolbox.Run(() => toolbox.Control<ISupervisorCommands>("supervisorComponent", "_commands").InstallOrUpdateAsync());

            toolbox.WaitForText("supervisorComponent", "lblErrors", "Cannot downgrade Supervisor version");
            Assert.Equal("2.0.0", toolbox.Text("supervisorComponent", "lblCurrentVersion"));
        }
    }

    public void Dispose() => _machine.Dispose();
}
