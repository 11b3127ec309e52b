namespace DosiBase.Forms
{
    partial class Autosense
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autosense));
            this.lStatus = new System.Windows.Forms.Label();
            this.tbLog = new System.Windows.Forms.TextBox();
            this.btnSignOut = new System.Windows.Forms.Button();
            this.lDose1Result1 = new System.Windows.Forms.Label();
            this.lDose1Result2 = new System.Windows.Forms.Label();
            this.panelDeissue = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.lResultDosimeter = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblUnitDosePeak3 = new System.Windows.Forms.Label();
            this.lblUnitDosePeak2 = new System.Windows.Forms.Label();
            this.lblUnitDose3 = new System.Windows.Forms.Label();
            this.lblUnitDose2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lDose3Name = new System.Windows.Forms.Label();
            this.lDose3Result2 = new System.Windows.Forms.Label();
            this.lDose3Result1 = new System.Windows.Forms.Label();
            this.lblUnitDosePeak = new System.Windows.Forms.Label();
            this.lblUnitDose = new System.Windows.Forms.Label();
            this.lResultName = new System.Windows.Forms.Label();
            this.lPeak = new System.Windows.Forms.Label();
            this.lDose2Name = new System.Windows.Forms.Label();
            this.lDose1Name = new System.Windows.Forms.Label();
            this.lDose2Result2 = new System.Windows.Forms.Label();
            this.lDose2Result1 = new System.Windows.Forms.Label();
            this.lSystemStatus = new System.Windows.Forms.Label();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.lTime = new System.Windows.Forms.Label();
            this.pictureOffline = new System.Windows.Forms.PictureBox();
            this.pictureRelay = new System.Windows.Forms.PictureBox();
            this.pictureOnline = new System.Windows.Forms.PictureBox();
            this.bRecreateIssueTable = new System.Windows.Forms.Button();
            this.IMessageBox = new System.Windows.Forms.Label();
            this.timerMessage = new System.Windows.Forms.Timer(this.components);
            this.panelIssue = new System.Windows.Forms.Panel();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lvDeviceAlarmThreshold = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.lvTasksImages = new System.Windows.Forms.ImageList(this.components);
            this.lblDeviceAlarmThreshold = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lIssueDosimeter = new System.Windows.Forms.Label();
            this.lIssueName = new System.Windows.Forms.Label();
            this.timerTime = new System.Windows.Forms.Timer(this.components);
            this.label18 = new System.Windows.Forms.Label();
            this.panelSelectOperation = new System.Windows.Forms.Panel();
            this.bDeIssue = new System.Windows.Forms.Button();
            this.bIssue = new System.Windows.Forms.Button();
            this.panelEPD = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panelIDCard = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label8 = new System.Windows.Forms.Label();
            this.panelDisabled = new System.Windows.Forms.Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label11 = new System.Windows.Forms.Label();
            this.pictureProgress = new System.Windows.Forms.PictureBox();
            this.lVersion = new System.Windows.Forms.Label();
            this.panelDeissue.SuspendLayout();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureOffline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureOnline)).BeginInit();
            this.panelIssue.SuspendLayout();
            this.panelSelectOperation.SuspendLayout();
            this.panelEPD.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelIDCard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panelDisabled.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // lStatus
            // 
            this.lStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lStatus.BackColor = System.Drawing.Color.SteelBlue;
            this.lStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold);
            this.lStatus.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.lStatus.Location = new System.Drawing.Point(1, 10);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(2054, 99);
            this.lStatus.TabIndex = 0;
            this.lStatus.Text = "...initializing...";
            this.lStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tbLog
            // 
            this.tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.tbLog.Location = new System.Drawing.Point(12, 857);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLog.Size = new System.Drawing.Size(2030, 247);
            this.tbLog.TabIndex = 1;
            this.tbLog.TabStop = false;
            // 
            // btnSignOut
            // 
            this.btnSignOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSignOut.Location = new System.Drawing.Point(1882, 9);
            this.btnSignOut.Margin = new System.Windows.Forms.Padding(2);
            this.btnSignOut.Name = "btnSignOut";
            this.btnSignOut.Size = new System.Drawing.Size(49, 38);
            this.btnSignOut.TabIndex = 2;
            this.btnSignOut.Text = "Exit";
            this.btnSignOut.UseVisualStyleBackColor = false;
            this.btnSignOut.Click += new System.EventHandler(this.btnSignOut_Click);
            // 
            // lDose1Result1
            // 
            this.lDose1Result1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose1Result1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lDose1Result1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lDose1Result1.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold);
            this.lDose1Result1.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lDose1Result1.Location = new System.Drawing.Point(390, 254);
            this.lDose1Result1.Name = "lDose1Result1";
            this.lDose1Result1.Size = new System.Drawing.Size(184, 71);
            this.lDose1Result1.TabIndex = 3;
            this.lDose1Result1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lDose1Result2
            // 
            this.lDose1Result2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose1Result2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lDose1Result2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lDose1Result2.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold);
            this.lDose1Result2.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lDose1Result2.Location = new System.Drawing.Point(761, 254);
            this.lDose1Result2.Name = "lDose1Result2";
            this.lDose1Result2.Size = new System.Drawing.Size(184, 71);
            this.lDose1Result2.TabIndex = 5;
            this.lDose1Result2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelDeissue
            // 
            this.panelDeissue.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelDeissue.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelDeissue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDeissue.Controls.Add(this.label7);
            this.panelDeissue.Controls.Add(this.lResultDosimeter);
            this.panelDeissue.Controls.Add(this.label10);
            this.panelDeissue.Controls.Add(this.label9);
            this.panelDeissue.Controls.Add(this.lblUnitDosePeak3);
            this.panelDeissue.Controls.Add(this.lblUnitDosePeak2);
            this.panelDeissue.Controls.Add(this.lblUnitDose3);
            this.panelDeissue.Controls.Add(this.lblUnitDose2);
            this.panelDeissue.Controls.Add(this.label3);
            this.panelDeissue.Controls.Add(this.label2);
            this.panelDeissue.Controls.Add(this.lDose3Name);
            this.panelDeissue.Controls.Add(this.lDose3Result2);
            this.panelDeissue.Controls.Add(this.lDose3Result1);
            this.panelDeissue.Controls.Add(this.lblUnitDosePeak);
            this.panelDeissue.Controls.Add(this.lblUnitDose);
            this.panelDeissue.Controls.Add(this.lResultName);
            this.panelDeissue.Controls.Add(this.lPeak);
            this.panelDeissue.Controls.Add(this.lDose2Name);
            this.panelDeissue.Controls.Add(this.lDose1Name);
            this.panelDeissue.Controls.Add(this.lDose2Result2);
            this.panelDeissue.Controls.Add(this.lDose1Result2);
            this.panelDeissue.Controls.Add(this.lDose2Result1);
            this.panelDeissue.Controls.Add(this.lDose1Result1);
            this.panelDeissue.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelDeissue.Location = new System.Drawing.Point(53, 128);
            this.panelDeissue.Name = "panelDeissue";
            this.panelDeissue.Size = new System.Drawing.Size(1161, 573);
            this.panelDeissue.TabIndex = 7;
            this.panelDeissue.Visible = false;
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold);
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.Location = new System.Drawing.Point(226, 94);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(138, 29);
            this.label7.TabIndex = 30;
            this.label7.Text = "Dosimeter";
            // 
            // lResultDosimeter
            // 
            this.lResultDosimeter.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lResultDosimeter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lResultDosimeter.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this.lResultDosimeter.ForeColor = System.Drawing.Color.Indigo;
            this.lResultDosimeter.Location = new System.Drawing.Point(390, 82);
            this.lResultDosimeter.Name = "lResultDosimeter";
            this.lResultDosimeter.Size = new System.Drawing.Size(186, 63);
            this.lResultDosimeter.TabIndex = 29;
            this.lResultDosimeter.Text = "dosimeter...";
            this.lResultDosimeter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
            this.label10.ForeColor = System.Drawing.Color.Black;
            this.label10.Location = new System.Drawing.Point(694, 477);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(62, 24);
            this.label10.TabIndex = 28;
            this.label10.Text = " Peak";
            // 
            // label9
            // 
            this.label9.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.Location = new System.Drawing.Point(693, 375);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(62, 24);
            this.label9.TabIndex = 27;
            this.label9.Text = " Peak";
            // 
            // lblUnitDosePeak3
            // 
            this.lblUnitDosePeak3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblUnitDosePeak3.AutoSize = true;
            this.lblUnitDosePeak3.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lblUnitDosePeak3.ForeColor = System.Drawing.Color.Gray;
            this.lblUnitDosePeak3.Location = new System.Drawing.Point(951, 482);
            this.lblUnitDosePeak3.Name = "lblUnitDosePeak3";
            this.lblUnitDosePeak3.Size = new System.Drawing.Size(55, 29);
            this.lblUnitDosePeak3.TabIndex = 26;
            this.lblUnitDosePeak3.Text = "Unit";
            // 
            // lblUnitDosePeak2
            // 
            this.lblUnitDosePeak2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblUnitDosePeak2.AutoSize = true;
            this.lblUnitDosePeak2.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lblUnitDosePeak2.ForeColor = System.Drawing.Color.Gray;
            this.lblUnitDosePeak2.Location = new System.Drawing.Point(951, 371);
            this.lblUnitDosePeak2.Name = "lblUnitDosePeak2";
            this.lblUnitDosePeak2.Size = new System.Drawing.Size(55, 29);
            this.lblUnitDosePeak2.TabIndex = 25;
            this.lblUnitDosePeak2.Text = "Unit";
            // 
            // lblUnitDose3
            // 
            this.lblUnitDose3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblUnitDose3.AutoSize = true;
            this.lblUnitDose3.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lblUnitDose3.ForeColor = System.Drawing.Color.Gray;
            this.lblUnitDose3.Location = new System.Drawing.Point(582, 472);
            this.lblUnitDose3.Name = "lblUnitDose3";
            this.lblUnitDose3.Size = new System.Drawing.Size(55, 29);
            this.lblUnitDose3.TabIndex = 24;
            this.lblUnitDose3.Text = "Unit";
            // 
            // lblUnitDose2
            // 
            this.lblUnitDose2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblUnitDose2.AutoSize = true;
            this.lblUnitDose2.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lblUnitDose2.ForeColor = System.Drawing.Color.Gray;
            this.lblUnitDose2.Location = new System.Drawing.Point(582, 375);
            this.lblUnitDose2.Name = "lblUnitDose2";
            this.lblUnitDose2.Size = new System.Drawing.Size(55, 29);
            this.lblUnitDose2.TabIndex = 23;
            this.lblUnitDose2.Text = "Unit";
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(226, 175);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 29);
            this.label3.TabIndex = 22;
            this.label3.Text = "Person";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 26F);
            this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(1159, 39);
            this.label2.TabIndex = 21;
            this.label2.Text = "Return your dosimeter";
            this.label2.Visible = false;
            // 
            // lDose3Name
            // 
            this.lDose3Name.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose3Name.AutoSize = true;
            this.lDose3Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold);
            this.lDose3Name.ForeColor = System.Drawing.Color.Black;
            this.lDose3Name.Location = new System.Drawing.Point(225, 473);
            this.lDose3Name.Name = "lDose3Name";
            this.lDose3Name.Size = new System.Drawing.Size(82, 31);
            this.lDose3Name.TabIndex = 20;
            this.lDose3Name.Text = "Doz3";
            // 
            // lDose3Result2
            // 
            this.lDose3Result2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose3Result2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lDose3Result2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lDose3Result2.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold);
            this.lDose3Result2.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lDose3Result2.Location = new System.Drawing.Point(761, 450);
            this.lDose3Result2.Name = "lDose3Result2";
            this.lDose3Result2.Size = new System.Drawing.Size(184, 77);
            this.lDose3Result2.TabIndex = 19;
            this.lDose3Result2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lDose3Result1
            // 
            this.lDose3Result1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose3Result1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lDose3Result1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lDose3Result1.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold);
            this.lDose3Result1.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lDose3Result1.Location = new System.Drawing.Point(390, 450);
            this.lDose3Result1.Name = "lDose3Result1";
            this.lDose3Result1.Size = new System.Drawing.Size(184, 77);
            this.lDose3Result1.TabIndex = 18;
            this.lDose3Result1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblUnitDosePeak
            // 
            this.lblUnitDosePeak.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblUnitDosePeak.AutoSize = true;
            this.lblUnitDosePeak.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lblUnitDosePeak.ForeColor = System.Drawing.Color.Gray;
            this.lblUnitDosePeak.Location = new System.Drawing.Point(951, 273);
            this.lblUnitDosePeak.Name = "lblUnitDosePeak";
            this.lblUnitDosePeak.Size = new System.Drawing.Size(55, 29);
            this.lblUnitDosePeak.TabIndex = 15;
            this.lblUnitDosePeak.Text = "Unit";
            // 
            // lblUnitDose
            // 
            this.lblUnitDose.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblUnitDose.AutoSize = true;
            this.lblUnitDose.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lblUnitDose.ForeColor = System.Drawing.Color.Gray;
            this.lblUnitDose.Location = new System.Drawing.Point(582, 273);
            this.lblUnitDose.Name = "lblUnitDose";
            this.lblUnitDose.Size = new System.Drawing.Size(55, 29);
            this.lblUnitDose.TabIndex = 13;
            this.lblUnitDose.Text = "Unit";
            // 
            // lResultName
            // 
            this.lResultName.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lResultName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lResultName.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this.lResultName.ForeColor = System.Drawing.Color.Indigo;
            this.lResultName.Location = new System.Drawing.Point(390, 162);
            this.lResultName.Name = "lResultName";
            this.lResultName.Size = new System.Drawing.Size(553, 63);
            this.lResultName.TabIndex = 11;
            this.lResultName.Text = "name...";
            this.lResultName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lPeak
            // 
            this.lPeak.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lPeak.AutoSize = true;
            this.lPeak.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
            this.lPeak.ForeColor = System.Drawing.Color.Black;
            this.lPeak.Location = new System.Drawing.Point(693, 278);
            this.lPeak.Name = "lPeak";
            this.lPeak.Size = new System.Drawing.Size(62, 24);
            this.lPeak.TabIndex = 9;
            this.lPeak.Text = " Peak";
            // 
            // lDose2Name
            // 
            this.lDose2Name.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose2Name.AutoSize = true;
            this.lDose2Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold);
            this.lDose2Name.ForeColor = System.Drawing.Color.Black;
            this.lDose2Name.Location = new System.Drawing.Point(225, 371);
            this.lDose2Name.Name = "lDose2Name";
            this.lDose2Name.Size = new System.Drawing.Size(82, 31);
            this.lDose2Name.TabIndex = 8;
            this.lDose2Name.Text = "Doz2";
            // 
            // lDose1Name
            // 
            this.lDose1Name.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose1Name.AutoSize = true;
            this.lDose1Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold);
            this.lDose1Name.ForeColor = System.Drawing.Color.Black;
            this.lDose1Name.Location = new System.Drawing.Point(226, 254);
            this.lDose1Name.Name = "lDose1Name";
            this.lDose1Name.Size = new System.Drawing.Size(76, 29);
            this.lDose1Name.TabIndex = 7;
            this.lDose1Name.Text = "Doz1";
            // 
            // lDose2Result2
            // 
            this.lDose2Result2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose2Result2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lDose2Result2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lDose2Result2.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold);
            this.lDose2Result2.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lDose2Result2.Location = new System.Drawing.Point(761, 353);
            this.lDose2Result2.Name = "lDose2Result2";
            this.lDose2Result2.Size = new System.Drawing.Size(184, 77);
            this.lDose2Result2.TabIndex = 6;
            this.lDose2Result2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lDose2Result1
            // 
            this.lDose2Result1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lDose2Result1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.lDose2Result1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lDose2Result1.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold);
            this.lDose2Result1.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lDose2Result1.Location = new System.Drawing.Point(392, 353);
            this.lDose2Result1.Name = "lDose2Result1";
            this.lDose2Result1.Size = new System.Drawing.Size(184, 77);
            this.lDose2Result1.TabIndex = 4;
            this.lDose2Result1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lSystemStatus
            // 
            this.lSystemStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lSystemStatus.AutoSize = true;
            this.lSystemStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lSystemStatus.Location = new System.Drawing.Point(219, 20);
            this.lSystemStatus.Name = "lSystemStatus";
            this.lSystemStatus.Size = new System.Drawing.Size(84, 20);
            this.lSystemStatus.TabIndex = 8;
            this.lSystemStatus.Text = "Status: Ok";
            this.lSystemStatus.Visible = false;
            // 
            // panelHeader
            // 
            this.panelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelHeader.BackColor = System.Drawing.Color.DeepSkyBlue;
            this.panelHeader.Controls.Add(this.lTime);
            this.panelHeader.Controls.Add(this.pictureOffline);
            this.panelHeader.Controls.Add(this.pictureRelay);
            this.panelHeader.Controls.Add(this.pictureOnline);
            this.panelHeader.Controls.Add(this.bRecreateIssueTable);
            this.panelHeader.Controls.Add(this.lSystemStatus);
            this.panelHeader.Controls.Add(this.btnSignOut);
            this.panelHeader.Location = new System.Drawing.Point(-1, 971);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(1944, 54);
            this.panelHeader.TabIndex = 9;
            // 
            // lTime
            // 
            this.lTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lTime.Location = new System.Drawing.Point(1732, 10);
            this.lTime.Name = "lTime";
            this.lTime.Size = new System.Drawing.Size(145, 33);
            this.lTime.TabIndex = 12;
            this.lTime.Text = ".";
            // 
            // pictureOffline
            // 
            this.pictureOffline.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureOffline.Image = ((System.Drawing.Image)(resources.GetObject("pictureOffline.Image")));
            this.pictureOffline.Location = new System.Drawing.Point(12, 2);
            this.pictureOffline.Name = "pictureOffline";
            this.pictureOffline.Size = new System.Drawing.Size(53, 50);
            this.pictureOffline.TabIndex = 12;
            this.pictureOffline.TabStop = false;
            this.pictureOffline.Visible = false;
            // 
            // pictureRelay
            // 
            this.pictureRelay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureRelay.Image = ((System.Drawing.Image)(resources.GetObject("pictureRelay.Image")));
            this.pictureRelay.Location = new System.Drawing.Point(75, 3);
            this.pictureRelay.Name = "pictureRelay";
            this.pictureRelay.Size = new System.Drawing.Size(64, 51);
            this.pictureRelay.TabIndex = 11;
            this.pictureRelay.TabStop = false;
            this.pictureRelay.Visible = false;
            // 
            // pictureOnline
            // 
            this.pictureOnline.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureOnline.Image = ((System.Drawing.Image)(resources.GetObject("pictureOnline.Image")));
            this.pictureOnline.Location = new System.Drawing.Point(13, 2);
            this.pictureOnline.Name = "pictureOnline";
            this.pictureOnline.Size = new System.Drawing.Size(56, 45);
            this.pictureOnline.TabIndex = 10;
            this.pictureOnline.TabStop = false;
            // 
            // bRecreateIssueTable
            // 
            this.bRecreateIssueTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bRecreateIssueTable.Location = new System.Drawing.Point(1600, 8);
            this.bRecreateIssueTable.Name = "bRecreateIssueTable";
            this.bRecreateIssueTable.Size = new System.Drawing.Size(62, 39);
            this.bRecreateIssueTable.TabIndex = 9;
            this.bRecreateIssueTable.Text = "Go";
            this.bRecreateIssueTable.UseVisualStyleBackColor = true;
            this.bRecreateIssueTable.Visible = false;
            this.bRecreateIssueTable.Click += new System.EventHandler(this.bRecreateIssueTable_Click);
            // 
            // IMessageBox
            // 
            this.IMessageBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.IMessageBox.BackColor = System.Drawing.Color.LightYellow;
            this.IMessageBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.IMessageBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F);
            this.IMessageBox.Location = new System.Drawing.Point(53, 710);
            this.IMessageBox.Name = "IMessageBox";
            this.IMessageBox.Size = new System.Drawing.Size(1161, 140);
            this.IMessageBox.TabIndex = 10;
            this.IMessageBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.IMessageBox.Visible = false;
            this.IMessageBox.TextChanged += new System.EventHandler(this.IMessageBox_TextChanged);
            // 
            // timerMessage
            // 
            this.timerMessage.Tick += new System.EventHandler(this.timerMessage_Tick);
            // 
            // panelIssue
            // 
            this.panelIssue.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelIssue.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelIssue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelIssue.Controls.Add(this.bCancel);
            this.panelIssue.Controls.Add(this.bOK);
            this.panelIssue.Controls.Add(this.label6);
            this.panelIssue.Controls.Add(this.label1);
            this.panelIssue.Controls.Add(this.lvDeviceAlarmThreshold);
            this.panelIssue.Controls.Add(this.lblDeviceAlarmThreshold);
            this.panelIssue.Controls.Add(this.label4);
            this.panelIssue.Controls.Add(this.lIssueDosimeter);
            this.panelIssue.Controls.Add(this.lIssueName);
            this.panelIssue.Location = new System.Drawing.Point(1248, 128);
            this.panelIssue.Name = "panelIssue";
            this.panelIssue.Size = new System.Drawing.Size(1161, 573);
            this.panelIssue.TabIndex = 11;
            this.panelIssue.Visible = false;
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.BackColor = System.Drawing.Color.LightSalmon;
            this.bCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F);
            this.bCancel.Location = new System.Drawing.Point(742, 432);
            this.bCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(200, 112);
            this.bCancel.TabIndex = 31;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = false;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bOK
            // 
            this.bOK.BackColor = System.Drawing.Color.Chartreuse;
            this.bOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F);
            this.bOK.Location = new System.Drawing.Point(191, 432);
            this.bOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(200, 112);
            this.bOK.TabIndex = 30;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = false;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold);
            this.label6.ForeColor = System.Drawing.Color.Black;
            this.label6.Location = new System.Drawing.Point(154, 95);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(138, 29);
            this.label6.TabIndex = 29;
            this.label6.Text = "Dosimeter";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 26F);
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(1159, 39);
            this.label1.TabIndex = 28;
            this.label1.Text = "Take your dosimeter";
            this.label1.Visible = false;
            // 
            // lvDeviceAlarmThreshold
            // 
            this.lvDeviceAlarmThreshold.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvDeviceAlarmThreshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.lvDeviceAlarmThreshold.HideSelection = false;
            this.lvDeviceAlarmThreshold.LargeImageList = this.lvTasksImages;
            this.lvDeviceAlarmThreshold.Location = new System.Drawing.Point(110, 255);
            this.lvDeviceAlarmThreshold.Name = "lvDeviceAlarmThreshold";
            this.lvDeviceAlarmThreshold.Size = new System.Drawing.Size(944, 150);
            this.lvDeviceAlarmThreshold.TabIndex = 25;
            this.lvDeviceAlarmThreshold.UseCompatibleStateImageBehavior = false;
            // 
            // lvTasksImages
            // 
            this.lvTasksImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("lvTasksImages.ImageStream")));
            this.lvTasksImages.TransparentColor = System.Drawing.Color.Transparent;
            this.lvTasksImages.Images.SetKeyName(0, "cancel-64.png");
            this.lvTasksImages.Images.SetKeyName(1, "task-96.png");
            // 
            // lblDeviceAlarmThreshold
            // 
            this.lblDeviceAlarmThreshold.AutoSize = true;
            this.lblDeviceAlarmThreshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold);
            this.lblDeviceAlarmThreshold.ForeColor = System.Drawing.Color.Black;
            this.lblDeviceAlarmThreshold.Location = new System.Drawing.Point(30, 321);
            this.lblDeviceAlarmThreshold.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDeviceAlarmThreshold.Name = "lblDeviceAlarmThreshold";
            this.lblDeviceAlarmThreshold.Size = new System.Drawing.Size(62, 26);
            this.lblDeviceAlarmThreshold.TabIndex = 26;
            this.lblDeviceAlarmThreshold.Text = "Task";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold);
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(154, 176);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(99, 29);
            this.label4.TabIndex = 23;
            this.label4.Text = "Person";
            // 
            // lIssueDosimeter
            // 
            this.lIssueDosimeter.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lIssueDosimeter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lIssueDosimeter.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this.lIssueDosimeter.ForeColor = System.Drawing.Color.Indigo;
            this.lIssueDosimeter.Location = new System.Drawing.Point(313, 83);
            this.lIssueDosimeter.Name = "lIssueDosimeter";
            this.lIssueDosimeter.Size = new System.Drawing.Size(224, 63);
            this.lIssueDosimeter.TabIndex = 13;
            this.lIssueDosimeter.Text = "dosimeter...";
            this.lIssueDosimeter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lIssueName
            // 
            this.lIssueName.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lIssueName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lIssueName.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F);
            this.lIssueName.ForeColor = System.Drawing.Color.Indigo;
            this.lIssueName.Location = new System.Drawing.Point(313, 154);
            this.lIssueName.Name = "lIssueName";
            this.lIssueName.Size = new System.Drawing.Size(452, 63);
            this.lIssueName.TabIndex = 12;
            this.lIssueName.Text = "name...";
            this.lIssueName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timerTime
            // 
            this.timerTime.Enabled = true;
            this.timerTime.Interval = 1000;
            this.timerTime.Tick += new System.EventHandler(this.timerTime_Tick);
            // 
            // label18
            // 
            this.label18.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label18.Dock = System.Windows.Forms.DockStyle.Top;
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 26F);
            this.label18.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label18.Location = new System.Drawing.Point(0, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(1159, 39);
            this.label18.TabIndex = 21;
            this.label18.Visible = false;
            // 
            // panelSelectOperation
            // 
            this.panelSelectOperation.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelSelectOperation.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelSelectOperation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSelectOperation.Controls.Add(this.bDeIssue);
            this.panelSelectOperation.Controls.Add(this.bIssue);
            this.panelSelectOperation.Controls.Add(this.label18);
            this.panelSelectOperation.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelSelectOperation.Location = new System.Drawing.Point(272, 602);
            this.panelSelectOperation.Name = "panelSelectOperation";
            this.panelSelectOperation.Size = new System.Drawing.Size(1161, 573);
            this.panelSelectOperation.TabIndex = 12;
            this.panelSelectOperation.Visible = false;
            // 
            // bDeIssue
            // 
            this.bDeIssue.BackColor = System.Drawing.Color.SteelBlue;
            this.bDeIssue.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.bDeIssue.Location = new System.Drawing.Point(673, 80);
            this.bDeIssue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bDeIssue.Name = "bDeIssue";
            this.bDeIssue.Size = new System.Drawing.Size(410, 433);
            this.bDeIssue.TabIndex = 32;
            this.bDeIssue.Text = "Return";
            this.bDeIssue.UseVisualStyleBackColor = false;
            this.bDeIssue.Click += new System.EventHandler(this.bDeIssue_Click);
            // 
            // bIssue
            // 
            this.bIssue.BackColor = System.Drawing.Color.SteelBlue;
            this.bIssue.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.bIssue.Location = new System.Drawing.Point(93, 78);
            this.bIssue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bIssue.Name = "bIssue";
            this.bIssue.Size = new System.Drawing.Size(410, 433);
            this.bIssue.TabIndex = 31;
            this.bIssue.Text = "Take";
            this.bIssue.UseVisualStyleBackColor = false;
            this.bIssue.Click += new System.EventHandler(this.bIssue_Click);
            // 
            // panelEPD
            // 
            this.panelEPD.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelEPD.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelEPD.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelEPD.Controls.Add(this.pictureBox1);
            this.panelEPD.Controls.Add(this.label5);
            this.panelEPD.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelEPD.Location = new System.Drawing.Point(1247, 226);
            this.panelEPD.Name = "panelEPD";
            this.panelEPD.Size = new System.Drawing.Size(1161, 573);
            this.panelEPD.TabIndex = 13;
            this.panelEPD.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(346, 42);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(513, 504);
            this.pictureBox1.TabIndex = 22;
            this.pictureBox1.TabStop = false;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 26F);
            this.label5.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(1159, 39);
            this.label5.TabIndex = 21;
            this.label5.Visible = false;
            // 
            // panelIDCard
            // 
            this.panelIDCard.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelIDCard.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelIDCard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelIDCard.Controls.Add(this.pictureBox2);
            this.panelIDCard.Controls.Add(this.label8);
            this.panelIDCard.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelIDCard.Location = new System.Drawing.Point(1614, 402);
            this.panelIDCard.Name = "panelIDCard";
            this.panelIDCard.Size = new System.Drawing.Size(1161, 573);
            this.panelIDCard.TabIndex = 14;
            this.panelIDCard.Visible = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::DosiBase.Properties.Resources.person;
            this.pictureBox2.Location = new System.Drawing.Point(311, 78);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(513, 453);
            this.pictureBox2.TabIndex = 22;
            this.pictureBox2.TabStop = false;
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label8.Dock = System.Windows.Forms.DockStyle.Top;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 26F);
            this.label8.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label8.Location = new System.Drawing.Point(0, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(1159, 39);
            this.label8.TabIndex = 21;
            this.label8.Visible = false;
            // 
            // panelDisabled
            // 
            this.panelDisabled.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelDisabled.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.panelDisabled.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDisabled.Controls.Add(this.pictureBox3);
            this.panelDisabled.Controls.Add(this.label11);
            this.panelDisabled.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelDisabled.Location = new System.Drawing.Point(1408, 57);
            this.panelDisabled.Name = "panelDisabled";
            this.panelDisabled.Size = new System.Drawing.Size(1161, 573);
            this.panelDisabled.TabIndex = 15;
            this.panelDisabled.Visible = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::DosiBase.Properties.Resources.disable;
            this.pictureBox3.Location = new System.Drawing.Point(309, 56);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(515, 491);
            this.pictureBox3.TabIndex = 22;
            this.pictureBox3.TabStop = false;
            // 
            // label11
            // 
            this.label11.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label11.Dock = System.Windows.Forms.DockStyle.Top;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 26F);
            this.label11.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label11.Location = new System.Drawing.Point(0, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(1159, 39);
            this.label11.TabIndex = 21;
            this.label11.Visible = false;
            // 
            // pictureProgress
            // 
            this.pictureProgress.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pictureProgress.BackColor = System.Drawing.Color.Transparent;
            this.pictureProgress.Image = ((System.Drawing.Image)(resources.GetObject("pictureProgress.Image")));
            this.pictureProgress.Location = new System.Drawing.Point(816, 224);
            this.pictureProgress.Name = "pictureProgress";
            this.pictureProgress.Size = new System.Drawing.Size(478, 482);
            this.pictureProgress.TabIndex = 13;
            this.pictureProgress.TabStop = false;
            this.pictureProgress.Visible = false;
            // 
            // lVersion
            // 
            this.lVersion.AutoSize = true;
            this.lVersion.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.lVersion.Location = new System.Drawing.Point(6, 10);
            this.lVersion.Name = "lVersion";
            this.lVersion.Size = new System.Drawing.Size(10, 13);
            this.lVersion.TabIndex = 16;
            this.lVersion.Text = ".";
            // 
            // Autosense
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.SteelBlue;
            this.ClientSize = new System.Drawing.Size(1942, 1025);
            this.ControlBox = false;
            this.Controls.Add(this.lVersion);
            this.Controls.Add(this.pictureProgress);
            this.Controls.Add(this.panelDisabled);
            this.Controls.Add(this.panelIDCard);
            this.Controls.Add(this.panelEPD);
            this.Controls.Add(this.panelSelectOperation);
            this.Controls.Add(this.panelIssue);
            this.Controls.Add(this.IMessageBox);
            this.Controls.Add(this.panelHeader);
            this.Controls.Add(this.panelDeissue);
            this.Controls.Add(this.tbLog);
            this.Controls.Add(this.lStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Autosense";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DosiTerminal";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Autosense_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Autosense_FormClosed);
            this.Load += new System.EventHandler(this.Autosense_Load);
            this.Resize += new System.EventHandler(this.Autosense_Resize);
            this.panelDeissue.ResumeLayout(false);
            this.panelDeissue.PerformLayout();
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureOffline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureOnline)).EndInit();
            this.panelIssue.ResumeLayout(false);
            this.panelIssue.PerformLayout();
            this.panelSelectOperation.ResumeLayout(false);
            this.panelEPD.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelIDCard.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panelDisabled.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureProgress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lStatus;
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.Button btnSignOut;
        private System.Windows.Forms.Label lDose1Result1;
        private System.Windows.Forms.Label lDose1Result2;
        private System.Windows.Forms.Panel panelDeissue;
        private System.Windows.Forms.Label lDose1Name;
        private System.Windows.Forms.Label lPeak;
        private System.Windows.Forms.Label lResultName;
        private System.Windows.Forms.Label lblUnitDosePeak;
        private System.Windows.Forms.Label lblUnitDose;
        private System.Windows.Forms.Label lSystemStatus;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Label IMessageBox;
        private System.Windows.Forms.Timer timerMessage;
        private System.Windows.Forms.Button bRecreateIssueTable;
        private System.Windows.Forms.Label lDose3Name;
        private System.Windows.Forms.Label lDose3Result2;
        private System.Windows.Forms.Label lDose3Result1;
        private System.Windows.Forms.Label lDose2Name;
        private System.Windows.Forms.Label lDose2Result2;
        private System.Windows.Forms.Label lDose2Result1;
        private System.Windows.Forms.Panel panelIssue;
        private System.Windows.Forms.Label lIssueDosimeter;
        private System.Windows.Forms.Label lIssueName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListView lvDeviceAlarmThreshold;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label lblDeviceAlarmThreshold;
        private System.Windows.Forms.ImageList lvTasksImages;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblUnitDosePeak3;
        private System.Windows.Forms.Label lblUnitDosePeak2;
        private System.Windows.Forms.Label lblUnitDose3;
        private System.Windows.Forms.Label lblUnitDose2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lResultDosimeter;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureOnline;
        private System.Windows.Forms.PictureBox pictureOffline;
        private System.Windows.Forms.PictureBox pictureRelay;
        private System.Windows.Forms.Label lTime;
        private System.Windows.Forms.Timer timerTime;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Panel panelSelectOperation;
        private System.Windows.Forms.Button bDeIssue;
        private System.Windows.Forms.Button bIssue;
        private System.Windows.Forms.Panel panelEPD;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panelIDCard;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panelDisabled;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureProgress;
        private System.Windows.Forms.Label lVersion;
    }
}
