/*
 * Edits the time-based scoring parameters stored in an XML element, working through a
 * TbsScoringFormulaParameter wrapper. The constructor copies the wrapper's values into the
 * controls. Closing with OK, or pressing the advanced button, copies the control values back and
 * calls Store. The advanced dialog receives the same wrapper, so it sees what was just entered
 * here.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsUiElements;

namespace WelviTro.FsSf_TBS
{
	/// <summary>
	/// Code-behind of FrmTbsScoringFormula
	/// </summary>
	public partial class FrmTbsScoringFormula : FrmDlg
	{
		/// <summary>
		/// Shared with FrmTbsAdvancedSettings and written back only through SetFsScoreFormula.
		/// </summary>
		private TbsScoringFormulaParameter scoringFormulaParameter_ = null;

		public FrmTbsScoringFormula(XmlElement xe_sf_clone, int fai_sanctioning = 0, bool is_pg_comp = true)
		{
			InitializeComponent();
			scoringFormulaParameter_ = new TbsScoringFormulaParameter(xe_sf_clone, fai_sanctioning, is_pg_comp);
			this.Text = xe_sf_clone.GetAttribute("id");
			InitControls();
			// handle form closing to store the scoring parameters
			this.FormClosing += new FormClosingEventHandler(FrmTbsScoringFormula_FormClosing);
		}

		private void InitControls()
		{
			// Assigning NumericUpDown.Value throws when the value is outside the control's range.
			// The ranges are 0 to 3000 here, 0 to 100 for speed (the default maximum) and 0 to 50
			// for the bonus size.
			ctr_distLaunchLanding.Value = scoringFormulaParameter_.AltitudeDifferenceLaunchLanding;
            ctr_maxTaskSpeed.Value = scoringFormulaParameter_.MaxTaskSpeed;
            ctr_useProgressBonus.Checked = scoringFormulaParameter_.UseProgressBonus;
            if (scoringFormulaParameter_.UseProgressBonus)
            {
                ctr_progressBonusSize.Enabled = true;
            }
            ctr_progressBonusSize.Value = scoringFormulaParameter_.ProgressBonusSize;
		}

		private void SetFsScoreFormula()
		{
            scoringFormulaParameter_.AltitudeDifferenceLaunchLanding = (int)(ctr_distLaunchLanding.Value);
			scoringFormulaParameter_.MaxTaskSpeed = (int)(ctr_maxTaskSpeed.Value);
            scoringFormulaParameter_.UseProgressBonus = ctr_useProgressBonus.Checked;
            scoringFormulaParameter_.ProgressBonusSize = (int)(ctr_progressBonusSize.Value);
			scoringFormulaParameter_.Store();
		}

		// form closing handler
		private void FrmTbsScoringFormula_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel leaves the parameter unchanged here, but values already stored by the
			// advanced button stay stored.
			if (this.DialogResult != DialogResult.OK)
				return;
			SetFsScoreFormula();
		}

		private void ctr_advanced_Click(object sender, EventArgs e)
		{
			// Stores the current entries first so the advanced dialog starts from them.
			SetFsScoreFormula();
			using (FrmTbsAdvancedSettings frm = new FrmTbsAdvancedSettings(scoringFormulaParameter_))
			{
				frm.ShowDialog();
			}
		}

        private void ctr_useProgressBonus_CheckedChanged(object sender, EventArgs e)
        {
            if (ctr_useProgressBonus.Checked)
            {
                ctr_progressBonusSize.Enabled = true;
            }
            else
            {
                ctr_progressBonusSize.Enabled = false;
            }
        }
	}
}
