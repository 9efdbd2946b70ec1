/*
 * Supplies cell text and combo-box behaviour for the import-options grid. Its rows stand for
 * modules and their connections, and its columns show the module, the record match mode, the field
 * match mode, the connected module and the connection sync mode. New builds a fresh
 * MyGridInfo_ImpOpt for every header or cell event: the constructor sets defaults, and Init
 * derives text and flags from the column and row. ComboBox_Action builds such an info for the
 * edited cell, then either fills the combo box or writes the chosen MatchMode back into the
 * module's or connection's match object, which holds the lasting state. MyGridCol_ImpOpt takes its
 * header text, width and flags from a Title-row info.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System.Drawing;
using KeyMagic.Properties;

namespace KeyMagic.Sources
{

    #region ==================== GridInfo_ImpOpt ========================================================

    public class MyGridInfo_ImpOpt
    {
        public GridColID_ImpOpt   m_ColID;
        public GridRowID_ImpOpt   m_RowID;

        public string             m_Cell_Text;
        public GridColumnFlag     m_Col_Flag;
        public int                m_Col_Width;
        public CellInfoFlag       m_CellInfo_Flag;
        public Image              m_Cell_Img;
        public GridCellFlag       m_Cell_Flag;
        public bool               m_Cell_BackMarked;
        public bool               m_Cell_OnError;

        /// <summary>
        /// Both are taken from the row and stay null for the title row; m_MatchCon may also be null
        /// for a row without a connection.
        /// </summary>
        public MyKwdModImp          m_Mod;
        public MyKwdModImp_MatchCon m_MatchCon;

        private MyGridInfo_ImpOpt()
        {
            m_Cell_Text       = string.Empty;
            m_Col_Flag        = GridColumnFlag.None;
            // Default column width of 150.
            m_Col_Width       = 150;
            m_CellInfo_Flag   = CellInfoFlag.None;
            m_Cell_Img        = null;
            m_Cell_Flag       = GridCellFlag.None;
            m_Cell_BackMarked = false;
            m_Cell_OnError    = false;
            m_Mod             = null;
            m_MatchCon        = null;
        }

        /// <summary>
        /// Both read the import held statically by the dialog. If it is not a MyKwdImp, Imp is null
        /// and reading Hdr throws NullReferenceException.
        /// </summary>
        public MyKwdImp Imp { get { return MyDlgData_Import.p_Import as MyKwdImp; } }
        public MyKwdRecImp_Header Hdr { get { return Imp.m_Rec_Header; } }

        public static MyGridInfo_ImpOpt New(GridColID_ImpOpt ColID, MyGridRow_ImpOpt Row)
        {
            var I = new MyGridInfo_ImpOpt();
            // A null row stands for the column header, so it is treated as the Title row with no
            // module and no connection.
            if (Row == null) I.Init(ColID, GridRowID_ImpOpt.Title, null, null);
                        else I.Init(ColID, Row.m_RowID, Row.m_Mod, Row.m_MatchCon);
            return I;
        }

        private void Init(GridColID_ImpOpt ColID, GridRowID_ImpOpt RowID, MyKwdModImp Mod, MyKwdModImp_MatchCon MatchCon)
        {
            m_ColID   = ColID;
            m_RowID   = RowID;
            m_Mod     = Mod;
            m_MatchCon = MatchCon;

            // Every cell gets CalculateWidth and top-left alignment; combo-box flags are added per
            // column below.
            m_Col_Flag |= GridColumnFlag.CalculateWidth;
            m_CellInfo_Flag |= CellInfoFlag.AlignTopLeft;

            // OT holds either a string ID or a display value and is converted by MyCult.GetStr_Obj
            // at the end. Column/row pairs not listed leave it null, and the cell text stays
            // empty.
            object OT = null;

            switch (m_ColID)
            {
                case GridColID_ImpOpt.Module:
                    switch (m_RowID)
                    {
                        case GridRowID_ImpOpt.Title:  OT = StrID.Module; break;
                        // Module rows read m_Mod without a null check, so the row must supply a
                        // module.
                        case GridRowID_ImpOpt.Module: OT = m_Mod.m_Info.m_ModDisp; break;
                    }
                    break;

                case GridColID_ImpOpt.Import:
                    // The whole column, title included, is marked as able to hold combo boxes, but
                    // only Module rows get an actual combo box.
                    m_Col_Flag |= GridColumnFlag.ComboBox_Possible;
                    switch (m_RowID)
                    {
                        case GridRowID_ImpOpt.Title:  OT = StrID.Import_Record; break;
                        case GridRowID_ImpOpt.Module: OT = m_Mod.m_MatchRec.DispStr; m_Cell_Flag |= GridCellFlag.HasComboBox; break;
                    }
                    break;

                case GridColID_ImpOpt.Fld:
                    m_Col_Flag |= GridColumnFlag.ComboBox_Possible;
                    switch (m_RowID)
                    {
                        case GridRowID_ImpOpt.Title:  OT = StrID.Overwrite_Fld; break;
                        case GridRowID_ImpOpt.Module: OT = m_Mod.m_MatchFld.DispStr; m_Cell_Flag |= GridCellFlag.HasComboBox; break;
                    }
                    break;

                case GridColID_ImpOpt.Module_Con:
                    switch (m_RowID)
                    {
                        case GridRowID_ImpOpt.Title: OT = StrID.ConToModule; break;

                        // Module and Con rows share this case, so a module row that has its own
                        // connection also shows the connected module. Without a connection the
                        // cell stays empty.
                        case GridRowID_ImpOpt.Module:
                        case GridRowID_ImpOpt.Con:
                            if (m_MatchCon != null) OT = m_MatchCon.DispStr_Module;
                            break;
                    }
                    break;

                case GridColID_ImpOpt.Con:
                    switch (m_RowID)
                    {
                        case GridRowID_ImpOpt.Title: OT = StrID.Synch_Con; break;

                        case GridRowID_ImpOpt.Module:
                        case GridRowID_ImpOpt.Con:
                            if (m_MatchCon != null)
                            {
                                OT = m_MatchCon.DispStr_Con;
                                m_Cell_Flag |= GridCellFlag.HasComboBox;
                                // With zero or one choice there is nothing to pick. For example,
                                // ComboBox_Cnt 1 gives HasComboBox plus ComboBox_Disabled, so the
                                // box is shown but cannot be changed.
                                if (m_MatchCon.ComboBox_Cnt <= 1) m_Cell_Flag |= GridCellFlag.ComboBox_Disabled;
                            }
                            break;
                    }
                    break;
            }

            if (OT != null) m_Cell_Text = MyCult.GetStr_Obj(OT);
        }

        /// <summary>
        /// The grid calls this on combo-box events. The column is cast directly, so any other
        /// column type throws InvalidCastException. A row that is not a MyGridRow_ImpOpt yields a
        /// title-row info without a module.
        /// </summary>
        public static void ComboBox_Action(GridAction Action, MyGridActionArg Arg)
        {
            var CB = Arg.p_DynCtrl.m_Ctrl as MyComboBox;
            var Row = Arg.p_Cell.p_Row as MyGridRow_ImpOpt;
            var Info = New(((MyGridCol_ImpOpt)Arg.p_Cell.p_Col).ColID, Row);

            switch (Action)
            {
                case GridAction.DynCtrl_Init: Info._ComboBox_Fill(CB); break;
                // The changed flag returned by _ComboBox_Chg is discarded here.
                case GridAction.DynCtrl_Chg:  Info._ComboBox_Chg(CB); break;
            }
        }

        /// <summary>
        /// Only the Import, Fld and Con columns own combo boxes; the other columns fall through and
        /// leave the box untouched.
        /// </summary>
        private void _ComboBox_Fill(MyComboBox cb)
        {
            switch (m_ColID)
            {
                case GridColID_ImpOpt.Import:     m_Mod.m_MatchRec.Fill_ComboBox(cb); break;
                case GridColID_ImpOpt.Fld:        m_Mod.m_MatchFld.Fill_ComboBox(cb); break;
                case GridColID_ImpOpt.Con:        m_MatchCon.Fill_ComboBox(cb); break;
            }
        }

        /// <summary>
        /// Returns true only when the chosen mode differs from the stored one, so reselecting the
        /// current entry changes nothing. M is declared in the first case, but the whole switch
        /// shares one scope, so the later cases only assign it.
        /// </summary>
        private bool _ComboBox_Chg(MyComboBox cb)
        {
            switch (m_ColID)
            {
                case GridColID_ImpOpt.Import:
                    var M = cb.SelectedItemValueAs<MatchMode>();
                    if (m_Mod.m_MatchRec.m_Mode != M) { m_Mod.m_MatchRec.m_Mode = M; return true; }
                    break;

                case GridColID_ImpOpt.Fld:
                    M = cb.SelectedItemValueAs<MatchMode>();
                    if (m_Mod.m_MatchFld.m_Mode != M) { m_Mod.m_MatchFld.m_Mode = M; return true; }
                    break;

                case GridColID_ImpOpt.Con:
                    M = cb.SelectedItemValueAs<MatchMode>();
                    if (m_MatchCon.m_Mode != M) { m_MatchCon.m_Mode = M; return true; }
                    break;
            }

            return false;
        }

    }

        #endregion

    #region ==================== GridCol_ImpOpt ========================================================

    public class MyGridCol_ImpOpt : MyGridColumnBase
    {
        public MyGridInfo_ImpOpt m_Info;

        public GridColID_ImpOpt ColID { get { return m_Info.m_ColID; } }

        /// <summary>
        /// Width and flags come from the title-row info, so Init sets up a column's header text and
        /// its layout together.
        /// </summary>
        private MyGridCol_ImpOpt(MyGridInfo_ImpOpt Info) : base(Info.m_ColID, Info.m_Col_Width, Info.m_Col_Flag) { m_Info = Info; }

        public static MyGridCol_ImpOpt New(GridColID_ImpOpt ID) { return new MyGridCol_ImpOpt(MyGridInfo_ImpOpt.New(ID, null)); }

        /// <summary>
        /// The header text is the title-row text worked out once, when the column was created.
        /// </summary>
        public override string p_Text { get { return m_Info.m_Cell_Text; } }

    }

        #endregion

}
