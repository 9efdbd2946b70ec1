/*
 * Shows a single image, centered, taken from the layout's parameters, and falls back to a built-in
 * logo when none is passed.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Image : MyUserControl
    {
        private PictureBox m_PictureBox;

        public MyCtrl_Image(MyUserCtrlInitData InitData)
            : base(InitData)
        {
            // The control takes no part in tab navigation.
            p_UseTabStop = false;
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_PictureBox = new PictureBox();
            m_PictureBox.Dock = DockStyle.Fill;
            m_PictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            m_PictureBox.BackColor = Color.Transparent;
            m_PictureBox.Name = "m_PictureBox";
            Controls.Add(m_PictureBox);
            Name = "MyCtrl_Image";
            Size = new Size(300, 200);
            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            // Refreshes the strip items first, then the picture through OnRefreshCtrls.
            RefreshToolStripItems(p_Strip);
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            Image Img = FindParam<Image>();
            // A null from FindParam selects the fallback logo, so a missing parameter still shows
            // the logo.
            m_PictureBox.Image = Img ?? MyImageResource.GetImage(ImgID.Virtual_ProgLogo_64x64);
        }
    }
}
