using CommonControls;

namespace KeyMagic.UserControls
{
    partial class MyCtrl_ModuleMask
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
            this.mySplitContainer1 = new CommonControls.MySplitContainer();
            this.myGrid1 = new CommonControls.MyGrid();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.mySplitContainer1)).BeginInit();
            this.mySplitContainer1.Panel1.SuspendLayout();
            this.mySplitContainer1.Panel2.SuspendLayout();
            this.mySplitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mySplitContainer1
            // 
            this.mySplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mySplitContainer1.Location = new System.Drawing.Point(0, 0);
            this.mySplitContainer1.Name = "mySplitContainer1";
            this.mySplitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.mySplitContainer1.Panel1.Controls.Add(this.myGrid1);
            this.mySplitContainer1.Panel2.Controls.Add(this.flowLayoutPanel1);
            this.mySplitContainer1.Size = new System.Drawing.Size(700, 500);
            this.mySplitContainer1.SplitterDistance = 250;
            this.mySplitContainer1.TabIndex = 0;
            // 
            // myGrid1
            // 
            this.myGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myGrid1.Location = new System.Drawing.Point(0, 0);
            this.myGrid1.Name = "myGrid1";
            this.myGrid1.Size = new System.Drawing.Size(700, 250);
            this.myGrid1.TabIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(5, 5);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(690, 236);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // MyCtrl_ModuleMask
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mySplitContainer1);
            this.Name = "MyCtrl_ModuleMask";
            this.Size = new System.Drawing.Size(700, 500);
            this.mySplitContainer1.Panel1.ResumeLayout(false);
            this.mySplitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mySplitContainer1)).EndInit();
            this.mySplitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private CommonControls.MySplitContainer mySplitContainer1;
        private CommonControls.MyGrid myGrid1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    }
}
