namespace WelviTro.FsSf_TBS
{
	partial class FrmTbsSprints
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip ctr_tool_tip;
		private System.Windows.Forms.CheckedListBox ctr_TurnPointsList;
		private System.Windows.Forms.Button ctr_all;
		private System.Windows.Forms.Button ctr_clear;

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
			this.ctr_tool_tip = new System.Windows.Forms.ToolTip(this.components);
			this.ctr_TurnPointsList = new System.Windows.Forms.CheckedListBox();
			this.ctr_all = new System.Windows.Forms.Button();
			this.ctr_clear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ctr_ok
			// 
			this.ctr_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_ok.Location = new System.Drawing.Point(264, 276);
			this.ctr_ok.Margin = new System.Windows.Forms.Padding(6);
			this.ctr_ok.TabIndex = 4;
			// 
			// ctr_cancel
			// 
			this.ctr_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_cancel.Location = new System.Drawing.Point(313, 276);
			this.ctr_cancel.Margin = new System.Windows.Forms.Padding(6);
			this.ctr_cancel.TabIndex = 5;
			// 
			// ctr_tool_tip
			// 
			this.ctr_tool_tip.AutoPopDelay = 15000;
			this.ctr_tool_tip.InitialDelay = 500;
			this.ctr_tool_tip.ReshowDelay = 100;
			// 
			// ctr_TurnPointsList
			// 
			this.ctr_TurnPointsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ctr_TurnPointsList.CheckOnClick = true;
			this.ctr_TurnPointsList.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.ctr_TurnPointsList.FormattingEnabled = true;
			this.ctr_TurnPointsList.Location = new System.Drawing.Point(12, 12);
			this.ctr_TurnPointsList.Name = "ctr_TurnPointsList";
			this.ctr_TurnPointsList.Size = new System.Drawing.Size(349, 229);
			this.ctr_TurnPointsList.TabIndex = 1;
			// 
			// ctr_all
			// 
			this.ctr_all.Location = new System.Drawing.Point(12, 276);
			this.ctr_all.Name = "ctr_advanced";
			this.ctr_all.Size = new System.Drawing.Size(39, 23);
			this.ctr_all.TabIndex = 6;
			this.ctr_all.Text = "&All";
			this.ctr_all.UseVisualStyleBackColor = true;
			this.ctr_all.Click += new System.EventHandler(this.ctr_all_Click);
			// 
			// ctr_clear
			// 
			this.ctr_clear.Location = new System.Drawing.Point(57, 276);
			this.ctr_clear.Name = "button1";
			this.ctr_clear.Size = new System.Drawing.Size(39, 23);
			this.ctr_clear.TabIndex = 7;
			this.ctr_clear.Text = "C&lear";
			this.ctr_clear.UseVisualStyleBackColor = true;
			this.ctr_clear.Click += new System.EventHandler(this.ctr_clear_Click);
			// 
			// FrmTbsSprints
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(373, 310);
			this.Controls.Add(this.ctr_clear);
			this.Controls.Add(this.ctr_all);
			this.Controls.Add(this.ctr_TurnPointsList);
			this.Margin = new System.Windows.Forms.Padding(12);
			this.Name = "FrmTbsSprints";
			this.Text = "Sprints";
			this.Controls.SetChildIndex(this.ctr_ok, 0);
			this.Controls.SetChildIndex(this.ctr_cancel, 0);
			this.Controls.SetChildIndex(this.ctr_TurnPointsList, 0);
			this.Controls.SetChildIndex(this.ctr_all, 0);
			this.Controls.SetChildIndex(this.ctr_clear, 0);
			this.ResumeLayout(false);
		}
	}
}
