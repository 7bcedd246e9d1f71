namespace WelviTro.FsSf_TBS
{
	partial class FrmTbsScoringFormula
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox ctr_gap_grp;
		private System.Windows.Forms.ToolTip ctr_tool_tip;
		private System.Windows.Forms.Label ctr_Task_nom_goal2_lbl;
		private System.Windows.Forms.NumericUpDown ctr_distLaunchLanding;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.NumericUpDown ctr_maxTaskSpeed;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label ctr_Task_nom_goal_lbl;
		private System.Windows.Forms.Button ctr_advanced;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown ctr_progressBonusSize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox ctr_useProgressBonus;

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
			this.ctr_gap_grp = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.ctr_maxTaskSpeed = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.ctr_Task_nom_goal2_lbl = new System.Windows.Forms.Label();
			this.ctr_distLaunchLanding = new System.Windows.Forms.NumericUpDown();
			this.ctr_Task_nom_goal_lbl = new System.Windows.Forms.Label();
			this.ctr_tool_tip = new System.Windows.Forms.ToolTip(this.components);
			this.ctr_advanced = new System.Windows.Forms.Button();
			this.ctr_useProgressBonus = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ctr_progressBonusSize = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.ctr_gap_grp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxTaskSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_distLaunchLanding)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_progressBonusSize)).BeginInit();
			this.SuspendLayout();
			// 
			// ctr_ok
			// 
			this.ctr_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_ok.Location = new System.Drawing.Point(462, 241);
			this.ctr_ok.Margin = new System.Windows.Forms.Padding(9);
			this.ctr_ok.TabIndex = 4;
			// 
			// ctr_cancel
			// 
			this.ctr_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_cancel.Location = new System.Drawing.Point(536, 241);
			this.ctr_cancel.Margin = new System.Windows.Forms.Padding(9);
			this.ctr_cancel.TabIndex = 5;
			// 
			// ctr_gap_grp
			// 
			this.ctr_gap_grp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_gap_grp.Controls.Add(this.label1);
			this.ctr_gap_grp.Controls.Add(this.ctr_progressBonusSize);
			this.ctr_gap_grp.Controls.Add(this.label2);
			this.ctr_gap_grp.Controls.Add(this.ctr_useProgressBonus);
			this.ctr_gap_grp.Controls.Add(this.label9);
			this.ctr_gap_grp.Controls.Add(this.ctr_maxTaskSpeed);
			this.ctr_gap_grp.Controls.Add(this.label10);
			this.ctr_gap_grp.Controls.Add(this.ctr_Task_nom_goal2_lbl);
			this.ctr_gap_grp.Controls.Add(this.ctr_distLaunchLanding);
			this.ctr_gap_grp.Controls.Add(this.ctr_Task_nom_goal_lbl);
			this.ctr_gap_grp.Location = new System.Drawing.Point(12, 11);
			this.ctr_gap_grp.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ctr_gap_grp.Name = "ctr_gap_grp";
			this.ctr_gap_grp.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ctr_gap_grp.Size = new System.Drawing.Size(596, 216);
			this.ctr_gap_grp.TabIndex = 0;
			this.ctr_gap_grp.TabStop = false;
			this.ctr_gap_grp.Text = "&Scoring parameters";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(436, 92);
			this.label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(43, 20);
			this.label9.TabIndex = 48;
			this.label9.Text = "km/h";
			// 
			// ctr_maxTaskSpeed
			// 
			this.ctr_maxTaskSpeed.Location = new System.Drawing.Point(348, 89);
			this.ctr_maxTaskSpeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ctr_maxTaskSpeed.Name = "ctr_maxTaskSpeed";
			this.ctr_maxTaskSpeed.Size = new System.Drawing.Size(80, 26);
			this.ctr_maxTaskSpeed.TabIndex = 2;
			this.ctr_maxTaskSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(9, 92);
			this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(158, 20);
			this.label10.TabIndex = 46;
			this.label10.Text = "Maximum task speed";
			// 
			// ctr_Task_nom_goal2_lbl
			// 
			this.ctr_Task_nom_goal2_lbl.AutoSize = true;
			this.ctr_Task_nom_goal2_lbl.Location = new System.Drawing.Point(436, 38);
			this.ctr_Task_nom_goal2_lbl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.ctr_Task_nom_goal2_lbl.Name = "ctr_Task_nom_goal2_lbl";
			this.ctr_Task_nom_goal2_lbl.Size = new System.Drawing.Size(22, 20);
			this.ctr_Task_nom_goal2_lbl.TabIndex = 30;
			this.ctr_Task_nom_goal2_lbl.Text = "m";
			// 
			// ctr_distLaunchLanding
			// 
			this.ctr_distLaunchLanding.Location = new System.Drawing.Point(348, 35);
			this.ctr_distLaunchLanding.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ctr_distLaunchLanding.Maximum = new decimal(new int[] {
			3000,
			0,
			0,
			0});
			this.ctr_distLaunchLanding.Name = "ctr_distLaunchLanding";
			this.ctr_distLaunchLanding.Size = new System.Drawing.Size(80, 26);
			this.ctr_distLaunchLanding.TabIndex = 1;
			this.ctr_distLaunchLanding.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// ctr_Task_nom_goal_lbl
			// 
			this.ctr_Task_nom_goal_lbl.AutoSize = true;
			this.ctr_Task_nom_goal_lbl.Location = new System.Drawing.Point(9, 38);
			this.ctr_Task_nom_goal_lbl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.ctr_Task_nom_goal_lbl.Name = "ctr_Task_nom_goal_lbl";
			this.ctr_Task_nom_goal_lbl.Size = new System.Drawing.Size(316, 40);
			this.ctr_Task_nom_goal_lbl.TabIndex = 26;
			this.ctr_Task_nom_goal_lbl.Text = "Altitude difference launch to closest landing\r\n(expected release altitude when towing)";
			// 
			// ctr_tool_tip
			// 
			this.ctr_tool_tip.AutoPopDelay = 15000;
			this.ctr_tool_tip.InitialDelay = 500;
			this.ctr_tool_tip.ReshowDelay = 100;
			// 
			// ctr_advanced
			// 
			this.ctr_advanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ctr_advanced.Location = new System.Drawing.Point(12, 241);
			this.ctr_advanced.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ctr_advanced.Name = "ctr_advanced";
			this.ctr_advanced.Size = new System.Drawing.Size(184, 35);
			this.ctr_advanced.TabIndex = 3;
			this.ctr_advanced.Text = "&Advanced settings...";
			this.ctr_advanced.UseVisualStyleBackColor = true;
			this.ctr_advanced.Click += new System.EventHandler(this.ctr_advanced_Click);
			// 
			// ctr_useProgressBonus
			// 
			this.ctr_useProgressBonus.AutoSize = true;
			this.ctr_useProgressBonus.Location = new System.Drawing.Point(13, 138);
			this.ctr_useProgressBonus.Name = "ctr_useProgressBonus";
			this.ctr_useProgressBonus.Size = new System.Drawing.Size(178, 24);
			this.ctr_useProgressBonus.TabIndex = 49;
			this.ctr_useProgressBonus.Text = "Use progress bonus";
			this.ctr_useProgressBonus.UseVisualStyleBackColor = true;
			this.ctr_useProgressBonus.CheckedChanged += new System.EventHandler(this.ctr_useProgressBonus_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(438, 185);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(151, 20);
			this.label1.TabIndex = 52;
			this.label1.Text = "s/km Speed Section";
			// 
			// ctr_progressBonusSize
			// 
			this.ctr_progressBonusSize.Enabled = false;
			this.ctr_progressBonusSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ctr_progressBonusSize.Location = new System.Drawing.Point(350, 182);
			this.ctr_progressBonusSize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ctr_progressBonusSize.Maximum = new decimal(new int[] {
			50,
			0,
			0,
			0});
			this.ctr_progressBonusSize.Name = "ctr_progressBonusSize";
			this.ctr_progressBonusSize.Size = new System.Drawing.Size(80, 26);
			this.ctr_progressBonusSize.TabIndex = 50;
			this.ctr_progressBonusSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(11, 185);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 20);
			this.label2.TabIndex = 51;
			this.label2.Text = "Progress bonus size";
			// 
			// FrmTbsScoringFormula
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(626, 293);
			this.Controls.Add(this.ctr_advanced);
			this.Controls.Add(this.ctr_gap_grp);
			this.Margin = new System.Windows.Forms.Padding(18);
			this.Name = "FrmTbsScoringFormula";
			this.Text = "Time-based scoring formula";
			this.Controls.SetChildIndex(this.ctr_gap_grp, 0);
			this.Controls.SetChildIndex(this.ctr_ok, 0);
			this.Controls.SetChildIndex(this.ctr_cancel, 0);
			this.Controls.SetChildIndex(this.ctr_advanced, 0);
			this.ctr_gap_grp.ResumeLayout(false);
			this.ctr_gap_grp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ctr_maxTaskSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_distLaunchLanding)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctr_progressBonusSize)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
