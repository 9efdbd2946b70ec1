/*
 * Shows a wait message above an endless progress bar that a timer drives while a worker runs. The
 * worker hooks reset the bar and start the timer on init and stop it on completion, and removing
 * the control also stops it. Each tick moves the bar one step and wraps it to the minimum after
 * the maximum. Progress text reported by the worker is drawn on the bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Threading;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Wait : MyUserControl
    {
        #region Controls

        private Label           m_Label_Text;
        private MyProgressBar   m_ProgressBar;
        private Timer           m_Timer;

        #endregion

        private MyDlgData_Wait p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Wait>(); }
        }

        public MyCtrl_Wait(MyUserCtrlInitData InitData)
        : base(InitData)
        {
            // Keeps this control out of the tab order.
            p_UseTabStop = false;
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Text    = new Label();
            m_ProgressBar   = new MyProgressBar();
            m_Timer         = new Timer();

            SuspendLayout();

            m_Label_Text.Dock       = DockStyle.Top;
            m_Label_Text.AutoSize   = false;
            m_Label_Text.Height     = 44;
            m_Label_Text.Padding    = new Padding(12, 12, 12, 0);
            m_Label_Text.Font       = MyAppearance.Font_SansSerif_9_5;
            m_Label_Text.ForeColor  = MyAppearance.Color_TextForeColor;
            m_Label_Text.BackColor  = Color.Transparent;
            m_Label_Text.TextAlign  = ContentAlignment.MiddleLeft;
            m_Label_Text.Name       = "m_Label_Text";

            m_ProgressBar.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_ProgressBar.Location          = new Point(12, 52);
            m_ProgressBar.Size              = new Size(376, 24);
            m_ProgressBar.p_Style           = ProgBarStyle.Dialog_Small;
            m_ProgressBar.p_Color_BackGrnd  = MyAppearance.GetColor(ColorID.Panel_Back);
            m_ProgressBar.p_UseDoubleBuffer = true;
            m_ProgressBar.Font              = MyAppearance.Font_GridBold;
            m_ProgressBar.MinValue          = 0;
            m_ProgressBar.MaxValue          = 100;
            m_ProgressBar.Name              = "m_ProgressBar";

            m_Timer.Interval = 20;
            m_Timer.Tick    += new EventHandler(_OnTimerTick);

            Controls.Add(m_ProgressBar);
            Controls.Add(m_Label_Text);
            Name = "MyCtrl_Wait";
            Size = new Size(400, 90);

            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            MyDlgData_Wait Data = p_DlgData;
            // Without dialog data the label falls back to the localized waiting text with dots.
            m_Label_Text.Text = Data == null ? MyCult.GetStr_Dots(StrID.Waiting) : Data.p_Text;
            // The maximum follows the bar's width with a floor of 100, so the bar moves about one
            // pixel per tick. With the designed width of 376, one sweep from 0 through 376 and
            // back to 0 takes 377 ticks of 20 ms, about 7.5 seconds.
            m_ProgressBar.MaxValue = Math.Max(m_ProgressBar.Width, 100);
        }

        public override void OnWorker_Init()
        {
            // Resets to the start so a new run doesn't resume mid-sweep, and clears text left from
            // an earlier run before the timer starts.
            m_ProgressBar.Value = m_ProgressBar.MinValue;
            m_ProgressBar.DisplayText = string.Empty;
            m_Timer.Start();
        }

        public override void OnWorker_ProgressText(MyForm_Worker Worker)
        {
            m_ProgressBar.DisplayText = Worker.p_ProgressText;
        }

        public override void OnWorker_Completed(MyForm_Worker Worker)
        {
            // Stops the animation and leaves the bar where it was.
            m_Timer.Stop();
        }

        public override void OnCtrlRemoving()
        {
            // Stopping here as well keeps the timer from ticking on a control being removed before
            // the worker completes.
            m_Timer.Stop();
        }

        private void _OnTimerTick(object sender, EventArgs e)
        {
            // Counts one step per tick up to MaxValue, and the next tick jumps back to MinValue,
            // which gives an endless sweep.
            if (m_ProgressBar.Value < m_ProgressBar.MaxValue) m_ProgressBar.Value++;
            else                                              m_ProgressBar.Value = m_ProgressBar.MinValue;
        }
    }
}
