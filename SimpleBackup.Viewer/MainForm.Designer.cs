namespace SimpleBackup.Viewer
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            refreshTimer = new System.Windows.Forms.Timer(components);
            statusChart = new StatusChart();
            label1 = new System.Windows.Forms.Label();
            noOfFilesLabel = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            megaBytesLabel = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            errorsLabel = new System.Windows.Forms.Label();
            currentFileLabel = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            durationLabel = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            megabytesSecLabel = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            noOfNewExistingFilesLabel = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            diskLabel = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            until = new System.Windows.Forms.Label();
            trayIcon = new System.Windows.Forms.NotifyIcon(components);
            menuStrip = new System.Windows.Forms.MenuStrip();
            fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            windowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            consoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            escLabel = new System.Windows.Forms.Label();
            menuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // refreshTimer
            // 
            refreshTimer.Enabled = true;
            refreshTimer.Interval = 1000;
            refreshTimer.Tick += RefreshTimer_Tick;
            // 
            // statusChart
            // 
            statusChart.BackedUp = 0D;
            statusChart.DiskSize = 100D;
            statusChart.DiskUsed = 0D;
            statusChart.InitialRotation = -225D;
            statusChart.IsClockwise = true;
            statusChart.Location = new System.Drawing.Point(12, 38);
            statusChart.MaxAngle = 270D;
            statusChart.Name = "statusChart";
            statusChart.Size = new System.Drawing.Size(334, 321);
            statusChart.TabIndex = 1;
            statusChart.Total = null;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(362, 53);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(41, 20);
            label1.TabIndex = 2;
            label1.Text = "Files:";
            // 
            // noOfFilesLabel
            // 
            noOfFilesLabel.AutoSize = true;
            noOfFilesLabel.Font = new System.Drawing.Font("Segoe UI", 20F);
            noOfFilesLabel.ForeColor = System.Drawing.Color.Red;
            noOfFilesLabel.Location = new System.Drawing.Point(492, 33);
            noOfFilesLabel.Name = "noOfFilesLabel";
            noOfFilesLabel.Size = new System.Drawing.Size(161, 46);
            noOfFilesLabel.TabIndex = 3;
            noOfFilesLabel.Text = "noOfFiles";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(362, 130);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(85, 20);
            label2.TabIndex = 4;
            label2.Text = "Megabytes:";
            // 
            // megaBytesLabel
            // 
            megaBytesLabel.AutoSize = true;
            megaBytesLabel.Font = new System.Drawing.Font("Segoe UI", 20F);
            megaBytesLabel.ForeColor = System.Drawing.Color.Red;
            megaBytesLabel.Location = new System.Drawing.Point(492, 110);
            megaBytesLabel.Name = "megaBytesLabel";
            megaBytesLabel.Size = new System.Drawing.Size(183, 46);
            megaBytesLabel.TabIndex = 3;
            megaBytesLabel.Text = "megaBytes";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(362, 228);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(50, 20);
            label3.TabIndex = 4;
            label3.Text = "Errors:";
            // 
            // errorsLabel
            // 
            errorsLabel.AutoSize = true;
            errorsLabel.Font = new System.Drawing.Font("Segoe UI", 20F);
            errorsLabel.ForeColor = System.Drawing.Color.Red;
            errorsLabel.Location = new System.Drawing.Point(492, 208);
            errorsLabel.Name = "errorsLabel";
            errorsLabel.Size = new System.Drawing.Size(108, 46);
            errorsLabel.TabIndex = 3;
            errorsLabel.Text = "errors";
            errorsLabel.Click += ErrorsLabel_Click;
            // 
            // currentFileLabel
            // 
            currentFileLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            currentFileLabel.Location = new System.Drawing.Point(29, 413);
            currentFileLabel.Name = "currentFileLabel";
            currentFileLabel.Size = new System.Drawing.Size(740, 124);
            currentFileLabel.TabIndex = 4;
            currentFileLabel.Text = "currentFile";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(362, 277);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(45, 20);
            label4.TabIndex = 4;
            label4.Text = "Time:";
            // 
            // durationLabel
            // 
            durationLabel.AutoSize = true;
            durationLabel.Font = new System.Drawing.Font("Segoe UI", 20F);
            durationLabel.ForeColor = System.Drawing.Color.Red;
            durationLabel.Location = new System.Drawing.Point(492, 257);
            durationLabel.Name = "durationLabel";
            durationLabel.Size = new System.Drawing.Size(87, 46);
            durationLabel.TabIndex = 3;
            durationLabel.Text = "time";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(362, 179);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(97, 20);
            label5.TabIndex = 4;
            label5.Text = "Megabytes/s:";
            // 
            // megabytesSecLabel
            // 
            megabytesSecLabel.AutoSize = true;
            megabytesSecLabel.Font = new System.Drawing.Font("Segoe UI", 20F);
            megabytesSecLabel.ForeColor = System.Drawing.Color.Red;
            megabytesSecLabel.Location = new System.Drawing.Point(492, 159);
            megabytesSecLabel.Name = "megabytesSecLabel";
            megabytesSecLabel.Size = new System.Drawing.Size(210, 46);
            megabytesSecLabel.TabIndex = 3;
            megabytesSecLabel.Text = "megaBytes/s";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(362, 82);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(97, 20);
            label6.TabIndex = 2;
            label6.Text = "new, existing:";
            // 
            // noOfNewExistingFilesLabel
            // 
            noOfNewExistingFilesLabel.AutoSize = true;
            noOfNewExistingFilesLabel.Location = new System.Drawing.Point(496, 82);
            noOfNewExistingFilesLabel.Name = "noOfNewExistingFilesLabel";
            noOfNewExistingFilesLabel.Size = new System.Drawing.Size(152, 20);
            noOfNewExistingFilesLabel.TabIndex = 2;
            noOfNewExistingFilesLabel.Text = "noOfNewExistingFiles";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(362, 355);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(109, 20);
            label7.TabIndex = 4;
            label7.Text = "used/new [GB]:";
            // 
            // diskLabel
            // 
            diskLabel.AutoSize = true;
            diskLabel.Font = new System.Drawing.Font("Segoe UI", 20F);
            diskLabel.ForeColor = System.Drawing.Color.Red;
            diskLabel.Location = new System.Drawing.Point(492, 335);
            diskLabel.Name = "diskLabel";
            diskLabel.Size = new System.Drawing.Size(79, 46);
            diskLabel.TabIndex = 3;
            diskLabel.Text = "disk";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(362, 334);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(102, 20);
            label8.TabIndex = 4;
            label8.Text = "Disk capacity/";
            // 
            // until
            // 
            until.AutoSize = true;
            until.Location = new System.Drawing.Point(496, 306);
            until.Name = "until";
            until.Size = new System.Drawing.Size(38, 20);
            until.TabIndex = 5;
            until.Text = "until";
            // 
            // trayIcon
            // 
            trayIcon.Text = "SimpleBackup";
            trayIcon.Visible = true;
            trayIcon.Click += TrayIcon_Click;
            // 
            // menuStrip
            // 
            menuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileToolStripMenuItem, windowToolStripMenuItem });
            menuStrip.Location = new System.Drawing.Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Size = new System.Drawing.Size(800, 28);
            menuStrip.TabIndex = 6;
            menuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { exitToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new System.Drawing.Size(46, 24);
            fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
            exitToolStripMenuItem.Text = "&Exit";
            exitToolStripMenuItem.Click += ExitToolStripMenuItem_Click;
            // 
            // windowToolStripMenuItem
            // 
            windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { consoleToolStripMenuItem });
            windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            windowToolStripMenuItem.Size = new System.Drawing.Size(78, 24);
            windowToolStripMenuItem.Text = "&Window";
            // 
            // consoleToolStripMenuItem
            // 
            consoleToolStripMenuItem.Checked = true;
            consoleToolStripMenuItem.CheckOnClick = true;
            consoleToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            consoleToolStripMenuItem.Name = "consoleToolStripMenuItem";
            consoleToolStripMenuItem.Size = new System.Drawing.Size(145, 26);
            consoleToolStripMenuItem.Text = "&Console";
            consoleToolStripMenuItem.Click += ConsoleToolStripMenuItem_Click;
            // 
            // escLabel
            // 
            escLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            escLabel.AutoSize = true;
            escLabel.Location = new System.Drawing.Point(29, 555);
            escLabel.Name = "escLabel";
            escLabel.Size = new System.Drawing.Size(276, 20);
            escLabel.TabIndex = 7;
            escLabel.Text = "Press <Esc> to minimize window to tray.";
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 584);
            Controls.Add(escLabel);
            Controls.Add(until);
            Controls.Add(currentFileLabel);
            Controls.Add(label8);
            Controls.Add(label7);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label5);
            Controls.Add(label2);
            Controls.Add(diskLabel);
            Controls.Add(durationLabel);
            Controls.Add(errorsLabel);
            Controls.Add(megabytesSecLabel);
            Controls.Add(megaBytesLabel);
            Controls.Add(noOfFilesLabel);
            Controls.Add(noOfNewExistingFilesLabel);
            Controls.Add(label6);
            Controls.Add(label1);
            Controls.Add(statusChart);
            Controls.Add(menuStrip);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            KeyPreview = true;
            MainMenuStrip = menuStrip;
            Name = "MainForm";
            Text = "SimpleBackup";
            FormClosing += MainForm_FormClosing;
            Shown += MainForm_Shown;
            KeyDown += MainForm_KeyDown;
            Resize += MainForm_Resize;
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Timer refreshTimer;
        private StatusChart statusChart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label noOfFilesLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label megaBytesLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label errorsLabel;
        private System.Windows.Forms.Label currentFileLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label durationLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label megabytesSecLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label noOfNewExistingFilesLabel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label diskLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label until;
        private System.Windows.Forms.NotifyIcon trayIcon;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem consoleToolStripMenuItem;
        private System.Windows.Forms.Label escLabel;
    }
}
