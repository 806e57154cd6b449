/*
 * Defines the bindable Supervisor state that SupervisorCommands writes from service events and
 * command results, with computed members for button enablement and the install button label.
 */
using System.ComponentModel;

namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// Interface for Supervisor state.
/// </summary>
public interface ISupervisorState : INotifyPropertyChanged
{
    bool IsInstalled { get; set; }
    Version InstalledVersion { get; set; }
    Version AvailableVersion { get; set; }
    bool IsRunning { get; set; }
    bool IsInstalling { get; set; }
    /// <summary>
    /// A double, fed directly from SupervisorService.ProgressUpdated and reset to 0 after each
    /// install or uninstall.
    /// </summary>
    double InstallProgress { get; set; }
    string ProgressMessage { get; set; }
    string StatusMessage { get; set; }
    string ErrorMessage { get; set; }
    string InstallOutput { get; set; }

    // Computed properties
    bool CanInstall { get; }
    bool CanUpdate { get; }
    bool CanUninstall { get; }
    bool ShowUpdateAvailable { get; }
    string InstallButtonText { get; }
}
