using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_ProgSett_Options
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.myTableLayoutPanel1 = new CommonControls.MyTableLayoutPanel();
            this.myLabel_TitleLogin = new CommonControls.MyLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_Panel_Feature = new System.Windows.Forms.Panel();
            this.radioButton_LoginRequired = new System.Windows.Forms.RadioButton();
            this.radioButton_WithoutLogin = new System.Windows.Forms.RadioButton();
            this.myTableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // myTableLayoutPanel1
            // 
            this.myTableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.myTableLayoutPanel1.ColumnCount = 2;
            this.myTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.myTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.myTableLayoutPanel1.Controls.Add(this.myLabel_TitleLogin, 0, 0);
            this.myTableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.myTableLayoutPanel1.Controls.Add(this.m_Panel_Feature, 0, 2);
            this.myTableLayoutPanel1.SetColumnSpan(this.m_Panel_Feature, 2);
            this.m_Panel_Feature.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Panel_Feature.AutoScroll = true;
            this.m_Panel_Feature.Name = "m_Panel_Feature";
            this.myTableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
            this.myTableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.myTableLayoutPanel1.Name = "myTableLayoutPanel1";
            this.myTableLayoutPanel1.RowCount = 3;
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.myTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.myTableLayoutPanel1.Size = new System.Drawing.Size(608, 469);
            this.myTableLayoutPanel1.TabIndex = 0;
            // 
            // myLabel_TitleLogin
            // 
            this.myLabel_TitleLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myTableLayoutPanel1.SetColumnSpan(this.myLabel_TitleLogin, 2);
            this.myLabel_TitleLogin.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.myLabel_TitleLogin.Location = new System.Drawing.Point(0, 1);
            this.myLabel_TitleLogin.Margin = new System.Windows.Forms.Padding(0);
            this.myLabel_TitleLogin.MinimumSize = new System.Drawing.Size(18, 18);
            this.myLabel_TitleLogin.Name = "myLabel_TitleLogin";
            this.myLabel_TitleLogin.p_Appearance = CommonControls.LabelAppearance.Title;
            this.myLabel_TitleLogin.p_Back = System.Drawing.Color.Red;
            this.myLabel_TitleLogin.p_BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(148)))), ((int)(((byte)(176)))));
            this.myLabel_TitleLogin.p_BtnInfo = null;
            this.myLabel_TitleLogin.p_Image = null;
            this.myLabel_TitleLogin.p_ImageDisabled = null;
            this.myLabel_TitleLogin.p_TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(60)))), ((int)(((byte)(89)))));
            this.myLabel_TitleLogin.p_TextObj = null;
            this.myLabel_TitleLogin.p_TextPosition = CommonControls.TextPosition.Left_Center;
            this.myLabel_TitleLogin.Size = new System.Drawing.Size(608, 23);
            this.myLabel_TitleLogin.TabIndex = 0;
            this.myLabel_TitleLogin.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myTableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.radioButton_LoginRequired);
            this.panel1.Controls.Add(this.radioButton_WithoutLogin);
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(608, 104);
            this.panel1.TabIndex = 1;
            // 
            // radioButton_LoginRequired
            // 
            this.radioButton_LoginRequired.Location = new System.Drawing.Point(2, 28);
            this.radioButton_LoginRequired.Name = "radioButton_LoginRequired";
            this.radioButton_LoginRequired.Size = new System.Drawing.Size(577, 23);
            this.radioButton_LoginRequired.TabIndex = 1;
            this.radioButton_LoginRequired.TabStop = true;
            this.radioButton_LoginRequired.Text = "mit login";
            this.radioButton_LoginRequired.UseVisualStyleBackColor = true;
            // 
            // radioButton_WithoutLogin
            // 
            this.radioButton_WithoutLogin.Location = new System.Drawing.Point(2, 6);
            this.radioButton_WithoutLogin.Name = "radioButton_WithoutLogin";
            this.radioButton_WithoutLogin.Size = new System.Drawing.Size(577, 24);
            this.radioButton_WithoutLogin.TabIndex = 0;
            this.radioButton_WithoutLogin.TabStop = true;
            this.radioButton_WithoutLogin.Text = "ohne login";
            this.radioButton_WithoutLogin.UseVisualStyleBackColor = true;
            // 
            // MyCtrl_ProgSett_Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.myTableLayoutPanel1);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "MyCtrl_ProgSett_Options";
            this.Size = new System.Drawing.Size(631, 491);
            this.myTableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CommonControls.MyTableLayoutPanel myTableLayoutPanel1;
        private CommonControls.MyLabel myLabel_TitleLogin;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel m_Panel_Feature;
        private System.Windows.Forms.RadioButton radioButton_LoginRequired;
        private System.Windows.Forms.RadioButton radioButton_WithoutLogin;

    }
}
