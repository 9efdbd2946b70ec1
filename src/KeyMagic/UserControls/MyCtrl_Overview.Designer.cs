using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_Overview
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
            this.SuspendLayout();
            // 
            // myGrid1
            // 
            this.myGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myGrid1.Location = new System.Drawing.Point(0, 0);
            this.myGrid1.Name = "myGrid1";
            this.myGrid1.Size = new System.Drawing.Size(250, 200);
            this.myGrid1.TabIndex = 0;
            this.myGrid1.TabStop = false;
            // 
            // MyCtrl_Overview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.myGrid1);
            this.Name = "MyCtrl_Overview";
            this.Size = new System.Drawing.Size(250, 200);
            this.ResumeLayout(false);
        }

        #endregion

        private CommonControls.MyGrid myGrid1;
    }
}
