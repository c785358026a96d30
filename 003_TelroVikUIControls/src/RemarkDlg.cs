/*
 * Remark entry dialog; callers read the public remarkTextBox after OK.
 */
using System.Windows.Forms;

namespace TelroVik.UI.Controls
{
    public partial class RemarkDlg : Form
    {
        public RemarkDlg()
        {
            InitializeComponent();
        }
    }
}
