using System.Windows.Forms;
using WelviTro.FsUiElements;

namespace WelviTro.FsSf_TBS
{
    public partial class FrmTbsPenalty : FrmDlg
    {
    }
}
