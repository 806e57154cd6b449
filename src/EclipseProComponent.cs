/*
 * Shows the install state, version and running status of the Eclipse Pro server, the Eclipse Pro
 * agent and RavenDB, and passes user actions on to a command object. SetDependencies must run
 * before Initialize or any handler, because it creates the shared state and the commands that read
 * and write it. Commands change the state, and the state's PropertyChanged events drive every UI
 * refresh through OnStatePropertyChanged. The three "..." buttons share one context menu, and the
 * button that opened it tells the menu handlers which service to act on.
 */
using System.ComponentModel;
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;

namespace DRADEREX.Eclipse.Toolbox;

public partial class EclipseProComponent : UserControl
{
    /// <summary>
    /// One logger is shared by every instance of the control.
    /// </summary>
    private static readonly IToolboxLogger Logger = new Logger(typeof(EclipseProComponent));
    private IEclipseProState _state;
    private IEclipseProCommands _commands;
    /// <summary>
    /// Set when a "..." button opens the menu; the menu item handlers use its Name to pick the
    /// target, so it stays null until a menu has been opened.
    /// </summary>
    private Button _currentContextMenu;

    public EclipseProComponent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each call creates a fresh state and gives that same state to the commands, so both objects
    /// see the same values.
    /// </summary>
    public void SetDependencies(VersionService versionService, 
        EclipseProService eclipseProService, 
        RavenDbService ravenDbService, 
        EclipseClassicService eclipseClassicService)
    {
        _state = new EclipseProState();
        _commands = new EclipseProCommands(eclipseProService, ravenDbService, eclipseClassicService, versionService, _state);
        _state.PropertyChanged += OnStatePropertyChanged;
    }

    /// <summary>
    /// Called when the state is changed, this method will update the UI accordingly
    /// THIS MUST BE UPDATED WHENEVER WE ADD A NEW PROPERY TO THE STATE
    /// </summary>
    private void OnStatePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // State changes may be raised off the UI thread, for example during an async install; the
        // handler re-enters itself on the UI thread, and the return stops the switch from running
        // twice.
        if (InvokeRequired)
        {
            Invoke(() => OnStatePropertyChanged(sender, e));
            return;
        }

        // nameof(_state.X) yields just "X", so each case matches the property name the state
        // raises; any other name is ignored.
        switch (e.PropertyName)
        {
            case nameof(_state.InstallProgress):
                UpdateProgressBar(_state.InstallProgress);
                break;
            case nameof(_state.StatusMessage):
                SetStatusMessage(_state.StatusMessage);
                break;
            case nameof(_state.StatusMessageType):
                SetStatusMessageType(_state.StatusMessageType);
                break;
            case nameof(_state.IsProServerRunning):
                SetEclipseRunningStatus(lblEclipseProServerRunning, _state.IsProServerRunning);
                break;
            case nameof(_state.IsProAgentRunning):
                SetEclipseRunningStatus(lblEclipseProAgentRunning, _state.IsProAgentRunning);
                break;
            case nameof(_state.IsRavenDbRunning):
                SetRavenDbRunningStatus(_state.IsRavenDbRunning);
                break;
            // Any version change redraws all the version labels and the release notes link
            // together.
            case nameof(_state.ProServerInstalledVersion):
            case nameof(_state.ProServerAvailableVersion):
            case nameof(_state.ProAgentInstalledVersion):
            case nameof(_state.RavenDbInstalledVersion):
            case nameof(_state.RavenDbAvailableVersion):
                SetVersions();
                break;
            // Listeners are told whether the server is installed, even when the change was to
            // RavenDB or to the installing flag.
            case nameof(_state.IsRavenDbInstalled):
            case nameof(_state.IsProServerInstalled):
            case nameof(_state.IsInstalling):
                SetVisibility();
                OnInstallStatusChanged?.Invoke(_state.IsProServerInstalled);
                break;
            case nameof(_state.ShowLoadingOverlay):
                lblCheckingStatus.Visible = _state.ShowLoadingOverlay;
                break;
        }
    }

    public event Action<bool>? OnInstallStatusChanged;
    public event Action OnInstallButtonClicked;
    
    /// <summary>
    /// This either shows the install button or the install sub-installers depending on the system state..
    /// THIS MUST BE UPDATED WHENEVER WE ADD A NEW STATUS TO THE STATE
    /// </summary>
    public async Task Initialize()
    {
        // An empty message also collapses the status label to zero height.
        SetStatusMessage(string.Empty);
        lnkReleaseNotes.LinkClicked += ShowReleaseNotes;
        SetVersions();
        SetVisibility();
    }

    /// <summary>
    /// Shows every group before the install so progress is visible while it runs. After the await
    /// the sub-installers stay visible only on success, and the context buttons come back either
    /// way.
    /// </summary>
    public async Task InstallAllowedVersion()
    {
        btnInstall.Visible = false;
        grpAgent.Visible = true;
        grpServer.Visible = true;
        grpRaven.Visible = true;
        flpSubInstallers.Visible = true;
        lnkReleaseNotes.Text = "Release Notes";
        var success = await _commands.InstallAllowedVersionAsync();
        pgbInstallProgress.Visible = false;
        
        flpSubInstallers.Visible = success;
        btnServerContext.Visible = true;
        btnAgentContext.Visible = true;
        btnRavenContext.Visible = true;
        if (success)
        {
            lblUpdateAvailable.Visible = false;
            lblRavenUpdateAvailable.Visible = false;
        }
    }

    public void HideLoadingOverlay()
    {
        _state.ShowLoadingOverlay = false;
    }

    /// <summary>
    /// A null version shows as an empty label rather than a placeholder.
    /// </summary>
    private void SetVersions()
    {
        lblCurrentVersion.Text = _state.ProServerInstalledVersion?.ToString().RemoveTrailingZeroesFromVersion() ?? string.Empty;
        lblNewestVersion.Text = _state.ProServerAvailableVersion?.ToString().RemoveTrailingZeroesFromVersion() ?? string.Empty;
        lblProAgentVersion.Text = _state.ProAgentInstalledVersion?.ToString().RemoveTrailingZeroesFromVersion() ?? string.Empty;
        lblRavenVersion.Text = _state.RavenDbInstalledVersion?.ToString().RemoveTrailingZeroesFromVersion() ?? string.Empty;
        lblRavenUpdateAvailable.Visible = _state.ShowRavenDbUpdateAvailable;
        // The update text is rewritten only while the label is visible.
        if (lblRavenUpdateAvailable.Visible)
        {
            lblRavenUpdateAvailable.Text = $"Update Available:      {_state.RavenDbAvailableVersion}";
        }

        lnkReleaseNotes.Text = _state.ReleaseNotesLinkText;
    }

    /// <summary>
    /// All visibility here is derived from state flags, so this method can run at any time.
    /// </summary>
    private void SetVisibility()
    {
        lblUpdateAvailable.Visible = _state.ShowProServerUpdateAvailable;
        lblNewestVersion.Visible = _state.ShowProServerUpdateAvailable;
        btnServerContext.Visible = _state.IsProServerInstalled;
        btnAgentContext.Visible = _state.IsProAgentInstalled;
        btnRavenContext.Visible = _state.IsRavenDbInstalled;
        btnInstall.Visible = _state.CanInstall;
        flpSubInstallers.Visible =  _state.ShowSubInstallers;
    }

    private void SetStatusMessageType(ProgressMessageType type)
    {
        lblStatusMessages.ForeColor = type == ProgressMessageType.Error ? Color.Red : Color.Black;
    }

    private void SetStatusMessage(string message)
    {
        lblStatusMessages.Text = message.Trim();
        // A height of 0 lets the flow panel close the gap, and 65 matches the label's MaximumSize
        // height.
        lblStatusMessages.Height = string.IsNullOrEmpty(message) ? 0 : 65;
        lblStatusMessages.Width = flpStatus.Width;
    }

    private void SetRavenDbRunningStatus(bool running)
    {
        lblRavenRunning.Text = running ? "Running" : "Not Running";
        lblRavenRunning.ForeColor = running ? Color.Green : Color.Red;
    }

    private void SetEclipseRunningStatus(Label label, bool running)
    {
        Logger.Debug($"Eclipse running status: {running} for {label.Name}");
        label.Text = running ? "Running" : "Not Running";
        label.ForeColor = running ? Color.Green : Color.Red;
    }

    /// <summary>
    /// A progress of zero or less leaves the bar as it is; larger values are clamped, so 150
    /// against a Maximum of 100 shows 100.
    /// </summary>
    private void UpdateProgressBar(int progress)
    {
        if (progress > 0)
        {
            pgbInstallProgress.Visible = true;
            pgbInstallProgress.Value = Math.Min(progress, pgbInstallProgress.Maximum);
        }
    }

    private void ShowReleaseNotes(object sender, LinkLabelLinkClickedEventArgs e)
    {
        _commands.ShowReleaseNotes();
    }

    /// <summary>
    /// The single menu is reconfigured for the clicked button: the stop/start text follows that
    /// service's running flag, and Open Application is shown only while it runs.
    /// </summary>
    private void OnContextMenu_Click(object sender, EventArgs e)
    {
        if (sender == btnAgentContext)
        {
            stopStartServiceToolStripMenuItem.Text = (_state.IsProAgentRunning ? "Stop" : "Start")+" Service";
            openApplicationToolStripMenuItem.Visible = _state.IsProAgentRunning;
        }

        if (sender == btnServerContext)
        {
            stopStartServiceToolStripMenuItem.Text = (_state.IsProServerRunning ? "Stop" : "Start")+" Service";
            openApplicationToolStripMenuItem.Visible = _state.IsProServerRunning;
        }
        if (sender == btnRavenContext)
        {
            stopStartServiceToolStripMenuItem.Text = (_state.IsRavenDbRunning ? "Stop" : "Start")+" Service";
            openApplicationToolStripMenuItem.Visible = _state.IsRavenDbRunning;
        }
        _currentContextMenu = (Button?)sender;
        // Assigning the menu as the control's ContextMenuStrip before showing it at the cursor
        // position.
        ContextMenuStrip = mnuMoreMain;
        ContextMenuStrip.Show(Cursor.Position);
    }

    private void OnContextMenu_OpenApplication(object sender, EventArgs e)
    {
        _commands.OpenApplication(_currentContextMenu.Name);
    }

    private void OnContextMenu_OpenLogs(object sender, EventArgs e)
    {
        _commands.OpenLogs(_currentContextMenu.Name);
    }

    private void OnContextMenu_OpenInstallFolder(object sender, EventArgs e)
    {
        _commands.OpenInstallFolder(_currentContextMenu.Name);
    }

    /// <summary>
    /// Keeps the right edge fixed while the text grows. For example, a width of 137 and a preferred
    /// width of 160 give a diff of 23, so X moves left by 23 and the width becomes 160.
    /// </summary>
    private void lnkReleaseNotes_TextChanged(object sender, EventArgs e)
    {
        LinkLabel linkLabel = (LinkLabel)sender;

        int diff = linkLabel.PreferredWidth - linkLabel.Width;

        linkLabel.Location = new Point(linkLabel.Location.X - diff, linkLabel.Location.Y);
        linkLabel.Width = linkLabel.PreferredWidth;
    }
    
    private void stopStartServiceToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Maps the opening button to a service name; an unknown button gives an empty name.
        string serviceName = _currentContextMenu.Name switch
        {
            "btnAgentContext" => EclipseProService.ProAgentServiceName,
            "btnServerContext" => EclipseProService.ProServerServiceName,
            "btnRavenContext" => RavenDbService.ServiceName,
            _ => string.Empty
        };

        // Toggles the service: it starts when it is not running and stops otherwise, and an
        // unknown button gives false, which means stop.
        var shouldStart = _currentContextMenu.Name switch
        {
            "btnAgentContext" => !_state.IsProAgentRunning ,
            "btnServerContext" => !_state.IsProServerRunning,
            "btnRavenContext" => !_state.IsRavenDbRunning,
            _ => false
        };
        
        if (shouldStart)
        {
            // The call is not awaited, so the click handler returns at once and any result comes
            // back through the state.
            _commands.StartServiceAsync(serviceName);
        }
        else
        {
            _commands.StopServiceAsync(serviceName);
        }
    }

    private void btnInstall_Click(object sender, EventArgs e)
    {
        // The install itself is left to whoever handles this event.
        OnInstallButtonClicked?.Invoke();
    }
}
