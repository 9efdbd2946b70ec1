/*
 * Lists the modules of the current keyword export as checkboxes and writes the user's choices back
 * to the module objects. OnWriteCtrlData fills the list and m_Mods in the same order, so
 * OnReadCtrlData and the ItemCheck handler map list index i to m_Mods[i]. When there is no keyword
 * export, the list stays empty.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Export_KWD_Option : MyUserControl, IMyImpExp_OptionCtrl
    {
        private CheckedListBox m_List_Mod;
        private MyList<MyKwdModExp> m_Mods;
        /// <summary>
        /// True while the list is being filled, so the ItemCheck handler does not interfere with
        /// the initial checks.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyKwdExp p_Exp
        {
            get { return MyDlgData_Export.p_Export as MyKwdExp; }
        }

        public MyCtrl_Export_KWD_Option(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_List_Mod = new CheckedListBox();

            SuspendLayout();

            m_List_Mod.Dock         = DockStyle.Fill;
            m_List_Mod.CheckOnClick = true;
            m_List_Mod.IntegralHeight = false;
            m_List_Mod.Name         = "m_List_Mod";
            m_List_Mod.ItemCheck   += _OnItemCheck;

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_List_Mod);
            Name        = "MyCtrl_Export_KWD_Option";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
        }

        public override void OnWriteCtrlData()
        {
            p_ReadCtrlDataLocked = true;
            m_List_Mod.Items.Clear();
            m_Mods = p_Exp == null ? new MyList<MyKwdModExp>() : p_Exp.GetModules_Sorted_ForDlg();
            foreach (MyKwdModExp Mod in m_Mods)
                m_List_Mod.Items.Add(Mod.m_Info.m_ModDisp, Mod.CheckBox_Set);
            p_ReadCtrlDataLocked = false;
        }

        private void _OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            // A module flagged CheckBox_Disabled keeps its state: setting NewValue back to
            // CurrentValue cancels the click. The count check skips indexes past the end of
            // m_Mods.
            if (!p_ReadCtrlDataLocked && m_Mods != null && e.Index < m_Mods.Count && m_Mods[e.Index].CheckBox_Disabled)
                e.NewValue = e.CurrentValue;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (m_Mods == null) return true;
            // Copies by index, relying on the order set in OnWriteCtrlData.
            for (int i = 0; i < m_Mods.Count; i++)
                m_Mods[i].CheckBox_Set = m_List_Mod.GetItemChecked(i);
            return true;
        }

        public bool OnReadOption(out LayoutID Next)
        {
            // No follow-up layout is chosen; the result is that of reading the checkboxes, which
            // returns true.
            Next = LayoutID.Unknown;
            return OnReadCtrlData(ReadReason.Unknown);
        }
    }
}
