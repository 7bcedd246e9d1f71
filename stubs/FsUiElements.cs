// Stand-in for the host program's library WelviTro.FsUiElements: the dialog base with OK and Cancel.
using System.Drawing;
using System.Windows.Forms;

namespace WelviTro.FsUiElements
{
	public class FrmDlg : Form
	{
		protected Button ctr_ok;
		protected Button ctr_cancel;

		public FrmDlg()
		{
			ctr_ok = new Button { Name = "ctr_ok", Text = "OK", Size = new Size(45, 23), AutoSize = true, DialogResult = DialogResult.OK };
			ctr_cancel = new Button { Name = "ctr_cancel", Text = "Cancel", Size = new Size(45, 23), AutoSize = true, DialogResult = DialogResult.Cancel };
			Controls.Add(ctr_ok);
			Controls.Add(ctr_cancel);
			AcceptButton = ctr_ok;
			CancelButton = ctr_cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
