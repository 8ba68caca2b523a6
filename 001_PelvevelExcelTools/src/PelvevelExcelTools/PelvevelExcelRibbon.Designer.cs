namespace PelvevelExcelTools
{
    partial class PelvevelExcelRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;

        public PelvevelExcelRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PelvevelExcelRibbon));
            this.tab1 = this.Factory.CreateRibbonTab();
            this.PelvevelImportToolsTab = this.Factory.CreateRibbonTab();
            this.MainRibbonGroup = this.Factory.CreateRibbonGroup();
            this.separator1 = this.Factory.CreateRibbonSeparator();
            this.Settings = this.Factory.CreateRibbonButton();
            this.Connect = this.Factory.CreateRibbonButton();
            this.Disconnect = this.Factory.CreateRibbonButton();
            this.separator3 = this.Factory.CreateRibbonSeparator();
            this.ShowLogButton = this.Factory.CreateRibbonButton();
            this.separator6 = this.Factory.CreateRibbonSeparator();
            this.TemplateSelect = this.Factory.CreateRibbonDropDown();
            this.FolderSelect = this.Factory.CreateRibbonDropDown();
            this.separator4 = this.Factory.CreateRibbonSeparator();
            this.DownloadOptions = this.Factory.CreateRibbonButton();
            this.Download = this.Factory.CreateRibbonButton();
            this.separator5 = this.Factory.CreateRibbonSeparator();
            this.UploadOptions = this.Factory.CreateRibbonButton();
            this.Upload = this.Factory.CreateRibbonButton();
            this.separator7 = this.Factory.CreateRibbonSeparator();
            this.Headers = this.Factory.CreateRibbonButton();
            this.TemplateLinking = this.Factory.CreateRibbonButton();
            this.separator8 = this.Factory.CreateRibbonSeparator();
            this.BuyButton = this.Factory.CreateRibbonButton();
            this.RegisterButton = this.Factory.CreateRibbonButton();
            this.AboutButton = this.Factory.CreateRibbonButton();
            this.separator9 = this.Factory.CreateRibbonSeparator();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.tab1.SuspendLayout();
            this.PelvevelImportToolsTab.SuspendLayout();
            this.MainRibbonGroup.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tab1.Label = "TabAddIns";
            this.tab1.Name = "tab1";
            // 
            // PelvevelImportToolsTab
            // 
            this.PelvevelImportToolsTab.Groups.Add(this.MainRibbonGroup);
            this.PelvevelImportToolsTab.Label = "PELVEVEL";
            this.PelvevelImportToolsTab.Name = "PelvevelImportToolsTab";
            // 
            // MainRibbonGroup
            // 
            this.MainRibbonGroup.Items.Add(this.separator1);
            this.MainRibbonGroup.Items.Add(this.Settings);
            this.MainRibbonGroup.Items.Add(this.Connect);
            this.MainRibbonGroup.Items.Add(this.Disconnect);
            this.MainRibbonGroup.Items.Add(this.separator3);
            this.MainRibbonGroup.Items.Add(this.ShowLogButton);
            this.MainRibbonGroup.Items.Add(this.separator6);
            this.MainRibbonGroup.Items.Add(this.TemplateSelect);
            this.MainRibbonGroup.Items.Add(this.FolderSelect);
            this.MainRibbonGroup.Items.Add(this.separator4);
            this.MainRibbonGroup.Items.Add(this.DownloadOptions);
            this.MainRibbonGroup.Items.Add(this.Download);
            this.MainRibbonGroup.Items.Add(this.separator5);
            this.MainRibbonGroup.Items.Add(this.UploadOptions);
            this.MainRibbonGroup.Items.Add(this.Upload);
            this.MainRibbonGroup.Items.Add(this.separator7);
            this.MainRibbonGroup.Items.Add(this.Headers);
            this.MainRibbonGroup.Items.Add(this.TemplateLinking);
            this.MainRibbonGroup.Items.Add(this.separator8);
            this.MainRibbonGroup.Items.Add(this.BuyButton);
            this.MainRibbonGroup.Items.Add(this.RegisterButton);
            this.MainRibbonGroup.Items.Add(this.AboutButton);
            this.MainRibbonGroup.Items.Add(this.separator9);
            this.MainRibbonGroup.Label = "*****";
            this.MainRibbonGroup.Name = "MainRibbonGroup";
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            // 
            // Settings
            // 
            this.Settings.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.Settings.Image = ((System.Drawing.Image)(resources.GetObject("Settings.Image")));
            this.Settings.Label = "Connection Settings";
            this.Settings.Name = "Settings";
            this.Settings.ScreenTip = "Set the Pelvevel connection parameters.";
            this.Settings.ShowImage = true;
            this.Settings.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Settings_Click);
            // 
            // Connect
            // 
            this.Connect.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.Connect.Image = ((System.Drawing.Image)(resources.GetObject("Connect.Image")));
            this.Connect.Label = "Connect to Server";
            this.Connect.Name = "Connect";
            this.Connect.ScreenTip = "Open and test the connection to Pelvevel.";
            this.Connect.ShowImage = true;
            this.Connect.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Connect_Click);
            // 
            // Disconnect
            // 
            this.Disconnect.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.Disconnect.Enabled = false;
            this.Disconnect.Image = ((System.Drawing.Image)(resources.GetObject("Disconnect.Image")));
            this.Disconnect.Label = "Disconnect";
            this.Disconnect.Name = "Disconnect";
            this.Disconnect.ScreenTip = "Disconnect from Pelvevel.";
            this.Disconnect.ShowImage = true;
            this.Disconnect.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Disconnect_Click);
            // 
            // separator3
            // 
            this.separator3.Name = "separator3";
            // 
            // ShowLogButton
            // 
            this.ShowLogButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ShowLogButton.Image = ((System.Drawing.Image)(resources.GetObject("ShowLogButton.Image")));
            this.ShowLogButton.Label = "View Log Window";
            this.ShowLogButton.Name = "ShowLogButton";
            this.ShowLogButton.ScreenTip = "Open the Pelvevel Excel Tool log window.";
            this.ShowLogButton.ShowImage = true;
            this.ShowLogButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ShowLogButton_Click);
            // 
            // separator6
            // 
            this.separator6.Name = "separator6";
            // 
            // TemplateSelect
            // 
            this.TemplateSelect.Enabled = false;
            this.TemplateSelect.Image = ((System.Drawing.Image)(resources.GetObject("TemplateSelect.Image")));
            this.TemplateSelect.Label = "Template";
            this.TemplateSelect.Name = "TemplateSelect";
            this.TemplateSelect.ScreenTip = "Select the Pelvevel template for upload and download operations.";
            this.TemplateSelect.ShowImage = true;
            this.TemplateSelect.SizeString = "123456789012345678901234567890";
            this.TemplateSelect.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.TemplateSelect_SelectionChanged);
            // 
            // FolderSelect
            // 
            this.FolderSelect.Enabled = false;
            this.FolderSelect.Image = ((System.Drawing.Image)(resources.GetObject("FolderSelect.Image")));
            this.FolderSelect.Label = "Folder";
            this.FolderSelect.Name = "FolderSelect";
            this.FolderSelect.ScreenTip = "Select the folder where new cards area created and searches limited to.";
            this.FolderSelect.ShowImage = true;
            this.FolderSelect.SizeString = "123456789012345678901234567890";
            this.FolderSelect.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.FolderSelect_SelectionChanged);
            // 
            // separator4
            // 
            this.separator4.Name = "separator4";
            // 
            // DownloadOptions
            // 
            this.DownloadOptions.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.DownloadOptions.Enabled = false;
            this.DownloadOptions.Image = ((System.Drawing.Image)(resources.GetObject("DownloadOptions.Image")));
            this.DownloadOptions.Label = "Download Options";
            this.DownloadOptions.Name = "DownloadOptions";
            this.DownloadOptions.ScreenTip = "Set any additional Pelvevel Query Language constraints and select which attributes are downloaded.";
            this.DownloadOptions.ShowImage = true;
            this.DownloadOptions.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.DownloadOptions_Click);
            // 
            // Download
            // 
            this.Download.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.Download.Enabled = false;
            this.Download.Image = ((System.Drawing.Image)(resources.GetObject("Download.Image")));
            this.Download.Label = "Download Data";
            this.Download.Name = "Download";
            this.Download.ScreenTip = "Download data from Pelvevel to this Excel sheet.";
            this.Download.ShowImage = true;
            this.Download.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Download_Click);
            // 
            // separator5
            // 
            this.separator5.Name = "separator5";
            // 
            // UploadOptions
            // 
            this.UploadOptions.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.UploadOptions.Enabled = false;
            this.UploadOptions.Image = ((System.Drawing.Image)(resources.GetObject("UploadOptions.Image")));
            this.UploadOptions.Label = "Upload Options";
            this.UploadOptions.Name = "UploadOptions";
            this.UploadOptions.ScreenTip = "Set special options for the upload.";
            this.UploadOptions.ShowImage = true;
            this.UploadOptions.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.UploadOptions_Click);
            // 
            // Upload
            // 
            this.Upload.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.Upload.Enabled = false;
            this.Upload.Image = ((System.Drawing.Image)(resources.GetObject("Upload.Image")));
            this.Upload.Label = "Upload Data";
            this.Upload.Name = "Upload";
            this.Upload.ScreenTip = "Upload the data on this Excel sheet to Pelvevel.";
            this.Upload.ShowImage = true;
            this.Upload.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Upload_Click);
            // 
            // separator7
            // 
            this.separator7.Name = "separator7";
            // 
            // Headers
            // 
            this.Headers.Enabled = false;
            this.Headers.Image = ((System.Drawing.Image)(resources.GetObject("Headers.Image")));
            this.Headers.Label = "Get Headers";
            this.Headers.Name = "Headers";
            this.Headers.ScreenTip = "Download the header information for the selected Pelvevel template.";
            this.Headers.ShowImage = true;
            this.Headers.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Headers_Click);
            // 
            // TemplateLinking
            // 
            this.TemplateLinking.Enabled = false;
            this.TemplateLinking.Image = ((System.Drawing.Image)(resources.GetObject("TemplateLinking.Image")));
            this.TemplateLinking.Label = "Linked Data";
            this.TemplateLinking.Name = "TemplateLinking";
            this.TemplateLinking.ScreenTip = "Download data from Pelvevel to this Excel sheet and link data by  given rules.";
            this.TemplateLinking.ShowImage = true;
            this.TemplateLinking.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.TemplateLinking_Click);
            // 
            // separator8
            // 
            this.separator8.Name = "separator8";
            // 
            // BuyButton
            // 
            this.BuyButton.Image = ((System.Drawing.Image)(resources.GetObject("BuyButton.Image")));
            this.BuyButton.Label = "Buy a License";
            this.BuyButton.Name = "BuyButton";
            this.BuyButton.ShowImage = true;
            this.BuyButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BuyButton_Click);
            // 
            // RegisterButton
            // 
            this.RegisterButton.Image = ((System.Drawing.Image)(resources.GetObject("RegisterButton.Image")));
            this.RegisterButton.Label = "Register a License";
            this.RegisterButton.Name = "RegisterButton";
            this.RegisterButton.ShowImage = true;
            this.RegisterButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RegisterButton_Click);
            // 
            // AboutButton
            // 
            this.AboutButton.Image = ((System.Drawing.Image)(resources.GetObject("AboutButton.Image")));
            this.AboutButton.Label = "User Guide";
            this.AboutButton.Name = "AboutButton";
            this.AboutButton.ScreenTip = "Display information about this Add-in on the web";
            this.AboutButton.ShowImage = true;
            this.AboutButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.AboutButton_Click);
            // 
            // separator9
            // 
            this.separator9.Name = "separator9";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // backgroundWorker2
            // 
            this.backgroundWorker2.WorkerSupportsCancellation = true;
            this.backgroundWorker2.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker2_DoWork);
            this.backgroundWorker2.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker2_RunWorkerCompleted);
            // 
            // PelvevelExcelRibbon
            // 
            this.Name = "PelvevelExcelRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tab1);
            this.Tabs.Add(this.PelvevelImportToolsTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.PelvevelExcelRibbon_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.PelvevelImportToolsTab.ResumeLayout(false);
            this.PelvevelImportToolsTab.PerformLayout();
            this.MainRibbonGroup.ResumeLayout(false);
            this.MainRibbonGroup.PerformLayout();
        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Settings;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Connect;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Disconnect;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ShowLogButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton DownloadOptions;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Download;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton UploadOptions;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Upload;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton Headers;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton TemplateLinking;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BuyButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton RegisterButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton AboutButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonTab PelvevelImportToolsTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup MainRibbonGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown TemplateSelect;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator1;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator4;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator5;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator6;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown FolderSelect;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator7;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator3;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator8;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator9;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.ComponentModel.BackgroundWorker backgroundWorker2;
    }
}
