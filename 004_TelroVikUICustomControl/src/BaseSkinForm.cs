using System.Windows.Forms;
using System.ComponentModel;

namespace TelroVik.UI.CustomControl
{
    /// <summary>
    /// 所有使用皮肤的窗体基类
    /// </summary>
    public class BaseSkinForm : Form
    {
        public BaseSkinForm()
        {
            InitializeComponent();
        }

        #region 自动生成的代码
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the managed container is disposed, and only on an explicit Dispose, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        IContainer components;
        #endregion
    }
}
