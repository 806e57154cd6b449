/*
 * Shows the status of one managed application in a user control: installed and newest versions,
 * whether it is running, an update notice, install progress and errors. The commands object does
 * the work and writes results into the shared state object, whose PropertyChanged events are
 * routed back here to refresh the matching controls. SetDependencies must run before the control
 * loads or InstallLatest is called, because OnLoad, InstallLatest and every handler read _state
 * and _commands, which stay null until then.
 */
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;
using System.ComponentModel;

namespace DRADEREX.Eclipse.Toolbox
{
    public partial class EclipseClassicComponent : UserControl
    {
        private static readonly IToolboxLogger Logger = new Utility.Logger(typeof(EclipseClassicComponent));

        /// <summary>
        /// Both are built together in SetDependencies, and the commands write into this same state
        /// instance, so the UI sees their changes.
        /// </summary>
        private IEclipseClassicState _state;
        private IEclipseClassicCommands _commands;

        /// <summary>
        /// Raised only when an install reports success.
        /// </summary>
        public event Action? OnInstallComplete;

        public EclipseClassicComponent()
        {
            Logger.Info("Initializing Eclipse Classic Component");
            InitializeComponent();
        }

        public void SetDependencies(VersionService versionService, EclipseClassicService service)
        {
            _state = new EclipseClassicState();
            _commands = new EclipseClassicCommands(service, versionService, _state);
            // Subscribing after the commands are built means any state change the commands make
            // from here on reaches the control.
            _state.PropertyChanged += OnStatePropertyChanged;
        }

        private void OnStatePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                // State may change on a worker thread during an install, so the handler re-enters
                // itself on the UI thread; the return keeps controls from being touched off that
                // thread.
                Invoke(new Action(() => OnStatePropertyChanged(sender, e)));
                return;
            }

            // Property names not listed here are ignored. Both version properties share one
            // refresh, as do both install flags.
            switch (e.PropertyName)
            {
                case nameof(IEclipseClassicState.InstallProgress):
                    UpdateProgressBar(_state.InstallProgress);
                    break;
                case nameof(IEclipseClassicState.ProgressMessage):
                    lblProgressBarStatus.Text = _state.ProgressMessage;
                    break;
                case nameof(IEclipseClassicState.ErrorMessage):
                    // A null or empty message leaves the label as it was; InstallLatest clears and
                    // hides it before each run.
                    if (!string.IsNullOrEmpty(_state.ErrorMessage))
                    {
                        lblErrors.Text = _state.ErrorMessage;
                        lblErrors.Visible = true;
                    }
                    break;
                case nameof(IEclipseClassicState.IsRunning):
                    UpdateRunningStatus();
                    break;
                case nameof(IEclipseClassicState.InstalledVersion):
                case nameof(IEclipseClassicState.AvailableVersion):
                    UpdateVersionLabels();
                    break;
                case nameof(IEclipseClassicState.IsInstalling):
                case nameof(IEclipseClassicState.IsInstalled):
                    SetVisibility();
                    break;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            UpdateVersionLabels();
            UpdateRunningStatus();

            // The link handler is attached here, so the commands must already exist when the
            // control loads.
            lnkReleaseNotes.LinkClicked += (sender, f) => _commands.ShowReleaseNotes();

            SetVisibility();

            base.OnLoad(e);
        }

        public async Task InstallLatest()
        {
            // Old errors are cleared first so a previous failure is not shown during a new
            // attempt.
            lblErrors.Visible = false;
            lblErrors.Text = string.Empty;
            pgbInstallProgress.Visible = true;

            var success = await _commands.InstallLatestAsync();
            if (success)
            {
                OnInstallComplete?.Invoke();
            }

            // Runs whether the install succeeded or failed, so progress and the update notice are
            // hidden in both cases.
            lblUpdateAvailable.Visible = false;
            lblProgressBarStatus.Visible = false;
            pgbInstallProgress.Visible = false;
        }

        private void SetVisibility()
        {
            Logger.Info("Setting visibility for Eclipse Classic Component");
            Logger.Debug($"IsInstalled: {_state.IsInstalled}");
            Logger.Debug($"InstalledVersion: {_state.InstalledVersion}");
            Logger.Debug($"AvailableVersion: {_state.AvailableVersion}");

            lblUpdateAvailable.Visible = _state.ShowUpdateAvailable;

            // Matching versions override ShowUpdateAvailable: installed 1.2 with available 1.2
            // hides both the newest version and the update notice.
            if (_state.IsInstalled && _state.InstalledVersion == _state.AvailableVersion)
            {
                lblNewestVersion.Visible = false;
                lblUpdateAvailable.Visible = false;
            }

            lnkReleaseNotes.Text = _state.ReleaseNotesLinkText;
            btnContextMenu.Visible = _state.IsInstalled;
        }

        private void UpdateProgressBar(int progress)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => UpdateProgressBar(progress)));
            }

            // A progress of 0 shows nothing, so the bar appears only once real progress arrives.
            if (progress > 0)
            {
                pgbInstallProgress.Visible = true;
                lblProgressBarStatus.Visible = true;
            }

            // ProgressBar rejects a Value above Maximum, so the maximum grows instead: with
            // Maximum 100, progress 150 raises it to 150.
            if (progress > pgbInstallProgress.Maximum)
            {
                pgbInstallProgress.Maximum = progress;
            }

            pgbInstallProgress.Value = progress;
        }

        private void btnContextMenu_Click(object sender, EventArgs e)
        {
            // The menu is attached to the control itself before being shown at the cursor.
            ContextMenuStrip = mnuMoreMain;

            // Trigger the context menu to show
            ContextMenuStrip.Show(Cursor.Position);
        }

        private void openInstallFolderToolStripMenuItem_Click(object sender, EventArgs e) => _commands.OpenInstallFolder();

        private void openApplicationToolStripMenuItem_Click(object sender, EventArgs e) => _commands.LaunchApplication();

        private void ShowError(string message)
        {
            lblErrors.MaximumSize = new System.Drawing.Size(415, 0); // Set a maximum width for the label
            lblErrors.Text = message;
            lblErrors.Visible = true;
            lblErrors.AutoSize = true;
        }

        private void UpdateRunningStatus()
        {
            if (_state.IsInstalled)
            {
                // Running state is only described when installed; otherwise the label reads Not
                // Installed.
                lblRunning.Text = _state.IsRunning ? "Running" : "Not Running";
            }
            else
            {
                lblRunning.Text = "Not Installed";
            }
            // The colour follows IsRunning alone, so a not-installed application shows red.
            lblRunning.ForeColor = _state.IsRunning ? System.Drawing.Color.Green : System.Drawing.Color.Red;
        }

        private void UpdateVersionLabels()
        {
            SetCurrentVersionLabel(_state.CurrentVersionDisplay);
            SetNewestVersionLabel(_state.AvailableVersionDisplay);
        }

        private void viewLogsToolStripMenuItem_Click(object sender, EventArgs e) => _commands.ViewLogs();

        /// <summary>
        /// Both version labels pass through the same helper before display.
        /// </summary>
        private void SetNewestVersionLabel(string text) =>
            lblNewestVersion.Text = Helpers.RemoveTrailingZeroesFromVersion(text);

        private void SetCurrentVersionLabel(string text) =>
            lblCurrentVersion.Text = Helpers.RemoveTrailingZeroesFromVersion(text);
    }
}
