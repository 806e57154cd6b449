/*
 * Defines the bindable Eclipse Pro state. It tracks Pro Server, Pro Agent and RavenDB separately,
 * each with installed and available versions, a running flag and a Supervisor-managed flag.
 * Generic IsInstalled, InstalledVersion and install-progress members sit alongside them. Read-only
 * computed members expose per-component update eligibility, update notices, an agent version
 * mismatch and whether sub-installers are shown.
 */
using System.ComponentModel;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Models;


/// <summary>
/// Interface for Eclipse Pro state.
/// </summary>
public interface IEclipseProState : INotifyPropertyChanged
{
    bool IsProServerInstalled { get; set; }
    /// <summary>
    /// Versions here are nullable, so null stands for an unknown or absent version.
    /// </summary>
    Version? ProServerInstalledVersion { get; set; }
    Version? ProServerAvailableVersion { get; set; }
    bool IsProServerRunning { get; set; }
    bool IsProAgentInstalled { get; set; }
    Version? ProAgentInstalledVersion { get; set; }
    Version? ProAgentAvailableVersion { get; set; }
    bool IsProAgentRunning { get; set; }
    bool IsRavenDbInstalled { get; set; }
    Version? RavenDbInstalledVersion { get; set; }
    Version? RavenDbAvailableVersion { get; set; }
    bool IsRavenDbRunning { get; set; }
    bool IsServerSupervisorManaged { get; set; }
    bool IsAgentSupervisorManaged { get; set; }
    bool IsRavenDbSupervisorManaged { get; set; }

    bool IsClassicInstalled { get; set; }

    bool IsInstalled { get; set; }
    Version? InstalledVersion { get; set; }
    Version? AvailableVersion { get; set; }
    bool IsInstalling { get; set; }
    int InstallProgress { get; set; }
    string StatusMessage { get; set; }
    /// <summary>
    /// Classifies StatusMessage as Info, Done or Error using Enums.ProgressMessageType;
    /// Uninitialized is its zero value.
    /// </summary>
    Enums.ProgressMessageType StatusMessageType { get; set; }
    bool ShowLoadingOverlay { get; set; }
    string InstallOutput { get; set; }

    // Computed properties
    bool CanInstall { get; }
    bool CanUpdateProServer { get; }
    bool CanUpdateProAgent { get; }
    bool CanUpdateRavenDb { get; }
    bool ShowProServerUpdateAvailable { get; }
    bool ShowProAgentUpdateAvailable { get; }
    bool ShowRavenDbUpdateAvailable { get; }
    bool HasAgentVersionMismatch { get; }
    string ReleaseNotesLinkText { get; }
    bool ShowSubInstallers { get; }
}
