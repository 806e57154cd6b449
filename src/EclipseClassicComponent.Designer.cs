namespace DRADEREX.Eclipse.Toolbox
{
    partial class EclipseClassicComponent
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EclipseClassicComponent));
            lnkReleaseNotes = new System.Windows.Forms.LinkLabel();
            lblNewestVersion = new System.Windows.Forms.Label();
            lblCurrentVersion = new System.Windows.Forms.Label();
            btnContextMenu = new System.Windows.Forms.Button();
            mnuMoreMain = new System.Windows.Forms.ContextMenuStrip(components);
            openApplicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            openInstallFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            lblDescription = new System.Windows.Forms.Label();
            pbLogo = new System.Windows.Forms.PictureBox();
            pgbInstallProgress = new System.Windows.Forms.ProgressBar();
            lblProgressBarStatus = new System.Windows.Forms.Label();
            lblUpdateAvailable = new System.Windows.Forms.Label();
            lblErrors = new System.Windows.Forms.Label();
            lblRunning = new System.Windows.Forms.Label();
            mnuMoreMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbLogo).BeginInit();
            SuspendLayout();
            // 
            // lnkReleaseNotes
            // 
            lnkReleaseNotes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            lnkReleaseNotes.AutoSize = true;
            lnkReleaseNotes.Location = new System.Drawing.Point(292, 72);
            lnkReleaseNotes.Name = "lnkReleaseNotes";
            lnkReleaseNotes.Size = new System.Drawing.Size(107, 19);
            lnkReleaseNotes.TabIndex = 13;
            lnkReleaseNotes.TabStop = true;
            lnkReleaseNotes.Text = "Release Notes";
            // 
            // lblNewestVersion
            // 
            lblNewestVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            lblNewestVersion.Font = new System.Drawing.Font("Tahoma", 10F);
            lblNewestVersion.Location = new System.Drawing.Point(292, 45);
            lblNewestVersion.Name = "lblNewestVersion";
            lblNewestVersion.Size = new System.Drawing.Size(98, 14);
            lblNewestVersion.TabIndex = 12;
            lblNewestVersion.Text = "0.0.1";
            lblNewestVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCurrentVersion
            // 
            lblCurrentVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            lblCurrentVersion.Font = new System.Drawing.Font("Tahoma", 10F);
            lblCurrentVersion.Location = new System.Drawing.Point(292, 12);
            lblCurrentVersion.Name = "lblCurrentVersion";
            lblCurrentVersion.Size = new System.Drawing.Size(98, 14);
            lblCurrentVersion.TabIndex = 11;
            lblCurrentVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnContextMenu
            // 
            btnContextMenu.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            btnContextMenu.BackColor = System.Drawing.SystemColors.Control;
            btnContextMenu.ContextMenuStrip = mnuMoreMain;
            btnContextMenu.FlatAppearance.BorderSize = 0;
            btnContextMenu.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnContextMenu.Font = new System.Drawing.Font("Tahoma", 16F);
            btnContextMenu.Location = new System.Drawing.Point(396, 25);
            btnContextMenu.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            btnContextMenu.Name = "btnContextMenu";
            btnContextMenu.Size = new System.Drawing.Size(41, 29);
            btnContextMenu.TabIndex = 10;
            btnContextMenu.Text = "...";
            btnContextMenu.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            btnContextMenu.UseVisualStyleBackColor = true;
            btnContextMenu.Click += btnContextMenu_Click;
            // 
            // mnuMoreMain
            // 
            mnuMoreMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { openApplicationToolStripMenuItem, openInstallFolderToolStripMenuItem, viewLogsToolStripMenuItem });
            mnuMoreMain.Name = "mnuMoreMain";
            mnuMoreMain.Size = new System.Drawing.Size(174, 70);
            // 
            // openApplicationToolStripMenuItem
            // 
            openApplicationToolStripMenuItem.Name = "openApplicationToolStripMenuItem";
            openApplicationToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            openApplicationToolStripMenuItem.Text = "Open Application";
            openApplicationToolStripMenuItem.Click += openApplicationToolStripMenuItem_Click;
            // 
            // openInstallFolderToolStripMenuItem
            // 
            openInstallFolderToolStripMenuItem.Name = "openInstallFolderToolStripMenuItem";
            openInstallFolderToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            openInstallFolderToolStripMenuItem.Text = "Open Install Folder";
            openInstallFolderToolStripMenuItem.Click += openInstallFolderToolStripMenuItem_Click;
            // 
            // viewLogsToolStripMenuItem
            // 
            viewLogsToolStripMenuItem.Name = "viewLogsToolStripMenuItem";
            viewLogsToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            viewLogsToolStripMenuItem.Text = "View Logs";
            viewLogsToolStripMenuItem.Click += viewLogsToolStripMenuItem_Click;
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = true;
            lblDescription.Font = new System.Drawing.Font("Tahoma", 14F);
            lblDescription.Location = new System.Drawing.Point(108, 8);
            lblDescription.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new System.Drawing.Size(127, 23);
            lblDescription.TabIndex = 9;
            lblDescription.Text = "Eclipse Classic";
            // 
            // pbLogo
            // 
            pbLogo.Image = (System.Drawing.Image)resources.GetObject("pbLogo.Image");
            pbLogo.Location = new System.Drawing.Point(11, 8);
            pbLogo.Margin = new System.Windows.Forms.Padding(4);
            pbLogo.Name = "pbLogo";
            pbLogo.Size = new System.Drawing.Size(90, 83);
            pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            pbLogo.TabIndex = 8;
            pbLogo.TabStop = false;
            // 
            // pgbInstallProgress
            // 
            pgbInstallProgress.Location = new System.Drawing.Point(11, 131);
            pgbInstallProgress.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            pgbInstallProgress.Name = "pgbInstallProgress";
            pgbInstallProgress.Size = new System.Drawing.Size(417, 19);
            pgbInstallProgress.TabIndex = 14;
            pgbInstallProgress.Visible = false;
            // 
            // lblProgressBarStatus
            // 
            lblProgressBarStatus.AutoSize = true;
            lblProgressBarStatus.Location = new System.Drawing.Point(21, 101);
            lblProgressBarStatus.Name = "lblProgressBarStatus";
            lblProgressBarStatus.Size = new System.Drawing.Size(0, 19);
            lblProgressBarStatus.TabIndex = 21;
            lblProgressBarStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblProgressBarStatus.Visible = false;
            // 
            // lblUpdateAvailable
            // 
            lblUpdateAvailable.AutoSize = true;
            lblUpdateAvailable.Location = new System.Drawing.Point(108, 40);
            lblUpdateAvailable.Name = "lblUpdateAvailable";
            lblUpdateAvailable.Size = new System.Drawing.Size(131, 19);
            lblUpdateAvailable.TabIndex = 22;
            lblUpdateAvailable.Text = "Update available:";
            lblUpdateAvailable.Visible = false;
            // 
            // lblErrors
            // 
            lblErrors.AutoEllipsis = true;
            lblErrors.CausesValidation = false;
            lblErrors.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblErrors.Location = new System.Drawing.Point(11, 171);
            lblErrors.Name = "lblErrors";
            lblErrors.Size = new System.Drawing.Size(417, 113);
            lblErrors.TabIndex = 23;
            lblErrors.Text = resources.GetString("lblErrors.Text");
            lblErrors.Visible = false;
            // 
            // lblRunning
            // 
            lblRunning.AutoSize = true;
            lblRunning.Font = new System.Drawing.Font("Tahoma", 14F);
            lblRunning.ForeColor = System.Drawing.Color.Green;
            lblRunning.Location = new System.Drawing.Point(108, 72);
            lblRunning.Name = "lblRunning";
            lblRunning.Size = new System.Drawing.Size(179, 23);
            lblRunning.TabIndex = 25;
            lblRunning.Text = "Checking if Running";
            // 
            // EclipseClassicComponent
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Controls.Add(lblRunning);
            Controls.Add(lblErrors);
            Controls.Add(lblUpdateAvailable);
            Controls.Add(lblProgressBarStatus);
            Controls.Add(pgbInstallProgress);
            Controls.Add(lnkReleaseNotes);
            Controls.Add(lblNewestVersion);
            Controls.Add(lblCurrentVersion);
            Controls.Add(btnContextMenu);
            Controls.Add(lblDescription);
            Controls.Add(pbLogo);
            Font = new System.Drawing.Font("Tahoma", 12F);
            Margin = new System.Windows.Forms.Padding(5, 7, 5, 7);
            Name = "EclipseClassicComponent";
            Padding = new System.Windows.Forms.Padding(18, 19, 18, 19);
            Size = new System.Drawing.Size(459, 303);
            mnuMoreMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbLogo).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.LinkLabel lnkReleaseNotes;
        private System.Windows.Forms.Label lblNewestVersion;
        private System.Windows.Forms.Label lblCurrentVersion;
        private System.Windows.Forms.Button btnContextMenu;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.PictureBox pbLogo;
        private System.Windows.Forms.ProgressBar pgbInstallProgress;
        private System.Windows.Forms.Label lblProgressBarStatus;
        private System.Windows.Forms.Label lblUpdateAvailable;
        private System.Windows.Forms.Label lblErrors;
        private System.Windows.Forms.ContextMenuStrip mnuMoreMain;
        private System.Windows.Forms.ToolStripMenuItem openInstallFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openApplicationToolStripMenuItem;
        private System.Windows.Forms.Label lblRunning;
        private System.Windows.Forms.ToolStripMenuItem viewLogsToolStripMenuItem;
    }
}
