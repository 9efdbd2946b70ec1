/*
 * Main-menu item that carries an action ID plus parameters. When clicked, it passes them to
 * MyMainAction.OnAction once the main form's layout handler agrees through OnReadData. The full
 * constructor sets text, image, check state, tooltip, alignment and menu colors, and the shorter
 * constructors chain into it with defaults. Separator items get no click handler and are painted
 * by hand as a bold caption between two horizontal lines.
 */
using CommonClasses;
using KeyMagic.UserControls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KeyMagic.Sources.Forms_and_Controls
{
    // メインメニュー専用_メニューアイテム
    // （汎用化するなら自前イベントをビルトインにするのがいいかもしれない
    public class MyMainMenuItem : ToolStripMenuItem
    {
        // ▼ActionID
        public MainAction p_ActionID { get; set; }
        // ▼Param
        public object[] p_Param { get; set; }


        public MyMainMenuItem(MainAction ActionID, object TxtObj, ImgID ImgID,
            bool Checked, bool RightAligned, string ToolTipTxt,
            params object[] Param)
        {
            // コマンド種別メニュー固有初期化
            p_ActionID = ActionID;
            p_Param = Param;
            // The shorter constructors pass null explicitly, which arrives as a null array rather
            // than an empty one; this check turns it into an empty array.
            if (p_Param is null)
            {
                p_Param = new object[0];
            }

            // メニュー共通初期化
            Name = ActionID.ToString();
            if (ActionID != MainAction.Separator)
            {
                Click += _OnItemClicked;
            }
            // Warning1_16x16 is treated as "no image" here; the two-argument constructor passes it
            // so that Image stays unset.
            if (ImgID != ImgID.Warning1_16x16)
            {
                Image = MyImageResource.GetImage(ImgID);
            }
            // TxtObj goes through MyCult.GetStr_Obj to become the menu text.
            Text = MyCult.GetStr_Obj(TxtObj);
            this.Checked = Checked;
            if (ToolTipTxt != null)
            {
                ToolTipText = ToolTipTxt;
            }
            if (RightAligned)
            {
                Alignment = ToolStripItemAlignment.Right;
            }

            // 配色
            ForeColor = MyAppearance.GetColor(ColorID.Menu_Fore_Text);
            BackColor = MyAppearance.GetColor(ColorID.Menu_Back);
        }

        // Contructors --- Start
        public MyMainMenuItem(MainAction ActionID,
            object TxtObj,
            ImgID ImgID,
            params object[] Param)
            : this(ActionID, TxtObj, ImgID, false, false, null, Param)
        { }

        public MyMainMenuItem(MainAction ActionID,
            object TxtObj,
            ImgID ImgID)
            : this(ActionID, TxtObj, ImgID, false, false, null, null)
        { }

        public MyMainMenuItem(MainAction ActionID,
            object TxtObj,
            ImgID ImgID,
            string ToolTipTxt)
            : this(ActionID, TxtObj, ImgID, false, false, ToolTipTxt, null)
        { }

        public MyMainMenuItem(MainAction ActionID,
            object TxtObj)
            : this(ActionID, TxtObj, ImgID.Warning1_16x16, false, false, null, null)
        { }
        // Contructors --- End

        private static void _OnItemClicked(object sender, EventArgs ev)
        {
            // MyMainMenuItem で無ければ無視する
            // サブメニューを保持するアイテムの場合もここは通らない
            if ((!(sender is MyMainMenuItem item))
                || (item.GetType() == typeof(MyMainMenuTopLevelItem))
                || (item.HasDropDownItems))
            {
                return;
            }
            // A false result from OnReadData cancels the action before it is dispatched.
            if (!Program.MainForm.p_LayoutHandler.OnReadData(ReadReason.Unknown))
            {
                return;
            }

            // メインフォームアクション呼び出し
            MyMainAction.OnAction(item.p_ActionID, item.p_Param);
        }


        // ▼オーナードローイベント
        protected override void OnPaint(PaintEventArgs e)
        {
            // Separator layout in pixels: the left line runs from x=28 to 33 and the text starts
            // at 34. The right line runs from just after the text to 5 px before the clip width,
            // and both lines sit at the clip's vertical middle. Example: for text 60 px wide, the
            // right line starts at 34 + 60 + 1 = 95.
            if (p_ActionID == MainAction.Separator)
            {
                // The bold font is used both to measure and to draw, so the right line's start
                // matches the drawn text width.
                using (Font FntBold = new Font(Font, FontStyle.Bold))
                {
                    SizeF TextSize = e.Graphics.MeasureString(Text, FntBold);
                    int LineL = 28;
                    int LineR = 33;
                    int TextL = LineR + 1;
                    int LineRight = e.ClipRectangle.Width - 5;
                    int LineL2 = TextL + ((int)(TextSize.Width)) + 1;
                    int TextT = 2;
                    int LineT = e.ClipRectangle.Y + (e.ClipRectangle.Height / 2);
                    e.Graphics.DrawLine(MyAppearance.Color_BaseDarkDark, LineL, LineT, LineR, LineT);
                    e.Graphics.DrawLine(MyAppearance.Color_BaseDarkDark, LineL2, LineT, LineRight, LineT);
                    using (Brush brush = new SolidBrush(MyAppearance.Color_BaseDarkDark))
                    {
                        e.Graphics.DrawString(Text, FntBold, brush, new Rectangle(TextL, TextT, (int)(TextSize.Width) + 1, (int)(TextSize.Height)));
                    }
                }
            }
            else
            {
                // Every item other than a separator uses the normal ToolStripMenuItem painting.
                base.OnPaint(e);
            }
        }
    }
}
