namespace WelviTro.FsSf_TBS
{
	partial class FrmTbsAdvancedSettings
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox ctr_adv_grp;
		private System.Windows.Forms.NumericUpDown ctr_nomLaunch;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown ctr_nomGoal;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown ctr_maxAdjSpeedFactor;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown ctr_minAdjSpeedFactor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown ctr_maxGoalTimeBottomFactor;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown ctr_maxGoalTimeTopFactor;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown ctr_turnpointRadiusTolerance;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown ctr_scoreBackTime;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.NumericUpDown ctr_bonusGr;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.NumericUpDown ctr_sprintWinnerBonus;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown ctr_sprintBonusGap;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox ctr_scoringAltitude;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.CheckBox ctr_noDiscardOnLastDay;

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
			this.ctr_adv_grp = new System.Windows.Forms.GroupBox();
			this.ctr_nomLaunch = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.ctr_nomGoal = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.ctr_maxAdjSpeedFactor = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.ctr_minAdjSpeedFactor = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.ctr_maxGoalTimeBottomFactor = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.ctr_maxGoalTimeTopFactor = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.ctr_turnpointRadiusTolerance = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.ctr_scoreBackTime = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.ctr_bonusGr = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.ctr_sprintWinnerBonus = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.ctr_sprintBonusGap = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.ctr_scoringAltitude = new System.Windows.Forms.ComboBox();
			this.label12 = new System.Windows.Forms.Label();
			this.ctr_noDiscardOnLastDay = new System.Windows.Forms.CheckBox();
			this.ctr_adv_grp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ctr_nomLaunch)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_nomGoal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxAdjSpeedFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_minAdjSpeedFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxGoalTimeBottomFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxGoalTimeTopFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_turnpointRadiusTolerance)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_scoreBackTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_bonusGr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_sprintWinnerBonus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_sprintBonusGap)).BeginInit();
			this.SuspendLayout();
			// 
			// ctr_ok
			// 
			this.ctr_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_ok.Location = new System.Drawing.Point(462, 503);
			this.ctr_ok.TabIndex = 20;
			// 
			// ctr_cancel
			// 
			this.ctr_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_cancel.Location = new System.Drawing.Point(536, 503);
			this.ctr_cancel.TabIndex = 21;
			// 
			// ctr_adv_grp
			// 
			this.ctr_adv_grp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_adv_grp.Controls.Add(this.ctr_nomLaunch);
			this.ctr_adv_grp.Controls.Add(this.label1);
			this.ctr_adv_grp.Controls.Add(this.ctr_nomGoal);
			this.ctr_adv_grp.Controls.Add(this.label2);
			this.ctr_adv_grp.Controls.Add(this.ctr_maxAdjSpeedFactor);
			this.ctr_adv_grp.Controls.Add(this.label3);
			this.ctr_adv_grp.Controls.Add(this.ctr_minAdjSpeedFactor);
			this.ctr_adv_grp.Controls.Add(this.label4);
			this.ctr_adv_grp.Controls.Add(this.ctr_maxGoalTimeBottomFactor);
			this.ctr_adv_grp.Controls.Add(this.label5);
			this.ctr_adv_grp.Controls.Add(this.ctr_maxGoalTimeTopFactor);
			this.ctr_adv_grp.Controls.Add(this.label6);
			this.ctr_adv_grp.Controls.Add(this.ctr_turnpointRadiusTolerance);
			this.ctr_adv_grp.Controls.Add(this.label7);
			this.ctr_adv_grp.Controls.Add(this.ctr_scoreBackTime);
			this.ctr_adv_grp.Controls.Add(this.label8);
			this.ctr_adv_grp.Controls.Add(this.ctr_bonusGr);
			this.ctr_adv_grp.Controls.Add(this.label9);
			this.ctr_adv_grp.Controls.Add(this.ctr_sprintWinnerBonus);
			this.ctr_adv_grp.Controls.Add(this.label10);
			this.ctr_adv_grp.Controls.Add(this.ctr_sprintBonusGap);
			this.ctr_adv_grp.Controls.Add(this.label11);
			this.ctr_adv_grp.Controls.Add(this.ctr_scoringAltitude);
			this.ctr_adv_grp.Controls.Add(this.label12);
			this.ctr_adv_grp.Controls.Add(this.ctr_noDiscardOnLastDay);
			this.ctr_adv_grp.Location = new System.Drawing.Point(12, 11);
			this.ctr_adv_grp.Name = "ctr_adv_grp";
			this.ctr_adv_grp.Size = new System.Drawing.Size(596, 478);
			this.ctr_adv_grp.TabIndex = 0;
			this.ctr_adv_grp.TabStop = false;
			this.ctr_adv_grp.Text = "&Advanced scoring parameters";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 33);
			this.label1.Name = "label1";
			this.label1.TabIndex = 100;
			this.label1.Text = "Nominal launch (0 - 1)";
			// 
			// ctr_nomLaunch
			// 
			this.ctr_nomLaunch.DecimalPlaces = 2;
			this.ctr_nomLaunch.Increment = new decimal(new int[] {
			1,
			0,
			0,
			131072});
			this.ctr_nomLaunch.Location = new System.Drawing.Point(348, 30);
			this.ctr_nomLaunch.Maximum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.ctr_nomLaunch.Name = "ctr_nomLaunch";
			this.ctr_nomLaunch.Size = new System.Drawing.Size(80, 26);
			this.ctr_nomLaunch.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 67);
			this.label2.Name = "label2";
			this.label2.TabIndex = 101;
			this.label2.Text = "Nominal goal (0 - 1)";
			// 
			// ctr_nomGoal
			// 
			this.ctr_nomGoal.DecimalPlaces = 2;
			this.ctr_nomGoal.Increment = new decimal(new int[] {
			1,
			0,
			0,
			131072});
			this.ctr_nomGoal.Location = new System.Drawing.Point(348, 64);
			this.ctr_nomGoal.Maximum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.ctr_nomGoal.Name = "ctr_nomGoal";
			this.ctr_nomGoal.Size = new System.Drawing.Size(80, 26);
			this.ctr_nomGoal.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(9, 101);
			this.label3.Name = "label3";
			this.label3.TabIndex = 102;
			this.label3.Text = "Maximum adjustment speed factor";
			// 
			// ctr_maxAdjSpeedFactor
			// 
			this.ctr_maxAdjSpeedFactor.DecimalPlaces = 2;
			this.ctr_maxAdjSpeedFactor.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.ctr_maxAdjSpeedFactor.Location = new System.Drawing.Point(348, 98);
			this.ctr_maxAdjSpeedFactor.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.ctr_maxAdjSpeedFactor.Name = "ctr_maxAdjSpeedFactor";
			this.ctr_maxAdjSpeedFactor.Size = new System.Drawing.Size(80, 26);
			this.ctr_maxAdjSpeedFactor.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(9, 135);
			this.label4.Name = "label4";
			this.label4.TabIndex = 103;
			this.label4.Text = "Minimum adjustment speed factor";
			// 
			// ctr_minAdjSpeedFactor
			// 
			this.ctr_minAdjSpeedFactor.DecimalPlaces = 2;
			this.ctr_minAdjSpeedFactor.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.ctr_minAdjSpeedFactor.Location = new System.Drawing.Point(348, 132);
			this.ctr_minAdjSpeedFactor.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.ctr_minAdjSpeedFactor.Name = "ctr_minAdjSpeedFactor";
			this.ctr_minAdjSpeedFactor.Size = new System.Drawing.Size(80, 26);
			this.ctr_minAdjSpeedFactor.TabIndex = 4;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(9, 169);
			this.label5.Name = "label5";
			this.label5.TabIndex = 104;
			this.label5.Text = "Goal time bottom factor";
			// 
			// ctr_maxGoalTimeBottomFactor
			// 
			this.ctr_maxGoalTimeBottomFactor.DecimalPlaces = 2;
			this.ctr_maxGoalTimeBottomFactor.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.ctr_maxGoalTimeBottomFactor.Location = new System.Drawing.Point(348, 166);
			this.ctr_maxGoalTimeBottomFactor.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.ctr_maxGoalTimeBottomFactor.Name = "ctr_maxGoalTimeBottomFactor";
			this.ctr_maxGoalTimeBottomFactor.Size = new System.Drawing.Size(80, 26);
			this.ctr_maxGoalTimeBottomFactor.TabIndex = 5;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(9, 203);
			this.label6.Name = "label6";
			this.label6.TabIndex = 105;
			this.label6.Text = "Goal time top factor";
			// 
			// ctr_maxGoalTimeTopFactor
			// 
			this.ctr_maxGoalTimeTopFactor.DecimalPlaces = 2;
			this.ctr_maxGoalTimeTopFactor.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.ctr_maxGoalTimeTopFactor.Location = new System.Drawing.Point(348, 200);
			this.ctr_maxGoalTimeTopFactor.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.ctr_maxGoalTimeTopFactor.Name = "ctr_maxGoalTimeTopFactor";
			this.ctr_maxGoalTimeTopFactor.Size = new System.Drawing.Size(80, 26);
			this.ctr_maxGoalTimeTopFactor.TabIndex = 6;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(9, 237);
			this.label7.Name = "label7";
			this.label7.TabIndex = 106;
			this.label7.Text = "Turnpoint radius tolerance (0 - 0.1)";
			// 
			// ctr_turnpointRadiusTolerance
			// 
			this.ctr_turnpointRadiusTolerance.DecimalPlaces = 4;
			this.ctr_turnpointRadiusTolerance.Increment = new decimal(new int[] {
			1,
			0,
			0,
			196608});
			this.ctr_turnpointRadiusTolerance.Location = new System.Drawing.Point(348, 234);
			this.ctr_turnpointRadiusTolerance.Maximum = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.ctr_turnpointRadiusTolerance.Name = "ctr_turnpointRadiusTolerance";
			this.ctr_turnpointRadiusTolerance.Size = new System.Drawing.Size(80, 26);
			this.ctr_turnpointRadiusTolerance.TabIndex = 7;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(9, 271);
			this.label8.Name = "label8";
			this.label8.TabIndex = 107;
			this.label8.Text = "Score-back time (minutes)";
			// 
			// ctr_scoreBackTime
			// 
			this.ctr_scoreBackTime.Location = new System.Drawing.Point(348, 268);
			this.ctr_scoreBackTime.Maximum = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.ctr_scoreBackTime.Name = "ctr_scoreBackTime";
			this.ctr_scoreBackTime.Size = new System.Drawing.Size(80, 26);
			this.ctr_scoreBackTime.TabIndex = 8;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(9, 305);
			this.label9.Name = "label9";
			this.label9.TabIndex = 108;
			this.label9.Text = "Bonus glide ratio";
			// 
			// ctr_bonusGr
			// 
			this.ctr_bonusGr.Location = new System.Drawing.Point(348, 302);
			this.ctr_bonusGr.Maximum = new decimal(new int[] {
			20,
			0,
			0,
			0});
			this.ctr_bonusGr.Name = "ctr_bonusGr";
			this.ctr_bonusGr.Size = new System.Drawing.Size(80, 26);
			this.ctr_bonusGr.TabIndex = 9;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(9, 339);
			this.label10.Name = "label10";
			this.label10.TabIndex = 109;
			this.label10.Text = "Sprint winner bonus (seconds)";
			// 
			// ctr_sprintWinnerBonus
			// 
			this.ctr_sprintWinnerBonus.Location = new System.Drawing.Point(348, 336);
			this.ctr_sprintWinnerBonus.Maximum = new decimal(new int[] {
			3600,
			0,
			0,
			0});
			this.ctr_sprintWinnerBonus.Name = "ctr_sprintWinnerBonus";
			this.ctr_sprintWinnerBonus.Size = new System.Drawing.Size(80, 26);
			this.ctr_sprintWinnerBonus.TabIndex = 10;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(9, 373);
			this.label11.Name = "label11";
			this.label11.TabIndex = 110;
			this.label11.Text = "Sprint bonus gap (seconds)";
			// 
			// ctr_sprintBonusGap
			// 
			this.ctr_sprintBonusGap.Location = new System.Drawing.Point(348, 370);
			this.ctr_sprintBonusGap.Maximum = new decimal(new int[] {
			600,
			0,
			0,
			0});
			this.ctr_sprintBonusGap.Name = "ctr_sprintBonusGap";
			this.ctr_sprintBonusGap.Size = new System.Drawing.Size(80, 26);
			this.ctr_sprintBonusGap.TabIndex = 11;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(9, 407);
			this.label12.Name = "label12";
			this.label12.TabIndex = 111;
			this.label12.Text = "Scoring altitude";
			// 
			// ctr_scoringAltitude
			// 
			this.ctr_scoringAltitude.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ctr_scoringAltitude.Items.AddRange(new object[] {
			"QNH",
			"GPS"});
			this.ctr_scoringAltitude.Location = new System.Drawing.Point(348, 404);
			this.ctr_scoringAltitude.Name = "ctr_scoringAltitude";
			this.ctr_scoringAltitude.Size = new System.Drawing.Size(80, 28);
			this.ctr_scoringAltitude.TabIndex = 12;
			// 
			// ctr_noDiscardOnLastDay
			// 
			this.ctr_noDiscardOnLastDay.AutoSize = true;
			this.ctr_noDiscardOnLastDay.Location = new System.Drawing.Point(13, 438);
			this.ctr_noDiscardOnLastDay.Name = "ctr_noDiscardOnLastDay";
			this.ctr_noDiscardOnLastDay.TabIndex = 13;
			this.ctr_noDiscardOnLastDay.Text = "No discard on last day";
			this.ctr_noDiscardOnLastDay.UseVisualStyleBackColor = true;
			// 
			// FrmTbsAdvancedSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(626, 553);
			this.Controls.Add(this.ctr_adv_grp);
			this.Name = "FrmTbsAdvancedSettings";
			this.Text = "Advanced settings";
			this.Controls.SetChildIndex(this.ctr_adv_grp, 0);
			this.Controls.SetChildIndex(this.ctr_ok, 0);
			this.Controls.SetChildIndex(this.ctr_cancel, 0);
			this.ctr_adv_grp.ResumeLayout(false);
			this.ctr_adv_grp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ctr_nomLaunch)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_nomGoal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxAdjSpeedFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_minAdjSpeedFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxGoalTimeBottomFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxGoalTimeTopFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_turnpointRadiusTolerance)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_scoreBackTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_bonusGr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_sprintWinnerBonus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_sprintBonusGap)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
