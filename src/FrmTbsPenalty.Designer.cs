namespace WelviTro.FsSf_TBS
{
    using System.Windows.Forms;
    using System;

    public partial class FrmTbsPenalty
    {
        System.ComponentModel.IContainer components = null;

        protected Label ctr_TotalPointPenalty_lbl;
        protected NumericUpDown ctr_RelativePenalty;
        protected Label ctr_TotalPointPenalty_lbl2;
        protected Label ctr_PenaltyReason_lbl;
        protected TextBox ctr_PenaltyReason;
        protected NumericUpDown ctr_bonus_penalty_hours;
        protected NumericUpDown ctr_bonus_penalty_minutes;
        protected Label lbl_colon1;
        protected Label lbl_bonus_explanation;
        protected Label lbl_penalty_explanation;
        protected GroupBox ctr_grp_alt;
        protected NumericUpDown ctr_bonus_penalty_seconds;
        protected Label lbl_colon2;
        protected RadioButton rb_bonus;
        protected RadioButton rb_penalty;

        public FrmTbsPenalty()
            : base()
        {
            InitializeComponent();
        }

        public double RelativePenalty
        {
            set
            {
                ctr_RelativePenalty.Value = ((decimal)value) * 100;
            }
            get
            {
                return (double)(ctr_RelativePenalty.Value/100);
            }
        }

        public virtual TimeSpan AbsolutePenalty
        {
            set
            {
                ctr_bonus_penalty_seconds.Value = Math.Abs(value.Seconds);
                ctr_bonus_penalty_minutes.Value = Math.Abs(value.Minutes);
                ctr_bonus_penalty_hours.Value = Math.Abs(value.Hours);
                rb_bonus.Checked = false;
                rb_penalty.Checked = false;

                if (value < TimeSpan.Zero)
                {
                    rb_bonus.Checked = true;
                }
                else
                {
                    rb_penalty.Checked = true;
                }
            }
            get
            {
                TimeSpan bp = TimeSpan.Zero;
                TimeSpan duration = TimeSpan.FromSeconds(
                    (double)ctr_bonus_penalty_hours.Value * 3600
                    + (double)ctr_bonus_penalty_minutes.Value * 60
                    + (double)ctr_bonus_penalty_seconds.Value);

                if (rb_bonus.Checked)
                {
                    bp = bp.Subtract(duration);
                }
                else
                {
                    bp = bp.Add(duration);
                }

                return bp;
            }
        }

        public string PenaltyReason
        {
            set
            {
                ctr_PenaltyReason.Text = value;
            }
            get
            {
                return ctr_PenaltyReason.Text;
            }
        }
        
        private void ctr_TotalPointPenalty_Enter(object sender, EventArgs e)
        {
            ctr_RelativePenalty.Select(0, ctr_RelativePenalty.Value.ToString().Length);
        }

        private void ctr_bonus_penalty_hours_Enter(object sender, EventArgs e)
        {
            ctr_bonus_penalty_hours.Select(0, ctr_bonus_penalty_hours.Value.ToString().Length);
        }

        private void ctr_bonus_penalty_minutes_Enter(object sender, EventArgs e)
        {
            ctr_bonus_penalty_minutes.Select(0, ctr_bonus_penalty_minutes.Value.ToString().Length);
        }

        private void ctr_bonus_penalty_seconds_Enter(object sender, EventArgs e)
        {
            ctr_bonus_penalty_seconds.Select(0, ctr_bonus_penalty_seconds.Value.ToString().Length);
        }
        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_bonus.Checked)
            {
                lbl_bonus_explanation.Visible = true;
                lbl_penalty_explanation.Visible = false;
            }
            else
            {
                lbl_bonus_explanation.Visible = false;
                lbl_penalty_explanation.Visible = true;
            }
        }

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
            this.ctr_TotalPointPenalty_lbl = new System.Windows.Forms.Label();
            this.ctr_RelativePenalty = new System.Windows.Forms.NumericUpDown();
            this.ctr_TotalPointPenalty_lbl2 = new System.Windows.Forms.Label();
            this.ctr_PenaltyReason_lbl = new System.Windows.Forms.Label();
            this.ctr_PenaltyReason = new System.Windows.Forms.TextBox();
            this.ctr_bonus_penalty_hours = new System.Windows.Forms.NumericUpDown();
            this.ctr_bonus_penalty_minutes = new System.Windows.Forms.NumericUpDown();
            this.lbl_colon1 = new System.Windows.Forms.Label();
            this.lbl_bonus_explanation = new System.Windows.Forms.Label();
            this.lbl_penalty_explanation = new System.Windows.Forms.Label();
            this.ctr_grp_alt = new System.Windows.Forms.GroupBox();
            this.ctr_bonus_penalty_seconds = new System.Windows.Forms.NumericUpDown();
            this.rb_bonus = new System.Windows.Forms.RadioButton();
            this.rb_penalty = new System.Windows.Forms.RadioButton();
            this.lbl_colon2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_RelativePenalty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_bonus_penalty_hours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_bonus_penalty_minutes)).BeginInit();
            this.ctr_grp_alt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_bonus_penalty_seconds)).BeginInit();
            this.SuspendLayout();
            // 
            // ctr_ok
            // 
            this.ctr_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ctr_ok.Location = new System.Drawing.Point(251, 194);
            this.ctr_ok.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ctr_ok.TabIndex = 8;
            // 
            // ctr_cancel
            // 
            this.ctr_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ctr_cancel.Location = new System.Drawing.Point(300, 194);
            this.ctr_cancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ctr_cancel.TabIndex = 9;
            // 
            // ctr_TotalPointPenalty_lbl
            // 
            this.ctr_TotalPointPenalty_lbl.AutoSize = true;
            this.ctr_TotalPointPenalty_lbl.Location = new System.Drawing.Point(9, 13);
            this.ctr_TotalPointPenalty_lbl.Name = "ctr_TotalPointPenalty_lbl";
            this.ctr_TotalPointPenalty_lbl.Size = new System.Drawing.Size(267, 26);
            this.ctr_TotalPointPenalty_lbl.TabIndex = 1;
            this.ctr_TotalPointPenalty_lbl.Text = "Penalty in % of differenc to winner\'s time\r\n(negative = Bonus in % of difference to" +
                " ABS pilots\' time)";
            // 
            // ctr_RelativePenalty
            // 
            this.ctr_RelativePenalty.Location = new System.Drawing.Point(283, 13);
            this.ctr_RelativePenalty.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.ctr_RelativePenalty.Name = "ctr_RelativePenalty";
            this.ctr_RelativePenalty.Size = new System.Drawing.Size(52, 20);
            this.ctr_RelativePenalty.TabIndex = 1;
            this.ctr_RelativePenalty.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ctr_RelativePenalty.Enter += new System.EventHandler(this.ctr_TotalPointPenalty_Enter);
            // 
            // ctr_TotalPointPenalty_lbl2
            // 
            this.ctr_TotalPointPenalty_lbl2.AutoSize = true;
            this.ctr_TotalPointPenalty_lbl2.Location = new System.Drawing.Point(341, 15);
            this.ctr_TotalPointPenalty_lbl2.Name = "ctr_TotalPointPenalty_lbl2";
            this.ctr_TotalPointPenalty_lbl2.Size = new System.Drawing.Size(15, 13);
            this.ctr_TotalPointPenalty_lbl2.TabIndex = 3;
            this.ctr_TotalPointPenalty_lbl2.Text = "%";
            // 
            // ctr_PenaltyReason_lbl
            // 
            this.ctr_PenaltyReason_lbl.AutoSize = true;
            this.ctr_PenaltyReason_lbl.Location = new System.Drawing.Point(3, 141);
            this.ctr_PenaltyReason_lbl.Name = "ctr_PenaltyReason_lbl";
            this.ctr_PenaltyReason_lbl.Size = new System.Drawing.Size(47, 13);
            this.ctr_PenaltyReason_lbl.TabIndex = 7;
            this.ctr_PenaltyReason_lbl.Text = "Reason:";
            // 
            // ctr_PenaltyReason
            // 
            this.ctr_PenaltyReason.AcceptsReturn = true;
            this.ctr_PenaltyReason.Location = new System.Drawing.Point(47, 138);
            this.ctr_PenaltyReason.Multiline = true;
            this.ctr_PenaltyReason.Name = "ctr_PenaltyReason";
            this.ctr_PenaltyReason.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ctr_PenaltyReason.Size = new System.Drawing.Size(301, 44);
            this.ctr_PenaltyReason.TabIndex = 7;
            // 
            // ctr_bonus_penalty_hours
            // 
            this.ctr_bonus_penalty_hours.Location = new System.Drawing.Point(201, 16);
            this.ctr_bonus_penalty_hours.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.ctr_bonus_penalty_hours.Name = "ctr_bonus_penalty_hours";
            this.ctr_bonus_penalty_hours.Size = new System.Drawing.Size(38, 20);
            this.ctr_bonus_penalty_hours.TabIndex = 4;
            this.ctr_bonus_penalty_hours.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ctr_bonus_penalty_hours.Enter += new System.EventHandler(this.ctr_bonus_penalty_hours_Enter);
            // 
            // ctr_bonus_penalty_minutes
            // 
            this.ctr_bonus_penalty_minutes.Location = new System.Drawing.Point(251, 16);
            this.ctr_bonus_penalty_minutes.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.ctr_bonus_penalty_minutes.Name = "ctr_bonus_penalty_minutes";
            this.ctr_bonus_penalty_minutes.Size = new System.Drawing.Size(35, 20);
            this.ctr_bonus_penalty_minutes.TabIndex = 5;
            this.ctr_bonus_penalty_minutes.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ctr_bonus_penalty_minutes.Enter += new System.EventHandler(this.ctr_bonus_penalty_minutes_Enter);
            // 
            // lbl_colon1
            // 
            this.lbl_colon1.AutoSize = true;
            this.lbl_colon1.Location = new System.Drawing.Point(240, 18);
            this.lbl_colon1.Name = "lbl_colon1";
            this.lbl_colon1.Size = new System.Drawing.Size(10, 13);
            this.lbl_colon1.TabIndex = 11;
            this.lbl_colon1.Text = ":";
            // 
            // lbl_bonus_explanation
            // 
            this.lbl_bonus_explanation.AutoSize = true;
            this.lbl_bonus_explanation.Location = new System.Drawing.Point(6, 39);
            this.lbl_bonus_explanation.Name = "lbl_bonus_explanation";
            this.lbl_bonus_explanation.Size = new System.Drawing.Size(222, 13);
            this.lbl_bonus_explanation.TabIndex = 2;
            this.lbl_bonus_explanation.Text = "this time will be subtracted from the pilot\'s time";
            // 
            // lbl_penalty_explanation
            // 
            this.lbl_penalty_explanation.AutoSize = true;
            this.lbl_penalty_explanation.Location = new System.Drawing.Point(6, 39);
            this.lbl_penalty_explanation.Name = "lbl_penalty_explanation";
            this.lbl_penalty_explanation.Size = new System.Drawing.Size(191, 13);
            this.lbl_penalty_explanation.TabIndex = 2;
            this.lbl_penalty_explanation.Text = "this time will be added to the pilot\'s time";
            // 
            // ctr_grp_alt
            // 
            this.ctr_grp_alt.Controls.Add(this.ctr_bonus_penalty_seconds);
            this.ctr_grp_alt.Controls.Add(this.lbl_penalty_explanation);
            this.ctr_grp_alt.Controls.Add(this.lbl_bonus_explanation);
            this.ctr_grp_alt.Controls.Add(this.rb_bonus);
            this.ctr_grp_alt.Controls.Add(this.rb_penalty);
            this.ctr_grp_alt.Controls.Add(this.ctr_bonus_penalty_hours);
            this.ctr_grp_alt.Controls.Add(this.ctr_bonus_penalty_minutes);
            this.ctr_grp_alt.Controls.Add(this.lbl_colon1);
            this.ctr_grp_alt.Controls.Add(this.lbl_colon2);
            this.ctr_grp_alt.Location = new System.Drawing.Point(3, 62);
            this.ctr_grp_alt.Name = "ctr_grp_alt";
            this.ctr_grp_alt.Size = new System.Drawing.Size(347, 65);
            this.ctr_grp_alt.TabIndex = 2;
            this.ctr_grp_alt.TabStop = false;
            this.ctr_grp_alt.Text = "Absolute bonus / penalty";
            // 
            // ctr_bonus_penalty_seconds
            // 
            this.ctr_bonus_penalty_seconds.Location = new System.Drawing.Point(298, 16);
            this.ctr_bonus_penalty_seconds.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.ctr_bonus_penalty_seconds.Name = "ctr_bonus_penalty_seconds";
            this.ctr_bonus_penalty_seconds.Size = new System.Drawing.Size(35, 20);
            this.ctr_bonus_penalty_seconds.TabIndex = 6;
            this.ctr_bonus_penalty_seconds.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ctr_bonus_penalty_seconds.Enter += new System.EventHandler(this.ctr_bonus_penalty_seconds_Enter);
            // 
            // rb_bonus
            // 
            this.rb_bonus.AutoSize = true;
            this.rb_bonus.Location = new System.Drawing.Point(9, 19);
            this.rb_bonus.Name = "rb_bonus";
            this.rb_bonus.Size = new System.Drawing.Size(55, 17);
            this.rb_bonus.TabIndex = 2;
            this.rb_bonus.Text = "Bonus";
            this.rb_bonus.UseVisualStyleBackColor = true;
            this.rb_bonus.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rb_penalty
            // 
            this.rb_penalty.AutoSize = true;
            this.rb_penalty.Location = new System.Drawing.Point(70, 19);
            this.rb_penalty.Name = "rb_penalty";
            this.rb_penalty.Size = new System.Drawing.Size(60, 17);
            this.rb_penalty.TabIndex = 3;
            this.rb_penalty.Text = "Penalty";
            this.rb_penalty.UseVisualStyleBackColor = true;
            this.rb_penalty.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // lbl_colon2
            // 
            this.lbl_colon2.AutoSize = true;
            this.lbl_colon2.Location = new System.Drawing.Point(287, 18);
            this.lbl_colon2.Name = "lbl_colon2";
            this.lbl_colon2.Size = new System.Drawing.Size(10, 13);
            this.lbl_colon2.TabIndex = 33;
            this.lbl_colon2.Text = ":";
            // 
            // FrmTbsPenalty
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(369, 226);
            this.Controls.Add(this.ctr_grp_alt);
            this.Controls.Add(this.ctr_PenaltyReason);
            this.Controls.Add(this.ctr_PenaltyReason_lbl);
            this.Controls.Add(this.ctr_TotalPointPenalty_lbl2);
            this.Controls.Add(this.ctr_RelativePenalty);
            this.Controls.Add(this.ctr_TotalPointPenalty_lbl);
            this.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.Name = "FrmTbsPenalty";
            this.Text = "Bonus / Penalty: ";
            this.Controls.SetChildIndex(this.ctr_TotalPointPenalty_lbl, 0);
            this.Controls.SetChildIndex(this.ctr_ok, 0);
            this.Controls.SetChildIndex(this.ctr_cancel, 0);
            this.Controls.SetChildIndex(this.ctr_RelativePenalty, 0);
            this.Controls.SetChildIndex(this.ctr_TotalPointPenalty_lbl2, 0);
            this.Controls.SetChildIndex(this.ctr_PenaltyReason_lbl, 0);
            this.Controls.SetChildIndex(this.ctr_PenaltyReason, 0);
            this.Controls.SetChildIndex(this.ctr_grp_alt, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ctr_RelativePenalty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_bonus_penalty_hours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_bonus_penalty_minutes)).EndInit();
            this.ctr_grp_alt.ResumeLayout(false);
            this.ctr_grp_alt.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctr_bonus_penalty_seconds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
