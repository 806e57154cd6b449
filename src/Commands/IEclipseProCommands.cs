/*
 * Declares the Eclipse Pro actions: installing the allowed version, updating the Pro agent,
 * starting and stopping services by name, running diagnostics for Pro, RavenDB and the agent, and
 * opening the application, logs, install folder and release notes for a context-menu name.
 */
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Commands;

/// <summary>
/// Interface for Eclipse Pro commands.
/// </summary>
public interface IEclipseProCommands
{
    Task<bool> InstallAllowedVersionAsync();
    Task<bool> UpdateProAgentAsync();
    Task<bool> StartServiceAsync(string serviceName);
    Task<bool> StopServiceAsync(string serviceName);
    void OpenApplication(string contextMenuName);
    void OpenLogs(string contextMenuName);
    void OpenInstallFolder(string contextMenuName);
    string GetReleaseNotesUrl();
    void ShowReleaseNotes();
    Task RunDiagnosticsAsync();
    Task RunRavenDiagnosticsAsync();
    Task RunProAgentDiagnosticsAsync();
}
