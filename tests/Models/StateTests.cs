/*
 * Checks the view-state models: which property-change notices fire, and in what order, and the
 * computed flags and texts that drive buttons and labels. Each test sets inputs in an object
 * initialiser and only then attaches Notices, so set-up changes are not recorded, before changing
 * inputs and reading the derived properties.
 */
using System.ComponentModel;
using DRADEREX.Eclipse.Toolbox.Models;

namespace DRADEREX.Eclipse.Toolbox.Tests.Models;

public class StateTests
{
    /// <summary>
    /// Returns a live list that grows as events fire, so it must be attached after any set-up that
    /// should not be counted.
    /// </summary>
    private static List<string> Notices(INotifyPropertyChanged state)
    {
        var names = new List<string>();
        state.PropertyChanged += (_, e) => names.Add(e.PropertyName!);
        return names;
    }

    [Fact]
    public void MainWindowState_RaisesOnlyOnChange_AndTheComputedNamesThatReadTheValue()
    {
        var state = new MainWindowState { ClassicAvailableVersion = new Version(8, 5, 0, 0) };
        var names = Notices(state);

        state.IsClassicInstalled = true;
        // The second, equal assignment must raise nothing: the list holds the flag once, then the
        // two computed names that read it.
        state.IsClassicInstalled = true;

        Assert.Equal([nameof(state.IsClassicInstalled), nameof(state.ClassicHasUpdate), nameof(state.ShowUpdateButton)], names);
    }

    [Fact]
    public void MainWindowState_MissingClassicOrSupervisorIsAnUpdate_ButMissingProIsNot()
    {
        // Nothing is installed, yet only Classic and Supervisor count as having an update; a
        // missing Pro does not.
        var state = new MainWindowState
        {
            ClassicAvailableVersion = new Version(8, 5, 0, 0),
            SupervisorAvailableVersion = new Version(2, 0, 0, 0),
            ProAvailableVersion = new Version(4, 2, 0, 0)
        };

        Assert.True(state.ClassicHasUpdate);
        Assert.True(state.SupervisorHasUpdate);
        Assert.False(state.ProHasUpdate);
    }

    [Fact]
    public void MainWindowState_ShowsTheUpdateButtonOnlyForANewerVersion_AndWhileUpdating()
    {
        var state = new MainWindowState
        {
            IsClassicInstalled = true,
            ClassicInstalledVersion = new Version(8, 5, 0, 0),
            ClassicAvailableVersion = new Version(8, 5, 0, 0),
            IsRavenInstalled = true,
            RavenAvailableVersion = new Version(6, 0, 105)
        };
        Assert.False(state.ShowUpdateButton);

        state.RavenInstalledVersion = new Version(6, 0, 100);
        Assert.True(state.RavenHasUpdate);
        state.RavenInstalledVersion = new Version(6, 0, 105);

        var names = Notices(state);
        // IsUpdating shows the button and changes its text even with nothing to update, raising
        // three names in this order.
        state.IsUpdating = true;
        Assert.True(state.ShowUpdateButton);
        Assert.Equal("Updating...", state.UpdateButtonText);
        Assert.Equal([nameof(state.IsUpdating), nameof(state.ShowUpdateButton), nameof(state.UpdateButtonText)], names);
    }

    [Fact]
    public void EclipseClassicState_ShowsUpdateAndVersionsOnlyWhenInstalled()
    {
        // While not installed, a 0.0.0 installed version shows neither an update nor a version,
        // and installing is offered.
        var state = new EclipseClassicState { AvailableVersion = new Version(8, 5, 0, 0), InstalledVersion = new Version(0, 0, 0) };
        Assert.False(state.ShowUpdateAvailable);
        Assert.Equal(string.Empty, state.CurrentVersionDisplay);
        Assert.Equal("Learn More", state.ReleaseNotesLinkText);
        Assert.True(state.CanInstall);

        state.IsInstalled = true;
        state.InstalledVersion = new Version(8, 4, 0, 0);
        Assert.True(state.ShowUpdateAvailable);
        Assert.True(state.CanUpdate);
        Assert.Equal("8.4.0.0", state.CurrentVersionDisplay);

        // Supervisor management turns off the Classic update button.
        state.IsClassicSupervisorManaged = true;
        Assert.False(state.CanUpdate);
    }

    [Fact]
    public void EclipseProState_InstallNeedsClassicAndNoPro_AndMirrorsTheServer()
    {
        // A fresh Pro state cannot install without Classic and shows the loading overlay.
        var state = new EclipseProState();
        Assert.False(state.CanInstall);
        Assert.True(state.ShowLoadingOverlay);

        state.IsClassicInstalled = true;
        Assert.True(state.CanInstall);

        var names = Notices(state);
        // IsInstalled also sets IsProServerInstalled and raises its notice, which turns CanInstall
        // off.
        state.IsInstalled = true;
        Assert.True(state.IsProServerInstalled);
        Assert.False(state.CanInstall);
        Assert.True(state.ShowSubInstallers);
        Assert.Contains(nameof(state.IsProServerInstalled), names);
        Assert.Contains(nameof(state.CanInstall), names);
    }

    [Fact]
    public void EclipseProState_UpdatesFollowVersions_MismatchAndSupervisorManagement()
    {
        var state = new EclipseProState
        {
            IsProServerInstalled = true,
            IsProAgentInstalled = true,
            IsRavenDbInstalled = true,
            ProServerInstalledVersion = new Version(4, 2, 0, 0),
            ProServerAvailableVersion = new Version(4, 2, 0, 0),
            ProAgentInstalledVersion = new Version(4, 1, 0, 0),
            ProAgentAvailableVersion = new Version(4, 1, 0, 0),
            RavenDbInstalledVersion = new Version(6, 0, 100),
            RavenDbAvailableVersion = new Version(6, 0, 105)
        };

        Assert.False(state.ShowProServerUpdateAvailable);
        Assert.True(state.HasAgentVersionMismatch);
        Assert.True(state.CanUpdateProAgent);
        Assert.True(state.CanUpdateRavenDb);

        // Supervisor management turns off both update buttons while the RavenDB update notice
        // stays shown.
        state.IsAgentSupervisorManaged = true;
        state.IsRavenDbSupervisorManaged = true;
        Assert.False(state.CanUpdateProAgent);
        Assert.False(state.CanUpdateRavenDb);
        Assert.True(state.ShowRavenDbUpdateAvailable);
    }

    [Fact]
    public void SupervisorState_InstallButtonFollowsTheInstall_AndUninstallLeavesInstallOffered()
    {
        var state = new SupervisorState { AvailableVersion = new Version(2, 0, 0, 0) };
        Assert.Equal("Install", state.InstallButtonText);
        Assert.True(state.CanInstall);
        Assert.False(state.CanUninstall);

        state.IsInstalled = true;
        state.InstalledVersion = new Version(1, 9, 0, 0);
        Assert.Equal("Update", state.InstallButtonText);
        Assert.True(state.CanUpdate);
        Assert.True(state.ShowUpdateAvailable);
        Assert.False(state.CanInstall);
        Assert.True(state.CanUninstall);

        // An installed version newer than the available one (2.1 against 2.0) is not an update.
        state.InstalledVersion = new Version(2, 1, 0, 0);
        Assert.False(state.CanUpdate);

        // Clearing the version and then the install flag brings back Install.
        state.InstalledVersion = null!;
        state.IsInstalled = false;
        Assert.True(state.CanInstall);
        Assert.Equal("Install", state.InstallButtonText);
    }
}
