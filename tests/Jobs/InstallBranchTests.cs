using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Tests.Support;
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;

namespace DRADEREX.Eclipse.Toolbox.Tests.Jobs;

/// <summary>
/// The branches the installs rest on: workloads the Supervisor manages, a RavenDB older than 6,
/// and a failing install script.
/// </summary>
public class InstallBranchTests : IDisposable
{
    private const string Workloads = @"C:\ProgramData\DRADEREX Controls\DRADEREX.Eclipse\workloads.txt";
    private readonly StandInMachine _machine = new();

    private static IEclipseProCommands Commands(RunningToolbox toolbox) => toolbox.Control<IEclipseProCommands>("eclipseProComponent", "_commands");

    private static IEclipseProState State(RunningToolbox toolbox) => toolbox.Control<IEclipseProState>("eclipseProComponent", "_state");

    [Fact]
    public void SupervisorManagedWorkloads_AreSkippedWithTheirMessage()
    {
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
        _machine.Choco("upgrade ravendb --version 5.4.0 -y");
        using var toolbox = new RunningToolbox();

        toolbox.Run(() => Commands(toolbox).InstallAllowedVersionAsync());

        Assert.Equal(ProgressMessageType.Error, State(toolbox).StatusMessageType);
        Assert.StartsWith("RavenDB 6 or higher is required to be installed. You have 5.4.0.", State(toolbox).StatusMessage);
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblCurrentVersion"));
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
        Assert.False(toolbox.Control<EclipseProService>("_proService").IsMidInstall);
        Assert.False(File.Exists(@"C:\ProgramData\DRADEREX Controls\supervisor-upgrade.lock"));
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblCurrentVersion"));
    }

    public void Dispose() => _machine.Dispose();
}
