namespace DRADEREX.Eclipse.Toolbox
{
    partial class MainWindow
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel mainPanel;
        private EclipseClassicComponent eclipseClassicComponent;
        private System.Windows.Forms.Button btnUpdateAll;
        private System.Windows.Forms.Label lblErrors;
        private EclipseProComponent eclipseProComponent;
        private System.Windows.Forms.Panel supervisorPanel;
        private SupervisorComponent supervisorComponent;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            groupBox1 = new System.Windows.Forms.GroupBox();
            btnUpdateAll = new System.Windows.Forms.Button();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            supervisorPanel = new System.Windows.Forms.Panel();
            mainPanel = new System.Windows.Forms.Panel();
            lblErrors = new System.Windows.Forms.Label();
            eclipseClassicComponent = new EclipseClassicComponent();
            eclipseProComponent = new EclipseProComponent();
            supervisorComponent = new SupervisorComponent();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            supervisorPanel.SuspendLayout();
            mainPanel.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(btnUpdateAll);
            groupBox1.Controls.Add(pictureBox1);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            groupBox1.Location = new System.Drawing.Point(0, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(630, 114);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            groupBox1.Text = "DRADEREX Eclipse Toolbox";
            // 
            // btnUpdateAll
            // 
            btnUpdateAll.Location = new System.Drawing.Point(435, 48);
            btnUpdateAll.Name = "btnUpdateAll";
            btnUpdateAll.Size = new System.Drawing.Size(168, 31);
            btnUpdateAll.TabIndex = 21;
            btnUpdateAll.Text = "Update";
            btnUpdateAll.UseVisualStyleBackColor = true;
            btnUpdateAll.Visible = false;
            btnUpdateAll.Click += btnUpdateAll_Click;
            // 
            // supervisorPanel
            // 
            supervisorPanel.Controls.Add(supervisorComponent);
            supervisorPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            supervisorPanel.Location = new System.Drawing.Point(0, 600);
            supervisorPanel.MinimumSize = new System.Drawing.Size(0, 200);
            supervisorPanel.Name = "supervisorPanel";
            supervisorPanel.Padding = new System.Windows.Forms.Padding(10);
            supervisorPanel.Size = new System.Drawing.Size(630, 200);
            supervisorPanel.TabIndex = 8;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new System.Drawing.Point(6, 29);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(257, 79);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // mainPanel
            // 
            mainPanel.AutoScroll = true;
            mainPanel.Controls.Add(lblErrors);
            mainPanel.Controls.Add(eclipseClassicComponent);
            mainPanel.Controls.Add(eclipseProComponent);
            mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            mainPanel.Location = new System.Drawing.Point(0, 114);
            mainPanel.Name = "mainPanel";
            mainPanel.Size = new System.Drawing.Size(630, 486);
            mainPanel.TabIndex = 0;
            // 
            // lblErrors
            // 
            lblErrors.AutoEllipsis = true;
            lblErrors.CausesValidation = false;
            lblErrors.Dock = System.Windows.Forms.DockStyle.Top;
            lblErrors.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblErrors.Location = new System.Drawing.Point(3, 0);
            lblErrors.MaximumSize = new System.Drawing.Size(521, 200);
            lblErrors.Name = "lblErrors";
            lblErrors.Size = new System.Drawing.Size(521, 147);
            lblErrors.TabIndex = 24;
            lblErrors.Text = resources.GetString("lblErrors.Text");
            lblErrors.Visible = false;
            // 
            // eclipseClassicComponent
            // 
            eclipseClassicComponent.Font = new System.Drawing.Font("Tahoma", 14.25F);
            eclipseClassicComponent.Location = new System.Drawing.Point(10, 50);
            eclipseClassicComponent.Name = "eclipseClassicComponent";
            eclipseClassicComponent.Size = new System.Drawing.Size(600, 150);
            eclipseClassicComponent.TabIndex = 3;
            // 
            // eclipseProComponent
            // 
            eclipseProComponent.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            eclipseProComponent.Location = new System.Drawing.Point(10, 210);
            eclipseProComponent.Name = "eclipseProComponent";
            eclipseProComponent.Size = new System.Drawing.Size(600, 150);
            eclipseProComponent.TabIndex = 4;
            // 
            // supervisorComponent
            // 
            supervisorComponent.Dock = System.Windows.Forms.DockStyle.Fill;
            supervisorComponent.Font = new System.Drawing.Font("Tahoma", 14.25F);
            supervisorComponent.Location = new System.Drawing.Point(10, 10);
            supervisorComponent.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            supervisorComponent.MinimumSize = new System.Drawing.Size(515, 100);
            supervisorComponent.Name = "supervisorComponent";
            supervisorComponent.Size = new System.Drawing.Size(610, 100);
            supervisorComponent.TabIndex = 5;
            // 
            // MainWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(13F, 29F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(630, 853);
            Controls.Add(mainPanel);
            Controls.Add(supervisorPanel);
            Controls.Add(groupBox1);
            Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Name = "MainWindow";
            Text = "DRADEREX Eclipse Toolbox";
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            supervisorPanel.ResumeLayout(false);
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
