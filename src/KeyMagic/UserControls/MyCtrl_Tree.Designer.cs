namespace KeyMagic.UserControls
{
    partial class MyCtrl_Tree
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

        private void InitializeComponent()
        {
            this.m_TreeView = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // m_TreeView
            // 
            this.m_TreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_TreeView.HideSelection = false;
            this.m_TreeView.FullRowSelect = true;
            this.m_TreeView.Location = new System.Drawing.Point(4, 6);
            this.m_TreeView.Name = "m_TreeView";
            this.m_TreeView.Size = new System.Drawing.Size(272, 390);
            this.m_TreeView.TabIndex = 0;
            // 
            // MyCtrl_Tree
            // 
            this.Controls.Add(this.m_TreeView);
            this.Name = "MyCtrl_Tree";
            this.Size = new System.Drawing.Size(280, 400);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView m_TreeView;
    }
}
