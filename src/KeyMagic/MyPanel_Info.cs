/*
 * Describes one panel during a layout change: the control it holds, the control type the new
 * layout wants, and from these whether the old control is removed and a new one created.
 * MyUserCtrl_Info groups these records by split container and calls RemCtrl on them; the layout
 * handler then reads the two flags and calls NewCtrl to build replacements sized to the panel.
 * Each record also carries the background colour for the new type and the split container the
 * panel sits in, if any.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.UserControls;
using KeyMagic.UserControls.MyTwoGridCtrl;
using KeyMagic.Sources.Printing;

namespace KeyMagic
{
    public class MyPanel_Info
    {
        public MyUserControl m_Ctrl_Old;
        public Type m_Type_Old;
        public Type m_Type_New;
        public bool m_Old_Remove;
        public bool m_New_Create;
        public Panel m_Pan;
        public ToolStrip m_Ts;
        public Color m_cBack;
        public SplitContainer m_SplitContainer;

        /// <summary>
        /// Decision rules: with no old control, a control is created only if a new type is given;
        /// with no new type, the old control is removed; with both, it is replaced when the types
        /// differ or the old one is a MyCtrl_ModuleMask, which is therefore rebuilt on every
        /// change; the same type keeps it.
        /// </summary>
        public MyPanel_Info(Panel Pan, ToolStrip Ts, MyUserControl Ctrl_Old, Type Type_New)
        {
            this.m_Pan = Pan;
            this.m_Ts = Ts;
            this.m_Ctrl_Old = Ctrl_Old;
            this.m_Type_Old = (this.m_Ctrl_Old == null) ? null : this.m_Ctrl_Old.GetType();
            this.m_Type_New = Type_New;
            if (Type_New == typeof(MyCtrl_Tree))
            {
                this.m_cBack = MyAppearance.GetColor(ColorID.Ctrl_Back_TreeView);
            }
            else if (Type_New == typeof(MyCtrl_Print_Preview))
            {
                this.m_cBack = MyAppearance.GetColor(ColorID.Ctrl_Back_Preview);
            }
            else if (Type_New == typeof(MyCtrl_ModuleMask))
            {
                this.m_cBack = MyAppearance.GetColor(ColorID.Ctrl_Back);
            }
            else
            {
                this.m_cBack = MyAppearance.GetColor(ColorID.Ctrl_Back);
            }
            // A panel placed directly inside a SplitterPanel belongs to the SplitContainer that
            // owns that SplitterPanel.
            if (m_Pan != null && m_Pan.Parent != null && (m_Pan.Parent.GetType() == typeof(SplitterPanel)))
            {
                m_SplitContainer = (SplitContainer)m_Pan.Parent.Parent;
            }
            if (this.m_Type_Old == null)
            {
                this.m_Old_Remove = false;
                this.m_New_Create = (Type_New != null);
            }
            else if (Type_New == null)
            {
                this.m_Old_Remove = true;
                this.m_New_Create = false;
            }
            else
            {
                bool flag2 = this.m_Type_Old == typeof(MyCtrl_ModuleMask);
                if ((this.m_Type_Old != Type_New) | flag2)
                {
                    this.m_Old_Remove = (this.m_New_Create = true);
                }
                else
                {
                    this.m_Old_Remove = (this.m_New_Create = false);
                }
            }
            // Keeps removal tied to an existing control, since RemCtrl dereferences m_Ctrl_Old
            // whenever m_Old_Remove is set.
            if (m_Ctrl_Old == null)
            {
                this.m_Old_Remove = false;
            }
        }

        /// <summary>
        /// Notifies the control, takes it out of the panel, unlinks its instance data so the data
        /// no longer points at it, and disposes it; does nothing unless removal was decided.
        /// </summary>
        public void RemCtrl()
        {
            if (this.m_Old_Remove)
            {
                this.m_Ctrl_Old.OnCtrlRemoving();
                if (m_Pan != null)
                {
                    this.m_Pan.Controls.Remove(this.m_Ctrl_Old);
                }
                if (this.m_Ctrl_Old.p_InstanceData != null)
                {
                    IMyUserCtrlInstanceData data = m_Ctrl_Old.p_InstanceData as IMyUserCtrlInstanceData;
                    if (data != null)
                    {
                        data.p_UserCtrl = null;
                    }
                }
                this.m_Ctrl_Old.Dispose();
            }
        }

        public MyUserControl NewCtrl(MyForm Form, MyUserCtrlInitData Data)
        {
            // The new type needs a public constructor taking MyUserCtrlInitData, which
            // CreateInstance calls with Data.
            MyUserControl ctrl = (MyUserControl)Activator.CreateInstance(m_Type_New, Data);

            // The offset depends on whether there is a toolbar, on the form flag and on the
            // control type; the size below adds the offset back.
            if (m_Ts == null)
            {
                if (m_Type_New == typeof(MyCtrl_Wait))
                {
                    ctrl.Location = new Point(0, 0);
                }
                else if (Form.IsFlagSet(FormFlag.Layout_Standard))
                {
                    ctrl.Location = new Point(-1, -1);
                }
                else
                {
                    ctrl.Location = new Point(0, -2);
                }
            }
            else if (m_Type_New == typeof(MyCtrl_TwoGrid) ||
                     m_Type_New == typeof(MyCtrl_SingleGrid) ||
                     m_Type_New == typeof(MyCtrl_Matrix))
            {
                ctrl.Location = new Point(-1, -1);
            }
            else
            {
                ctrl.Location = new Point(0, -2);
            }
            // Example: a 400x300 panel with location (-1,-1) gives 401x301, or 400x301 for
            // MyCtrl_TwoGrid; location (0,-2) gives 400x302.
            if (m_Type_New == typeof(MyCtrl_TwoGrid))
            {
                ctrl.Size = new Size(m_Pan.Size.Width - ctrl.Location.X - 1, m_Pan.Size.Height - ctrl.Location.Y);
            }
            else
            {
                ctrl.Size = new Size(m_Pan.Size.Width - ctrl.Location.X, m_Pan.Size.Height - ctrl.Location.Y);
            }
            ctrl.BackColor = this.m_cBack;
            ctrl.p_Form = Form;
            // Dock stays None so the offset location holds, and anchoring on all sides makes the
            // control follow later panel resizes.
            ctrl.Dock = DockStyle.None;
            ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ctrl.TabStop = ctrl.p_UseTabStop;

            return ctrl;
        }
    }
}
