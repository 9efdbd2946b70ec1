/*
 * Supplies the cells of a grid whose content is decided by the object in the dialog data's
 * m_ReplaceModeSel. Columns and rows both call its GetRepCellInfo with a column ID. A column
 * passes a null row to get its header text, and a row passes itself to get a cell. MyRepCellInfo
 * carries the answer: text, image, flags, and the back-mark and error states.
 */
using System.Windows.Forms;
using System.Drawing;

namespace KeyMagic.Sources.Dialogs
{
    //---------------------------------------------------------------------------------------------------

    public class MyRepCellInfo
    {
        public string m_dispTxt;
        public CommonControls.CellInfoFlag m_cellFlag;
        public bool m_cellBackMarked;
        public bool m_cellOnError;

        public CommonControls.MyCellInfo m_cellInfo;

        public Image m_CellImg;

        public MyRepCellInfo(string dispTxt, Image cellImg, CommonControls.CellInfoFlag cellFlag, bool cellBackMarked, bool cellOnError)
        {
            m_dispTxt = dispTxt;
            m_cellFlag = cellFlag;
            m_cellBackMarked = cellBackMarked;
            m_cellOnError = cellOnError;
            m_CellImg = cellImg;

            // The cell info is built once here from the arguments. Later writes to the public
            // fields above do not change m_cellInfo.
            m_cellInfo = new CommonControls.MyCellInfo(m_dispTxt, m_cellFlag, m_CellImg);
        }

    } // MyRepCellInfo

    //---------------------------------------------------------------------------------------------------

    public class MyGridCol_RepNew : CommonControls.MyGridColumnBase
    {
        public MyDlgData_ReplaceNew m_Data;
        public GridColID_RepNew m_ColID;

        //-----------------------------------------------
        public MyGridCol_RepNew(MyDlgData_ReplaceNew Data, GridColID_RepNew ColID)
        {
            m_Data = Data;
            m_ColID = ColID;
            // Every column gets the image flag whatever its ID. Only the width depends on the ID:
            // 25 for StatImage, 250 for Col_Note and 175 for any other.
            p_Flags |= CommonControls.GridColumnFlag.HasImage;
            switch (ColID)
            {
                case GridColID_RepNew.StatImage: p_Width = 25; break;
                case GridColID_RepNew.Col_Note: p_Width = 250; break;
                default: p_Width = 175; break;
            }
        }

        //-----------------------------------------------
        public override string p_Text => m_Data.m_ReplaceModeSel.GetRepCellInfo(m_ColID, null).m_dispTxt;

    } // MyGridCol_RepNew

    //---------------------------------------------------------------------------------------------------

    public class MyGridRow_RepNew : CommonControls.MyGridRowBase
    {
        public DataBase.MyDbMaster<DataBase.TblID_Main, DataBase.FldID_Main>.MyRecB m_Rec;
        public int m_RowOff;
        public MyDlgData_ReplaceNew m_Data;

        //-------------------------------------------
        public MyGridRow_RepNew(MyDlgData_ReplaceNew data, DataBase.MyDbMaster<DataBase.TblID_Main, DataBase.FldID_Main>.MyRecB rec, int rowOff)
        {
            m_Data = data;
            m_Rec = rec;
            m_RowOff = rowOff;
        }

        //-------------------------------------------
        public override CommonControls.MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyGridCol_RepNew Col = o as MyGridCol_RepNew;
            // A column object of another type gives a "?" cell instead of failing on the cast.
            if (Col == null) return new CommonControls.MyCellInfo("?");

            MyRepCellInfo RepCellInfo = Col.m_Data.m_ReplaceModeSel.GetRepCellInfo(Col.m_ColID, this);

            // Back-mark and error states are set again on every fetch, so they follow the mode's
            // current answer for this row and column.
            SetCellBackMarked(Col, RepCellInfo.m_cellBackMarked);
            SetCellError(Col, RepCellInfo.m_cellOnError);

            return RepCellInfo.m_cellInfo;
        }

    } // MyGridRow_RepNew


}
