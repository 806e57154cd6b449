using System.Net;
using System.ServiceProcess;
using System.Text;
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Tests.Support;
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;

namespace DRADEREX.Eclipse.Toolbox.Tests.Jobs;

/// <summary>
/// The Pro panel's install, agent update, services, menu and diagnostics, and the Chocolatey branch
/// query; then the branches the installs rest on: workloads the Supervisor manages, a RavenDB older
/// than 6, failing install scripts, a version the portal did not send and another service on
/// RavenDB's port.
/// </summary>
public class ProJobTests : IDisposable
{
    /// <summary>
    /// The install holds this file while it runs: one test watches it appear during a successful
    /// install, and another checks that it is gone after a failing one.
    /// </summary>
    private const string LockFile = @"C:\ProgramData\DRADEREX Controls\supervisor-upgrade.lock";
    /// <summary>
    /// Workload names written here before the toolbox starts mark parts as managed by the
    /// Supervisor; with all four listed, the installs end with the managed message, while RavenDb
    /// alone still lets the Pro install go on to its port check and its script.
    /// </summary>
    private const string Workloads = @"C:\ProgramData\DRADEREX Controls\DRADEREX.Eclipse\workloads.txt";
    private readonly StandInMachine _machine = new();

    private static IEclipseProCommands Commands(RunningToolbox toolbox) => toolbox.Control<IEclipseProCommands>("eclipseProComponent", "_commands");

    private static IEclipseProState State(RunningToolbox toolbox) => toolbox.Control<IEclipseProState>("eclipseProComponent", "_state");

    private static ServiceControllerStatus ServiceStatus(string name)
    {
        using var service = new ServiceController(name);
        return service.Status;
    }

    [Fact]
    public void InstallButton_EndsInThePortalsRefusal_OrWithoutContDatInItsMessage()
    {
        // Removing both Pro packages makes the panel offer its Install button.
        _machine.Choco("uninstall draderex-eclipse-agent -y");
        _machine.Choco("uninstall draderex-eclipse-server -y");
        using var toolbox = new RunningToolbox();
        Assert.True(toolbox.InSight("eclipseProComponent", "btnInstall"));

        toolbox.Click("eclipseProComponent", "btnInstall");
        // With cont.dat in place, the first click ends in the portal's refusal of the serial; once
        // cont.dat is deleted, the second click fails earlier, on reading the serial.
        toolbox.WaitForText("lblErrors", null, "Install cannot proceed. Classic serial number is not recognized.");
        File.Delete(@"C:\eclipse\/cont.dat");
        toolbox.Click("eclipseProComponent", "btnInstall");
        toolbox.WaitForText("lblErrors", null, "Unable to get Classic serial number (from cont.dat).");
    }

    [Fact]
    public void InstallAllowedVersion_UpgradesRavenDbAndPro_CreatesTheDatabase_UnderTheLock()
    {
        using var toolbox = new RunningToolbox();
        var component = toolbox.Control<EclipseProComponent>("eclipseProComponent");
        var lockSeen = false;

        // The install runs on the UI thread, and its returned task is polled rather than awaited
        // so that the lock file can be watched in the meantime.
        var install = toolbox.OnUi(component.InstallAllowedVersion);
        // lockSeen is updated on every poll, before IsCompleted is read, so a lock seen at any
        // poll counts; the wait ends only once both hold, and an install that never shows the lock
        // runs the wait to its limit.
        StandIns.WaitFor(() => (lockSeen |= File.Exists(LockFile)) && install.IsCompleted, "the install to end", 240);

        Assert.True(lockSeen);
        Assert.False(File.Exists(LockFile));
        // The portal's newest Pro and RavenDB versions, 4.2.0 and 6.0.105, replace the installed
        // 4.1.0 and 6.0.100.
        toolbox.WaitForText("eclipseProComponent", "lblCurrentVersion", "4.2.0");
        toolbox.WaitForText("eclipseProComponent", "lblProAgentVersion", "4.2.0");
        toolbox.WaitForText("eclipseProComponent", "lblRavenVersion", "6.0.105");
        toolbox.WaitForText("eclipseProComponent", "lblEclipseProServerRunning", "Running");
        Assert.Contains("Installation script complete.", State(toolbox).InstallOutput);
        using (var client = new HttpClient())
        {
            // 58085 is RavenDB's port in these tests; a success for the Eclipse database shows
            // that the install created it.
            Assert.True(client.GetAsync("http://localhost:58085/admin/databases?name=Eclipse").Result.IsSuccessStatusCode);
        }
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus("RavenDB"));
    }

    [Fact]
    public void UpdateProAgent_UpgradesTheAgentAlone()
    {
        using var toolbox = new RunningToolbox();

        // Only the agent moves to 4.2.0; the server stays at 4.1.0.
        toolbox.Run(() => Commands(toolbox).UpdateProAgentAsync());

        toolbox.WaitForText("eclipseProComponent", "lblProAgentVersion", "4.2.0");
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblCurrentVersion"));
        toolbox.WaitForText("eclipseProComponent", "lblEclipseProAgentRunning", "Running");
    }

    [Fact]
    public void ContextMenu_StopsAndStartsTheServerService()
    {
        using var toolbox = new RunningToolbox();
        // Opens the server's menu, closes mnuMoreMain on the UI thread, then clicks the stop/start
        // item, which toggles: the first call stops the running server service and the second
        // starts it again.
        void ServiceMenu()
        {
            toolbox.Click("eclipseProComponent", "btnServerContext");
            toolbox.OnUi(() => toolbox.Control<ContextMenuStrip>("eclipseProComponent", "mnuMoreMain").Close());
            toolbox.Click("eclipseProComponent", "stopStartServiceToolStripMenuItem");
        }

        ServiceMenu();
        toolbox.WaitForText("eclipseProComponent", "lblEclipseProServerRunning", "Not Running");
        Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus(EclipseProService.ProServerServiceName));
        ServiceMenu();
        toolbox.WaitForText("eclipseProComponent", "lblEclipseProServerRunning", "Running");
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus(EclipseProService.ProServerServiceName));
    }

    [Fact]
    public void Menu_OpensTheApplicationAndTheInstallAndLogFolders_AndTheLinkShowsTheServersNotes()
    {
        using var toolbox = new RunningToolbox();

        toolbox.Click("eclipseProComponent", "btnServerContext");
        toolbox.Click("eclipseProComponent", "openInstallFolderToolStripMenuItem");
        toolbox.Click("eclipseProComponent", "btnAgentContext");
        toolbox.Click("eclipseProComponent", "openInstallFolderToolStripMenuItem");
        // RavenDB's log folder ends in a separator, which Mono's argument splitting refuses.
        toolbox.Click("eclipseProComponent", "btnRavenContext");
        toolbox.Click("eclipseProComponent", "viewLogsToolStripMenuItem");
        // Open Application on RavenDB's menu opens the browser at RavenDB's address, which is
        // logged to browser.log.
        toolbox.Click("eclipseProComponent", "openApplicationToolStripMenuItem");
        StandIns.WaitFor(() => File.Exists("explorer.log") && File.ReadAllLines("explorer.log").Length == 3, "explorer.exe to open three folders");
        // Explorer gets the folders as Mono's argument splitting leaves them: without backslashes.
        Assert.Contains("C:ProgramDatachocolateylibdraderex-eclipse-servertools", File.ReadAllLines("explorer.log"));
        StandIns.WaitFor(() => File.Exists("browser.log") && File.ReadAllLines("browser.log").Length == 1, "the browser to open RavenDB");
        Assert.Equal(["http://localhost:58085"], File.ReadAllLines("browser.log"));
        toolbox.ClickLink("eclipseProComponent", "lnkReleaseNotes");
        var notes = RunningToolbox.Dialog<ReleaseNotesForm>();

        Assert.Equal("Eclipse Pro Server 4.2.0.0 Release Notes", notes.Text);
        notes.Invoke(notes.Close);
    }

    [Fact]
    public void Diagnostics_ReportTheRunningServicesAndInstalledProducts_ToTheEnd()
    {
        using var toolbox = new RunningToolbox();
        var state = State(toolbox);

        // InstallOutput is checked after each run, and the last checks, including that no ERROR
        // appears, come after all four runs.
        toolbox.Run(() => Commands(toolbox).RunDiagnosticsAsync());
        Assert.Contains("Agent Version: 4.1.0.0", state.InstallOutput);
        Assert.Contains("Service: DRADEREXEclipseProServer - Status: Running", state.InstallOutput);
        toolbox.Run(() => Commands(toolbox).RunRavenDiagnosticsAsync());
        // Before databases.txt exists, the diagnostics cannot find the Eclipse database.
        Assert.Contains("RavenDB is running but database may not exist or be accessible", state.InstallOutput);
        Assert.Contains("Service: RavenDB - Status: Running", state.InstallOutput);
        Assert.Contains("RavenDB Version: 6.0.100.0", state.InstallOutput);
        File.WriteAllText(@"C:\/databases.txt", "Eclipse\n");
        toolbox.Run(() => Commands(toolbox).RunRavenDiagnosticsAsync());
        Assert.Contains("Database Name: Eclipse", state.InstallOutput);
        toolbox.Run(() => Commands(toolbox).RunProAgentDiagnosticsAsync());

        Assert.Contains("Service: DRADEREXEclipseProAgent - Status: Running", state.InstallOutput);
        Assert.Contains("Pro Agent File Version: 4.1.0.0", state.InstallOutput);
        Assert.Contains("Log directory exists", state.InstallOutput);
        Assert.DoesNotContain("ERROR", state.InstallOutput);
        Assert.Contains("Diagnostics complete.", state.InstallOutput);
        Assert.Contains("Diagnostics finished.", state.InstallOutput);
        // The run ends at full progress with the agent's completion message.
        Assert.Equal(100, state.InstallProgress);
        Assert.Equal("Pro Agent diagnostics complete", state.StatusMessage);
    }

    [Fact]
    public async Task QueryBranchVersion_FindsTheNewestVersionOfABranch()
    {
        // No toolbox here: the service is called directly, with a plain SynchronizationContext on
        // the test thread as in the command tests.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        var proService = new EclipseProService();

        // The dev branch's newest version is 4.3.0; a branch with no versions gives null.
        Assert.Equal(new Version(4, 3, 0), await proService.QueryBranchVersionAsync("dev"));
        Assert.Null(await proService.QueryBranchVersionAsync("feature-none"));
    }

    [Fact]
    public void SupervisorManagedWorkloads_AreSkippedWithTheirMessage()
    {
        // All four parts are listed, so each install below ends with its managed message and no
        // version changes: Classic stays at 8.4.0 and the agent at 4.1.0.
        File.WriteAllLines(Workloads, ["Classic", "Server", "Agent", "RavenDb"]);
        using var toolbox = new RunningToolbox();

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());
        Assert.Equal("Server and RavenDB updates are managed by the Eclipse Supervisor.", State(toolbox).StatusMessage);
        toolbox.Run(() => Commands(toolbox).UpdateProAgentAsync());
        Assert.Equal("Pro Agent updates are managed by the Eclipse Supervisor.", State(toolbox).StatusMessage);
        toolbox.Run(() => toolbox.Control<EclipseClassicComponent>("eclipseClassicComponent").InstallLatest());

        Assert.Equal("Eclipse Classic updates are managed by the Eclipse Supervisor.", toolbox.Text("eclipseClassicComponent", "lblErrors"));
        Assert.Equal("8.4.0", toolbox.Text("eclipseClassicComponent", "lblCurrentVersion"));
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblProAgentVersion"));
    }

    [Fact]
    public void RavenDbOlderThanSix_StopsTheProInstall()
    {
        // RavenDB is put back to 5.4.0 before the toolbox starts; the check refuses the install
        // while both Pro services are still running, and the server stays at 4.1.0.
        _machine.Choco("upgrade ravendb --version 5.4.0 -y");
        using var toolbox = new RunningToolbox();

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());

        Assert.Equal(ProgressMessageType.Error, State(toolbox).StatusMessageType);
        Assert.StartsWith("RavenDB 6 or higher is required to be installed. You have 5.4.0.", State(toolbox).StatusMessage);
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblCurrentVersion"));
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus(EclipseProService.ProServerServiceName));
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus(EclipseProService.ProAgentServiceName));
    }

    [Fact]
    public void AFailingRavenDbUpgrade_StopsTheInstall_AndRestartsRavenDb()
    {
        StandIns.WritePortalData(_machine.PortalData, data => data["RavenDb"]!["Version"] = "6.0.200");
        using var toolbox = new RunningToolbox();

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());

        toolbox.WaitFor(() => State(toolbox).StatusMessage.Contains("Chocolatey could not install RavenDB 6.0.200"), "the script's error");
        Assert.Equal(new Version(4, 1, 0, 0), State(toolbox).ProServerInstalledVersion);
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus("RavenDB"));
    }

    [Fact]
    public void WithoutRavenDbsVersionFromThePortal_TheInstallStopsNoService()
    {
        // With no RavenDb entry, the target version is unknown; the install ends without stopping
        // the server service, which is still Running.
        StandIns.WritePortalData(_machine.PortalData, data => data.AsObject().Remove("RavenDb"));
        using var toolbox = new RunningToolbox();

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());

        Assert.Equal("Cannot determine target version for Eclipse Pro install", State(toolbox).StatusMessage);
        Assert.Equal(ServiceControllerStatus.Running, ServiceStatus(EclipseProService.ProServerServiceName));
    }

    [Fact]
    public void AnotherServiceOnRavenDbsPort_FailsThePortCheck()
    {
        File.WriteAllLines(Workloads, ["RavenDb"]);
        using var toolbox = new RunningToolbox();
        using (var raven = new ServiceController("RavenDB"))
        {
            // Stopping RavenDB frees port 58085 for the listener below.
            raven.Stop();
        }
        using var other = new HttpListener();
        other.Prefixes.Add("http://localhost:58085/");
        other.Start();
        // Every request gets an HTML page that is not RavenDB's, so the port answers but the check
        // rejects what it gets.
        _ = Task.Run(() =>
        {
            while (true)
            {
                other.GetContext().Response.Close(Encoding.UTF8.GetBytes("<html>Another service</html>"), false);
            }
        });

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());

        Assert.Equal("RavenDb is not running on port 58085", State(toolbox).StatusMessage);
    }

    [Fact]
    public void AFailingInstallScript_EndsTheInstall_AndReleasesTheLock()
    {
        File.WriteAllLines(Workloads, ["RavenDb"]);
        StandIns.WritePortalData(_machine.PortalData, data => data["EclipseProServer"]!["Version"] = "4.5.0.0");
        using var toolbox = new RunningToolbox();

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());

        toolbox.WaitFor(() => State(toolbox).StatusMessage.Contains("Chocolatey could not install draderex-eclipse-server 4.5.0.0"), "the script's error");
        Assert.Equal(ProgressMessageType.Error, State(toolbox).StatusMessageType);
        // A failing script still clears the service's mid-install flag, releases the lock and
        // leaves the server at 4.1.0.
        Assert.False(toolbox.Control<EclipseProService>("_proService").IsMidInstall);
        Assert.False(File.Exists(LockFile));
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblCurrentVersion"));
    }

    public void Dispose() => _machine.Dispose();
}
