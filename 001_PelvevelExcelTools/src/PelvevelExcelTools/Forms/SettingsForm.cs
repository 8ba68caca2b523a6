/*
 * Edits connection settings: Load fills the boxes from application settings, and Ok writes the URL
 * and user name back and handles the password in one of two ways. When Save Password is ticked,
 * the password is stored as Base64 of data protected under the current user's scope. Otherwise the
 * stored value is cleared and the text goes only to Globals.PelvevelExcelAddIn.TempPWD, and Load
 * reverses this by preferring a decryptable saved password.
 */
using System;
using System.Security.Cryptography;
using System.Text;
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
                // Saved encrypted for the current user, never as plain text.
                Properties.Settings.Default.PELVEVEL_PWD = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(PwdBox.Text), null, DataProtectionScope.CurrentUser));
            }
            else
            {
                // Clearing the stored value makes SavedPassword return empty, so the next Load
                // leaves the box unticked and shows TempPWD.
                Properties.Settings.Default.PELVEVEL_PWD = string.Empty;
                Globals.PelvevelExcelAddIn.TempPWD = PwdBox.Text;
            }

            // Without Save, the new values stay in memory for this run only.
            Properties.Settings.Default.Save();

            Close();
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            UrlBox.Text = Properties.Settings.Default.PELVEVEL_URL;
            UidBox.Text = Properties.Settings.Default.PELVEVEL_UID;
            PwdBox.Text = SavedPassword();
            if (!string.IsNullOrEmpty(PwdBox.Text))
            {
                SavePasswordBox.Checked = true;
            }
            else
            {
                PwdBox.Text = Globals.PelvevelExcelAddIn.TempPWD;
            }
        }

        /// <summary>The saved password decrypted; empty when none is saved or it cannot be decrypted.</summary>
        public static string SavedPassword()
        {
            try
            {
                // Bad Base64, a null setting, or data protected by another user all throw and end
                // in the catch.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(Properties.Settings.Default.PELVEVEL_PWD), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private void SettingsForm_Deactivate(object sender, EventArgs e)
        {
        }
    }
}
