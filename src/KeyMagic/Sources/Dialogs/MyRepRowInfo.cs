/*
 * Holds the per-row state of one replace preview: the row's current values in fields A and B, the
 * values the replace would produce, and the status from the checks. Each value is kept as a
 * display string and as a stored object. The properties turn the single Status into a status class
 * and derive everything else from that. The other outputs are whether the start button may be
 * enabled, the message for the dialog text box, the per-row message for the grid, and the row's
 * icon.
 */
using System;
using System.Windows.Forms;

using KeyMagic.Properties;
using CommonClasses;
using System.Drawing;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// One instance describes one grid row, or the dialog as a whole when a mode builds it for a
    /// null row. The replace modes fill it step by step and stop at the first failing check.
    /// </summary>
    public class MyRepRowInfo
    {
        /// <summary>
        /// Starts as Unknown, which no switch below lists. An untouched instance therefore counts
        /// as Error_Others: start button disabled, text box shows the general error text, and the
        /// icon is the warning.
        /// </summary>
        public ReplaceStatusNew Status;
        
        /// <summary>
        /// Current content of the row: Disp* is the text shown, Val* the stored value. The
        /// field-mode previews convert from DispA and DispB, not from the Val* objects.
        /// </summary>
        public string DispA;
        public object ValA;
        public string DispB;
        public object ValB;

        /// <summary>
        /// Values after the replace. They stay empty or null until a mode computes them, so a row
        /// that fails an earlier check shows no preview.
        /// </summary>
        public string DispPreviewA;
        public object ValPreviewA;
        public string DispPreviewB;
        public object ValPreviewB;

        public MyRepRowInfo()
        {
            Status = ReplaceStatusNew.Unknown;
            ValA = null;
            ValB = null;
            ValPreviewA = null;
            ValPreviewB = null;
            DispA = String.Empty;
            DispB = String.Empty;
            DispPreviewA = String.Empty;
            DispPreviewB = String.Empty;
        }
        
        /// <summary>
        /// Groups the detailed statuses. Input errors come from the dialog settings and affect
        /// every row alike. Record errors come from one record's data. Any status not listed here,
        /// Unknown included, falls to Error_Others.
        /// </summary>
        public ReplaceStatusClassNew StatusClass
        {
            get
            {
                switch (Status)
                {
                    case ReplaceStatusNew.OK:
                        return ReplaceStatusClassNew.OK;

                    case ReplaceStatusNew.Error_Input_Fld_PleaseSel:
                    case ReplaceStatusNew.Error_Input_Fld_NotCompatibleWithMode:
                    case ReplaceStatusNew.Error_Input_Fld_NotCompatibleWithFld:
                    case ReplaceStatusNew.Error_Input_Fld_Equal:
                    case ReplaceStatusNew.Error_Input_Value:
                    case ReplaceStatusNew.Error_Input_NotEqualLockSys:
                        return ReplaceStatusClassNew.Error_Input;

                    case ReplaceStatusNew.Error_Record_Protected:
                    case ReplaceStatusNew.Error_Record_OnlyElec:
                    case ReplaceStatusNew.Error_Record_OnlySideA:
                    case ReplaceStatusNew.Error_Record_NoLockSys:
                    case ReplaceStatusNew.Error_Record_Value:
                    case ReplaceStatusNew.Error_Record_EposMediaType:
                    case ReplaceStatusNew.Error_Record_KeyType_NotCompatible:
                    case ReplaceStatusNew.Error_Record_CylType_NotCompatible:
                        return ReplaceStatusClassNew.Error_Record;

                    default:
                        return ReplaceStatusClassNew.Error_Others;
                }
            }
        }
        public bool IsOK
        {
            get
            {
                return (Status == ReplaceStatusNew.OK);
            }
        }
        /// <summary>
        /// The replace may start while records have problems of their own, but not while the
        /// settings are invalid. Example: Error_Record_Protected maps to Error_Record, so this
        /// returns true; Error_Input_Value maps to Error_Input, so it returns false.
        /// </summary>
        public bool IsStartBtn_Enabled
        {
            get
            {
                switch (StatusClass)
                {
                    case ReplaceStatusClassNew.OK:
                    case ReplaceStatusClassNew.Error_Record:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Text for the dialog-wide message box. It names the setting that is wrong, and shows the
        /// start prompt when all is well.
        /// </summary>
        public string StatusText_TextBox
        {
            get
            {
                object disp;
                switch (Status)
                {
                    case ReplaceStatusNew.OK:
                        disp = StrID.StartReplace_Msg1;
                        break;

                    case ReplaceStatusNew.Error_Input_Fld_PleaseSel:
                        disp = StrID.Please_SelectFld;
                        break;

                    case ReplaceStatusNew.Error_Input_Fld_NotCompatibleWithMode:
                        disp = MyCult.GetStr_Format("{0}: {1} - {2}", StrID.NotCompatible, StrID.Method, StrID.Field);
                        break;

                    case ReplaceStatusNew.Error_Input_Fld_NotCompatibleWithFld:
                    case ReplaceStatusNew.Error_Input_Fld_Equal:
                        disp = MyCult.GetStr_Format("{0}: {1} - {2}", StrID.NotCompatible, StrID.Field, StrID.Field);
                        break;

                    case ReplaceStatusNew.Error_Input_Value:
                        disp = StrID.Err_Value;
                        break;

                    case ReplaceStatusNew.Error_Input_NotEqualLockSys:
                        disp = StrID.MultiArticleErr;
                        break;

                    // Record-level problems show the plain OK text here, because the start button
                    // stays enabled for them and the reason for each row appears in the grid
                    // through StatusText_Grid.
                    case ReplaceStatusNew.Error_Record_Protected:
                    case ReplaceStatusNew.Error_Record_OnlyElec:
                    case ReplaceStatusNew.Error_Record_OnlySideA:
                    case ReplaceStatusNew.Error_Record_NoLockSys:
                    case ReplaceStatusNew.Error_Record_Value:
                    case ReplaceStatusNew.Error_Record_EposMediaType:
                    case ReplaceStatusNew.Error_Record_KeyType_NotCompatible:
                    case ReplaceStatusNew.Error_Record_CylType_NotCompatible:
                        disp = StrID.OK;
                        break;

                    default:
                        disp = StrID.Error;
                        break;
                }
                return MyCult.GetStr_Obj(disp);
            }
        }
        /// <summary>
        /// Per-row reason shown in the grid. Only record-level statuses produce text.
        /// </summary>
        public string StatusText_Grid
        {
            get
            {
                object disp;
                switch (Status)
                {
                    case ReplaceStatusNew.Error_Record_Protected:
                        disp = StrID.Rec_Protected;
                        break;

                    case ReplaceStatusNew.Error_Record_OnlyElec:
                        disp = StrID.Elec;
                        break;

                    case ReplaceStatusNew.Error_Record_OnlySideA:
                        disp = StrID.InfoCtrl_NoCylType_SideB;
                        break;

                    case ReplaceStatusNew.Error_Record_NoLockSys:
                        disp = StrID.No_LockSys_Msg1;
                        break;

                    case ReplaceStatusNew.Error_Record_Value:
                        disp = StrID.Err_Value;
                        break;

                    case ReplaceStatusNew.Error_Record_EposMediaType:
                        disp = StrID.EposMediaType;
                        break;

                    case ReplaceStatusNew.Error_Record_KeyType_NotCompatible:
                        disp = MyCult.GetStr_Format("{0}: {1}", StrID.Key_Type, StrID.NotCompatible);
                        break;

                    case ReplaceStatusNew.Error_Record_CylType_NotCompatible:
                        disp = MyCult.GetStr_Format("{0}: {1}", StrID.Cyl_Type, StrID.NotCompatible);
                        break;

                    // OK, input errors and unknown statuses show no text in the grid, since input
                    // errors are already reported in the text box.
                    default:
                        disp = String.Empty;
                        break;
                }
                return MyCult.GetStr_Obj(disp);
            }
        }

        /// <summary>
        /// An OK row gets the check icon. Input errors get no icon, since every row would share
        /// them. Record errors and unknown statuses get the warning icon.
        /// </summary>
        public Image Img
        {
            get
            {
                switch (StatusClass)
                {
                    case ReplaceStatusClassNew.OK:
                        return Resources.OK_16x16;

                    case ReplaceStatusClassNew.Error_Input:
                        return null;

                    default:
                        return Resources.Warning2_16x16;
                }
            }
        }
    }
}
