using Microsoft.Office.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Tools.Ribbon;

namespace PelvevelExcelTools
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class PelvevelExcelAddIn : Microsoft.Office.Tools.AddInBase
    {
        public const string SYRATEC_PRODUCT_LABEL = "Pelvevel Tools for Excel";

        // The log window, created once and shown again; WriteLog shows it when ShowLog is set.
        public Forms.ActionForm actionForm;
        public bool ShowLog;

        // The password of this session when it is not saved in the settings.
        public string TempPWD;
        public PribeRia.Pelvevel.PelvevelConnection LocalPelvevelConnection;

        private void PelvevelExcelAddIn_Startup(object sender, EventArgs e)
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                (requestSender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
        }

        private void PelvevelExcelAddIn_Shutdown(object sender, EventArgs e)
        {
        }

        #region Custom functions

        public bool IsSoftwareActivated()
        {
            return PribeRia.RegistrationTools.IsLicenseKeyValid("PelvevelToolsforExcel", Properties.Settings.Default.SYRATEC_ORGANIZATION, Properties.Settings.Default.SYRATEC_EMAIL, Properties.Settings.Default.SYRATEC_USER_FIRSTNAME, Properties.Settings.Default.SYRATEC_USER_LASTNAME, Properties.Settings.Default.SYRATEC_CHECKSUM);
        }

        public void SetActionButtonState(bool enabled)
        {
            Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.Download.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.Headers.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.Upload.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.DownloadOptions.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.TemplateLinking.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.Disconnect.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.UploadOptions.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Enabled = enabled;
        }

        public void SetConnectionButtonState(bool enabled)
        {
            Globals.Ribbons.PelvevelExcelRibbon.Settings.Enabled = enabled;
            Globals.Ribbons.PelvevelExcelRibbon.Connect.Enabled = enabled;
        }
        public void ConnectToPelvevel()
        {
            try
            {
                LocalPelvevelConnection = new PribeRia.Pelvevel.PelvevelConnection();
                LocalPelvevelConnection.BaseUrl = Properties.Settings.Default.PELVEVEL_URL;
                LocalPelvevelConnection.Uid = Properties.Settings.Default.PELVEVEL_UID;
                if (!string.IsNullOrEmpty(Forms.SettingsForm.SavedPassword()))
                {
                    LocalPelvevelConnection.Pwd = Forms.SettingsForm.SavedPassword();
                }
                else
                {
                    LocalPelvevelConnection.Pwd = TempPWD;
                }
                WriteLog("Connection to " + LocalPelvevelConnection.BaseUrl + " as " + LocalPelvevelConnection.Uid + ".");
                XDocument templateXml = LocalPelvevelConnection.PelvevelSearch("select template.name, template.id, template.code, template.systemCode from template order by template.name");
                XElement root = templateXml.Root;
                foreach (XElement row in root.Elements("row"))
                {
                    string templateName = row.Elements("string").ElementAt(0).Value;
                    string templateCode = row.Elements("string").ElementAt(2).Value;
                    string templateId = row.Elements("string").ElementAt(1).Value;
                    string templateSys = row.Elements("string").ElementAt(3).Value;
                    RibbonDropDownItem rddi = Globals.Ribbons.PelvevelExcelRibbon.Factory.CreateRibbonDropDownItem();
                    rddi.Label = templateName;
                    rddi.Tag = new PribeRia.Pelvevel.PelvevelTemplate(templateName, templateId, templateCode, templateSys);
                    Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.Items.Add(rddi);

                    if(templateId == Properties.Settings.Default.PELVEVEL_LATEST_TEMPLATE)
                    {
                        Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem = rddi;
                    }
                }
                if (Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.Items.Count > 0)
                {
                    SetActionButtonState(true);
                    SetConnectionButtonState(false);
                    WriteLog("Connection successful.");
                    UpdateFolderList();
                }
                else
                {
                    ShowLog = true;
                    WriteLog("Connection NOT succesful. Check connection settings.");
                    if (root.Element("description") != null)
                        WriteLog("Details: " + root.Element("description").Value);
                }
            }
            catch (Exception ex)
            {
                ShowLog = true;
                WriteLog("Error: " + ex.Message);
            }
        }

        public void UpdateFolderList()
        {
            Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Items.Clear();
            PribeRia.Pelvevel.PelvevelTemplate currTemplate = (PribeRia.Pelvevel.PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;
            string query = "select folder.name, folder.id, folder.parentID, folder.code from folder where folder.allowedTemplates.id = " + currTemplate.Id + " and folder.parentType is null order by folder.parentID, folder.name";
            XDocument folderXml = Globals.PelvevelExcelAddIn.LocalPelvevelConnection.PelvevelSearch(query);
            XElement root = folderXml.Root;
            Dictionary<string, RibbonDropDownItem> addedItems = new Dictionary<string, RibbonDropDownItem>();
            // The last subfolder placed under each parent: the next one goes after it, keeping name order.
            Dictionary<string, RibbonDropDownItem> lastChildItems = new Dictionary<string, RibbonDropDownItem>();
            foreach (XElement row in root.Elements("row"))
            {
                string folderName = row.Elements().ElementAt(0).Value;
                string folderId = row.Elements().ElementAt(1).Value;
                string folderParentId = row.Elements().ElementAt(2).Value;
                string folderCode = row.Elements().ElementAt(3).Value;
                RibbonDropDownItem rddi = Globals.Ribbons.PelvevelExcelRibbon.Factory.CreateRibbonDropDownItem();
                rddi.Tag = folderId;
                rddi.Label = folderName;
                addedItems.Add(folderId, rddi);
                if (!string.IsNullOrEmpty(folderParentId) && addedItems.ContainsKey(folderParentId))
                {
                    int index = Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Items.IndexOf(lastChildItems.ContainsKey(folderParentId) ? lastChildItems[folderParentId] : addedItems[folderParentId]);
                    rddi.Label = "   " + folderName;
                    Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Items.Insert(index + 1, rddi);
                    lastChildItems[folderParentId] = rddi;
                }
                else
                {
                    Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Items.Add(rddi);
                }

                if (Properties.Settings.Default.PELVEVEL_LATEST_FOLDER == folderId)
                {
                    Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.SelectedItem = rddi;
                }
            }
            if (Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Items.Count == 0)
            {
                RibbonDropDownItem rddi = Globals.Ribbons.PelvevelExcelRibbon.Factory.CreateRibbonDropDownItem();
                rddi.Label = "No folders available";
                Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Items.Add(rddi);
                WriteLog("No possible folders were found for template " + currTemplate.Name + ".");
                Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Enabled = false;
                Globals.Ribbons.PelvevelExcelRibbon.Upload.Enabled = false;
            }
            else
            {
                Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.Enabled = true;
                Globals.Ribbons.PelvevelExcelRibbon.Upload.Enabled = true;
            }
        }

        #endregion

        #region VSTO generated code

        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        internal Microsoft.Office.Tools.SmartTagCollection VstoSmartTags;
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        internal Microsoft.Office.Interop.Excel.Application Application;
        #endregion
    }
}
