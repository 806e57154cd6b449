/*
 * Holds the Supervisor panel's values and derives its install, update and uninstall buttons. The
 * installed flag and both versions raise every derived property again through one reader array.
 */
namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// State of the Supervisor panel. InstalledVersion is null while the Supervisor is not installed.
/// </summary>
public class SupervisorState : ObservableState, ISupervisorState
{
    private static readonly string[] VersionReaders = [nameof(CanInstall), nameof(CanUpdate), nameof(CanUninstall), nameof(ShowUpdateAvailable), nameof(InstallButtonText)];

    private bool _isInstalled;
    private Version _installedVersion = null!;
    private Version _availableVersion = null!;
    private bool _isRunning;
    private bool _isInstalling;
    private double _installProgress;
    private string _progressMessage = string.Empty;
    private string _statusMessage = string.Empty;
    private string _errorMessage = string.Empty;
    private string _installOutput = string.Empty;

    public bool IsInstalled { get => _isInstalled; set => Set(ref _isInstalled, value, VersionReaders); }
    public Version InstalledVersion { get => _installedVersion; set => Set(ref _installedVersion, value, VersionReaders); }
    public Version AvailableVersion { get => _availableVersion; set => Set(ref _availableVersion, value, VersionReaders); }
    public bool IsRunning { get => _isRunning; set => Set(ref _isRunning, value); }
    /// <summary>
    /// Installing raises only CanUninstall, the one derived value that reads it.
    /// </summary>
    public bool IsInstalling { get => _isInstalling; set => Set(ref _isInstalling, value, [nameof(CanUninstall)]); }
    public double InstallProgress { get => _installProgress; set => Set(ref _installProgress, value); }
    public string ProgressMessage { get => _progressMessage; set => Set(ref _progressMessage, value); }
    public string StatusMessage { get => _statusMessage; set => Set(ref _statusMessage, value); }
    public string ErrorMessage { get => _errorMessage; set => Set(ref _errorMessage, value); }
    public string InstallOutput { get => _installOutput; set => Set(ref _installOutput, value); }

    /// <summary>
    /// Needs a known available version, so without one the install stays disabled.
    /// </summary>
    public bool CanInstall => !IsInstalled && AvailableVersion != null;
    /// <summary>
    /// Example: installed 1.2.0 and available 1.3.0 give true; either version unknown gives false.
    /// IsInstalling is not checked here or in CanInstall.
    /// </summary>
    public bool CanUpdate => IsInstalled && IsNewer(AvailableVersion, InstalledVersion);
    public bool CanUninstall => IsInstalled && !IsInstalling;
    public bool ShowUpdateAvailable => CanUpdate;
    /// <summary>
    /// Reads "Update" whenever the Supervisor is installed, even when CanUpdate is false.
    /// </summary>
    public string InstallButtonText => IsInstalled ? "Update" : "Install";
}
