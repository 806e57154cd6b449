/*
 * Defines the state that MainWindowCommands fills and reads: installed and available versions for
 * each component, the Supervisor-managed flag for Classic, the error and portal display messages,
 * and the IsUpdating flag.
 */
using System.ComponentModel;

namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// Interface for main window state.
/// </summary>
public interface IMainWindowState : INotifyPropertyChanged
{
    bool IsClassicInstalled { get; set; }
    Version? ClassicInstalledVersion { get; set; }
    Version? ClassicAvailableVersion { get; set; }
    bool IsClassicSupervisorManaged { get; set; }
    bool IsProInstalled { get; set; }
    Version? ProInstalledVersion { get; set; }
    Version? ProAgentInstalledVersion { get; set; }
    Version? ProAvailableVersion { get; set; }
    Version? ProAgentAvailableVersion { get; set; }
    bool IsRavenInstalled { get; set; }
    Version? RavenInstalledVersion { get; set; }
    Version? RavenAvailableVersion { get; set; }
    bool IsSupervisorInstalled { get; set; }
    Version? SupervisorInstalledVersion { get; set; }
    Version? SupervisorAvailableVersion { get; set; }
    string ErrorMessage { get; set; }
    string? DisplayMessage { get; set; }
    bool IsUpdating { get; set; }

    // Computed properties
    bool ClassicHasUpdate { get; }
    bool ProHasUpdate { get; }
    bool RavenHasUpdate { get; }
    bool SupervisorHasUpdate { get; }
    bool ShowUpdateButton { get; }
    string UpdateButtonText { get; }

    /// <summary>
    /// These two are settable, unlike the computed members above.
    /// </summary>
    bool ShowAvailableSection { get; set; }
    bool ShowInstalledSection { get; set; }
}
