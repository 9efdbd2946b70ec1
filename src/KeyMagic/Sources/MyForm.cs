using CommonClasses;
using CommonControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Printing;
using KeyMagic.Sources.Threading;
using KeyMagic.Print;
using KeyMagic.Threading;
using KeyMagic.Types;
using KeyMagic.UserControls;

namespace KeyMagic.Sources
{
    public class MyForm : Form
    {
        public MyCont_FormState     p_State                 { get ; set ; }
        public MyLayoutHandler      p_LayoutHandler         { get ; set ; }
        public ManualResetEvent     p_FormShown             { get ; set ; }

        public MyCtrl_Tree          p_TreeCtrl              { get ; set ; }
        public MyStatusStrip        p_StatusStrip           { get ; set ; }

        private FormFlag            m_Flag                  { get ; set ; }
        public bool                 IsFlagSet               ( FormFlag Flag )
        {
            return ( m_Flag & Flag ) == Flag ;
        }

        public SplitContainer       p_VerSplit1             { get ; set ; }
        private SplitContainer      m_VerSplit2             ;
        private SplitContainer      m_HorSplitA             ;
        private SplitContainer      m_HorSplitB             ;

        private MyTextBox           m_TextBox_ErrDesc       ;
        private PictureBox          m_PictureBox            ;
        private SplitContainer      m_ErrDescLayRef         ;

        public Button               p_CancelBtn             { get ; set ; }
        public Button               p_AcceptBtn             { get ; set ; }

        private object              m_Data                  ;
        private BackgroundWorker    m_BackWorker            ;
        private MyForm_Worker       m_FormWorker            ;

        private MyNewToolStripProgressBar   m_ProgressBarHost   ;
        private MyForm_Wait                 m_Wait              ;
        public virtual void OnMyInitComponents() { }
        public virtual void OnHeavyLoads()
        {
        }
        public virtual void OnCancelBtnClick() { }
        public virtual void OnAcceptBtnClick ()
        {
            // With no layout handler the input counts as read successfully.
            bool b = p_LayoutHandler == null || p_LayoutHandler.OnReadData() ;
            if ( b )
            {
                if ( m_BackWorker == null )
                {
                    DialogResult = DialogResult.OK ;    // 창 닫기
                }
                else
                {
                    // RunWorkerAsync throws while the worker is busy, so the button stays disabled
                    // until an error re-enables it or completion closes the form.
                    p_AcceptBtn.Enabled = false ;
                    if ( p_StatusStrip != null ) p_StatusStrip.Items.Add ( m_ProgressBarHost ) ;
                    m_BackWorker.RunWorkerAsync();
                    // Keeps the modal dialog open while the worker runs; _OnRunWorkerCompleted
                    // closes it on success.
                    DialogResult = DialogResult.None ;  // 창 유지
                }
            }
            else
            {
                DialogResult = DialogResult.None;   // 창 유지
            }
        }
        public virtual void OnCreateTree() { }
        public virtual void OnCreateTreeStrip() { }
        public virtual void OnEnableTreeStrip() { }
        public virtual void OnTreeNode_BeforeExpand(TreeNode Node) { }

        public virtual void OnBackWorker_DoWork() { }

        /// <summary>
        /// This default matches any pair, so FindTreeNode returns the first node unless a form
        /// overrides it.
        /// </summary>
        public virtual bool IsTreeNodeEqual  ( MyLayout A , MyLayout B ) 
        { 
            return true ;
        }

        // same layout with the same parameters, for trees whose nodes share a layout
        protected static bool IsTreeNodeEqual_IdAndParams(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID) return false;
            // Two null parameter arrays are equal; a single null is not.
            if (A.p_Param == null || B.p_Param == null) return A.p_Param == B.p_Param;
            if (A.p_Param.Length != B.p_Param.Length) return false;
            for (int i = 0; i < A.p_Param.Length; i++)
                if (!Equals(A.p_Param[i], B.p_Param[i])) return false;
            return true;
        }

        // a tree node is left only when the shown view's data can be read back
        protected void OnTreeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling keeps the current node selected so unread input is not lost; a layout
            // handler must be set.
            if (!p_LayoutHandler.OnReadData()) e.Cancel = true;
        }

        public bool Worker_IsBusy() 
        {
            return m_FormWorker != null && m_FormWorker.p_Busy ;
        }
        public bool Worker_IsCancelled() 
        {
            return m_FormWorker != null && m_FormWorker.p_IsCancellationPending ;
        }
        public bool Worker_IsClosePending ()
        {
            return m_FormWorker != null && m_FormWorker.p_ClosePending ;
        }
        public string Worker_ProgressText
        {
            // Without a form worker the text reads empty and writes are dropped.
            get { return m_FormWorker != null ? m_FormWorker.p_ProgressText : string.Empty ; }
            set { if ( m_FormWorker != null ) m_FormWorker.p_ProgressText = value ; }
        }

        public virtual void OnWorker_Started      () { }
        public virtual void OnWorker_ProgressStep () { }
        public virtual void OnWorker_Completed    () { }

        public MyForm() 
        {
            Init() ;
        }
        public MyForm( object Data ) 
        {
            m_Data = Data ;
            Init() ;
        }
        /// <summary>
        /// Runs from the base constructor, so the virtual OnMyInitComponents executes before the
        /// derived constructor body; derived fields set in that body are not yet assigned.
        /// </summary>
        private void Init()
        {
            // 초기화
            p_FormShown     = new ManualResetEvent ( false ) ;
            m_Flag          = FormFlag.None ;
            // The wait cursor stays until OnShown clears it.
            UseWaitCursor   = true          ;

            // 컨트롤 널
            p_VerSplit1 = null ;
            // Nulled before OnMyInitComponents so only buttons the override assigns get handlers
            // below.
            p_CancelBtn = null ;
            p_AcceptBtn = null ;

            // 창 이벤트
            this.SizeChanged += new EventHandler ( _OnSizeChanged ) ;

            // 컴포넌트 초기화
            OnMyInitComponents() ;

            if ( MyDefines.IsNewLook ) BackColor = MyAppearance.GetColor ( ColorID.Form_Back ) ;

            // 버튼 이벤트
            if ( p_CancelBtn != null ) p_CancelBtn.Click += new EventHandler ( _OnCancelBtnClick ) ;
            if ( p_AcceptBtn != null ) p_AcceptBtn.Click += new EventHandler ( _OnAcceptBtnClick ) ;
        }
        /// <summary>
        /// "Box" gives "Box (1)"; "Box (3)" gives "Box (4)". The counter then rises until no
        /// existing name matches; the comparison is ordinal and case-sensitive.
        /// </summary>
        public static string    GetNewUniqueName    ( string SrcName , MyList<string> ExistingNameList )
        {
            string DestName ;
            string BaseName = SrcName ;
            string ss = " (" ;
            int    n  = 1 ;

            int m = SrcName.IndexOf ( ss ) ;
            // Only a trailing " (n)" after the first character counts; the first " (" found is
            // used.
            if ( m > 0 && SrcName.EndsWith ( ")" ) )
            {
                string sn = SrcName.Substring ( m + ss.Length ) ;
                // The closing parenthesis is removed before parsing.
                if ( int.TryParse ( sn.Remove ( sn.Length - 1 ) , out n ) )
                {
                    n++ ;
                    BaseName = SrcName.Substring ( 0 , m ) ;
                }
            }

            do
            {
                DestName = string.Format ( "{0} ({1})" , BaseName , n++ ) ;
            }
            while ( ExistingNameList.Exists ( delegate ( string s ) { return s == DestName ; } ) ) ;

            return DestName;
        }
        public T DataAs<T> ()
        {
            // A direct cast, so data of another type throws InvalidCastException; no data gives
            // default(T).
            if ( m_Data != null ) return ( T ) m_Data ;
            else                  return default ( T ) ;
        }
        private void _OnSizeChanged ( object sender , EventArgs e )
        {
            AdjustErrDescLocationAndSize();

            if ( m_ProgressBarHost != null )
            {
                m_ProgressBarHost.ProgressBar.Width   = _GetProgBarWidth() ;
                // Recomputed because the maximum is capped by the new bar width.
                m_ProgressBarHost.ProgressBar.MaxValue = _GetProgBarMaxValue () ;
            }
        }
        /// <summary>
        /// Order matters: the wait cursor is cleared and the form repainted before OnHeavyLoads
        /// blocks the UI thread, and waiters on p_FormShown are released before the loads, not
        /// after. Focus is set last so the loads cannot move it.
        /// </summary>
        protected override void OnShown ( EventArgs e )
        {
            Cursor        = Cursors.Default;
            UseWaitCursor = false ;
            Refresh();

            // A ManualResetEvent stays signalled, so threads that wait after this point also pass
            // at once.
            p_FormShown.Set();

            OnHeavyLoads();

            if ( p_LayoutHandler != null )
                p_LayoutHandler.OnSetInitialFocus();
        }
        public MyForm_Wait OnWaitStatusStrip_Start ( MyStatusStrip Strip , int MinWaitInMilliseconds , object StrObj )
        {
            m_Wait = MyForm_Wait.New ( Strip , MinWaitInMilliseconds , MyCult.GetStr_Obj ( StrObj ) );
            return m_Wait ;
        }
        /// <summary>
        /// Requires OnWaitStatusStrip_Start first, since m_Wait is set only there.
        /// </summary>
        public void OnWaitStatusStrip_Suspend()
        {
            m_Wait.Save_Suspend();
        }
        public void OnWaitStatusStrip_Resume()
        {
            m_Wait.Save_Resume();
        }
        protected override bool ProcessCmdKey ( ref Message msg , Keys keyData )
        {
            WM_Msg msgType = ( WM_Msg ) msg.Msg ;
            if ( msgType == WM_Msg.WM_KEYDOWN || msgType == WM_Msg.WM_SYSKEYDOWN )
            {
                // keyData carries modifiers, so Shift+Escape or Ctrl+F1 match none of these cases,
                // and Shift+Tab needs its own case.
                switch ( ( Keys ) keyData )
                {
                    case Keys.Escape:
                        // Escape first leaves a grid's find or consolidate mode; the first grid in
                        // such a mode consumes the key and nothing else below runs.
                        using ( MyList<MyGrid> grids = this.FindControlsByType<MyGrid> ( null ) )
                        {
                            foreach ( MyGrid target in grids )
                            {
                                switch ( target.GetSwapMode() )
                                {
                                    case GridSwapMode.Standard_Find:
                                    case GridSwapMode.Consolidate_Find:
                                        target.OnDoCmd ( GridCmd.Find ) ;
                                        return true ;
                                    case GridSwapMode.Consolidate:
                                        target.OnDoCmd ( GridCmd.Consolidate ) ;
                                        return true ;
                                }
                            }
                        }

                        // The main form never closes on Escape. It goes to the parent layout when
                        // no module mask is shown or the mask shows a lock system layout,
                        // otherwise to Proj_Modules.
                        if ( p_State.p_FormID == FormID.Main )
                        {
                            if ( p_LayoutHandler != null )
                            {
                                MyCtrl_ModuleMask m = p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>() ;
                                bool b = ( m == null ) ||
                                         ( m.p_Lay.p_ID == LayoutID.LockSys_Key || m.p_Lay.p_ID == LayoutID.LockSys_Cyl || m.p_Lay.p_ID == LayoutID.LockSys_Order || 
                                           m.p_Lay.p_ID == LayoutID.LockSys_KeySuiting || m.p_Lay.p_ID == LayoutID.LockSys_CylSuiting ) ;
                                if ( b ) p_LayoutHandler.OnChangeLayoutToParent() ;
                                else     p_LayoutHandler.OnChangeLayout ( LayoutID.Proj_Modules ) ;
                            }
                        }
                        else
                        {
                            // Returning false during a tree label edit lets Escape reach the edit
                            // box and cancel the edit instead of closing the form.
                            if ( p_TreeCtrl != null && p_TreeCtrl.p_TreeView.SelectedNode != null && p_TreeCtrl.p_TreeView.SelectedNode.IsEditing ) 
                                return false ;
                            else if ( p_State.p_FormID == FormID.WaitDlg )
                            {
                                MyDlgData_Wait Data = DataAs<MyDlgData_Wait>() ;
                                // A wait dialog with p_NoCancel swallows Escape without closing.
                                if ( Data != null && Data.p_NoCancel ) return true ;
                                else                                   Close()  ;
                            }
                            else
                            {
                                Close() ;
                            }
                        }
                        // Escape is consumed in every case except a tree label edit.
                        return true ;
                    case Keys.F1: case Keys.F2: case Keys.F3: case Keys.F4: case Keys.F5: case Keys.F6: case Keys.F7: case Keys.F8: case Keys.F9:
                        // Function keys act only on the main form with the database open. The
                        // focused control's handle is walked up to the nearest MyUserControl.
                        if ( p_State.p_FormID == FormID.Main && DbM_Cluster.M.m_IsOpen )
                        {
                            Control Source = Control.FromChildHandle ( msg.HWnd ) ;
                            Control Ctrl = Source ;
                            while ( Ctrl != null && !( Ctrl is MyUserControl ) ) Ctrl = Ctrl.Parent ;
                            // Keys.F1 to F9 are consecutive, and the offset assumes FnctKey lists
                            // F1 to F9 in the same order; F4 gives offset 3, so FnctKey.F1 + 3.
                            MainAction Action = MyMainAction.ConvertToMainAction ( FnctKey.F1 + ( keyData - Keys.F1 ) ) ;
                            if ( Ctrl != null && Action != MainAction.Unknown )
                            {
                                ( ( MyUserControl ) Ctrl ).OnContextAction ( Action , Source ) ;
                                return true ;
                            }
                        }
                        break ;
                    case Keys.Tab:
                        // Tab is not consumed: only the direction is recorded for the grids, and
                        // base processing still moves the focus.
                        MyGrid.LastTabInfo = new MyLastTabInfo ( true ) ;
                        break ;
                    case Keys.Tab | Keys.Shift :
                        MyGrid.LastTabInfo = new MyLastTabInfo ( false ) ;
                        break ;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Depth-first, parent before its children; the first match wins. Needs p_TreeCtrl.
        /// </summary>
        public TreeNode FindTreeNode ( MyLayout Lay )
        {
            return _FindTreeNode ( p_TreeCtrl.p_TreeView.Nodes , Lay ) ;
        }
        private TreeNode _FindTreeNode ( TreeNodeCollection Nodes , MyLayout Lay )
        {
            foreach ( TreeNode Node in Nodes )
            {
                // this
                {
                    MyLayout LayChild = Node.Tag as MyLayout ;
                    if ( IsTreeNodeEqual ( Lay , LayChild ) ) return Node ;
                }

                // children
                if ( Node.Nodes.Count > 0 )
                {
                    TreeNode NodeFound = _FindTreeNode ( Node.Nodes , Lay ) ;
                    if ( NodeFound != null ) return NodeFound ;
                }
            }
            return null ;
        }
        private void _OnCancelBtnClick ( object sender , EventArgs e )
        {
            OnCancelBtnClick() ;
        }
        private void _OnAcceptBtnClick ( object sender , EventArgs e )
        {
            OnAcceptBtnClick() ;
        }

        /// <summary>
        /// Dialog locations are stored relative to the main window's top-left, and -1 means centre.
        /// Centring over a main window at Left 200, Width 1000 puts a 400-wide dialog at X = 200 +
        /// 300 = 500. The main form uses 100 instead.
        /// </summary>
        private void SetState()
        {
            if ( p_State.IsSet ( FormStateFlag.WindowState ) )       WindowState  = p_State.p_FormWindowState ;
            if ( p_State.IsSet ( FormStateFlag.LocationAndSize ) )
            {
                StartPosition   = FormStartPosition.Manual ;

                int X , Y ;
                if      ( p_State.p_Location.X == -1 )          X = p_State.p_FormID == FormID.Main ? 100 : Program.SaveMainRect.Left + ( Program.SaveMainRect.Width  - p_State.p_Size.Width  ) / 2 ; 
                else if ( p_State.p_FormID == FormID.Main )     X = p_State.p_Location.X ; 
                else                                            X = Program.SaveMainRect.Left + p_State.p_Location.X ; 
                if      ( p_State.p_Location.Y == -1 )          Y = p_State.p_FormID == FormID.Main ? 100 : Program.SaveMainRect.Top  + ( Program.SaveMainRect.Height - p_State.p_Size.Height ) / 2 ; 
                else if ( p_State.p_FormID == FormID.Main )     Y = p_State.p_Location.Y ; 
                else                                            Y = Program.SaveMainRect.Top + p_State.p_Location.Y ; 
                // The bounds keep the whole form inside the working area; with Right 1920 and
                // width 400, X may go no further than 1520.
                X = MyTools.Limit ( X , SystemInformation.WorkingArea.Left , SystemInformation.WorkingArea.Right  - p_State.p_Size.Width  ) ;
                Y = MyTools.Limit ( Y , SystemInformation.WorkingArea.Top  , SystemInformation.WorkingArea.Bottom - p_State.p_Size.Height ) ;

                Size     = p_State.p_Size ;
                Location = new Point ( X , Y ) ;

                MinimumSize = p_State.p_InitData.p_MinSize ;
                // A max size of 0 x 0 means no maximum and leaves MaximumSize untouched.
                if ( p_State.p_InitData.p_MaxSize.Width != 0 || p_State.p_InitData.p_MaxSize.Height != 0 ) MaximumSize = p_State.p_InitData.p_MaxSize ;
            }
            // The saved distance is clamped to the range the splitter accepts, since an
            // out-of-range SplitterDistance throws. For width 600, Panel2MinSize 100 and a saved
            // 550, the result is 500. Each flagged splitter must be bound through BindDialogCtrls
            // before InitDialog.
            if ( p_State.IsSet ( FormStateFlag.VerSplit1  ) ) p_VerSplit1.SplitterDistance = Math.Min ( Math.Max ( p_VerSplit1.Panel1MinSize , p_State.p_VerSplit1  ) , p_VerSplit1.Width  - p_VerSplit1.Panel2MinSize  ) ;
            if ( p_State.IsSet ( FormStateFlag.VerSplit2  ) ) m_VerSplit2    .SplitterDistance = Math.Min ( Math.Max ( m_VerSplit2    .Panel1MinSize , p_State.p_VerSplit2  ) , m_VerSplit2    .Width  - m_VerSplit2    .Panel2MinSize  ) ;
            if ( p_State.IsSet ( FormStateFlag.HorSplitA  ) ) m_HorSplitA    .SplitterDistance = Math.Min ( Math.Max ( m_HorSplitA    .Panel1MinSize , p_State.p_HorSplitA  ) , m_HorSplitA    .Height - m_HorSplitA    .Panel2MinSize  ) ;
            if ( p_State.IsSet ( FormStateFlag.HorSplitB  ) ) m_HorSplitB    .SplitterDistance = Math.Min ( Math.Max ( m_HorSplitB    .Panel1MinSize , p_State.p_HorSplitB  ) , m_HorSplitB    .Height - m_HorSplitB    .Panel2MinSize  ) ;
        }
        // the button row of a dialog: OK and Cancel at its right edge; the panel gets its width before its right-anchored buttons
        protected static void InitBtnPanel ( Panel Panel_Btn , Button Btn_OK , StrID TextOK , Button Btn_Cancel , int Width )
        {
            Btn_OK.Anchor               = AnchorStyles.Top | AnchorStyles.Right ;
            Btn_OK.Location             = new Point ( Width - 220 , 8 ) ;
            Btn_OK.Size                 = new Size ( 100 , 26 ) ;
            Btn_OK.Text                 = MyCult.GetStr ( TextOK ) ;
            Btn_OK.Name                 = "m_Btn_OK" ;
            Btn_OK.UseVisualStyleBackColor = true ;

            Btn_Cancel.Anchor           = AnchorStyles.Top | AnchorStyles.Right ;
            Btn_Cancel.Location         = new Point ( Width - 110 , 8 ) ;
            Btn_Cancel.Size             = new Size ( 100 , 26 ) ;
            Btn_Cancel.Text             = MyCult.GetStr ( StrID.Cancel ) ;
            Btn_Cancel.Name             = "m_Btn_Cancel" ;
            Btn_Cancel.DialogResult     = DialogResult.Cancel ;
            Btn_Cancel.UseVisualStyleBackColor = true ;

            Panel_Btn.Dock              = DockStyle.Bottom ;
            Panel_Btn.Size              = new Size ( Width , 42 ) ;
            Panel_Btn.Name              = "m_Panel_Btn" ;
            Panel_Btn.Controls.Add ( Btn_OK ) ;
            Panel_Btn.Controls.Add ( Btn_Cancel ) ;
        }
        public void BindDialogCtrls ( SplitContainer VerSplit1 )
        {
            p_VerSplit1 = VerSplit1 ;
        }
        public void BindDialogCtrls ( SplitContainer VerSplit1  , MyTextBox       TextBox_ErrDesc )
        {
            p_VerSplit1     = VerSplit1 ;
            m_TextBox_ErrDesc = TextBox_ErrDesc ;
        }
        public void BindDialogCtrls ( SplitContainer VerSplit1 , SplitContainer VerSplit2 )
        {
            p_VerSplit1     = VerSplit1 ;
            m_VerSplit2     = VerSplit2 ;
        }
        public void BindDialogCtrls ( SplitContainer VerSplit1 , SplitContainer VerSplit2 , SplitContainer HorSplitA , SplitContainer HorSplitB )
        {
            p_VerSplit1     = VerSplit1 ;
            m_VerSplit2     = VerSplit2 ;
            m_HorSplitA     = HorSplitA ;
            m_HorSplitB     = HorSplitB ;
        }
        public FormID p_FormID { get ; set ; }
        /// <summary>
        /// Main initialisation: the state is chosen per form class, then restored before the
        /// startup layout is shown. The worker parts are set up last.
        /// </summary>
        public void InitDialog ( FormID FormID , object IconObj , string Title , PictureBox PictureBox , Image LargeImage , 
                                 Button AcceptBtn, Button CancelBtn , MyStatusStrip  StatusStrip , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler     LayoutHandler , MyLayout     StartupLayout  , 
                                 BackgroundWorker BackWorker , FormFlag Flag )
        {
            p_FormID        = FormID ;
            m_Flag          = Flag ;
            p_StatusStrip   = StatusStrip ;

            switch ( MyCont_FormState.GetFormClass ( FormID ) )
            {
                // An unknown form class throws.
                case FormClass.WndUser: p_State = DbU_Cluster.GetFormState ( FormID ) ; break;
                case FormClass.ProjUser:
                    // Without a user record a fresh default state is used, and OnFormClosing then
                    // stores it nowhere.
                    if ( DbM_Cluster.M.p_Rec_User == null )
                         p_State = MyCont_FormState.New ( FormID ) ;
                    else p_State = DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_FormState [ FormID ] ;
                    break ;
                case FormClass.None:    p_State = MyCont_FormState.New ( FormID ) ; break;
                default:                throw new Exception () ;
            }

            // The type match is exact, so subclasses of Icon or Bitmap, and any other object, hide
            // the icon.
            if ( IconObj == null ) ShowIcon = false ;
            else
            if ( IconObj.GetType() == typeof ( Icon ) ) Icon = ( Icon ) IconObj ;
            else
            if ( IconObj.GetType() == typeof ( Bitmap ) ) Icon = Icon.FromHandle ( ( ( Bitmap ) IconObj ).GetHicon() ) ;
            else ShowIcon = false ;
            
            if ( Title == null ) Text = string.Empty ; 
            else                 Text = Title ;

            m_PictureBox    = PictureBox ;
            if ( PictureBox != null && LargeImage != null ) 
            {
                PictureBox.Image     = LargeImage ;
                PictureBox.SizeMode  = PictureBoxSizeMode.CenterImage ;
            }

            if ( AcceptBtn != null ) 
            {
                p_AcceptBtn           = AcceptBtn ;
                AcceptBtn.ForeColor   = MyAppearance.Color_TextForeColor ;
                AcceptButton          = (IButtonControl) AcceptBtn ;
            }
            if ( CancelBtn != null ) 
            {
                p_CancelBtn           = CancelBtn ;
                CancelButton          = (IButtonControl) CancelBtn ;
                CancelBtn.ForeColor   = MyAppearance.Color_TextForeColor ;
            }

            if ( p_State != null ) SetState();

            m_TextBox_ErrDesc = TextBox_ErrDesc ;
            m_ErrDescLayRef   = ErrDescLayRef   ;
            if ( m_ErrDescLayRef != null ) m_ErrDescLayRef.SplitterMoved += new SplitterEventHandler ( _OnSplitterMoved ) ;
            // The description box always starts hidden and empty.
            HideDescTextBox() ;

            p_LayoutHandler = LayoutHandler ;
            if ( p_LayoutHandler != null && StartupLayout != null )
            {
                p_LayoutHandler.OnChangeLayout ( StartupLayout , false , true , true ) ;
            }

            if ( IsFlagSet ( FormFlag.FormWorker ) )
            {
                m_FormWorker = new MyForm_Worker ( this ) ; 
            }
            m_BackWorker = BackWorker ;
            if ( BackWorker != null )
            {
                // The bar is only built here; OnAcceptBtnClick adds it to the status strip when
                // the work starts.
                m_ProgressBarHost                       = new MyNewToolStripProgressBar() ;
                m_ProgressBarHost.ProgressBar.AutoSize  = false ;
                m_ProgressBarHost.ProgressBar.Location  = new Point ( 10 , 10 ) ;
                // The initial maximum equals the bar width: a form 500 wide gives a 460 bar with
                // maximum 460.
                m_ProgBarMaxValue = m_ProgressBarHost.ProgressBar.Width = _GetProgBarWidth ();
                m_ProgressBarHost.ProgressBar.Height    = 24 ;
                m_ProgressBarHost.ProgressBar.Font      = MyAppearance.Font_GridBold ;
                m_ProgressBarHost.ProgressBar.Visible   = true ;
                m_ProgressBarHost.ProgressBar.MinValue  = 0 ;
                m_ProgressBarHost.ProgressBar.MaxValue  = _GetProgBarMaxValue() ;
                m_ProgressBarHost.ProgressBar.Value     = m_ProgressBarHost.ProgressBar.MinValue ;
                m_ProgressBarHost.ProgressBar.p_Color_BackGrnd 
                                            = Color.FromArgb ( 242 , 186 ,  53 ) ;
                m_ProgressBarHost.ProgressBar.p_UseDoubleBuffer = true ;
                BackWorker.DoWork                   += new DoWorkEventHandler             ( _DoWork            ) ;
                BackWorker.RunWorkerCompleted       += new RunWorkerCompletedEventHandler ( _OnRunWorkerCompleted ) ;
                // CancelAsync throws unless cancellation is supported, and OnFormClosing calls it.
                BackWorker.WorkerSupportsCancellation = true ;
            }
        }

        private int             m_ProgBarMaxValue = 100 ;
        private int             _GetProgBarWidth ()
        {
            // Form width minus 40, held between 40 and 800: width 300 gives 260, width 1000 gives
            // 800, width 60 gives 40.
            return Math.Min ( Math.Max ( Width - 40 , 40 ) , 800  ) ;
        }
        private int             _GetProgBarMaxValue () 
        {
            // The requested maximum is capped at the bar width, or at 100 when the bar is
            // narrower, so a step never moves less than about a pixel. On a 460 bar, a request of
            // 5000 gives 460 and a request of 50 stays 50.
            return Math.Min ( m_ProgBarMaxValue , Math.Max ( m_ProgressBarHost.ProgressBar.Width , 100 ) ) ;
        }
        private void            _DoWork             ( object sender , DoWorkEventArgs             e )
        {
            // Runs on a thread-pool thread, so overrides must reach controls through ThreadSave.
            OnBackWorker_DoWork () ;
        }
        private void            _OnRunWorkerCompleted ( object sender , RunWorkerCompletedEventArgs e )
        {
            // On error the dialog stays open, the bar is removed and Accept is enabled again for a
            // retry; success and cancellation both close.
            if ( e.Error != null )
            {
                MessageBox.Show ( this , e.Error.Message , Text , MessageBoxButtons.OK , MessageBoxIcon.Error ) ;
                if ( p_StatusStrip != null ) p_StatusStrip.Items.Remove ( m_ProgressBarHost ) ;
                if ( p_AcceptBtn != null ) p_AcceptBtn.Enabled = true ;
                return ;
            }
            Close() ;
        }
        public void             ThreadSave              ( MethodInvoker Delegate )
        {
            // Invoke is synchronous: a worker thread waits here until the UI thread has run the
            // delegate.
            if ( InvokeRequired ) Invoke ( new MethodInvoker ( Delegate ) ) ;
            else Delegate.Invoke() ;
        }
        public void             ThreadSave_SetProgressText          ( string s )
        {
            // Each call advances one step and wraps to MinValue after MaxValue.
            ThreadSave ( delegate { 
                // ProgressBar.Step 은 정확히 원하는 값대로 되지 않음.
                // 1. 진행도에 따라 속도가 다르면 원하는 바가 안됨.
                // 2. MaxValue 에 도달했어도 처음으로 돌아가지 않음.
                // 그러므로 원하는 값대로 돌아가도록 어쩔 수 없이 아래와 같은 코드가 필요함.
                if ( m_ProgressBarHost.ProgressBar.Value < m_ProgressBarHost.ProgressBar.MaxValue ) m_ProgressBarHost.ProgressBar.Value += 1 ; 
                else                                                                                 m_ProgressBarHost.ProgressBar.Value  = m_ProgressBarHost.ProgressBar.MinValue ; 
                m_ProgressBarHost.ProgressBar.NewDisplayText = s ; 
            } ) ;
        }
        public void             ThreadSave_SetProgressMaxValue ( int Max )
        {
            ThreadSave ( delegate {
                // The requested maximum is kept so resizing can recompute the cap from it.
                m_ProgBarMaxValue = Max ;
                m_ProgressBarHost.ProgressBar.MaxValue = _GetProgBarMaxValue () ;
            } ) ;
        }
        private void            _OnSplitterMoved  ( object sender , SplitterEventArgs e ) 
        {
            AdjustErrDescLocationAndSize() ;
        }
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage , 
                                 Button AcceptBtn , Button CancelBtn , MyStatusStrip StatusStrip , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler LayoutHandler , LayoutID StartupID , BackgroundWorker BackWorker )
        {
            InitDialog ( FormID , TitleImage, Title , PictureBox , LargeImage , 
                         AcceptBtn , CancelBtn , StatusStrip , TextBox_ErrDesc , ErrDescLayRef , 
                         LayoutHandler , new MyLayout ( StartupID ) , BackWorker ,
                         FormFlag.None );
        }
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage , 
                                 Button AcceptBtn , Button CancelBtn , MyStatusStrip StatusStrip , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler LayoutHandler , MyLayout StartupLayout )
        {
            InitDialog ( FormID , TitleImage , Title , PictureBox , LargeImage ,
                         AcceptBtn , CancelBtn , StatusStrip , TextBox_ErrDesc , ErrDescLayRef ,
                         LayoutHandler , StartupLayout , null , FormFlag.None ) ;
        }
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage ,
                                 Button AcceptBtn , Button CancelBtn , MyStatusStrip StatusStrip , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler LayoutHandler , LayoutID StartupID )
        {
            InitDialog ( FormID , TitleImage, Title , PictureBox , LargeImage , 
                         AcceptBtn , CancelBtn , StatusStrip , TextBox_ErrDesc , ErrDescLayRef , 
                         LayoutHandler , new MyLayout(StartupID ) , null , FormFlag.None );
        }
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage ,
                                 Button AcceptBtn , Button CancelBtn , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler LayoutHandler , LayoutID StartupID )
        {
            InitDialog ( FormID , TitleImage , Title , PictureBox , LargeImage ,
                         AcceptBtn , CancelBtn , null , TextBox_ErrDesc , ErrDescLayRef ,
                         LayoutHandler , new MyLayout ( StartupID ) , null , FormFlag.None ) ;
        }
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage ,
                                 Button AcceptBtn , Button CancelBtn , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler LayoutHandler , LayoutID StartupID , FormFlag Flag )
        {
            InitDialog ( FormID , TitleImage , Title , PictureBox , LargeImage ,
                         AcceptBtn , CancelBtn , null , TextBox_ErrDesc , ErrDescLayRef ,
                         LayoutHandler , new MyLayout ( StartupID ) , null , Flag ) ;
        }
        /// <summary>
        /// With no startup layout the handler's layout is not changed.
        /// </summary>
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage ,
                                 Button AcceptBtn , Button CancelBtn , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef , 
                                 MyLayoutHandler LayoutHandler )
        {
            InitDialog ( FormID , TitleImage , Title , PictureBox , LargeImage ,
                         AcceptBtn , CancelBtn , null , TextBox_ErrDesc , ErrDescLayRef ,
                         LayoutHandler , null , null , FormFlag.None ) ;
        }
        public void InitDialog ( FormID FormID , Image TitleImage , string Title , PictureBox PictureBox , Image LargeImage , 
                                 Button AcceptBtn , Button CancelBtn , bool UseWaitCursor , MyTextBox TextBox_ErrDesc , SplitContainer ErrDescLayRef )
        {
            InitDialog ( FormID , TitleImage , Title , PictureBox , LargeImage , 
                         AcceptBtn , CancelBtn , null , TextBox_ErrDesc , ErrDescLayRef , 
                         null , null , null , FormFlag.None ) ;
        }
        public void InitDialog ( FormID FormID , Icon TitleIcon , string Title , MyLayoutHandler LayoutHandler , LayoutID StartupID )
        {
            InitDialog ( FormID , TitleIcon, Title , null , null , null , null , null , null , null , LayoutHandler , new MyLayout ( StartupID ) , null , FormFlag.None ) ;
        }
        public void InitDialog ( FormID FormID , MyLayoutHandler LayoutHandler , LayoutID StartupID , FormFlag Flag )
        {
            InitDialog ( FormID , null , null , null , null , null , null , null , null , null , LayoutHandler , new MyLayout ( StartupID ) , null , Flag ) ;
        }
        /// <summary>
        /// With a busy form worker, closing is refused. Under FormWorker_NoCloseWhenBusy only
        /// cancellation is requested; otherwise close-pending is set once and each user control is
        /// told, and repeated close attempts notify nobody.
        /// </summary>
        protected override void OnFormClosing ( FormClosingEventArgs e )
        {
            if ( m_FormWorker != null && m_FormWorker.p_Busy )
            {
                e.Cancel = true ;

                if ( IsFlagSet ( FormFlag.FormWorker_NoCloseWhenBusy ) )
                    m_FormWorker.p_IsCancellationPending = true;
                else
                {
                    if ( !m_FormWorker.p_ClosePending )
                    {
                        m_FormWorker.p_ClosePending = true ;
                        ForEach_UserControl ( (Ctrl) => { Ctrl.OnWorker_FormClosing() ; } ) ;
                    }
                }
            }
            else
            {
                // 백그라운드 워커 취소
                if ( m_BackWorker != null && m_BackWorker.IsBusy )
                {
                    m_BackWorker.CancelAsync() ;
                    // CancelAsync only sets CancellationPending, which OnBackWorker_DoWork must
                    // check itself. IsBusy is cleared in the completion callback posted to this UI
                    // thread, so DoEvents is what lets this loop end; _OnRunWorkerCompleted runs
                    // inside it.
                    while ( m_BackWorker.IsBusy )
                    {
                        Thread.Sleep ( 10 ) ;
                        Application.DoEvents() ;
                    }
                }

                // Size is stored only from the Normal state when the window state is also tracked,
                // so a maximized size never replaces the restored one.
                if ( p_State.IsSet ( FormStateFlag.WindowState ) )      p_State.p_FormWindowState = WindowState ;
                if ( p_State.IsSet ( FormStateFlag.LocationAndSize ) ) 
                {
                    if ( p_State.IsSet ( FormStateFlag.WindowState ) )
                    {
                        if ( WindowState == FormWindowState.Normal ) p_State.p_Size = Size ;
                    }
                    else
                    {
                        p_State.p_Size = Size ;
                    }

                    // Stored relative to the main window, mirroring SetState: main Left 200,
                    // dialog at 500 gives 300.
                    if ( p_State.p_FormID == FormID.Main ) p_State.p_Location = Location ;
                    else                                   p_State.p_Location = new Point ( Location.X - Program.SaveMainRect.Left , Location.Y - Program.SaveMainRect.Top ) ;
                }
                // A hidden splitter keeps its previously stored distance.
                if ( p_State.IsSet ( FormStateFlag.VerSplit1   ) && p_VerSplit1.Visible ) p_State.p_VerSplit1 = p_VerSplit1 .SplitterDistance ;
                if ( p_State.IsSet ( FormStateFlag.VerSplit2   ) && m_VerSplit2.Visible ) p_State.p_VerSplit2 = m_VerSplit2 .SplitterDistance ;
                if ( p_State.IsSet ( FormStateFlag.HorSplitA   ) && m_HorSplitA.Visible ) p_State.p_HorSplitA = m_HorSplitA .SplitterDistance ;
                if ( p_State.IsSet ( FormStateFlag.HorSplitB   ) && m_HorSplitB.Visible ) p_State.p_HorSplitB = m_HorSplitB .SplitterDistance ;

                if ( p_LayoutHandler != null )
                {
                    e.Cancel = false ;  // Handler 에서 Cancel = true 가 필요하면 명시적으로 처리하시오

                    // Runs before the state is stored below; the main form's handler is not closed
                    // here.
                    p_LayoutHandler.OnGetState();
                    if ( p_State.p_FormID != FormID.Main ) p_LayoutHandler.OnClose();
                }
                switch ( MyCont_FormState.GetFormClass ( p_State.p_FormID ) )
                {
                    case FormClass.WndUser:  DbU_Cluster.SetFormState ( p_State ) ; break;
                    case FormClass.ProjUser:
                        // Project user state is kept only while a user record exists.
                        if ( DbM_Cluster.M.p_Rec_User != null )
                        DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_FormState[p_State.p_FormID] = p_State;
                        break ;
                    case FormClass.None:     break ;
                    default:                throw new Exception () ;
                }
                // Reached only on the non-busy path, so FormClosing subscribers are not raised
                // while the form worker is busy.
                base.OnFormClosing ( e );
            }
        }
        /// <summary>
        /// Keeps the right edge fixed and moves the left edge 12 pixels past the reference split's
        /// Panel2 or the picture box, whichever lies further right. Left 100, width 300 (right
        /// 400), x1 150, x2 130 gives left 162 and width 238, still ending at 400.
        /// </summary>
        private void AdjustErrDescLocationAndSize() 
        {
            if ( m_TextBox_ErrDesc != null )
            {
                int w   = m_TextBox_ErrDesc.Left ;
                int x1  = 0 ;
                int x2  = 0 ;
                if      ( m_ErrDescLayRef != null ) x1 = m_ErrDescLayRef.Panel2.Location.X ;
                if      ( m_PictureBox != null )    x2 = m_PictureBox.Location.X + m_PictureBox.Width ;
                m_TextBox_ErrDesc.Left = Math.Max ( x1 , x2 ) + 12 ;
                m_TextBox_ErrDesc.Width += w - m_TextBox_ErrDesc.Left ;
            }
        }
        public void ShowDescTextBox ( string Msg , TextBoxDisplayStyle Style )
        {
            if ( m_TextBox_ErrDesc == null ) return ;
            AdjustErrDescLocationAndSize() ;
            m_TextBox_ErrDesc.p_TextBox.Text = Msg ;
            m_TextBox_ErrDesc.p_TextBox.ReadOnly = true ;
            m_TextBox_ErrDesc.p_TextBox.Multiline = true ;
            m_TextBox_ErrDesc.p_DisplayStyle = Style ;
            m_TextBox_ErrDesc.Show();
            m_TextBox_ErrDesc.Update();
        }
        public void HideDescTextBox ()
        {
            if ( m_TextBox_ErrDesc == null ) return ;
            m_TextBox_ErrDesc.p_TextBox.Text        = string.Empty ;
            m_TextBox_ErrDesc.p_TextBox.ReadOnly    = true ;
            m_TextBox_ErrDesc.p_DisplayStyle        = TextBoxDisplayStyle.Normal ;
            m_TextBox_ErrDesc.Hide();
            m_TextBox_ErrDesc.Update();
        }
        /// <summary>
        /// Renders only when a preview control holds a MyPrintDoc, and only when forced or the
        /// control reports it is needed. Needs a layout handler.
        /// </summary>
        public void RenderPreview ( bool ForceNewRendering )
        {
            MyCtrl_Print_Preview PreviewCtrl = p_LayoutHandler.GetUserCtrl_First<MyCtrl_Print_Preview> () ;
            if ( PreviewCtrl != null )
            {
                MyPrintDoc PrintDoc = PreviewCtrl.FindParam <MyPrintDoc> () ;
                if ( PrintDoc != null )
                {
                    if ( ForceNewRendering || PreviewCtrl.IsRenderingRequired ( PrintDoc ) )
                    {
                        PrintDoc.RenderPreview ( this ) ;
                    }
                }
            }
        }
        public void RenderPreview_Force()
        {
            RenderPreview ( true ) ;
        }

        /// <summary>
        /// The flags mean different things per type: a CheckBox follows !ReadOnly and ignores
        /// Enabled, a RadioButton ignores ReadOnly and Clear, and other types are left untouched.
        /// </summary>
        public static void ControlHelper ( Control c , bool ReadOnly , bool Enabled , bool Clear , bool BtnEnabled )
        {
            switch ( MyTypes.GetTypeID(c) )
            {
                case TypeID.MyLabel:
                    MyLabel lbl = (MyLabel) (object) c ;
                    lbl.Enabled = Enabled ;
                    if ( Clear ) lbl.Text = string.Empty ;
                    if ( lbl.p_BtnInfo != null ) 
                    {
                        foreach ( MyCommonCtrlBtnInfo b in lbl.p_BtnInfo ) 
                        {
                                b.p_IsEnabled = BtnEnabled ; 
                        }
                    }
                    lbl.Update();
                    break ;
                case TypeID.MyTextBox:
                    MyTextBox tb = (MyTextBox) (object) c ;
                    tb.Enabled = Enabled ;
                    tb.p_TextBox.Enabled = Enabled ;
                    tb.p_TextBox.ReadOnly = ReadOnly;
                    // Scroll bars are shown only while enabled.
                    if ( tb.p_TextBox.Multiline ) tb.p_TextBox.ScrollBars = Enabled ? ScrollBars.Vertical : ScrollBars.None ;
                    if ( Clear ) tb.p_TextBox.Text = string.Empty ;
                    tb.p_BtnEnabled = BtnEnabled;
                    tb.Update();
                    break;
                case TypeID.MyComboBox:
                    MyComboBox cb = ( MyComboBox ) ( object ) c ;
                    cb.p_ReadOnly = ReadOnly ;
                    cb.p_Enabled  = Enabled ;
                    if ( Clear ) cb.SelectedIndex = -1 ;
                    cb.Update();
                    break;
                case TypeID.MyComboBoxWithButton:
                    MyComboBoxWithButton cbb = ( MyComboBoxWithButton ) ( object ) c ;
                    cbb.ComboBox_ReadOnly = ReadOnly ;
                    cbb.ComboBox_Enabled = Enabled ;
                    if ( Clear ) cbb.ComboBox_SelectedIndex = -1 ;
                    cbb.Btn_Enabled    = BtnEnabled ;
                    cbb.Update();
                    break;
                case TypeID.RadioButton:
                    RadioButton rb = ( RadioButton ) ( object ) c ;
                    rb.Enabled = Enabled ;
                    rb.Update();
                    break;
                case TypeID.CheckBox:
                    CheckBox ck = ( CheckBox ) ( object ) c ;
                    ck.Enabled = ! ReadOnly ;
                    if ( Clear ) ck.Checked = false ;
                    ck.Update();
                    break;
                case TypeID.MyPictureBox:
                    MyPictureBox pb = ( MyPictureBox ) ( object ) c ;
                    pb.p_DisplayStyle = Enabled ? PictureBoxDisplayStyle.NoFrame : PictureBoxDisplayStyle.GrayOut ;
                    if ( Clear ) pb.p_Image = null ;
                    pb.Update();
                    break;
            }
        }
        public static void ControlHelper ( Control c , bool ReadOnly , bool Enabled , bool Clear )
        {
            // Embedded buttons follow Enabled.
            ControlHelper ( c , ReadOnly , Enabled , Clear , Enabled );
        }

        public bool Worker_IsInitialized ()
        {
            return m_FormWorker != null ;
        }
        public void Worker_Start ( ThreadWorker_Job Job , int MinWait , bool CloseFormWhenCompleted , object Param )
        {
            if ( m_FormWorker == null )
            {
                // Without FormFlag.FormWorker the job never starts; only a debug message is shown.
                MyEnvironment.ShowDebugMsgBox ( "ThreadWorker not initialized" ) ;
            }
            else
            {
                m_FormWorker.Start ( Job , MinWait , CloseFormWhenCompleted , Param ) ;
            }
        }
        public void ForEach_UserControl_Invoke ( Action<MyUserControl> action )
        {
            if ( p_LayoutHandler == null ) 
            {
                MyEnvironment.ShowDebugMsgBox ( "LayoutHandler not initialized" ) ;
                return ;
            }
            using ( MyList<MyUserControl> Ctrls = p_LayoutHandler.GetUserControl<MyUserControl>() )
            {
                foreach ( MyUserControl Ctrl in Ctrls )
                {
                    // One blocking Invoke per control, for calls from a worker thread; each action
                    // runs on the UI thread.
                    Invoke ( new MethodInvoker ( () => { action.Invoke ( Ctrl ) ; } ) ) ;
                }
            }
        }
        public void ForEach_UserControl ( Action<MyUserControl> action )
        {
            if ( p_LayoutHandler == null ) 
            {
                MyEnvironment.ShowDebugMsgBox ( "LayoutHandler not initialized" ) ;
                return ;
            }
            using ( MyList<MyUserControl> Ctrls = p_LayoutHandler.GetUserControl<MyUserControl>() )
            {
                foreach ( MyUserControl Ctrl in Ctrls )
                {
                    action.Invoke ( Ctrl );
                }
            }
        }
        public void Worker_Cancel()
        {
            // Only requests cancellation; the running job must check it.
            if ( m_FormWorker != null ) m_FormWorker.p_IsCancellationPending = true ;
        }
    }
}
