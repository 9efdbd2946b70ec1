/*
 * Builds a layout of three nested split containers holding three grids, one scrolling panel and
 * four toolbars, then passes every lifecycle, state, context-menu, context-parameter and
 * command-key hook to a MyCtrlData_Struct found among the control's parameters. OnInitDesignerCode
 * creates the controls and OnInitCode hands them to that data object, so the designer step must
 * run first or RegisterCommonCtrl receives null fields. Apart from building the layout, the
 * control has no logic of its own. Context menus and command keys fall back to the base class only
 * when the data object reports that it did not handle them.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Struct : MyUserControl
    {
        #region Fields

        protected MySplitContainer m_VerSplit1;
        protected MySplitContainer m_VerSplit2;
        protected MySplitContainer m_HorSplit1;
        protected MyGrid m_Grid1;
        protected MyGrid m_Grid2;
        protected MyGrid m_Grid3;
        protected MyToolStrip m_Strip1;
        protected MyToolStrip m_Strip2;
        protected MyToolStrip m_Strip3;
        protected MyToolStrip m_Strip4;
        protected Panel m_Panel4;

        #endregion

        public MyCtrl_Struct(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        /// <summary>
        /// Looked up through FindParam on every access instead of being cached in a field.
        /// </summary>
        protected MyCtrlData_Struct p_Data => this.FindParam<MyCtrlData_Struct>();

        #region Overrides

        public override void OnInitDesignerCode()
        {
            this.SuspendLayout();

            // m_VerSplit1 is the outer container: Panel1 holds grid 1 and its strip, and Panel2
            // holds m_VerSplit2, whose Panel1 in turn holds m_HorSplit1.
            this.m_VerSplit1 = new MySplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            this.m_VerSplit2 = new MySplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            this.m_HorSplit1 = new MySplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };

            this.m_Grid1 = new MyGrid { Dock = DockStyle.Fill, TabIndex = 1 };
            this.m_Grid2 = new MyGrid { Dock = DockStyle.Fill, TabIndex = 2 };
            this.m_Grid3 = new MyGrid { Dock = DockStyle.Fill, TabIndex = 3 };
            this.m_Strip1 = new MyToolStrip { Dock = DockStyle.Top };
            this.m_Strip2 = new MyToolStrip { Dock = DockStyle.Top };
            this.m_Strip3 = new MyToolStrip { Dock = DockStyle.Top };
            this.m_Strip4 = new MyToolStrip { Dock = DockStyle.Top };
            this.m_Panel4 = new Panel { Dock = DockStyle.Fill, AutoScroll = true, TabIndex = 4 };

            // The Fill grid is added before the Top strip because WinForms docks controls in
            // reverse order of addition: the strip takes the top edge first and the grid fills
            // what is left. Swapping these two calls would let the grid cover the strip. The same
            // order is used for every grid or panel and its strip below.
            this.m_VerSplit1.Panel1.Controls.Add(this.m_Grid1);
            this.m_VerSplit1.Panel1.Controls.Add(this.m_Strip1);
            this.m_VerSplit1.Panel2.Controls.Add(this.m_VerSplit2);

            this.m_HorSplit1.Panel1.Controls.Add(this.m_Grid2);
            this.m_HorSplit1.Panel1.Controls.Add(this.m_Strip2);
            this.m_HorSplit1.Panel2.Controls.Add(this.m_Grid3);
            this.m_HorSplit1.Panel2.Controls.Add(this.m_Strip3);

            this.m_VerSplit2.Panel1.Controls.Add(this.m_HorSplit1);
            this.m_VerSplit2.Panel2.Controls.Add(this.m_Panel4);
            this.m_VerSplit2.Panel2.Controls.Add(this.m_Strip4);

            this.Controls.Add(this.m_VerSplit1);
            // Takes the name from the runtime type, so a subclass gets its own class name instead
            // of this one.
            this.Name = this.GetType().Name;
            this.Size = new Size(1000, 600);
            // Passing false resumes layout without forcing an immediate layout pass.
            this.ResumeLayout(false);
        }

        public override void OnInitCode()
        {
            // The arguments are positional and must match RegisterCommonCtrl's parameter order
            // exactly; each null fills a slot for a control this layout does not create.
            this.p_Data.RegisterCommonCtrl(this, null,
                this.m_VerSplit1, this.m_VerSplit2, this.m_HorSplit1, null, null,
                this.m_Grid1, null, this.m_Grid2, this.m_Grid3,
                this.m_Strip1, null, null, this.m_Strip2, this.m_Strip3, this.m_Strip4,
                this.m_Panel4);
        }

        public override void OnRegisterDataHandlingType()
        {
            this.p_Data.OnRegisterDataHandlingType();
        }

        public override void OnInitCtrls()
        {
            this.p_Data.OnInitCtrls();
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            this.p_Data.OnHeavyLoadData(SetFocus);
        }

        public override void OnCtrlAdded()
        {
            this.p_Data.OnCtrlAdded();
        }

        public override void OnCtrlRemoving()
        {
            this.p_Data.OnCtrlRemoving();
        }

        public override void OnGetState()
        {
            this.p_Data.OnGetState();
        }

        public override void OnSetState()
        {
            this.p_Data.OnSetState();
        }

        public override void OnSynchState()
        {
            this.p_Data.OnSynchState();
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            this.p_Data.OnProgEventCtrl(Sender, Flags);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return this.p_Data.OnReadCtrlData(Reason);
        }

        public override void OnContextMenu(ContextMenuStrip Strip, ContextMenuMode Mode, ToolStripItem Item)
        {
            // OnContextMenu on the data object returns true when it has built the menu itself;
            // only otherwise does the base class supply its default menu.
            if (!this.p_Data.OnContextMenu(Strip, Mode, Item))
            {
                base.OnContextMenu(Strip, Mode, Item);
            }
        }

        public override bool OnContextParam(MainAction Action, Control SourceControl, object[] ParamIn, out object[] ParamOut)
        {
            return this.p_Data.OnContextParam(Action, SourceControl, ParamIn, out ParamOut);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Short-circuit evaluation means the base class sees the key only if the data object
            // did not handle it.
            return this.p_Data.ProcessCmdKey(ref msg, keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion
    }
}
