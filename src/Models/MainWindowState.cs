/*
 * Holds the installed and available versions of Classic, the Pro server and agent, RavenDB and the
 * Supervisor for the main window. For each product it derives whether an update is pending, and
 * from those whether the single Update button shows. Every version and install setter raises its
 * product's HasUpdate and ShowUpdateButton again, and IsUpdating raises the button's visibility
 * and text.
 */
namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// State of the main window. A missing Classic or Supervisor counts as an update, since the
/// Update button installs them; Pro and RavenDB are only upgraded, never first installed, there.
/// </summary>
public class MainWindowState : ObservableState, IMainWindowState
{
    /// <summary>
    /// ShowUpdateButton is in every product array because it ORs all four HasUpdate values.
    /// </summary>
    private static readonly string[] ClassicReaders = [nameof(ClassicHasUpdate), nameof(ShowUpdateButton)];
    private static readonly string[] ProReaders = [nameof(ProHasUpdate), nameof(ShowUpdateButton)];
    private static readonly string[] RavenReaders = [nameof(RavenHasUpdate), nameof(ShowUpdateButton)];
    private static readonly string[] SupervisorReaders = [nameof(SupervisorHasUpdate), nameof(ShowUpdateButton)];
    /// <summary>
    /// IsUpdating feeds only the button and does not affect any HasUpdate value.
    /// </summary>
    private static readonly string[] UpdatingReaders = [nameof(ShowUpdateButton), nameof(UpdateButtonText)];

    private bool _isClassicInstalled;
    private Version? _classicInstalledVersion;
    private Version? _classicAvailableVersion;
    private bool _isClassicSupervisorManaged;
    private bool _isProInstalled;
    private Version? _proInstalledVersion;
    private Version? _proAgentInstalledVersion;
    private Version? _proAvailableVersion;
    private Version? _proAgentAvailableVersion;
    private bool _isRavenInstalled;
    private Version? _ravenInstalledVersion;
    private Version? _ravenAvailableVersion;
    private bool _isSupervisorInstalled;
    private Version? _supervisorInstalledVersion;
    private Version? _supervisorAvailableVersion;
    private string _errorMessage = string.Empty;
    private string? _displayMessage;
    private bool _isUpdating;
    private bool _showAvailableSection;
    private bool _showInstalledSection;

    public bool IsClassicInstalled { get => _isClassicInstalled; set => Set(ref _isClassicInstalled, value, ClassicReaders); }
    public Version? ClassicInstalledVersion { get => _classicInstalledVersion; set => Set(ref _classicInstalledVersion, value, ClassicReaders); }
    public Version? ClassicAvailableVersion { get => _classicAvailableVersion; set => Set(ref _classicAvailableVersion, value, ClassicReaders); }
    /// <summary>
    /// Raises only its own name; no computed property here reads it, so ClassicHasUpdate still
    /// counts a supervisor-managed Classic.
    /// </summary>
    public bool IsClassicSupervisorManaged { get => _isClassicSupervisorManaged; set => Set(ref _isClassicSupervisorManaged, value); }
    public bool IsProInstalled { get => _isProInstalled; set => Set(ref _isProInstalled, value, ProReaders); }
    public Version? ProInstalledVersion { get => _proInstalledVersion; set => Set(ref _proInstalledVersion, value, ProReaders); }
    public Version? ProAgentInstalledVersion { get => _proAgentInstalledVersion; set => Set(ref _proAgentInstalledVersion, value, ProReaders); }
    public Version? ProAvailableVersion { get => _proAvailableVersion; set => Set(ref _proAvailableVersion, value, ProReaders); }
    public Version? ProAgentAvailableVersion { get => _proAgentAvailableVersion; set => Set(ref _proAgentAvailableVersion, value, ProReaders); }
    public bool IsRavenInstalled { get => _isRavenInstalled; set => Set(ref _isRavenInstalled, value, RavenReaders); }
    public Version? RavenInstalledVersion { get => _ravenInstalledVersion; set => Set(ref _ravenInstalledVersion, value, RavenReaders); }
    public Version? RavenAvailableVersion { get => _ravenAvailableVersion; set => Set(ref _ravenAvailableVersion, value, RavenReaders); }
    public bool IsSupervisorInstalled { get => _isSupervisorInstalled; set => Set(ref _isSupervisorInstalled, value, SupervisorReaders); }
    public Version? SupervisorInstalledVersion { get => _supervisorInstalledVersion; set => Set(ref _supervisorInstalledVersion, value, SupervisorReaders); }
    public Version? SupervisorAvailableVersion { get => _supervisorAvailableVersion; set => Set(ref _supervisorAvailableVersion, value, SupervisorReaders); }
    public string ErrorMessage { get => _errorMessage; set => Set(ref _errorMessage, value); }
    public string? DisplayMessage { get => _displayMessage; set => Set(ref _displayMessage, value); }
    public bool IsUpdating { get => _isUpdating; set => Set(ref _isUpdating, value, UpdatingReaders); }
    /// <summary>
    /// No computed property reads these two flags; their value comes from whoever sets them.
    /// </summary>
    public bool ShowAvailableSection { get => _showAvailableSection; set => Set(ref _showAvailableSection, value); }
    public bool ShowInstalledSection { get => _showInstalledSection; set => Set(ref _showInstalledSection, value); }

    /// <summary>
    /// Example: Classic absent with available 3.0 gives true, and installed 3.0 with available 3.1
    /// gives true. Installed with an unknown installed version gives false, as does any case with
    /// no available version.
    /// </summary>
    public bool ClassicHasUpdate => ClassicAvailableVersion != null && (!IsClassicInstalled || IsNewer(ClassicAvailableVersion, ClassicInstalledVersion));
    /// <summary>
    /// Either part being behind counts: server 6.0 with available 6.0, but agent 5.9 with available
    /// 6.0, gives true. The versions only matter while IsProInstalled is true.
    /// </summary>
    public bool ProHasUpdate => IsProInstalled && (IsNewer(ProAvailableVersion, ProInstalledVersion) || IsNewer(ProAgentAvailableVersion, ProAgentInstalledVersion));
    /// <summary>
    /// A missing RavenDB never counts, however new the available version.
    /// </summary>
    public bool RavenHasUpdate => IsRavenInstalled && IsNewer(RavenAvailableVersion, RavenInstalledVersion);
    /// <summary>
    /// Same rule as Classic: a missing Supervisor with a known available version counts as pending.
    /// </summary>
    public bool SupervisorHasUpdate => SupervisorAvailableVersion != null && (!IsSupervisorInstalled || IsNewer(SupervisorAvailableVersion, SupervisorInstalledVersion));
    /// <summary>
    /// IsUpdating keeps the button visible through a run, even if the HasUpdate values turn false
    /// as products finish.
    /// </summary>
    public bool ShowUpdateButton => IsUpdating || ClassicHasUpdate || ProHasUpdate || RavenHasUpdate || SupervisorHasUpdate;
    public string UpdateButtonText => IsUpdating ? "Updating..." : "Update";
}
