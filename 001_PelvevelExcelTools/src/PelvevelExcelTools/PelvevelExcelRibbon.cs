/*
 * Handles the ribbon's events for the add-in: shows activation state on load, connects, opens the
 * option, log and registration forms, and runs upload and download on two background workers
 * (backgroundWorker1 uploads, backgroundWorker2 downloads). While a worker runs, the Disconnect
 * button doubles as a Cancel button, and its label text is the only state that tells
 * Disconnect_Click which role it has. The RunWorkerCompleted handlers put the label back and
 * re-enable the action buttons. Template and folder choices from the drop-downs are saved to the
 * application settings so they persist.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using PribeRia.Pelvevel;
using PelvevelExcelTools.Forms;

namespace PelvevelExcelTools
{
    public partial class PelvevelExcelRibbon
    {
        #region Events

        //Show the product label with the registration state.
        private void PelvevelExcelRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            // Both branches add a parenthesised suffix to the same product label; only the
            // activated branch shows the email stored in the settings.
            if (!Globals.PelvevelExcelAddIn.IsSoftwareActivated())
            {
                MainRibbonGroup.Label = PelvevelExcelAddIn.SYRATEC_PRODUCT_LABEL + " (UNGISTERED)";
            }
            else
            {
                MainRibbonGroup.Label = PelvevelExcelAddIn.SYRATEC_PRODUCT_LABEL + " (" + Properties.Settings.Default.SYRATEC_EMAIL + ")";
            }
        }

        //Open connection to Pelvevel.
        private void Connect_Click(object sender, RibbonControlEventArgs e)
        {
            // The trial check only warns and logs; ConnectToPelvevel is called either way.
            if (!Globals.PelvevelExcelAddIn.IsSoftwareActivated())
            {
                MessageBox.Show("You are using a non-registered trial version of this software. Some features may be disabled." + System.Environment.NewLine + System.Environment.NewLine + "Please click the 'Register This Add-in' to activate all features.", "Add-in Not Registered", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Globals.PelvevelExcelAddIn.WriteLog("Using a trial version. Some features are disabled!");
            }

            Globals.PelvevelExcelAddIn.ConnectToPelvevel();
        }

        //Show settings dialog.
        private void Settings_Click(object sender, RibbonControlEventArgs e)
        {
            SettingsForm settingsForm = new SettingsForm();

            settingsForm.Show();
        }

        /// <summary>
        /// Download selected Objects from Pelvevel, selected by the templates, and write the
        /// to the sheet.
        /// </summary>
        private void Download_Click(object sender, RibbonControlEventArgs e)
        {
            // Nothing starts unless the answer is Yes; No or closing the box leaves the sheet and
            // all button states untouched.
            DialogResult dialogResult = MessageBox.Show("You are about to write data from Pelvevel to this Excel sheet. All cells on the Excel sheet will be overwritten. This operation doesn't support the undo function." + System.Environment.NewLine + System.Environment.NewLine + "Do you want to continue?", "Confirm Download", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (dialogResult == DialogResult.Yes)
            {
                // The log window is created only if none exists yet and is held on the add-in, so
                // Upload_Click and ShowLogButton_Click share the same instance.
                if (Globals.PelvevelExcelAddIn.actionForm == null)
                {
                    Globals.PelvevelExcelAddIn.actionForm = new ActionForm();
                }
                Globals.PelvevelExcelAddIn.ShowLog = true;
                Globals.PelvevelExcelAddIn.actionForm.Show();
                Globals.PelvevelExcelAddIn.actionForm.BringToFront();
                // RunWorkerAsync throws if this worker is already busy. After it starts, the
                // Disconnect button is relabelled "Cancel", which Disconnect_Click reads to decide
                // between cancelling and disconnecting.
                backgroundWorker2.RunWorkerAsync();
                Globals.PelvevelExcelAddIn.SetActionButtonState(false);
                Disconnect.Enabled = true;
                Disconnect.Label = "Cancel";
                Disconnect.ScreenTip = "Cancel download from Pelvevel.";
            }
        }

        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; the worker and event args are passed on so the download can
            // see cancellation requests.
            Globals.PelvevelExcelAddIn.DownloadEntities(backgroundWorker2, e);
        }

        //Display and edit Download options window.
        private void DownloadOptions_Click(object sender, RibbonControlEventArgs e)
        {
            DownloadOptionsForm downloadOptionsForm = new DownloadOptionsForm();

            downloadOptionsForm.Show();
        }

        //Write column headers to sheet, using seleced template.
        private void Headers_Click(object sender, RibbonControlEventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("You are about to write the Templete headers to this Excel sheet. Some data on the sheet may be overwritten." + System.Environment.NewLine + System.Environment.NewLine + "Do you want to continue?", "Confirm Download", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (dialogResult == DialogResult.Yes)
            {
                // Unlike download and upload, this runs synchronously in the click handler, with
                // no worker and no Cancel state.
                Globals.PelvevelExcelAddIn.DownloadHeaders();
            }
        }

        //Upload the sheet data to Pelvevel.
        private void Upload_Click(object sender, RibbonControlEventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("You are about to upload data to the Pelvevel Server. Data in Pelvevel may be overwritten. You can't roll back the upload, so please take necessary backups before uploading." + System.Environment.NewLine + System.Environment.NewLine + "Do you want to start the upload?", "Confirm Upload", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (dialogResult == DialogResult.Yes)
            {
                if (Globals.PelvevelExcelAddIn.actionForm == null)
                {
                    Globals.PelvevelExcelAddIn.actionForm = new ActionForm();
                }
                Globals.PelvevelExcelAddIn.ShowLog = true;
                Globals.PelvevelExcelAddIn.actionForm.Show();
                Globals.PelvevelExcelAddIn.actionForm.BringToFront();
                // Same sequence as Download_Click, but uses backgroundWorker1; both completion
                // handlers restore the Disconnect button the same way.
                backgroundWorker1.RunWorkerAsync();
                Globals.PelvevelExcelAddIn.SetActionButtonState(false);
                Disconnect.Enabled = true;
                Disconnect.Label = "Cancel";
                Disconnect.ScreenTip = "Cancel upload to Pelvevel.";
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; the worker and event args are handed over so the upload can
            // react to CancelAsync.
            Globals.PelvevelExcelAddIn.UploadData(true, backgroundWorker1, e);
        }

        //Disconnect from Pelvevel, or cancel a running operation.
        private void Disconnect_Click(object sender, RibbonControlEventArgs e)
        {
            // The label string is the mode flag, so the "Cancel" text set in Download_Click and
            // Upload_Click must match this literal exactly, or a cancel click would disconnect
            // instead.
            if (Disconnect.Label.Equals("Cancel"))
            {
                Globals.PelvevelExcelAddIn.WriteLog("Cancelling...");
                Globals.PelvevelExcelAddIn.SetActionButtonState(false);
                // Both workers are asked to cancel because the label does not record which one is
                // running. CancelAsync only sets CancellationPending; the label stays "Cancel"
                // until the worker ends and its completion handler resets it.
                backgroundWorker1.CancelAsync();
                backgroundWorker2.CancelAsync();
            }
            else
            {
                // On a real disconnect, clearing both drop-downs removes the loaded templates and
                // folders, so they must be loaded again after the next connect.
                Globals.PelvevelExcelAddIn.SetActionButtonState(false);
                Globals.PelvevelExcelAddIn.SetConnectionButtonState(true);
                Globals.PelvevelExcelAddIn.WriteLog("Disconnected from Pelvevel. Caches cleared.");

                TemplateSelect.Items.Clear();
                FolderSelect.Items.Clear();
            }
        }

        //Show Upload options dialog.
        private void UploadOptions_Click(object sender, RibbonControlEventArgs e)
        {
            UploadOptionsForm uploadOptionsForm = new UploadOptionsForm();

            uploadOptionsForm.Show();
        }

        //Show log window.
        private void ShowLogButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Same lazy creation as in download and upload, so all three reuse one log window.
            if (Globals.PelvevelExcelAddIn.actionForm == null)
            {
                Globals.PelvevelExcelAddIn.actionForm = new ActionForm();
            }
            Globals.PelvevelExcelAddIn.ShowLog = true;
            Globals.PelvevelExcelAddIn.actionForm.Show();
            Globals.PelvevelExcelAddIn.actionForm.BringToFront();

        }

        //Show template linking wizard window.
        private void TemplateLinking_Click(object sender, RibbonControlEventArgs e)
        {
            // Unlike Connect_Click, a trial installation cannot use this feature at all; the form
            // is never opened.
            if (!Globals.PelvevelExcelAddIn.IsSoftwareActivated())
            {
                MessageBox.Show("You are using a non-registered trial version of this software. This feature disabled." + System.Environment.NewLine + System.Environment.NewLine + "Please click the 'Register This Add-in' to activate all features.", "Add-in Not Registered", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                LinkedDataForm linkWizardForm = new LinkedDataForm();
                linkWizardForm.Show();
            }
        }

        private void AboutButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Process.Start with a URL string hands it to the shell, which opens the default
            // handler for that address.
            Process.Start(Properties.Settings.Default.SYRATEC_ABOUT_URL);
        }

        private void RegisterButton_Click(object sender, RibbonControlEventArgs e)
        {
            RegistrationForm registrationForm = new RegistrationForm();

            registrationForm.Show();
        }

        //Save selected template ID for usage and update available folder list to match template.
        private void TemplateSelect_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            Globals.PelvevelExcelAddIn.UpdateFolderList();
            // The selected item's Tag must hold an PelvevelTemplate; any other Tag, or no selection,
            // throws here. The folder list is refreshed before the template ID is saved.
            Properties.Settings.Default.PELVEVEL_LATEST_TEMPLATE = ((sender as RibbonDropDown).SelectedItem.Tag as PelvevelTemplate).Id;
            // Save writes the setting to storage; without it, the choice would be lost when Excel
            // closes.
            Properties.Settings.Default.Save();
        }

        private void BuyButton_Click(object sender, RibbonControlEventArgs e)
        {
            Process.Start(Properties.Settings.Default.SYRATEC_BUY_URL);
        }

        //Save selected folder ID for usage.
        private void FolderSelect_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            // Any Tag is accepted and stored as its string form; a missing selection or a null Tag
            // throws here.
            Properties.Settings.Default.PELVEVEL_LATEST_FOLDER = (sender as RibbonDropDown).SelectedItem.Tag.ToString();
            Properties.Settings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Runs after DoWork ends, whether it finished, was cancelled or threw; e.Error is not
        /// inspected. Disconnect stays enabled and goes back to its disconnect role.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Disconnect.Label = "Disconnect";
            Disconnect.ScreenTip = "Disconnect from Pelvevel.";
            Globals.PelvevelExcelAddIn.SetActionButtonState(true);
        }

        /// <summary>
        /// Identical to the upload handler: restores the Disconnect label and tip, and re-enables
        /// the action buttons.
        /// </summary>
        private void backgroundWorker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Disconnect.Label = "Disconnect";
            Disconnect.ScreenTip = "Disconnect from Pelvevel.";
            Globals.PelvevelExcelAddIn.SetActionButtonState(true);
        }
    }
}
