/*
 * A WinForms user control that shows a supervisor service's installed and available versions and
 * its running state, and drives install, update, uninstall, start and stop through a commands
 * object. SetDependencies builds one state object, hands it to the commands and subscribes to its
 * PropertyChanged, so it must run before the control loads or any handler fires. The commands
 * change the state, and each change is marshalled to the UI thread and mapped to a label, progress
 * or visibility refresh. The two async operations show progress around the awaited command, and
 * SetVisibility recomputes which parts show from the state.
 */
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRADEREX.Eclipse.Toolbox
{
    public class SupervisorComponent : UserControl
    {
        /// <summary>
        /// Static, so every instance of the control writes through one logger.
        /// </summary>
        private static readonly IToolboxLogger Logger = new Logger(typeof(SupervisorComponent));

        /// <summary>
        /// Null until SetDependencies runs; every UI refresh below reads it.
        /// </summary>
        private ISupervisorState _state;
        private ISupervisorCommands _commands;

        private System.ComponentModel.IContainer components;
        private Label lblErrors;
        private Label lblStatusMessages;
        private Label lblProgressBarStatus;
        private ProgressBar pgbInstallProgress;
        private Button btnInstall;
        private Button btnContextMenu;
        private Label lblUpdateAvailable;
        private LinkLabel lnkReleaseNotes;
        private Label lblRunning;
        private Label lblNewestVersion;
        private Label lblCurrentVersion;
        private Label lblStatusLabel;
        private Label lblNewestVersionLabel;
        private Label lblCurrentVersionLabel;
        private ContextMenuStrip mnuMoreMain;
        private ToolStripMenuItem openInstallFolderToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem startServiceToolStripMenuItem;
        private ToolStripMenuItem stopServiceToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem viewLogsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem uninstallToolStripMenuItem;
        private PictureBox pbLogo;

        /// <summary>
        /// Raised only when an install or update reports success, and before the visibility is
        /// recomputed.
        /// </summary>
        public event Action OnInstallComplete;

        public SupervisorComponent()
        {
            Logger.Info("Initializing Supervisor Component");
            InitializeComponent();
        }

        /// <summary>
        /// Each call replaces both the state and the commands, so the commands always act on the
        /// state this control listens to.
        /// </summary>
        public void SetDependencies(VersionService versionService, SupervisorService service)
        {
            // Create state object
            _state = new SupervisorState();
            // Create commands
            _commands = new SupervisorCommands(service, versionService, _state);

            // Subscribe to state changes
            _state.PropertyChanged += OnStatePropertyChanged;
        }

        /// <summary>
        /// Invoke blocks the raising thread until the UI-thread call finishes, and the re-entered
        /// call then sees InvokeRequired as false. Property names not listed in the switch are
        /// ignored.
        /// </summary>
        private void OnStatePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Marshal to UI thread
            if (InvokeRequired)
            {
                Invoke(new Action(() => OnStatePropertyChanged(sender, e)));
                return;
            }

            // Update UI based on state changes
            switch (e.PropertyName)
            {
                case nameof(ISupervisorState.InstallProgress):
                    UpdateProgressBar();
                    break;
                case nameof(ISupervisorState.ProgressMessage):
                    lblProgressBarStatus.Text = _state.ProgressMessage;
                    break;
                case nameof(ISupervisorState.StatusMessage):
                    SetStatusMessage(_state.StatusMessage);
                    break;
                case nameof(ISupervisorState.ErrorMessage):
                    // An empty or null message does not hide lblErrors; the install and uninstall
                    // methods clear it themselves.
                    if (!string.IsNullOrEmpty(_state.ErrorMessage))
                        ShowError(_state.ErrorMessage);
                    break;
                case nameof(ISupervisorState.IsRunning):
                    UpdateRunningStatus();
                    break;
                case nameof(ISupervisorState.InstalledVersion):
                case nameof(ISupervisorState.AvailableVersion):
                    UpdateVersionLabels();
                    break;
                case nameof(ISupervisorState.IsInstalling):
                case nameof(ISupervisorState.IsInstalled):
                    SetVisibility();
                    break;
            }
        }

        /// <summary>
        /// Reads the state, so SetDependencies must already have run. The link handler is attached
        /// each time OnLoad runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateVersionLabels();
            UpdateRunningStatus();

            // Wire up events
            lnkReleaseNotes.LinkClicked += (s, f) => _commands.ShowReleaseNotes();
            
            SetVisibility();

            base.OnLoad(e);
        }

        /// <summary>
        /// The install button is hidden first so it cannot be clicked again while the command runs.
        /// On failure only the button comes back; any error text arrives through the state's
        /// ErrorMessage.
        /// </summary>
        public async Task InstallOrUpdateAsync()
        {
            // Clear errors and show progress
            lblErrors.Visible = false;
            lblErrors.Text = string.Empty;
            pgbInstallProgress.Visible = true;
            btnInstall.Visible = false;

            // Execute install/update
            var success = await _commands.InstallOrUpdateAsync();

            if (success)
            {
                // Subscribers run before the layout changes to the installed view.
                OnInstallComplete?.Invoke();
                SetVisibility();
            }
            else
            {
                btnInstall.Visible = true;
            }

            // The progress label and bar are hidden whether the command succeeded or failed.
            lblProgressBarStatus.Visible = false;
            pgbInstallProgress.Visible = false;
        }

        /// <summary>
        /// Unlike the install path, this leaves btnInstall alone and recomputes visibility only on
        /// success.
        /// </summary>
        public async Task UninstallAsync()
        {
            lblErrors.Visible = false;
            lblErrors.Text = string.Empty;
            pgbInstallProgress.Visible = true;

            var success = await _commands.UninstallAsync();

            if (success)
            {
                SetVisibility();
            }

            lblProgressBarStatus.Visible = false;
            pgbInstallProgress.Visible = false;
        }

        /// <summary>
        /// Marshals itself to the UI thread because it is also reached from state-change
        /// notifications. Example: not installed with an available version gives the newest-version
        /// labels shown, the context button hidden and the control visible; not installed with no
        /// available version hides the whole control.
        /// </summary>
        private void SetVisibility()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(SetVisibility));
                return;
            }

            Logger.Info("Setting visibility for Supervisor Component");
            Logger.Debug($"IsInstalled: {_state.IsInstalled}");
            Logger.Debug($"InstalledVersion: {_state.InstalledVersion}");
            Logger.Debug($"Available version: {_state.AvailableVersion}");

            lblUpdateAvailable.Visible = _state.ShowUpdateAvailable;
            lblCurrentVersion.Visible = _state.IsInstalled;
            lblNewestVersionLabel.Visible = _state.ShowUpdateAvailable || 
                (!_state.IsInstalled && _state.AvailableVersion != null);
            lblNewestVersion.Visible = lblNewestVersionLabel.Visible;

            btnInstall.Text = _state.InstallButtonText;
            // Stays hidden during an install even when installing or updating is otherwise
            // allowed.
            btnInstall.Visible = (_state.CanInstall || _state.CanUpdate) && !_state.IsInstalling;
            btnInstall.Enabled = !_state.IsInstalling;

            lnkReleaseNotes.Text = _state.IsInstalled ? "Release Notes" : "Learn More";
            lnkReleaseNotes.Visible = true;

            btnContextMenu.Visible = _state.IsInstalled;

            Visible = _state.AvailableVersion != null || _state.IsInstalled;
        }

        /// <summary>
        /// The cast truncates, so 42.9 shows as 42. The bar and its label only become visible once
        /// progress is above zero.
        /// </summary>
        private void UpdateProgressBar()
        {
            var progress = (int)_state.InstallProgress;
            
            if (progress > 0)
            {
                pgbInstallProgress.Visible = true;
                lblProgressBarStatus.Visible = true;
            }

            // ProgressBar throws if Value exceeds Maximum, so the maximum grows instead: with the
            // default maximum of 100, a progress of 150 raises it to 150.
            if (progress > pgbInstallProgress.Maximum)
            {
                pgbInstallProgress.Maximum = progress;
            }

            pgbInstallProgress.Value = progress;
        }

        private void UpdateRunningStatus()
        {
            if (_state.IsInstalled)
            {
                lblRunning.Text = _state.IsRunning ? "Running" : "Not Running";
                lblRunning.ForeColor = _state.IsRunning ? System.Drawing.Color.Green : System.Drawing.Color.Red;
            }
            else
            {
                lblRunning.Text = "Not Installed";
                lblRunning.ForeColor = System.Drawing.Color.Red;
            }
        }

        private void UpdateVersionLabels()
        {
            // A null installed version short-circuits the whole chain, including the trailing-zero
            // trim, and yields empty text.
            lblCurrentVersion.Text = _state.InstalledVersion?.ToString()
                .RemoveTrailingZeroesFromVersion() ?? string.Empty;
            
            // With no available version the previous text stays, which is "0.0.0" at first.
            if (_state.AvailableVersion != null)
            {
                lblNewestVersion.Text = _state.AvailableVersion.ToString()
                    .RemoveTrailingZeroesFromVersion();
            }
        }

        private void SetStatusMessage(string message)
        {
            lblStatusMessages.Text = message;
            lblStatusMessages.Visible = !string.IsNullOrEmpty(message);
        }

        private void ShowError(string message)
        {
            // The width is capped at 415 pixels while a height of 0 leaves the height unlimited,
            // so a long message wraps downward.
            lblErrors.MaximumSize = new System.Drawing.Size(415, 0);
            lblErrors.Text = message;
            lblErrors.Visible = true;
            lblErrors.AutoSize = true;
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            // The task is discarded, so exceptions from it are not observed in this handler.
            _ = InstallOrUpdateAsync();
        }

        private void btnContextMenu_Click(object sender, EventArgs e)
        {
            // Assigning the menu here also makes it the control's right-click menu from the first
            // click onward.
            ContextMenuStrip = mnuMoreMain;
            ContextMenuStrip.Show(Cursor.Position);
        }

        private void openInstallFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _commands.OpenInstallFolder();
        }

        private void startServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _ = _commands.StartServiceAsync();
        }

        private void stopServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _ = _commands.StopServiceAsync();
        }

        private void viewLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _commands.OpenLogsFolder();
        }

        private void uninstallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show(
                "Are you sure you want to uninstall DRADEREX Eclipse Supervisor?",
                "Confirm Uninstall",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            // Any answer other than Yes leaves the service installed.
            if (result == DialogResult.Yes)
            {
                _ = UninstallAsync();
            }
        }

        /// <summary>
        /// The context menu was created with the components container, so disposing the container
        /// disposes the menu as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the click handlers. The BeginInit and SuspendLayout calls at
        /// the start pair with the EndInit and ResumeLayout calls at the end, so layout runs once
        /// after every control is set up.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisorComponent));
            pbLogo = new PictureBox();
            lblErrors = new Label();
            lblStatusMessages = new Label();
            lblProgressBarStatus = new Label();
            pgbInstallProgress = new ProgressBar();
            btnInstall = new Button();
            btnContextMenu = new Button();
            lblUpdateAvailable = new Label();
            lnkReleaseNotes = new LinkLabel();
            lblRunning = new Label();
            lblNewestVersion = new Label();
            lblCurrentVersion = new Label();
            lblStatusLabel = new Label();
            lblNewestVersionLabel = new Label();
            lblCurrentVersionLabel = new Label();
            mnuMoreMain = new ContextMenuStrip(components);
            openInstallFolderToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            startServiceToolStripMenuItem = new ToolStripMenuItem();
            stopServiceToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            viewLogsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            uninstallToolStripMenuItem = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)pbLogo).BeginInit();
            mnuMoreMain.SuspendLayout();
            SuspendLayout();
            // 
            // pbLogo
            // 
            pbLogo.Image = (System.Drawing.Image)resources.GetObject("pbLogo.Image");
            pbLogo.Location = new System.Drawing.Point(25, 51);
            pbLogo.Margin = new Padding(4);
            pbLogo.MaximumSize = new System.Drawing.Size(90, 83);
            pbLogo.Name = "pbLogo";
            pbLogo.Size = new System.Drawing.Size(54, 56);
            pbLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            pbLogo.TabIndex = 15;
            pbLogo.TabStop = false;
            // 
            // lblErrors
            // 
            lblErrors.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblErrors.AutoSize = true;
            lblErrors.ForeColor = System.Drawing.Color.Red;
            lblErrors.Location = new System.Drawing.Point(16, 174);
            lblErrors.MaximumSize = new System.Drawing.Size(474, 0);
            lblErrors.Name = "lblErrors";
            lblErrors.Size = new System.Drawing.Size(0, 20);
            lblErrors.TabIndex = 14;
            lblErrors.Visible = false;
            // 
            // lblStatusMessages
            // 
            lblStatusMessages.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblStatusMessages.AutoSize = true;
            lblStatusMessages.Location = new System.Drawing.Point(86, 150);
            lblStatusMessages.MaximumSize = new System.Drawing.Size(474, 0);
            lblStatusMessages.Name = "lblStatusMessages";
            lblStatusMessages.Size = new System.Drawing.Size(0, 20);
            lblStatusMessages.TabIndex = 13;
            lblStatusMessages.Visible = false;
            // 
            // lblProgressBarStatus
            // 
            lblProgressBarStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblProgressBarStatus.Location = new System.Drawing.Point(86, 116);
            lblProgressBarStatus.Name = "lblProgressBarStatus";
            lblProgressBarStatus.Size = new System.Drawing.Size(330, 20);
            lblProgressBarStatus.TabIndex = 8;
            lblProgressBarStatus.Text = "Status";
            lblProgressBarStatus.Visible = false;
            // 
            // pgbInstallProgress
            // 
            pgbInstallProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pgbInstallProgress.Location = new System.Drawing.Point(86, 140);
            pgbInstallProgress.Name = "pgbInstallProgress";
            pgbInstallProgress.Size = new System.Drawing.Size(330, 29);
            pgbInstallProgress.TabIndex = 9;
            pgbInstallProgress.Visible = false;
            // 
            // btnInstall
            // 
            btnInstall.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnInstall.Location = new System.Drawing.Point(424, 140);
            btnInstall.Name = "btnInstall";
            btnInstall.Size = new System.Drawing.Size(110, 29);
            btnInstall.TabIndex = 10;
            btnInstall.Text = "Install";
            btnInstall.UseVisualStyleBackColor = true;
            btnInstall.Click += btnInstall_Click;
            // 
            // btnContextMenu
            // 
            btnContextMenu.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnContextMenu.BackgroundImageLayout = ImageLayout.Center;
            btnContextMenu.Location = new System.Drawing.Point(500, 0);
            btnContextMenu.Name = "btnContextMenu";
            btnContextMenu.Size = new System.Drawing.Size(33, 29);
            btnContextMenu.TabIndex = 11;
            btnContextMenu.UseVisualStyleBackColor = true;
            btnContextMenu.Click += btnContextMenu_Click;
            // 
            // lblUpdateAvailable
            // 
            lblUpdateAvailable.AutoSize = true;
            lblUpdateAvailable.ForeColor = System.Drawing.Color.Red;
            lblUpdateAvailable.Location = new System.Drawing.Point(278, 94);
            lblUpdateAvailable.Name = "lblUpdateAvailable";
            lblUpdateAvailable.Size = new System.Drawing.Size(128, 20);
            lblUpdateAvailable.TabIndex = 7;
            lblUpdateAvailable.Text = "Update Available!";
            lblUpdateAvailable.Visible = false;
            // 
            // lnkReleaseNotes
            // 
            lnkReleaseNotes.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            lnkReleaseNotes.AutoSize = true;
            lnkReleaseNotes.Location = new System.Drawing.Point(169, 94);
            lnkReleaseNotes.Name = "lnkReleaseNotes";
            lnkReleaseNotes.Size = new System.Drawing.Size(103, 20);
            lnkReleaseNotes.TabIndex = 12;
            lnkReleaseNotes.TabStop = true;
            lnkReleaseNotes.Text = "Release Notes";
            // 
            // lblRunning
            // 
            lblRunning.AutoSize = true;
            lblRunning.ForeColor = System.Drawing.Color.Red;
            lblRunning.Location = new System.Drawing.Point(278, 73);
            lblRunning.Name = "lblRunning";
            lblRunning.Size = new System.Drawing.Size(127, 20);
            lblRunning.TabIndex = 6;
            lblRunning.Text = "Checking Running";
            // 
            // lblNewestVersion
            // 
            lblNewestVersion.AutoSize = true;
            lblNewestVersion.Location = new System.Drawing.Point(283, 51);
            lblNewestVersion.Name = "lblNewestVersion";
            lblNewestVersion.Size = new System.Drawing.Size(39, 20);
            lblNewestVersion.TabIndex = 4;
            lblNewestVersion.Text = "0.0.0";
            // 
            // lblCurrentVersion
            // 
            lblCurrentVersion.AutoSize = true;
            lblCurrentVersion.Location = new System.Drawing.Point(289, 29);
            lblCurrentVersion.Name = "lblCurrentVersion";
            lblCurrentVersion.Size = new System.Drawing.Size(0, 20);
            lblCurrentVersion.TabIndex = 2;
            // 
            // lblStatusLabel
            // 
            lblStatusLabel.AutoSize = true;
            lblStatusLabel.Location = new System.Drawing.Point(86, 73);
            lblStatusLabel.Name = "lblStatusLabel";
            lblStatusLabel.Size = new System.Drawing.Size(104, 20);
            lblStatusLabel.TabIndex = 5;
            lblStatusLabel.Text = "Current Status:";
            // 
            // lblNewestVersionLabel
            // 
            lblNewestVersionLabel.AutoSize = true;
            lblNewestVersionLabel.Location = new System.Drawing.Point(86, 51);
            lblNewestVersionLabel.Name = "lblNewestVersionLabel";
            lblNewestVersionLabel.Size = new System.Drawing.Size(113, 20);
            lblNewestVersionLabel.TabIndex = 3;
            lblNewestVersionLabel.Text = "Update Version:";
            // 
            // lblCurrentVersionLabel
            // 
            lblCurrentVersionLabel.AutoSize = true;
            lblCurrentVersionLabel.Location = new System.Drawing.Point(86, 29);
            lblCurrentVersionLabel.Name = "lblCurrentVersionLabel";
            lblCurrentVersionLabel.Size = new System.Drawing.Size(154, 20);
            lblCurrentVersionLabel.TabIndex = 1;
            lblCurrentVersionLabel.Text = "Eclipse Pro Supervisor";
            // 
            // mnuMoreMain
            // 
            mnuMoreMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            mnuMoreMain.Items.AddRange(new ToolStripItem[]
            {
                openInstallFolderToolStripMenuItem,
                toolStripSeparator1,
                startServiceToolStripMenuItem,
                stopServiceToolStripMenuItem,
                toolStripSeparator2,
                viewLogsToolStripMenuItem,
                toolStripSeparator3,
                uninstallToolStripMenuItem
            });
            mnuMoreMain.Name = "mnuMoreMain";
            mnuMoreMain.Size = new System.Drawing.Size(204, 142);
            // 
            // openInstallFolderToolStripMenuItem
            // 
            openInstallFolderToolStripMenuItem.Name = "openInstallFolderToolStripMenuItem";
            openInstallFolderToolStripMenuItem.Size = new System.Drawing.Size(203, 24);
            openInstallFolderToolStripMenuItem.Text = "Open Install Folder";
            openInstallFolderToolStripMenuItem.Click += openInstallFolderToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(200, 6);
            // 
            // startServiceToolStripMenuItem
            // 
            startServiceToolStripMenuItem.Name = "startServiceToolStripMenuItem";
            startServiceToolStripMenuItem.Size = new System.Drawing.Size(203, 24);
            startServiceToolStripMenuItem.Text = "Start Service";
            startServiceToolStripMenuItem.Click += startServiceToolStripMenuItem_Click;
            // 
            // stopServiceToolStripMenuItem
            // 
            stopServiceToolStripMenuItem.Name = "stopServiceToolStripMenuItem";
            stopServiceToolStripMenuItem.Size = new System.Drawing.Size(203, 24);
            stopServiceToolStripMenuItem.Text = "Stop Service";
            stopServiceToolStripMenuItem.Click += stopServiceToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(200, 6);
            // 
            // viewLogsToolStripMenuItem
            // 
            viewLogsToolStripMenuItem.Name = "viewLogsToolStripMenuItem";
            viewLogsToolStripMenuItem.Size = new System.Drawing.Size(203, 24);
            viewLogsToolStripMenuItem.Text = "View Logs";
            viewLogsToolStripMenuItem.Click += viewLogsToolStripMenuItem_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // uninstallToolStripMenuItem
            // 
            uninstallToolStripMenuItem.Name = "uninstallToolStripMenuItem";
            uninstallToolStripMenuItem.Size = new System.Drawing.Size(203, 24);
            uninstallToolStripMenuItem.Text = "Uninstall";
            uninstallToolStripMenuItem.Click += uninstallToolStripMenuItem_Click;
            // 
            // SupervisorComponent
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(pbLogo);
            Controls.Add(lblErrors);
            Controls.Add(lblStatusMessages);
            Controls.Add(lblProgressBarStatus);
            Controls.Add(pgbInstallProgress);
            Controls.Add(btnInstall);
            Controls.Add(btnContextMenu);
            Controls.Add(lblUpdateAvailable);
            Controls.Add(lnkReleaseNotes);
            Controls.Add(lblRunning);
            Controls.Add(lblNewestVersion);
            Controls.Add(lblCurrentVersion);
            Controls.Add(lblStatusLabel);
            Controls.Add(lblNewestVersionLabel);
            Controls.Add(lblCurrentVersionLabel);
            MinimumSize = new System.Drawing.Size(514, 212);
            Name = "SupervisorComponent";
            Size = new System.Drawing.Size(544, 212);
            ((System.ComponentModel.ISupportInitialize)pbLogo).EndInit();
            mnuMoreMain.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
