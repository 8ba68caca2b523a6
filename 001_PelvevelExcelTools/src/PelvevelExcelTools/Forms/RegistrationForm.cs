/*
 * Fills five text boxes from the user settings each time the form loads. On Register it stores
 * them back and saves, then asks the add-in whether the copy is activated and shows and logs the
 * answer. The fields sit in a two-column table with labels on the left and the status text in the
 * last row. Enter presses Register and Escape presses Close.
 */
using System;
using System.Windows.Forms;

namespace PelvevelExcelTools.Forms
{
    /// <summary>
    /// Takes the registration details and the license key into the settings and tells whether the
    /// copy is now registered.
    /// </summary>
    public class RegistrationForm : Form
    {
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox OrganizationBox;
        private TextBox EmailBox;
        private TextBox FirstNameBox;
        private TextBox LastNameBox;
        private TextBox LicenseKeyBox;
        private Button SaveButton;
        private Button CancelSaveButton;
        private Label StatusLabel;

        public RegistrationForm()
        {
            InitializeComponent();
        }

        private void RegistrationForm_Load(object sender, EventArgs e)
        {
            OrganizationBox.Text = Properties.Settings.Default.SYRATEC_ORGANIZATION;
            EmailBox.Text = Properties.Settings.Default.SYRATEC_EMAIL;
            FirstNameBox.Text = Properties.Settings.Default.SYRATEC_USER_FIRSTNAME;
            LastNameBox.Text = Properties.Settings.Default.SYRATEC_USER_LASTNAME;
            LicenseKeyBox.Text = Properties.Settings.Default.SYRATEC_CHECKSUM;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.SYRATEC_ORGANIZATION = OrganizationBox.Text;
            Properties.Settings.Default.SYRATEC_EMAIL = EmailBox.Text;
            Properties.Settings.Default.SYRATEC_USER_FIRSTNAME = FirstNameBox.Text;
            Properties.Settings.Default.SYRATEC_USER_LASTNAME = LastNameBox.Text;
            // Only the license key is trimmed; the other fields are stored as typed, with any
            // spaces.
            Properties.Settings.Default.SYRATEC_CHECKSUM = LicenseKeyBox.Text.Trim();
            // Saving comes before the activation check, so the entered details persist even when
            // the key does not match.
            Properties.Settings.Default.Save();

            if (Globals.PelvevelExcelAddIn.IsSoftwareActivated())
            {
                StatusLabel.Text = "Registered. All features are enabled.";
            }
            else
            {
                StatusLabel.Text = "The license key does not match the registration details. This copy is not registered.";
            }
            Globals.PelvevelExcelAddIn.WriteLog(StatusLabel.Text);
        }

        private void CancelSaveButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(6) };
        }

        /// <summary>
        /// StatusLabel auto-sizes up to 380 pixels wide, and the 0 height in MaximumSize sets no
        /// height limit, so a long message wraps onto more lines.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.OrganizationBox = new System.Windows.Forms.TextBox();
            this.EmailBox = new System.Windows.Forms.TextBox();
            this.FirstNameBox = new System.Windows.Forms.TextBox();
            this.LastNameBox = new System.Windows.Forms.TextBox();
            this.LicenseKeyBox = new System.Windows.Forms.TextBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CancelSaveButton = new System.Windows.Forms.Button();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.Controls.Add(NewLabel("Organization"), 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.OrganizationBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(NewLabel("E-mail"), 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.EmailBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(NewLabel("First name"), 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.FirstNameBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(NewLabel("Last name"), 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.LastNameBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(NewLabel("License key"), 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.LicenseKeyBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.StatusLabel, 1, 5);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.Size = new System.Drawing.Size(560, 220);
            this.OrganizationBox.Width = this.EmailBox.Width = this.FirstNameBox.Width = this.LastNameBox.Width = this.LicenseKeyBox.Width = 380;
            // 
            // StatusLabel
            // 
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.MaximumSize = new System.Drawing.Size(380, 0);
            this.StatusLabel.Name = "StatusLabel";
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(340, 240);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(112, 41);
            this.SaveButton.Text = "Register";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // CancelSaveButton
            // 
            this.CancelSaveButton.Location = new System.Drawing.Point(460, 240);
            this.CancelSaveButton.Name = "CancelSaveButton";
            this.CancelSaveButton.Size = new System.Drawing.Size(112, 41);
            this.CancelSaveButton.Text = "Close";
            this.CancelSaveButton.Click += new System.EventHandler(this.CancelSaveButton_Click);
            // 
            // RegistrationForm
            // 
            this.AcceptButton = this.SaveButton;
            this.CancelButton = this.CancelSaveButton;
            this.ClientSize = new System.Drawing.Size(590, 295);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.CancelSaveButton);
            this.Name = "RegistrationForm";
            this.Text = "Register a License";
            this.Load += new System.EventHandler(this.RegistrationForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
