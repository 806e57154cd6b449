/*
 * Coordinates the main window's update actions across Eclipse Classic, Eclipse Pro with its agent
 * and RavenDB, and the Supervisor. On construction, and at the end of every UpdateAllAsync run, it
 * copies installed and available versions from the component services and VersionService into the
 * shared IMainWindowState. That state's computed update flags then decide which installs run. The
 * installs themselves are delegated to optional callbacks supplied by the caller, while this class
 * performs the gating: download availability, downgrade checks and portal approval. Failures
 * inside the install steps are reported by setting ErrorMessage on the state rather than by
 * throwing.
 */
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Services.PortalApi;
using DRADEREX.Eclipse.Toolbox.Utility;
using DRADEREX.Eclipse.Toolbox.Models;

namespace DRADEREX.Eclipse.Toolbox.Commands;

public class MainWindowCommands : IMainWindowCommands
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(MainWindowCommands));

    private readonly EclipseClassicService _classicService;
    private readonly EclipseProService _proService;
    private readonly RavenDbService _ravenService;
    private readonly SupervisorService _supervisorService;
    private readonly VersionService _versionService;
    private readonly IMainWindowState _state;
    /// <summary>
    /// Receives strings of the form "installed:Name" or "available:Name" from the MoveComponent
    /// methods; when it is null those methods do nothing.
    /// </summary>
    private readonly Action<string>? _moveComponentCallback;
    /// <summary>
    /// Each callback runs one component's install and is called only after the gating checks in
    /// this class have passed.
    /// </summary>
    private readonly Func<Task>? _classicInstallCallback;
    private readonly Func<Task>? _proInstallCallback;
    private readonly Func<Task>? _supervisorInstallCallback;

    public MainWindowCommands(
        EclipseClassicService classicService,
        EclipseProService proService,
        RavenDbService ravenService,
        SupervisorService supervisorService,
        VersionService versionService,
        IMainWindowState state,
        Action<string>? moveComponentCallback = null,
        Func<Task>? classicInstallCallback = null,
        Func<Task>? proInstallCallback = null,
        Func<Task>? supervisorInstallCallback = null)
    {
        _classicService = classicService;
        _proService = proService;
        _ravenService = ravenService;
        _supervisorService = supervisorService;
        _versionService = versionService;
        _state = state;
        _moveComponentCallback = moveComponentCallback;
        _classicInstallCallback = classicInstallCallback;
        _proInstallCallback = proInstallCallback;
        _supervisorInstallCallback = supervisorInstallCallback;

        // Populates the state at once, so the window's computed flags are valid before any command
        // runs.
        UpdateStateFromServices();
    }

    /// <summary>
    /// Takes a snapshot: values are read from the services at call time and do not follow later
    /// changes, so the snapshot has to be retaken after installs, as UpdateAllAsync's finally block
    /// does. An available version is null when VersionService has no entry for that component.
    /// </summary>
    private void UpdateStateFromServices()
    {
        // Update Classic state
        _state.IsClassicInstalled = _classicService.IsInstalled;
        _state.ClassicInstalledVersion = _classicService.InstalledVersion;
        _state.ClassicAvailableVersion = _versionService.EclipseClassicVersion?.Version;
        var workloadReader = new WorkloadConfigReader();
        _state.IsClassicSupervisorManaged = workloadReader.IsClassicSupervisorManaged();

        // Update Pro state
        _state.IsProInstalled = _proService.IsInstalled;
        _state.ProInstalledVersion = _proService.InstalledVersion;
        _state.ProAgentInstalledVersion = _proService.InstalledAgentVersion;
        _state.ProAvailableVersion = _versionService.EclipseProServerVersion?.Version;
        _state.ProAgentAvailableVersion = _versionService.EclipseProAgentVersion?.Version;

        // Update RavenDB state
        _state.IsRavenInstalled = _ravenService.IsInstalled;
        _state.RavenInstalledVersion = _ravenService.InstalledVersion;
        _state.RavenAvailableVersion = _versionService.RavenDbVersion?.Version;

        // Update Supervisor state
        _state.IsSupervisorInstalled = _supervisorService.IsInstalled;
        _state.SupervisorInstalledVersion = _supervisorService.InstalledVersion;
        _state.SupervisorAvailableVersion = _versionService.SupervisorVersion?.Version;

        // Set to the portal's display message, or to null when ServiceVersions is absent.
        _state.DisplayMessage = _versionService.ServiceVersions?.DisplayMessage;
    }

    /// <summary>
    /// The steps run in a fixed order: Classic, then Pro/RavenDB, then Supervisor. The Pro step
    /// runs when Pro has an update, or when Pro is installed and only RavenDB has one. Both cases
    /// take the non-initial path, which needs portal upgrade approval. Returns false only when an
    /// exception escapes the steps; a gating failure inside a step still returns true, with
    /// ErrorMessage set.
    /// </summary>
    public async Task<bool> UpdateAllAsync()
    {
        // Runs upgrades if available
        // Runs 1st time installs if not installed
        // Uses callbacks for installs that show progress dialog
        try
        {
            _state.IsUpdating = true;
            // Cleared first, so a message from an earlier run does not remain after a successful
            // one.
            _state.ErrorMessage = string.Empty;

            // Classic Update
            if (!await DoEclipseClassicUpgrade())
            {
                // Still returns true; DoEclipseClassicUpgrade leaves the reason in ErrorMessage.
                // That method also fails when Classic is not offered for download, so the Pro and
                // Supervisor steps are skipped even when Classic itself needs no update.
                return true; // If the Classic upgrade did not succeed, don't try other upgrades
            }

            // Pro and RavenDB updates; a first Pro install goes through InstallProInitialAsync
            if (_state.ProHasUpdate || (_state.IsProInstalled && _state.RavenHasUpdate))
            {
                await DoEclipseProAndRavenInstalls(false);
            }

            // Supervisor Updates and 1st time installs
            if (_state.SupervisorHasUpdate)
            {
                await _supervisorInstallCallback!.Invoke();
            }

            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
            _state.ErrorMessage = Helpers.CombineAllExceptionMessages(ex);
            return false;
        }
        finally
        {
            // Runs after success, gating failure and exception alike, so the flags the next call
            // reads reflect whatever the installs changed.
            _state.IsUpdating = false;
            UpdateStateFromServices();
        }
    }

    /// <summary>
    /// First-time Pro install. It goes through the same checks as an upgrade, except that approval
    /// is looked up by the Classic serial number instead of the installed server's ServerId.
    /// </summary>
    public async Task<bool> InstallProInitialAsync()
    {
        return await DoEclipseProAndRavenInstalls(true);
    }

    /// <summary>
    /// Returns false, with ErrorMessage set, when Classic is not marked available or the install
    /// callback throws. Returns true without calling the callback when Classic has no update.
    /// </summary>
    private async Task<bool> DoEclipseClassicUpgrade()
    {
        try
        {
            // don't allow upgrade install if not available for download
            if (_versionService.EclipseClassicVersion?.Available != true)
            {
                _state.ErrorMessage = "Eclipse Classic is not available for download. Please contact support for assistance.";
                return false;
            }

            if (_state.ClassicHasUpdate)
            {
                Logger.Info("Installing latest Eclipse Classic version");
                await _classicInstallCallback!.Invoke();
            }
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
            // Only the top-level message is kept here, whereas the other catch blocks in this
            // class combine the messages of all nested exceptions.
            _state.ErrorMessage = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// The checks run in order and stop at the first failure, each one setting ErrorMessage and
    /// returning false: server downgrade, agent downgrade, download availability of server and
    /// agent, the Classic serial number from cont.dat, and then portal approval. The Pro install
    /// callback runs only after all of them pass.
    /// </summary>
    private async Task<bool> DoEclipseProAndRavenInstalls(bool initialInstall)
    {
        try
        {
            Logger.Info("Installing latest Eclipse Pro version");

            // don't allow downgrade
            if (_state.IsProInstalled && _state.ProAvailableVersion < _state.ProInstalledVersion)
            {
                _state.ErrorMessage = "Cannot downgrade Eclipse Pro Server";
                return false;
            }

            // don't allow downgrade
            if (_state.IsProInstalled && _state.ProAgentAvailableVersion < _state.ProAgentInstalledVersion)
            {
                _state.ErrorMessage = "Cannot downgrade Eclipse Pro Agent";
                return false;
            }

            // don't allow upgrade install if not available for download
            if (_versionService.EclipseProServerVersion?.Available != true
                || _versionService.EclipseProAgentVersion?.Available != true)
            {
                _state.ErrorMessage = "Eclipse Pro is not available for download. Please contact support for assistance.";
                return false;
            }

            // Required on both paths, although only the initial path sends the serial number to
            // the portal.
            var (foundClassicSerialNumber, contDat) = _classicService.GetEclipseSerialNumber();
            if (foundClassicSerialNumber == false)
            {
                _state.ErrorMessage = "Unable to get Classic serial number (from cont.dat).";
                return false;
            }

            // Initial installation
            if (initialInstall)
            {
                // Get the installation info from the serial number
                var (installAllowedSuccess, installAllowedResult) = await _versionService.CheckProInstallAllowedForClassicSerialNumber(contDat.SerialNumber);
                if (installAllowedSuccess == false)
                {
                    _state.ErrorMessage = "Unable to reach DRADEREX Portal for installation information.";
                    return false;
                }

                // Can only install if Approval is allowed
                if (installAllowedResult.Approval != ProInstallationAllowedResult.ApprovalStatus.Allowed)
                {
                    // Two statuses get readable text; any other status that is not Allowed is
                    // shown by its enum name after "Install cannot proceed.".
                    var approvalMessage = installAllowedResult.Approval switch
                    {
                        ProInstallationAllowedResult.ApprovalStatus.InvalidClassicSerialNumber => "Classic serial number is not recognized.",
                        ProInstallationAllowedResult.ApprovalStatus.ClassicLicenseExpired => "Classic license is expired.",
                        _ => installAllowedResult.Approval.ToString()
                    };
                    _state.ErrorMessage = $"Install cannot proceed. {approvalMessage}";
                    return false;
                }
            }
            else
            {
                // Update Pro Server

                // Get the ServerId from the installation
                var readConfig = await _proService.GetServerIdFromInstallation();
                if (readConfig == null)
                {
                    _state.ErrorMessage = "Unable to find the ServerId of your Pro installation.";
                    return false;
                }

                // Get the upgrade info from the serial number
                var (installAllowedSuccess, upgradeAllowedResult) = await _versionService.CheckProUpgradeAllowed(readConfig.ServerId);
                if (installAllowedSuccess == false)
                {
                    _state.ErrorMessage = "Unable to reach DRADEREX Portal for upgrade information.";
                    return false;
                }

                // Can only install if Status is allowed
                if (upgradeAllowedResult.Status != ProUpgradeAllowedResult.UpgradeAllowedStatus.Allowed)
                {
                    // The portal supplies the wording: the resolution message and the more-info
                    // link, joined by a space.
                    _state.ErrorMessage = $"{upgradeAllowedResult.Resolution.Message} {upgradeAllowedResult.Resolution.MoreInfoUrl}";
                    return false;
                }
            }

            await _proInstallCallback!.Invoke();
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
            _state.ErrorMessage = Helpers.CombineAllExceptionMessages(ex);
            return false;
        }
    }

    public void MoveComponentToInstalled(string componentName)
    {
        // For example, MoveComponentToInstalled("Supervisor") sends "installed:Supervisor"; the
        // prefix tells the receiver which list the component moves to.
        _moveComponentCallback?.Invoke("installed:" + componentName);
    }

    public void MoveComponentToAvailable(string componentName)
    {
        _moveComponentCallback?.Invoke("available:" + componentName);
    }
}

/// <summary>
/// Actions the main window invokes. MainWindowCommands implements them and reports outcomes through
/// IMainWindowState.
/// </summary>
public interface IMainWindowCommands
{
    Task<bool> UpdateAllAsync();
    Task<bool> InstallProInitialAsync();
    void MoveComponentToInstalled(string componentName);
    void MoveComponentToAvailable(string componentName);
}
