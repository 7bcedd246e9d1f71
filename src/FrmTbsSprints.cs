/*
 * Lets the user mark which task turnpoints are sprint goals. Each turnpoint becomes one
 * checked-list line. Only lines after SsTpNo up to and including EsTpNo can be toggled; the rest
 * are shown indeterminate and locked by the ItemCheck handler. The All and Clear buttons set that
 * editable range, and closing with OK writes the choices back to the task.
 */
using System;
using System.Windows.Forms;
using WelviTro.FsFsdb;
using WelviTro.FsUiElements;

namespace WelviTro.FsSf_TBS
{
	public partial class FrmTbsSprints : FrmDlg
	{
		private TbsTaskDefinition task_;

		public FrmTbsSprints(TbsTaskDefinition task)
		{
			InitializeComponent();
			task_ = task;
			InitControls();
			// handle form closing to store the sprint goals in the order they appear
			this.FormClosing += new FormClosingEventHandler(FrmTbsSprints_FormClosing);
			// handle item checks of the CheckBoxList (Indeterminate items cannot be changed)
			ctr_TurnPointsList.ItemCheck += (s, e) =>
			{
				// Also blocks SetItemChecked calls on indeterminate items.
				if (e.CurrentValue == CheckState.Indeterminate)
					e.NewValue = CheckState.Indeterminate;
			};
			ctr_TurnPointsList.SelectedIndexChanged += TurnPointsList_SelectedIndexChanged;
		}

		private void InitControls()
		{
			// idx is 1-based like SsTpNo and EsTpNo, while list and TbsTurnpoints indices are
			// idx-1. For example, SsTpNo 2 and EsTpNo 5 make items 3 to 5 (list indices 2 to 4)
			// editable.
			int idx = 1;
			foreach (Turnpoint tp in task_.Turnpoints)
			{

				// The two-space marker keeps names aligned in the Courier New list.
				string nm = idx == task_.SsTpNo ? "SS" : (idx == task_.EsTpNo ? "ES" : "  ");
				CheckState st =
					(idx <= task_.SsTpNo || idx > task_.EsTpNo) ? CheckState.Indeterminate :
					task_.TbsTurnpoints[idx-1].IsSprintGoal ? CheckState.Checked : CheckState.Unchecked;
				string s = string.Format("{0}. {1} {2} ({3}m)", idx, nm, tp.Name, tp.Radius);
				ctr_TurnPointsList.Items.Add(s, st);
				idx++;
			}
		}
		// form closing handler
		private void FrmTbsSprints_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
				return;
			// number the checked turnpoints in list order
			int sprintIndex = 1;
			// Indeterminate items fall to the else branch and lose any sprint goal. Checked items
			// at list indices 2 and 4 become sprint goals 1 and 2.
			for (int tp = 0; tp < ctr_TurnPointsList.Items.Count; tp++)
			{
				if (ctr_TurnPointsList.GetItemCheckState(tp) == CheckState.Checked)
				{
					task_.SetSprintGoal(tp, sprintIndex);
					sprintIndex++;
				}
				else
					task_.RemoveSprintGoal(tp);
			}
		}

		private void TurnPointsList_SelectedIndexChanged(object sender, EventArgs e)
		{
			ctr_TurnPointsList.ClearSelected();
		}

		private void ctr_all_Click(object sender, EventArgs e)
		{
			// Covers list indices SsTpNo to EsTpNo-1, the same range InitControls left editable.
			for (int i = task_.SsTpNo; i < task_.EsTpNo; i++)
			{
                ctr_TurnPointsList.SetItemChecked(i, true);
            }
        }

        private void ctr_clear_Click(object sender, EventArgs e)
        {
            for (int i = task_.SsTpNo; i < task_.EsTpNo; i++)
            {
                ctr_TurnPointsList.SetItemChecked(i, false);
            }
        }
	}
}
