/*
 * Connects the Eclipse Classic service to the panel state. The constructor subscribes to the
 * service's progress, running and install events, then copies the service's current values into
 * the state, so the state is filled before any event fires. Each action calls the service and,
 * after an install, refreshes the state from the service and the portal's version list. An
 * exception becomes ErrorMessage text plus a log entry.
 */
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Commands;

/// <summary>
/// Binds EclipseClassicService events and actions to IEclipseClassicState. Each action records a
/// failure in ErrorMessage instead of throwing.
/// </summary>
public class EclipseClassicCommands : IEclipseClassicCommands
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(EclipseClassicCommands));
    private const string ProductPageUrl = "https://www.vendor.example/product/eclipse-classic/";

    private readonly EclipseClassicService _service;
    private readonly VersionService _versionService;
    private readonly IEclipseClassicState _state;

    public EclipseClassicCommands(EclipseClassicService service, VersionService versionService, IEclipseClassicState state)
    {
        _service = service;
        _versionService = versionService;
        _state = state;

        // Each handler writes straight into the state, whose setters raise PropertyChanged only
        // when the value differs.
        _service.OnProgressUpdate += progress => _state.InstallProgress = progress;
        _service.OnProgressMessageUpdated += message => _state.ProgressMessage = message;
        _service.OnClassicRunningStatusChanged += running => _state.IsRunning = running;
        _service.OnInstallStatusChanged += installed => _state.IsInstalled = installed;

        // Seeds the state after subscribing, so values the events would report only on change are
        // there from the start.
        UpdateStateFromServices();
    }

    private void UpdateStateFromServices()
    {
        _state.IsInstalled = _service.IsInstalled;
        _state.InstalledVersion = _service.InstalledVersion;
        // Null when the portal's version list or its Classic entry is missing; the state then
        // shows no available version and offers no update.
        _state.AvailableVersion = _versionService.EclipseClassicVersion?.Version!;
        // A new reader on each refresh, so the supervisor flag is read again every time, including
        // after an install.
        _state.IsClassicSupervisorManaged = new WorkloadConfigReader().IsClassicSupervisorManaged();
    }

    public async Task<bool> InstallLatestAsync()
    {
        // Cleared first so an error from an earlier action does not stay on screen after this one.
        _state.ErrorMessage = string.Empty;
        if (_state.IsClassicSupervisorManaged)
        {
            Logger.Info("Eclipse Classic is managed by the supervisor — skipping install");
            _state.ErrorMessage = "Eclipse Classic updates are managed by the Eclipse Supervisor.";
            // Returns true although nothing was installed; the explanation goes in ErrorMessage.
            return true;
        }

        try
        {
            // Set before the work starts so CanInstall and CanUpdate turn false and a second
            // install cannot be started from the buttons.
            _state.IsInstalling = true;
            // Runs off the UI thread: shutting Classic down, the backup and the extraction block.
            await Task.Run(_service.BeginInstallAsync);
            // Reads again the installed version, the available version and the supervisor flag,
            // which the install may have changed.
            UpdateStateFromServices();
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to install Eclipse Classic");
            // Uses the text Helpers.CombineAllExceptionMessages builds from the exception, while
            // the other actions show only ex.Message.
            _state.ErrorMessage = Helpers.CombineAllExceptionMessages(ex);
            return false;
        }
        finally
        {
            // Runs on success and on failure, so the install buttons come back either way.
            _state.IsInstalling = false;
        }
    }

    public void OpenInstallFolder()
    {
        try
        {
            FileSystem.OpenFolder(_service.InstallLocation);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to open install folder");
            _state.ErrorMessage = ex.Message;
        }
    }

    public void LaunchApplication()
    {
        try
        {
            _service.LaunchApplication();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to launch Eclipse Classic");
            _state.ErrorMessage = ex.Message;
        }
    }

    public void ViewLogs()
    {
        try
        {
            // Logs are looked for in a "logs" folder directly under the install location.
            var logsFolder = Path.Combine(_service.InstallLocation, "logs");
            if (Directory.Exists(logsFolder))
            {
                FileSystem.OpenFolder(logsFolder);
            }
            else
            {
                // A missing folder is reported as a message, not an exception, so nothing is
                // logged.
                _state.ErrorMessage = "Log folder not found";
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to open logs");
            _state.ErrorMessage = ex.Message;
        }
    }

    public string GetReleaseNotesUrl()
    {
        // Example: Classic installed and the portal list loaded gives the portal's
        // ReleaseNotesUrl, even when that string is empty; not installed, or no list, gives the
        // product page.
        if (_state.IsInstalled && _versionService.EclipseClassicVersion != null)
        {
            return _versionService.EclipseClassicVersion.ReleaseNotesUrl;
        }
        return ProductPageUrl;
    }

    /// <summary>
    /// Notes shipped with the version info open in a dialog; without them the web page opens.
    /// </summary>
    public void ShowReleaseNotes()
    {
        var versionInfo = _versionService.EclipseClassicVersion;
        // Past this check versionInfo is non-null, since a null versionInfo makes ReleaseNotes
        // null and the condition false; the ! below relies on that.
        if (_state.IsInstalled && !string.IsNullOrEmpty(versionInfo?.ReleaseNotes))
        {
            using var form = new ReleaseNotesForm($"Eclipse Classic {versionInfo!.Version} Release Notes", versionInfo.ReleaseNotes!);
            // Modal: blocks until the dialog closes, after which the using disposes it.
            form.ShowDialog();
        }
        else
        {
            // Makes the same choice as GetReleaseNotesUrl, so without shipped notes the browser
            // opens either the portal's notes address or the product page.
            Helpers.OpenUrl(GetReleaseNotesUrl());
        }
    }
}
