/*
 * Builds a normalized suiting from a display text for a key or cylinder table of a lock system.
 * New converts the text into a structure object through the system's structure and splits it into
 * suiting and key-or-cylinder parts. It then looks up the fix definition of the matching suiting
 * table and rebuilds a normalized object from the suiting part to get its display string. Any
 * failed step returns null; unsupported tables and missing fix definitions also show a debug
 * message box.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
  public class MySuitingUnique
  {
    public MyCont_Struct m_suiting_struct;   // the suiting
    public MyCont_Struct m_keyorcyl_struct;
    public string m_disp_suiting;

    private MySuitingUnique()
    { }

    /// tbl decides fix 
    public static MySuitingUnique New(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, MyTblMain tbl, string unique)
    {
      MyRecMain_LockSys RecLockSys = rec as MyRecMain_LockSys;
      if (RecLockSys == null)
        return null;
      if (string.IsNullOrWhiteSpace(unique))
        return null;

      MyTblMain tblSuiting;
      switch (tbl.p_TblID)
      {
        case TblID_Main.Key: tblSuiting = MyTblMain.p_KeySuiting; break;
        case TblID_Main.Cyl: tblSuiting = MyTblMain.p_CylSuiting; break;
        default: MyEnvironment.ShowDebugMsgBox(); return null;
      }

      // Umformen des Katalogtexts in ein StuObj
      MyStu Stu = RecLockSys.p_Stu;
      MyStuObj stuObjCylSui = Stu.NewObj_FromDisp(tbl.p_TblID, unique);
      MyCont_Struct contCylSui; 
      // contCylSui receives the suiting part and contStd the key or cylinder part of the parsed
      // object.
      MyCont_Struct contStd; MyCont_Struct.FromStuObj(stuObjCylSui, out contCylSui, out contStd);

      // get the struct
      if (!Stu.m_Dict_Info.TryGetValue(tblSuiting.p_TblID, out MySortedDictionary<StuObjType, MyStuObjFix> fixOfTbl) ||
          !fixOfTbl.TryGetValue(stuObjCylSui.m_Fix.m_Type, out MyStuObjFix stuObjCylSui_Fix))
      {
        // The fix is looked up in the suiting table using the type of the parsed object's own fix,
        // so both lookups must succeed.
        MyEnvironment.ShowDebugMsgBox();
        return null;
      }

      // normalized suiting
      MyCont_Struct.ToStuObj(tblSuiting.p_TblID, stuObjCylSui_Fix, contCylSui, null, out MyStuObj outStuObj);

      // The display string comes from the normalized object, so it can differ from the unique text
      // passed in.
      return new MySuitingUnique()
      { m_suiting_struct = contCylSui, m_keyorcyl_struct = contStd, m_disp_suiting = Stu.Obj_ToString_Disp(outStuObj) };
    }

  }
}
