/*
 * Defines the bindable Eclipse Classic state: settable install, version, progress, output and
 * error fields, plus read-only computed members for install and update availability and display
 * text. INotifyPropertyChanged lets views refresh when these values change.
 */
using System.ComponentModel;

namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// Interface for Eclipse Classic state.
/// </summary>
public interface IEclipseClassicState : INotifyPropertyChanged
{
    bool IsInstalled { get; set; }
    Version InstalledVersion { get; set; }
    Version AvailableVersion { get; set; }
    bool IsRunning { get; set; }
    bool IsInstalling { get; set; }
    int InstallProgress { get; set; }
    string ProgressMessage { get; set; }
    string ErrorMessage { get; set; }
    string InstallOutput { get; set; }
    bool IsClassicSupervisorManaged { get; set; }

    // Computed properties
    bool CanInstall { get; }
    bool CanUpdate { get; }
    bool ShowUpdateAvailable { get; }
    string ReleaseNotesLinkText { get; }
    string CurrentVersionDisplay { get; }
    string AvailableVersionDisplay { get; }
}
