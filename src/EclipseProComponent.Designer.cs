namespace DRADEREX.Eclipse.Toolbox;

partial class EclipseProComponent
{
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EclipseProComponent));
        pbLogo = new PictureBox();
        lblDescription = new Label();
        lnkReleaseNotes = new LinkLabel();
        grpAgent = new GroupBox();
        btnAgentContext = new Button();
        lblProAgentVersion = new Label();
        lblEclipseProAgentRunning = new Label();
        label4 = new Label();
        pictureBox2 = new PictureBox();
        grpServer = new GroupBox();
        btnServerContext = new Button();
        lblCurrentVersion = new Label();
        lblEclipseProServerRunning = new Label();
        label1 = new Label();
        pictureBox1 = new PictureBox();
        flpSubInstallers = new FlowLayoutPanel();
        grpRaven = new GroupBox();
        lblRavenUpdateAvailable = new Label();
        btnRavenContext = new Button();
        lblRavenRunning = new Label();
        lblRavenVersion = new Label();
        label5 = new Label();
        pictureBox3 = new PictureBox();
        lblUpdateAvailable = new Label();
        lblStatusMessages = new Label();
        pgbInstallProgress = new ProgressBar();
        flpStatus = new FlowLayoutPanel();
        lblNewestVersion = new Label();
        flpMainContainer = new FlowLayoutPanel();
        panel1 = new Panel();
        lblCheckingStatus = new Label();
        btnInstall = new Button();
        mnuMoreMain = new ContextMenuStrip(components);
        openApplicationToolStripMenuItem = new ToolStripMenuItem();
        openInstallFolderToolStripMenuItem = new ToolStripMenuItem();
        viewLogsToolStripMenuItem = new ToolStripMenuItem();
        stopStartServiceToolStripMenuItem = new ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)pbLogo).BeginInit();
        grpAgent.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
        grpServer.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
        flpSubInstallers.SuspendLayout();
        grpRaven.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox3).BeginInit();
        flpStatus.SuspendLayout();
        flpMainContainer.SuspendLayout();
        panel1.SuspendLayout();
        mnuMoreMain.SuspendLayout();
        SuspendLayout();
        // 
        // pbLogo
        // 
        pbLogo.Image = (Image)resources.GetObject("pbLogo.Image");
        pbLogo.Location = new Point(0, 0);
        pbLogo.Margin = new Padding(4);
        pbLogo.MaximumSize = new Size(90, 83);
        pbLogo.Name = "pbLogo";
        pbLogo.Size = new Size(90, 83);
        pbLogo.SizeMode = PictureBoxSizeMode.StretchImage;
        pbLogo.TabIndex = 0;
        pbLogo.TabStop = false;
        // 
        // lblDescription
        // 
        lblDescription.AutoSize = true;
        lblDescription.Font = new Font("Tahoma", 14F);
        lblDescription.Location = new Point(98, 0);
        lblDescription.Margin = new Padding(4, 0, 4, 0);
        lblDescription.Name = "lblDescription";
        lblDescription.Size = new Size(127, 29);
        lblDescription.TabIndex = 1;
        lblDescription.Text = "Eclipse Pro";
        // 
        // lnkReleaseNotes
        // 
        lnkReleaseNotes.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lnkReleaseNotes.AutoSize = true;
        lnkReleaseNotes.Location = new Point(338, 34);
        lnkReleaseNotes.Name = "lnkReleaseNotes";
        lnkReleaseNotes.Size = new Size(137, 24);
        lnkReleaseNotes.TabIndex = 7;
        lnkReleaseNotes.TabStop = true;
        lnkReleaseNotes.Text = "Release Notes";
        lnkReleaseNotes.TextAlign = ContentAlignment.TopRight;
        lnkReleaseNotes.TextChanged += lnkReleaseNotes_TextChanged;
        // 
        // grpAgent
        // 
        grpAgent.Controls.Add(btnAgentContext);
        grpAgent.Controls.Add(lblProAgentVersion);
        grpAgent.Controls.Add(lblEclipseProAgentRunning);
        grpAgent.Controls.Add(label4);
        grpAgent.Controls.Add(pictureBox2);
        grpAgent.Location = new Point(3, 89);
        grpAgent.Margin = new Padding(3, 2, 3, 2);
        grpAgent.Name = "grpAgent";
        grpAgent.Padding = new Padding(3, 2, 3, 2);
        grpAgent.Size = new Size(470, 83);
        grpAgent.TabIndex = 1;
        grpAgent.TabStop = false;
        // 
        // btnAgentContext
        // 
        btnAgentContext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnAgentContext.AutoSize = true;
        btnAgentContext.BackColor = SystemColors.Control;
        btnAgentContext.FlatAppearance.BorderSize = 0;
        btnAgentContext.FlatStyle = FlatStyle.Flat;
        btnAgentContext.Font = new Font("Tahoma", 16F);
        btnAgentContext.Location = new Point(422, 26);
        btnAgentContext.Margin = new Padding(3, 2, 3, 2);
        btnAgentContext.Name = "btnAgentContext";
        btnAgentContext.Size = new Size(41, 29);
        btnAgentContext.TabIndex = 31;
        btnAgentContext.Text = "...";
        btnAgentContext.TextAlign = ContentAlignment.TopCenter;
        btnAgentContext.UseVisualStyleBackColor = true;
        btnAgentContext.Click += OnContextMenu_Click;
        // 
        // lblProAgentVersion
        // 
        lblProAgentVersion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lblProAgentVersion.Font = new Font("Tahoma", 10F);
        lblProAgentVersion.Location = new Point(291, 32);
        lblProAgentVersion.Name = "lblProAgentVersion";
        lblProAgentVersion.Size = new Size(125, 23);
        lblProAgentVersion.TabIndex = 28;
        lblProAgentVersion.Text = "Checking Version...";
        lblProAgentVersion.TextAlign = ContentAlignment.MiddleRight;
        // 
        // lblEclipseProAgentRunning
        // 
        lblEclipseProAgentRunning.AutoSize = true;
        lblEclipseProAgentRunning.Font = new Font("Tahoma", 12F);
        lblEclipseProAgentRunning.ForeColor = Color.Green;
        lblEclipseProAgentRunning.Location = new Point(54, 51);
        lblEclipseProAgentRunning.Name = "lblEclipseProAgentRunning";
        lblEclipseProAgentRunning.Size = new Size(185, 24);
        lblEclipseProAgentRunning.TabIndex = 27;
        lblEclipseProAgentRunning.Text = "Checking if Running";
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new Point(53, 32);
        label4.Name = "label4";
        label4.Size = new Size(164, 24);
        label4.TabIndex = 1;
        label4.Text = "Eclipse Pro Agent";
        // 
        // pictureBox2
        // 
        pictureBox2.Image = (Image)resources.GetObject("pictureBox2.Image");
        pictureBox2.Location = new Point(3, 21);
        pictureBox2.Margin = new Padding(3, 2, 3, 2);
        pictureBox2.Name = "pictureBox2";
        pictureBox2.Size = new Size(45, 41);
        pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox2.TabIndex = 0;
        pictureBox2.TabStop = false;
        // 
        // grpServer
        // 
        grpServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        grpServer.Controls.Add(btnServerContext);
        grpServer.Controls.Add(lblCurrentVersion);
        grpServer.Controls.Add(lblEclipseProServerRunning);
        grpServer.Controls.Add(label1);
        grpServer.Controls.Add(pictureBox1);
        grpServer.Location = new Point(3, 2);
        grpServer.Margin = new Padding(3, 2, 3, 2);
        grpServer.MinimumSize = new Size(470, 0);
        grpServer.Name = "grpServer";
        grpServer.Padding = new Padding(3, 2, 3, 2);
        grpServer.Size = new Size(470, 83);
        grpServer.TabIndex = 0;
        grpServer.TabStop = false;
        // 
        // btnServerContext
        // 
        btnServerContext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnServerContext.AutoSize = true;
        btnServerContext.BackColor = SystemColors.Control;
        btnServerContext.FlatAppearance.BorderSize = 0;
        btnServerContext.FlatStyle = FlatStyle.Flat;
        btnServerContext.Font = new Font("Tahoma", 16F);
        btnServerContext.Location = new Point(422, 24);
        btnServerContext.Margin = new Padding(3, 2, 3, 2);
        btnServerContext.Name = "btnServerContext";
        btnServerContext.Size = new Size(41, 29);
        btnServerContext.TabIndex = 30;
        btnServerContext.Text = "...";
        btnServerContext.TextAlign = ContentAlignment.TopCenter;
        btnServerContext.UseVisualStyleBackColor = true;
        btnServerContext.Click += OnContextMenu_Click;
        // 
        // lblCurrentVersion
        // 
        lblCurrentVersion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lblCurrentVersion.Font = new Font("Tahoma", 10F);
        lblCurrentVersion.Location = new Point(291, 21);
        lblCurrentVersion.Name = "lblCurrentVersion";
        lblCurrentVersion.Size = new Size(125, 34);
        lblCurrentVersion.TabIndex = 29;
        lblCurrentVersion.Text = "Checking Version...";
        lblCurrentVersion.TextAlign = ContentAlignment.MiddleRight;
        // 
        // lblEclipseProServerRunning
        // 
        lblEclipseProServerRunning.AutoSize = true;
        lblEclipseProServerRunning.Font = new Font("Tahoma", 12F);
        lblEclipseProServerRunning.ForeColor = Color.Green;
        lblEclipseProServerRunning.Location = new Point(54, 51);
        lblEclipseProServerRunning.Name = "lblEclipseProServerRunning";
        lblEclipseProServerRunning.Size = new Size(185, 24);
        lblEclipseProServerRunning.TabIndex = 27;
        lblEclipseProServerRunning.Text = "Checking if Running";
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(53, 32);
        label1.Name = "label1";
        label1.Size = new Size(169, 24);
        label1.TabIndex = 1;
        label1.Text = "Eclipse Pro Server";
        // 
        // pictureBox1
        // 
        pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
        pictureBox1.Location = new Point(3, 21);
        pictureBox1.Margin = new Padding(3, 2, 3, 2);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size(45, 41);
        pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox1.TabIndex = 0;
        pictureBox1.TabStop = false;
        // 
        // flpSubInstallers
        // 
        flpSubInstallers.AutoSize = true;
        flpSubInstallers.Controls.Add(grpServer);
        flpSubInstallers.Controls.Add(grpAgent);
        flpSubInstallers.Controls.Add(grpRaven);
        flpSubInstallers.Dock = DockStyle.Top;
        flpSubInstallers.FlowDirection = FlowDirection.TopDown;
        flpSubInstallers.Location = new Point(3, 137);
        flpSubInstallers.Margin = new Padding(3, 2, 3, 2);
        flpSubInstallers.MinimumSize = new Size(475, 0);
        flpSubInstallers.Name = "flpSubInstallers";
        flpSubInstallers.WrapContents = false;
        flpSubInstallers.Size = new Size(476, 261);
        flpSubInstallers.TabIndex = 8;
        flpSubInstallers.Visible = false;
        // 
        // grpRaven
        // 
        grpRaven.Controls.Add(lblRavenUpdateAvailable);
        grpRaven.Controls.Add(btnRavenContext);
        grpRaven.Controls.Add(lblRavenRunning);
        grpRaven.Controls.Add(lblRavenVersion);
        grpRaven.Controls.Add(label5);
        grpRaven.Controls.Add(pictureBox3);
        grpRaven.Location = new Point(3, 176);
        grpRaven.Margin = new Padding(3, 2, 3, 2);
        grpRaven.Name = "grpRaven";
        grpRaven.Padding = new Padding(3, 2, 3, 2);
        grpRaven.Size = new Size(470, 83);
        grpRaven.TabIndex = 2;
        grpRaven.TabStop = false;
        // 
        // lblRavenUpdateAvailable
        // 
        lblRavenUpdateAvailable.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lblRavenUpdateAvailable.Font = new Font("Tahoma", 10F);
        lblRavenUpdateAvailable.Location = new Point(211, 47);
        lblRavenUpdateAvailable.Name = "lblRavenUpdateAvailable";
        lblRavenUpdateAvailable.Size = new Size(205, 23);
        lblRavenUpdateAvailable.TabIndex = 32;
        lblRavenUpdateAvailable.Text = "Update Available: ";
        lblRavenUpdateAvailable.TextAlign = ContentAlignment.MiddleRight;
        // 
        // btnRavenContext
        // 
        btnRavenContext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnRavenContext.AutoSize = true;
        btnRavenContext.BackColor = SystemColors.Control;
        btnRavenContext.FlatAppearance.BorderSize = 0;
        btnRavenContext.FlatStyle = FlatStyle.Flat;
        btnRavenContext.Font = new Font("Tahoma", 16F);
        btnRavenContext.Location = new Point(422, 15);
        btnRavenContext.Margin = new Padding(3, 2, 3, 2);
        btnRavenContext.Name = "btnRavenContext";
        btnRavenContext.Size = new Size(41, 29);
        btnRavenContext.TabIndex = 31;
        btnRavenContext.Text = "...";
        btnRavenContext.TextAlign = ContentAlignment.TopCenter;
        btnRavenContext.UseVisualStyleBackColor = true;
        btnRavenContext.Click += OnContextMenu_Click;
        // 
        // lblRavenRunning
        // 
        lblRavenRunning.AutoSize = true;
        lblRavenRunning.Font = new Font("Tahoma", 12F);
        lblRavenRunning.ForeColor = Color.Green;
        lblRavenRunning.Location = new Point(54, 51);
        lblRavenRunning.Name = "lblRavenRunning";
        lblRavenRunning.Size = new Size(185, 24);
        lblRavenRunning.TabIndex = 26;
        lblRavenRunning.Text = "Checking if Running";
        // 
        // lblRavenVersion
        // 
        lblRavenVersion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lblRavenVersion.Font = new Font("Tahoma", 10F);
        lblRavenVersion.Location = new Point(291, 21);
        lblRavenVersion.Name = "lblRavenVersion";
        lblRavenVersion.Size = new Size(125, 23);
        lblRavenVersion.TabIndex = 22;
        lblRavenVersion.Text = "Checking Version...";
        lblRavenVersion.TextAlign = ContentAlignment.MiddleRight;
        // 
        // label5
        // 
        label5.AutoSize = true;
        label5.Location = new Point(53, 32);
        label5.Name = "label5";
        label5.Size = new Size(91, 24);
        label5.TabIndex = 1;
        label5.Text = "RavenDB";
        // 
        // pictureBox3
        // 
        pictureBox3.Image = (Image)resources.GetObject("pictureBox3.Image");
        pictureBox3.Location = new Point(3, 21);
        pictureBox3.Margin = new Padding(3, 2, 3, 2);
        pictureBox3.Name = "pictureBox3";
        pictureBox3.Size = new Size(45, 41);
        pictureBox3.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox3.TabIndex = 0;
        pictureBox3.TabStop = false;
        // 
        // lblUpdateAvailable
        // 
        lblUpdateAvailable.AutoSize = true;
        lblUpdateAvailable.Font = new Font("Tahoma", 12F);
        lblUpdateAvailable.Location = new Point(204, 9);
        lblUpdateAvailable.Name = "lblUpdateAvailable";
        lblUpdateAvailable.Size = new Size(161, 24);
        lblUpdateAvailable.TabIndex = 16;
        lblUpdateAvailable.Text = "Update Available";
        lblUpdateAvailable.Visible = false;
        // 
        // lblStatusMessages
        // 
        lblStatusMessages.Location = new Point(3, 0);
        lblStatusMessages.MaximumSize = new Size(415, 65);
        lblStatusMessages.Name = "lblStatusMessages";
        lblStatusMessages.Size = new Size(410, 0);
        lblStatusMessages.TabIndex = 22;
        // 
        // pgbInstallProgress
        // 
        pgbInstallProgress.Location = new Point(3, 2);
        pgbInstallProgress.Margin = new Padding(3, 2, 3, 2);
        pgbInstallProgress.MinimumSize = new Size(470, 0);
        pgbInstallProgress.Name = "pgbInstallProgress";
        pgbInstallProgress.Size = new Size(470, 19);
        pgbInstallProgress.TabIndex = 23;
        pgbInstallProgress.Visible = false;
        // 
        // flpStatus
        // 
        flpStatus.AutoSize = true;
        flpStatus.Controls.Add(lblStatusMessages);
        flpStatus.Controls.Add(pgbInstallProgress);
        flpStatus.Dock = DockStyle.Top;
        flpStatus.FlowDirection = FlowDirection.TopDown;
        flpStatus.Location = new Point(3, 109);
        flpStatus.MinimumSize = new Size(475, 0);
        flpStatus.Name = "flpStatus";
        flpStatus.Size = new Size(476, 23);
        flpStatus.TabIndex = 24;
        // 
        // lblNewestVersion
        // 
        lblNewestVersion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lblNewestVersion.Font = new Font("Tahoma", 10F);
        lblNewestVersion.Location = new Point(338, 9);
        lblNewestVersion.Name = "lblNewestVersion";
        lblNewestVersion.Size = new Size(98, 14);
        lblNewestVersion.TabIndex = 25;
        lblNewestVersion.Text = "0.0.1";
        lblNewestVersion.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // flpMainContainer
        // 
        flpMainContainer.AutoSize = true;
        flpMainContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        flpMainContainer.Controls.Add(panel1);
        flpMainContainer.Controls.Add(flpStatus);
        flpMainContainer.Controls.Add(flpSubInstallers);
        flpMainContainer.Dock = DockStyle.Fill;
        flpMainContainer.FlowDirection = FlowDirection.TopDown;
        flpMainContainer.Location = new Point(13, 12);
        flpMainContainer.MinimumSize = new Size(480, 0);
        flpMainContainer.Name = "flpMainContainer";
        flpMainContainer.WrapContents = false;
        flpMainContainer.Size = new Size(480, 400);
        flpMainContainer.TabIndex = 26;
        // 
        // panel1
        // 
        panel1.Controls.Add(lblCheckingStatus);
        panel1.Controls.Add(btnInstall);
        panel1.Controls.Add(lblUpdateAvailable);
        panel1.Controls.Add(lblNewestVersion);
        panel1.Controls.Add(lnkReleaseNotes);
        panel1.Controls.Add(lblDescription);
        panel1.Controls.Add(pbLogo);
        panel1.Dock = DockStyle.Top;
        panel1.Location = new Point(0, 3);
        panel1.Margin = new Padding(0, 3, 3, 3);
        panel1.Name = "panel1";
        panel1.Size = new Size(479, 100);
        panel1.TabIndex = 25;
        // 
        // lblCheckingStatus
        // 
        lblCheckingStatus.Location = new Point(205, 0);
        lblCheckingStatus.Name = "lblCheckingStatus";
        lblCheckingStatus.Size = new Size(271, 97);
        lblCheckingStatus.TabIndex = 27;
        lblCheckingStatus.Text = "Checking installed status";
        lblCheckingStatus.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // btnInstall
        // 
        btnInstall.Location = new Point(308, 61);
        btnInstall.Name = "btnInstall";
        btnInstall.Size = new Size(168, 36);
        btnInstall.TabIndex = 26;
        btnInstall.Text = "Install";
        btnInstall.UseVisualStyleBackColor = true;
        btnInstall.Visible = false;
        btnInstall.Click += btnInstall_Click;
        // 
        // mnuMoreMain
        // 
        mnuMoreMain.ImageScalingSize = new Size(20, 20);
        mnuMoreMain.Items.AddRange(new ToolStripItem[] { openApplicationToolStripMenuItem, openInstallFolderToolStripMenuItem, viewLogsToolStripMenuItem, stopStartServiceToolStripMenuItem });
        mnuMoreMain.Name = "mnuMoreMain";
        mnuMoreMain.Size = new Size(204, 100);
        // 
        // openApplicationToolStripMenuItem
        // 
        openApplicationToolStripMenuItem.Name = "openApplicationToolStripMenuItem";
        openApplicationToolStripMenuItem.Size = new Size(203, 24);
        openApplicationToolStripMenuItem.Text = "Open Application";
        openApplicationToolStripMenuItem.Click += OnContextMenu_OpenApplication;
        // 
        // openInstallFolderToolStripMenuItem
        // 
        openInstallFolderToolStripMenuItem.Name = "openInstallFolderToolStripMenuItem";
        openInstallFolderToolStripMenuItem.Size = new Size(203, 24);
        openInstallFolderToolStripMenuItem.Text = "Open Install Folder";
        openInstallFolderToolStripMenuItem.Click += OnContextMenu_OpenInstallFolder;
        // 
        // viewLogsToolStripMenuItem
        // 
        viewLogsToolStripMenuItem.Name = "viewLogsToolStripMenuItem";
        viewLogsToolStripMenuItem.Size = new Size(203, 24);
        viewLogsToolStripMenuItem.Text = "View Logs";
        viewLogsToolStripMenuItem.Click += OnContextMenu_OpenLogs;
        // 
        // stopStartServiceToolStripMenuItem
        // 
        stopStartServiceToolStripMenuItem.Name = "stopStartServiceToolStripMenuItem";
        stopStartServiceToolStripMenuItem.Size = new Size(203, 24);
        stopStartServiceToolStripMenuItem.Text = "Stop/Start Service";
        stopStartServiceToolStripMenuItem.Click += stopStartServiceToolStripMenuItem_Click;
        // 
        // EclipseProComponent
        // 
        AutoScaleDimensions = new SizeF(11F, 24F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(flpMainContainer);
        Font = new Font("Tahoma", 12F);
        Margin = new Padding(0);
        MinimumSize = new Size(515, 0);
        Name = "EclipseProComponent";
        Padding = new Padding(13, 12, 13, 12);
        Size = new Size(515, 424);
        ((System.ComponentModel.ISupportInitialize)pbLogo).EndInit();
        grpAgent.ResumeLayout(false);
        grpAgent.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
        grpServer.ResumeLayout(false);
        grpServer.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
        flpSubInstallers.ResumeLayout(false);
        grpRaven.ResumeLayout(false);
        grpRaven.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox3).EndInit();
        flpStatus.ResumeLayout(false);
        flpMainContainer.ResumeLayout(false);
        flpMainContainer.PerformLayout();
        panel1.ResumeLayout(false);
        panel1.PerformLayout();
        mnuMoreMain.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private PictureBox pbLogo;
    private Label lblDescription;
    private LinkLabel lnkReleaseNotes;
    private GroupBox grpAgent;
    private Label label4;
    private PictureBox pictureBox2;
    private GroupBox grpServer;
    private Label label1;
    private PictureBox pictureBox1;
    private FlowLayoutPanel flpSubInstallers;
    private GroupBox grpRaven;
    private Label label5;
    private PictureBox pictureBox3;
    private Label lblUpdateAvailable;
    private Label lblStatusMessages;
    private ProgressBar pgbInstallProgress;
    private Label lblRavenVersion;
    private Label lblRavenRunning;
    private FlowLayoutPanel flpStatus;
    private Label lblEclipseProAgentRunning;
    private Label lblEclipseProServerRunning;
    private Label lblProAgentVersion;
    private Label lblCurrentVersion;
    private Label lblNewestVersion;
    private Button btnServerContext;
    private FlowLayoutPanel flpMainContainer;
    private Button btnAgentContext;
    private Button btnRavenContext;
    private ContextMenuStrip mnuMoreMain;
    private ToolStripMenuItem openApplicationToolStripMenuItem;
    private ToolStripMenuItem openInstallFolderToolStripMenuItem;
    private ToolStripMenuItem viewLogsToolStripMenuItem;
    private ToolStripMenuItem stopStartServiceToolStripMenuItem;
    private Panel panel1;
    private Label lblRavenUpdateAvailable;
    private Button btnInstall;
    private Label lblCheckingStatus;
}
