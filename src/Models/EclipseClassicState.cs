/*
 * Holds the Eclipse Classic panel's values and derives the button and label state from them. Each
 * setter, through ObservableState.Set, raises its own name and then the computed properties in one
 * of the reader arrays, so a bound control refreshes whenever an input it depends on changes.
 */
namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// State of the Eclipse Classic panel. A null InstalledVersion stands for "not installed".
/// </summary>
public class EclipseClassicState : ObservableState, IEclipseClassicState
{
    /// <summary>
    /// Lists every computed property that reads IsInstalled; a computed property left out of the
    /// matching array would not be re-read by bindings after its input changes.
    /// </summary>
    private static readonly string[] InstalledReaders = [nameof(CanInstall), nameof(CanUpdate), nameof(ShowUpdateAvailable), nameof(ReleaseNotesLinkText), nameof(CurrentVersionDisplay)];
    private static readonly string[] InstalledVersionReaders = [nameof(CanUpdate), nameof(ShowUpdateAvailable), nameof(CurrentVersionDisplay)];
    private static readonly string[] AvailableReaders = [nameof(CanUpdate), nameof(ShowUpdateAvailable), nameof(AvailableVersionDisplay)];
    /// <summary>
    /// Shared by IsInstalling and IsClassicSupervisorManaged, the two conditions that block both
    /// install and update.
    /// </summary>
    private static readonly string[] BlockingReaders = [nameof(CanInstall), nameof(CanUpdate)];

    private bool _isInstalled;
    private Version _installedVersion = null!;
    private Version _availableVersion = null!;
    private bool _isRunning;
    private bool _isInstalling;
    private int _installProgress;
    private string _progressMessage = string.Empty;
    private string _errorMessage = string.Empty;
    private string _installOutput = string.Empty;
    private bool _isClassicSupervisorManaged;

    public bool IsInstalled { get => _isInstalled; set => Set(ref _isInstalled, value, InstalledReaders); }
    public Version InstalledVersion { get => _installedVersion; set => Set(ref _installedVersion, value, InstalledVersionReaders); }
    public Version AvailableVersion { get => _availableVersion; set => Set(ref _availableVersion, value, AvailableReaders); }
    public bool IsRunning { get => _isRunning; set => Set(ref _isRunning, value); }
    public bool IsInstalling { get => _isInstalling; set => Set(ref _isInstalling, value, BlockingReaders); }
    public int InstallProgress { get => _installProgress; set => Set(ref _installProgress, value); }
    public string ProgressMessage { get => _progressMessage; set => Set(ref _progressMessage, value); }
    public string ErrorMessage { get => _errorMessage; set => Set(ref _errorMessage, value); }
    public string InstallOutput { get => _installOutput; set => Set(ref _installOutput, value); }
    public bool IsClassicSupervisorManaged { get => _isClassicSupervisorManaged; set => Set(ref _isClassicSupervisorManaged, value, BlockingReaders); }

    public bool CanInstall => !IsInstalled && !IsInstalling && !IsClassicSupervisorManaged;
    /// <summary>
    /// Example: installed 2.3.0 and available 2.4.1 make ShowUpdateAvailable true, and CanUpdate is
    /// then true unless an install runs or the supervisor manages Classic. An unknown version on
    /// either side gives false.
    /// </summary>
    public bool CanUpdate => ShowUpdateAvailable && !IsInstalling && !IsClassicSupervisorManaged;
    public bool ShowUpdateAvailable => IsInstalled && IsNewer(AvailableVersion, InstalledVersion);
    public string ReleaseNotesLinkText => IsInstalled ? "Release Notes" : "Learn More";
    /// <summary>
    /// Empty while not installed, even if an InstalledVersion is still set.
    /// </summary>
    public string CurrentVersionDisplay => IsInstalled ? InstalledVersion?.ToString() ?? string.Empty : string.Empty;
    public string AvailableVersionDisplay => AvailableVersion?.ToString() ?? string.Empty;
}
