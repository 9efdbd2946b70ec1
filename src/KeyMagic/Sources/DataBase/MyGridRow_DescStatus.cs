/*
 * Builds and displays editable rows of per-culture texts for statuses whose text may be changed.
 * NewGridRow_List takes the stored text for each such status and culture, or falls back to the
 * default status text. Rows sort by Status enum value, and p_Tbl assigns each status to the key,
 * cylinder or order table for the table column.
 */
using CommonClasses;
using CommonControls;
using System.Collections.Generic;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridRow_DescStatus : MyGridRowBase
    {
        public Status p_Status { get; private set; }
        public MyCult p_Cult { get; private set; }
        public string p_Text { get; set; }

        public MyGridRow_DescStatus(Status Status, MyCult Cult, string Text)
        {
            p_Status = Status;
            p_Cult = Cult;
            p_Text = Text;
        }

        public static MyList<MyGridRowBase> NewGridRow_List(MyDictionary<Status, MyDictionary<MyCult, string>> Dict_TextStat, MyCult Cult)
        {
            MyList<MyGridRowBase> List = new MyList<MyGridRowBase>();
            foreach (Status Stat in MyTools.GetEnumValues<Status>(Status.Unknown))
            {
                if (!MyFldValues.IsStatus_TextChangeable(Stat))
                    continue;
                string Text;
                // A missing status entry, or a missing culture inside it, both lead to the default
                // text.
                if (!Dict_TextStat.TryGetValue(Stat, out MyDictionary<MyCult, string> Dict_Cult) || !Dict_Cult.TryGetValue(Cult, out Text))
                    Text = MyFldValues.GetDefaultStatusText(Stat, Cult);
                List.Add(new MyGridRow_DescStatus(Stat, Cult, Text));
            }
            return List;
        }

        public static IComparer<MyGridRowBase> NewComparer()
        {
            return new MyComparer_WithDelegate<MyGridRowBase>(delegate (MyGridRowBase A, MyGridRowBase B)
            {
                return ((MyGridRow_DescStatus)A).p_Status.CompareTo(((MyGridRow_DescStatus)B).p_Status);
            });
        }

        public MyTblMain_Module p_Tbl
        {
            get
            {
                // Key statuses, user-defined or depot, map to the key table, and cylinder statuses
                // map to the cylinder table. Every other status falls to the order table.
                if (MyFldValues.IsKeyStatus_UserDef(p_Status) || MyFldValues.IsKeyStatus_Depot(p_Status)) return MyTblMain.p_Key;
                if (MyFldValues.IsCylStatus_UserDef(p_Status) || MyFldValues.IsCylStatus_Depot(p_Status)) return MyTblMain.p_Cyl;
                return MyTblMain.p_Order;
            }
        }

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Col = MyCellInfo.Extract<MyFldMain>(o);
            if (Col == null)
                return MyCellInfo.Empty;

            switch (Col.p_FldID)
            {
                // The status column always shows the default text, so the stored description
                // appears only in the description column.
                case FldID_Main.NoTbl_Status: return new MyCellInfo(MyFldValues.GetDefaultStatusText(p_Status, p_Cult));
                case FldID_Main.NoTbl_Tbl: return new MyCellInfo(p_Tbl.GetText(p_Cult, GetStrFlag.NoDbgInfo), p_Tbl.p_Img);
                case FldID_Main.NoTbl_Desc: return new MyCellInfo(p_Text);
                default: return MyCellInfo.Empty;
            }
        }
    }
}
