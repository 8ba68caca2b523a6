/*
 * Shows a dialog of upload options and keeps them as one XML string in application settings,
 * grouped under the catalog server address and then under the template picked on the ribbon. On
 * load, four drop-downs get fixed entries and defaults, and any stored values for the current
 * server and template override them. On Ok, the form parses or creates that XML and rewrites only
 * the current template's element. It then stores the character-set choice as a separate boolean,
 * saves the settings and closes. Every stored value is a drop-down index, so the order in which
 * items are added defines what each saved number means.
 */
using PribeRia.Pelvevel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.Xml.Linq;

using System.Text.RegularExpressions;

namespace PelvevelExcelTools.Forms
{
    public class UploadOptionsForm : Form
    {
        private System.Windows.Forms.Label CreateUpdateLabel;
        private System.Windows.Forms.ComboBox CreateUpdateSelection;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button CancelSaveButton;
        private System.Windows.Forms.Label RemoveEmptyLabel;
        private System.Windows.Forms.Label FolderRestrictionLabel;
        private System.Windows.Forms.ComboBox RestrictUpdatesSelection;
        private System.Windows.Forms.ComboBox EmptyCellSelection;
        private System.Windows.Forms.Label CreateNewValuesLabel;
        private System.Windows.Forms.ComboBox CreateNewValuesSelection;
        private TableLayoutPanel tableLayoutPanel1;
        private Label CharacterSetLabel;
        private Label label1;
        /// <summary>
        /// Its two items come from InitializeComponent, so index 0 is the ISO entry and index 1 the
        /// UTF-8 entry; the stored boolean depends on that order.
        /// </summary>
        private ComboBox UTF8SupportSelection;

        public UploadOptionsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both this method and SaveButton_Click read the template from the ribbon's selected item
        /// Tag, so a template must be selected whenever the form loads or Ok is clicked.
        /// </summary>
        private void UploadForm_Load(object sender, EventArgs e)
        {
            // First fill the selectors
            CreateUpdateSelection.Items.Add("1) Create and update cards");
            CreateUpdateSelection.Items.Add("2) Create only, ignore update rows");
            CreateUpdateSelection.Items.Add("3) Update only, ignore create rows");
            CreateUpdateSelection.Items.Add("4) Create new card from every row");
            CreateUpdateSelection.SelectedIndex = 0;

            RestrictUpdatesSelection.Items.Add("1) All folders");
            RestrictUpdatesSelection.Items.Add("2) Only in selected folder");
            RestrictUpdatesSelection.SelectedIndex = 0;

            EmptyCellSelection.Items.Add("1) Empty cells remove values");
            EmptyCellSelection.Items.Add("2) Empty cells keeps old values");
            // This is the only drop-down whose default is not its first item: empty cells keep old
            // values unless a stored setting says otherwise.
            EmptyCellSelection.SelectedIndex = 1;

            CreateNewValuesSelection.Items.Add("1) Create both if missing");
            CreateNewValuesSelection.Items.Add("2) Create only list values");
            CreateNewValuesSelection.Items.Add("3) Create only references");
            CreateNewValuesSelection.Items.Add("4) Don't create either");
            CreateNewValuesSelection.SelectedIndex = 0;

            // Then read the stored settings
            PelvevelTemplate template = (PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;
            // When nothing has been stored yet, the defaults set above stand; XDocument.Parse
            // throws on text that is not well-formed XML.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS))
            {
                XDocument xsettings = XDocument.Parse(Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS);
                XElement xroot = xsettings.Root;

                string catalog_url = Properties.Settings.Default.PELVEVEL_URL;

                Regex regex = new Regex("[^a-zA-Z0-9]");
                // Turns the server address into an XML element name, with each non-alphanumeric
                // character becoming a dash. For example, "Srv 1.local" becomes "srv-1-local", and
                // a leading digit is encoded, as no element name starts with one.
                // This is the same rule as in SaveButton_Click, and the two must match or saved
                // settings are never found again.
                catalog_url = System.Xml.XmlConvert.EncodeLocalName(regex.Replace(catalog_url, "-").ToLower());

                // The catalog element, the template element and each of the four value elements
                // are checked separately, so any missing level simply leaves the defaults in
                // place.
                var xcatalog = xroot.Element(catalog_url);
                if (xcatalog != null)
                {
                    // For a template whose Id is 7, the element looked up is "template7".
                    String xtemplatename = "template" + template.Id;
                    var xtemplate = xcatalog.Element(xtemplatename);
                    if (xtemplate != null)
                    {
                        var xcreateupdate = xtemplate.Element("create-update");
                        // Int32.Parse throws on non-numeric text, and the SelectedIndex setter
                        // throws ArgumentOutOfRangeException for an index that is out of range,
                        // for example 4 in a four-item list.
                        if (xcreateupdate != null)
                            CreateUpdateSelection.SelectedIndex = Int32.Parse(xcreateupdate.Value);

                        var xfolder = xtemplate.Element("restrict-folder");
                        if (xfolder != null)
                            RestrictUpdatesSelection.SelectedIndex = Int32.Parse(xfolder.Value);

                        var xremovevalues = xtemplate.Element("remove-values");
                        if (xremovevalues != null)
                            EmptyCellSelection.SelectedIndex = Int32.Parse(xremovevalues.Value);

                        var xcreatenewtarget = xtemplate.Element("create-targets");
                        if (xcreatenewtarget != null)
                            CreateNewValuesSelection.SelectedIndex = Int32.Parse(xcreatenewtarget.Value);
                    }
                }
            }

            // The UTF-8 choice lives outside the XML, so it is one global setting shared by every
            // catalog and template.
            if (Properties.Settings.Default.PELVEVEL_UTF8_SUPPORT)
            {
                UTF8SupportSelection.SelectedIndex = 1;
            }
            else
            {
                UTF8SupportSelection.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The whole document is read, changed and written back, so entries for other servers and
        /// templates survive and only the current template's element is replaced.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // First read existing settings - or create blank new if none exist
            XDocument xsettings = null;
            // An empty setting starts a new document with an "upload-settings" root; Load uses
            // whatever root it finds and never checks this name.
            if (String.IsNullOrEmpty(Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS))
            {
                // New settings
                xsettings = new XDocument();
                XElement xsetting = new XElement("upload-settings");
                xsettings.AddFirst(xsetting);
            }
            else
            {
                // There are existing settings
                xsettings = XDocument.Parse(Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS);                
            }

            XElement xroot = xsettings.Root;

            string catalog_url = Properties.Settings.Default.PELVEVEL_URL;

            Regex regex = new Regex("[^a-zA-Z0-9]");
            // This must stay identical to the encoding in UploadForm_Load, or the element written
            // here will not be found on the next load.
            catalog_url = System.Xml.XmlConvert.EncodeLocalName(regex.Replace(catalog_url, "-").ToLower());

            var xcatalog = xroot.Element(catalog_url);
            if (xcatalog == null)
            {
                // Entry for this catalog doesn't exist, add it
                xcatalog = new XElement(catalog_url);
                xroot.Add(xcatalog);
            }

            // Then save the current settings
            String xtemplatename = "template" + (Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag as PelvevelTemplate).Id;
            // This name is built the same way as in UploadForm_Load, from "template" plus the
            // selected template's Id.
            var xtemplate = xcatalog.Element(xtemplatename);
            if (xtemplate == null)
            {
                // New template element
                xtemplate = new XElement(xtemplatename);
                xcatalog.Add(xtemplate);
            }
            // Clear existing entries
            xtemplate.RemoveAll();

            // Then add current values
            var xcreateupdate = new XElement("create-update");
            // Because RemoveAll cleared the element's old children and attributes, these four
            // elements make up the entire record; their names must match the ones UploadForm_Load
            // reads.
            xtemplate.Add(xcreateupdate);
            xcreateupdate.Value = CreateUpdateSelection.SelectedIndex.ToString();

            var xfolder = new XElement("restrict-folder");
            xtemplate.Add(xfolder);
            xfolder.Value = RestrictUpdatesSelection.SelectedIndex.ToString();

            var xremovevalues = new XElement("remove-values");
            xtemplate.Add(xremovevalues);
            xremovevalues.Value = EmptyCellSelection.SelectedIndex.ToString();

            var xcreatetargets = new XElement("create-targets");
            xtemplate.Add(xcreatetargets);
            xcreatetargets.Value = CreateNewValuesSelection.SelectedIndex.ToString();

            // Save settings and close form
            Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS = xsettings.ToString();
            // Only the second drop-down item, index 1, stores true.
            Properties.Settings.Default.PELVEVEL_UTF8_SUPPORT = (UTF8SupportSelection.SelectedIndex == 1);

            // Without Save the changed settings would last only for the current session.
            Properties.Settings.Default.Save();

            // Nothing is cached in the form: the next time it opens, Load reads back exactly what
            // was saved here.
            Close();
        }

        private void CancelSaveButton_Click(object sender, EventArgs e)
        {
            // Closes without writing anything; the designer also makes this the form's
            // CancelButton, so Esc triggers it.
            Close();
        }

        private void UploadOptionsForm_Deactivate(object sender, EventArgs e)
        {

        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on the explicit path where disposing is
            // true; base.Dispose then releases the form's own controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CreateUpdateLabel = new System.Windows.Forms.Label();
            this.CreateUpdateSelection = new System.Windows.Forms.ComboBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CancelSaveButton = new System.Windows.Forms.Button();
            this.RemoveEmptyLabel = new System.Windows.Forms.Label();
            this.FolderRestrictionLabel = new System.Windows.Forms.Label();
            this.RestrictUpdatesSelection = new System.Windows.Forms.ComboBox();
            this.EmptyCellSelection = new System.Windows.Forms.ComboBox();
            this.CreateNewValuesLabel = new System.Windows.Forms.Label();
            this.CreateNewValuesSelection = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.UTF8SupportSelection = new System.Windows.Forms.ComboBox();
            this.CharacterSetLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CreateUpdateLabel
            // 
            this.CreateUpdateLabel.AutoSize = true;
            this.CreateUpdateLabel.Location = new System.Drawing.Point(6, 6);
            this.CreateUpdateLabel.Margin = new System.Windows.Forms.Padding(6);
            this.CreateUpdateLabel.Name = "CreateUpdateLabel";
            this.CreateUpdateLabel.Size = new System.Drawing.Size(198, 23);
            this.CreateUpdateLabel.TabIndex = 0;
            this.CreateUpdateLabel.Text = "Create and update cards";
            // 
            // CreateUpdateSelection
            // 
            this.CreateUpdateSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CreateUpdateSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CreateUpdateSelection.FormattingEnabled = true;
            this.CreateUpdateSelection.Location = new System.Drawing.Point(280, 6);
            this.CreateUpdateSelection.Margin = new System.Windows.Forms.Padding(6);
            this.CreateUpdateSelection.Name = "CreateUpdateSelection";
            this.CreateUpdateSelection.Size = new System.Drawing.Size(378, 31);
            this.CreateUpdateSelection.TabIndex = 3;
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(428, 256);
            this.SaveButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(112, 41);
            this.SaveButton.TabIndex = 13;
            this.SaveButton.Text = "Ok";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // CancelSaveButton
            // 
            this.CancelSaveButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSaveButton.Location = new System.Drawing.Point(546, 256);
            this.CancelSaveButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.CancelSaveButton.Name = "CancelSaveButton";
            this.CancelSaveButton.Size = new System.Drawing.Size(112, 41);
            this.CancelSaveButton.TabIndex = 14;
            this.CancelSaveButton.Text = "Cancel";
            this.CancelSaveButton.UseVisualStyleBackColor = true;
            this.CancelSaveButton.Click += new System.EventHandler(this.CancelSaveButton_Click);
            // 
            // RemoveEmptyLabel
            // 
            this.RemoveEmptyLabel.AutoSize = true;
            this.RemoveEmptyLabel.Location = new System.Drawing.Point(6, 92);
            this.RemoveEmptyLabel.Margin = new System.Windows.Forms.Padding(6);
            this.RemoveEmptyLabel.Name = "RemoveEmptyLabel";
            this.RemoveEmptyLabel.Size = new System.Drawing.Size(203, 23);
            this.RemoveEmptyLabel.TabIndex = 16;
            this.RemoveEmptyLabel.Text = "Empty Excel cell handling";
            // 
            // FolderRestrictionLabel
            // 
            this.FolderRestrictionLabel.AutoSize = true;
            this.FolderRestrictionLabel.Location = new System.Drawing.Point(6, 49);
            this.FolderRestrictionLabel.Margin = new System.Windows.Forms.Padding(6);
            this.FolderRestrictionLabel.Name = "FolderRestrictionLabel";
            this.FolderRestrictionLabel.Size = new System.Drawing.Size(231, 23);
            this.FolderRestrictionLabel.TabIndex = 18;
            this.FolderRestrictionLabel.Text = "Search for cards to update in";
            // 
            // RestrictUpdatesSelection
            // 
            this.RestrictUpdatesSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RestrictUpdatesSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RestrictUpdatesSelection.FormattingEnabled = true;
            this.RestrictUpdatesSelection.Location = new System.Drawing.Point(280, 49);
            this.RestrictUpdatesSelection.Margin = new System.Windows.Forms.Padding(6);
            this.RestrictUpdatesSelection.Name = "RestrictUpdatesSelection";
            this.RestrictUpdatesSelection.Size = new System.Drawing.Size(378, 31);
            this.RestrictUpdatesSelection.TabIndex = 19;
            // 
            // EmptyCellSelection
            // 
            this.EmptyCellSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EmptyCellSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EmptyCellSelection.FormattingEnabled = true;
            this.EmptyCellSelection.Location = new System.Drawing.Point(280, 92);
            this.EmptyCellSelection.Margin = new System.Windows.Forms.Padding(6);
            this.EmptyCellSelection.Name = "EmptyCellSelection";
            this.EmptyCellSelection.Size = new System.Drawing.Size(378, 31);
            this.EmptyCellSelection.TabIndex = 20;
            // 
            // CreateNewValuesLabel
            // 
            this.CreateNewValuesLabel.AutoSize = true;
            this.CreateNewValuesLabel.Location = new System.Drawing.Point(6, 135);
            this.CreateNewValuesLabel.Margin = new System.Windows.Forms.Padding(6);
            this.CreateNewValuesLabel.Name = "CreateNewValuesLabel";
            this.CreateNewValuesLabel.Size = new System.Drawing.Size(262, 23);
            this.CreateNewValuesLabel.TabIndex = 21;
            this.CreateNewValuesLabel.Text = "Reference and list value handling";
            // 
            // CreateNewValuesSelection
            // 
            this.CreateNewValuesSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CreateNewValuesSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CreateNewValuesSelection.FormattingEnabled = true;
            this.CreateNewValuesSelection.Location = new System.Drawing.Point(280, 135);
            this.CreateNewValuesSelection.Margin = new System.Windows.Forms.Padding(6);
            this.CreateNewValuesSelection.Name = "CreateNewValuesSelection";
            this.CreateNewValuesSelection.Size = new System.Drawing.Size(378, 31);
            this.CreateNewValuesSelection.TabIndex = 22;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.UTF8SupportSelection, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.CharacterSetLabel, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.CreateNewValuesSelection, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.CreateNewValuesLabel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.EmptyCellSelection, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.CreateUpdateLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.RestrictUpdatesSelection, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.FolderRestrictionLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.CreateUpdateSelection, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.RemoveEmptyLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 5);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(663, 227);
            this.tableLayoutPanel1.TabIndex = 24;
            // 
            // UTF8SupportSelection
            // 
            this.UTF8SupportSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UTF8SupportSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UTF8SupportSelection.FormattingEnabled = true;
            this.UTF8SupportSelection.Items.AddRange(new object[] {
            "Western ISO-8895-1 character set",
            "Unicode UTF-8 character set"});
            this.UTF8SupportSelection.Location = new System.Drawing.Point(280, 178);
            this.UTF8SupportSelection.Margin = new System.Windows.Forms.Padding(6);
            this.UTF8SupportSelection.Name = "UTF8SupportSelection";
            this.UTF8SupportSelection.Size = new System.Drawing.Size(378, 31);
            this.UTF8SupportSelection.TabIndex = 25;
            // 
            // CharacterSetLabel
            // 
            this.CharacterSetLabel.AutoSize = true;
            this.CharacterSetLabel.Location = new System.Drawing.Point(6, 178);
            this.CharacterSetLabel.Margin = new System.Windows.Forms.Padding(6);
            this.CharacterSetLabel.Name = "CharacterSetLabel";
            this.CharacterSetLabel.Size = new System.Drawing.Size(192, 23);
            this.CharacterSetLabel.TabIndex = 23;
            this.CharacterSetLabel.Text = "Character Set in Upload";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Gray;
            this.label1.Location = new System.Drawing.Point(277, 215);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(299, 13);
            this.label1.TabIndex = 25;
            this.label1.Text = "Note: Pelvevel might not accept all UTF-8 special characters";
            // 
            // UploadOptionsForm
            // 
            this.AcceptButton = this.SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.CancelSaveButton;
            this.ClientSize = new System.Drawing.Size(687, 308);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.CancelSaveButton);
            this.Controls.Add(this.SaveButton);
            this.Font = new System.Drawing.Font("Segoe UI", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "UploadOptionsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Excel to Pelvevel Upload Options";
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.UploadOptionsForm_Deactivate);
            this.Load += new System.EventHandler(this.UploadForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
