/*
 * Derives a fixed set of descriptors for one record kind: a short tag string, the backing table, a
 * display name, the header id field, the GUID field and an optional set of accepted import/export
 * versions. The constructor fills all of them in a single switch on the kind. Unrecognized kinds
 * and TimeObj also show a debug message box. HasHdrID and IsVersSupported only read these fields
 * afterwards, and GetForeignTbl walks the foreign-key tables of the stored table.
 */
using System;
using System.Linq;

using CommonClasses;

using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
 public class MyKwdModInfo
 {
  public KwdRid m_Rid;
  public string m_KwdRidStr;
  public string m_ModDisp;
  public MyTblMain m_Tbl;
  public KwdFid m_HdrID;
  /// <summary>
  /// A null set means no version restriction, so IsVersSupported then accepts every version.
  /// </summary>
  MyHashSet<ImpExpVers> m_Hash_Vers;
  public KwdFid m_Guid;

  public MyKwdModInfo(KwdRid Rid)
  {
   m_Rid=Rid;
   m_Hash_Vers=null;

   // Each branch stores either a string id or a literal here, and it is turned into display text
   // once after the switch.
   object DispObj;
   switch(Rid)
   {
    case KwdRid.Header:
     m_KwdRidStr="O";
     m_Tbl=MyTblMain.p_Undefined;
     DispObj=StrID.Header;
     m_HdrID=KwdFid.Unknown;
     m_Guid=KwdFid.Unknown;
     break;
    case KwdRid.LockSys:
     m_KwdRidStr="L";
     m_Tbl=MyTblMain.p_LockSys;
     DispObj=StrID.LockSys_p;
     m_HdrID=KwdFid.H_ID_L;
     m_Guid=KwdFid.L_GUID;
     break;
    case KwdRid.Key:
     m_KwdRidStr="K";
     m_Tbl=MyTblMain.p_Key;
     DispObj=StrID.Key_p;
     m_HdrID=KwdFid.H_ID_K;
     m_Guid=KwdFid.K_GUID;
     break;
    case KwdRid.Cyl:
     m_KwdRidStr="D";
     m_Tbl=MyTblMain.p_Cyl;
     DispObj=StrID.Cyl_p;
     m_HdrID=KwdFid.H_ID_D;
     m_Guid=KwdFid.D_GUID;
     break;
    case KwdRid.Suiting:
     m_KwdRidStr="C";
     m_Tbl=MyTblMain.p_Suiting;
     DispObj=StrID.Suiting_p;
     m_HdrID=KwdFid.H_ID_C;
     m_Guid=KwdFid.C_GUID;
     break;
    // KeySuiting and CylSuiting reuse Suiting's tag "C" and its header and GUID fields, so the tag
    // alone cannot tell these three kinds apart; only the table and the display text differ.
    case KwdRid.KeySuiting:
     m_KwdRidStr="C";
     m_Tbl=MyTblMain.p_KeySuiting;
     DispObj=StrID.KeySuiting_p;
     m_HdrID=KwdFid.H_ID_C;
     m_Guid=KwdFid.C_GUID;
     break;
    case KwdRid.CylSuiting:
     m_KwdRidStr="C";
     m_Tbl=MyTblMain.p_CylSuiting;
     DispObj=StrID.CylSuiting_p;
     m_HdrID=KwdFid.H_ID_C;
     m_Guid=KwdFid.C_GUID;
     break;
    case KwdRid.Pers:
     m_KwdRidStr="P";
     m_Tbl=MyTblMain.p_Pers;
     DispObj=StrID.Pers_p;
     m_HdrID=KwdFid.H_ID_P;
     m_Guid=KwdFid.P_GUID;
     break;
    case KwdRid.Build:
     m_KwdRidStr="B";
     m_Tbl=MyTblMain.p_Build;
     DispObj=StrID.Build_p;
     m_HdrID=KwdFid.H_ID_B;
     m_Guid=KwdFid.B_GUID;
     break;
    case KwdRid.Order:
     m_KwdRidStr="S";
     m_Tbl=MyTblMain.p_Order;
     DispObj=StrID.Order_p;
     m_HdrID=KwdFid.H_ID_O;
     m_Guid=KwdFid.O_GUID;
     break;
    case KwdRid.Journal:
     m_KwdRidStr="J";
     m_Tbl=MyTblMain.p_JourCommon;
     DispObj=StrID.Jour_p;
     m_HdrID=KwdFid.H_ID_J;
     // Journal and Conn_Pers_Ord accept only Kwd_13, while JourKey, JourCyl, JourOrd and Epos
     // accept only Kwd_20.
     m_Hash_Vers=new MyHashSet<ImpExpVers>(new ImpExpVers[]{ImpExpVers.Kwd_13});
     m_Guid=KwdFid.J_GUID;
     break;
    case KwdRid.JourKey:
     m_KwdRidStr="JK";
     m_Tbl=MyTblMain.p_JourKey;
     DispObj=StrID.JourKey;
     m_HdrID=KwdFid.H_ID_JK;
     m_Hash_Vers=new MyHashSet<ImpExpVers>(new ImpExpVers[]{ImpExpVers.Kwd_20});
     m_Guid=KwdFid.JK_GUID;
     break;
    case KwdRid.JourCyl:
     m_KwdRidStr="JD";
     m_Tbl=MyTblMain.p_JourCyl;
     DispObj=StrID.JourCyl;
     m_HdrID=KwdFid.H_ID_JC;
     m_Hash_Vers=new MyHashSet<ImpExpVers>(new ImpExpVers[]{ImpExpVers.Kwd_20});
     m_Guid=KwdFid.JD_GUID;
     break;
    case KwdRid.JourOrd:
     m_KwdRidStr="JS";
     m_Tbl=MyTblMain.p_JourOrd;
     DispObj=StrID.JourOrd;
     m_HdrID=KwdFid.H_ID_JO;
     m_Hash_Vers=new MyHashSet<ImpExpVers>(new ImpExpVers[]{ImpExpVers.Kwd_20});
     m_Guid=KwdFid.JS_GUID;
     break;
    case KwdRid.TimeObj:
     MyEnvironment.ShowDebugMsgBox();
     m_KwdRidStr="Z";
     m_Tbl=MyTblMain.p_Undefined;
     // Unlike the other known kinds, TimeObj gets a literal "?" instead of a string id.
     DispObj="?";
     m_HdrID=KwdFid.H_ID_Z;
     m_Guid=KwdFid.Unknown;
     break;
    case KwdRid.MechFunc:
     m_KwdRidStr="F";
     m_Tbl=MyTblMain.p_Undefined;
     DispObj=StrID.Function_p;
     m_HdrID=KwdFid.Unknown;
     m_Guid=KwdFid.Unknown;
     break;
    case KwdRid.Conn_Pers_Ord:
     m_KwdRidStr="W";
     m_Tbl=MyTblMain.p_Undefined;
     DispObj=StrID.Con_OrdPers;
     m_HdrID=KwdFid.Unknown;
     m_Hash_Vers=new MyHashSet<ImpExpVers>(new ImpExpVers[]{ImpExpVers.Kwd_13});
     m_Guid=KwdFid.Unknown;
     break;
    case KwdRid.Epos:
     m_KwdRidStr="EP";
     m_Tbl=MyTblMain.p_Epos;
     DispObj=StrID.Epos_p;
     m_HdrID=KwdFid.H_ID_EP;
     m_Hash_Vers=new MyHashSet<ImpExpVers>(new ImpExpVers[]{ImpExpVers.Kwd_20});
     m_Guid=KwdFid.EP_GUID;
     break;
    case KwdRid.Ignored:
     m_KwdRidStr="?";
     m_Tbl=MyTblMain.p_Undefined;
     DispObj=StrID.Ignored;
     m_HdrID=KwdFid.Unknown;
     m_Guid=KwdFid.Unknown;
     break;
    default:
     MyEnvironment.ShowDebugMsgBox();
     m_KwdRidStr="?";
     m_Tbl=MyTblMain.p_Undefined;
     DispObj="?";
     m_HdrID=KwdFid.Unknown;
     m_Guid=KwdFid.Unknown;
     break;
   }

   m_ModDisp=MyCult.GetStr_Obj(DispObj);
  }

 public bool HasHdrID
 {
  // This is false for Header, MechFunc, Conn_Pers_Ord, Ignored and unrecognized kinds, because
  // they all leave the header id Unknown.
  get{ return m_HdrID!=KwdFid.Unknown; }
 }

 public bool IsVersSupported(ImpExpVers Vers)
 {
  // For example, a Journal instance returns true for Kwd_13 and false for Kwd_20, while a Key
  // instance has a null set and returns true for both.
  return (m_Hash_Vers==null) || m_Hash_Vers.Contains(Vers);
 }

 public MyList<MyTblMain> GetForeignTbl()
 {
  MyList<MyTblMain> l=new MyList<MyTblMain>();
  switch(m_Tbl.p_TblID)
  {
   // Kinds without a real table yield an empty list.
   case TblID_Main.Undefined:
    break;
   // The common journal table has no foreign keys of its own here, so it reports the combined
   // lists of the three specific journal tables; a table targeted by more than one of them appears
   // more than once.
   case TblID_Main.JourCommon:
    l.AddRange(MyTblMain.p_JourKey.m_FldDict_ForeignKey.Keys.Cast<MyTblMain>());
    l.AddRange(MyTblMain.p_JourCyl.m_FldDict_ForeignKey.Keys.Cast<MyTblMain>());
    l.AddRange(MyTblMain.p_JourOrd.m_FldDict_ForeignKey.Keys.Cast<MyTblMain>());
   break;
   default:
    // Cast throws if any foreign-key dictionary key is not a MyTblMain.
    l.AddRange(m_Tbl.m_FldDict_ForeignKey.Keys.Cast<MyTblMain>());
    break;
  }
  return l;
 }

}//class
}//namespace
