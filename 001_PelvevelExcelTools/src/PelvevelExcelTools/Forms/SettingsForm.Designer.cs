using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelvevelExcelTools.Forms
{
    partial class SettingsForm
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
            this.UrlBox = new System.Windows.Forms.TextBox();
            this.UidBox = new System.Windows.Forms.TextBox();
            this.PwdBox = new System.Windows.Forms.TextBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CancelSaveButton = new System.Windows.Forms.Button();
            this.UrlLabel = new System.Windows.Forms.Label();
            this.UidLabel = new System.Windows.Forms.Label();
            this.PwdLabel = new System.Windows.Forms.Label();
            this.SavePasswordBox = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ExampleLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // UrlBox
            // 
            this.UrlBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UrlBox.Location = new System.Drawing.Point(164, 6);
            this.UrlBox.Margin = new System.Windows.Forms.Padding(6);
            this.UrlBox.Name = "UrlBox";
            this.UrlBox.Size = new System.Drawing.Size(378, 30);
            this.UrlBox.TabIndex = 0;
            // 
            // UidBox
            // 
            this.UidBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UidBox.Location = new System.Drawing.Point(164, 61);
            this.UidBox.Margin = new System.Windows.Forms.Padding(6);
            this.UidBox.Name = "UidBox";
            this.UidBox.Size = new System.Drawing.Size(378, 30);
            this.UidBox.TabIndex = 1;
            // 
            // PwdBox
            // 
            this.PwdBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PwdBox.Location = new System.Drawing.Point(164, 103);
            this.PwdBox.Margin = new System.Windows.Forms.Padding(6);
            this.PwdBox.Name = "PwdBox";
            this.PwdBox.Size = new System.Drawing.Size(378, 30);
            this.PwdBox.TabIndex = 2;
            this.PwdBox.UseSystemPasswordChar = true;
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(312, 195);
            this.SaveButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(112, 41);
            this.SaveButton.TabIndex = 4;
            this.SaveButton.Text = "Ok";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // CancelSaveButton
            // 
            this.CancelSaveButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSaveButton.Location = new System.Drawing.Point(432, 195);
            this.CancelSaveButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.CancelSaveButton.Name = "CancelSaveButton";
            this.CancelSaveButton.Size = new System.Drawing.Size(112, 41);
            this.CancelSaveButton.TabIndex = 5;
            this.CancelSaveButton.Text = "Cancel";
            this.CancelSaveButton.UseVisualStyleBackColor = true;
            this.CancelSaveButton.Click += new System.EventHandler(this.CancelSaveButton_Click);
            // 
            // UrlLabel
            // 
            this.UrlLabel.AutoSize = true;
            this.UrlLabel.Location = new System.Drawing.Point(6, 6);
            this.UrlLabel.Margin = new System.Windows.Forms.Padding(6);
            this.UrlLabel.Name = "UrlLabel";
            this.UrlLabel.Size = new System.Drawing.Size(143, 23);
            this.UrlLabel.TabIndex = 5;
            this.UrlLabel.Text = "Pelvevel Server URL";
            // 
            // UidLabel
            // 
            this.UidLabel.AutoSize = true;
            this.UidLabel.Location = new System.Drawing.Point(6, 61);
            this.UidLabel.Margin = new System.Windows.Forms.Padding(6);
            this.UidLabel.Name = "UidLabel";
            this.UidLabel.Size = new System.Drawing.Size(146, 23);
            this.UidLabel.TabIndex = 6;
            this.UidLabel.Text = "Pelvevel User Name";
            // 
            // PwdLabel
            // 
            this.PwdLabel.AutoSize = true;
            this.PwdLabel.Location = new System.Drawing.Point(6, 103);
            this.PwdLabel.Margin = new System.Windows.Forms.Padding(6);
            this.PwdLabel.Name = "PwdLabel";
            this.PwdLabel.Size = new System.Drawing.Size(132, 23);
            this.PwdLabel.TabIndex = 7;
            this.PwdLabel.Text = "Pelvevel Password";
            // 
            // SavePasswordBox
            // 
            this.SavePasswordBox.AutoSize = true;
            this.SavePasswordBox.Location = new System.Drawing.Point(22, 203);
            this.SavePasswordBox.Margin = new System.Windows.Forms.Padding(6);
            this.SavePasswordBox.Name = "SavePasswordBox";
            this.SavePasswordBox.Size = new System.Drawing.Size(140, 27);
            this.SavePasswordBox.TabIndex = 3;
            this.SavePasswordBox.Text = "Save Password";
            this.SavePasswordBox.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.PwdBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.PwdLabel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.UrlLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.UidBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.UidLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.UrlBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.ExampleLabel, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(548, 175);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // ExampleLabel
            // 
            this.ExampleLabel.AutoSize = true;
            this.ExampleLabel.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExampleLabel.ForeColor = System.Drawing.Color.Gray;
            this.ExampleLabel.Location = new System.Drawing.Point(161, 42);
            this.ExampleLabel.Name = "ExampleLabel";
            this.ExampleLabel.Size = new System.Drawing.Size(347, 13);
            this.ExampleLabel.TabIndex = 25;
            this.ExampleLabel.Text = "Use Pelvevel Web API URL like https://pelvevel.mydomain.com/api/itsm";
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.CancelSaveButton;
            this.ClientSize = new System.Drawing.Size(569, 244);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.CancelSaveButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.SavePasswordBox);
            this.Font = new System.Drawing.Font("Segoe UI", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.Text = "Connection Settings";
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.SettingsForm_Deactivate);
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TextBox UrlBox;
        private TextBox UidBox;
        private TextBox PwdBox;
        private Button SaveButton;
        private Button CancelSaveButton;
        private Label UrlLabel;
        private Label UidLabel;
        private Label PwdLabel;
        private System.Windows.Forms.CheckBox SavePasswordBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label ExampleLabel;
    }
}
