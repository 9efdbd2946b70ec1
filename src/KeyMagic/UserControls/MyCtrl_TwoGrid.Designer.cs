using CommonControls;

namespace KeyMagic.UserControls.MyTwoGridCtrl
{
    partial class MyCtrl_TwoGrid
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
            this.myGrid2 = new CommonControls.MyGrid();
            this.myLabel1 = new CommonControls.MyLabel();
            this.myLabel2 = new CommonControls.MyLabel();
            this.button_Rem = new System.Windows.Forms.Button();
            this.button_Add = new System.Windows.Forms.Button();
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
            this.mySplitContainer1.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.mySplitContainer1.Panel1.Controls.Add(this.myGrid1);
            this.mySplitContainer1.Panel1.Controls.Add(this.button_Rem);
            this.mySplitContainer1.Panel1.Controls.Add(this.myLabel1);
            this.mySplitContainer1.Panel2.Controls.Add(this.myGrid2);
            this.mySplitContainer1.Panel2.Controls.Add(this.button_Add);
            this.mySplitContainer1.Panel2.Controls.Add(this.myLabel2);
            this.mySplitContainer1.Size = new System.Drawing.Size(700, 500);
            this.mySplitContainer1.SplitterDistance = 350;
            this.mySplitContainer1.TabIndex = 0;
            // 
            // myLabel1
            // 
            this.myLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabel1.Name = "myLabel1";
            this.myLabel1.p_Appearance = CommonControls.LabelAppearance.Title;
            this.myLabel1.Size = new System.Drawing.Size(350, 24);
            this.myLabel1.TabIndex = 0;
            // 
            // button_Rem
            // 
            this.button_Rem.Dock = System.Windows.Forms.DockStyle.Top;
            this.button_Rem.Name = "button_Rem";
            this.button_Rem.Size = new System.Drawing.Size(350, 26);
            this.button_Rem.TabIndex = 1;
            this.button_Rem.Tag = CommonControls.GridCmd.Rem;
            this.button_Rem.UseVisualStyleBackColor = true;
            // 
            // myGrid1
            // 
            this.myGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myGrid1.Name = "myGrid1";
            this.myGrid1.Size = new System.Drawing.Size(350, 450);
            this.myGrid1.TabIndex = 2;
            this.myGrid1.Tag = KeyMagic.UserControls.MyTwoGridCtrl.ItemTag.Grid1;
            // 
            // myLabel2
            // 
            this.myLabel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabel2.Name = "myLabel2";
            this.myLabel2.p_Appearance = CommonControls.LabelAppearance.Title;
            this.myLabel2.Size = new System.Drawing.Size(346, 24);
            this.myLabel2.TabIndex = 0;
            // 
            // button_Add
            // 
            this.button_Add.Dock = System.Windows.Forms.DockStyle.Top;
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(346, 26);
            this.button_Add.TabIndex = 1;
            this.button_Add.Tag = CommonControls.GridCmd.Add_Multiple;
            this.button_Add.UseVisualStyleBackColor = true;
            // 
            // myGrid2
            // 
            this.myGrid2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myGrid2.Name = "myGrid2";
            this.myGrid2.Size = new System.Drawing.Size(346, 450);
            this.myGrid2.TabIndex = 2;
            this.myGrid2.Tag = KeyMagic.UserControls.MyTwoGridCtrl.ItemTag.Grid2;
            // 
            // MyCtrl_TwoGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mySplitContainer1);
            this.Name = "MyCtrl_TwoGrid";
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
        private CommonControls.MyGrid myGrid2;
        private CommonControls.MyLabel myLabel1;
        private CommonControls.MyLabel myLabel2;
        private System.Windows.Forms.Button button_Rem;
        private System.Windows.Forms.Button button_Add;
    }
}
