using System;
using System.Drawing;
using CommonClasses;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Immutable description of one menu button; m_DrawInfo must contain the Normal, Hover and
    /// Unknown keys because drawing indexes all three, and m_Params is what m_OnClick receives.
    /// </summary>
    public class MyImageMenuBtn_Param
    {
        public readonly Rectangle m_Rect;
        public readonly Image m_Img;
        public readonly Action<object[]> m_OnClick;
        public readonly object[] m_Params;
        public readonly MyDictionary<ImageMenuBtnState, Color> m_DrawInfo;
        public readonly bool m_Disabled;
        public readonly bool m_Checked;
        public readonly MyImageMenuBtnTxt[] m_Txt;

        public MyImageMenuBtn_Param(Rectangle Rect, Image Img, Action<object[]> OnClick, object[] Params, MyDictionary<ImageMenuBtnState, Color> DrawInfo, bool Disabled, bool Checked, MyImageMenuBtnTxt[] Txt)
        {
            this.m_Rect = Rect;
            this.m_Img = Img;
            this.m_OnClick = OnClick;
            this.m_Params = Params;
            this.m_DrawInfo = DrawInfo;
            this.m_Disabled = Disabled;
            this.m_Checked = Checked;
            this.m_Txt = Txt;
        }
    }
}
