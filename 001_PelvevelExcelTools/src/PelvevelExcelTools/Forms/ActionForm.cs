/*
 * Shows log text in a read-only, multi-line text box with both scroll bars that fills a 700 by 300
 * form kept out of the taskbar.
 */
using System.Windows.Forms;

namespace PelvevelExcelTools.Forms
{
    /// <summary>
    /// The log window. The add-in shows the same instance again, so closing it only hides it.
    /// </summary>
    public class ActionForm : Form
    {
        internal TextBox LogBox;

        public ActionForm()
        {
            InitializeComponent();
        }

        private void ActionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes for other reasons, such as Windows shutting down, are not cancelled.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.LogBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // LogBox
            // 
            this.LogBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LogBox.Multiline = true;
            this.LogBox.Name = "LogBox";
            this.LogBox.ReadOnly = true;
            this.LogBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.LogBox.TabIndex = 0;
            // 
            // ActionForm
            // 
            this.ClientSize = new System.Drawing.Size(700, 300);
            this.Controls.Add(this.LogBox);
            this.Name = "ActionForm";
            this.ShowInTaskbar = false;
            this.Text = "Pelvevel Excel Tool Log";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ActionForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
