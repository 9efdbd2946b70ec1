/*
 * Describes a structure-grid column bound to a main field, whose header text, image and width
 * depend on which special field it stands for. Key and cylinder connector columns show the table
 * icon without text. The YNK index column shows its own caption, and the separator is blank. Other
 * fields fall back to the field's own text and image and to the base width of 150.
 */
using System.Drawing;
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;


namespace KeyMagic.Sources
{
    public class MyGridCol_StuNew: MyGridColumnBase
    {
        public MyFldMain m_Fld;
        public string m_Text;
        /// <summary>
        /// Set to -1 by the constructor without an index. MyGridRow_Stu compares it with the row's
        /// YNK value to decide whether the cell shows a cross.
        /// </summary>
        public long m_YNK_Index;

        public MyGridCol_StuNew(FldID_Main FldID, GridColumnFlag Flag): base(null, 150, Flag)
        {
            m_Fld = MyFldMain.Get(FldID);
            m_Text = string.Empty;
            m_YNK_Index = -1L;
        }

        public MyGridCol_StuNew(FldID_Main FldID, string Text, long YNK_Index, GridColumnFlag Flag): base(null, 150, Flag)
        {
            m_Fld = MyFldMain.Get(FldID);
            m_Text = Text;
            m_YNK_Index = YNK_Index;
        }

        public override string p_Text
        {
            get
            {
                // Text is chosen by the mapped field's ID, while the image and width below switch
                // on the field's own ID.
                switch (m_Fld.p_MappedFld.p_FldID)
                {
                    case FldID_Main.NoTbl_Stu_Con_Key:
                    case FldID_Main.NoTbl_Stu_Con_Cyl:
                    case FldID_Main.NoTbl_Stu_Separator:
                        return string.Empty;

                    case FldID_Main.NoTbl_Stu_YNK_Index:
                        return m_Text;

                    case FldID_Main.Suiting_Unique_VirtDisp:
                        return MyCult.GetStr(StrID.Suiting);
                    default:
                        return m_Fld.p_Text;
                }
            }
        }

        public override Image p_Image
        {
            get
            {
                switch (this.m_Fld.p_FldID)
                {
                    case FldID_Main.NoTbl_Stu_Con_Key:
                        return MyTblMain.p_Key.p_Img;

                    case FldID_Main.NoTbl_Stu_Con_Cyl:
                        return MyTblMain.p_Cyl.p_Img;

                    case FldID_Main.NoTbl_Stu_YNK_Index:
                    case FldID_Main.NoTbl_Stu_Separator:
                        return null;

                    default:
                        return m_Fld.p_Img;
                }
            }
        }

        public override int p_Width
        {
            get
            {
                switch (this.m_Fld.p_FldID)
                {
                    case FldID_Main.NoTbl_Stu_Con_Key:
                    case FldID_Main.NoTbl_Stu_Con_Cyl:
                        return 25;

                    case FldID_Main.NoTbl_Stu_YNK_Index:
                        return 14;

                    case FldID_Main.NoTbl_Stu_Separator:
                        return 5;

                    default:
                        return base.p_Width;
                }
            }
            set
            {
                // Setting the width always goes to the base, so for the special columns the fixed
                // value from the getter still wins.
                base.p_Width = value;
            }
        }
    }
}
