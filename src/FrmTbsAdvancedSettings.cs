/*
 * Edits the advanced settings of a TbsScoringFormulaParameter that the caller owns and shares with
 * this dialog. The constructor copies the parameter's values into the numeric, combo and check
 * controls. When the form closes with OK, the closing handler writes every control value back into
 * the same object and then calls its Store(). Closing with any other result leaves the parameter
 * and its element unchanged.
 */
using System;
using System.Windows.Forms;
using WelviTro.FsUiElements;

namespace WelviTro.FsSf_TBS
{
	/// <summary>
	/// Code-behind of FrmTbsAdvancedSettings: the settings FrmTbsScoringFormula does not show.
	/// </summary>
	public partial class FrmTbsAdvancedSettings : FrmDlg
	{
		/// <summary>
		/// The main dialog's parameter; edits reach its element through Store() on OK.
		/// </summary>
		private TbsScoringFormulaParameter scoringFormulaParameter_ = null;

		public FrmTbsAdvancedSettings(TbsScoringFormulaParameter scoringFormulaParameter)
		{
			InitializeComponent();
			// The parameter must be set before InitControls, which reads it.
			scoringFormulaParameter_ = scoringFormulaParameter;
			InitControls();
			// handle form closing to store the scoring parameters
			this.FormClosing += new FormClosingEventHandler(FrmTbsAdvancedSettings_FormClosing);
		}

		/// <summary>
		/// Setting NumericUpDown.Value outside its Minimum..Maximum throws
		/// ArgumentOutOfRangeException. Stored values must therefore lie in the designer's ranges,
		/// for example nominal launch 0 to 1 and score-back time 0 to 60.
		/// </summary>
		private void InitControls()
		{
			ctr_nomLaunch.Value = scoringFormulaParameter_.Nom_launch;
			ctr_nomGoal.Value = scoringFormulaParameter_.Nom_goal;
			ctr_maxAdjSpeedFactor.Value = (decimal)scoringFormulaParameter_.MaxAdjSpeedFactor;
			ctr_minAdjSpeedFactor.Value = (decimal)scoringFormulaParameter_.MinAdjSpeedFactor;
			ctr_maxGoalTimeBottomFactor.Value = (decimal)scoringFormulaParameter_.MaxGoalTimeBottomFactor;
			ctr_maxGoalTimeTopFactor.Value = (decimal)scoringFormulaParameter_.MaxGoalTimeTopFactor;
			ctr_turnpointRadiusTolerance.Value = scoringFormulaParameter_.Turnpoint_radius_tolerance;
			ctr_scoreBackTime.Value = scoringFormulaParameter_.Score_back_time;
			ctr_bonusGr.Value = scoringFormulaParameter_.Bonus_GR;
			ctr_sprintWinnerBonus.Value = scoringFormulaParameter_.SprintWinnerBonus;
			ctr_sprintBonusGap.Value = scoringFormulaParameter_.SprintBonusGap;
			// The item equal to the stored string is selected. With a value other than QNH or GPS,
			// nothing is selected.
			ctr_scoringAltitude.SelectedItem = scoringFormulaParameter_.Scoring_altitude;
			ctr_noDiscardOnLastDay.Checked = scoringFormulaParameter_.NoDiscardOnLastDay;
		}

		private void SetFsScoreFormula()
		{
			scoringFormulaParameter_.Nom_launch = ctr_nomLaunch.Value;
			scoringFormulaParameter_.Nom_goal = ctr_nomGoal.Value;
			scoringFormulaParameter_.MaxAdjSpeedFactor = (double)ctr_maxAdjSpeedFactor.Value;
			scoringFormulaParameter_.MinAdjSpeedFactor = (double)ctr_minAdjSpeedFactor.Value;
			scoringFormulaParameter_.MaxGoalTimeBottomFactor = (double)ctr_maxGoalTimeBottomFactor.Value;
			scoringFormulaParameter_.MaxGoalTimeTopFactor = (double)ctr_maxGoalTimeTopFactor.Value;
			scoringFormulaParameter_.Turnpoint_radius_tolerance = ctr_turnpointRadiusTolerance.Value;
			// These four controls show no decimal places, and their maxima of 60, 20, 3600 and 600
			// all fit the short and int casts.
			scoringFormulaParameter_.Score_back_time = (short)ctr_scoreBackTime.Value;
			scoringFormulaParameter_.Bonus_GR = (int)ctr_bonusGr.Value;
			// Set again so Min_dist follows the new glide ratio.
			scoringFormulaParameter_.AltitudeDifferenceLaunchLanding = scoringFormulaParameter_.AltitudeDifferenceLaunchLanding;
			scoringFormulaParameter_.SprintWinnerBonus = (int)ctr_sprintWinnerBonus.Value;
			scoringFormulaParameter_.SprintBonusGap = (int)ctr_sprintBonusGap.Value;
			// When nothing is selected, the stored altitude setting is kept rather than cleared.
			if (ctr_scoringAltitude.SelectedItem != null)
			{
				scoringFormulaParameter_.Scoring_altitude = (string)ctr_scoringAltitude.SelectedItem;
			}
			scoringFormulaParameter_.NoDiscardOnLastDay = ctr_noDiscardOnLastDay.Checked;
			// Store runs only here, after every field is set, so the element gets the values of
			// one edit.
			scoringFormulaParameter_.Store();
		}

		// form closing handler
		private void FrmTbsAdvancedSettings_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only OK writes back; any other result returns without touching the parameter.
			if (this.DialogResult != DialogResult.OK)
				return;
			SetFsScoreFormula();
		}
	}
}
