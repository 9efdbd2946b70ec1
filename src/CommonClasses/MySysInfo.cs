/*
 * A fixed table of system descriptions, built once in the static constructor and then indexed for
 * lookup. Each MySysInfo record holds a system type, a type it maps to, a subclass with a derived
 * class, text codes, an optional ArtSys value and a set of SysInfoFlag bits. The New overloads
 * decide which Has_* flags a record gets, and those flags decide which lookup maps the record
 * joins. The static methods answer questions from those maps: lookups by option number, ArtSys or
 * type, mechanical/electrical tests, default types per class or subclass, and location-filtered
 * type lists. Most of them show a debug message box and return a fixed fallback when a type is
 * missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CommonClasses
{
    #region [ MySysInfo ]
    public class MySysInfo
    {
        #region [ Def ]
        public SysInfoFlag m_Flag;
        public SysSubClass m_SubClass;
        /// <summary>
        /// Derived in the constructor from m_SubClass, never passed in.
        /// </summary>
        public SysClass m_Class;

        public string m_OptSysNo;
        public string m_TechSys;
        public string m_KwdSys;
        public ArtSys m_ArtSys;
        public SystemType m_SysType;
        /// <summary>
        /// Equals m_SysType except for records built with the overload that takes SysTypeMapped,
        /// such as K23 mapped to K20.
        /// </summary>
        public SystemType m_SysTypeMapped;
        #endregion
        #region [ Static Init ]
        /// <summary>
        /// Indexes filled only from records carrying the matching Has_* flag; the two SubClass maps
        /// keep one InBaseList record per subclass.
        /// </summary>
        private static MyDictionary<string, MySysInfo> m_Mapper_OptSysNo2Info;
        private static MyDictionary<ArtSys, MySysInfo> m_Mapper_ArtSys2Info;
        private static MyDictionary<SystemType, MySysInfo> m_Mapper_SysType2Info;
        private static MyDictionary<SysSubClass, MySysInfo> m_Mapper_SubClass2MechDefInfo;
        private static MyDictionary<SysSubClass, MySysInfo> m_Mapper_SubClass2ElecDefInfo;
        /// <summary>
        /// Links the keyword text (m_KwdSys) with the boxed SystemType in both directions; only
        /// records with a non-blank keyword are added.
        /// </summary>
        public static MyDictionary_BiDirectional<string, object> m_Mapper_SysType2Kwd;
        /// <summary>
        /// Builds the records in list order, then indexes them. Entries built with the 7- and
        /// 8-argument New hold TechSys, KwdSys, OptSysNo and ArtSys; entries built with the
        /// 4-argument New have no OptSysNo or ArtSys and so stay out of those two maps.
        /// </summary>
        static MySysInfo()
        {
            var list = new MyList<MySysInfo>();
            #region {Def}
            #region [ Symelor 20 ]
            list.AddRange(new MySysInfo[]{
                New(SystemType.Symelor_20_K20
                    , "K20"
                    , "219"
                    , SysSubClass.Symelor_20
                    , "20"
                    , ArtSys.Symelor_20_K20
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1),
                New(SystemType.Symelor_20_K23
                    , "K23"
                    , "220"
                    , SysSubClass.Symelor_20
                    , SystemType.Symelor_20_K20
                    , "23"
                    , ArtSys.Symelor_20_K23
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1),
                New(SystemType.Symelor_20_K24
                    , "K24"
                    , "201"
                    , SysSubClass.Symelor_20
                    , "24"
                    , ArtSys.Symelor_20_K24
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1),
                New(SystemType.Symelor_20_K37
                    , "K37"
                    , "225"
                    , SysSubClass.Symelor_20
                    , "37"
                    , ArtSys.Symelor_20_K37
                    , SysInfoFlag.IsMech | SysInfoFlag.InBaseList | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1 | SysInfoFlag.Loc_3),
            });
            #endregion
            #region [ Symelor 40/41/42 ]
            // K40, K41 and K42 exist only when this switch is on; none of them carries InBaseList,
            // so they never replace a subclass default.
            if (MyDefines.AddNewSysK40_K41_K42)
            {
                list.Add(New(SystemType.Symelor_20_K40
                    , "K40"
                    , "227"
                    , SysSubClass.Symelor_20
                    , "40"
                    , ArtSys.Symelor_20_K40
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1));
            }
            #endregion
            #region [ Symelor Star ]
            list.AddRange(new MySysInfo[]{
                New(SystemType.Symelor_Star_K26
                    , "K26"
                    , "221"
                    , SysSubClass.Symelor_Star
                    , "26"
                    , ArtSys.Symelor_Star_K26
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1
                    ),
                New(SystemType.Symelor_Star_K28
                    , "K28"
                    , "222"
                    , SysSubClass.Symelor_Star
                    , SystemType.Symelor_Star_K26
                    , "28"
                    , ArtSys.Symelor_Star_K28
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1),
                New(SystemType.Symelor_Star_K29
                    , "K29"
                    , "223"
                    , SysSubClass.Symelor_Star
                    , "29"
                    , ArtSys.Symelor_Star_K29
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1),
                New(SystemType.Symelor_Star_K30
                    , "K30"
                    , "202"
                    , SysSubClass.Symelor_Star
                    , SystemType.Symelor_Star_K29
                    , "30"
                    , ArtSys.Symelor_Star_K30
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1),
                New(SystemType.Symelor_Star_K36
                    , "K36"
                    , "224"
                    , SysSubClass.Symelor_Star
                    , "36"
                    , ArtSys.Symelor_Star_K36
                    , SysInfoFlag.IsMech | SysInfoFlag.InBaseList | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1 | SysInfoFlag.Loc_3),
            });
            if (MyDefines.AddNewSysK40_K41_K42)
            {
                list.Add(
                    New(SystemType.Symelor_Star_K41
                    , "K41"
                    , "228"
                    , SysSubClass.Symelor_Star
                    , "41"
                    , ArtSys.Symelor_Star_K41
                    , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1));
            }
            #endregion
            #region [ Symelor Cross ]
            list.Add(
                    New(SystemType.Symelor_Star_Cross_K38
                    , "K38"
                    , "226"
                    , SysSubClass.Symelor_Star_Cross
                    , "38"
                    , ArtSys.Symelor_Star_Cross_K38
                    , SysInfoFlag.IsMech | SysInfoFlag.InBaseList | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1 | SysInfoFlag.Loc_3)
                    );
            if (MyDefines.AddNewSysK40_K41_K42)
            {
                list.Add(
                        New(SystemType.Symelor_Star_Cross_K42
                        , "K42"
                        , "229"
                        , SysSubClass.Symelor_Star_Cross
                        , "42"
                        , ArtSys.Symelor_Star_Cross_K42
                        , SysInfoFlag.IsMech | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1)
                        );
            }
            #endregion
            #region [ Rest ]
            list.AddRange(new MySysInfo[]{
                New(SystemType.Symelor_Penta_K84
                    , "K84"
                    , "206"
                    , SysSubClass.Symelor_Penta
                    , SysInfoFlag.IsMech | SysInfoFlag.InBaseList | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_8_K08
                    , "K08"
                    , "200"
                    , SysSubClass.Symelor_Other
                    , "8"
                    , ArtSys.Symelor_8_K08
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_1 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gemini_S_K53
                    , "K53"
                    , "211"
                    , SysSubClass.Symelor_Other
                    , "53"
                    , ArtSys.Symelor_Gemini_S_K53
                    , SysInfoFlag.IsMech | SysInfoFlag.InBaseList | SysInfoFlag.Add_Z00 | SysInfoFlag.Loc_1 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gemini, ""
                    , "203"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gemini_Plus, ""
                    , "216"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Quattro, ""
                    , "204"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Quattro_S, ""
                    , "212"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Quattro_Plus, ""
                    , "215"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Expert, ""
                    , "205"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Expert_S, ""
                    , "213"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gege_ANS_2, ""
                    , "207"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gege_ANS_4, ""
                    , "208"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gege_HKS_2, ""
                    , "209"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gege_HKS_4, ""
                    , "210"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gege_SYST, ""
                    , "217"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Gege_PEXTRA, ""
                    , "218"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Eco, ""
                    , "214"
                    , SysSubClass.Symelor_Other
                    , SysInfoFlag.IsMech | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Symelor_Z00
                    , "Z00"
                    , "300"
                    , SysSubClass.Symelor_Other
                    , "105"
                    , ArtSys.Symelor_Z00
                    , SysInfoFlag.IsElec | SysInfoFlag.InBaseList),
                #endregion
                #region [ Rest ]
                New(SystemType.Other, ""
                    , ""
                    , SysSubClass.Other
                    , SysInfoFlag.IsMech | SysInfoFlag.InBaseList | SysInfoFlag.Loc_1 | SysInfoFlag.Loc_2 | SysInfoFlag.Loc_3),
                New(SystemType.Empty, ""
                    , ""
                    , SysSubClass.Unknown
                    , SysInfoFlag.None),
            });
            #endregion
            #endregion

            #region [ Init ]
            // Maps are created here, after the list, so nothing is indexed until every record is
            // built.
            m_Mapper_OptSysNo2Info = new MyDictionary<string, MySysInfo>();
            m_Mapper_ArtSys2Info = new MyDictionary<ArtSys, MySysInfo>();
            m_Mapper_SysType2Info = new MyDictionary<SystemType, MySysInfo>();
            m_Mapper_SubClass2MechDefInfo = new MyDictionary<SysSubClass, MySysInfo>();
            m_Mapper_SubClass2ElecDefInfo = new MyDictionary<SysSubClass, MySysInfo>();
            m_Mapper_SysType2Kwd = new MyDictionary_BiDirectional<string, object>();
            foreach (var info in list)
            {
                // Has_OptSysNo and Has_ArtSys come only from the New overloads that take those
                // values, so entries like Symelor_Gemini are reachable by SystemType only.
                if (info.IsFlagSet(SysInfoFlag.Has_OptSysNo))
                {
                    m_Mapper_OptSysNo2Info.Add(info.m_OptSysNo, info);
                }
                if (info.IsFlagSet(SysInfoFlag.Has_ArtSys))
                {
                    m_Mapper_ArtSys2Info.Add(info.m_ArtSys, info);
                }
                if (info.IsFlagSet(SysInfoFlag.Has_SysType))
                {
                    m_Mapper_SysType2Info.Add(info.m_SysType, info);
                }
                // One mechanical default per subclass: with the table above these are K37, K36,
                // K38, K84, K53 and Other. A second IsMech+InBaseList record in the same subclass
                // makes TryAdd report failure, and the debug box is shown.
                if (info.IsFlagSet(SysInfoFlag.IsMech)
                    && info.IsFlagSet(SysInfoFlag.InBaseList)
                    && !m_Mapper_SubClass2MechDefInfo.TryAdd(info.m_SubClass, info))
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
                // Only Symelor_Z00 is electrical and in the base list, so it is the single
                // electrical default, under Symelor_Other.
                if (info.IsFlagSet(SysInfoFlag.IsElec)
                    && info.IsFlagSet(SysInfoFlag.InBaseList)
                    && !m_Mapper_SubClass2ElecDefInfo.TryAdd(info.m_SubClass, info))
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
                // Other and Empty have empty keywords and so are left out of the keyword map.
                if (info.IsFlagSet(SysInfoFlag.Has_SysType) && !string.IsNullOrWhiteSpace(info.m_KwdSys))
                {
                    m_Mapper_SysType2Kwd.Add(info.m_KwdSys, info.m_SysType);
                }
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// All records go through here from New; the switch sets m_Class from the subclass.
        /// </summary>
        private MySysInfo(SystemType SysType
            , string TechSys, string KwdSys, SystemType SysTypeMapped
            , SysSubClass SubClass, string OptSysNo, ArtSys ArtSys, SysInfoFlag Flag)
        {
            m_Flag = Flag;
            m_SysType = SysType;
            m_SysTypeMapped = SysTypeMapped;
            m_SubClass = SubClass;
            m_OptSysNo = OptSysNo;
            m_TechSys = TechSys;
            m_KwdSys = KwdSys;
            m_ArtSys = ArtSys;
            switch (m_SubClass)
            {
                case SysSubClass.Symelor_20:
                case SysSubClass.Symelor_Star:
                case SysSubClass.Symelor_Star_Cross:
                case SysSubClass.Symelor_Penta:
                case SysSubClass.Symelor_Other:
                    {
                        m_Class = SysClass.Symelor;
                        break;
                    }
                case SysSubClass.Other:
                    {
                        m_Class = SysClass.Other;
                        break;
                    }
                // Any subclass not listed, such as Unknown, gives SysClass.Unknown; the debug box
                // is skipped for SystemType.Empty, whose record uses SysSubClass.Unknown on
                // purpose.
                default:
                    {
                        if (SysType != SystemType.Empty)
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                        m_Class = SysClass.Unknown;
                        break;
                    }
            }
        }
        /// <summary>
        /// Plain article system: the type maps to itself, and the record gets option-number, ArtSys
        /// and type lookups.
        /// </summary>
        public static MySysInfo New(SystemType SysType
            , string TechSys, string KwdSys
            , SysSubClass Class
            , string OptSysNo
            , ArtSys ArtSys
            , SysInfoFlag Flag)
        {
            return new MySysInfo(SysType
                , TechSys, KwdSys, SysType
                , Class
                , OptSysNo
                , ArtSys
                , Flag | SysInfoFlag.Has_OptSysNo | SysInfoFlag.Has_ArtSys | SysInfoFlag.Has_SysType);
        }
        /// <summary>
        /// Like the overload above, but the record maps to another type and gets IsMappedSys;
        /// GetHash_ArticleSys and IsSysCompatible then use that other type.
        /// </summary>
        public static MySysInfo New(SystemType SysType
            , string TechSys, string KwdSys
            , SysSubClass Class
            , SystemType SysTypeMapped
            , string OptSysNo
            , ArtSys ArtSys
            , SysInfoFlag Flag)
        {
            return new MySysInfo(SysType
                , TechSys, KwdSys, SysTypeMapped
                , Class
                , OptSysNo
                , ArtSys
                , Flag | SysInfoFlag.Has_OptSysNo | SysInfoFlag.Has_ArtSys | SysInfoFlag.Has_SysType | SysInfoFlag.IsMappedSys);
        }
        /// <summary>
        /// Type-only record: OptSysNo becomes empty and ArtSys Unknown, and only Has_SysType is
        /// added, so it joins only the type and keyword maps.
        /// </summary>
        public static MySysInfo New(SystemType SysType
            , string TechSys, string KwdSys
            , SysSubClass Class
            , SysInfoFlag Flag)
        {
            return new MySysInfo(SysType
                , TechSys, KwdSys, SysType
                , Class
                , string.Empty
                , ArtSys.Unknown
                , Flag | SysInfoFlag.Has_SysType);
        }
        /// <summary>
        /// True only when every bit of Flag is set; for example, testing IsMech|InBaseList on K24
        /// fails because K24 lacks InBaseList.
        /// </summary>
        public bool IsFlagSet(SysInfoFlag Flag)
        {
            return ((m_Flag & Flag) == Flag);
        }
        /// <summary>
        /// True when at least one bit of Flag is set; GetList uses it to accept a record in any of
        /// the requested Loc_* locations.
        /// </summary>
        public bool IsAnyFlagSet(SysInfoFlag Flag)
        {
            return ((m_Flag & Flag) != 0);
        }
        public bool IsArticleSys { get { return IsFlagSet(SysInfoFlag.Has_ArtSys); } }
        public static bool TryGet_Info_ByOptSysNo(string Opt_SysNo, out MySysInfo Info)
        {
            return m_Mapper_OptSysNo2Info.TryGetValue(Opt_SysNo, out Info);
        }
        /// <summary>
        /// Collects mapped types, so K20 and K23 both yield K20 and the set holds it once; the same
        /// holds for K26/K28 and K29/K30.
        /// </summary>
        public static MyHashSet<SystemType> GetHash_ArticleSys()
        {
            var hsh = new MyHashSet<SystemType>();
            foreach (var info in m_Mapper_ArtSys2Info.Values)
            {
                hsh.TryAdd(info.m_SysTypeMapped);
            }
            return hsh;
        }
        public static bool TryGet_Info_ByArtSys(ArtSys artSys, out MySysInfo Info)
        {
            return m_Mapper_ArtSys2Info.TryGetValue(artSys, out Info);
        }
        /// <summary>
        /// Non-numeric text returns false with Info null; numeric text is cast straight to ArtSys,
        /// for example "12" looks up (ArtSys)12.
        /// </summary>
        public static bool TryGet_Info_ByArtSysStr(string s, out MySysInfo Info)
        {
            Info = null;
            int number;
            if (int.TryParse(s, out number))
            {
                return m_Mapper_ArtSys2Info.TryGetValue((ArtSys)number, out Info);
            }
            return false;
        }
        /// <summary>
        /// Empty is answered with false before the lookup and without the debug box, although Empty
        /// has a record in the map.
        /// </summary>
        public static bool TryGet_Info_BySysType(SystemType SysType, out MySysInfo Info)
        {
            Info = null;
            if (SysType == SystemType.Empty)
            {
                return false;
            }
            bool b = m_Mapper_SysType2Info.TryGetValue(SysType, out Info);
            if (!b)
            {
                MyEnvironment.ShowDebugMsgBox();
            }
            return b;
        }
        /// <summary>
        /// Unknown types show the debug box and count as mechanical; IsElec below falls back to
        /// false, so a missing type reads as mechanical only.
        /// </summary>
        public static bool IsMech(SystemType SysType)
        {
            MySysInfo info;
            if (m_Mapper_SysType2Info.TryGetValue(SysType, out info))
            {
                return info.IsFlagSet(SysInfoFlag.IsMech);
            }
            MyEnvironment.ShowDebugMsgBox();
            return true;
        }
        public static bool IsElec(SystemType SysType)
        {
            MySysInfo info;
            if (m_Mapper_SysType2Info.TryGetValue(SysType, out info))
            {
                return info.IsFlagSet(SysInfoFlag.IsElec);
            }
            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        public static SysClass GetClass(SystemType SysType)
        {
            MySysInfo info;
            if (m_Mapper_SysType2Info.TryGetValue(SysType, out info))
            {
                return info.m_Class;
            }
            MyEnvironment.ShowDebugMsgBox();
            return SysClass.Unknown;
        }
        public static SysSubClass GetSubClass(SystemType SysType)
        {
            MySysInfo info;
            if (m_Mapper_SysType2Info.TryGetValue(SysType, out info))
            {
                return info.m_SubClass;
            }
            MyEnvironment.ShowDebugMsgBox();
            return SysSubClass.Unknown;
        }
        /// <summary>
        /// The fallback K36 is the same type the Symelor_Star subclass default gives.
        /// </summary>
        public static SystemType GetDefSysType_Mech(SysSubClass SubClass)
        {
            MySysInfo info;
            if (m_Mapper_SubClass2MechDefInfo.TryGetValue(SubClass, out info))
            {
                return info.m_SysType;
            }
            MyEnvironment.ShowDebugMsgBox();
            return SystemType.Symelor_Star_K36;
        }
        public static SystemType GetDefSysType_Elec(SysSubClass SubClass)
        {
            MySysInfo info;
            if (m_Mapper_SubClass2ElecDefInfo.TryGetValue(SubClass, out info))
            {
                return info.m_SysType;
            }
            MyEnvironment.ShowDebugMsgBox();
            return SystemType.Symelor_Z00;
        }
        /// <summary>
        /// Symelor resolves through Symelor_Star, giving K36; every other class resolves through
        /// SysSubClass.Other, giving SystemType.Other.
        /// </summary>
        public static SystemType GetDefSysType_Mech(SysClass Class)
        {
            switch(Class)
            {
                case SysClass.Symelor:
                    {
                        return GetDefSysType_Mech(SysSubClass.Symelor_Star);
                    }
                case SysClass.Other:
                default:
                    {
                        return GetDefSysType_Mech(SysSubClass.Other);
                    }
            }
        }
        /// <summary>
        /// Symelor resolves through Symelor_Other to Symelor_Z00. The table has no electrical
        /// record under SysSubClass.Other, so that path shows the debug box and returns the
        /// Symelor_Z00 fallback.
        /// </summary>
        public static SystemType GetDefSysType_Elec(SysClass Class)
        {
            switch (Class)
            {
                case SysClass.Symelor:
                    {
                        return GetDefSysType_Elec(SysSubClass.Symelor_Other);
                    }
                case SysClass.Other:
                default:
                    {
                        return GetDefSysType_Elec(SysSubClass.Other);
                    }
            }
        }
        public static MyList<MySysInfo> GetList_All()
        {
            return new MyList<MySysInfo>(m_Mapper_SysType2Info.Values);
        }
        /// <summary>
        /// Lists base-list types in any of the Loc_* bits in Flag_Loc_Mask, then makes sure
        /// EnsureThis is present. Symelor_Z00 is in the base list but has no Loc_* bit, so it only
        /// appears here as EnsureThis.
        /// </summary>
        public static MyList<SystemType> GetList(SysInfoFlag Flag_Loc_Mask, SystemType EnsureThis)
        {
            var lst = new MyList<SystemType>();
            foreach (var info in m_Mapper_SysType2Info.Values.Where(x => x.IsFlagSet(SysInfoFlag.InBaseList) && x.IsAnyFlagSet(Flag_Loc_Mask)))
            {
                lst.Add(info.m_SysType);
            }
            // Empty means nothing needs to be ensured, and the list is returned as filtered.
            if (EnsureThis != SystemType.Empty)
            {
                var sclass = MySysInfo.GetSubClass(EnsureThis);
                // Stops at the first element that either is EnsureThis or, for the four listed
                // subclasses, shares its subclass; that element is replaced in place so the list
                // keeps one entry per such subclass.
                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i] == EnsureThis)
                    {
                        return lst;
                    }
                    // Example with Loc_1 and EnsureThis = K24: K24 is not in the base list, but
                    // K37 is and shares Symelor_20, so K37 becomes K24. Symelor_Other and Other
                    // types are never replaced this way.
                    switch (sclass)
                    {
                        case SysSubClass.Symelor_20:
                        case SysSubClass.Symelor_Star:
                        case SysSubClass.Symelor_Star_Cross:
                        case SysSubClass.Symelor_Penta:
                            {
                                if (GetSubClass(lst[i]) == sclass)
                                {
                                    lst[i] = EnsureThis;
                                    return lst;
                                }
                                break;
                            }
                    }
                }
                // No match: for example, K08 with Loc_1 is appended at the end.
                lst.Add(EnsureThis);
            }
            return lst;
        }
        /// <summary>
        /// Compares st with the mapped type, not the own type: a K23 record accepts K20 but not
        /// K23. It also accepts Symelor_Z00 when the record has Add_Z00.
        /// </summary>
        public bool IsSysCompatible(SystemType st)
        {
            return ((m_SysTypeMapped == st)
                || ((st == SystemType.Symelor_Z00) && IsFlagSet(SysInfoFlag.Add_Z00)));
        }
    }
    #endregion
}
