/*
 * Builds MainWindowCommands over real services and a portal process fed from a temp JSON file,
 * with install callbacks that only record the product name, then checks which installs
 * UpdateAllAsync and InstallProInitialAsync would start and what error they leave in
 * MainWindowState. CommandsAsync must run first in each test: it writes the portal data, starts
 * the portal, loads the versions before the services are given them, and sets a plain
 * SynchronizationContext on the test thread. Dispose kills the portal and clears that context.
 */
using System.Diagnostics;
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Commands;

/// <summary>
/// The checks of UpdateAllAsync and the first Pro install that stop before any install runs,
/// over services that are made but not started, and the portal stand-in.
/// </summary>
public class MainWindowCommandsTests : IDisposable
{
    private readonly string _dataFile = Path.Combine(Path.GetTempPath(), "toolbox-tests-portal.json");
    private readonly List<string> _installs = [];
    private Process? _portal;

    private async Task<(MainWindowCommands, MainWindowState)> CommandsAsync(Action<System.Text.Json.Nodes.JsonNode> portalData)
    {
        StandIns.WritePortalData(_dataFile, portalData);
        _portal = StandIns.StartPortal(_dataFile, Path.GetTempPath());
        var versionService = new VersionService();
        await versionService.LoadAsync();
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        var state = new MainWindowState();
        var commands = new MainWindowCommands(new EclipseClassicService(versionService), new EclipseProService(), new RavenDbService(),
            new SupervisorService(versionService), versionService, state, null,
            () => Install("Classic"), () => Install("Pro"), () => Install("Supervisor"));
        return (commands, state);
    }

    /// <summary>
    /// Returns a finished task, so the command's chain goes on at once without installing anything.
    /// </summary>
    private Task Install(string product)
    {
        _installs.Add(product);
        return Task.CompletedTask;
    }

    [Fact]
    public async Task UpdateAll_StopsTheChain_WhenClassicCannotBeDownloaded()
    {
        var (commands, state) = await CommandsAsync(data => data["EclipseClassic"]!["Available"] = false);

        // The result is true even though Classic being unavailable stops the chain before any
        // install.
        Assert.True(await commands.UpdateAllAsync());

        Assert.Equal("Eclipse Classic is not available for download. Please contact support for assistance.", state.ErrorMessage);
        Assert.Empty(_installs);
        Assert.False(state.IsUpdating);
    }

    [Fact]
    public async Task UpdateAll_InstallsMissingClassicAndSupervisor_AndNoMissingPro()
    {
        var (commands, state) = await CommandsAsync(_ => { });

        await commands.UpdateAllAsync();

        Assert.Equal(["Classic", "Supervisor"], _installs);
        Assert.Equal(string.Empty, state.ErrorMessage);
    }

    [Fact]
    public async Task InstallPro_RefusesADowngrade_AndAProThatCannotBeDownloaded()
    {
        var (commands, state) = await CommandsAsync(data => data["EclipseProAgent"]!["Available"] = false);

        state.IsProInstalled = true;
        state.ProInstalledVersion = new Version(5, 0, 0, 0);
        Assert.False(await commands.InstallProInitialAsync());
        Assert.Equal("Cannot downgrade Eclipse Pro Server", state.ErrorMessage);

        state.IsProInstalled = false;
        Assert.False(await commands.InstallProInitialAsync());
        Assert.Equal("Eclipse Pro is not available for download. Please contact support for assistance.", state.ErrorMessage);
        Assert.Empty(_installs);
    }

    public void Dispose()
    {
        // WaitForExit after Kill, so the portal is gone before the next test starts its own.
        _portal?.Kill();
        _portal?.WaitForExit();
        SynchronizationContext.SetSynchronizationContext(null);
    }
}
