using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Tools;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Threading;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace KeyMagic
{
    public class Program
    {
        public static string[] StartupArgs = null;

        public static SplashApplicationContext SplashContext = null;

        public static MainForm MainForm { get; set; }
        public static Rectangle SaveMainRect
        {
            get
            {
                if (MainForm == null)
                {
                    return Screen.PrimaryScreen.WorkingArea;
                }
                return MyEnvironment.MainForm.Bounds;
            }
        }

        [STAThread]
        static void Main(string[] Args)
        {
            StartupArgs = Args;

            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();

            CultureInfo PrevCultureUI = CultureInfo.CurrentCulture;
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(PrevCultureUI);  // depends on user settings

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AppDomain.CurrentDomain.UnhandledException += MyException.OnCLRException;

            var MyStartup = new MyStartup();

            MySplashParam SplashParam = null;
            switch (MyDefines.m_ProgVariant)
            {
                case ProgVariant.KeyMag:
                    SplashParam = new MySplashParam(
                        MyStartup.DoWork,
                        (x, y) => { MyDlg_MsgBoxTiny.ShowDlg_Info(x, StrID.Error, y); },
                        // T: ms
                        2500,
                        // Back_AreaA: Style, Color, GradientA, GradientB
                        BrushStyle.Solid,
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaA),
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaA),

                        // Back_AreaB: Style, Color, GradientA, GradientB
                        BrushStyle.Solid,
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaB),
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaB),

                        // Pic
                        PictureBoxSizeStyle.CenterOtherwiseSize,
                        MyImageResource.GetImage(ImgID.Virtual_StartupLogo).Scale(0.6f),

                        // Text Msg
                        MyDefines.Name_Prog(MyDefines.m_ProgVariant),
                        MyEnvironment.p_Desc,
                        string.Empty,
                        string.Format("version:  {0}", MyVers.Vers_Exe),

                        // Color, ColorMarked, Frame
                        MyAppearance.GetColor(ColorID.Splash_Fore_Text),
                        MyAppearance.GetColor(ColorID.Splash_Fore_Text_Marked),
                        MyAppearance.GetColor(ColorID.Splash_Border)
                    );
                    break;

                default:
                    SplashParam = new MySplashParam(
                        MyStartup.DoWork,
                        (x, y) => { MyDlg_MsgBoxTiny.ShowDlg_Info(x, StrID.Error, y); },
                        // T: ms
                        2500,
                        // Back_AreaA: Style, Color, GradientA, GradientB
                        BrushStyle.Solid,
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaA),
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaA),

                        // Back_AreaB: Style, Color, GradientA, GradientB
                        BrushStyle.Solid,
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaB),
                        MyAppearance.GetColor(ColorID.Splash_Back_AreaB),

                        // Pic
                        PictureBoxSizeStyle.CenterOtherwiseSize,
                        MyImageResource.GetImage(ImgID.Virtual_StartupLogo).Scale(0.13f),

                        // Text Msg
                        string.Empty,
                        MyEnvironment.p_Desc,
                        string.Empty,
                        string.Format("version:  {0}", MyVers.Vers_Exe),

                        // Color, ColorMarked, Frame
                        MyAppearance.GetColor(ColorID.Splash_Fore_Text),
                        MyAppearance.GetColor(ColorID.Splash_Fore_Text_Marked),
                        MyAppearance.GetColor(ColorID.Splash_Border)
                    );
                    break;
            }
            var Splash = new SplashForm(SplashParam);

            MainForm = new MainForm();
            MyEnvironment.MainForm = MainForm;

            SplashContext = new SplashApplicationContext(Splash, MyEnvironment.MainForm);

            Application.Run(SplashContext);  // starts the event loop

            try
            {
                MyStartup.Terminate();
                KeyMagic.Sources.DataBase.MyDb_Cluster.Close();
                MyUpdate.CheckForLaunchSetup();
            }
            catch
            {
            }
        }

        #region MyProgram

        public static bool p_IsDebuggerAttached
        {
            get
            {
                return p_IsDebugMode && Debugger.IsAttached;
            }
        }

        public static bool p_IsDebugMode
        {
#if DEBUG
            get
            {
                return true;
            }
#else
			get{return false;}
#endif
        }

        public static bool p_Debug
        {
            get
            {
                return p_IsDebugMode;
            }
        }

        public static bool p_IsDeveloperMode
        {
            get
            {
                return p_IsDebuggerAttached;
            }
        }
        #endregion

        public static bool CheckSourceSynch()
        {
            if (p_IsDebuggerAttached &&
                MyEnvironment.p_Current.m_User == EnvUser.Beat
               )
            {
                string vr = Application.StartupPath.Split(Path.DirectorySeparatorChar).SingleOrDefault(s => s.Split('.').Length == 4);
                if (vr == null ||
                    !Version.TryParse(vr, out Version v) ||
                    MyVers.Vers_Exe.CompareTo(v) != 0)
                {
                    MessageBox.Show("Version mismatch", "SourceSynch", MessageBoxButtons.OK);
                    return false;
                }
                if (MySourceSynch.Synch(MyPath.Path_SolutionMain_CurrentVers_KeyMagic))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
