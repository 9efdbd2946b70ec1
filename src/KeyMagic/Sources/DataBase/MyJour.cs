/*
 * Links each journal-table field to the original field it mirrors by parsing the text of its field
 * ID. Populate scans every field whose table has p_IsJour. It takes the ID text after the first
 * underscore as the original field name and links the two fields in both directions through
 * p_Fld_Jour and p_Fld_Frozen. It also marks the original field's table with p_HasFrozen. The
 * pairs are grouped in m_Dict_Orig2Jour by journal table and original field, with separate A and B
 * slots. IDs that don't parse, or that fill a slot twice, raise a debug message.
 */
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// Journal fields for one original field. m_FldB is set only for CylSuiting journal fields
    /// whose ID ends in B.
    /// </summary>
    public class MyJourAB
    {
        public MyJourAB() { }
        public MyFldMain m_FldA;
        public MyFldMain m_FldB;
    }
    public class MyJourInfo
    {
        /// <summary>
        /// The outer key is the journal field's own table (fld.p_TblID); the inner key is the
        /// original field it mirrors.
        /// </summary>
        public static MyDictionary<TblID_Main, MyDictionary<MyFldMain,MyJourAB>> m_Dict_Orig2Jour = new MyDictionary<TblID_Main, MyDictionary<MyFldMain, MyJourAB>>();
        public static void Populate()
        {
            // Without clearing, a second call would find filled slots and report every field as a
            // duplicate.
            m_Dict_Orig2Jour.Clear();

            using (var lst = MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFldList<MyFldMain>(f => f.p_Tbl.p_IsJour))
            {
                foreach (var fld in lst)
                {
                    string sk = fld.p_FldID.ToString();
                    var splits = sk.Split('_');
                    // An ID shaped like X_T_F qualifies only when it has at least three parts and
                    // T parses as a TblID_Main. sFld then becomes "T_F", everything after the
                    // first underscore, which must itself name a FldID_Main.
                    if (splits.Length > 2 && MyTools.TryConvert2Enum<TblID_Main>(splits[1], out var tblID))
                    {
                        string sFld = sk.Substring(sk.IndexOf("_")+1);
                        bool isB_CylSuiting = false;
                        if (tblID== TblID_Main.CylSuiting)
                        {
                            // For CylSuiting, the trailing letter picks the A or B slot and is
                            // stripped before the original field is looked up.
                            if (sk.EndsWith("A"))
                            {
                                sFld = sFld.TrimEnd('A');
                            }
                            else if (sk.EndsWith("B"))
                            {
                                sFld = sFld.TrimEnd('B');
                                isB_CylSuiting = true;
                            }
                        }
                        bool success = true;
                        FldID_Main fldID;
                        // This one ID is mapped explicitly instead of by name; "Key_Epos" would
                        // otherwise be the parsed text.
                        if (fld.p_FldID==FldID_Main.JourKey_Key_Epos)
                        {
                            fldID = FldID_Main.Key_Epos_VirtDisp;
                        }
                        else
                        {
                            success = MyTools.TryConvert2Enum(sFld, out fldID);
                        }
                        if (success)
                        {
                            var fldOrigin = MyFldMain.Get(fldID);
                            fldOrigin.p_Tbl.p_HasFrozen = true;

                            fldOrigin.p_Fld_Jour = fld;
                            fld.p_Fld_Frozen = fldOrigin;

                            if (!m_Dict_Orig2Jour.TryGetValue(fld.p_TblID, out var dict2))
                            {
                                dict2 = new MyDictionary<MyFldMain, MyJourAB>();
                                m_Dict_Orig2Jour.Add(fld.p_TblID, dict2);
                            }
                            if (!dict2.TryGetValue(fldOrigin, out var v))
                            {
                                v = new MyJourAB();
                                dict2.Add(fldOrigin, v);
                            }
                            // A second field for an already filled slot leaves the first in place
                            // and only shows a debug message.
                            if (isB_CylSuiting)
                            {
                                if (v.m_FldB == null)
                                {
                                    v.m_FldB = fld;
                                }
                                else
                                {
                                    MyEnvironment.ShowDebugMsgBox($"Check Fld: {fld}");
                                }
                            }
                            else
                            {
                                if (v.m_FldA == null)
                                {
                                    v.m_FldA = fld;
                                }
                                else
                                {
                                    MyEnvironment.ShowDebugMsgBox($"Check Fld: {fld}");
                                }
                            }
                        }
                        else
                        {
                            // Reached when the text after the first underscore is not a FldID_Main
                            // name.
                            MyEnvironment.ShowDebugMsgBox($"Check Fld: {fld}");
                        }

                    }
                }
            }
        }
    }

}
