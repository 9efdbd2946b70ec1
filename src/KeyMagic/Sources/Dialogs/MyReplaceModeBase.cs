/*
 * Runs one mode of the record replace dialog. It decides which field formats the mode accepts,
 * works out a status and preview cells for each grid row, and writes new values back to records.
 * BindDynCtrls must run first, because m_Data, m_Dlg and the bound controls are read by nearly
 * every other member. A UI event enters OnEvent, which gathers a set of jobs through
 * PopulateEventJobs and then lets ProcessEventJobs rebuild the layout, status box, start button,
 * field combo box and grid. While input is being queried, a MyThreadUI runs FindAnyError over the
 * rows to mark the grid column. During processing, Replace handles one row at a time and updates
 * the counters in m_Data that the status text later reports.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// Subclasses must supply RepLayoutMode. They can override List_DynCtrls, InitCtrls,
    /// GetRowInfo, GetRepCellInfo and ProcessEventJobs. The base covers only field A checks, the
    /// status box and the start button.
    /// </summary>
    public abstract class MyReplaceModeBase
    {
        /// <summary>
        /// Tested together with m_ModeClass in IsFldCompatibelWithMode and Replace. For example,
        /// Complete_LTrim only makes sense inside the Complete mode class.
        /// </summary>
        public ReplaceModeNew m_Mode;
        public ReplaceModeClass m_ModeClass;
        /// <summary>
        /// Holds the display text, resolved to a string once in the constructor.
        /// </summary>
        public string m_Text;

        /// <summary>
        /// m_Dlg and m_Data stay null until BindDynCtrls runs. Any call that reads them before that
        /// throws.
        /// </summary>
        protected MyDlg_ReplaceNew m_Dlg;
        protected MyDlgData_ReplaceNew m_Data;
        protected MyButton m_Button_Start;
        protected MyComboBox m_ComboBox_FldA;
        protected MyTextBox m_TextBox_DataTypeA;
        protected MyRichTextBox m_RichTextBox_Status;
        protected MyTableLayoutPanel m_TblLayPanel;
        protected MyLabel m_Label_Sel;
        protected MyLabel m_Label_Status;
        /// <summary>
        /// Re-entry guard for OnEvent. Events raised while jobs are running, for example by
        /// controls that the jobs change, are dropped rather than handled twice.
        /// </summary>
        private bool processingEvent;

        /// <summary>
        /// Compared with m_Data.m_LastRepLayoutMode in PopulateEventJobsHelper to decide whether
        /// the dialog layout and grid columns need rebuilding.
        /// </summary>
        public abstract ReplaceLayoutMode RepLayoutMode
        {
            get;
        }
        public MyReplaceModeBase(ReplaceModeNew mode, ReplaceModeClass modeClass, Object strObj)
        {
            this.m_Mode = mode;
            this.m_ModeClass = modeClass;
            this.m_Text = MyCult.GetStr_Obj(strObj);
        }
        /// <summary>
        /// Each pair fills one layout row below m_Label_Sel: the label goes in column 0 and the
        /// control in column 1. A null label leaves column 0 empty. A new list is built on every
        /// read.
        /// </summary>
        public virtual MyList<ValueTuple<MyLabel, Control>> List_DynCtrls
        {
            get
            {
                return new MyList<ValueTuple<MyLabel, Control>>(new ValueTuple<MyLabel, Control>[] {
                    new ValueTuple<MyLabel, Control>(m_Label_Status, m_RichTextBox_Status),
                    new ValueTuple<MyLabel, Control>(null, m_Button_Start)});
            }
        }

        /// <summary>
        /// Runs for the InitCtrls job. Focus goes to the field A combo only while no field has been
        /// chosen yet.
        /// </summary>
        public virtual void InitCtrls()
        {
            if (m_Data.m_FldInfoA.IsPleaseSelect)
                m_ComboBox_FldA.Focus();
        }

        public void BindDynCtrls(MyDlg_ReplaceNew dlg, MyTableLayoutPanel tblLayPanel,
            MyLabel labelSel, MyComboBox cbFldA, MyTextBox tbDataTypeA,
            MyLabel lStatus, MyRichTextBox rtbStatus, MyButton b1)
        {
            // The chained assignment stores the dialog and takes its data object in one step. Both
            // must be set before any event or row query.
            this.m_Data = (m_Dlg = dlg).p_Data;
            this.m_TblLayPanel = tblLayPanel;
            this.m_Label_Sel = labelSel;
            this.m_ComboBox_FldA = cbFldA;
            this.m_TextBox_DataTypeA = tbDataTypeA;
            this.m_Label_Status = lStatus;
            this.m_RichTextBox_Status = rtbStatus;
            this.m_Button_Start = b1;
        }

        /// <summary>
        /// Turns a field value into grid text according to the field format. Suiting and Epos
        /// values need the row's record, so without a row they give an empty string.
        /// </summary>
        public string GetDispStr(MyFldInfo_RepNew fldInfo, Object val, MyGridRow_RepNew row)
        {
            var fldFormat = fldInfo.Format;
            switch (fldFormat)
            {
                case FldInfo_RepFlagNew.F_Suiting:
                    if (row == null)
                        return string.Empty;
                    return MyStu.Obj_Disp2Disp(m_Data.m_Tbl.p_TblID, val as string, row.m_Rec);
                case FldInfo_RepFlagNew.F_Epos:
                    var epos = val as MyRecMain_Epos;
                    // An empty string is returned when there is no row, when the value is not an
                    // Epos record, or when it is the uncoded Epos record.
                    if (row == null || epos == null || epos == MyRecMain_Epos.m_recUncoded)
                        return string.Empty;
                    var key = row.m_Rec as MyRecMain_Key;
                    if (key == null)
                        return string.Empty;
                    // Only the first output is used. The other two are discarded.
                    MyRecMain_Key.EposMediaTypeInfo(key, out var srvKeyTag, out var _, out var _);
                    // When srvKeyTag is set, the text comes from the key's virtual Epos display
                    // field. Otherwise it comes from the Epos description.
                    if (srvKeyTag)
                        return key.GetText_Disp(MyRecMain_Key.Fld_Epos_VirtDisp);
                    else
                        return epos.GetText_Disp(MyRecMain_Epos.Fld_Desc);
                default:
                    return fldInfo.m_Fld.GetDispText(val);
            }
        }

        /// <summary>
        /// The base has no preview value for field A and returns null. Subclasses can override
        /// this.
        /// </summary>
        protected virtual Object GetValPrevA(MyGridRow_RepNew row)
        {
            return null;
        }

        /// <summary>
        /// Sets Status on the passed rowInfo and returns the same object. A null row counts as OK.
        /// A protected record is rejected before any format check. For KeyType and CylType,
        /// rowInfo.ValPreviewA must already be filled in before this call.
        /// </summary>
        protected MyRepRowInfo GetRowInfo_TargetFld(MyRepRowInfo rowInfo, MyGridRow_RepNew row, MyFldInfo_RepNew fldInfoTarget)
        {
            if (row == null)
            {
                rowInfo.Status = ReplaceStatusNew.OK;
                return rowInfo;
            }
            if (fldInfoTarget.m_Fld.IsReadOnly_Protect(row.m_Rec))
            {
                rowInfo.Status = ReplaceStatusNew.Error_Record_Protected;
                return rowInfo;
            }

            var fldFormat = fldInfoTarget.Format;
            switch (fldFormat)
            {
                case FldInfo_RepFlagNew.F_Suiting:
                    // These checks apply only to key or cylinder tables, in this order: lock
                    // system, mechanical part, side B. Suiting fields on other tables pass
                    // straight through.
                    if (m_Data.m_Tbl.p_IsKeyOrCyl)
                    {
                        var recKeyOrCyl = (IMyRecMain_KeyOrCyl)row.m_Rec;
                        if (recKeyOrCyl.GetForeignRec_LockSys() == null)
                        {
                            rowInfo.Status = ReplaceStatusNew.Error_Record_NoLockSys;
                            return rowInfo;
                        }
                        var typeInfo = recKeyOrCyl.GetTypeInfo();
                        if (!typeInfo.m_HasMech)
                        {
                            rowInfo.Status = ReplaceStatusNew.Error_Record_OnlyElec;
                            return rowInfo;
                        }
                        if (fldInfoTarget.m_Fld.p_IsSideB && !typeInfo.m_HasSideB)
                        {
                            rowInfo.Status = ReplaceStatusNew.Error_Record_OnlySideA;
                            return rowInfo;
                        }
                    }
                    break;
                case FldInfo_RepFlagNew.F_KeyType:
                    {
                        // The direct cast assumes the record is a key. This matches the KeyType
                        // format.
                        var key = (MyRecMain_Key)row.m_Rec;
                        var val = rowInfo.ValPreviewA;
                        // GetType is compared exactly, so the preview must be a KeyType itself and
                        // must also be accepted by the record's article.
                        if (val == null || val.GetType() != typeof(KeyType) || !key.ArtItem.Art.IsKeyTypeCompatible((KeyType)val))
                        {
                            rowInfo.Status = ReplaceStatusNew.Error_Record_KeyType_NotCompatible;
                            return rowInfo;
                        }
                        break;
                    }
                case FldInfo_RepFlagNew.F_CylType:
                    {
                        var cyl = (MyRecMain_Cyl)row.m_Rec;
                        var val = rowInfo.ValPreviewA;
                        // Same rule as for key types: the preview must be exactly a CylType that
                        // the cylinder's article accepts.
                        if (val == null || val.GetType() != typeof(CylType) || !cyl.ArtItem.Art.IsCylTypeCompatible((CylType)val))
                        {
                            rowInfo.Status = ReplaceStatusNew.Error_Record_CylType_NotCompatible;
                            return rowInfo;
                        }
                        break;
                    }
                case FldInfo_RepFlagNew.F_Epos:
                    // Records for which EposMediaTypeInfo reports srvKeyTag cannot take an Epos
                    // value. The other two outputs are not read.
                    MyRecMain_Key.EposMediaTypeInfo(row.m_Rec as MyRecMain_Key, out var srvKeyTag, out var trans, out var app);
                    if (srvKeyTag)
                    {
                        rowInfo.Status = ReplaceStatusNew.Error_Record_EposMediaType;
                        return rowInfo;
                    }
                    break;
            }
            rowInfo.Status = ReplaceStatusNew.OK;
            return rowInfo;
        }

        /// <summary>
        /// Base status for field A. An unselected field is reported first, and no display values
        /// are set in that case. DispA and ValA are filled only when a row is given. With a null
        /// row, which is how ProcessEventJobs asks for the status box text, only mode compatibility
        /// is checked.
        /// </summary>
        public virtual MyRepRowInfo GetRowInfo(MyGridRow_RepNew row)
        {
            var rowInfo = new MyRepRowInfo();
            if (m_Data.m_FldInfoA.IsPleaseSelect)
            {
                rowInfo.Status = ReplaceStatusNew.Error_Input_Fld_PleaseSel;
                return rowInfo;
            }
            if (row != null)
            {
                rowInfo.DispA = GetRecFldTxt(m_Data.m_FldInfoA, row);
                rowInfo.ValA = GetRecFldVal(m_Data.m_FldInfoA, row);
            }
            if (!IsFldCompatibelWithMode(m_Data.m_FldInfoA))
            {
                rowInfo.Status = ReplaceStatusNew.Error_Input_Fld_NotCompatibleWithMode;
                return rowInfo;
            }
            rowInfo.Status = ReplaceStatusNew.OK;
            return rowInfo;
        }

        /// <summary>
        /// Table of which field formats each mode accepts; anything not listed returns false.
        /// Complete_Full accepts every format listed under it. LTrim, RTrim, SearchAndReplace and
        /// Number accept only text and suiting fields. Fld accepts plain value formats but not
        /// SuitingType, KeyType, CylType or Epos. For example, an F_Int field under Complete_LTrim
        /// returns false. The same answer drives row status, IsEnabled and the visibility of field
        /// A combo items.
        /// </summary>
        protected bool IsFldCompatibelWithMode(MyFldInfo_RepNew fldInfo)
        {
            var fldFormat = fldInfo.Format;
            var modeClass = m_ModeClass;
            switch (modeClass)
            {
                case ReplaceModeClass.Complete:
                    switch (m_Mode)
                    {
                        case ReplaceModeNew.Complete_Full:
                            switch (fldFormat)
                            {
                                case FldInfo_RepFlagNew.F_Str:
                                case FldInfo_RepFlagNew.F_Float:
                                case FldInfo_RepFlagNew.F_Int:
                                case FldInfo_RepFlagNew.F_Date_EmptyAllowed:
                                case FldInfo_RepFlagNew.F_Suiting:
                                case FldInfo_RepFlagNew.F_SuitingType:
                                case FldInfo_RepFlagNew.F_KeyType:
                                case FldInfo_RepFlagNew.F_CylType:
                                case FldInfo_RepFlagNew.F_Epos:
                                    return true;
                            }
                            break;
                        case ReplaceModeNew.Complete_LTrim:
                        case ReplaceModeNew.Complete_RTrim:
                            // Trimming applies only to text, so only string and suiting fields
                            // qualify. Other Complete modes fall through to false.
                            if (fldFormat == FldInfo_RepFlagNew.F_Str || fldFormat == FldInfo_RepFlagNew.F_Suiting)
                                return true;
                            break;
                    }
                    break;

                case ReplaceModeClass.SearchAndReplace:
                case ReplaceModeClass.Number:
                    if (fldFormat == FldInfo_RepFlagNew.F_Str || fldFormat == FldInfo_RepFlagNew.F_Suiting)
                        return true;
                    break;

                case ReplaceModeClass.Fld:
                    switch (fldFormat)
                    {
                        case FldInfo_RepFlagNew.F_Str:
                        case FldInfo_RepFlagNew.F_Float:
                        case FldInfo_RepFlagNew.F_Int:
                        case FldInfo_RepFlagNew.F_Date_EmptyAllowed:
                        case FldInfo_RepFlagNew.F_Suiting:
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// False from the moment the worker starts until new input is requested, including after it
        /// has been canceled or has succeeded. In the input states, only field A compatibility
        /// decides.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                switch (m_Data.GetProcessStatus())
                {
                    case ReplaceProcessStatus.Worker_Start:
                    case ReplaceProcessStatus.Worker_ProcessStarted:
                    case ReplaceProcessStatus.Worker_Canceled:
                    case ReplaceProcessStatus.Worker_Succeeded:
                        return false;
                }
                return IsFldCompatibelWithMode(m_Data.m_FldInfoA);
            }
        }

        /// <summary>
        /// A null row means a header cell. Otherwise, the row status is computed on every call and
        /// decides the image, preview text and error flags. Only text, image and the flags are ever
        /// set; boldText stays false.
        /// </summary>
        public virtual MyRepCellInfo GetRepCellInfo(GridColID_RepNew colID, MyGridRow_RepNew row)
        {
            Object text = null;
            Image img = null;
            CellInfoFlag cellInfoFlag = CellInfoFlag.None;
            bool boldText = false;
            bool focus = false;

            MyFldInfo_RepNew fldInfo;
            if (row == null)
            {
                switch (colID)
                {
                    case GridColID_RepNew.StatImage:
                        text = string.Empty;
                        break;

                    case GridColID_RepNew.Col_Note:
                        // In Fld mode, the hint shows as soon as either field A or field B is
                        // chosen. In the other modes, only field A counts.
                        if (m_ModeClass == ReplaceModeClass.Fld)
                        {
                            if (!m_Data.m_FldInfoA.IsPleaseSelect || !m_Data.m_FldInfoB.IsPleaseSelect)
                                text = StrID.Hint_p;
                            else
                                text = string.Empty;
                            break;
                        }
                        else
                        {
                            if (!m_Data.m_FldInfoA.IsPleaseSelect)
                                text = StrID.Hint_p;
                            else
                                text = string.Empty;
                            break;
                        }
                    case GridColID_RepNew.Col_ValA:
                    case GridColID_RepNew.Col_ValB:
                    case GridColID_RepNew.Col_ValA_Preview:
                    case GridColID_RepNew.Col_ValB_Preview:
                        switch (colID)
                        {
                            case GridColID_RepNew.Col_ValA:
                            case GridColID_RepNew.Col_ValA_Preview:
                                fldInfo = m_Data.m_FldInfoA;
                                break;
                            case GridColID_RepNew.Col_ValB:
                            case GridColID_RepNew.Col_ValB_Preview:
                                fldInfo = m_Data.m_FldInfoB;
                                break;
                            default:
                                fldInfo = null;
                                break;
                        }
                        // An unchosen field leaves the header empty instead of showing a field
                        // name.
                        if (fldInfo.Format == FldInfo_RepFlagNew.F_PleaseSelect)
                        {
                            text = string.Empty;
                            break;
                        }
                        switch (colID)
                        {
                            case GridColID_RepNew.Col_ValA:
                            case GridColID_RepNew.Col_ValB:
                                text = fldInfo.m_Fld.p_Text_AorB;
                                break;
                            case GridColID_RepNew.Col_ValA_Preview:
                            case GridColID_RepNew.Col_ValB_Preview:
                                // This tests the mode class of the dialog's selected mode, not
                                // this instance's m_ModeClass. Only field modes name the field in
                                // the preview header, for example as "Preview-" followed by the
                                // field name.
                                if (m_Data.m_ReplaceModeSel.m_ModeClass == ReplaceModeClass.Fld)
                                    text = MyCult.GetStr_Format("{0}-{1}", StrID.Preview, fldInfo.m_Fld.p_Text_AorB);
                                else
                                    text = StrID.Preview;
                                break;
                        }
                        break;
                }
                return new MyRepCellInfo(MyCult.GetStr_Obj(text), img, cellInfoFlag, boldText, focus);
            }
            // GetRowInfo is virtual, so subclasses decide the status and the display and preview
            // strings used below.
            MyRepRowInfo rowInfo = GetRowInfo(row);

            switch (colID)
            {
                case GridColID_RepNew.StatImage:
                    text = string.Empty;
                    // After a cancel, rows at or past the processed count get the warning image.
                    // For example, with m_Cnt_Processed at 5, any row whose m_RowOff is 5 or more
                    // is flagged as not reached.
                    if (m_Data.GetProcessStatus() == ReplaceProcessStatus.Worker_Canceled && row.m_RowOff >= m_Data.m_Cnt_Processed)
                    {
                        focus = true;
                        cellInfoFlag |= CellInfoFlag.NoBorder_Error;
                        img = Resources.Warning2_16x16;
                    }
                    else if (rowInfo.StatusText_Grid.Length > 0)
                    {
                        // A non-empty grid status text marks the cell as an error and gives it
                        // focus. The image itself comes from rowInfo in every case except a
                        // cancel.
                        focus = true;
                        cellInfoFlag |= CellInfoFlag.NoBorder_Error;
                        img = rowInfo.Img;
                    }
                    else
                    {
                        img = rowInfo.Img;
                    }
                    break;
                case GridColID_RepNew.Col_ValA:
                case GridColID_RepNew.Col_ValB:
                case GridColID_RepNew.Col_ValA_Preview:
                case GridColID_RepNew.Col_ValB_Preview:
                    MyFldInfo_RepNew fi;
                    string dispStr;
                    switch (colID)
                    {
                        case GridColID_RepNew.Col_ValA:
                            fi = m_Data.m_FldInfoA;
                            dispStr = rowInfo.DispA;
                            break;
                        case GridColID_RepNew.Col_ValA_Preview:
                            fi = m_Data.m_FldInfoA;
                            dispStr = rowInfo.DispPreviewA;
                            break;
                        case GridColID_RepNew.Col_ValB:
                            fi = m_Data.m_FldInfoB;
                            dispStr = rowInfo.DispB;
                            break;
                        case GridColID_RepNew.Col_ValB_Preview:
                            fi = m_Data.m_FldInfoB;
                            dispStr = rowInfo.DispPreviewB;
                            break;
                        default:
                            fi = null;
                            dispStr = string.Empty;
                            break;
                    }
                    if (fi != null)
                    {
                        switch (colID)
                        {
                            case GridColID_RepNew.Col_ValA:
                            case GridColID_RepNew.Col_ValB:
                                // Original values of suiting fields use the record's own cell info
                                // (text plus image) in fixed pitch. Other formats show the display
                                // string from rowInfo.
                                if (fi.Format == FldInfo_RepFlagNew.F_Suiting)
                                {
                                    var cellInfo = row.m_Rec.GetCellInfo(fi.m_Fld);
                                    text = cellInfo.m_Text1;
                                    img = cellInfo.m_Image1;
                                    cellInfoFlag |= CellInfoFlag.FixedPitch;
                                }
                                else
                                {
                                    text = dispStr;
                                }
                                break;
                            case GridColID_RepNew.Col_ValA_Preview:
                            case GridColID_RepNew.Col_ValB_Preview:
                                // Preview cells depend on the row status. A protected record keeps
                                // showing its current value because nothing will be written.
                                // Record errors show an empty preview. All other statuses show the
                                // preview string.
                                switch (rowInfo.Status)
                                {
                                    case ReplaceStatusNew.Error_Record_Protected:
                                        if (fi.Format == FldInfo_RepFlagNew.F_Suiting)
                                        {
                                            var cellInfo = row.m_Rec.GetCellInfo(fi.m_Fld);
                                            text = cellInfo.m_Text1;
                                            img = cellInfo.m_Image1;
                                            cellInfoFlag |= CellInfoFlag.FixedPitch;
                                        }
                                        else
                                        {
                                            switch (colID)
                                            {
                                                case GridColID_RepNew.Col_ValA_Preview:
                                                    text = rowInfo.DispA;
                                                    break;
                                                case GridColID_RepNew.Col_ValB_Preview:
                                                    text = rowInfo.DispB;
                                                    break;
                                            }
                                        }
                                        break;
                                    case ReplaceStatusNew.Error_Record_OnlyElec:
                                    case ReplaceStatusNew.Error_Record_OnlySideA:
                                    case ReplaceStatusNew.Error_Record_NoLockSys:
                                    case ReplaceStatusNew.Error_Record_KeyType_NotCompatible:
                                    case ReplaceStatusNew.Error_Record_CylType_NotCompatible:
                                        text = string.Empty;
                                        break;
                                    default:
                                        if (fi.Format == FldInfo_RepFlagNew.F_Suiting)
                                        {
                                            // The suiting preview is built from the preview
                                            // display string against the table and record. A
                                            // nonzero m_ValidCode in its parameter marks the cell
                                            // as an error.
                                            var cellInfo = MyStu.New_CellInfo((MyTblMain)m_Data.m_Tbl, row.m_Rec, fi.m_Fld.p_IsSideB, dispStr);
                                            var p = cellInfo.m_Param as MyStuCellInfoParam;
                                            cellInfoFlag |= CellInfoFlag.FixedPitch;
                                            if (p != null && p.m_ValidCode != 0)
                                            {
                                                focus = true;
                                                cellInfoFlag |= CellInfoFlag.NoBorder_Error;
                                            }
                                            text = cellInfo.m_Text1;
                                            img = cellInfo.m_Image1;
                                        }
                                        else
                                        {
                                            text = dispStr;
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    break;
                case GridColID_RepNew.Col_Note:
                    // Uses the same cancel rule as the status image, but shows the aborted text.
                    // Otherwise it shows the row's grid status text, if there is one.
                    if (m_Data.GetProcessStatus() == ReplaceProcessStatus.Worker_Canceled && row.m_RowOff >= m_Data.m_Cnt_Processed)
                    {
                        text = StrID.Aborted;
                        focus = true;
                        cellInfoFlag |= CellInfoFlag.NoBorder_Error;
                    }
                    else if (rowInfo.StatusText_Grid.Length > 0)
                    {
                        text = rowInfo.StatusText_Grid;
                        focus = true;
                        cellInfoFlag |= CellInfoFlag.NoBorder_Error;
                    }
                    else
                    {
                        text = string.Empty;
                    }
                    break;
            }
            return new MyRepCellInfo(MyCult.GetStr_Obj(text), img, cellInfoFlag, boldText, focus);
        }



        /// <summary>
        /// Uses the record's display text for the field, whatever its format.
        /// </summary>
        protected string GetRecFldTxt(MyFldInfo_RepNew fldInfo, MyGridRow_RepNew row)
        {
            return row.m_Rec.GetText_Disp(fldInfo.m_Fld);
        }

        /// <summary>
        /// Suiting and Epos fields give their display text instead of the raw value. For these
        /// formats, ValA is therefore a string.
        /// </summary>
        protected Object GetRecFldVal(MyFldInfo_RepNew fldInfo, MyGridRow_RepNew row)
        {
            var fld = fldInfo.m_Fld;
            var rec = row.m_Rec;
            switch (fldInfo.Format)
            {
                case FldInfo_RepFlagNew.F_Suiting:
                case FldInfo_RepFlagNew.F_Epos:
                    return rec.GetText_Disp(fld);
            }
            return rec.GetValue<Object>(fld);
        }

        /// <summary>
        /// Events are ignored while another is being handled or while the dialog is closing. Jobs
        /// go into a set, so a job requested twice runs once.
        /// </summary>
        public void OnEvent(ReplaceEvent e)
        {
            if (processingEvent || m_Data.m_InClosing)
                return;
            try
            {
                processingEvent = true;

                MyHashSet<ReplaceEventJob> hash = new MyHashSet<ReplaceEventJob>();
                PopulateEventJobs(e, hash);
                // Read before the jobs run. The last layout mode is stored only if
                // ProcessEventJobs returns normally. After an exception, the next event still sees
                // the old mode and rebuilds the layout.
                var doLayout = hash.Contains(ReplaceEventJob.Layout);
                ProcessEventJobs(hash);
                if (doLayout)
                    m_Data.m_LastRepLayoutMode = this.RepLayoutMode;
            }
            catch (Exception ex)
            {
                // Exceptions are shown in a debug message box and not rethrown. The finally block
                // always clears the guard.
                MyEnvironment.ShowDebugMsgBox(ex.Message);
            }
            finally
            {
                this.processingEvent = false;
            }
        }

        /// <summary>
        /// Adds jobs for mode changes, dialog start and field A changes. It then adds layout and
        /// grid column jobs when the layout mode differs from the last one applied, and finally
        /// adds the input control jobs of the current mode class.
        /// </summary>
        public void PopulateEventJobsHelper(ReplaceEvent e, MyHashSet<ReplaceEventJob> hash)
        {
            switch (e)
            {
                case ReplaceEvent.InitCtrls:
                    hash.TryAddRange(
                        ReplaceEventJob.ComboBox_FldA,
                        ReplaceEventJob.InitCtrls,
                        ReplaceEventJob.DataTypeA,
                        ReplaceEventJob.ComboBox_FldB,
                        ReplaceEventJob.GridColumns);
                    break;
                case ReplaceEvent.RadioButton_Mode:
                    hash.TryAddRange(
                        ReplaceEventJob.ComboBox_FldA,
                        ReplaceEventJob.DataTypeA,
                        ReplaceEventJob.ComboBox_FldB,
                        ReplaceEventJob.GridColumns);
                    break;
                case ReplaceEvent.ComboBox_FldA:
                    // process jobs with fldA
                    hash.TryAddRange(
                        ReplaceEventJob.DataTypeA,
                        ReplaceEventJob.InitCtrls,
                        ReplaceEventJob.ComboBox_FldB);
                    break;
                default:
                    // Any other event is not expected here and only raises a debug message box.
                    // The layout and mode jobs below are still added.
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            bool layChanged, gridColChanged;
            // Empty means no layout has been applied yet, so both the layout and the grid columns
            // are rebuilt. Otherwise the layout changes whenever the two modes differ. Grid
            // columns change only on a switch into or out of the Fld layout. For example, going
            // from one non-Fld layout to another gives layChanged true and gridColChanged false.
            // Mode and init events already add GridColumns, so this matters mostly for field A
            // changes.
            if (m_Data.m_LastRepLayoutMode == ReplaceLayoutMode.Empty)
            {
                layChanged = true;
                gridColChanged = true;
            }
            else
            {
                layChanged = (m_Data.m_LastRepLayoutMode != this.RepLayoutMode);
                gridColChanged = (m_Data.m_LastRepLayoutMode == ReplaceLayoutMode.Fld || this.RepLayoutMode == ReplaceLayoutMode.Fld) && (m_Data.m_LastRepLayoutMode != this.RepLayoutMode);
            }
            if (layChanged)
                hash.TryAddRange(ReplaceEventJob.Layout, ReplaceEventJob.InitCtrls);
            if (gridColChanged)
                hash.TryAdd(ReplaceEventJob.GridColumns);

            switch (m_ModeClass)
            {
                case ReplaceModeClass.Complete:
                    // Complete_Full picks its input control by field A format: combo boxes for
                    // suiting type, key type, cylinder type and Epos, and the text box for
                    // everything else. The other Complete modes always use the text box.
                    if (m_Mode == ReplaceModeNew.Complete_Full)
                    {
                        switch (m_Data.m_FldInfoA.Format)
                        {
                            case FldInfo_RepFlagNew.F_SuitingType:
                                hash.TryAdd(ReplaceEventJob.ComboBox_Complete_SuitingType);
                                break;
                            case FldInfo_RepFlagNew.F_KeyType:
                                hash.TryAdd(ReplaceEventJob.ComboBox_Complete_KeyType);
                                break;
                            case FldInfo_RepFlagNew.F_CylType:
                                hash.TryAdd(ReplaceEventJob.ComboBox_Complete_CylType);
                                break;
                            case FldInfo_RepFlagNew.F_Epos:
                                hash.TryAdd(ReplaceEventJob.ComboBox_Complete_Epos);
                                break;
                            default:
                                hash.TryAdd(ReplaceEventJob.TextBox_Complete);
                                break;
                        }
                    }
                    else
                        hash.TryAdd(ReplaceEventJob.TextBox_Complete);
                    break;
                case ReplaceModeClass.SearchAndReplace:
                    hash.TryAddRange(ReplaceEventJob.CheckBox_CaseSens, ReplaceEventJob.TextBox_SearchFor, ReplaceEventJob.TextBox_ReplaceBy);
                    break;
                case ReplaceModeClass.Number:
                    hash.TryAddRange(ReplaceEventJob.TextBox_Prefix, ReplaceEventJob.TextBox_Suffix, ReplaceEventJob.TextBox_Start, ReplaceEventJob.TextBox_Step);
                    break;
                case ReplaceModeClass.Fld:
                    hash.TryAddRange(ReplaceEventJob.ComboBox_FldB, ReplaceEventJob.DataTypeB);
                    break;
            }
        }

        /// <summary>
        /// Grid is always added, so every event, including a bare process status change, refreshes
        /// the grid. Mode, init and field A events go through the helper. Every other event maps to
        /// its single matching job.
        /// </summary>
        public void PopulateEventJobs(ReplaceEvent e, MyHashSet<ReplaceEventJob> hash)
        {
            hash.TryAdd(ReplaceEventJob.Grid);

            switch (e)
            {
                case ReplaceEvent.RadioButton_Mode:
                case ReplaceEvent.InitCtrls:
                case ReplaceEvent.ComboBox_FldA:
                    PopulateEventJobsHelper(e, hash);
                    break;
                case ReplaceEvent.ComboBox_FldB:
                    // A field B change refreshes both the field B combo and its data type display.
                    hash.TryAddRange(ReplaceEventJob.ComboBox_FldB, ReplaceEventJob.DataTypeB);
                    break;
                case ReplaceEvent.TextBox_Complete:
                    hash.TryAddRange(ReplaceEventJob.TextBox_Complete);
                    break;
                case ReplaceEvent.ComboBox_Complete_SuitingType:
                    hash.TryAddRange(ReplaceEventJob.ComboBox_Complete_SuitingType);
                    break;
                case ReplaceEvent.ComboBox_Complete_KeyType:
                    hash.TryAddRange(ReplaceEventJob.ComboBox_Complete_KeyType);
                    break;
                case ReplaceEvent.ComboBox_Complete_CylType:
                    hash.TryAddRange(ReplaceEventJob.ComboBox_Complete_CylType);
                    break;
                case ReplaceEvent.ComboBox_Complete_Epos:
                    hash.TryAddRange(ReplaceEventJob.ComboBox_Complete_Epos);
                    break;
                case ReplaceEvent.TextBox_SearchFor:
                    hash.TryAddRange(ReplaceEventJob.TextBox_SearchFor);
                    break;
                case ReplaceEvent.TextBox_ReplaceBy:
                    hash.TryAddRange(ReplaceEventJob.TextBox_ReplaceBy);
                    break;
                case ReplaceEvent.TextBox_Prefix:
                    hash.TryAddRange(ReplaceEventJob.TextBox_Prefix);
                    break;
                case ReplaceEvent.TextBox_Suffix:
                    hash.TryAddRange(ReplaceEventJob.TextBox_Suffix);
                    break;
                case ReplaceEvent.TextBox_Start:
                    hash.TryAddRange(ReplaceEventJob.TextBox_Start);
                    break;
                case ReplaceEvent.TextBox_Step:
                    hash.TryAddRange(ReplaceEventJob.TextBox_Step);
                    break;
                case ReplaceEvent.CheckBox_CaseSens:
                    hash.TryAddRange(ReplaceEventJob.CheckBox_CaseSens);
                    break;
                case ReplaceEvent.ProcessStatus:
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }

        /// <summary>
        /// Gives the label object for the data type text box. An unchosen field shows an empty
        /// string. A format not listed returns null.
        /// </summary>
        protected Object GetDataTypeStrObj(MyFldInfo_RepNew fldInfo)
        {
            switch (fldInfo.Format)
            {
                case FldInfo_RepFlagNew.F_Str:
                case FldInfo_RepFlagNew.F_Suiting:
                    return StrID.Text;
                case FldInfo_RepFlagNew.F_Float:
                    return StrID.Float;
                case FldInfo_RepFlagNew.F_Int:
                    return StrID.Integer;
                case FldInfo_RepFlagNew.F_Date_EmptyAllowed:
                    return StrID.Date;
                case FldInfo_RepFlagNew.F_SuitingType:
                    return StrID.Suiting_Type;
                case FldInfo_RepFlagNew.F_KeyType:
                    return StrID.Key_Type;
                case FldInfo_RepFlagNew.F_CylType:
                    return StrID.Cyl_Type;
                case FldInfo_RepFlagNew.F_Epos:
                    return StrID.Epos;
                case FldInfo_RepFlagNew.F_PleaseSelect:
                    return string.Empty;
            }
            return null;
        }

        /// <summary>
        /// Runs as a MyThreadUI. Each GetRowInfo call and the final SetGridColMarked go through
        /// m_Dlg.ThreadSave. A cancel returns early without touching the marks.
        /// </summary>
        private void FindAnyError(ManualResetEventSlim canceled)
        {
            bool anyErr = false;
            bool marked = false;
            foreach (var x1 in m_Data.m_Rows)
            {
                if (canceled.IsSet)
                    return;
                var row = (MyGridRow_RepNew)x1;
                MyRepRowInfo rowInfo = null;
                m_Dlg.ThreadSave(() => rowInfo = this.GetRowInfo(row));
                // If a row says the start button should be off, the scan stops with marked left at
                // its current value.
                if (rowInfo != null && !rowInfo.IsStartBtn_Enabled)
                    break;
                // marked becomes true once any row has passed the start button check. The first
                // non-OK row sets anyErr and ends the scan. For example, rows OK, OK, error give
                // marked true and anyErr true after the third row. An empty row list gives false
                // for both.
                marked = true;
                if (!rowInfo.IsOK)
                {
                    anyErr = true;
                    break;
                }
            }
            m_Dlg.ThreadSave(() => m_Data.SetGridColMarked(marked, anyErr));
        }

        /// <summary>
        /// The base handles only the Layout, InitCtrls, ComboBox_FldA, GridColumns, Grid and
        /// DataTypeA jobs. Other jobs in the set have no effect here. The status block and the
        /// finder thread run on every call, whatever the set holds.
        /// </summary>
        public virtual void ProcessEventJobs(MyHashSet<ReplaceEventJob> hash)
        {
            MyCtrl_ReplaceGrid ctrlReplace;

            if (hash.Contains(ReplaceEventJob.Layout))
            {
                // Everything below the selection label is cleared, in every column, and then
                // rebuilt from the controls of the dialog's currently selected mode.
                TableLayoutPanelCellPosition posLabelStatus = this.m_TblLayPanel.GetCellPosition(this.m_Label_Sel);
                int posY = posLabelStatus.Row + 1;
                // remove all old labels and controls
                for (int x = 0; x < this.m_TblLayPanel.ColumnCount; x++)
                    for (int y = posY; y < this.m_TblLayPanel.RowCount; y++)
                    {
                        Control ctrl = this.m_TblLayPanel.GetControlFromPosition(x, y);
                        if (ctrl != null)
                            this.m_TblLayPanel.Controls.Remove(ctrl);
                    }

                int currRow = posY;

                foreach (var x1 in m_Dlg.p_Data.m_ReplaceModeSel.List_DynCtrls)
                {
                    int rowSpanHelper = 0;
                    if (x1.Item1 != null)
                    {
                        this.m_TblLayPanel.Controls.Add(x1.Item1, 0, currRow);
                        rowSpanHelper = Math.Max(rowSpanHelper, this.m_TblLayPanel.GetRowSpan(x1.Item1));
                    }
                    if (x1.Item2 != null)
                    {
                        this.m_TblLayPanel.Controls.Add(x1.Item2, 1, currRow);
                        // The status box spans three rows. currRow moves on by the largest span in
                        // each pair, so the pair after the status box starts three rows lower.
                        if (x1.Item2 == this.m_RichTextBox_Status)
                            this.m_TblLayPanel.SetRowSpan(x1.Item2, 3);
                        rowSpanHelper = Math.Max(rowSpanHelper, this.m_TblLayPanel.GetRowSpan(x1.Item2));
                    }
                    currRow += rowSpanHelper;
                }
            }

            // The status is read once, here. The switches below keep using this value even after
            // QueryInput_Init is changed to QueryInput further down.
            var prevStatus = m_Data.GetProcessStatus();

            // Recently used values are initialized for this mode class only when input starts.
            if (prevStatus == ReplaceProcessStatus.QueryInput_Init)
                m_Data.m_RecentlyUsedVal.InitVal(this.m_ModeClass);

            if (hash.Contains(ReplaceEventJob.InitCtrls))
                InitCtrls();

            switch (prevStatus)
            {
                // On entering input, old grid marks are removed, controls are enabled and the
                // status moves to QueryInput. When the worker starts, the controls are disabled
                // instead.
                case ReplaceProcessStatus.QueryInput_Init:
                    this.m_Data.RemGridColMarked();
                    DoEnableCtrls(true);
                    m_Data.SetProcessStatus(ReplaceProcessStatus.QueryInput, false);
                    break;
                case ReplaceProcessStatus.Worker_Start:
                    DoEnableCtrls(false);
                    break;
            }


            // update status conns
            {
                String str01 = null;
                Object str02 = null;

                var richTxtBox = m_RichTextBox_Status.p_RichTextBox;
                m_RichTextBox_Status.p_DisplayStyle = RichTextBoxDisplayStyle.Normal;

                switch (prevStatus)
                {
                    case ReplaceProcessStatus.QueryInput_Init:
                    case ReplaceProcessStatus.QueryInput:
                        // A null row gives only the overall input status, without row values, for
                        // the status box and the start button.
                        MyRepRowInfo rowInfo = this.GetRowInfo(null);

                        str01 = rowInfo.StatusText_TextBox;
                        str02 = StrID.Start;

                        // abort old finder thread
                        for (int i = m_Data.m_List_ThreadUI.Count - 1; i >= 0; i--)
                        {
                            MyThreadUI thread = m_Data.m_List_ThreadUI[i];
                            thread.Cancel = true;
                            if (!thread.IsAlive)
                                m_Data.m_List_ThreadUI.RemoveAt(i);
                        }
                        m_Data.m_List_ThreadUI.Add(new MyThreadUI(FindAnyError));
                        // The start button is enabled and marked together from the same status.
                        m_Button_Start.Enabled = m_Button_Start.Marked = rowInfo.IsStartBtn_Enabled;
                        break;
                    case ReplaceProcessStatus.Worker_Start:
                    case ReplaceProcessStatus.Worker_ProcessStarted:
                        // Shows progress from m_Cnt_Processed and m_Cnt, and the button switches
                        // to Cancel.
                        str01 = MyCult.GetStr_Format("{0}: {1}", StrID.Processed, MyCult.GetStr_Format(StrID.X_Of_Y, m_Data.m_Cnt_Processed, m_Data.m_Cnt));
                        str02 = StrID.Cancel;
                        break;
                    case ReplaceProcessStatus.Worker_Canceled:
                    case ReplaceProcessStatus.Worker_Succeeded:
                        // With errors, the summary has a header line (aborted or incorrect)
                        // followed by the success and error counts. The box uses the MarkedA
                        // style.
                        if (m_Data.m_Cnt_Status_Err > 0)
                        {
                            (Object text, int val)[] arrTupel = {
                                (StrID.Successfull, this.m_Data.m_Cnt_Status_OK),
                                (StrID.Error, this.m_Data.m_Cnt_Status_Err)};

                            StringBuilder sb = new StringBuilder();
                            if (prevStatus == ReplaceProcessStatus.Worker_Canceled)
                                sb.AppendLine(MyCult.GetStr(StrID.ProcessAborted));
                            else
                                sb.AppendLine(MyCult.GetStr(StrID.ProcessIncorrect));

                            // The tab stop is at least 40 pixels, or the widest label plus 10. For
                            // example, a label measuring 50 pixels moves the stop to 60, so the
                            // counts line up after the labels.
                            int tabStop = 40;
                            foreach (var x1 in arrTupel)
                            {
                                var str = MyCult.GetStr_Obj(x1.text) + ":";
                                tabStop = Math.Max(tabStop, TextRenderer.MeasureText(str, richTxtBox.Font).Width + 10);
                                sb.Append(String.Format("{0}\t{1}\n", str, x1.val));
                            }
                            richTxtBox.Clear();
                            richTxtBox.SelectionTabs = new int[] { tabStop };
                            str01 = sb.ToString();
                            m_RichTextBox_Status.p_DisplayStyle = RichTextBoxDisplayStyle.MarkedA;
                        }
                        else
                        {
                            (Object text, int val)[] arrTupel = {
                                (StrID.Successfull, this.m_Data.m_Cnt_Status_OK) };
                            // Without errors, only the success count is listed. The header line
                            // reads aborted or successful.
                            StringBuilder sb = new StringBuilder();
                            if (prevStatus == ReplaceProcessStatus.Worker_Canceled)
                                sb.AppendLine(MyCult.GetStr(StrID.ProcessAborted));
                            else
                                sb.AppendLine(MyCult.GetStr(StrID.ProcessSuccessful));
                            int tabStop = 40;
                            foreach (var x1 in arrTupel)
                            {
                                var str = MyCult.GetStr_Obj(x1.text) + ":";
                                tabStop = Math.Max(tabStop, TextRenderer.MeasureText(str, richTxtBox.Font).Width + 10);
                                sb.Append(String.Format("{0}\t{1}\n", str, x1.val));
                            }
                            richTxtBox.Clear();
                            richTxtBox.SelectionTabs = new int[] { tabStop };
                            str01 = sb.ToString();
                        }
                        // After the worker has finished, either way, the start button offers new
                        // input.
                        str02 = StrID.NewInput;
                        break;
                }
                // Button and box text are set after every status. Statuses not covered above leave
                // both values null.
                m_Button_Start.Text = MyCult.GetStr_Obj(str02);
                m_Button_Start.Refresh();
                richTxtBox.Text = MyCult.GetStr_Obj(str01);
                richTxtBox.Refresh();
            }

            if (hash.Contains(ReplaceEventJob.ComboBox_FldA))
            {
                foreach (MyComboBoxItem cb in m_ComboBox_FldA.Items)
                {
                    // Fields that do not fit this mode are hidden in the combo rather than
                    // removed, so they come back when the mode changes.
                    ComboBoxItemFlag ci = this.IsFldCompatibelWithMode((MyFldInfo_RepNew)cb.p_Value) ? ComboBoxItemFlag.None : ComboBoxItemFlag.Invisible;
                    cb.RepFlag(ci);
                }
                this.m_ComboBox_FldA.Refresh();
            }

            // The grid control may be missing from the layout. In that case the column and grid
            // jobs are skipped.
            ctrlReplace = m_Dlg.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ReplaceGrid>();
            if (ctrlReplace != null)
            {
                if (hash.Contains(ReplaceEventJob.GridColumns))
                    ctrlReplace.ReloadGridCol();
                if (hash.Contains(ReplaceEventJob.Grid))
                    ctrlReplace.Grid.Refresh();
            }

            if (hash.Contains(ReplaceEventJob.DataTypeA))
                m_TextBox_DataTypeA.p_TextBox.Text = MyCult.GetStr_Obj(GetDataTypeStrObj(this.m_Data.m_FldInfoA));
        }

        /// <summary>
        /// Adds all descendants of parent to list and returns that same list. The start button and
        /// status box are skipped, along with anything inside them.
        /// </summary>
        private MyList<Control> GetCtrlsRecursive(Control parent, MyList<Control> list)
        {
            foreach (Control child in parent.Controls)
            {
                if (child != m_Button_Start && child != m_RichTextBox_Status)
                {
                    list.Add(child);
                    if (child.Controls.Count > 0)
                        GetCtrlsRecursive(child, list);
                }
            }
            return list;
        }

        /// <summary>
        /// GetType is compared exactly, so only MyComboBox itself gets p_Enabled, and only
        /// RadioButton itself gets the enabled or disabled text color. Derived types take the plain
        /// Enabled path. The start button and status box are not collected, so the start button,
        /// which reads Cancel while the worker runs, keeps its state.
        /// </summary>
        private void DoEnableCtrls(bool enable)
        {
            var ctrls = GetCtrlsRecursive(m_TblLayPanel, new MyList<Control>());
            foreach (var ctrl in ctrls)
            {
                if (ctrl.GetType() == typeof(MyComboBox))
                {
                    ((MyComboBox)ctrl).p_Enabled = enable;
                }
                else
                    ctrl.Enabled = enable;
                if (ctrl.GetType() == typeof(RadioButton))
                    ((RadioButton)ctrl).ForeColor = MyAppearance.GetColor(enable ? ColorID.RadioButton_Enabled : ColorID.RadioButton_Disabled);
                ctrl.Refresh();
            }
        }

        /// <summary>
        /// Writes one row only if its status is OK and adds to either the OK or the error count.
        /// The processed count goes up in both cases. If an exception is thrown, a debug message
        /// box is shown and none of the counts after the failing step change.
        /// </summary>
        public void Replace(MyGridRow_RepNew row)
        {
            try
            {
                var rowInfo = this.GetRowInfo(row);
                if (rowInfo.IsOK)
                {
                    var dbRow = row.m_Rec;
                    var changed = false;
                    switch (this.m_Mode)
                    {
                        // Copy writes only field B, from preview B. Switch and Swap write both
                        // fields from their previews.
                        case ReplaceModeNew.Fld_Copy:
                            dbRow.SetValue<Object>(m_Data.m_FldInfoB.m_Fld, rowInfo.ValPreviewB);
                            changed = true;
                            break;
                        case ReplaceModeNew.Fld_Switch:
                        case ReplaceModeNew.Fld_Swap:
                            dbRow.SetValue<Object>(m_Data.m_FldInfoA.m_Fld, rowInfo.ValPreviewA);
                            dbRow.SetValue<Object>(m_Data.m_FldInfoB.m_Fld, rowInfo.ValPreviewB);
                            changed = true;
                            break;
                        default:
                            // The Epos virtual display field is not written directly. When the
                            // record is a key and preview A is an Epos record, the key gets the
                            // Epos ID. Otherwise nothing is written, but the row still counts as
                            // OK.
                            if (m_Data.m_FldInfoA.m_Fld.p_FldID == FldID_Main.Key_Epos_VirtDisp)
                            {
                                if (dbRow is MyRecMain_Key key && rowInfo.ValPreviewA is MyRecMain_Epos epos)
                                {
                                    key.p_EposID = epos.p_ID;
                                    changed = true;
                                }
                            }
                            else
                            {
                                dbRow.SetValue<Object>(m_Data.m_FldInfoA.m_Fld, rowInfo.ValPreviewA);
                                changed = true;
                            }
                            break;
                    }
                    // The record is saved only when a value was actually set.
                    if (changed)
                        dbRow.UpdateRec();
                    m_Data.m_Cnt_Status_OK++;
                }
                else
                {
                    m_Data.m_Cnt_Status_Err++;
                }
                m_Data.m_Cnt_Processed++;
            }
            catch
            {
                MyEnvironment.ShowDebugMsgBox();
            }
        }
    }
}
