using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_License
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
            this.myGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myGrid1.Location = new System.Drawing.Point(10, 10);
            this.myGrid1.Name = "myGrid1";
            this.myGrid1.Size = new System.Drawing.Size(580, 320);
            this.myGrid1.TabIndex = 0;
            this.myGrid1.TabStop = false;
            // 
            // MyCtrl_License
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.myGrid1);
            this.Name = "MyCtrl_License";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }

        #endregion

        private CommonControls.MyGrid myGrid1;
    }
}
