using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_OpenProj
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
            this.myLabel_FileName = new CommonControls.MyLabel();
            this.myLabel_Msg = new CommonControls.MyLabel();
            this.radioButton_Template = new System.Windows.Forms.RadioButton();
            this.myComboBox_Template = new CommonControls.MyComboBox();
            this.radioButton_User = new System.Windows.Forms.RadioButton();
            this.myComboBox_User = new CommonControls.MyComboBox();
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
            this.myTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.myTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_Title, 0, 0);
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_FileName, 0, 1);
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_Msg, 0, 2);
            this.myTableLayoutPanel1.Controls.Add(this.radioButton_Template, 0, 3);
            this.myTableLayoutPanel1.Controls.Add(this.myComboBox_Template, 1, 3);
            this.myTableLayoutPanel1.Controls.Add(this.radioButton_User, 0, 4);
            this.myTableLayoutPanel1.Controls.Add(this.myComboBox_User, 1, 4);
            this.myTableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
            this.myTableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.myTableLayoutPanel1.Name = "myTableLayoutPanel1";
            this.myTableLayoutPanel1.RowCount = 6;
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.myTableLayoutPanel1.Size = new System.Drawing.Size(460, 190);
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
            // myLabel_FileName
            // 
            this.myLabel_FileName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myTableLayoutPanel1.SetColumnSpan(this.myLabel_FileName, 2);
            this.myLabel_FileName.Margin = new System.Windows.Forms.Padding(0);
            this.myLabel_FileName.Name = "myLabel_FileName";
            this.myLabel_FileName.TabIndex = 1;
            // 
            // myLabel_Msg
            // 
            this.myLabel_Msg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myTableLayoutPanel1.SetColumnSpan(this.myLabel_Msg, 2);
            this.myLabel_Msg.Margin = new System.Windows.Forms.Padding(0);
            this.myLabel_Msg.Name = "myLabel_Msg";
            this.myLabel_Msg.TabIndex = 2;
            // 
            // radioButton_Template
            // 
            this.radioButton_Template.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButton_Template.Name = "radioButton_Template";
            this.radioButton_Template.TabIndex = 3;
            this.radioButton_Template.TabStop = true;
            this.radioButton_Template.UseVisualStyleBackColor = true;
            // 
            // myComboBox_Template
            // 
            this.myComboBox_Template.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myComboBox_Template.Name = "myComboBox_Template";
            this.myComboBox_Template.TabIndex = 4;
            // 
            // radioButton_User
            // 
            this.radioButton_User.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButton_User.Name = "radioButton_User";
            this.radioButton_User.TabIndex = 5;
            this.radioButton_User.TabStop = true;
            this.radioButton_User.UseVisualStyleBackColor = true;
            // 
            // myComboBox_User
            // 
            this.myComboBox_User.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myComboBox_User.Name = "myComboBox_User";
            this.myComboBox_User.TabIndex = 6;
            // 
            // MyCtrl_OpenProj
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.myTableLayoutPanel1);
            this.Name = "MyCtrl_OpenProj";
            this.Size = new System.Drawing.Size(480, 210);
            this.myTableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private CommonControls.MyTableLayoutPanel myTableLayoutPanel1;
        private CommonControls.MyLabel myLabel_Title;
        private CommonControls.MyLabel myLabel_FileName;
        private CommonControls.MyLabel myLabel_Msg;
        private System.Windows.Forms.RadioButton radioButton_Template;
        private CommonControls.MyComboBox myComboBox_Template;
        private System.Windows.Forms.RadioButton radioButton_User;
        private CommonControls.MyComboBox myComboBox_User;
    }
}
