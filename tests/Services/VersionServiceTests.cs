/*
 * Runs VersionService against a portal process started from stubs/portal.json for each test and
 * killed in Dispose. LoadAsync fills the per-product versions and ServiceVersions, and each
 * licence check returns a reached flag with the portal's answer. With the portal gone, nothing is
 * loaded and reached is false.
 */
using System.Diagnostics;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Services.PortalApi;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Services;

/// <summary>
/// VersionService against the portal stand-in, which the tests' App.config points it at.
/// </summary>
public class VersionServiceTests : IDisposable
{
    /// <summary>
    /// A new instance per test gives each test its own portal process, with the temp folder as its
    /// packages folder.
    /// </summary>
    private readonly Process _portal = StandIns.StartPortal(Path.Combine(StandIns.Repo, "stubs", "portal.json"), Path.GetTempPath());

    [Fact]
    public async Task LoadAsync_ReadsThePortalsVersionList()
    {
        var versionService = new VersionService();

        await versionService.LoadAsync();

        Assert.Equal(new Version(8, 5, 0, 0), versionService.EclipseClassicVersion.Version);
        // The package URL carries the portal's loopback address and PortalPort.
        Assert.Equal($"http://127.0.0.1:{StandIns.PortalPort}/packages/eclipse-classic-8.5.0.0.zip", versionService.EclipseClassicVersion.PackageUrl);
        // The RavenDB version has three parts, 6.0.105.
        Assert.Equal(new Version(6, 0, 105), versionService.RavenDbVersion.Version);
        Assert.True(versionService.SupervisorVersion.Available);
        Assert.False(string.IsNullOrEmpty(versionService.ServiceVersions!.DisplayMessage));
    }

    [Fact]
    public async Task TheLicenceChecksAreRefused()
    {
        var versionService = new VersionService();

        // Reached means the portal answered; the answers themselves are refusals.
        var (installReached, install) = await versionService.CheckProInstallAllowedForClassicSerialNumber("CL-100234");
        var (upgradeReached, upgrade) = await versionService.CheckProUpgradeAllowed("a server id");

        Assert.True(installReached);
        Assert.Equal(ProInstallationAllowedResult.ApprovalStatus.InvalidClassicSerialNumber, install.Approval);
        Assert.True(upgradeReached);
        Assert.Equal(ProUpgradeAllowedResult.UpgradeAllowedStatus.NotAllowed, upgrade.Status);
        Assert.False(string.IsNullOrEmpty(upgrade.Resolution.Message));
    }

    [Fact]
    public async Task AnUnreachablePortal_LeavesNoVersions_AndChecksNotReached()
    {
        // Waiting for exit makes sure the port is closed before the service calls it.
        _portal.Kill();
        _portal.WaitForExit();
        var versionService = new VersionService();

        await versionService.LoadAsync();
        var (reached, _) = await versionService.CheckProUpgradeAllowed("a server id");

        Assert.Null(versionService.ServiceVersions);
        Assert.Null(versionService.EclipseClassicVersion);
        Assert.False(reached);
    }

    public void Dispose()
    {
        // The unreachable-portal test kills the process itself, so Dispose only kills one that is
        // still running.
        if (!_portal.HasExited)
        {
            _portal.Kill();
            _portal.WaitForExit();
        }
    }
}
