/*
 * Builds and displays editable rows of per-culture description texts for user-defined
 * main-database fields. NewGridRow_List creates one row per qualifying field, filled from the
 * stored texts or the field's default. The comparer orders rows by table and then by field, and
 * GetCellInfo picks the cell content by the column's field ID.
 */
using CommonClasses;
using CommonControls;
using System.Collections.Generic;
using System.Linq;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridRow_DescFld : MyGridRowBase
    {
        public MyFldMain p_Fld { get; private set; }
        public MyCult p_Cult { get; private set; }
        public string p_Text { get; set; }

        public MyGridRow_DescFld(MyFldMain Fld, MyCult Cult, string Text)
        {
            p_Fld = Fld;
            p_Cult = Cult;
            p_Text = Text;
        }

        public static MyList<MyGridRowBase> NewGridRow_List(MyDictionary<MyFldMain, MyDictionary<MyCult, string>> Dict_TextFld, MyCult Cult)
        {
            MyList<MyGridRowBase> List = new MyList<MyGridRowBase>();
            // A field qualifies only if it is user-defined, not in the Suiting table and not in a
            // journal table.
            foreach (MyFldMain Fld in MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFldList_All<MyFldMain>().Where(f => f.p_IsUserDef && f.p_Tbl.p_TblID != TblID_Main.Suiting && !f.p_Tbl.p_IsJour))
            {
                string Text;
                // Falls back to the default text both when the field has no entry and when its
                // entry lacks this culture.
                if (!Dict_TextFld.TryGetValue(Fld, out MyDictionary<MyCult, string> Dict_Cult) || !Dict_Cult.TryGetValue(Cult, out Text))
                    Text = Fld.GetText_Default(Cult);
                List.Add(new MyGridRow_DescFld(Fld, Cult, Text));
            }
            return List;
        }

        public static IComparer<MyGridRowBase> NewComparer()
        {
            return new MyComparer_WithDelegate<MyGridRowBase>(delegate (MyGridRowBase A, MyGridRowBase B)
            {
                // These casts throw InvalidCastException if a row of another type is compared.
                MyGridRow_DescFld RowA = (MyGridRow_DescFld)A;
                MyGridRow_DescFld RowB = (MyGridRow_DescFld)B;
                int comp = RowA.p_Fld.p_TblID.CompareTo(RowB.p_Fld.p_TblID);
                if (comp == 0)
                    comp = RowA.p_Fld.p_FldID.CompareTo(RowB.p_Fld.p_FldID);
                return comp;
            });
        }

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Col = MyCellInfo.Extract<MyFldMain>(o);
            if (Col == null)
                return MyCellInfo.Empty;

            switch (Col.p_FldID)
            {
                // The field column shows the default text, while the description column shows the
                // editable p_Text.
                case FldID_Main.NoTbl_Fld: return new MyCellInfo(p_Fld.GetText_Default(p_Cult));
                case FldID_Main.NoTbl_Tbl: return new MyCellInfo(p_Fld.p_Tbl.GetText(p_Cult, GetStrFlag.NoDbgInfo), p_Fld.p_Tbl.p_Img);
                case FldID_Main.NoTbl_Desc: return new MyCellInfo(p_Text);
                default: return MyCellInfo.Empty;
            }
        }
    }
}
