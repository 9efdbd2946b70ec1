/*
 * Starts with the splash form as the context's main form. When the splash closes after a
 * successful startup, and the main window exists and is not disposed, that window becomes the main
 * form and is shown, so the message loop keeps running. Every other close goes to the base
 * handler, which ends the loop.
 */
using System;
using System.Windows.Forms;

namespace KeyMagic.Sources.Forms_and_Controls
{
    public class SplashApplicationContext : ApplicationContext
    {
        private SplashForm m_Splash;
        private Form m_Main;

        public SplashApplicationContext(SplashForm Splash, Form Main)
            : base(Splash)
        {
            m_Splash = Splash;
            m_Main = Main;
        }

        protected override void OnMainFormClosed(object sender, EventArgs e)
        {
            if (MainForm == m_Splash && m_Splash.p_State == StartUpState.Success && m_Main != null && !m_Main.IsDisposed)
            {
                MainForm = m_Main;
                m_Main.Show();
                return;
            }
            base.OnMainFormClosed(sender, e);
        }
    }
}
