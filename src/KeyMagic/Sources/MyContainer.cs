/*
 * Stores a container's members as an array of boxed values and converts them to and from one flat
 * string. Each member is described by a MyContItem. Its m_Index picks the slot in m_Values and its
 * m_TypeClass picks the text format. ToFlatTree writes one record per member into a StringBuilder;
 * records are split by '\0', and nested containers add their own records after a start marker.
 * Item_Load reads one record's payload back into its slot. The static helpers convert lists,
 * dictionaries and rectangles to text and back. Clone copies a container by writing its flat tree
 * and loading it into a new T; Container_Clone copies it member by member instead.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using System.Linq;
using System.Text;

namespace KeyMagic.Sources
{
    /// <summary>
    /// T is the concrete container type itself and must have a parameterless constructor. That lets
    /// Clone, Container_Clone and the static ToFlatTree overloads create a T and call its members
    /// without knowing the subclass.
    /// </summary>
    public abstract class MyContainer<T> : IMyContainer where T : MyContainer<T>, new()
    {
        /// <summary>
        /// Separates records in the flat tree. Clone splits the finished string on this character,
        /// so a record must not hold it inside its own text.
        /// </summary>
        protected const char DEL_CHAR = '\0';
        protected const string DEL_STR = "\0";
        /// <summary>
        /// Payload of the marker record that the static ToFlatTree writes before a nested
        /// container's own records.
        /// </summary>
        protected const string START_STR = "|";
        protected const char DELIMITER1 = ';';
        protected const char DELIMITER2 = '-';
        protected const char DELIMITER3 = ',';

        /// <summary>
        /// Holds one boxed value per registered member, indexed by MyContItem.m_Index. A null slot
        /// means "not set": GetValue then returns the item's default, and scalar parse failures in
        /// Item_Load leave it null.
        /// </summary>
        public object[] m_Values;

        /// <summary>
        /// Maps (int)ContID to the member description. The base constructor reads it before the
        /// subclass constructor body runs, so an override must return a dictionary that does not
        /// depend on instance fields set there.
        /// </summary>
        public abstract MyDictionary<int, MyContItem> p_Member_Dict { get; }


        /// <summary>
        /// Sizes m_Values to the member count, so every m_Index from RegisterMember gets a slot. If
        /// the dictionary is null or empty, m_Values stays null.
        /// </summary>
        public MyContainer()
        {
            if (p_Member_Dict != null && p_Member_Dict.Count > 0)
            {
                m_Values = new object[p_Member_Dict.Count];
            }
        }

        /// <summary>
        /// Builds a member dictionary and gives each item its position in the argument list as
        /// m_Index. For example, three items get indexes 0, 1 and 2, matching the three slots the
        /// constructor allocates. The key is the item's ContID as an int, which is the number
        /// GetValue, SetValue and Item_Load look up.
        /// </summary>
        public static MyDictionary<int, MyContItem> RegisterMember(params MyContItem[] Items)
        {
            MyDictionary<int, MyContItem> ret = new();

            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].m_Index = i;
                ret.Add((int)Items[i].m_ContID, Items[i]);
            }

            return ret;
        }

        /// <summary>
        /// Writes "left;top;right;bottom". For example, 10, 20, 10 and 20 becomes "10;20;10;20",
        /// which TryParseMargins reads back.
        /// </summary>
        public static string MarginsToText(Margins m)
        { return m.Left.ToString() + ';' + m.Top.ToString() + ';' + m.Right.ToString() + ';' + m.Bottom.ToString(); }

        /// <summary>
        /// Parses the first four ';'-separated parts into Left, Top, Right and Bottom. It returns
        /// false on null, whitespace or any part that is not an int. Parts beyond the fourth are
        /// ignored.
        /// </summary>
        public static bool TryParseMargins(string s, out Margins m)
        {
            m = new();
            if (string.IsNullOrWhiteSpace(s)) { return false; }

            string[] ss = s.Split(';');
            if (ss.Length >= 4)
            {
                if (!int.TryParse(ss[0], out int i)) { return false; }
                m.Left = i;
                if (!int.TryParse(ss[1], out i)) { return false; }
                m.Top = i;
                if (!int.TryParse(ss[2], out i)) { return false; }
                m.Right = i;
                if (!int.TryParse(ss[3], out i)) { return false; }
                m.Bottom = i;
            }

            return true;
        }

        /// <summary>
        /// Writes "x;y;width;height", the order TryParseRectangle expects.
        /// </summary>
        public static string RectangleToText(Rectangle r)
        { return r.X.ToString() + ';' + r.Y.ToString() + ';' + r.Width.ToString() + ';' + r.Height.ToString(); }

        /// <summary>
        /// Parses the first four ';'-separated ints into X, Y, Width and Height. It returns false
        /// on blank input or a non-numeric part.
        /// </summary>
        public static bool TryParseRectangle(string s, out Rectangle r)
        {
            r = new();
            if (string.IsNullOrWhiteSpace(s)) { return false; }

            string[] ss = s.Split(';');
            if (ss.Length >= 4)
            {
                if (!int.TryParse(ss[0], out int i)) { return false; }
                r.X = i;
                if (!int.TryParse(ss[1], out i)) { return false; }
                r.Y = i;
                if (!int.TryParse(ss[2], out i)) { return false; }
                r.Width = i;
                if (!int.TryParse(ss[3], out i)) { return false; }
                r.Height = i;
            }

            return true;
        }

        /// <summary>
        /// Joins the numeric field IDs with ';'. For example, fields with IDs 3 and 7 give "3;7".
        /// </summary>
        public static string FldsToText(MyList<MyFldMain> List)
        {
            string ret = string.Empty;

            foreach (var fld in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += ((int)fld.p_FldID).ToString();
            }

            return ret;
        }

        /// <summary>
        /// Parses ';'-separated field IDs and drops duplicates through the hash set. It also drops
        /// parts that are not ints or that TryConvert2Enum rejects. For example, "3;3;x;7" yields
        /// the fields for IDs 3 and 7. The result comes from MyFldMain.GetList, so its order
        /// follows that method and the set, not necessarily the text.
        /// </summary>
        public static MyList<MyFldMain> Text2Flds(string s)
        {
            MyList<MyFldMain> ret = new();

            // The hash set is disposed when the block ends, so its contents are copied into ret
            // before leaving.
            using (MyHashSet<FldID_Main> HashSet = new())
            {
                string[] ss = s.Split(';');
                foreach (string si in ss)
                {
                    if (int.TryParse(si, out int i))
                    {
                        if (MyTools.TryConvert2Enum(i, out FldID_Main FldID))
                        {
                            if (!HashSet.Contains(FldID))
                            {
                                HashSet.Add(FldID);
                            }
                        }
                    }
                }

                ret.AddRange(MyFldMain.GetList(HashSet));
            }

            return ret;
        }

        /// <summary>
        /// Reads ';'-separated "fieldID-width" pairs into grid columns. A part without exactly two
        /// '-' pieces, or with a non-int or unknown field ID, is skipped. Every column is created
        /// with GridColumnFlag.HasTitelImage; the flag is not stored in the text. For example,
        /// "3-120;7-80" gives two columns of width 120 and 80.
        /// </summary>
        public static MyList<MyGridColumnBase> Text2GridCol_Main(string s)
        {
            MyList<MyGridColumnBase> ret = new();

            string[] ss = s.Split(';');
            foreach (string si in ss)
            {
                string[] ssi = si.Split('-');
                if (ssi.Length == 2)
                {
                    if (int.TryParse(ssi[0], out int FldIDI))
                    {
                        if (MyTools.TryConvert2Enum(FldIDI, out FldID_Main FldID))
                        {
                            if (int.TryParse(ssi[1], out int i))
                            {
                                ret.Add(MyGridCol_Main.New(MyFldMain.Get(FldID), i, GridColumnFlag.HasTitelImage));
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The foreach casts each element to MyGridCol_Main, so any other MyGridColumnBase in the
        /// list throws InvalidCastException. Output is the "fieldID-width;…" form that
        /// Text2GridCol_Main reads.
        /// </summary>
        public static string GridCol_Main2Text(MyList<MyGridColumnBase> List)
        {
            string ret = string.Empty;

            foreach (MyGridCol_Main GridCol in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += ((int)GridCol.p_Fld.p_FldID).ToString() + '-' + GridCol.p_Width.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Same "fieldID-width" pair format as the grid columns, but each entry becomes a
        /// MyFldMxCol.
        /// </summary>
        public static MyList<IMyMxScreenCol> Text2MxSreenCol(string s)
        {
            MyList<IMyMxScreenCol> ret = new();

            string[] ss = s.Split(';');
            foreach (string si in ss)
            {
                string[] ssi = si.Split('-');
                if (ssi.Length == 2)
                {
                    if (int.TryParse(ssi[0], out int FldIDI))
                    {
                        if (MyTools.TryConvert2Enum(FldIDI, out FldID_Main FldID))
                        {
                            if (int.TryParse(ssi[1], out int i))
                            {
                                ret.Add(new MyFldMxCol(MyFldMain.Get(FldID), i));
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Each element must be a MyFldMxCol because of the foreach cast. It writes "fieldID-width"
        /// pairs joined by ';'.
        /// </summary>
        public static string MxSreenCol2Text(MyList<IMyMxScreenCol> List)
        {
            string ret = string.Empty;

            foreach (MyFldMxCol ci in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += ((int)ci.p_Fld.p_FldID).ToString() + '-' + ci.p_Width.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Reads ';'-separated "field-function-direction" triples of ints into sort fields. A
        /// triple is dropped if it does not have exactly three parts or if any number fails its
        /// enum conversion. For example, "3-0-1" gives field 3 with SortFunction 0 and
        /// SortDirection 1.
        /// </summary>
        public static MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB> Text2SortFld(string s)
        {
            MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB> ret = new();

            string[] ss = s.Split(';');
            foreach (string si in ss)
            {
                string[] ssi = si.Split('-');
                if (ssi.Length == 3)
                {
                    if (int.TryParse(ssi[0], out int j))
                    {
                        if (MyTools.TryConvert2Enum(j, out FldID_Main FldID))
                        {
                            if (int.TryParse(ssi[1], out j))
                            {
                                if (MyTools.TryConvert2Enum(j, out SortFunction Function))
                                {
                                    if (int.TryParse(ssi[2], out j))
                                    {
                                        if (MyTools.TryConvert2Enum(j, out SortDirection Direction))
                                        {
                                            ret.Add(new MyDbMaster<TblID_Main, FldID_Main>.MySortFldB(FldID, Function, Direction));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes each sort field as its field ID, function and direction as ints joined by '-'.
        /// Entries are joined by ';'.
        /// </summary>
        public static string SortFld2Text(MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB> List)
        {
            string ret = string.Empty;

            foreach (MyDbMaster<TblID_Main, FldID_Main>.MySortFldB SortFld in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += ((int)SortFld.m_Fld.p_FldID).ToString() + '-' + ((int)SortFld.m_Function).ToString() + '-' + ((int)SortFld.m_Direction).ToString();
            }

            return ret;
        }

        /// <summary>
        /// Groups are separated by ','. Inside a group, parts are separated by '-'. The first part
        /// is the header "type;showOpt;showHint". Each later part is "keyword;matchRec;matchFld",
        /// optionally followed by "keyword;mode" pairs. For example, "2;True;False-4;1;0;6;2" gives
        /// type 2 with ShowOpt true and ShowHint false. That state holds keyword 4 with MatchRec 1,
        /// MatchFld 0 and MatchCon {6: 2}.
        /// </summary>
        public static MyDictionary<ImpExpType, MyImpOptState> Text2ImpOptState(string s)
        {
            MyDictionary<ImpExpType, MyImpOptState> ret = new();

            string[] ss = s.Split(',');
            foreach (string si in ss)
            {
                string[] ssi = si.Split('-');
                MyImpOptState? ImpOptState = null;
                ImpExpType Type = ImpExpType.Unknown;
                foreach (string sj in ssi)
                {
                    string[] ssj = sj.Split(';');
                    // While no header has been parsed, each part is tried as a header. A bad first
                    // part therefore does not make the next part a keyword entry; the next part is
                    // tried as a header too.
                    if (ImpOptState == null)
                    {
                        if (ssj.Length == 3)
                        {
                            if (int.TryParse(ssj[0], out int j))
                            {
                                if (MyTools.TryConvert2Enum(j, out Type))
                                {
                                    if (bool.TryParse(ssj[1], out bool ShowOpt) && bool.TryParse(ssj[2], out bool ShowHint))
                                    {
                                        ImpOptState = new() { ShowOpt = ShowOpt, ShowHint = ShowHint };
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ssj.Length >= 3)
                        {
                            if (int.TryParse(ssj[0], out int j))
                            {
                                if (MyTools.TryConvert2Enum(j, out KwdRid KwdRid))
                                {
                                    if (int.TryParse(ssj[1], out j))
                                    {
                                        if (MyTools.TryConvert2Enum(j, out MatchMode MatchRec))
                                        {
                                            if (int.TryParse(ssj[2], out j))
                                            {
                                                if (MyTools.TryConvert2Enum(j, out MatchMode MatchFld))
                                                {
                                                    MyImpOptStateItem item = new()
                                                    {
                                                        MatchRec = MatchRec,
                                                        MatchFld = MatchFld,
                                                    };

                                                    // Reads the optional pairs starting at index 3. The
                                                    // k + 1 bound drops a trailing unpaired value, and
                                                    // TryAdd keeps the first mode for a repeated
                                                    // keyword.
                                                    for (int k = 3; k + 1 < ssj.Length; k += 2)
                                                    {
                                                        if (int.TryParse(ssj[k], out j))
                                                        {
                                                            if (MyTools.TryConvert2Enum(j, out KwdRid KwdID))
                                                            {
                                                                if (int.TryParse(ssj[k + 1], out j))
                                                                {
                                                                    if (MyTools.TryConvert2Enum(j, out MatchMode mm))
                                                                    {
                                                                        item.MatchCon.TryAdd(KwdID, mm);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    ImpOptState.Dict.TryAdd(KwdRid, item);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Only a group with a parsed header and a known type is stored. The first group
                // for a given type wins.
                if (Type != ImpExpType.Unknown && ImpOptState != null)
                {
                    ret.TryAdd(Type, ImpOptState);
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes the format that Text2ImpOptState reads. bool.ToString gives "True" or "False",
        /// which bool.TryParse accepts. Groups are joined by ','. Each keyword entry is prefixed by
        /// '-', and its extra pairs follow with ';'.
        /// </summary>
        public static string ImpOptState2Text(MyDictionary<ImpExpType, MyImpOptState> dict)
        {
            StringBuilder ret = new();

            foreach (var ioi in dict)
            {
                if (ret.Length > 0) { ret.Append(','); }
                StringBuilder sb = new();
                sb.AppendFormat("{0}{1}{2}{3}{4}", (int)ioi.Key, ';', ioi.Value.ShowOpt.ToString(), ';', ioi.Value.ShowHint.ToString());
                foreach (var dri in ioi.Value.Dict)
                {
                    sb.AppendFormat("{0}{1}{2}{3}{4}{5}", '-', (int)dri.Key, ';', (int)dri.Value.MatchRec, ';', (int)dri.Value.MatchFld);
                    foreach (KeyValuePair<KwdRid, MatchMode> ci in dri.Value.MatchCon)
                    {
                        sb.AppendFormat("{0}{1}{2}{3}", ';', (int)ci.Key, ';', (int)ci.Value);
                    }
                }
                ret.Append(sb);
            }
            return ret.ToString();
        }

        /// <summary>
        /// Joins the GUIDs in their default hyphenated text form with ';'. The separator differs
        /// from the GUID's own hyphens, so Text2Guid can split safely.
        /// </summary>
        public static string GuidToText(MyList<Guid> List)
        {
            string ret = string.Empty;

            foreach (Guid g in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += g.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Parses ';'-separated GUIDs, dropping unparsable parts and duplicates. The result is
        /// taken from the hash set, so its order follows the set.
        /// </summary>
        public static MyList<Guid> Text2Guid(string s)
        {
            MyList<Guid> ret = new();

            using (MyHashSet<Guid> HashSet = new())
            {
                string[] ss = s.Split(';');
                foreach (string si in ss)
                {
                    if (Guid.TryParse(si, out Guid g))
                    {
                        if (!HashSet.Contains(g))
                        {
                            HashSet.Add(g);
                        }
                    }
                }

                ret.AddRange(HashSet);
            }

            return ret;
        }

        /// <summary>
        /// Iterates the sorted dictionary's p_List and writes "hg-selected-height" per entry.
        /// Entries are joined by ';'.
        /// </summary>
        public static string OverviewHGItem2Text(MySortedDictionary<int, MyOverviewHG> dict)
        {
            StringBuilder ret = new();

            foreach (var ohgi in dict.p_List)
            {
                if (ret.Length > 0) { ret.Append(';'); }
                ret.Append(ohgi.HG.ToString() + '-' + ohgi.Selected.ToString() + '-' + ohgi.Height.ToString()); ;
            }
            return ret.ToString();
        }

        /// <summary>
        /// Parses "hg-selected-height" triples, keyed by the hg number. If an hg number repeats,
        /// TryAdd keeps the first entry. For example, "1-True-200;2-False-150" gives two entries.
        /// </summary>
        public static MySortedDictionary<int, MyOverviewHG> Text2OverviewHG(string s)
        {
            MySortedDictionary<int, MyOverviewHG> ret = new();

            string[] ss = s.Split(';');
            foreach (string si in ss)
            {
                string[] ssi = si.Split('-');
                if (ssi.Length == 3)
                {
                    if (int.TryParse(ssi[0], out int HG))
                    {
                        if (bool.TryParse(ssi[1], out bool Sel))
                        {
                            if (int.TryParse(ssi[2], out int Height))
                            {
                                ret.TryAdd(HG, new(HG, Sel, Height));
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes "objectType-selected" per filter element, using the element's own ObjType rather
        /// than the dictionary key.
        /// </summary>
        public static string FilterElem2Text(MyDictionary<StuObjType, MyFilterElem> dict)
        {
            StringBuilder ret = new();

            foreach (var fi in dict.Values)
            {
                if (ret.Length > 0) { ret.Append(';'); }
                ret.Append(((int)fi.ObjType).ToString() + '-' + fi.Selected.ToString()); ;
            }
            return ret.ToString();
        }

        /// <summary>
        /// Parses "objectType-selected" pairs into filter elements keyed by type. Parts with an
        /// unknown type or a non-bool flag are skipped, and repeated types keep the first.
        /// </summary>
        public static MyDictionary<StuObjType, MyFilterElem> Text2FilterElem(string s)
        {
            MyDictionary<StuObjType, MyFilterElem> ret = new();

            string[] ss = s.Split(';');
            foreach (string si in ss)
            {
                string[] ssi = si.Split('-');
                if (ssi.Length == 2)
                {
                    if (int.TryParse(ssi[0], out int i))
                    {
                        if (MyTools.TryConvert2Enum(i, out StuObjType StuObjType))
                        {
                            if (bool.TryParse(ssi[1], out bool Sel))
                            {
                                ret.TryAdd(StuObjType, new(StuObjType, Sel));
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Joins the numeric import/export types with ';'.
        /// </summary>
        public static string ImpExpTypeToText(MyList<ImpExpType> List)
        {
            string ret = string.Empty;

            foreach (ImpExpType ImpExpType in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += ((int)ImpExpType).ToString();
            }

            return ret;
        }

        /// <summary>
        /// Parses ';'-separated ints into distinct ImpExpType values. Unparsable or unconverted
        /// parts are dropped.
        /// </summary>
        public static MyList<ImpExpType> Text2ImpExpType(string s)
        {
            MyList<ImpExpType> ret = new();

            using (MyHashSet<ImpExpType> HashSet = new())
            {
                string[] ss = s.Split(';');
                foreach (string si in ss)
                {
                    if (int.TryParse(si, out int i))
                    {
                        if (MyTools.TryConvert2Enum(i, out ImpExpType ImpExpType))
                        {
                            HashSet.TryAdd(ImpExpType);
                        }
                    }
                }

                ret.AddRange(HashSet);
            }

            return ret;
        }

        /// <summary>
        /// Produces the same ';'-joined text as Path2Text. The two differ only in how they are read
        /// back.
        /// </summary>
        public static string LruFile2Text(MyList<string> List)
        {
            string ret = string.Empty;

            foreach (string i in List)
            {
                if (ret.Length > 0) { ret += ';'; }
                ret += i;
            }

            return ret;
        }

        public static string Path2Text(MyList<string> List)
        { return string.Join(";", List); }

        /// <summary>
        /// Splits on ';' and removes duplicates, including repeated empty parts, unlike Text2Path.
        /// For example, "a;b;a" gives a and b.
        /// </summary>
        public static MyList<string> Text2LruFile(string s)
        {
            MyList<string> ret = new();

            using (MyHashSet<string> HashSet = new())
            {
                string[] ss = s.Split(';');
                foreach (string si in ss)
                {
                    if (!HashSet.Contains(si))
                    {
                        HashSet.Add(si);
                    }
                }

                ret.AddRange(HashSet);
            }

            return ret;
        }

        /// <summary>
        /// Keeps every split part, duplicates and empty strings included. For example, "a;;a" gives
        /// three entries.
        /// </summary>
        public static MyList<string> Text2Path(string s)
        { return new MyList<string>(s.Split(';')); }

        /// <summary>
        /// Joins the right IDs with ';' and returns the result through MyCrypt.EncryptString, so
        /// the stored text is not the plain list.
        /// </summary>
        private string Rights2Text(MyHashSet<UserRightID> Rights)
        {
            string s = string.Empty;

            foreach (var ri in Rights)
            {
                if (s.Length > 0) { s += ';'; }
                s += ((int)ri).ToString();
            }

            return MyCrypt.EncryptString(s);
        }

        /// <summary>
        /// Decrypts with MyCrypt.DecryptString, then reads ';'-separated right IDs into a set.
        /// Unparsable, unconverted and repeated IDs are dropped.
        /// </summary>
        private MyHashSet<UserRightID> Text2Rights(string Encrypted)
        {
            MyHashSet<UserRightID> ret = new();

            string[] ss = MyCrypt.DecryptString(Encrypted).Split(';');
            foreach (var si in ss)
            {
                if (int.TryParse(si, out int i))
                {
                    if (MyTools.TryConvert2Enum(i, out UserRightID RightID))
                    {
                        if (!ret.Contains(RightID))
                        { ret.Add(RightID); }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Restores one member from its record payload s; an ID not in p_Member_Dict is ignored.
        /// Scalar cases parse into Value and fall through to the assignment at the end. A failed
        /// parse therefore stores null, and GetValue then returns the default. Collection cases
        /// fill the object already in the slot, or replace it, and return early. This skips the
        /// final assignment, which would otherwise overwrite the slot with null.
        /// </summary>
        public virtual void Item_Load(int ID, string s)
        {
            if (p_Member_Dict.TryGetValue(ID, out MyContItem? Item))
            {
                object? Value = null;
                switch (Item.m_TypeClass)
                {
                    case ContTypeClass.String:
                        Value = s;
                        break;

                    case ContTypeClass.Int32:
                        if (int.TryParse(s, out int IntOut))
                        { Value = IntOut; }
                        break;

                    case ContTypeClass.Int64:
                        if (long.TryParse(s, out long LongOut))
                        { Value = LongOut; }
                        break;

                    case ContTypeClass.Bool:
                        if (bool.TryParse(s, out bool BoolOut))
                        { Value = BoolOut; }
                        break;

                    case ContTypeClass.Float:
                        if (float.TryParse(s, out float FloatOut))
                        { Value = FloatOut; }
                        break;

                    case ContTypeClass.Guid:
                        if (Guid.TryParse(s, out Guid GuiOut))
                        { Value = GuiOut; }
                        break;

                    case ContTypeClass.Int_Enum:
                        if (int.TryParse(s, out IntOut))
                        { if (MyTools.TryConvert2Enum(Item.m_Type, IntOut, out object? enumOut)) { Value = enumOut; } }
                        break;

                    case ContTypeClass.DateTime:
                        if (DateTime.TryParse(s, out DateTime DateTimeOut))
                        { Value = DateTimeOut; }
                        break;

                    case ContTypeClass.Margins:
                        if (TryParseMargins(s, out Margins MarginsOut))
                        { Value = MarginsOut; }
                        break;

                    case ContTypeClass.Rectangle:
                        if (TryParseRectangle(s, out Rectangle RectOut))
                        { Value = RectOut; }
                        break;

                    case ContTypeClass.List_SortFld:
                        Value = Text2SortFld(s);
                        break;

                    case ContTypeClass.Dict_ImpOptState:
                        Value = Text2ImpOptState(s);
                        break;

                    case ContTypeClass.Dict_CultString:
                        {
                            if (s.Length > 0)
                            {
                                MyDictionary<MyCult, string> m_Dict = (MyDictionary<MyCult, string>)m_Values[Item.m_Index];
                                if (MyTools.TryConvert2Enum<CultID>(s[0], out CultID CultID))
                                {
                                    if (MyCultureInfos.TryGet(CultID, out MyCult? Cult))
                                    {
                                        m_Dict.TryUpdateOrAdd(Cult, s.Substring(1));
                                    }
                                }
                            }

                            return;
                        }

                    // The payload starts with a field-ID character and a culture-ID character,
                    // followed by the text; at least two characters are needed. An entry is only
                    // stored if UserDefTextFld_IsValid accepts it, the same check used when
                    // writing. The inner per-field dictionary is created on first use.
                    case ContTypeClass.Dict_TextFld:
                        {
                            if (s.Length > 1)
                            {
                                MyDictionary<MyFldMain, MyDictionary<MyCult, string>> m_Dict = (MyDictionary<MyFldMain, MyDictionary<MyCult, string>>)m_Values[Item.m_Index];
                                if (MyTools.TryConvert2Enum<FldID_Main>(s[0], out FldID_Main FldID))
                                {
                                    if (MyTools.TryConvert2Enum<CultID>(s[1], out CultID CultID))
                                    {
                                        MyFldMain Fld = MyFldMain.Get(FldID);
                                        if (MyCultureInfos.TryGet(CultID, out MyCult? Cult))
                                        {
                                            string s2 = s.Substring(2);
                                            if (MyCont_AllUser_Template.UserDefTextFld_IsValid(Fld, Cult, s2))
                                            {
                                                if (!m_Dict.ContainsKey(Fld))
                                                { m_Dict.Add(Fld, new()); }
                                                m_Dict[Fld].TryUpdateOrAdd(Cult, s2);
                                            }
                                        }
                                    }
                                }
                            }

                            return;
                        }

                    // Mirrors the text-field case, with a Status character in front instead of a
                    // field ID. Entries must pass UserDefTextStat_IsValid.
                    case ContTypeClass.Dict_TextStat:
                        {
                            if (s.Length > 1)
                            {
                                MyDictionary<Status, MyDictionary<MyCult, string>> m_Dict = (MyDictionary<Status, MyDictionary<MyCult, string>>)m_Values[Item.m_Index];
                                if (MyTools.TryConvert2Enum<Status>(s[0], out Status Status))
                                {
                                    if (MyTools.TryConvert2Enum<CultID>(s[1], out CultID CultID))
                                    {
                                        if (MyCultureInfos.TryGet(CultID, out MyCult? Cult))
                                        {
                                            string s2 = s.Substring(2);
                                            if (MyCont_AllUser_Template.UserDefTextStat_IsValid(Status, Cult, s2))
                                            {
                                                if (!m_Dict.ContainsKey(Status))
                                                { m_Dict.Add(Status, new()); }
                                                m_Dict[Status].TryUpdateOrAdd(Cult, s2);
                                            }
                                        }
                                    }
                                }
                            }

                            return;
                        }

                    // The slot must already hold a list, because it is cast and cleared rather
                    // than created. Clone calls Load_Step1 on the new target before any Item_Load;
                    // that is the hook where a subclass can put it there. An empty payload leaves
                    // the existing list unchanged.
                    case ContTypeClass.List_Fld:
                        if (s.Length > 0)
                        {
                            MyList<MyFldMain> List = (MyList<MyFldMain>)m_Values[Item.m_Index];
                            List.Clear();
                            List.AddRange(Text2Flds(s));
                        }
                        return;

                    case ContTypeClass.List_GridCol_Main:
                        if (s.Length > 0)
                        {
                            MyList<MyGridColumnBase> List = (MyList<MyGridColumnBase>)m_Values[Item.m_Index];
                            List.Clear();
                            List.AddRange(Text2GridCol_Main(s));
                        }
                        return;

                    case ContTypeClass.List_MxSreenCol:
                        if (s.Length > 0)
                        {
                            MyList<IMyMxScreenCol> List = (MyList<IMyMxScreenCol>)m_Values[Item.m_Index];
                            List.Clear();
                            List.AddRange(Text2MxSreenCol(s));
                        }
                        return;

                    case ContTypeClass.List_Guid:
                        if (s.Length > 0)
                        {
                            MyList<Guid> mj = (MyList<Guid>)m_Values[Item.m_Index];
                            mj.Clear();
                            mj.AddRange(Text2Guid(s));
                        }
                        return;

                    // Unlike the list cases, this replaces the slot with the newly parsed
                    // dictionary, so no prior instance is needed.
                    case ContTypeClass.Dict_KeyLink_OverviewHG:
                        if (s.Length > 0)
                        {
                            m_Values[Item.m_Index] = Text2OverviewHG(s);
                        }
                        return;

                    case ContTypeClass.Dict_KeyLink_FilterElem:
                        if (s.Length > 0)
                        {
                            m_Values[Item.m_Index] = Text2FilterElem(s);
                        }
                        return;

                    case ContTypeClass.List_ImpExpType:
                        if (s.Length > 0)
                        {
                            MyList<ImpExpType> Type = (MyList<ImpExpType>)m_Values[Item.m_Index];
                            Type.Clear();
                            Type.AddRange(Text2ImpExpType(s));
                        }
                        return;

                    case ContTypeClass.List_LruFile:
                        if (s.Length > 0)
                        {
                            MyList<string> List = (MyList<string>)m_Values[Item.m_Index];
                            List.Clear();
                            List.AddRange(Text2LruFile(s));
                        }
                        return;

                    case ContTypeClass.List_Path:
                        if (s.Length > 0)
                        {
                            MyList<string> List = (MyList<string>)m_Values[Item.m_Index];
                            List.Clear();
                            List.AddRange(Text2Path(s));
                        }
                        return;

                    // Rights are decrypted by Text2Rights and copied into the existing set after
                    // clearing it.
                    case ContTypeClass.Hash_Rights:
                        if (s.Length > 0)
                        {
                            MyHashSet<UserRightID> Rights = (MyHashSet<UserRightID>)m_Values[Item.m_Index];
                            Rights.Clear();
                            Rights.AddRange(Text2Rights(s));
                        }
                        return;

                    // An unhandled type class shows the debug message box, and then null is stored
                    // in the slot below.
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                }
                m_Values[Item.m_Index] = Value;
            }
        }

        public static void AppendToFlatTree(StringBuilder FlatTree, int ParentID, int ID, string? s)
        {
            if (s != null)
            {
                if (FlatTree.Length == 0) { FlatTree.Append((char)ParentID); FlatTree.Append((char)ID); }
                else { FlatTree.Append(DEL_CHAR); FlatTree.Append((char)ParentID); FlatTree.Append((char)ID); }
                FlatTree.Append(s);
            }
        }

        /// <summary>
        /// Same as the overload above, with one extra key character (for example a culture ID)
        /// between the IDs and the text.
        /// </summary>
        public static void AppendToFlatTree(StringBuilder FlatTree, int ParentID, int ID, char c1, string? s)
        {
            if (s != null)
            {
                if (FlatTree.Length == 0) { FlatTree.Append((char)ParentID); FlatTree.Append((char)ID); FlatTree.Append(c1); }
                else { FlatTree.Append(DEL_CHAR); FlatTree.Append((char)ParentID); FlatTree.Append((char)ID); FlatTree.Append(c1); }
                FlatTree.Append(s);
            }
        }

        /// <summary>
        /// Same as the overloads above, with two extra key characters, such as field or status ID
        /// followed by culture ID.
        /// </summary>
        public static void AppendToFlatTree(StringBuilder FlatTree, int ParentID, int ID, char c1, char c2, string? s)
        {
            if (s != null)
            {
                if (FlatTree.Length == 0) { FlatTree.Append((char)ParentID); FlatTree.Append((char)ID); FlatTree.Append(c1); FlatTree.Append(c2); }
                else { FlatTree.Append(DEL_CHAR); FlatTree.Append((char)ParentID); FlatTree.Append((char)ID); FlatTree.Append(c1); FlatTree.Append(c2); }
                FlatTree.Append(s);
            }
        }

        /// <summary>
        /// Writes one member. Keyed dictionaries emit one record per entry, with the key characters
        /// that Item_Load reads back. Nested containers emit their own records directly into the
        /// same builder, some preceded by a start marker. All other type classes go through
        /// ConvertToStr as a single record.
        /// </summary>
        public void AppendToFlatTree(StringBuilder FlatTree, int ParentID, MyContItem ContItem)
        {
            switch (ContItem.m_TypeClass)
            {
                case ContTypeClass.Dict_CultString:
                    foreach (KeyValuePair<MyCult, string> c in (MyDictionary<MyCult, string>)m_Values[ContItem.m_Index])
                    {
                        AppendToFlatTree(FlatTree, ParentID, (int)ContItem.m_ContID, (char)c.Key.p_ID, c.Value);
                    }
                    break;

                case ContTypeClass.Dict_TextFld:
                    foreach (var mi in (MyDictionary<MyFldMain, MyDictionary<MyCult, string>>)m_Values[ContItem.m_Index])
                    {
                        foreach (var mj in mi.Value)
                        {
                            // Only entries that pass the same validity check as Item_Load are
                            // written.
                            if (MyCont_AllUser_Template.UserDefTextFld_IsValid(mi.Key, mj.Key, mj.Value))
                            {
                                AppendToFlatTree(FlatTree, ParentID, (int)ContItem.m_ContID, (char)mi.Key.p_FldID, (char)mj.Key.p_ID, mj.Value);
                            }
                        }
                    }
                    break;

                case ContTypeClass.Dict_TextStat:
                    foreach (var mi in (MyDictionary<Status, MyDictionary<MyCult, string>>)m_Values[ContItem.m_Index])
                    {
                        foreach (var mj in mi.Value)
                        {
                            if (MyCont_AllUser_Template.UserDefTextStat_IsValid(mi.Key, mj.Key, mj.Value))
                            {
                                AppendToFlatTree(FlatTree, ParentID, (int)ContItem.m_ContID, (char)mi.Key, (char)mj.Key.p_ID, mj.Value);
                            }
                        }
                    }
                    break;

                // Each document object serializes itself; no start marker or key is added here.
                case ContTypeClass.Dict_DocuObj:
                    foreach (var item in (MyDictionary<DocuObjPos, MyList<IMyDocuObj>>)m_Values[ContItem.m_Index])
                    {
                        foreach (var ci in item.Value)
                        {
                            ci.ToFlatTree(FlatTree, ParentID);
                        }
                    }
                    break;

                // Each form state is written behind a FormState_ContStart marker record, so the
                // start of each nested container can be found in the flat stream.
                case ContTypeClass.Dict_FormState:
                    {
                        MyDictionary<FormID, MyCont_FormState> Dict = (MyDictionary<FormID, MyCont_FormState>)m_Values[ContItem.m_Index];
                        MyContainer<MyCont_FormState>.ToFlatTree(FlatTree, ParentID, ContID.FormState_ContStart, Dict.Values);
                    }
                    break;

                case ContTypeClass.Dict_Module:
                    {
                        MyDictionary<TblID_Main, MyCont_Module> Dict = (MyDictionary<TblID_Main, MyCont_Module>)m_Values[ContItem.m_Index];
                        MyContainer<MyCont_Module>.ToFlatTree(FlatTree, ParentID, ContID.User_Module_ContStart, Dict.Values);
                    }
                    break;

                // Every document list in every DocuType group is written with the same
                // Docu_ContStart marker. The DocuType key itself is not written.
                case ContTypeClass.Dict_Docu:
                    foreach (KeyValuePair<DocuType, MyList<MyCont_Docu>> m in (MyDictionary<DocuType, MyList<MyCont_Docu>>)m_Values[ContItem.m_Index])
                    {
                        MyContainer<MyCont_Docu>.ToFlatTree(FlatTree, ParentID, ContID.Docu_ContStart, m.Value);
                    }
                    break;

                // Table containers are written without a start marker, straight after this
                // container's records.
                case ContTypeClass.List_DocuTbl:
                    {
                        foreach (MyCont_Tbl Cont in (MyList<MyCont_Tbl>)m_Values[ContItem.m_Index])
                        {
                            Cont.ToFlatTree(FlatTree, ParentID);
                        }
                    }
                    break;

                case ContTypeClass.List_DocuTblSub:
                    {
                        foreach (MyCont_TblSub Cont in (MyList<MyCont_TblSub>)m_Values[ContItem.m_Index])
                        {
                            Cont.ToFlatTree(FlatTree, ParentID);
                        }
                    }
                    break;

                case ContTypeClass.Sort_Active:
                    {
                        MyContainer<MyCont_Sort>.ToFlatTree(FlatTree, ParentID, ContID.Sort_Active_ContStart, (MyCont_Sort)m_Values[ContItem.m_Index]);
                    }
                    break;

                case ContTypeClass.List_Sort_Favorite:
                    {
                        MyContainer<MyCont_Sort>.ToFlatTree(FlatTree, ParentID, ContID.Sort_Favorite_ContStart, (MyList<MyCont_Sort>)m_Values[ContItem.m_Index]);
                    }
                    break;

                case ContTypeClass.Cons_Active:
                    {
                        MyContainer<MyCont_Cons>.ToFlatTree(FlatTree, ParentID, ContID.Cons_Active_ContStart, (MyCont_Cons)m_Values[ContItem.m_Index]);
                    }
                    break;

                case ContTypeClass.List_Cons_Favorite:
                    {
                        MyContainer<MyCont_Cons>.ToFlatTree(FlatTree, ParentID, ContID.Cons_Favorite_ContStart, (MyList<MyCont_Cons>)m_Values[ContItem.m_Index]);
                    }
                    break;

                // A nested container is written through IMyContainer with the same ParentID and no
                // start marker.
                case ContTypeClass.Container:
                    ((IMyContainer)m_Values[ContItem.m_Index]).ToFlatTree(FlatTree, ParentID);
                    break;

                // Scalars, lists and other text-encoded members become one record. It is omitted
                // when ConvertToStr returns null.
                default:
                    AppendToFlatTree(FlatTree, ParentID, (int)ContItem.m_ContID, ConvertToStr(ContItem, m_Values[ContItem.m_Index]));
                    break;
            }
        }

        /// <summary>
        /// Writes every registered member in the order p_Member_Dict.Values enumerates them.
        /// </summary>
        public virtual void ToFlatTree(StringBuilder FlatTree, int ParentID)
        {
            foreach (MyContItem ci in p_Member_Dict.Values)
            {
                AppendToFlatTree(FlatTree, ParentID, ci);
            }
        }

        /// <summary>
        /// Returns the record payload for a member, or null to write no record. A null value and
        /// any type class not listed here give null. Scalar cases also give null when Value is the
        /// item's m_DefaultValue object.
        /// </summary>
        public string? ConvertToStr(MyContItem ContItem, object? Value)
        {
            if (Value != null)
            {
                switch (ContItem.m_TypeClass)
                {
                    case ContTypeClass.String:
                        if (Value != ContItem.m_DefaultValue)
                        {
                            return (string)Value;
                        }
                        break;

                    case ContTypeClass.Int32:
                    case ContTypeClass.Int64:
                    case ContTypeClass.Float:
                    case ContTypeClass.Guid:
                    case ContTypeClass.Bool:
                    case ContTypeClass.DateTime:
                        if (Value != ContItem.m_DefaultValue)
                        {
                            return Value.ToString();
                        }
                        break;

                    case ContTypeClass.Margins:
                        if (Value != ContItem.m_DefaultValue)
                        {
                            return MarginsToText((Margins)Value);
                        }
                        break;

                    case ContTypeClass.Rectangle:
                        if (Value != ContItem.m_DefaultValue)
                        {
                            return RectangleToText((Rectangle)Value);
                        }
                        break;

                    case ContTypeClass.Int_Enum:
                        if (Value != ContItem.m_DefaultValue)
                        {
                            return ((int)Value).ToString();
                        }
                        break;

                    case ContTypeClass.List_SortFld:
                        return SortFld2Text((MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB>)Value);

                    case ContTypeClass.Dict_ImpOptState:
                        return ImpOptState2Text((MyDictionary<ImpExpType, MyImpOptState>)Value);

                    case ContTypeClass.List_Fld:
                        return FldsToText((MyList<MyFldMain>)Value);

                    case ContTypeClass.List_GridCol_Main:
                        return GridCol_Main2Text((MyList<MyGridColumnBase>)Value);

                    case ContTypeClass.List_MxSreenCol:
                        return MxSreenCol2Text((MyList<IMyMxScreenCol>)Value);

                    case ContTypeClass.List_Guid:
                        return GuidToText((MyList<Guid>)Value);

                    case ContTypeClass.Dict_KeyLink_OverviewHG:
                        return OverviewHGItem2Text((MySortedDictionary<int, MyOverviewHG>)Value);

                    case ContTypeClass.Dict_KeyLink_FilterElem:
                        return FilterElem2Text((MyDictionary<StuObjType, MyFilterElem>)Value);

                    case ContTypeClass.List_ImpExpType:
                        return ImpExpTypeToText((MyList<ImpExpType>)Value);

                    case ContTypeClass.List_LruFile:
                        return LruFile2Text((MyList<string>)Value);

                    case ContTypeClass.List_Path:
                        return Path2Text((MyList<string>)Value);

                    case ContTypeClass.Hash_Rights:
                        return Rights2Text((MyHashSet<UserRightID>)Value);

                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the START_STR marker record under ContStart, then all of Cont's members with the
        /// same ParentID. A nested container's records therefore follow its marker in the flat
        /// stream.
        /// </summary>
        public static void ToFlatTree(StringBuilder FlatTree, int ParentID, ContID ContStart, T Cont)
        {
            AppendToFlatTree(FlatTree, ParentID, (int)ContStart, START_STR);

            Cont.ToFlatTree(FlatTree, ParentID);
        }

        /// <summary>
        /// Calls the single-container overload for each element, so every element gets its own
        /// marker followed by its members.
        /// </summary>
        public static void ToFlatTree(StringBuilder FlatTree, int ParentID, ContID ContStart, IEnumerable<T> ContList)
        {
            foreach (T Cont in ContList)
            {
                ToFlatTree(FlatTree, ParentID, ContStart, Cont);
            }
        }

        /// <summary>
        /// Returns the stored value, or the item's default when the slot is null. An ID that is not
        /// registered returns null.
        /// </summary>
        public virtual object? GetValue(ContID ID)
        {
            if (p_Member_Dict.TryGetValue((int)ID, out MyContItem? Item))
            {
                if (m_Values[Item.m_Index] == null)
                {
                    return Item.m_DefaultValue;
                }
                else
                {
                    return m_Values[Item.m_Index];
                }
            }

            return null;
        }

        /// <summary>
        /// Stores Value without any type check. An unregistered ID is ignored.
        /// </summary>
        public virtual void SetValue(ContID ID, object? Value)
        {
            if (p_Member_Dict.TryGetValue((int)ID, out MyContItem? Item))
            {
                m_Values[Item.m_Index] = Value;
            }
        }

        public virtual void Load_Step1() { }

        public virtual void Load_Step2() { }

        public virtual void Load_CheckAndFix(object? Param) { }


        /// <summary>
        /// Step 2 always runs before CheckAndFix, which receives null as its parameter.
        /// </summary>
        public void Load_Step2AndCheckAndFix()
        {
            Load_Step2();
            Load_CheckAndFix(null);
        }

        /// <summary>
        /// Copies this container by writing its flat tree with ParentID 1 and loading the records
        /// into a new T. Only what ToFlatTree writes and Item_Load reads back is copied. Load_Step1
        /// runs before loading and Load_Step2AndCheckAndFix after, giving the subclass its setup
        /// and repair hooks.
        /// </summary>
        public T Clone()
        {
            StringBuilder FlatTree = new();
            ToFlatTree(FlatTree, 1);

            T Target = new();
            Target.Load_Step1();

            string FlatTree2 = FlatTree.ToString();
            // A record needs at least three characters, the two ID characters and one payload
            // character. Shorter records, such as a member whose text is empty, are skipped and
            // keep the target's value.
            if (FlatTree2.Length >= 3)
            {
                string[] ss = FlatTree2.Split(DEL_CHAR);
                if (ss.Length > 0)
                {
                    foreach (string si in ss)
                    {
                        if (si.Length >= 3)
                        {
                            Target.Item_Load(si[1], si.Substring(2));
                        }
                    }
                }
            }

            Target.Load_Step2AndCheckAndFix();

            return Target;
        }

        /// <summary>
        /// Copies member by member without going through text, and calls no Load hooks on the
        /// target. Source slots that are null keep whatever the target's constructor set. The final
        /// cast throws InvalidCastException when T is not convertible to T2.
        /// </summary>
        public T2 Container_Clone<T2>()
        {
            T Target = new();

            foreach (var item in p_Member_Dict.Values)
            {
                if (m_Values[item.m_Index] != null)
                {
                    switch (item.m_TypeClass)
                    {
                        // Scalar values are shared as the same boxed object. Strings and boxed
                        // scalars are only read back through casts here, so sharing them does not
                        // link the two containers.
                        case ContTypeClass.String:
                        case ContTypeClass.Int32:
                        case ContTypeClass.Int64:
                        case ContTypeClass.Float:
                        case ContTypeClass.Guid:
                        case ContTypeClass.Int_Enum:
                        case ContTypeClass.Bool:
                        case ContTypeClass.Rectangle:
                        case ContTypeClass.DateTime:
                            Target.m_Values[item.m_Index] = m_Values[item.m_Index];
                            break;

                        case ContTypeClass.Margins:
                            // Margins is a class, so it is cloned; otherwise both containers would
                            // hold the same object.
                            Target.m_Values[item.m_Index] = ((Margins)m_Values[item.m_Index]).Clone();
                            break;

                        // Builds a new dictionary and new lists, and copies each document object
                        // through its own Container_Clone.
                        case ContTypeClass.Dict_DocuObj:
                            MyDictionary<DocuObjPos, MyList<IMyDocuObj>> new_Dict = new();
                            foreach (var kvpi in (MyDictionary<DocuObjPos, MyList<IMyDocuObj>>)m_Values[item.m_Index])
                            {
                                new_Dict.Add(kvpi.Key, new());
                                foreach (var docObj in kvpi.Value)
                                {
                                    new_Dict[kvpi.Key].Add(docObj.Container_Clone<IMyDocuObj>());
                                }
                            }
                            Target.m_Values[item.m_Index] = new_Dict;
                            break;

                        case ContTypeClass.Dict_CultString:
                            {
                                MyDictionary<MyCult, string> new_Dict2 = new();
                                foreach (var itemj in (MyDictionary<MyCult, string>)m_Values[item.m_Index])
                                {
                                    // The culture keys are shared and each text is copied into a
                                    // new string.
                                    new_Dict2.Add(itemj.Key, string.Copy(itemj.Value));
                                }
                                Target.m_Values[item.m_Index] = new_Dict2;
                            }
                            break;

                        case ContTypeClass.List_DocuTbl:
                            {
                                MyList<MyCont_Tbl> new_List = new();
                                foreach (var Cont in (MyList<MyCont_Tbl>)m_Values[item.m_Index])
                                { new_List.Add(Cont.Container_Clone<MyCont_Tbl>()); }
                                Target.m_Values[item.m_Index] = new_List;
                            }
                            break;

                        case ContTypeClass.List_DocuTblSub:
                            {
                                MyList<MyCont_TblSub> new_List = new();
                                foreach (var Cont in (MyList<MyCont_TblSub>)m_Values[item.m_Index])
                                { new_List.Add(Cont.Container_Clone<MyCont_TblSub>()); }
                                Target.m_Values[item.m_Index] = new_List;
                            }
                            break;

                        // The list is new but the MyFldMain objects are shared.
                        case ContTypeClass.List_Fld:
                            {
                                MyList<MyFldMain> new_List = new();
                                foreach (var Fld in (MyList<MyFldMain>)m_Values[item.m_Index])
                                { new_List.Add(Fld); }
                                Target.m_Values[item.m_Index] = new_List;
                            }
                            break;

                        case ContTypeClass.List_Guid:
                            {
                                MyList<Guid> new_List = new();
                                new_List.AddRange((MyList<Guid>)m_Values[item.m_Index]);
                                Target.m_Values[item.m_Index] = new_List;
                            }
                            break;

                        case ContTypeClass.List_Path:
                            {
                                MyList<string> new_List = new();
                                new_List.AddRange((MyList<string>)m_Values[item.m_Index]);
                                Target.m_Values[item.m_Index] = new_List;
                            }
                            break;

                        case ContTypeClass.Hash_Rights:
                            {
                                MyHashSet<UserRightID> new_Set = new();
                                new_Set.AddRange((MyHashSet<UserRightID>)m_Values[item.m_Index]);
                                Target.m_Values[item.m_Index] = new_Set;
                            }
                            break;

                        // Both dictionary levels are rebuilt; the field keys, cultures and strings
                        // are shared.
                        case ContTypeClass.Dict_TextFld:
                            {
                                MyDictionary<MyFldMain, MyDictionary<MyCult, string>> new_Dict3 = new();
                                foreach (var kvpi in (MyDictionary<MyFldMain, MyDictionary<MyCult, string>>)m_Values[item.m_Index])
                                {
                                    new_Dict3.Add(kvpi.Key, new());
                                    foreach (var kvpj in kvpi.Value)
                                    { new_Dict3[kvpi.Key].Add(kvpj.Key, kvpj.Value); }
                                }
                                Target.m_Values[item.m_Index] = new_Dict3;
                            }
                            break;

                        case ContTypeClass.Dict_TextStat:
                            {
                                MyDictionary<Status, MyDictionary<MyCult, string>> new_Dict4 = new();
                                foreach (var kvpi in (MyDictionary<Status, MyDictionary<MyCult, string>>)m_Values[item.m_Index])
                                {
                                    new_Dict4.Add(kvpi.Key, new());
                                    foreach (var kvpj in kvpi.Value)
                                    { new_Dict4[kvpi.Key].Add(kvpj.Key, kvpj.Value); }
                                }
                                Target.m_Values[item.m_Index] = new_Dict4;
                            }
                            break;

                        // Any other type class, such as nested containers, sort and condition
                        // members or form-state dictionaries, is shared by reference. Changes made
                        // through either container will then show in both.
                        default:
                            Target.m_Values[item.m_Index] = m_Values[item.m_Index];
                            break;
                    }
                }
            }

            return (T2)(object)Target;
        }
    }
}
