namespace PelvevelExcelTools.Forms
{
    partial class DownloadOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AttributeBox = new System.Windows.Forms.CheckedListBox();
            this.SelectAll = new System.Windows.Forms.CheckBox();
            this.CancelSaveButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CountLabel = new System.Windows.Forms.Label();
            this.HiddenLabel = new System.Windows.Forms.Label();
            this.DeletedLabel = new System.Windows.Forms.Label();
            this.FolderLabel = new System.Windows.Forms.Label();
            this.LimitFolderSelection = new System.Windows.Forms.ComboBox();
            this.LimitNumberSelection = new System.Windows.Forms.ComboBox();
            this.IncludeHiddenSelection = new System.Windows.Forms.ComboBox();
            this.IncludeDeletedSelection = new System.Windows.Forms.ComboBox();
            this.OptionsTabControl = new System.Windows.Forms.TabControl();
            this.BasicTab = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.AttributeTab = new System.Windows.Forms.TabPage();
            this.SelectAllWithValues = new System.Windows.Forms.CheckBox();
            this.BasicFilterTab = new System.Windows.Forms.TabPage();
            this.ResetButton = new System.Windows.Forms.Button();
            this.BooleanOperatorSelect = new System.Windows.Forms.ComboBox();
            this.Line = new System.Windows.Forms.Label();
            this.FilterCriteria2 = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.FilterOperator2 = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.FilterSelection2 = new System.Windows.Forms.ComboBox();
            this.FilterCriteria1 = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.FilterOperator1 = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.FilterSelection1 = new System.Windows.Forms.ComboBox();
            this.AdvancedFilterTab = new System.Windows.Forms.TabPage();
            this.EQLLabel = new System.Windows.Forms.Label();
            this.EQLBox = new System.Windows.Forms.TextBox();
            this.OptionsTabControl.SuspendLayout();
            this.BasicTab.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.AttributeTab.SuspendLayout();
            this.BasicFilterTab.SuspendLayout();
            this.AdvancedFilterTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // AttributeBox
            // 
            this.AttributeBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.AttributeBox.CheckOnClick = true;
            this.AttributeBox.FormattingEnabled = true;
            this.AttributeBox.Location = new System.Drawing.Point(7, 38);
            this.AttributeBox.Margin = new System.Windows.Forms.Padding(4);
            this.AttributeBox.Name = "AttributeBox";
            this.AttributeBox.Size = new System.Drawing.Size(627, 179);
            this.AttributeBox.TabIndex = 1;
            this.AttributeBox.ThreeDCheckBoxes = true;
            // 
            // SelectAll
            // 
            this.SelectAll.AutoSize = true;
            this.SelectAll.Location = new System.Drawing.Point(10, 8);
            this.SelectAll.Margin = new System.Windows.Forms.Padding(4);
            this.SelectAll.Name = "SelectAll";
            this.SelectAll.Size = new System.Drawing.Size(180, 27);
            this.SelectAll.TabIndex = 2;
            this.SelectAll.Text = "Select / Unselect All";
            this.SelectAll.UseVisualStyleBackColor = true;
            this.SelectAll.CheckedChanged += new System.EventHandler(this.SelectAll_CheckedChanged);
            // 
            // CancelSaveButton
            // 
            this.CancelSaveButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSaveButton.Location = new System.Drawing.Point(530, 303);
            this.CancelSaveButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.CancelSaveButton.Name = "CancelSaveButton";
            this.CancelSaveButton.Size = new System.Drawing.Size(112, 42);
            this.CancelSaveButton.TabIndex = 6;
            this.CancelSaveButton.Text = "Cancel";
            this.CancelSaveButton.UseVisualStyleBackColor = true;
            this.CancelSaveButton.Click += new System.EventHandler(this.CancelSaveButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(410, 303);
            this.SaveButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(112, 42);
            this.SaveButton.TabIndex = 5;
            this.SaveButton.Text = "Ok";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // CountLabel
            // 
            this.CountLabel.AutoSize = true;
            this.CountLabel.Location = new System.Drawing.Point(6, 49);
            this.CountLabel.Margin = new System.Windows.Forms.Padding(6);
            this.CountLabel.Name = "CountLabel";
            this.CountLabel.Size = new System.Drawing.Size(176, 23);
            this.CountLabel.TabIndex = 6;
            this.CountLabel.Text = "Limit result row count";
            // 
            // HiddenLabel
            // 
            this.HiddenLabel.AutoSize = true;
            this.HiddenLabel.Location = new System.Drawing.Point(6, 92);
            this.HiddenLabel.Margin = new System.Windows.Forms.Padding(6);
            this.HiddenLabel.Name = "HiddenLabel";
            this.HiddenLabel.Size = new System.Drawing.Size(200, 23);
            this.HiddenLabel.TabIndex = 7;
            this.HiddenLabel.Text = "Download hidden/closed";
            // 
            // DeletedLabel
            // 
            this.DeletedLabel.AutoSize = true;
            this.DeletedLabel.Location = new System.Drawing.Point(6, 135);
            this.DeletedLabel.Margin = new System.Windows.Forms.Padding(6);
            this.DeletedLabel.Name = "DeletedLabel";
            this.DeletedLabel.Size = new System.Drawing.Size(235, 23);
            this.DeletedLabel.TabIndex = 8;
            this.DeletedLabel.Text = "Download from trash/deleted";
            // 
            // FolderLabel
            // 
            this.FolderLabel.AutoSize = true;
            this.FolderLabel.Location = new System.Drawing.Point(6, 6);
            this.FolderLabel.Margin = new System.Windows.Forms.Padding(6);
            this.FolderLabel.Name = "FolderLabel";
            this.FolderLabel.Size = new System.Drawing.Size(238, 23);
            this.FolderLabel.TabIndex = 9;
            this.FolderLabel.Text = "Limit results to selected folder";
            // 
            // LimitFolderSelection
            // 
            this.LimitFolderSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.LimitFolderSelection.BackColor = System.Drawing.SystemColors.Window;
            this.LimitFolderSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LimitFolderSelection.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LimitFolderSelection.FormattingEnabled = true;
            this.LimitFolderSelection.Location = new System.Drawing.Point(256, 6);
            this.LimitFolderSelection.Margin = new System.Windows.Forms.Padding(6);
            this.LimitFolderSelection.Name = "LimitFolderSelection";
            this.LimitFolderSelection.Size = new System.Drawing.Size(364, 31);
            this.LimitFolderSelection.TabIndex = 1;
            // 
            // LimitNumberSelection
            // 
            this.LimitNumberSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.LimitNumberSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LimitNumberSelection.FormattingEnabled = true;
            this.LimitNumberSelection.Location = new System.Drawing.Point(256, 49);
            this.LimitNumberSelection.Margin = new System.Windows.Forms.Padding(6);
            this.LimitNumberSelection.Name = "LimitNumberSelection";
            this.LimitNumberSelection.Size = new System.Drawing.Size(364, 31);
            this.LimitNumberSelection.TabIndex = 2;
            // 
            // IncludeHiddenSelection
            // 
            this.IncludeHiddenSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.IncludeHiddenSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.IncludeHiddenSelection.FormattingEnabled = true;
            this.IncludeHiddenSelection.Location = new System.Drawing.Point(256, 92);
            this.IncludeHiddenSelection.Margin = new System.Windows.Forms.Padding(6);
            this.IncludeHiddenSelection.Name = "IncludeHiddenSelection";
            this.IncludeHiddenSelection.Size = new System.Drawing.Size(364, 31);
            this.IncludeHiddenSelection.TabIndex = 3;
            // 
            // IncludeDeletedSelection
            // 
            this.IncludeDeletedSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.IncludeDeletedSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.IncludeDeletedSelection.FormattingEnabled = true;
            this.IncludeDeletedSelection.Location = new System.Drawing.Point(256, 135);
            this.IncludeDeletedSelection.Margin = new System.Windows.Forms.Padding(6);
            this.IncludeDeletedSelection.Name = "IncludeDeletedSelection";
            this.IncludeDeletedSelection.Size = new System.Drawing.Size(364, 31);
            this.IncludeDeletedSelection.TabIndex = 4;
            // 
            // OptionsTabControl
            // 
            this.OptionsTabControl.Controls.Add(this.BasicTab);
            this.OptionsTabControl.Controls.Add(this.AttributeTab);
            this.OptionsTabControl.Controls.Add(this.BasicFilterTab);
            this.OptionsTabControl.Controls.Add(this.AdvancedFilterTab);
            this.OptionsTabControl.Location = new System.Drawing.Point(12, 12);
            this.OptionsTabControl.Name = "OptionsTabControl";
            this.OptionsTabControl.SelectedIndex = 0;
            this.OptionsTabControl.Size = new System.Drawing.Size(646, 284);
            this.OptionsTabControl.TabIndex = 14;
            this.OptionsTabControl.TabStop = false;
            // 
            // BasicTab
            // 
            this.BasicTab.Controls.Add(this.tableLayoutPanel1);
            this.BasicTab.Location = new System.Drawing.Point(4, 32);
            this.BasicTab.Name = "BasicTab";
            this.BasicTab.Padding = new System.Windows.Forms.Padding(3);
            this.BasicTab.Size = new System.Drawing.Size(638, 248);
            this.BasicTab.TabIndex = 0;
            this.BasicTab.Text = "Basic Options";
            this.BasicTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.LimitFolderSelection, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.IncludeHiddenSelection, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.FolderLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.LimitNumberSelection, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.DeletedLabel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.CountLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.HiddenLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.IncludeDeletedSelection, 1, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(626, 184);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // AttributeTab
            // 
            this.AttributeTab.Controls.Add(this.SelectAllWithValues);
            this.AttributeTab.Controls.Add(this.SelectAll);
            this.AttributeTab.Controls.Add(this.AttributeBox);
            this.AttributeTab.Location = new System.Drawing.Point(4, 32);
            this.AttributeTab.Name = "AttributeTab";
            this.AttributeTab.Padding = new System.Windows.Forms.Padding(3);
            this.AttributeTab.Size = new System.Drawing.Size(638, 248);
            this.AttributeTab.TabIndex = 2;
            this.AttributeTab.Text = "Attribute Colums";
            this.AttributeTab.UseVisualStyleBackColor = true;
            // 
            // SelectAllWithValues
            // 
            this.SelectAllWithValues.AutoSize = true;
            this.SelectAllWithValues.Location = new System.Drawing.Point(197, 8);
            this.SelectAllWithValues.Margin = new System.Windows.Forms.Padding(4);
            this.SelectAllWithValues.Name = "SelectAllWithValues";
            this.SelectAllWithValues.Size = new System.Drawing.Size(391, 27);
            this.SelectAllWithValues.TabIndex = 3;
            this.SelectAllWithValues.Text = "Dynamically select all Columns that have values";
            this.SelectAllWithValues.UseVisualStyleBackColor = true;
            this.SelectAllWithValues.CheckedChanged += new System.EventHandler(this.SelectAllWithValues_CheckedChanged);
            // 
            // BasicFilterTab
            // 
            this.BasicFilterTab.Controls.Add(this.ResetButton);
            this.BasicFilterTab.Controls.Add(this.BooleanOperatorSelect);
            this.BasicFilterTab.Controls.Add(this.Line);
            this.BasicFilterTab.Controls.Add(this.FilterCriteria2);
            this.BasicFilterTab.Controls.Add(this.label16);
            this.BasicFilterTab.Controls.Add(this.FilterOperator2);
            this.BasicFilterTab.Controls.Add(this.label17);
            this.BasicFilterTab.Controls.Add(this.label18);
            this.BasicFilterTab.Controls.Add(this.FilterSelection2);
            this.BasicFilterTab.Controls.Add(this.FilterCriteria1);
            this.BasicFilterTab.Controls.Add(this.label15);
            this.BasicFilterTab.Controls.Add(this.FilterOperator1);
            this.BasicFilterTab.Controls.Add(this.label14);
            this.BasicFilterTab.Controls.Add(this.label13);
            this.BasicFilterTab.Controls.Add(this.FilterSelection1);
            this.BasicFilterTab.Location = new System.Drawing.Point(4, 32);
            this.BasicFilterTab.Name = "BasicFilterTab";
            this.BasicFilterTab.Padding = new System.Windows.Forms.Padding(3);
            this.BasicFilterTab.Size = new System.Drawing.Size(638, 248);
            this.BasicFilterTab.TabIndex = 1;
            this.BasicFilterTab.Text = "Search Filter";
            this.BasicFilterTab.UseVisualStyleBackColor = true;
            // 
            // ResetButton
            // 
            this.ResetButton.Location = new System.Drawing.Point(514, 9);
            this.ResetButton.Name = "ResetButton";
            this.ResetButton.Size = new System.Drawing.Size(74, 32);
            this.ResetButton.TabIndex = 36;
            this.ResetButton.Text = "Reset";
            this.ResetButton.UseVisualStyleBackColor = true;
            this.ResetButton.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // BooleanOperatorSelect
            // 
            this.BooleanOperatorSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BooleanOperatorSelect.FormattingEnabled = true;
            this.BooleanOperatorSelect.Items.AddRange(new object[] {
            "",
            "AND",
            "OR"});
            this.BooleanOperatorSelect.Location = new System.Drawing.Point(498, 108);
            this.BooleanOperatorSelect.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.BooleanOperatorSelect.Name = "BooleanOperatorSelect";
            this.BooleanOperatorSelect.Size = new System.Drawing.Size(103, 31);
            this.BooleanOperatorSelect.TabIndex = 35;
            // 
            // Line
            // 
            this.Line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Line.Location = new System.Drawing.Point(41, 124);
            this.Line.Name = "Line";
            this.Line.Size = new System.Drawing.Size(586, 2);
            this.Line.TabIndex = 34;
            // 
            // FilterCriteria2
            // 
            this.FilterCriteria2.Location = new System.Drawing.Point(136, 212);
            this.FilterCriteria2.Name = "FilterCriteria2";
            this.FilterCriteria2.Size = new System.Drawing.Size(329, 30);
            this.FilterCriteria2.TabIndex = 33;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(9, 215);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(95, 23);
            this.label16.TabIndex = 32;
            this.label16.Text = "Filter Value";
            // 
            // FilterOperator2
            // 
            this.FilterOperator2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FilterOperator2.FormattingEnabled = true;
            this.FilterOperator2.Items.AddRange(new object[] {
            "",
            "LIKE",
            "NOT LIKE",
            "<=",
            ">=",
            "=",
            "!="});
            this.FilterOperator2.Location = new System.Drawing.Point(136, 173);
            this.FilterOperator2.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.FilterOperator2.Name = "FilterOperator2";
            this.FilterOperator2.Size = new System.Drawing.Size(330, 31);
            this.FilterOperator2.TabIndex = 31;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(9, 176);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(121, 23);
            this.label17.TabIndex = 30;
            this.label17.Text = "Filter Operator";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(9, 138);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(120, 23);
            this.label18.TabIndex = 29;
            this.label18.Text = "Filter Attribute";
            // 
            // FilterSelection2
            // 
            this.FilterSelection2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FilterSelection2.FormattingEnabled = true;
            this.FilterSelection2.Items.AddRange(new object[] {
            ""});
            this.FilterSelection2.Location = new System.Drawing.Point(136, 135);
            this.FilterSelection2.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.FilterSelection2.Name = "FilterSelection2";
            this.FilterSelection2.Size = new System.Drawing.Size(330, 31);
            this.FilterSelection2.TabIndex = 28;
            // 
            // FilterCriteria1
            // 
            this.FilterCriteria1.Location = new System.Drawing.Point(136, 84);
            this.FilterCriteria1.Name = "FilterCriteria1";
            this.FilterCriteria1.Size = new System.Drawing.Size(329, 30);
            this.FilterCriteria1.TabIndex = 27;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(9, 87);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(95, 23);
            this.label15.TabIndex = 26;
            this.label15.Text = "Filter Value";
            // 
            // FilterOperator1
            // 
            this.FilterOperator1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FilterOperator1.FormattingEnabled = true;
            this.FilterOperator1.Items.AddRange(new object[] {
            "",
            "LIKE",
            "NOT LIKE",
            "<=",
            ">=",
            "=",
            "!="});
            this.FilterOperator1.Location = new System.Drawing.Point(135, 46);
            this.FilterOperator1.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.FilterOperator1.Name = "FilterOperator1";
            this.FilterOperator1.Size = new System.Drawing.Size(330, 31);
            this.FilterOperator1.TabIndex = 25;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(8, 49);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(121, 23);
            this.label14.TabIndex = 24;
            this.label14.Text = "Filter Operator";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 12);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(120, 23);
            this.label13.TabIndex = 23;
            this.label13.Text = "Filter Attribute";
            // 
            // FilterSelection1
            // 
            this.FilterSelection1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FilterSelection1.FormattingEnabled = true;
            this.FilterSelection1.Items.AddRange(new object[] {
            ""});
            this.FilterSelection1.Location = new System.Drawing.Point(135, 9);
            this.FilterSelection1.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.FilterSelection1.Name = "FilterSelection1";
            this.FilterSelection1.Size = new System.Drawing.Size(330, 31);
            this.FilterSelection1.TabIndex = 22;
            // 
            // AdvancedFilterTab
            // 
            this.AdvancedFilterTab.Controls.Add(this.EQLLabel);
            this.AdvancedFilterTab.Controls.Add(this.EQLBox);
            this.AdvancedFilterTab.Location = new System.Drawing.Point(4, 32);
            this.AdvancedFilterTab.Name = "AdvancedFilterTab";
            this.AdvancedFilterTab.Padding = new System.Windows.Forms.Padding(3);
            this.AdvancedFilterTab.Size = new System.Drawing.Size(638, 248);
            this.AdvancedFilterTab.TabIndex = 3;
            this.AdvancedFilterTab.Text = "Advanced Filter";
            this.AdvancedFilterTab.UseVisualStyleBackColor = true;
            // 
            // EQLLabel
            // 
            this.EQLLabel.AutoSize = true;
            this.EQLLabel.Location = new System.Drawing.Point(7, 7);
            this.EQLLabel.Name = "EQLLabel";
            this.EQLLabel.Size = new System.Drawing.Size(185, 23);
            this.EQLLabel.TabIndex = 7;
            this.EQLLabel.Text = "Advanced EQL Options";
            // 
            // EQLBox
            // 
            this.EQLBox.AcceptsReturn = true;
            this.EQLBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.EQLBox.Location = new System.Drawing.Point(8, 37);
            this.EQLBox.Margin = new System.Windows.Forms.Padding(4);
            this.EQLBox.Multiline = true;
            this.EQLBox.Name = "EQLBox";
            this.EQLBox.Size = new System.Drawing.Size(624, 204);
            this.EQLBox.TabIndex = 6;
            // 
            // DownloadOptionsForm
            // 
            this.AcceptButton = this.SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.CancelSaveButton;
            this.ClientSize = new System.Drawing.Size(670, 356);
            this.ControlBox = false;
            this.Controls.Add(this.OptionsTabControl);
            this.Controls.Add(this.CancelSaveButton);
            this.Controls.Add(this.SaveButton);
            this.Font = new System.Drawing.Font("Segoe UI", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "DownloadOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Pelvevel to Excel Download Options";
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.DownloadOptionsForm_Deactivate);
            this.Load += new System.EventHandler(this.FilterForm_Load);
            this.OptionsTabControl.ResumeLayout(false);
            this.BasicTab.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.AttributeTab.ResumeLayout(false);
            this.AttributeTab.PerformLayout();
            this.BasicFilterTab.ResumeLayout(false);
            this.BasicFilterTab.PerformLayout();
            this.AdvancedFilterTab.ResumeLayout(false);
            this.AdvancedFilterTab.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.CheckedListBox AttributeBox;
        private System.Windows.Forms.CheckBox SelectAll;
        private System.Windows.Forms.Button CancelSaveButton;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Label CountLabel;
        private System.Windows.Forms.Label HiddenLabel;
        private System.Windows.Forms.Label DeletedLabel;
        private System.Windows.Forms.Label FolderLabel;
        private System.Windows.Forms.ComboBox LimitFolderSelection;
        private System.Windows.Forms.ComboBox LimitNumberSelection;
        private System.Windows.Forms.ComboBox IncludeHiddenSelection;
        private System.Windows.Forms.ComboBox IncludeDeletedSelection;
        private System.Windows.Forms.TabControl OptionsTabControl;
        private System.Windows.Forms.TabPage BasicTab;
        private System.Windows.Forms.TabPage BasicFilterTab;
        private System.Windows.Forms.TabPage AttributeTab;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox SelectAllWithValues;
        private System.Windows.Forms.TabPage AdvancedFilterTab;
        private System.Windows.Forms.Label EQLLabel;
        private System.Windows.Forms.TextBox EQLBox;
        private System.Windows.Forms.TextBox FilterCriteria1;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ComboBox FilterOperator1;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox FilterSelection1;
        private System.Windows.Forms.TextBox FilterCriteria2;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox FilterOperator2;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.ComboBox FilterSelection2;
        private System.Windows.Forms.ComboBox BooleanOperatorSelect;
        private System.Windows.Forms.Label Line;
        private System.Windows.Forms.Button ResetButton;
    }
}
