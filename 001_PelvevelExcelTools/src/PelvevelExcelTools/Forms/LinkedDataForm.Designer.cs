namespace PelvevelExcelTools.Forms
{
    partial class LinkedDataForm
    {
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TargetPresentationAttributeBox = new System.Windows.Forms.ComboBox();
            this.AndPresentingLabel = new System.Windows.Forms.Label();
            this.MasterPresentationAttributeBox = new System.Windows.Forms.ComboBox();
            this.ThenLabel = new System.Windows.Forms.Label();
            this.TargetMatchingAttributeBox = new System.Windows.Forms.ComboBox();
            this.ToAttributeLabel = new System.Windows.Forms.Label();
            this.MasterMatchingAttributeBox = new System.Windows.Forms.ComboBox();
            this.ByLabel = new System.Windows.Forms.Label();
            this.ToLabel = new System.Windows.Forms.Label();
            this.MasterTemplateName = new System.Windows.Forms.Label();
            this.LinkTemplateText = new System.Windows.Forms.Label();
            this.CancelDownloadButton = new System.Windows.Forms.Button();
            this.DownloadButton = new System.Windows.Forms.Button();
            this.MasterUpdatingBox = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.TargetTemplateBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.LinkedSettingsTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.EQLLabel = new System.Windows.Forms.Label();
            this.EQLBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.LinkedSettingsTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // TargetPresentationAttributeBox
            // 
            this.TargetPresentationAttributeBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TargetPresentationAttributeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TargetPresentationAttributeBox.FormattingEnabled = true;
            this.TargetPresentationAttributeBox.Location = new System.Drawing.Point(350, 213);
            this.TargetPresentationAttributeBox.Margin = new System.Windows.Forms.Padding(6);
            this.TargetPresentationAttributeBox.Name = "TargetPresentationAttributeBox";
            this.TargetPresentationAttributeBox.Size = new System.Drawing.Size(295, 31);
            this.TargetPresentationAttributeBox.TabIndex = 5;
            this.TargetPresentationAttributeBox.SelectedIndexChanged += new System.EventHandler(this.TargetPresentationAttributeBox_SelectedIndexChanged);
            // 
            // AndPresentingLabel
            // 
            this.AndPresentingLabel.AutoSize = true;
            this.AndPresentingLabel.Location = new System.Drawing.Point(6, 213);
            this.AndPresentingLabel.Margin = new System.Windows.Forms.Padding(6);
            this.AndPresentingLabel.Name = "AndPresentingLabel";
            this.AndPresentingLabel.Size = new System.Drawing.Size(306, 23);
            this.AndPresentingLabel.TabIndex = 10;
            this.AndPresentingLabel.Text = "Attribute to present from link template";
            // 
            // MasterPresentationAttributeBox
            // 
            this.MasterPresentationAttributeBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MasterPresentationAttributeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MasterPresentationAttributeBox.FormattingEnabled = true;
            this.MasterPresentationAttributeBox.Location = new System.Drawing.Point(350, 170);
            this.MasterPresentationAttributeBox.Margin = new System.Windows.Forms.Padding(6);
            this.MasterPresentationAttributeBox.Name = "MasterPresentationAttributeBox";
            this.MasterPresentationAttributeBox.Size = new System.Drawing.Size(295, 31);
            this.MasterPresentationAttributeBox.TabIndex = 4;
            this.MasterPresentationAttributeBox.SelectedIndexChanged += new System.EventHandler(this.MasterPresentationAttributeBox_SelectedIndexChanged);
            // 
            // ThenLabel
            // 
            this.ThenLabel.AutoSize = true;
            this.ThenLabel.Location = new System.Drawing.Point(6, 170);
            this.ThenLabel.Margin = new System.Windows.Forms.Padding(6);
            this.ThenLabel.Name = "ThenLabel";
            this.ThenLabel.Size = new System.Drawing.Size(332, 23);
            this.ThenLabel.TabIndex = 8;
            this.ThenLabel.Text = "Attribute to present from master template";
            // 
            // TargetMatchingAttributeBox
            // 
            this.TargetMatchingAttributeBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TargetMatchingAttributeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TargetMatchingAttributeBox.FormattingEnabled = true;
            this.TargetMatchingAttributeBox.Location = new System.Drawing.Point(350, 127);
            this.TargetMatchingAttributeBox.Margin = new System.Windows.Forms.Padding(6);
            this.TargetMatchingAttributeBox.Name = "TargetMatchingAttributeBox";
            this.TargetMatchingAttributeBox.Size = new System.Drawing.Size(295, 31);
            this.TargetMatchingAttributeBox.TabIndex = 3;
            this.TargetMatchingAttributeBox.SelectedIndexChanged += new System.EventHandler(this.TargetMatchingAttributeBox_SelectedIndexChanged);
            // 
            // ToAttributeLabel
            // 
            this.ToAttributeLabel.AutoSize = true;
            this.ToAttributeLabel.Location = new System.Drawing.Point(6, 127);
            this.ToAttributeLabel.Margin = new System.Windows.Forms.Padding(6);
            this.ToAttributeLabel.Name = "ToAttributeLabel";
            this.ToAttributeLabel.Size = new System.Drawing.Size(237, 23);
            this.ToAttributeLabel.TabIndex = 6;
            this.ToAttributeLabel.Text = "Link template match attribute";
            // 
            // MasterMatchingAttributeBox
            // 
            this.MasterMatchingAttributeBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MasterMatchingAttributeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MasterMatchingAttributeBox.FormattingEnabled = true;
            this.MasterMatchingAttributeBox.Location = new System.Drawing.Point(350, 84);
            this.MasterMatchingAttributeBox.Margin = new System.Windows.Forms.Padding(6);
            this.MasterMatchingAttributeBox.Name = "MasterMatchingAttributeBox";
            this.MasterMatchingAttributeBox.Size = new System.Drawing.Size(295, 31);
            this.MasterMatchingAttributeBox.TabIndex = 2;
            this.MasterMatchingAttributeBox.SelectedIndexChanged += new System.EventHandler(this.MasterMatchingAttributeBox_SelectedIndexChanged);
            // 
            // ByLabel
            // 
            this.ByLabel.AutoSize = true;
            this.ByLabel.Location = new System.Drawing.Point(6, 84);
            this.ByLabel.Margin = new System.Windows.Forms.Padding(6);
            this.ByLabel.Name = "ByLabel";
            this.ByLabel.Size = new System.Drawing.Size(259, 23);
            this.ByLabel.TabIndex = 4;
            this.ByLabel.Text = "Master template match attribute";
            // 
            // ToLabel
            // 
            this.ToLabel.AutoSize = true;
            this.ToLabel.Location = new System.Drawing.Point(6, 41);
            this.ToLabel.Margin = new System.Windows.Forms.Padding(6);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(231, 23);
            this.ToLabel.TabIndex = 3;
            this.ToLabel.Text = "Link rows with template (link)";
            // 
            // MasterTemplateName
            // 
            this.MasterTemplateName.AutoSize = true;
            this.MasterTemplateName.Font = new System.Drawing.Font("Segoe UI", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MasterTemplateName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MasterTemplateName.Location = new System.Drawing.Point(350, 6);
            this.MasterTemplateName.Margin = new System.Windows.Forms.Padding(6);
            this.MasterTemplateName.Name = "MasterTemplateName";
            this.MasterTemplateName.Size = new System.Drawing.Size(90, 23);
            this.MasterTemplateName.TabIndex = 2;
            this.MasterTemplateName.Text = "TEMPLATE";
            // 
            // LinkTemplateText
            // 
            this.LinkTemplateText.AutoSize = true;
            this.LinkTemplateText.Location = new System.Drawing.Point(6, 6);
            this.LinkTemplateText.Margin = new System.Windows.Forms.Padding(6);
            this.LinkTemplateText.Name = "LinkTemplateText";
            this.LinkTemplateText.Size = new System.Drawing.Size(330, 23);
            this.LinkTemplateText.TabIndex = 0;
            this.LinkTemplateText.Text = "Download all rows from template (master)";
            // 
            // CancelDownloadButton
            // 
            this.CancelDownloadButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDownloadButton.Location = new System.Drawing.Point(562, 370);
            this.CancelDownloadButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.CancelDownloadButton.Name = "CancelDownloadButton";
            this.CancelDownloadButton.Size = new System.Drawing.Size(112, 41);
            this.CancelDownloadButton.TabIndex = 8;
            this.CancelDownloadButton.Text = "Cancel";
            this.CancelDownloadButton.UseVisualStyleBackColor = true;
            this.CancelDownloadButton.Click += new System.EventHandler(this.CancelDownloadButton_Click);
            // 
            // DownloadButton
            // 
            this.DownloadButton.Enabled = false;
            this.DownloadButton.Location = new System.Drawing.Point(442, 370);
            this.DownloadButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.DownloadButton.Name = "DownloadButton";
            this.DownloadButton.Size = new System.Drawing.Size(112, 41);
            this.DownloadButton.TabIndex = 7;
            this.DownloadButton.Text = "Download";
            this.DownloadButton.UseVisualStyleBackColor = true;
            this.DownloadButton.Click += new System.EventHandler(this.DownloadButton_Click);
            // 
            // MasterUpdatingBox
            // 
            this.MasterUpdatingBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MasterUpdatingBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MasterUpdatingBox.FormattingEnabled = true;
            this.MasterUpdatingBox.Location = new System.Drawing.Point(350, 248);
            this.MasterUpdatingBox.Margin = new System.Windows.Forms.Padding(6);
            this.MasterUpdatingBox.Name = "MasterUpdatingBox";
            this.MasterUpdatingBox.Size = new System.Drawing.Size(295, 31);
            this.MasterUpdatingBox.TabIndex = 6;
            this.MasterUpdatingBox.SelectedIndexChanged += new System.EventHandler(this.MasterUpdatingBox_SelectedIndexChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.LinkTemplateText, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.MasterTemplateName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.MasterPresentationAttributeBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.TargetMatchingAttributeBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.MasterMatchingAttributeBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.TargetTemplateBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.ToLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ByLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.AndPresentingLabel, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.ToAttributeLabel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.ThenLabel, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.TargetPresentationAttributeBox, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.MasterUpdatingBox, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 6);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(646, 292);
            this.tableLayoutPanel1.TabIndex = 17;
            // 
            // TargetTemplateBox
            // 
            this.TargetTemplateBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TargetTemplateBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TargetTemplateBox.FormattingEnabled = true;
            this.TargetTemplateBox.Location = new System.Drawing.Point(350, 41);
            this.TargetTemplateBox.Margin = new System.Windows.Forms.Padding(6);
            this.TargetTemplateBox.Name = "TargetTemplateBox";
            this.TargetTemplateBox.Size = new System.Drawing.Size(295, 31);
            this.TargetTemplateBox.TabIndex = 17;
            this.TargetTemplateBox.SelectedIndexChanged += new System.EventHandler(this.TargetBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 248);
            this.label1.Margin = new System.Windows.Forms.Padding(6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(307, 23);
            this.label1.TabIndex = 18;
            this.label1.Text = "Attribute to update in master template";
            // 
            // LinkedSettingsTab
            // 
            this.LinkedSettingsTab.Controls.Add(this.tabPage1);
            this.LinkedSettingsTab.Controls.Add(this.tabPage2);
            this.LinkedSettingsTab.Location = new System.Drawing.Point(12, 12);
            this.LinkedSettingsTab.Name = "LinkedSettingsTab";
            this.LinkedSettingsTab.SelectedIndex = 0;
            this.LinkedSettingsTab.Size = new System.Drawing.Size(669, 350);
            this.LinkedSettingsTab.TabIndex = 18;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tableLayoutPanel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 32);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(661, 314);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Basic Settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.EQLLabel);
            this.tabPage2.Controls.Add(this.EQLBox);
            this.tabPage2.Location = new System.Drawing.Point(4, 32);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(661, 314);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Advanced EQL";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // EQLLabel
            // 
            this.EQLLabel.AutoSize = true;
            this.EQLLabel.Location = new System.Drawing.Point(6, 3);
            this.EQLLabel.Name = "EQLLabel";
            this.EQLLabel.Size = new System.Drawing.Size(185, 23);
            this.EQLLabel.TabIndex = 9;
            this.EQLLabel.Text = "Advanced EQL Options";
            // 
            // EQLBox
            // 
            this.EQLBox.AcceptsReturn = true;
            this.EQLBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.EQLBox.Location = new System.Drawing.Point(7, 33);
            this.EQLBox.Margin = new System.Windows.Forms.Padding(4);
            this.EQLBox.Multiline = true;
            this.EQLBox.Name = "EQLBox";
            this.EQLBox.Size = new System.Drawing.Size(647, 262);
            this.EQLBox.TabIndex = 8;
            // 
            // LinkedDataForm
            // 
            this.AcceptButton = this.DownloadButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.CancelDownloadButton;
            this.ClientSize = new System.Drawing.Size(687, 421);
            this.ControlBox = false;
            this.Controls.Add(this.LinkedSettingsTab);
            this.Controls.Add(this.CancelDownloadButton);
            this.Controls.Add(this.DownloadButton);
            this.Font = new System.Drawing.Font("Segoe UI", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "LinkedDataForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Download Linked Data";
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.LinkedDataForm_Deactivate);
            this.Load += new System.EventHandler(this.LinkedDataForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.LinkedSettingsTab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label LinkTemplateText;
        private System.Windows.Forms.Label MasterTemplateName;
        private System.Windows.Forms.Label ToLabel;
        private System.Windows.Forms.Label ToAttributeLabel;
        private System.Windows.Forms.ComboBox MasterMatchingAttributeBox;
        private System.Windows.Forms.Label ByLabel;
        private System.Windows.Forms.ComboBox TargetMatchingAttributeBox;
        private System.Windows.Forms.ComboBox TargetPresentationAttributeBox;
        private System.Windows.Forms.Label AndPresentingLabel;
        private System.Windows.Forms.ComboBox MasterPresentationAttributeBox;
        private System.Windows.Forms.Label ThenLabel;
        private System.Windows.Forms.Button CancelDownloadButton;
        private System.Windows.Forms.Button DownloadButton;
        private System.Windows.Forms.ComboBox MasterUpdatingBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ComboBox TargetTemplateBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabControl LinkedSettingsTab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label EQLLabel;
        private System.Windows.Forms.TextBox EQLBox;
    }
}
