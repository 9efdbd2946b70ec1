using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_SingleGrid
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
            this.myGrid1 = new CommonControls.MyGrid();
            this.myLabel1 = new CommonControls.MyLabel();
            this.SuspendLayout();
            // 
            // myGrid1
            // 
            this.myGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myGrid1.Name = "myGrid1";
            this.myGrid1.Size = new System.Drawing.Size(700, 476);
            this.myGrid1.TabIndex = 1;
            // 
            // myLabel1
            // 
            this.myLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabel1.Name = "myLabel1";
            this.myLabel1.p_Appearance = CommonControls.LabelAppearance.Title;
            this.myLabel1.Size = new System.Drawing.Size(700, 24);
            this.myLabel1.TabIndex = 0;
            // 
            // MyCtrl_SingleGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.myGrid1);
            this.Controls.Add(this.myLabel1);
            this.Name = "MyCtrl_SingleGrid";
            this.Size = new System.Drawing.Size(700, 500);
            this.ResumeLayout(false);
        }

        #endregion

        private CommonControls.MyGrid myGrid1;
        private CommonControls.MyLabel myLabel1;
    }
}
