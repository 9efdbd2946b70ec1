/*
 * Holds one editable field of a state-change dialog: its label, text box and picture box, the text
 * it started with, and whether it changed. ReadFromCtrl compares the trimmed box text with the
 * start text. An equal text is reported OK without any check. A different text goes through the
 * field's ConvertAndCheckValue. When that returns OK, the value is written into the dialog data's
 * new record for the field's table.
 */
using CommonControls;
using KeyMagic.Sources.DataBase;
using MyDbMaster = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.Journal
{
    public class MyChgStateData_Rec
    {
        #region public Properties
        public MyDlgData_ChgState p_DlgData { get; private set; }
        public MyFldMain p_Fld { get; private set; }
        public string p_FirstText { get; private set; }
        public string p_SavedTextBoxText { get; set; }
        public bool p_Changed { get; private set; }
        public MyLabel p_Label { get; set; }
        public MyTextBox p_MyTextBox { get; set; }
        public MyPictureBox p_PictureBox { get; set; }
        #endregion

        #region public Constructors
        public MyChgStateData_Rec(MyDlgData_ChgState DlgData, MyFldMain Fld, string FirstText)
        {
            p_DlgData = DlgData;
            p_Fld = Fld;
            // A null start text becomes empty, so an empty box counts as unchanged.
            p_FirstText = FirstText ?? string.Empty;
            p_SavedTextBoxText = p_FirstText;
            p_Label = new MyLabel { Text = Fld.p_Text };
            p_MyTextBox = new MyTextBox();
            p_MyTextBox.p_TextBox.Text = p_FirstText;
            p_PictureBox = new MyPictureBox();
        }
        #endregion

        #region public Methods
        public MyValidationItem ReadFromCtrl()
        {
            // Trimming first means "  abc " matches a start text of "abc".
            string text = p_MyTextBox.p_TextBox.Text.Trim();

            if (text == p_FirstText)
            {
                p_Changed = false;
                return new MyValidationItem(p_MyTextBox, p_Fld.p_Text, ValidationRes.OK, string.Empty, text);
            }

            MyValidationItem item = p_Fld.ConvertAndCheckValue(text);
            item.m_Ctrl = p_MyTextBox;
            // p_Changed is true only for a changed value that passed the check. An invalid entry
            // leaves it false.
            p_Changed = item.m_Res == ValidationRes.OK;
            // Without a new-record dictionary, or without an entry for the field's table, the
            // value is checked but stored nowhere.
            if (p_Changed && p_DlgData.p_NewRecDict != null && p_DlgData.p_NewRecDict.TryGetValue(p_Fld.p_TblID, out MyDbMaster.MyRecB rec))
            {
                rec.SetValue(p_Fld, item.m_Value);
            }
            return item;
        }
        #endregion
    }
}
