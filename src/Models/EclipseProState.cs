/*
 * Holds the Eclipse Pro panel's values for three parts, the Pro server, the Pro agent and RavenDB.
 * Each part has an installed flag, installed and available versions, a running flag and a
 * supervisor flag. From these the state derives which installers and update buttons show. Setters
 * go through ObservableState.Set with reader arrays naming the computed properties to raise again.
 * The generic IsInstalled, InstalledVersion and AvailableVersion have no fields of their own and
 * forward to the server properties.
 */
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;

namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// State of the Eclipse Pro panel. The generic IsInstalled, InstalledVersion and AvailableVersion
/// mirror the Pro server.
/// </summary>
public class EclipseProState : ObservableState, IEclipseProState
{
    /// <summary>
    /// Server values feed the most computed properties, including the agent mismatch check, which
    /// compares the agent with the installed server version.
    /// </summary>
    private static readonly string[] ServerReaders = [nameof(CanInstall), nameof(CanUpdateProServer), nameof(ShowProServerUpdateAvailable), nameof(HasAgentVersionMismatch), nameof(CanUpdateProAgent), nameof(ReleaseNotesLinkText), nameof(ShowSubInstallers)];
    private static readonly string[] AgentReaders = [nameof(CanUpdateProAgent), nameof(ShowProAgentUpdateAvailable), nameof(HasAgentVersionMismatch)];
    private static readonly string[] RavenReaders = [nameof(CanUpdateRavenDb), nameof(ShowRavenDbUpdateAvailable)];
    /// <summary>
    /// Raised by IsInstalling; no update check reads IsInstalling, so update buttons keep their
    /// state during an install.
    /// </summary>
    private static readonly string[] InstallingReaders = [nameof(CanInstall), nameof(ShowSubInstallers)];

    private bool _isProServerInstalled;
    private Version? _proServerInstalledVersion;
    private Version? _proServerAvailableVersion;
    private bool _isProServerRunning;
    private bool _isProAgentInstalled;
    private Version? _proAgentInstalledVersion;
    private Version? _proAgentAvailableVersion;
    private bool _isProAgentRunning;
    private bool _isRavenDbInstalled;
    private Version? _ravenDbInstalledVersion;
    private Version? _ravenDbAvailableVersion;
    private bool _isRavenDbRunning;
    private bool _isServerSupervisorManaged;
    private bool _isAgentSupervisorManaged;
    private bool _isRavenDbSupervisorManaged;
    private bool _isClassicInstalled;
    private bool _isInstalling;
    private int _installProgress;
    private string _statusMessage = string.Empty;
    private ProgressMessageType _statusMessageType;
    /// <summary>
    /// Starts true, so the loading overlay is requested from the start until something sets it
    /// false.
    /// </summary>
    private bool _showLoadingOverlay = true;
    private string _installOutput = string.Empty;

    /// <summary>
    /// Also raises IsInstalled, because that alias reads this field and raises no notice of its
    /// own.
    /// </summary>
    public bool IsProServerInstalled { get => _isProServerInstalled; set => Set(ref _isProServerInstalled, value, [nameof(IsInstalled), .. ServerReaders]); }
    public Version? ProServerInstalledVersion { get => _proServerInstalledVersion; set => Set(ref _proServerInstalledVersion, value, [nameof(InstalledVersion), .. ServerReaders]); }
    public Version? ProServerAvailableVersion { get => _proServerAvailableVersion; set => Set(ref _proServerAvailableVersion, value, [nameof(AvailableVersion), .. ServerReaders]); }
    public bool IsProServerRunning { get => _isProServerRunning; set => Set(ref _isProServerRunning, value); }
    public bool IsProAgentInstalled { get => _isProAgentInstalled; set => Set(ref _isProAgentInstalled, value, AgentReaders); }
    public Version? ProAgentInstalledVersion { get => _proAgentInstalledVersion; set => Set(ref _proAgentInstalledVersion, value, AgentReaders); }
    public Version? ProAgentAvailableVersion { get => _proAgentAvailableVersion; set => Set(ref _proAgentAvailableVersion, value, AgentReaders); }
    public bool IsProAgentRunning { get => _isProAgentRunning; set => Set(ref _isProAgentRunning, value); }
    public bool IsRavenDbInstalled { get => _isRavenDbInstalled; set => Set(ref _isRavenDbInstalled, value, RavenReaders); }
    public Version? RavenDbInstalledVersion { get => _ravenDbInstalledVersion; set => Set(ref _ravenDbInstalledVersion, value, RavenReaders); }
    public Version? RavenDbAvailableVersion { get => _ravenDbAvailableVersion; set => Set(ref _ravenDbAvailableVersion, value, RavenReaders); }
    public bool IsRavenDbRunning { get => _isRavenDbRunning; set => Set(ref _isRavenDbRunning, value); }
    /// <summary>
    /// Each supervisor flag disables only its own part's update button.
    /// </summary>
    public bool IsServerSupervisorManaged { get => _isServerSupervisorManaged; set => Set(ref _isServerSupervisorManaged, value, [nameof(CanUpdateProServer)]); }
    public bool IsAgentSupervisorManaged { get => _isAgentSupervisorManaged; set => Set(ref _isAgentSupervisorManaged, value, [nameof(CanUpdateProAgent)]); }
    public bool IsRavenDbSupervisorManaged { get => _isRavenDbSupervisorManaged; set => Set(ref _isRavenDbSupervisorManaged, value, [nameof(CanUpdateRavenDb)]); }
    /// <summary>
    /// Classic being installed is the first condition of CanInstall.
    /// </summary>
    public bool IsClassicInstalled { get => _isClassicInstalled; set => Set(ref _isClassicInstalled, value, [nameof(CanInstall)]); }
    /// <summary>
    /// Setting the alias runs the server setter, which raises both names, so a binding to either
    /// one is refreshed.
    /// </summary>
    public bool IsInstalled { get => IsProServerInstalled; set => IsProServerInstalled = value; }
    public Version? InstalledVersion { get => ProServerInstalledVersion; set => ProServerInstalledVersion = value; }
    public Version? AvailableVersion { get => ProServerAvailableVersion; set => ProServerAvailableVersion = value; }
    public bool IsInstalling { get => _isInstalling; set => Set(ref _isInstalling, value, InstallingReaders); }
    public int InstallProgress { get => _installProgress; set => Set(ref _installProgress, value); }
    public string StatusMessage { get => _statusMessage; set => Set(ref _statusMessage, value); }
    public ProgressMessageType StatusMessageType { get => _statusMessageType; set => Set(ref _statusMessageType, value); }
    public bool ShowLoadingOverlay { get => _showLoadingOverlay; set => Set(ref _showLoadingOverlay, value); }
    public string InstallOutput { get => _installOutput; set => Set(ref _installOutput, value); }

    /// <summary>
    /// A first install needs Classic, whose serial number the portal approves.
    /// </summary>
    public bool CanInstall => IsClassicInstalled && !IsProServerInstalled && !IsInstalling;
    public bool CanUpdateProServer => ShowProServerUpdateAvailable && !IsServerSupervisorManaged;
    /// <summary>
    /// Example: server 5.2.0, agent 5.1.0 and agent available 5.1.0 show no newer agent, yet the
    /// mismatch makes this true so the agent can be moved to 5.2.0. A supervisor-managed agent
    /// stays false.
    /// </summary>
    public bool CanUpdateProAgent => IsProAgentInstalled && !IsAgentSupervisorManaged && (ShowProAgentUpdateAvailable || HasAgentVersionMismatch);
    public bool CanUpdateRavenDb => ShowRavenDbUpdateAvailable && !IsRavenDbSupervisorManaged;
    public bool ShowProServerUpdateAvailable => IsProServerInstalled && IsNewer(ProServerAvailableVersion, ProServerInstalledVersion);
    public bool ShowProAgentUpdateAvailable => IsProAgentInstalled && IsNewer(ProAgentAvailableVersion, ProAgentInstalledVersion);
    /// <summary>
    /// RavenDB updates are offered only for an installed RavenDB; an unknown version on either side
    /// gives false.
    /// </summary>
    public bool ShowRavenDbUpdateAvailable => IsRavenDbInstalled && IsNewer(RavenDbAvailableVersion, RavenDbInstalledVersion);
    /// <summary>
    /// Compares the installed agent with the installed server; UpdateProAgentAsync then moves the
    /// agent to the server's version.
    /// </summary>
    public bool HasAgentVersionMismatch => ProServerInstalledVersion != null && ProAgentInstalledVersion != null && ProServerInstalledVersion != ProAgentInstalledVersion;
    public string ReleaseNotesLinkText => IsProServerInstalled ? "Release Notes" : "Learn More";
    /// <summary>
    /// True during an install even before the server exists, so the sub-installers appear as soon
    /// as the first install starts.
    /// </summary>
    public bool ShowSubInstallers => IsProServerInstalled || IsInstalling;
}
