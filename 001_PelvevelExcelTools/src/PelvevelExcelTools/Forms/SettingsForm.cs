using System;
using System.Windows.Forms;

namespace PelvevelExcelTools.Forms
{
    public partial class SettingsForm : Form
    {
        public SettingsForm()
        {
            InitializeComponent();
        }

        private void CancelSaveButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.PELVEVEL_URL = UrlBox.Text;
            Properties.Settings.Default.PELVEVEL_UID = UidBox.Text;
            if (SavePasswordBox.Checked)
            {
                Properties.Settings.Default.PELVEVEL_PWD = PwdBox.Text;
            }
            else
            {
                Properties.Settings.Default.PELVEVEL_PWD = string.Empty;
                Globals.PelvevelExcelAddIn.TempPWD = PwdBox.Text;
            }

            Properties.Settings.Default.Save();

            Close();
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            UrlBox.Text = Properties.Settings.Default.PELVEVEL_URL;
            UidBox.Text = Properties.Settings.Default.PELVEVEL_UID;
            PwdBox.Text = Properties.Settings.Default.PELVEVEL_PWD;
            if (!string.IsNullOrEmpty(PwdBox.Text))
            {
                SavePasswordBox.Checked = true;
            }
        }

        private void SettingsForm_Deactivate(object sender, EventArgs e)
        {
        }
    }
}
