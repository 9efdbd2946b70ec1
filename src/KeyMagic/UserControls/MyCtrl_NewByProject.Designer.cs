using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_NewByProject
    {
        private System.ComponentModel.IContainer components = null;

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
            this.myTableLayoutPanel1 = new CommonControls.MyTableLayoutPanel();
            this.myLabel_Title = new CommonControls.MyLabel();
            this.myLabel_Source = new CommonControls.MyLabel();
            this.myTextBox_Source = new CommonControls.MyTextBox();
            this.myLabel_FileName = new CommonControls.MyLabel();
            this.myTextBox_FileName = new CommonControls.MyTextBox();
            this.radioButton_Template = new System.Windows.Forms.RadioButton();
            this.radioButton_CopyRecords = new System.Windows.Forms.RadioButton();
            this.myTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // myTableLayoutPanel1
            // 
            this.myTableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.myTableLayoutPanel1.ColumnCount = 2;
            this.myTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.myTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_Title, 0, 0);
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_Source, 0, 1);
            this.myTableLayoutPanel1.Controls.Add(this.myTextBox_Source, 1, 1);
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_FileName, 0, 2);
            this.myTableLayoutPanel1.Controls.Add(this.myTextBox_FileName, 1, 2);
            this.myTableLayoutPanel1.Controls.Add(this.radioButton_Template, 1, 3);
            this.myTableLayoutPanel1.Controls.Add(this.radioButton_CopyRecords, 1, 4);
            this.myTableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
            this.myTableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.myTableLayoutPanel1.Name = "myTableLayoutPanel1";
            this.myTableLayoutPanel1.RowCount = 6;
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.myTableLayoutPanel1.Size = new System.Drawing.Size(560, 200);
            this.myTableLayoutPanel1.TabIndex = 0;
            // 
            // myLabel_Title
            // 
            this.myLabel_Title.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myTableLayoutPanel1.SetColumnSpan(this.myLabel_Title, 2);
            this.myLabel_Title.Margin = new System.Windows.Forms.Padding(0);
            this.myLabel_Title.Name = "myLabel_Title";
            this.myLabel_Title.p_Appearance = CommonControls.LabelAppearance.Title;
            this.myLabel_Title.TabIndex = 0;
            // 
            // myLabel_Source
            // 
            this.myLabel_Source.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myLabel_Source.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.myLabel_Source.Name = "myLabel_Source";
            this.myLabel_Source.TabIndex = 1;
            // 
            // myTextBox_Source
            // 
            this.myTextBox_Source.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myTextBox_Source.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.myTextBox_Source.Name = "myTextBox_Source";
            this.myTextBox_Source.TabIndex = 2;
            // 
            // myLabel_FileName
            // 
            this.myLabel_FileName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myLabel_FileName.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.myLabel_FileName.Name = "myLabel_FileName";
            this.myLabel_FileName.TabIndex = 3;
            // 
            // myTextBox_FileName
            // 
            this.myTextBox_FileName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myTextBox_FileName.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.myTextBox_FileName.Name = "myTextBox_FileName";
            this.myTextBox_FileName.TabIndex = 4;
            // 
            // radioButton_Template
            // 
            this.radioButton_Template.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButton_Template.Name = "radioButton_Template";
            this.radioButton_Template.TabIndex = 5;
            this.radioButton_Template.TabStop = true;
            this.radioButton_Template.UseVisualStyleBackColor = true;
            // 
            // radioButton_CopyRecords
            // 
            this.radioButton_CopyRecords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButton_CopyRecords.Name = "radioButton_CopyRecords";
            this.radioButton_CopyRecords.TabIndex = 6;
            this.radioButton_CopyRecords.UseVisualStyleBackColor = true;
            // 
            // MyCtrl_NewByProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.myTableLayoutPanel1);
            this.Name = "MyCtrl_NewByProject";
            this.Size = new System.Drawing.Size(580, 220);
            this.myTableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private CommonControls.MyTableLayoutPanel myTableLayoutPanel1;
        private CommonControls.MyLabel myLabel_Title;
        private CommonControls.MyLabel myLabel_Source;
        private CommonControls.MyTextBox myTextBox_Source;
        private CommonControls.MyLabel myLabel_FileName;
        private CommonControls.MyTextBox myTextBox_FileName;
        private System.Windows.Forms.RadioButton radioButton_Template;
        private System.Windows.Forms.RadioButton radioButton_CopyRecords;
    }
}
