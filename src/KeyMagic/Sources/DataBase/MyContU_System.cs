/*
 * Reads and writes a settings container for the MyTblUserSett.p_System table, which holds a nested
 * MyCont_WndUser stored in the same flat-tree string. Load and save entries for that nested
 * container are passed to it rather than to the base handling.
 */
namespace KeyMagic.Sources.DataBase;

public class MyContU_System : MyDbMaster<TblID_WndUser, FldID_WndUser>.MyContB
{
    public override MyDbMaster<TblID_WndUser, FldID_WndUser>.MyTblB p_Tbl => MyTblUserSett.p_System;

    public MyCont_WndUser WndUser => (MyCont_WndUser)GetValue(DbU_Cluster.fldSubContainer_WndUser);

    public MyContU_System(object FlatTree)
    {
        // A null argument skips all loading and leaves the nested container unprepared.
        if (FlatTree != null)
        {
            _Init_Step1();
            // The nested container is prepared before the string is parsed, and checked and fixed
            // only after parsing ends.
            FromFlatTree((string)FlatTree);
            _Init_Step2();
        }
    }

    private void _Init_Step1()
    {
        WndUser.Load_Step1();
    }

    private void _Init_Step2()
    {
        WndUser.Load_Step2AndCheckAndFix();
    }

    public void Init()
    {
        WndUser.Load_CheckAndFix(null);
    }

    public override object InitValue(MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB Fld)
    {
        if (Fld.p_FldID == FldID_WndUser.System_SubCont_WndUser)
            return new MyCont_WndUser();

        return base.InitValue(Fld);
    }

    public override void Item_Load(int ParentID, int ID, string s)
    {
        // Entries under parent ID 104 are passed to the nested container by their own ID.
        if (ParentID == 104)
            WndUser.Item_Load(ID, s);
        else
            base.Item_Load(ParentID, ID, s);
    }

    public override void Item_Save(System.Text.StringBuilder FlatTree, FldID_WndUser FldID, MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB Fld, object Value)
    {
        if (Fld.p_FldID == FldID_WndUser.System_SubCont_WndUser)
            WndUser.ToFlatTree(FlatTree, (int)Fld.p_FldID);
        else
            base.Item_Save(FlatTree, FldID, Fld, Value);
    }
}
