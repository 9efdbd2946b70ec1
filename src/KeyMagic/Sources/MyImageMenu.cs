using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Base for a menu drawn on a control: a subclass fills LoadMenu with buttons through Add and
    /// may set a background image. The constructor hooks the control's paint, mouse and resize
    /// events; painting draws the image and then each button, and mouse moves, leave and clicks
    /// update hover state, cursor and actions. Every resize rebuilds the menu through Refresh.
    /// </summary>
    public abstract class MyImageMenu
    {
        #region Fields

        /// <summary>
        /// Colors by button state: Normal and Hover for the fill, and the Unknown entry holding the
        /// text-foreground color, which button drawing uses as the border color.
        /// </summary>
        protected readonly MyDictionary<ImageMenuBtnState, Color> m_Btn_DrawInfo;
        private readonly MyList<MyImageMenuBtnRect> m_Btns;

        #endregion

        protected MyImageMenu(Control Ctrl)
        {
            this.p_Ctrl = Ctrl;
            this.m_Btns = new MyList<MyImageMenuBtnRect>();
            this.m_Btn_DrawInfo = new MyDictionary<ImageMenuBtnState, Color>
            {
                { ImageMenuBtnState.Normal, MyAppearance.GetColor(ColorID.MenuBtn_Back) },
                { ImageMenuBtnState.Hover, MyAppearance.GetColor(ColorID.MainMenu_Back) },
                { ImageMenuBtnState.Unknown, MyAppearance.GetColor(ColorID.MenuTbl_Fore_Text) },
            };

            Ctrl.Paint += this.Ctrl_Paint;
            Ctrl.MouseMove += this.Ctrl_MouseMove;
            Ctrl.MouseLeave += this.Ctrl_MouseLeave;
            Ctrl.MouseClick += this.Ctrl_MouseClick;
            Ctrl.Resize += this.Ctrl_Resize;
        }

        #region Properties

        public Control p_Ctrl { get; }

        public Image p_MenuImage { get; set; }

        public virtual Rectangle p_Rect => this.p_Ctrl.ClientRectangle;

        #endregion

        public abstract void LoadMenu();

        public void Add(MyImageMenuBtnRect Btn)
        {
            this.m_Btns.Add(Btn);
        }

        /// <summary>
        /// Clears buttons and disposes the old image before calling LoadMenu, so LoadMenu must
        /// rebuild both; on a zero-width or zero-height area the menu stays empty.
        /// </summary>
        public void Refresh()
        {
            this.m_Btns.Clear();
            this.p_MenuImage?.Dispose();
            this.p_MenuImage = null;
            if (this.p_Rect.Width > 0 && this.p_Rect.Height > 0)
            {
                this.LoadMenu();
            }
            this.p_Ctrl.Invalidate();
        }

        #region Events

        private void Ctrl_Paint(object sender, PaintEventArgs e)
        {
            if (this.p_MenuImage != null)
            {
                e.Graphics.DrawImage(this.p_MenuImage, this.p_Rect.Location);
            }
            foreach (var btn in this.m_Btns)
            {
                btn.Draw(e.Graphics);
            }
        }

        /// <summary>
        /// Each button's state is updated independently, and only a button whose state changed is
        /// redrawn. The hand cursor appears only over a hovered button that is not disabled.
        /// </summary>
        private void Ctrl_MouseMove(object sender, MouseEventArgs e)
        {
            bool hand = false;
            foreach (var btn in this.m_Btns)
            {
                var state = btn.HitTest(e.Location) ? ImageMenuBtnState.Hover : ImageMenuBtnState.Normal;
                hand |= state == ImageMenuBtnState.Hover && !btn.p_Param.m_Disabled;
                if (btn.p_State != state)
                {
                    btn.p_State = state;
                    this.p_Ctrl.Invalidate(btn.p_Param.m_Rect);
                }
            }
            this.p_Ctrl.Cursor = hand ? Cursors.Hand : Cursors.Default;
        }

        private void Ctrl_MouseLeave(object sender, EventArgs e)
        {
            foreach (var btn in this.m_Btns)
            {
                if (btn.p_State != ImageMenuBtnState.Normal)
                {
                    btn.p_State = ImageMenuBtnState.Normal;
                    this.p_Ctrl.Invalidate(btn.p_Param.m_Rect);
                }
            }
            this.p_Ctrl.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Only the left button counts, and only the first hit button in the order they were added
        /// receives the click.
        /// </summary>
        private void Ctrl_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            foreach (var btn in this.m_Btns)
            {
                if (btn.HitTest(e.Location))
                {
                    btn.Click();
                    return;
                }
            }
        }

        private void Ctrl_Resize(object sender, EventArgs e)
        {
            this.Refresh();
        }

        #endregion
    }
}
