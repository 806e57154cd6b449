using System.Reflection;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Jobs;

/// <summary>
/// The start and the Classic, Pro and Supervisor panels, on the stand-in machine: Classic, Pro and
/// RavenDB installed at older versions than the portal offers, the Supervisor not installed.
/// </summary>
public class StartJobsTests : IDisposable
{
    private readonly StandInMachine _machine = new();

    [Fact]
    public void Start_OpensTheWindowWithThreePanels_AfterLoggingAndClearingAStaleLock()
    {
        // A lock left from an earlier run, written before Main starts, must be gone once the
        // window is up.
        Directory.CreateDirectory(@"C:\ProgramData\DRADEREX Controls");
        File.WriteAllText(@"C:\ProgramData\DRADEREX Controls\supervisor-upgrade.lock", "left behind");
        // Main is not public, so it is taken by reflection and handed to RunningToolbox to start
        // the window the way the program does.
        var main = typeof(App).Assembly.GetType("DRADEREX.Eclipse.Toolbox.Program")!.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)!;

        using var toolbox = new RunningToolbox(() => main.Invoke(null, null));

        Assert.True(toolbox.InSight("eclipseClassicComponent", "lblDescription"));
        Assert.True(toolbox.InSight("eclipseProComponent", "lblDescription"));
        Assert.True(toolbox.InSight("supervisorComponent", "lblCurrentVersionLabel"));
        // The portal's notice is shown in lblErrors at start.
        Assert.Equal("Scheduled portal maintenance on Saturday 02:00-04:00 UTC.", toolbox.OnUi(() => toolbox.Control<Label>("lblErrors").Text));
        Assert.False(File.Exists(@"C:\ProgramData\DRADEREX Controls\supervisor-upgrade.lock"));
        // log4net places a relative log path (a Windows path under Mono) in the application folder.
        var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"C:\ProgramData", @"DRADEREX Controls\DRADEREX.Eclipse.Toolbox", "Eclipse-Toolbox.log");
        // ReadWrite sharing lets the test open the log while the running toolbox still has it open
        // for writing.
        using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        Assert.Contains("Starting DRADEREX Eclipse Toolbox", reader.ReadToEnd());
    }

    [Fact]
    public void ClassicPanel_ShowsInstalledAndNewestVersion_RunningAndUpdate()
    {
        using var toolbox = new RunningToolbox();

        // Waiting on the running label first gives the panel time to load before its other labels
        // are read.
        toolbox.WaitForText("eclipseClassicComponent", "lblRunning", "Running");
        Assert.Equal("8.4.0", toolbox.Text("eclipseClassicComponent", "lblCurrentVersion"));
        // The portal offers 8.5.0 over the installed 8.4.0, so the update label and the Update All
        // button are shown.
        Assert.Equal("8.5.0", toolbox.Text("eclipseClassicComponent", "lblNewestVersion"));
        Assert.True(toolbox.InSight("eclipseClassicComponent", "lblUpdateAvailable"));
        Assert.True(toolbox.InSight("btnUpdateAll", null));
    }

    [Fact]
    public void ProPanel_ShowsServerAgentAndRavenDb_FromTheirEndpoints()
    {
        using var toolbox = new RunningToolbox();

        toolbox.WaitForText("eclipseProComponent", "lblRavenRunning", "Running");
        toolbox.WaitForText("eclipseProComponent", "lblEclipseProServerRunning", "Running");
        toolbox.WaitForText("eclipseProComponent", "lblEclipseProAgentRunning", "Running");
        toolbox.WaitForText("eclipseProComponent", "lblRavenVersion", "6.0.100");
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblCurrentVersion"));
        Assert.Equal("4.1.0", toolbox.Text("eclipseProComponent", "lblProAgentVersion"));
        Assert.Equal("4.2.0", toolbox.Text("eclipseProComponent", "lblNewestVersion"));
        Assert.True(toolbox.InSight("eclipseProComponent", "lblUpdateAvailable"));
        // RavenDB's offered update, 6.0.105, is part of this label's text.
        Assert.Contains("6.0.105", toolbox.Text("eclipseProComponent", "lblRavenUpdateAvailable"));
        // The checking label is hidden once the statuses have come in.
        Assert.False(toolbox.InSight("eclipseProComponent", "lblCheckingStatus"));
    }

    [Fact]
    public void SupervisorPanel_OffersTheInstall_OfThePortalsVersion()
    {
        using var toolbox = new RunningToolbox();

        // Before the Supervisor is installed, the button reads Install and the link reads Learn
        // More; after an install, the Supervisor tests show the link reading Release Notes.
        Assert.Equal("Not Installed", toolbox.Text("supervisorComponent", "lblRunning"));
        Assert.Equal("2.0.0", toolbox.Text("supervisorComponent", "lblNewestVersion"));
        Assert.Equal("Install", toolbox.Text("supervisorComponent", "btnInstall"));
        Assert.True(toolbox.InSight("supervisorComponent", "btnInstall"));
        Assert.Equal("Learn More", toolbox.Text("supervisorComponent", "lnkReleaseNotes"));
    }

    public void Dispose() => _machine.Dispose();
}
