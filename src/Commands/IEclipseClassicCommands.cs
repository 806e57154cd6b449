/*
 * Declares the Eclipse Classic actions: installing the latest version, launching it, opening its
 * install folder and logs, and reaching its release notes.
 */
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Commands;

/// <summary>
/// Interface for Eclipse Classic commands.
/// </summary>
public interface IEclipseClassicCommands
{
    Task<bool> InstallLatestAsync();
    void OpenInstallFolder();
    void LaunchApplication();
    void ViewLogs();
    string GetReleaseNotesUrl();
    void ShowReleaseNotes();
}
