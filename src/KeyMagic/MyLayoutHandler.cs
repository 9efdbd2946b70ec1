/*
 * Switches the form between layouts by swapping the user controls hosted in a fixed set of panels,
 * and drives each hosted control through its data cycle. OnChangeLayout reads back and saves the
 * outgoing controls' data. It then has MyUserCtrl_Info build a MyPanel_Info per panel to decide
 * whether a control is kept, replaced, created or dropped. Finally it runs each new or kept
 * control through state restore, instance-data setup, init or refresh, heavy loading and writing.
 * The panel, toolbar and control-ID arrays are parallel and indexed together. The other On*
 * methods fan one call out to the controls found in the panels, and the GetUserControl overloads
 * find those controls by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using System.Collections.ObjectModel;
using KeyMagic.Print;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic
{
    public class MyLayoutHandler
    {
        /// <summary>
        /// Indexed in step with m_pan: entry i is the key the new layout is asked with for the
        /// control type of panel i, so it must be at least as long as m_pan.
        /// </summary>
        private UserCtrlID[] m_UserCtrlID;
        /// <summary>
        /// Host panels; null entries are allowed and are skipped whenever the panels are walked.
        /// </summary>
        private Panel[] m_pan;
        /// <summary>
        /// Toolbar for the panel at the same index; entries may be null.
        /// </summary>
        private ToolStrip[] m_ts;
        /// <summary>
        /// Set while OnChangeLayout rebuilds the panels so that a layout change requested from
        /// inside a control callback is ignored; the finally block clears it.
        /// </summary>
        private bool m_Locked;
        /// <summary>
        /// Caller-managed data keyed by instance ID; the layout change itself never reads or writes
        /// it.
        /// </summary>
        private Dictionary<Guid, object> m_InstanceDataDict = new Dictionary<Guid, object>();
        private Guid m_LastInstanceDataID;
        /// <summary>
        /// Layout last applied to the end; starts as Unknown and is passed as the old layout to the
        /// change predicate.
        /// </summary>
        private MyLayout m_LastLayout;
        private MyForm m_Form;
        /// <summary>
        /// Decides from the old and the new layout whether a change request goes ahead.
        /// </summary>
        private ShouldChangeLayout m_ShouldChangeLayout;

        public MyLayoutHandler(MyForm Form, UserCtrlID[] UserCtrlID, Panel[] pan, ToolStrip[] ts, ShouldChangeLayout ShouldChangeLayout)
        {
            this.p_IsClosing = false;
            this.m_Form = Form;
            this.m_Locked = false;
            this.m_LastInstanceDataID = Guid.NewGuid();
            this.m_LastLayout = new MyLayout(LayoutID.Unknown);
            this.m_ShouldChangeLayout = ShouldChangeLayout;
            this.m_UserCtrlID = UserCtrlID;
            this.m_pan = pan;
            // Without toolbars an all-null array the length of pan is used, so m_ts[i] stays valid
            // for each panel index in OnChangeLayout.
            if (ts == null)
            {
                this.m_ts = new ToolStrip[pan.Length];
            }
            else
            {
                this.m_ts = ts;
            }
        }

        /// <summary>
        /// Uses the always-change predicate, so each request with a known layout ID rebuilds the
        /// panels even when the layout is the same.
        /// </summary>
        public MyLayoutHandler(MyForm Form, UserCtrlID[] UserCtrlID, Panel[] pan, ToolStrip[] ts)
            : this(Form, UserCtrlID, pan, ts, new ShouldChangeLayout(_ShouldChange_Always))
        {


        }


        /// <summary>
        /// Goes ahead only when CompareTo reports the layouts as unequal, so a repeated request for
        /// the current layout is ignored.
        /// </summary>
        private static bool _ShouldChange_WhenDifferent(MyLayout A, MyLayout B)
        {
            return A.CompareTo(B) != 0;
        }

        private static bool _ShouldChange_Always(MyLayout A, MyLayout B)
        {
            return true;
        }

        /// <summary>
        /// Each read wraps the predicate in a new delegate, ready to pass to the five-argument
        /// constructor.
        /// </summary>
        public static ShouldChangeLayout ShouldChange_Always
        {
            get
            {
                return new ShouldChangeLayout(_ShouldChange_Always);
            }
        }

        public static ShouldChangeLayout ShouldChange_WhenDifferent
        {
            get
            {
                return new ShouldChangeLayout(_ShouldChange_WhenDifferent);
            }
        }

        public MyForm p_Form
        {
            get
            {
                return this.m_Form;
            }
        }

        /// <summary>
        /// Returns null both for an unknown ID and for an ID stored with a null value.
        /// </summary>
        public object GetData(Guid InstanceID)
        {
            object obj;
            if (this.m_InstanceDataDict.TryGetValue(InstanceID, out obj))
            {
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Exposes the live dictionary, so entries changed through it bypass the check in AddData.
        /// </summary>
        public Dictionary<Guid, object> p_InstanceDataDict
        {
            get { return m_InstanceDataDict; }
        }

        /// <summary>
        /// Keeps the first value stored for an ID: a later call with the same ID does nothing while
        /// the stored value is non-null.
        /// </summary>
        public void AddData(Guid InstanceID, object Data)
        {
            if (this.GetData(InstanceID) == null)
            {
                this.m_InstanceDataDict.Add(InstanceID, Data);
            }
        }

        public void RemData(Guid InstanceID)
        {
            this.m_InstanceDataDict.Remove(InstanceID);
        }

        public LayoutID GetCurrentLayID()
        {
            return m_LastLayout.p_ID;
        }

        public MyLayout GetCurrentLay()
        {
            return m_LastLayout;
        }

        /// <summary>
        /// Requests are dropped while another change is running, when the ID is Unknown, or when
        /// the predicate says no. ReadData makes the current controls' data be read back first, and
        /// a failed read cancels the change; SelectInTree adds SelectTree to the flag sent to each
        /// control; SetFocus is handed to OnHeavyLoadData.
        /// </summary>
        public void OnChangeLayout(MyLayout Lay, bool SelectInTree, bool ReadData, bool SetFocus)
        {
            MyLayout lay_New = Lay;
            if (!m_Locked)
            {
                if (lay_New.p_ID != LayoutID.Unknown)
                {
                    Cursor oldCursor = null;
                    // Start time for the minimum wait-cursor duration enforced in finally.
                    DateTime dtBeg = DateTime.Now;
                    try
                    {
                        // Returning here leaves oldCursor null, so finally skips the cursor delay
                        // and only clears the lock.
                        if (!m_ShouldChangeLayout(m_LastLayout, lay_New))
                        {
                            return;
                        }
                        // Locked before any control callback runs, so a callback that asks for
                        // another layout returns at once instead of nesting.
                        m_Locked = true;
                        oldCursor = Cursor.Current;
                        Cursor.Current = Cursors.WaitCursor;
                        // The outgoing controls' data is read back and stored only while the
                        // database is open; otherwise this step is skipped and the old controls
                        // are replaced directly.
                        if (DbM_Cluster.M != null && DbM_Cluster.M.m_IsOpen)
                        {
                            if (ReadData)
                            {
                                // A control reporting an incomplete read cancels the whole change;
                                // finally still restores the cursor and the lock, and m_LastLayout
                                // keeps the old layout.
                                if (!this.OnReadData())
                                {
                                    return;
                                }
                            }
                            // Each outgoing control captures its state and saves its data;
                            // Data-type controls also write their instance data to the database.
                            foreach (Panel p in from x in m_pan where x != null select x)
                            {
                                MyUserControl ctrl = GetUserControl(p, typeof(MyUserControl));
                                if (ctrl != null)
                                {
                                    ctrl.OnGetState();
                                    ctrl.OnSaveData();
                                    if (ctrl.p_DataHandlingType == DataHandlingType.Data)
                                    {
                                        IMyUserCtrlInstanceData data = ctrl.p_InstanceData as IMyUserCtrlInstanceData;
                                        if (data != null)
                                        {
                                            data.SaveToDb();
                                        }
                                    }
                                }
                            }
                        }
                        // Prepared before the control types are queried from it below.
                        lay_New.InitDynamic();
                        // One record per non-null panel compares the control now in the panel with
                        // the type the new layout wants there.
                        MyUserCtrl_Info ctrlInfo = new MyUserCtrl_Info(this.m_Form);
                        for (int i = 0; i < m_pan.Length; i++)
                        {
                            if (m_pan[i] != null)
                            {
                                ctrlInfo.AddPanelInfo(new MyPanel_Info(m_pan[i], m_ts[i], GetUserControl(m_pan[i], typeof(MyUserControl)), lay_New.GetUserCtrlType(m_UserCtrlID[i])));
                            }
                        }
                        // Removes outgoing controls and sizes panels before any new control is
                        // created, so new controls are built against final panel sizes.
                        ctrlInfo.HandlePanels(lay_New);
                        for (int j = 0; j < m_pan.Length; j++)
                        {
                            if (m_pan[j] != null)
                            {
                                MyPanel_Info info = ctrlInfo.GetPanelInfo(m_pan[j]);
                                // Fresh init data per panel ties the control to the new layout,
                                // its toolbar and this handler, for kept controls as well as new
                                // ones.
                                MyUserCtrlInitData dataInit = new MyUserCtrlInitData(lay_New, m_ts[j], this);
                                MyUserControl ctrlNew = null;
                                MyToolStrip ts = info.m_Ts as MyToolStrip;
                                if (ts != null)
                                {
                                    // The toolbar is set back to normal appearance on every
                                    // change, also when the control in its panel is kept.
                                    ts.Appearance_Swap(ToolStripAppearance.Normal);
                                }
                                // Three outcomes from the record: create a new control, drop the
                                // old one and leave the panel empty, or keep the old control and
                                // hand it the new init data.
                                if (info.m_New_Create)
                                {
                                    ctrlNew = info.NewCtrl(m_Form, dataInit);
                                    if (m_pan[j] != null)
                                    {
                                        // Init data and saved state are applied before the control
                                        // is added to the panel.
                                        ctrlNew.p_InitData = dataInit;
                                        ctrlNew.OnSetState();
                                        m_pan[j].Controls.Add(ctrlNew);
                                    }
                                }
                                else if (info.m_Old_Remove)
                                {
                                    ctrlNew = null;
                                }
                                else
                                {
                                    ctrlNew = info.m_Ctrl_Old;
                                    if (ctrlNew != null)
                                    {
                                        ctrlNew.p_InitData = dataInit;
                                        ctrlNew.OnSetState();
                                    }
                                }
                                if (ctrlNew != null)
                                {
                                    // The rest runs in a fixed order for created and kept controls
                                    // alike: code init, print-control initialization,
                                    // data-handling registration, instance data, init or refresh,
                                    // then the program event.
                                    ctrlNew.OnInitCode();
                                    IMyPrint_Ctrl printCtrl = ctrlNew as IMyPrint_Ctrl;
                                    if (printCtrl == null)
                                    {
                                        if (MyEnvironment.p_IsWorkstation_Intern && ctrlNew.ToString().StartsWith("MyCtrl_Print"))
                                        {
                                            MyEnvironment.ShowDebugMsgBox("IMyPrint_Ctrl not implemented");
                                        }
                                    }
                                    else
                                    {
                                        printCtrl.Ensure_Initialization();
                                    }
                                    // Reset to No so a control that registers nothing in
                                    // OnRegisterDataHandlingType ends up with No, even a kept
                                    // control that had registered a type before.
                                    ctrlNew.p_DataHandlingType = DataHandlingType.No;
                                    ctrlNew.OnRegisterDataHandlingType();
                                    bool LoadIsCallNeccessary = false;
                                    // Every branch clears the instance data; only Data lets the
                                    // control create new instance data, and only a non-null result
                                    // makes Load run after OnInstanceDataSet. Example: a kept Data
                                    // control gets a fresh instance-data object rather than its
                                    // previous one.
                                    switch (ctrlNew.p_DataHandlingType)
                                    {
                                        case DataHandlingType.No:
                                            ctrlNew.p_InstanceData = null;
                                            break;
                                        case DataHandlingType.KeepData:
                                            ctrlNew.p_InstanceData = null;
                                            break;
                                        case DataHandlingType.Data:
                                            ctrlNew.p_InstanceData = null;
                                            ctrlNew.OnSetNewInstanceData();
                                            if (ctrlNew.p_InstanceData != null)
                                            {
                                                LoadIsCallNeccessary = true;
                                            }
                                            break;
                                        case DataHandlingType.ReadWrite:
                                            ctrlNew.p_InstanceData = null;
                                            break;
                                    }
                                    // The back link is set before OnInstanceDataSet so that
                                    // control and data already reference each other when the
                                    // control reacts.
                                    if (ctrlNew.p_InstanceData != null)
                                    {
                                        IMyUserCtrlInstanceData data = ctrlNew.p_InstanceData as IMyUserCtrlInstanceData;
                                        if (data != null)
                                        {
                                            data.p_UserCtrl = ctrlNew;
                                        }
                                    }
                                    ctrlNew.OnInstanceDataSet();
                                    if (LoadIsCallNeccessary)
                                    {
                                        IMyUserCtrlInstanceData data = ctrlNew.p_InstanceData as IMyUserCtrlInstanceData;
                                        if (data != null)
                                        {
                                            data.Load();
                                        }
                                    }
                                    // New controls set up their child controls from scratch; kept
                                    // controls only refresh them.
                                    if (info.m_New_Create)
                                    {
                                        ctrlNew.OnInitCtrls();
                                    }
                                    else
                                    {
                                        ctrlNew.OnRefreshCtrls();
                                    }
                                    // Example: a kept control with SelectInTree true receives
                                    // Refresh | SelectTree; a new one without it receives Init.
                                    CtrlFlag flagIni = info.m_New_Create ? CtrlFlag.Init : CtrlFlag.Refresh;
                                    if (SelectInTree)
                                    {
                                        flagIni |= CtrlFlag.SelectTree;
                                    }
                                    ctrlNew.OnProgEventCtrl(this, flagIni);
                                    ctrlNew.OnCtrlAdded();
                                }
                            }
                        }
                        // Heavy loading and writing data into the controls run over all panels
                        // only after every panel is set up; the layout is then recorded as
                        // current.
                        OnHeavyLoadData(SetFocus);
                        OnWriteData();
                        m_LastLayout = lay_New;
                        return;
                    }
                    catch (Exception ex)
                    {
                        // A failure ends the change with the message shown only on internal
                        // workstations; m_LastLayout keeps the previous layout, although panels
                        // handled before the failure already hold their new controls.
                        if (MyEnvironment.p_IsWorkstation_Intern)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                        return;
                    }
                    finally
                    {
                        if (oldCursor != null)
                        {
                            // 100 * 10000 ticks is 100 ms. Example: a change that took 30 ms
                            // sleeps 70 ms so the wait cursor is visible before the old cursor
                            // returns.
                            TimeSpan minDuration = new TimeSpan(100 * 10000L);
                            TimeSpan duration = DateTime.Now - dtBeg;
                            if (duration < minDuration)
                            {
                                System.Threading.Thread.Sleep((int)(minDuration - duration).TotalMilliseconds);
                            }
                            Cursor.Current = oldCursor;
                        }
                        m_Locked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a layout from the ID and parameters and applies it without tree selection, with
        /// data read-back and with focus.
        /// </summary>
        public void OnChangeLayout(LayoutID NewLayID, params object[] Param)
        {
            this.OnChangeLayout(new MyLayout(NewLayID, Param), false, true, true);
        }

        public void OnChangeLayout(LayoutID NewLayID)
        {
            this.OnChangeLayout(NewLayID, null);
        }

        /// <summary>
        /// Only the first tree control found is asked to move up; false when no panel hosts a tree
        /// control.
        /// </summary>
        public bool OnChangeLayoutToParent()
        {
            foreach (MyUserControl c in GetUserControl(typeof(MyCtrl_Tree)))
            {
                return ((MyCtrl_Tree)c).TreeMoveUp();
            }
            return false;
        }

        public void OnSetInitialFocus()
        {
            foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
            {
                ctrl.OnSetInitialFocus();
            }
        }

        public void OnCtrlRemoving()
        {
            foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
            {
                ctrl.OnCtrlRemoving();
            }
        }

        /// <summary>
        /// Sets the closing flag first so the read, write, save, state and heavy-load fan-outs
        /// become no-ops, then disposes each hosted control.
        /// </summary>
        public void OnClose()
        {
            this.p_IsClosing = true;
            foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
            {
                ctrl.Dispose();
            }
        }

        /// <summary>
        /// Returns false at the first control whose read is incomplete, leaving later controls
        /// unread; true while closing or when every read succeeds. Controls with handling type No
        /// are not asked.
        /// </summary>
        public bool OnReadData(ReadReason Reason)
        {
            if (!this.p_IsClosing)
            {
                foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
                {
                    bool AllRead = true;
                    switch (ctrl.p_DataHandlingType)
                    {
                        case DataHandlingType.Data:
                            AllRead = ctrl.OnReadCtrlData(Reason);
                            IMyUserCtrlInstanceData data = ctrl.p_InstanceData as IMyUserCtrlInstanceData;
                            if (data != null)
                            {
                                data.SaveNoneDb();
                                if (DbM_Cluster.M.m_IsOpen)
                                {
                                    data.SaveNoneDb();
                                }
                            }
                            break;
                        case DataHandlingType.ReadWrite:
                        case DataHandlingType.KeepData:
                            AllRead = ctrl.OnReadCtrlData(Reason);
                            break;
                    }
                    if (!AllRead)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool OnReadData()
        {
            return OnReadData(ReadReason.Unknown);
        }

        /// <summary>
        /// ReadWrite controls are always written; any other control only when it holds instance
        /// data, which OnChangeLayout leaves set only for Data controls.
        /// </summary>
        public void OnWriteData()
        {
            if (!p_IsClosing)
            {
                foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
                {
                    if (ctrl.p_DataHandlingType == DataHandlingType.ReadWrite)
                    {
                        ctrl.OnWriteCtrlData();
                    }
                    else if (ctrl.p_InstanceData != null)
                    {
                        ctrl.OnWriteCtrlData();
                    }
                }
            }
        }

        /// <summary>
        /// Same database save that OnChangeLayout performs on the outgoing controls before
        /// replacing them.
        /// </summary>
        public void OnSaveInstData()
        {
            if (!p_IsClosing)
            {
                foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
                {
                    if (ctrl.p_DataHandlingType == DataHandlingType.Data)
                    {
                        IMyUserCtrlInstanceData data = ctrl.p_InstanceData as IMyUserCtrlInstanceData;
                        if (data != null)
                        {
                            data.SaveToDb();
                        }
                    }
                }
            }
        }

        public void OnGetState()
        {
            if (!p_IsClosing)
            {
                foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
                {
                    ctrl.OnGetState();
                }
            }
        }

        public void OnHeavyLoadData(bool SetFocus)
        {
            if (!p_IsClosing)
            {
                foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
                {
                    ctrl.OnHeavyLoadData(SetFocus);
                }
            }
        }

        public void OnSaveData()
        {
            if (!p_IsClosing)
            {
                foreach (MyUserControl ctrl in GetUserControl(typeof(MyUserControl)))
                {
                    ctrl.OnSaveData();
                }
            }
        }

        /// <summary>
        /// At most one control per panel, in panel order.
        /// </summary>
        public MyList<MyUserControl> GetUserControl()
        {
            return GetUserControl<MyUserControl>();
        }

        /// <summary>
        /// Returns the first child whose type is t or derives from it; null for a null panel or no
        /// match, so null entries of m_pan are safe to pass.
        /// </summary>
        public MyUserControl GetUserControl(Panel p, Type t)
        {
            if (p == null)
            {
                return null;
            }
            foreach (Control pChild in p.Controls)
            {
                Type tChild = pChild.GetType();
                if (tChild == t || tChild.IsSubclassOf(t))
                {
                    return (MyUserControl)pChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Generic form of the lookup above; returns null when no child matches.
        /// </summary>
        public T GetUserControl<T>(Panel p) where T : MyUserControl
        {
            foreach (Control pChild in p.Controls)
            {
                Type tChild = pChild.GetType();
                Type t = typeof(T);
                if (tChild == t || tChild.IsSubclassOf(t))
                {
                    return (T)pChild;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Walks all panels, null ones included, and collects at most one matching control per
        /// panel, in panel order.
        /// </summary>
        public Collection<MyUserControl> GetUserControl(Type t)
        {
            Collection<MyUserControl> ctrlList = new Collection<MyUserControl>();
            foreach (Panel p in m_pan)
            {
                MyUserControl ctrl = GetUserControl(p, t);
                if (ctrl != null)
                {
                    ctrlList.Add(ctrl);
                }
            }
            return ctrlList;
        }

        /// <summary>
        /// Typed form of the collection above; the cast only succeeds for controls that really are
        /// T.
        /// </summary>
        public MyList<T> GetUserControl<T>() where T : MyUserControl
        {
            MyList<T> ctrlList = new MyList<T>();
            Type t = typeof(T);
            foreach (Panel p in m_pan)
            {
                MyUserControl ctrl = GetUserControl(p, t);
                if (ctrl as T != null)
                {
                    ctrlList.Add((T)ctrl);
                }
            }
            return ctrlList;
        }

        /// <summary>
        /// First matching control in panel order, or null.
        /// </summary>
        public T GetUserCtrl_First<T>() where T : MyUserControl
        {
            Type t = typeof(T);
            foreach (Panel p in m_pan)
            {
                MyUserControl ctrl = GetUserControl(p, t);
                if (ctrl as T != null)
                {
                    return (T)ctrl;
                }
            }
            return default(T);
        }

        /// <summary>
        /// TA takes precedence: TB is searched only when no panel hosts a TA.
        /// </summary>
        public MyUserControl GetUserCtrl_First_A_or_B<TA, TB>() where TA : MyUserControl where TB : MyUserControl
        {
            TA ctrlA = GetUserCtrl_First<TA>();
            if (ctrlA as MyUserControl != null)
            {
                return (MyUserControl)ctrlA;
            }
            TB ctrlB = GetUserCtrl_First<TB>();
            if (ctrlB as MyUserControl != null)
            {
                return (MyUserControl)ctrlB;
            }
            return null;
        }

        /// <summary>
        /// OnClose sets it; while true, the data fan-out methods do nothing.
        /// </summary>
        public bool p_IsClosing { get; set; }
    }
}
