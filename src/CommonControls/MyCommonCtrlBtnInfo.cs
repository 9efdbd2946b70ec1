/*
 * Describes one button drawn inside an owner control: its size, slot index, tooltip, tag and
 * enabled state. The owner asks it for its rectangle and image when painting, and calls OnClick,
 * which reaches the callback only while the button is enabled.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
    public class MyCommonCtrlBtnInfo
    {
        private readonly Control m_Owner;
        private readonly OnCommonCtrlBtnClick m_ClickFnct;
        private readonly Image m_Image;
        private Image m_ImageDisabled;
        private bool m_IsEnabled = true;

        public MyCommonCtrlBtnInfo(Control Owner, OnCommonCtrlBtnClick ClickFnct, Image Img, int Width, int Height, int Index, string ToolTipText, object Tag)
        {
            m_Owner = Owner;
            m_ClickFnct = ClickFnct;
            m_Image = Img;
            p_Width = Width;
            p_Height = Height;
            p_Index = Index;
            p_ToolTipText = ToolTipText;
            p_Tag = Tag;
        }

        public int p_Width { get; }
        public int p_Height { get; }
        public int p_Index { get; }
        public string p_ToolTipText { get; }
        public object p_Tag { get; }
        public bool p_IsHot { get; set; }

        public bool p_IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                m_IsEnabled = value;
                // Invalidate makes the owner repaint so the matching enabled or disabled image
                // appears.
                m_Owner?.Invalidate();
            }
        }

        public Image p_Image
        {
            get
            {
                if (m_IsEnabled)
                {
                    return m_Image;
                }
                if (m_ImageDisabled == null && m_Image != null)
                {
                    // The disabled image is built on first request and cached, so later reads
                    // reuse it.
                    m_ImageDisabled = m_Image.MakeWatermark();
                }
                return m_ImageDisabled;
            }
        }

        public Rectangle GetRect(Rectangle rcOwner)
        {
            // Slots count from the right edge, index 0 rightmost, and are centred vertically; e.g.
            // an owner 200 by 30 with a button 20 by 16 at index 1 gives x 160, y 7.
            return new Rectangle(rcOwner.Right - (p_Index + 1) * p_Width, rcOwner.Top + (rcOwner.Height - p_Height) / 2, p_Width, p_Height);
        }

        public void OnClick()
        {
            if (m_IsEnabled)
            {
                m_ClickFnct?.Invoke(m_Owner, p_Tag);
            }
        }
    }
}
