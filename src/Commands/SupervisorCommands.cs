/*
 * Installs, uninstalls, starts and stops the Supervisor Windows service, opens its folders and
 * shows its release notes, mirroring the results into a shared ISupervisorState. The constructor
 * wires SupervisorService events to the state, so progress, status and error messages reach it
 * during long operations, and then takes an initial snapshot. Starting and stopping go to the
 * Windows service manager directly through ServiceController under a fixed service name, waiting
 * up to 30 seconds off the calling thread. The install, service and folder methods catch their
 * exceptions and report them through ErrorMessage instead of throwing.
 */
using System.IO;
using System.ServiceProcess;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Commands;

public class SupervisorCommands : ISupervisorCommands
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(SupervisorCommands));

    /// <summary>
    /// The Windows service name that ServiceController uses for start and stop.
    /// </summary>
    private const string ServiceName = "DRADEREXEclipse";
    private const string InstallFolder = "C:\\Program Files\\DRADEREX Controls\\DRADEREX.Eclipse";
    private const string ProductPageUrl = "https://www.vendor.example/product/eclipse-supervisor/";
    private const string ReleaseNotesBaseUrl = "https://portal.vendor.example/release-notes/supervisor/";

    private readonly SupervisorService _service;
    private readonly VersionService _versionService;
    private readonly ISupervisorState _state;

    public SupervisorCommands(SupervisorService service, VersionService versionService, ISupervisorState state)
    {
        _service = service;
        _versionService = versionService;
        _state = state;

        // Forwards service events into the state, so a bound view sees progress and messages while
        // an install is running.
        _service.ProgressUpdated += (s, progress) => _state.InstallProgress = progress;
        _service.ProgressMessageUpdated += (s, message) => _state.ProgressMessage = message;
        _service.StatusMessageReceived += (s, message) => _state.StatusMessage = message;
        _service.StatusErrorReceived += (s, message) => _state.ErrorMessage = message;
        // Only IsRunning and InstalledVersion changes are mirrored; a change to InstalledVersion
        // also refreshes IsInstalled.
        _service.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(SupervisorService.IsRunning))
            {
                _state.IsRunning = _service.IsRunning;
            }
            else if (e.PropertyName == nameof(SupervisorService.InstalledVersion))
            {
                _state.InstalledVersion = _service.InstalledVersion;
                _state.IsInstalled = _service.IsInstalled;
            }
        };

        _state.IsInstalled = _service.IsInstalled;
        _state.InstalledVersion = _service.InstalledVersion;
        _state.IsRunning = _service.IsRunning;
        // AvailableVersion stays unset when VersionService has no Supervisor entry.
        if (_versionService.SupervisorVersion != null)
        {
            _state.AvailableVersion = _versionService.SupervisorVersion.Version;
        }
    }

    /// <summary>
    /// Sets IsInstalling for the duration, and the finally block resets progress and the progress
    /// message whatever the outcome. Refuses when no version information exists, or when the
    /// installed version is newer than the offered one (for example installed 4.2 with 4.1
    /// offered); equal versions go through to the service.
    /// </summary>
    public async Task<bool> InstallOrUpdateAsync()
    {
        try
        {
            _state.ErrorMessage = string.Empty;
            _state.IsInstalling = true;
            Logger.Info("Installing/updating Supervisor");

            var availableVersion = _versionService.SupervisorVersion;
            if (availableVersion == null)
            {
                _state.ErrorMessage = "Supervisor version information not available";
                return false;
            }

            // don't allow downgrade
            if (_state.IsInstalled && _state.InstalledVersion > availableVersion.Version)
            {
                _state.ErrorMessage = "Cannot downgrade Supervisor version";
                return false;
            }

            await Task.Delay(100);
            var success = await _service.InstallOrUpdateAsync();
            if (success)
            {
                await Task.Delay(100);
                // After success the state is read again from the service, alongside whatever the
                // PropertyChanged handler has already copied.
                _state.InstalledVersion = _service.InstalledVersion;
                _state.IsInstalled = _service.IsInstalled;
                _state.IsRunning = _service.IsRunning;
            }
            return success;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to install/update Supervisor");
            _state.ErrorMessage = Helpers.CombineAllExceptionMessages(ex);
            return false;
        }
        finally
        {
            _state.IsInstalling = false;
            _state.InstallProgress = 0;
            _state.ProgressMessage = string.Empty;
        }
    }

    /// <summary>
    /// On success, clears the installed version and the installed and running flags directly
    /// instead of waiting for service events; on failure those fields stay as they were.
    /// </summary>
    public async Task<bool> UninstallAsync()
    {
        try
        {
            _state.ErrorMessage = string.Empty;
            _state.IsInstalling = true;
            Logger.Info("Uninstalling Supervisor");

            var success = await _service.UninstallAsync();
            if (success)
            {
                _state.InstalledVersion = null!;
                _state.IsInstalled = false;
                _state.IsRunning = false;
            }
            return success;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to uninstall Supervisor");
            _state.ErrorMessage = Helpers.CombineAllExceptionMessages(ex);
            return false;
        }
        finally
        {
            _state.IsInstalling = false;
            _state.InstallProgress = 0;
            _state.ProgressMessage = string.Empty;
        }
    }

    /// <summary>
    /// Returns true at once if the service is already running, without touching StatusMessage.
    /// Otherwise it starts the service and waits up to 30 seconds on a pool thread. If that status
    /// is not reached in time, WaitForStatus throws and the catch reports the error. StatusMessage
    /// is cleared on both the success and the error path.
    /// </summary>
    public async Task<bool> StartServiceAsync()
    {
        try
        {
            // Disposed when the method ends, after the wait has finished.
            using var sc = new ServiceController(ServiceName);
            if (sc.Status == ServiceControllerStatus.Running)
            {
                return true;
            }

            sc.Start();
            _state.StatusMessage = "Starting Supervisor service...";
            await Task.Run(() => sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30)));
            _state.IsRunning = true;
            _state.StatusMessage = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to start service");
            _state.ErrorMessage = ex.Message;
            _state.StatusMessage = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Works like StartServiceAsync, but for the Stopped status, and clears IsRunning on success.
    /// </summary>
    public async Task<bool> StopServiceAsync()
    {
        try
        {
            using var sc = new ServiceController(ServiceName);
            if (sc.Status == ServiceControllerStatus.Stopped)
            {
                return true;
            }

            sc.Stop();
            _state.StatusMessage = "Stopping Supervisor service...";
            await Task.Run(() => sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30)));
            _state.IsRunning = false;
            _state.StatusMessage = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to stop service");
            _state.ErrorMessage = ex.Message;
            _state.StatusMessage = string.Empty;
            return false;
        }
    }

    public void OpenInstallFolder()
    {
        try
        {
            FileSystem.OpenFolder(InstallFolder);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to open install folder");
            _state.ErrorMessage = ex.Message;
        }
    }

    /// <summary>
    /// Reports "Log folder not found" rather than trying to open a path that does not exist.
    /// </summary>
    public void OpenLogsFolder()
    {
        try
        {
            // ProgramData base path, e.g. C:\ProgramData\DRADEREX Controls\DRADEREX.Eclipse\logs.
            var logsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DRADEREX Controls\\DRADEREX.Eclipse\\logs");
            if (Directory.Exists(logsFolder))
            {
                FileSystem.OpenFolder(logsFolder);
            }
            else
            {
                _state.ErrorMessage = "Log folder not found";
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to open logs");
            _state.ErrorMessage = ex.Message;
        }
    }

    /// <summary>
    /// Builds the release-notes address from the version VersionService offers, not from the
    /// installed version; for example, 3.2.1 gives the base address followed by 3.2.1. Falls back
    /// to the product page when the Supervisor is not installed or there is no version information.
    /// </summary>
    public string GetReleaseNotesUrl()
    {
        if (_state.IsInstalled && _versionService.SupervisorVersion != null)
        {
            return $"{ReleaseNotesBaseUrl}{_versionService.SupervisorVersion.Version}";
        }
        return ProductPageUrl;
    }

    /// <summary>
    /// Uses the same conditions as GetReleaseNotesUrl. It shows the notes text in a modal form when
    /// there is any, otherwise it opens the release-notes page; the form is disposed after it
    /// closes.
    /// </summary>
    public void ShowReleaseNotes()
    {
        if (_state.IsInstalled && _versionService.SupervisorVersion != null)
        {
            var versionInfo = _versionService.SupervisorVersion;
            if (!string.IsNullOrEmpty(versionInfo.ReleaseNotes))
            {
                using var form = new ReleaseNotesForm($"Eclipse Supervisor {versionInfo.Version} Release Notes", versionInfo.ReleaseNotes);
                form.ShowDialog();
            }
            else
            {
                Helpers.OpenUrl($"{ReleaseNotesBaseUrl}{versionInfo.Version}");
            }
        }
        else
        {
            Helpers.OpenUrl(ProductPageUrl);
        }
    }
}

/// <summary>
/// Interface for Supervisor commands.
/// </summary>
public interface ISupervisorCommands
{
    Task<bool> InstallOrUpdateAsync();
    Task<bool> UninstallAsync();
    Task<bool> StartServiceAsync();
    Task<bool> StopServiceAsync();
    void OpenInstallFolder();
    void OpenLogsFolder();
    string GetReleaseNotesUrl();
    void ShowReleaseNotes();
}
