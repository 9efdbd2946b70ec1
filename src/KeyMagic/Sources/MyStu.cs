/*
 * Describes a structure for keys, cylinders and suitings, and turns it into parsing, formatting,
 * validation and grid-cell display. Subclasses state which object types and elements exist, and
 * the static factories pick a subclass by planning type before running one-time initialization,
 * which fills m_Dict_Info through Populate_Info. Display text and database strings become MyStuObj
 * values by walking the per-table descriptors in m_Dict_Info and their element lists. Cell info is
 * cached per instance and decorated by SetImageAndFlag, and GetCrossInfo combines key and cylinder
 * cells into a matrix sign. A static cache shares instances by serialized form until Clear runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using CommonClasses;
using CommonControls;
using VistaDB.DDA;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using KeyMagic.Properties;

namespace KeyMagic.Sources
{
    public abstract class MyStu
    {
        /// <summary>
        /// Field separator inside database strings: New splits the whole stored structure on it,
        /// and NewObj_FromDB splits the suiting and key/cylinder parts on it.
        /// </summary>
        public const char Char_DB_Del = '\0';
        /// <summary>
        /// Separator between element groups in display text; Obj_ToString_Disp inserts it and
        /// TryNewObj_FromDisp splits on it through Char_Grouping_AsArray.
        /// </summary>
        public const char Char_Grouping = ' ';
        public const string Str_Grouping = " ";
        /// <summary>
        /// TryNewObj_FromDisp supplies this as the missing last group when the final active element
        /// has the dash pattern.
        /// </summary>
        public const string Str_Dash = "-";
        /// <summary>
        /// Display text for any element or pattern the base class cannot render; subclasses
        /// override those methods to do better.
        /// </summary>
        protected const string Char_Unknown_AsStr = "?";

        //
        //      Interface
        //

        abstract public StuElemType p_TypeGrp { get; }
        /// <summary>
        /// The Full form is what New parses, the key of the static cache, and the basis of Cpy and
        /// IsEqual.
        /// </summary>
        abstract public string ToString_DB(StuSaveMode Mode);
        /// <summary>
        /// Called by _Populate_Info after the four table dictionaries exist; subclasses register
        /// their object descriptors here through _AddObjInfo.
        /// </summary>
        abstract public void Populate_Info();
        /// <summary>
        /// Boolean settings, such as the Has_* presence flags reached through m_Dict_HasElem,
        /// decide which descriptors and elements are active in TryGet_Elem, HasElem and the display
        /// filters.
        /// </summary>
        abstract public bool GetVal_Bool(StuElemType ElemType);
        /// <summary>
        /// Length settings (the Len_* types) are read here when TryNewObj_FromDisp slices display
        /// text that has no separators.
        /// </summary>
        abstract public long GetVal_Long(StuElemType ElemType);
        /// <summary>
        /// Maps a pattern element type to how it renders and parses; the base class handles only
        /// StuPatternType.Pos.
        /// </summary>
        abstract public StuPatternType GetVal_Pattern(StuElemType ElemType);
        /// <summary>
        /// Overall validity of a parsed object; TryNewObj_FromDisp ends with it and every cell
        /// parameter carries its result.
        /// </summary>
        abstract public StuValidCode IsValid_Obj(MyStuObj Obj);

        public SystemType Type_Sys { get; set; }
        public StuPlanningType PlanningType { get; set; }
        public MyLocation Location { get; set; }

        /// <summary>
        /// Per-instance cell caches. The suiting cache is keyed by suiting type and container, the
        /// key and cylinder caches add the record's type, and the electronic caches use only the
        /// trimmed description. Cached MyCellInfo objects are handed out shared, and
        /// SetImageAndFlag rewrites their image, flags and tooltip on every request, so they carry
        /// the most recent caller's state.
        /// </summary>
        private MyDictionary<Tuple<SuitingType, MyCont_Struct>, MyCellInfo> m_CellInfo_Cache_Suiting = new MyDictionary<Tuple<SuitingType, MyCont_Struct>, MyCellInfo>();
        private MyDictionary<Tuple<KeyType, MyCont_Struct, MyCont_Struct>, MyCellInfo> m_CellInfo_Cache_Key = new MyDictionary<Tuple<KeyType, MyCont_Struct, MyCont_Struct>, MyCellInfo>();
        private MyDictionary<Tuple<CylType, MyCont_Struct, MyCont_Struct>, MyCellInfo> m_CellInfo_Cache_Cyl = new MyDictionary<Tuple<CylType, MyCont_Struct, MyCont_Struct>, MyCellInfo>();
        private MyDictionary<string, MyCellInfo> m_CellInfo_Cache_Elec_Key = new MyDictionary<string, MyCellInfo>();
        private MyDictionary<string, MyCellInfo> m_CellInfo_Cache_Elec_Cyl = new MyDictionary<string, MyCellInfo>();

        /// <summary>
        /// For each of KeySuiting, CylSuiting, Key and Cyl, the descriptors the subclass
        /// registered, keyed by object type. Rebuilt by _Populate_Info; NewObj_FromDisp tries them
        /// in list order, while NewObj_FromDB and NewCellInfo look them up by type.
        /// </summary>
        public MyDictionary<TblID_Main, MySortedDictionary<StuObjType, MyStuObjFix>> m_Dict_Info;

        /// <summary>
        /// Makes _Init_Default run Init_Default and the info population once per instance,
        /// including instances handed back from the cache.
        /// </summary>
        private bool m_Init_Done;

        /// <summary>
        /// When set before _AddObjInfo runs, it re-sorts the display element lists; the database
        /// orders are left as given.
        /// </summary>
        public MyComparer_WithDelegate<StuElemType> Comparer_DispOrder { get; set; }

        /// <summary>
        /// Image ids per cell kind: mechanical, electronic or empty, whole cylinder or side A/B.
        /// The Image fields below are resolved from them once, when the type is initialized.
        /// </summary>
        public static ImgID m_ImgID_Error = ImgID.ExclamationMark_16x16;
        public static ImgID m_ImgID_KeyMech = ImgID.Square_Grey_16x16;
        public static ImgID m_ImgID_CylMech = ImgID.Circle_Grey_16x16;
        public static ImgID m_ImgID_CylMech_sideA = ImgID.Halfcircle_left_grey_16x16;
        public static ImgID m_ImgID_CylMech_sideB = ImgID.Halfcircle_right_grey_16x16;
        public static ImgID m_ImgID_KeyElec = ImgID.Square_Violet_16x16;
        public static ImgID m_ImgID_CylElec = ImgID.Circle_Violet_16x16;
        public static ImgID m_ImgID_CylElec_sideA = ImgID.Halfcircle_left_violet_16x16;
        public static ImgID m_ImgID_CylElec_sideB = ImgID.Halfcircle_right_violet_16x16;
        public static ImgID m_ImgID_KeyEmpty = ImgID.Transparent_16x16;
        public static ImgID m_ImgID_CylEmpty = ImgID.Transparent_16x16;
        public static ImgID m_ImgID_CylEmpty_sideA = ImgID.Transparent_16x16;
        public static ImgID m_ImgID_CylEmpty_sideB = ImgID.Transparent_16x16;

        public static Image m_Img_Error = MyImageResource.GetImage(m_ImgID_Error);
        public static Image m_Img_KeyMech = MyImageResource.GetImage(m_ImgID_KeyMech);
        public static Image m_Img_CylMech = MyImageResource.GetImage(m_ImgID_CylMech);
        public static Image m_Img_CylMech_sideA = MyImageResource.GetImage(m_ImgID_CylMech_sideA);
        public static Image m_Img_CylMech_sideB = MyImageResource.GetImage(m_ImgID_CylMech_sideB);
        public static Image m_Img_KeyElec = MyImageResource.GetImage(m_ImgID_KeyElec);
        public static Image m_Img_CylElec = MyImageResource.GetImage(m_ImgID_CylElec);
        public static Image m_Img_CylElec_sideA = MyImageResource.GetImage(m_ImgID_CylElec_sideA);
        public static Image m_Img_CylElec_sideB = MyImageResource.GetImage(m_ImgID_CylElec_sideB);
        public static Image m_Img_KeyEmpty = MyImageResource.GetImage(m_ImgID_KeyEmpty);
        public static Image m_Img_CylEmpty = MyImageResource.GetImage(m_ImgID_CylEmpty);
        public static Image m_Img_CylEmpty_sideA = MyImageResource.GetImage(m_ImgID_CylEmpty_sideA);
        public static Image m_Img_CylEmpty_sideB = MyImageResource.GetImage(m_ImgID_CylEmpty_sideB);

        /// <summary>
        /// Table sets for _AddObjInfo's params argument, so one descriptor is registered under
        /// several tables at once.
        /// </summary>
        protected static TblID_Main[] m_TblID_KS_CS_K_C = new TblID_Main[] { TblID_Main.KeySuiting, TblID_Main.CylSuiting, TblID_Main.Key, TblID_Main.Cyl };
        protected static TblID_Main[] m_TblID_KS_K = new TblID_Main[] { TblID_Main.KeySuiting, TblID_Main.Key };
        protected static TblID_Main[] m_TblID_CS_C = new TblID_Main[] { TblID_Main.CylSuiting, TblID_Main.Cyl };
        protected static TblID_Main[] m_TblID_KS_CS = new TblID_Main[] { TblID_Main.KeySuiting, TblID_Main.CylSuiting };
        protected static TblID_Main[] m_TblID_K_C = new TblID_Main[] { TblID_Main.Key, TblID_Main.Cyl };

        public static readonly char[] Char_Grouping_AsArray = new char[] { Char_Grouping };

        /// <summary>
        /// Maps each element type to the setting holding its length; TryGet_Elem stores that in
        /// MyStuElem.m_Len, which TryNewObj_FromDisp reads through GetVal_Long.
        /// </summary>
        protected static MyDictionary<StuElemType, StuElemType> m_Dict_Len = new MyDictionary<StuElemType, StuElemType>( 
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_Pos, StuElemType.Len_Pos), 
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_HG, StuElemType.Len_HG),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_YNC_or_Pos, StuElemType.Len_YNC_or_Pos),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_G, StuElemType.Len_G), 
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_YNK_or_ES, StuElemType.Len_YNK_or_ES), 
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_YNK_Index, StuElemType.Len_YNK_Index) 
        );

        /// <summary>
        /// Maps each element type to the boolean setting saying whether it is present; an element
        /// type missing here or in m_Dict_Len never becomes a MyStuElem.
        /// </summary>
        protected static MyDictionary<StuElemType, StuElemType> m_Dict_HasElem = new MyDictionary<StuElemType, StuElemType>(
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_Pos, StuElemType.Has_Pos),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_HG, StuElemType.Has_HG),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_YNC_or_Pos, StuElemType.Has_YNC_or_Pos),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_G, StuElemType.Has_G),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_YNK_or_ES, StuElemType.Has_YNK_or_ES),
            new KeyValuePair<StuElemType, StuElemType>(StuElemType.Elem_YNK_Index, StuElemType.Has_YNK_Index)
        );

        /// <summary>
        /// Number of leading fields every stored structure shares: system type, planning type and
        /// location. New parses exactly these three and stops with a debug message if this value is
        /// anything other than 3.
        /// </summary>
        public static int Common_DB_Elem = 3;

        /// <summary>
        /// Filled lazily by TryGet_Elem as object type, then element type, then element. It is
        /// keyed by object type only, so descriptors of the same type in different tables share
        /// element objects.
        /// </summary>
        private MyDictionary<StuObjType, MyDictionary<StuElemType, MyStuElem>> m_Dict_ElemInfo = new MyDictionary<StuObjType, MyDictionary<StuElemType, MyStuElem>>();

        /// <summary>
        /// Shared by all instances; entries are keyed by the Full serialization and removed only by
        /// Clear.
        /// </summary>
        private static MyDictionary<string, MyStu> m_Stu_Cache = new MyDictionary<string, MyStu>();

        public MyStu()
        {
        }

        /// <summary>
        /// Builds a structure from its Full database string. The first three '\0'-separated fields
        /// must parse as integers that are defined SystemType, StuPlanningType and LocationID
        /// values. The planning type picks the subclass, and KeyLink subclasses get the whole field
        /// array to read their own fields. Any failure, blank input included, yields an
        /// empty-system conventional structure after a debug message, placed at the parsed location
        /// if one was read, else at the current one.
        /// </summary>
        public static MyStu New(string s, bool UseCache)
        {
            MyStu stu = null;
            MyLocation loc = null;

            if (!string.IsNullOrWhiteSpace(s))
            {
                // The lookup uses the raw input, but the insertion below uses the Full
                // serialization of the result, so a hit needs the caller to pass exactly that
                // form. With UseCache false the cache is neither read nor written.
                if (!UseCache || !m_Stu_Cache.TryGetValue(s, out stu))
                {
                    if (Common_DB_Elem != 3)
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        return null;
                    }

                    int i;
                    string[] ta = s.Split(Char_DB_Del);
                    SystemType st;
                    StuPlanningType pt;
                    LocationID li;

                    // Each step must succeed in turn; for example, if ta[1] parses as an integer
                    // that is not a defined StuPlanningType, TryConvert2Enum fails and the
                    // fallback below is used.
                    if ((ta.Length >= 3) &&
                        int.TryParse(ta[0], out i) && MyTools.TryConvert2Enum(i, out st) &&
                        int.TryParse(ta[1], out i) && MyTools.TryConvert2Enum(i, out pt) &&
                        int.TryParse(ta[2], out i) && MyTools.TryConvert2Enum(i, out li))
                    {
                        // loc is set before the switch, so a planning type the switch does not
                        // handle still keeps the parsed location in the fallback.
                        loc = MyLocation.Get(li);

                        switch (pt)
                        {
                            case StuPlanningType.KeyLink:
                            case StuPlanningType.KeyLink_CUPS:
                                stu = MyStu_YN.New(st, pt, loc, ta);
                                break;

                            case StuPlanningType.Conventional:
                            case StuPlanningType.Conventional_E:
                                stu = MyStu_NoStruct.New(st, pt, loc);
                                break;
                        }
                    }
                }
            }

            if (stu == null)
            {
                MyEnvironment.ShowDebugMsgBox();

                if (loc == null)
                {
                    loc = MyLocation.Current;
                }

                stu = MyStu_NoStruct.New(SystemType.Empty, StuPlanningType.Conventional, loc);
            }

            // Runs for new and cached instances alike; for cached ones m_Init_Done turns it into a
            // no-op.
            stu._Init_Default();

            if (UseCache)
            {
                // Keyed by the result's Full form rather than by s, so different inputs that
                // produce the same structure meet under one key.
                m_Stu_Cache.TryAdd(stu.ToString_DB(StuSaveMode.Full), stu);
            }

            return stu;
        }

        public string ToString_Disp()
        {
            // Display text is only the planning type's label from MyFldValues.
            return MyFldValues.GetDispText(PlanningType);
        }

        /// <summary>
        /// The base form is empty; overrides can start with _Format_KWD_PlanningType, whose first
        /// field TryNew_FromKWD reads back.
        /// </summary>
        public virtual string ToString_KWD()
        {
            return string.Empty;
        }

        /// <summary>
        /// Parses the '-' separated KWD form. The first field is a KwdPlanningType integer mapped
        /// onto the matching StuPlanningType, and blank text means Conventional. After the
        /// combination check NewBase builds the structure, and only a MyStu_YN goes on to parse the
        /// remaining fields through TryParse_FromKWD. When that parse fails, false is returned but
        /// stu stays assigned.
        /// </summary>
        public static bool TryNew_FromKWD(SystemType st, MyLocation loc, string s, out MyStu stu)
        {
            stu = null;

            string[] ta = s.Split('-');

            StuPlanningType pt;

            // For blank text the split parts in ta are not used, because the resulting
            // conventional structure is not a MyStu_YN.
            if (string.IsNullOrWhiteSpace(s))
            {
                pt = StuPlanningType.Conventional;
            }
            else
            {
                int i;

                KwdPlanningType kt;

                if ((ta.Length < 1) || !int.TryParse(ta[0], out i) || !MyTools.TryConvert2Enum(i, out kt))
                {
                    return false;
                }

                switch (kt)
                {
                    case KwdPlanningType.Conventional:
                        pt = StuPlanningType.Conventional;
                        break;

                    case KwdPlanningType.Conventional_E:
                        pt = StuPlanningType.Conventional_E;
                        break;

                    case KwdPlanningType.KeyLink:
                        pt = StuPlanningType.KeyLink;
                        break;

                    case KwdPlanningType.KeyLink_CUPS:
                        pt = StuPlanningType.KeyLink_CUPS;
                        break;

                    default:
                        return false;
                }
            }

            // A KeyLink type with a system sub class not accepted by IsCombinationPossible is
            // refused here rather than replaced by NewBase's empty fallback.
            if (!IsCombinationPossible(st, pt))
            {
                return false;
            }

            stu = MyStu.NewBase(st, pt, loc);

            MyStu_YN yn = stu as MyStu_YN;
            
            if (yn == null)
            { 
                return true;
            }

            if (yn.TryParse_FromKWD(ta))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Writes the KwdPlanningType number of the current planning type; the KeyLink types also
        /// get a trailing '-' so their own fields follow, giving the first field TryNew_FromKWD
        /// splits off. An unmapped planning type is written as Conventional after a debug message,
        /// and the result is true in every case.
        /// </summary>
        internal bool _Format_KWD_PlanningType(StringBuilder sb)
        {
            switch (PlanningType)
            {
                case StuPlanningType.KeyLink:
                    sb.Append((int) KwdPlanningType.KeyLink);
                    break;
                case StuPlanningType.KeyLink_CUPS:
                    sb.Append((int) KwdPlanningType.KeyLink_CUPS);
                    break;
                case StuPlanningType.Conventional:
                    sb.Append((int)KwdPlanningType.Conventional);
                    break;
                case StuPlanningType.Conventional_E:
                    sb.Append((int)KwdPlanningType.Conventional_E);
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    sb.Append((int) KwdPlanningType.Conventional);
                    break;
            }

            switch (PlanningType)
            {
                case StuPlanningType.KeyLink:
                case StuPlanningType.KeyLink_CUPS:
                    sb.Append('-');
                    break;
            }

            return true;
        }


        /// <summary>
        /// Adapter for untyped values: anything that is not a MyStu, null included, serializes as
        /// an empty string.
        /// </summary>
        public static string ToDB(StuSaveMode Mode, object o)
        {
            MyStu stu = o as MyStu;

            if (stu == null)
            {
                return string.Empty;
            }

            return stu.ToString_DB(Mode);
        }

        /// <summary>
        /// KeyLink planning is allowed only for the sub classes Mech_DS, Mech_DR, Mech_D and Elec;
        /// conventional planning is allowed for any system type, and any other planning type is
        /// refused.
        /// </summary>
        public static bool IsCombinationPossible(SystemType sysType, StuPlanningType planningType)
        {
            switch (planningType)
            {
                case StuPlanningType.KeyLink:
                case StuPlanningType.KeyLink_CUPS:
                    switch (MySysInfo.GetSubClass(sysType))
                    {
                        case SysSubClass.Mech_DS:
                        case SysSubClass.Mech_DR:
                        case SysSubClass.Mech_D:
                        case SysSubClass.Elec:
                            return true;
                    }
                    break;

                case StuPlanningType.Conventional:
                case StuPlanningType.Conventional_E:
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Central factory for a fresh, uncached structure. The system type must be accepted by
        /// IsSystemType, the planning type must be one of the four known ones, and the pair must
        /// pass IsCombinationPossible. Otherwise an empty-system NoStruct is created that keeps the
        /// requested planning type, with a debug message only when a real system was asked for.
        /// Initialization runs before the structure is returned.
        /// </summary>
        public static MyStu NewBase(SystemType sysType, StuPlanningType planningType, MyLocation Location)
        {
            MyStu stu = null;

            if (IsSystemType(sysType) && IsPlanningType(planningType) && IsCombinationPossible(sysType, planningType))
            {
                switch (planningType)
                {
                    case StuPlanningType.KeyLink:
                    case StuPlanningType.KeyLink_CUPS:
                        stu = MyStu_YN.New(sysType, planningType, Location, null);
                        break;

                    case StuPlanningType.Conventional:
                    case StuPlanningType.Conventional_E:
                        stu = MyStu_NoStruct.New(sysType, planningType, Location);
                        break;
                }
            }

            if (stu == null)
            {
                if (sysType != SystemType.Empty)
                {
                    MyEnvironment.ShowDebugMsgBox();
                }

                stu = MyStu_NoStruct.New(SystemType.Empty, planningType, Location);
            }

            stu._Init_Default();
            return stu;
        }

        /// <summary>
        /// Default structure: the default mechanical system type of one system class, conventional
        /// planning and the current location.
        /// </summary>
        public static MyStu New()
        {
            SystemType st = MySysInfo.GetDefSysType_Mech(SysClass.Symelor);
            return NewBase(st, StuPlanningType.Conventional, MyLocation.Current);
        }

        public static MyStu New(SystemType sysType, StuPlanningType planningType)
        {
            return NewBase(sysType, planningType, MyLocation.Current);
        }

        public static MyStu NewEmpty()
        {
            return NewBase(SystemType.Empty, StuPlanningType.Conventional, MyLocation.Current);
        }

        /// <summary>
        /// Copies through the Full serialization with the cache bypassed, so the copy is a
        /// separate, freshly initialized instance with its own cell caches.
        /// </summary>
        public MyStu Cpy()
        {
            return MyStu.New(this.ToString_DB(StuSaveMode.Full), false);
        }

        /// <summary>
        /// Since MyStu is abstract, every instance passes this check; null and values of other
        /// types do not.
        /// </summary>
        public static bool IsType(object Value)
        {
            if (Value == null)
            {
                return false;
            }

            return Value.GetType().IsSubclassOf(typeof(MyStu));
        }

        // Compare

        public bool IsEqual(MyStu Stu, StuSaveMode mode)
        {
            // Equality is judged on the serialized forms for the given mode, compared with
            // string.CompareTo, which is culture-sensitive; settings that the mode leaves out do
            // not count.
            return this.ToString_DB(mode).CompareTo(Stu.ToString_DB(mode)) == 0;
        }

        /// <summary>
        /// These flags and the class properties below are derived from Type_Sys on every read, so
        /// changing Type_Sys changes them at once.
        /// </summary>
        public bool p_IsMech { get { return MySysInfo.IsMech(Type_Sys); } }
        public bool p_IsElec { get { return MySysInfo.IsElec(Type_Sys); } }

        public SysClass SysClass { get { return MySysInfo.GetClass(Type_Sys); } }
        public SysSubClass SysSubClass { get { return MySysInfo.GetSubClass(Type_Sys); } }

        /// <summary>
        /// Normal key and cylinder suitings fit any system, while the other listed suiting types
        /// need a mechanical system. An unlisted value shows a debug message and is treated as
        /// incompatible.
        /// </summary>
        public static bool IsSuitingCompatible(SystemType Sys, SuitingType SuitingType)
        {
            switch (SuitingType)
            {
                case SuitingType.KeyNormal:
                case SuitingType.CylNormal:
                    return true;

                case SuitingType.E:
                case SuitingType.CylM:
                case SuitingType.M_With_E:
                case SuitingType.CylZ:
                case SuitingType.Z_With_E:
                case SuitingType.KeySpec:
                    return MySysInfo.IsMech(Sys);
            }

            MyEnvironment.ShowDebugMsgBox("SuitingType in IsSuitingCompatible() not defined");
            return false;
        }

        /// <summary>
        /// Only system types of the two listed classes are accepted; NewBase falls back to an empty
        /// system for any other.
        /// </summary>
        public static bool IsSystemType(SystemType SysType)
        {
            switch (MySysInfo.GetClass(SysType))
            {
                case SysClass.Symelor:
                case SysClass.Other:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// These are the four planning types the factories have a subclass for.
        /// </summary>
        public static bool IsPlanningType(StuPlanningType planningType)
        {
            switch (planningType)
            {
                case StuPlanningType.KeyLink:
                case StuPlanningType.KeyLink_CUPS:
                case StuPlanningType.Conventional:
                case StuPlanningType.Conventional_E:
                    return true;
            }

            return false;
        }

        //
        //      Elem
        //

        public bool IsCharSetValid(string Text)
        {
            // Character set rules depend on both the location and the system type, so the same
            // text can pass in one location and fail in another.
            return Location.IsCharSetValid(Type_Sys, Text);
        }

        // Text

        private static void _Text_System(SystemType Type, MyCult Cult, out string System, out string System_Technical)
        {
            // Produces both names in one pass. The technical name comes from MySysInfo and is
            // empty when MySysInfo does not know the type, while the switch below chooses the
            // display name, with several system types sharing one text id. An unlisted type is
            // shown by its enum name after a debug message, so o holds either a StrID or that
            // plain string for MyCult.GetStr_Obj.
            object o;
            MySysInfo si;

            if (MySysInfo.TryGet_Info_BySysType(Type, out si))
            {
                System_Technical = si.m_TechSys;
            }
            else
            {
                System_Technical = string.Empty;
            }

            switch (Type)
            {
                case SystemType.Empty:
                    o = string.Empty;
                    break;

                // Symelor Mech

                case SystemType.Symelor_8_K08:
                    o = StrID.LockSysType_Kab8;
                    break;

                case SystemType.Symelor_20_K20:
                case SystemType.Symelor_20_K23:
                case SystemType.Symelor_20_K24:
                case SystemType.Symelor_20_K40:
                    o = StrID.LockSysType_Kab20;
                    break;

                case SystemType.Symelor_20_K37:
                    o = StrID.LockSysType_Kab20;
                    break;

                case SystemType.Symelor_Star_K26:
                case SystemType.Symelor_Star_K28:
                case SystemType.Symelor_Star_K29:
                case SystemType.Symelor_Star_K30:
                case SystemType.Symelor_Star_K36:
                case SystemType.Symelor_Star_K41:
                    o = StrID.LockSysType_KabStar;
                    break;

                case SystemType.Symelor_Gemini:
                    o = StrID.LockSysType_KabGemini;
                    break;

                case SystemType.Symelor_Star_Cross_K38:
                case SystemType.Symelor_Star_Cross_K42:
                    o = StrID.LockSysType_KabStarCross;
                    break;

                case SystemType.Symelor_Quattro:
                    o = StrID.LockSysType_KabQuattro;
                    break;

                case SystemType.Symelor_Expert:
                    o = StrID.LockSysType_KabExpert;
                    break;

                case SystemType.Symelor_Penta_K84:
                    o = StrID.LockSysType_KabPenta;
                    break;

                // Symelor Mech 25

                case SystemType.Symelor_Gege_ANS_2:
                    o = StrID.LockSysType_GegeAns2;
                    break;

                case SystemType.Symelor_Gege_ANS_4:
                    o = StrID.LockSysType_GegeAns4;
                    break;

                case SystemType.Symelor_Gege_HKS_2:
                    o = StrID.LockSysType_GegeHks2;
                    break;

                case SystemType.Symelor_Gege_HKS_4:
                    o = StrID.LockSysType_GegeHks4;
                    break;

                case SystemType.Symelor_Gege_SYST:
                    o = StrID.LockSysType_GegeSyst;
                    break;

                case SystemType.Symelor_Gege_PEXTRA:
                    o = StrID.LockSysType_GegePextra;
                    break;

                // Symelor Elec

                case SystemType.Symelor_Gemini_S_K53:
                    o = StrID.LockSysType_KabGeminiS;
                    break;

                case SystemType.Symelor_Quattro_S:
                    o = StrID.LockSysType_KabQuattroS;
                    break;

                case SystemType.Symelor_Expert_S:
                    o = StrID.LockSysType_KabExpertS;
                    break;

                case SystemType.Symelor_Eco:
                    o = StrID.LockSysType_KabEco;
                    break;

                case SystemType.Symelor_Quattro_Plus:
                    o = StrID.LockSysType_KabQuattroPlus;
                    break;

                case SystemType.Symelor_Gemini_Plus:
                    o = StrID.LockSysType_KabGeminiPlus;
                    break;

                case SystemType.Symelor_Z00:
                    o = StrID.LockSysType_KabElec;
                    break;

                // Symelor Special

                case SystemType.Other:
                    o = StrID.LockSysType_Other;
                    break;

                default:
                    o = Type.ToString();
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }

            System = MyCult.GetStr_Obj(o, Cult);
        }

        public static string Text_System(SystemType Type, MyCult Cult)
        {
            string System, System_Technical;

            // Both wrappers run the whole _Text_System switch and discard the name they do not
            // return.
            _Text_System(Type, Cult, out System, out System_Technical);
            return System;
        }

        public static string Text_System_Technical(SystemType Type, MyCult Cult)
        {
            string System, System_Technical;

            _Text_System(Type, Cult, out System, out System_Technical);
            return System_Technical;
        }

        public static string Text_Class(SysClass Class, MyCult Cult)
        {
            // The two known classes map to localized strings; any other class is shown by its enum
            // name.
            switch (Class)
            {
                case SysClass.Symelor:
                    return MyCult.GetStr(StrID.Dormakaba);

                case SysClass.Other:
                    return MyCult.GetStr(StrID.Other);

                default:
                    return Class.ToString();
            }
        }

        public static string Text_Brand(SystemType Type, MyCult Cult)
        {
            // The brand label is the class label of the system type.
            return Text_Class(MySysInfo.GetClass(Type), Cult);
        }

        public string p_Text_Brand
        {
            get
            {
                return Text_Brand(Type_Sys, null);
            }
        }

        // Cache

        public static void Clear()
        {
            // Empties the shared structure cache; instances already handed out keep working, but
            // later cached New calls build fresh instances.
            m_Stu_Cache.Clear();
        }

        /// <summary>
        /// Returns the structure held by a record, chosen by the table the record writes to; the
        /// cast must match that table. A record of any other table gets a new default structure
        /// instead.
        /// </summary>
        public static MyStu New_ByRec(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            switch (Rec.p_Tbl.p_TblID_Write)
            {
                case TblID_Main.Suiting:
                    return ((MyRecMain_Suiting)Rec).p_Stu;

                case TblID_Main.Key:
                    return ((MyRecMain_Key)Rec).p_Stu;

                case TblID_Main.Cyl:
                    return ((MyRecMain_Cyl)Rec).p_Stu;

                case TblID_Main.LockSys:
                    return ((MyRecMain_LockSys)Rec).p_Stu;

                case TblID_Main.JourKey:
                    return ((MyRecMain_JourKey)Rec).p_Stu;

                case TblID_Main.JourCyl:
                    return ((MyRecMain_JourCyl)Rec).p_Stu;

                default:
                    return New();
            }
        }

        /// <summary>
        /// Parses display text with the structure of the given record and splits the parsed object
        /// into its suiting and key/cylinder containers for storage; both outputs come from
        /// MyCont_Struct.FromStuObj, which also receives the null that NewObj_FromDisp returns when
        /// nothing parses.
        /// </summary>
        public static void new_Obj_Disp2DB(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, TblID_Main TblID, string Disp, out MyCont_Struct Suiting, out MyCont_Struct KeyOrCyl)
        {
            MyStu stu = MyStu.New_ByRec(Rec);

            MyCont_Struct.FromStuObj(stu.NewObj_FromDisp(TblID, Disp), out Suiting, out KeyOrCyl);
        }

        /// <summary>
        /// Runs the whole parse and keeps only the suiting container; the next method keeps the
        /// other half.
        /// </summary>
        public static MyCont_Struct new_Obj_Disp2DB_Suiting(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, TblID_Main TblID, string Disp)
        {
            MyCont_Struct suiting;
            MyCont_Struct key_or_cyl;

            new_Obj_Disp2DB(Rec, TblID, Disp, out suiting, out key_or_cyl);

            return suiting;
        }

        public static MyCont_Struct new_Obj_Disp2DB_KeyOrCyl(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, TblID_Main TblID, string Disp)
        {
            MyCont_Struct suiting;
            MyCont_Struct key_or_cyl;

            new_Obj_Disp2DB(Rec, TblID, Disp, out suiting, out key_or_cyl);

            return key_or_cyl;
        }

        /// <summary>
        /// Builds an undecorated cell for one object type. Empty gives an empty cell with
        /// Err_Empty. Elec applies only to the Key and Cyl tables and validates the description
        /// text. Other types look up the table's descriptor and rebuild the object from the two
        /// containers. Whatever cannot be rebuilt, and Undefined, ends as an empty cell with
        /// Err_Unknown.
        /// </summary>
        private MyCellInfo NewCellInfo(TblID_Main tbl_id, StuObjType obj_type, MyCont_Struct suiting_struct, MyCont_Struct key_or_cyl_struct, string elec_desc)
        {
            MyStuObj o;

            switch (obj_type)
            {
                case StuObjType.Empty:
                    return new MyCellInfo(string.Empty, new MyStuCellInfoParam(obj_type, null, StuValidCode.Err_Empty, StuCellInfoParamFlag.None));

                case StuObjType.Elec:
                    switch (tbl_id)
                    {
                        case TblID_Main.Key:
                        case TblID_Main.Cyl:
                            // isKey picks the key or cylinder maximum length in IsValid_Text.
                            return new MyCellInfo(elec_desc, new MyStuCellInfoParam(obj_type, null, IsValid_Text(obj_type, MyTblMain.IsKeyOrKeySuiting(tbl_id), elec_desc)));
                    }

                    break;

                default:
                    {
                        MyStuObjFix soi;

                        if (m_Dict_Info[tbl_id].TryGetValue(obj_type, out soi))
                        {
                            // o stays null when the containers yield no object for this
                            // descriptor, which leads to the Err_Unknown cell at the end.
                            MyCont_Struct.ToStuObj(tbl_id, soi, suiting_struct, key_or_cyl_struct, out o);

                            if (o != null)
                            {
                                return new MyCellInfo(Obj_ToString_Disp(o), new MyStuCellInfoParam(o.m_Fix.m_Type, o, IsValid_Obj(o)));
                            }
                        }

                        break;
                    }

                case StuObjType.Undefined:
                    break;
            }

            return new MyCellInfo(string.Empty, new MyStuCellInfoParam(StuObjType.Undefined, null, StuValidCode.Err_Unknown));
        }

        /// <summary>
        /// Key cell built from a record's values. Null containers become the shared empty
        /// container, and a null suiting empties the key container too. Electronic-only key types
        /// are cached by trimmed description; all others by key type, suiting and key container,
        /// built from the suiting container's object type. The cached cell is then decorated for
        /// this call.
        /// </summary>
        public MyCellInfo GetCellInfo_Key_ByValues(int locksysID, MyKeyOrCylTypeInfo type_info, RecFlag flag, SuitingType suiting_type, MyCont_Struct suiting_struct, MyCont_Struct key_struct, string elec_desc)
        {
            if (suiting_struct == null)
            {
                suiting_struct = MyCont_Struct.m_Empty;
                key_struct = MyCont_Struct.m_Empty;
            }

            if (key_struct == null)
            {
                key_struct = MyCont_Struct.m_Empty;
            }

            // On suiting rows the description is blanked, so the electronic path yields an
            // Err_Empty cell, and SetImageAndFlag draws electronic suiting cells as empty.
            if ((flag & RecFlag.Suiting) == RecFlag.Suiting)
            {
                elec_desc = string.Empty;
            }

            MyCellInfo ci;

            switch (type_info.m_Type)
            {
                case KeyType.Elec: // has E + has no mech
                case KeyType.MechElec_Suiting_No: // has mech + elec, but both from suiting ... effectively it is elec now
                    if (elec_desc == null)
                    {
                        elec_desc = string.Empty;
                    }
                    else
                    {
                        elec_desc = elec_desc.Trim();
                    }

                    // The empty description is cached as well, under the empty string.
                    if (!m_CellInfo_Cache_Elec_Key.TryGetValue(elec_desc, out ci))
                    {
                        ci = NewCellInfo(TblID_Main.Key, StuObjType.Elec, null, null, elec_desc);
                        m_CellInfo_Cache_Elec_Key.Add(elec_desc, ci);
                    }

                    break;

                default:
                    Tuple<KeyType, MyCont_Struct, MyCont_Struct> key = Tuple.Create((KeyType)type_info.m_Type, suiting_struct, key_struct);

                    if (!m_CellInfo_Cache_Key.TryGetValue(key, out ci))
                    {
                        ci = NewCellInfo(TblID_Main.Key, suiting_struct.p_ObjType, suiting_struct, key_struct, null);
                        m_CellInfo_Cache_Key.Add(key, ci);
                    }

                    break;
            }

            SetImageAndFlag(TblID_Main.Key, flag, false, locksysID, suiting_type, suiting_struct, ci);

            return ci;
        }

        /// <summary>
        /// Works like the key variant, but also passes the cylinder's side B flag on, so the image
        /// can show one half.
        /// </summary>
        public MyCellInfo GetCellInfo_Cyl_ByValues(int locksysID, MyKeyOrCylTypeInfo type_info, RecFlag flag, SuitingType suiting_type, MyCont_Struct suiting_struct, MyCont_Struct cyl_struct, string elec_desc)
        {
            if (suiting_struct == null)
            {
                suiting_struct = MyCont_Struct.m_Empty;
                cyl_struct = MyCont_Struct.m_Empty;
            }

            if (cyl_struct == null)
            {
                cyl_struct = MyCont_Struct.m_Empty;
            }

            if ((flag & RecFlag.Suiting) == RecFlag.Suiting)
            {
                elec_desc = string.Empty;
            }

            MyCellInfo ci;

            switch (type_info.m_Type)
            {
                case CylType.Elec_A: // has E and no mech
                case CylType.Elec_A_EQUAL_B: // no mech at all
                case CylType.Elec_A_NOT_EQUAL_B: // no mech at all
                    if (elec_desc == null)
                    {
                        elec_desc = string.Empty;
                    }
                    else
                    {
                        elec_desc = elec_desc.Trim();
                    }

                    // Unlike the key variant, an empty cylinder description is rebuilt on every
                    // call and never cached.
                    if (string.IsNullOrEmpty(elec_desc))
                    {
                        ci = NewCellInfo(TblID_Main.Cyl, StuObjType.Elec, null, null, elec_desc);
                    }
                    else if (!m_CellInfo_Cache_Elec_Cyl.TryGetValue(elec_desc, out ci))
                    {
                        ci = NewCellInfo(TblID_Main.Cyl, StuObjType.Elec, null, null, elec_desc);
                        m_CellInfo_Cache_Elec_Cyl.Add(elec_desc, ci);
                    }

                    break;

                // Mechanical and mixed types use the same keyed cache as any other type.
                case CylType.Mech_A:
                case CylType.Mech_A_EQUAL_B:
                case CylType.Mech_A_NOT_EQUAL_B:

                case CylType.MechElec_A:
                case CylType.MechElec_A_EQUAL_B:
                case CylType.MechElec_A_NOT_EQUAL_B:

                default:
                    Tuple<CylType, MyCont_Struct, MyCont_Struct> key = Tuple.Create((CylType)type_info.m_Type, suiting_struct, cyl_struct);

                    if (!m_CellInfo_Cache_Cyl.TryGetValue(key, out ci))
                    {
                        ci = NewCellInfo(TblID_Main.Cyl, suiting_struct.p_ObjType, suiting_struct, cyl_struct, null);
                        m_CellInfo_Cache_Cyl.Add(key, ci);
                    }

                    break;
            }

            SetImageAndFlag(TblID_Main.Cyl, flag, type_info.m_HasSideB, locksysID, suiting_type, suiting_struct, ci);

            return ci;
        }

        /// <summary>
        /// Decorates a cell in place with image, flags and tooltip. It starts from the cell's
        /// stored validity and picks an image by object type, table and side. For otherwise valid
        /// objects it adds the E, lock-system and duplicate checks. Any resulting error swaps the
        /// image for the warning icon, marks the cell as an error and sets the tooltip from
        /// FormatErrMsg; a valid cell has its tooltip cleared.
        /// </summary>
        private void SetImageAndFlag(TblID_Main tbl_id, RecFlag flag, bool has_sideB, int locksysID, SuitingType suiting_type, MyCont_Struct suiting_struct, MyCellInfo cell_info)
        {
            MyStuCellInfoParam soi_param = cell_info.m_Param as MyStuCellInfoParam;
            Image img;

            StuValidCode valid_code;

            if (soi_param == null)
            {
                img = Resources.ExclamationMark_16x16;
                valid_code = StuValidCode.Err_Unknown;
            }
            else
            {
                valid_code = soi_param.m_ValidCode;

                bool is_sideA = ((flag & RecFlag.SideA) == RecFlag.SideA);
                bool is_suiting = ((flag & RecFlag.Suiting) == RecFlag.Suiting);

                // An electronic object on a suiting row is drawn like an empty one. Empty cells
                // from NewCellInfo carry Err_Empty, so they still end with the warning image
                // below.
                switch ((soi_param.m_ObjType == StuObjType.Elec) && is_suiting ? StuObjType.Empty : soi_param.m_ObjType)
                {
                    case StuObjType.Undefined:
                        img = Resources.ExclamationMark_16x16;
                        valid_code = StuValidCode.Err_Unknown;
                        break;

                    case StuObjType.Empty:
                        switch (tbl_id)
                        {
                            case TblID_Main.Cyl:
                                // A cylinder with a side B gets the half image for the side in the
                                // flag; one without a side B gets the full image whatever the flag
                                // says.
                                if (has_sideB)
                                {
                                    if (is_sideA)
                                        img = MyStu.m_Img_CylEmpty_sideA;
                                    else
                                        img = MyStu.m_Img_CylEmpty_sideB;
                                }
                                else
                                {
                                    img = MyStu.m_Img_CylEmpty;
                                }

                                break;

                            case TblID_Main.CylSuiting:
                                img = MyStu.m_Img_CylEmpty;

                                break;

                            case TblID_Main.Key:
                            case TblID_Main.KeySuiting:
                                img = MyStu.m_Img_KeyEmpty;
                                break;
                            
                            default:
                                img = Resources.ExclamationMark_16x16;
                                valid_code = StuValidCode.Err_Unknown;
                                break;
                        }

                        break;

                    case StuObjType.Elec:
                        switch (tbl_id)
                        {
                            case TblID_Main.Cyl:
                                if (has_sideB)
                                {
                                    if (is_sideA)
                                        img = MyStu.m_Img_CylElec_sideA;
                                    else
                                        img = MyStu.m_Img_CylElec_sideB;
                                }
                                else
                                {
                                    img = MyStu.m_Img_CylElec;
                                }

                                break;

                            case TblID_Main.Key:
                                img = MyStu.m_Img_KeyElec;
                                break;

                            default:
                                img = Resources.ExclamationMark_16x16;
                                valid_code = StuValidCode.Err_Unknown;
                                break;
                        }

                        break;
                    
                    default:
                        if (soi_param.m_Obj != null && soi_param.m_Obj.m_Fix != null)
                        {
                            // E suitings get the grey rhombus whatever the side.
                            bool is_E = MyFldValues.IsSuitingTypeE(suiting_type);

                            if (is_E)
                            {
                                img = Resources.Rhombus_Grey_16x16;
                            }
                            else
                            {
                                if (has_sideB)
                                {
                                    if (is_sideA)
                                        img = soi_param.m_Obj.m_Fix.m_img_sideA;
                                    else
                                        img = soi_param.m_Obj.m_Fix.m_img_sideB;
                                }
                                else
                                {
                                    img = soi_param.m_Obj.m_Fix.m_img;
                                }
                            }

                            // Only an OK object gets the further checks: an E suiting is refused
                            // unless the planning type is Conventional_E, lock system id 0 gives
                            // Err_Unknown, and otherwise the suiting container is checked with
                            // MyUniqueSuiting.HasDuplicate in the key or cylinder suiting table of
                            // that lock system. Example: a valid cylinder with locksysID 5 for
                            // which HasDuplicate reports true ends as Err_Duplicate.
                            switch (soi_param.m_ValidCode)
                            {
                                case StuValidCode.OK:
                                    bool is_conv_E = this.PlanningType == StuPlanningType.Conventional_E;

                                    if ((is_E) && (!is_conv_E))
                                    {
                                        valid_code = StuValidCode.Err_E_NotAllowed;
                                    }
                                    else if (locksysID == 0)
                                    {
                                        valid_code = StuValidCode.Err_Unknown;
                                    }
                                    else
                                    {
                                        switch (tbl_id)
                                        {
                                            case TblID_Main.Cyl:
                                            case TblID_Main.CylSuiting:
                                                if (MyUniqueSuiting.HasDuplicate(TblID_Main.CylSuiting, locksysID, suiting_struct))
                                                {
                                                    valid_code = StuValidCode.Err_Duplicate;
                                                }

                                                break;

                                            case TblID_Main.Key:
                                            case TblID_Main.KeySuiting:
                                                if (MyUniqueSuiting.HasDuplicate(TblID_Main.KeySuiting, locksysID, suiting_struct))
                                                {
                                                    valid_code = StuValidCode.Err_Duplicate;
                                                }

                                                break;

                                            default:
                                                valid_code = StuValidCode.Err_Unknown;
                                                break;
                                        }
                                    }

                                    break;
                            }
                        }
                        else
                        {
                            img = Resources.ExclamationMark_16x16;
                            valid_code = StuValidCode.Err_Unknown;
                        }

                        break;
                }
            }

            // Every error path ends with the warning icon here, including the ones that picked the
            // exclamation mark above.
            if (valid_code != StuValidCode.OK)
            {
                img = Resources.Warning2_16x16;

                cell_info.m_Flags1 = CellInfoFlag.Error | CellInfoFlag.FixedPitch;
                cell_info.m_toolTipText1 = MyStu.FormatErrMsg(valid_code);
            }
            else
            {
                cell_info.m_Flags1 = CellInfoFlag.FixedPitch;
                cell_info.m_toolTipText1 = null;
            }

            cell_info.m_Image1 = img;
        }

        /// <summary>
        /// Maps a validity code to a localized "Error: reason" text, and OK to an empty string.
        /// Codes not listed here, such as Err_Len, get the Unknown text.
        /// </summary>
        public static string FormatErrMsg(StuValidCode code)
        {
            if (code == StuValidCode.OK)
            {
                return string.Empty;
            }

            StrID sid;

            switch (code)
            {
                case StuValidCode.Err_Empty:
                    sid = StrID.Err_Empty;
                    break;

                case StuValidCode.Err_OutOfRange_Value:
                    sid = StrID.Err_Range;
                    break;

                case StuValidCode.Err_Duplicate:
                    sid = StrID.Err_SuitingDuplicate;
                    break;

                case StuValidCode.Err_Parse:
                case StuValidCode.Err_Parse_Group_Cnt:
                    sid = StrID.FormatErr;
                    break;

                case StuValidCode.Err_E_NotAllowed:
                    sid = StrID.Err_SuitingType;
                    break;

                case StuValidCode.Err_CharSet:
                    sid = StrID.CharSet;
                    break;

                case StuValidCode.Err_NotPermutable:
                    sid = StrID.Stu_NotPermutable;
                    break;
                default:
                    sid = StrID.Unknown;
                    break;
            }

            return MyCult.GetStr_Format("{0}: {1}", StrID.Error, sid);
        }

        /// <summary>
        /// Suiting cell. The table follows from the suiting type, and the container's object type
        /// is kept only if it belongs to that side: cylinder types for cylinder suitings, key types
        /// for key suitings. A mismatch becomes Undefined and so an Err_Unknown cell. Cells are
        /// cached by suiting type and container, then decorated as single-sided side A suiting
        /// rows.
        /// </summary>
        public MyCellInfo GetCellInfo_Suiting_ByValues(int locksysID, SuitingType suiting_type, MyCont_Struct suiting_struct)
        {
            if (suiting_struct == null)
            {
                suiting_struct = MyCont_Struct.m_Empty;
            }

            TblID_Main tbl_id;

            if (MyFldValues.IsCylSuitingType(suiting_type))
            {
                tbl_id = TblID_Main.CylSuiting;
            }
            else
            {
                tbl_id = TblID_Main.KeySuiting;
            }

            Tuple<SuitingType, MyCont_Struct> key = Tuple.Create(suiting_type, suiting_struct);

            MyCellInfo ci;

            if (!m_CellInfo_Cache_Suiting.TryGetValue(key, out ci))
            {
                StuObjType sot = StuObjType.Undefined;

                switch (suiting_struct.p_ObjType)
                {
                    case StuObjType.Cyl_Stu_YN:
                    case StuObjType.Cyl_Stu_YN_HG:
                    case StuObjType.Cyl_Stu_ES_G:
                    case StuObjType.Cyl_Stu_ES_HG:
                    case StuObjType.Cyl_Stu_ES_GHS:
                        if (tbl_id == TblID_Main.CylSuiting)
                        {
                            sot = suiting_struct.p_ObjType;
                        }
                        break;

                    case StuObjType.Key_Stu_GHS:
                    case StuObjType.Key_Stu_YN:
                    case StuObjType.Key_Stu_YN_HG:
                    case StuObjType.Key_Stu_Free:
                        if (tbl_id == TblID_Main.KeySuiting)
                        {
                            sot = suiting_struct.p_ObjType;
                        }
                        break;

                    case StuObjType.Empty:
                        sot = StuObjType.Empty;
                        break;

                    case StuObjType.Pos:
                        sot = StuObjType.Pos;
                        break;

                    default:
                        sot = StuObjType.Undefined;
                        break;
                }

                ci = NewCellInfo(tbl_id, sot, suiting_struct, null, null);
                m_CellInfo_Cache_Suiting.Add(key, ci);
            }

            SetImageAndFlag(tbl_id, RecFlag.SideA | RecFlag.Suiting, false, locksysID, suiting_type, suiting_struct, ci);

            return ci;
        }

        public MyCellInfo New_CellInfo(MyStuObj Obj, StuCellInfoParamFlag Flag)
        {
            string s;

            // With Faked_Display the text comes from the virtual display of MyStu_YN, which needs
            // this instance to be a MyStu_YN. Unlike the other builders, this cell is not passed
            // through SetImageAndFlag.
            if ((Flag & StuCellInfoParamFlag.Faked_Display) == StuCellInfoParamFlag.Faked_Display)
            {
                MyStu_YN stu = (MyStu_YN)this;
                
                s = stu.Obj_ToString_Disp_Virtual(Obj);
            }
            else
            {
                s = Obj_ToString_Disp(Obj);
            }
            
            return new MyCellInfo(s, CellInfoFlag.FixedPitch, Obj.m_Fix.m_img, new MyStuCellInfoParam(Obj.m_Fix.m_Type, Obj, IsValid_Obj(Obj), Flag));
        }

        /// <summary>
        /// Builds a cell directly from a record and display text. A missing lock system, no
        /// mechanical part, or a side B request on a cylinder without one gives an empty Err_Empty
        /// cell with the matching empty image. Otherwise the text is parsed with the record's
        /// structure, and the suiting container and suiting type come from the related suiting
        /// record, defaulting to the normal key or cylinder type, before SetImageAndFlag finishes
        /// the cell.
        /// </summary>
        public static MyCellInfo New_CellInfo(MyTblMain tbl, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, bool isSideB, string disp)
        {
            MyRecMain_LockSys lr = ((IMyRecMain_KeyOrCylOrSuiting)rec).GetForeignRec_LockSys();

            bool has_mech, has_sideB;

            switch (tbl.p_TblID)
            {
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    MyKeyOrCylTypeInfo ti = ((IMyRecMain_KeyOrCyl)rec).GetTypeInfo();
                    has_mech = ti.m_HasMech;
                    has_sideB = ti.m_HasSideB;
                    break;

                default:
                    // Suiting tables have no type info, so they count as mechanical and
                    // single-sided.
                    has_mech = true;
                    has_sideB = false;
                    break;
            }

            MyStu stu;
            MyStuObj soi;

            if ((lr == null) || (!has_mech) || (isSideB && !has_sideB))
            {
                stu = null;
                soi = null;
            }
            else
            {
                stu = MyStu.New_ByRec(rec);
                soi = stu.NewObj_FromDisp(tbl.p_TblID, disp);
            }

            if (stu == null || soi == null)
            {
                Image img;

                switch (tbl.p_TblID)
                {
                    case TblID_Main.Cyl:
                        if (isSideB)
                        {
                            img = m_Img_CylEmpty_sideB;
                        }
                        else
                        {
                            img = m_Img_CylEmpty_sideA;
                        }
                        break;

                    case TblID_Main.CylSuiting:
                        // Cylinder suitings use the side A half image here, while SetImageAndFlag
                        // gives them the full empty image.
                        img = m_Img_CylEmpty_sideA;
                        break;

                    case TblID_Main.Key:
                    case TblID_Main.KeySuiting:
                        img = m_Img_KeyEmpty;
                        break;

                    default:
                        img = Resources.Warning2_16x16;
                        break;
                }

                return new MyCellInfo(string.Empty, CellInfoFlag.FixedPitch, img, new MyStuCellInfoParam(StuObjType.Empty, null, StuValidCode.Err_Empty));
            }

            MyCellInfo ci = new MyCellInfo(stu.Obj_ToString_Disp(soi), CellInfoFlag.FixedPitch, soi.m_Fix.m_img, new MyStuCellInfoParam(soi.m_Fix.m_Type, soi, stu.IsValid_Obj(soi)));

            RecFlag flag = RecFlag.None;

            if (tbl.p_IsKeyOrCylSuiting)
            {
                flag |= RecFlag.Suiting;
            }
            if (isSideB)
            {
                flag |= RecFlag.SideB;
            }
            else
            {
                flag |= RecFlag.SideA;
            }

            MyCont_Struct suiting;
            MyCont_Struct dummy;

            // Only the suiting half is needed, for the duplicate check in SetImageAndFlag.
            MyCont_Struct.FromStuObj(soi, out suiting, out dummy);

            MyRecMain_Suiting sr;

            switch (tbl.p_TblID)
            {
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    // The flag built above, side included, is passed to the record to obtain its
                    // suiting record.
                    sr = ((IMyRecMain_KeyOrCyl)rec).GetForeignRec_Suiting(flag);
                    break;
                
                case TblID_Main.CylSuiting:
                case TblID_Main.KeySuiting:
                    sr = (MyRecMain_Suiting)rec;
                    break;

                default:
                    sr = null;
                    break;
            }

            SuitingType suiting_type;

            if (sr == null)
            {
                if (MyTblMain.IsKeyOrKeySuiting(tbl.p_TblID))
                {
                    suiting_type = SuitingType.KeyNormal;
                }
                else
                {
                    suiting_type = SuitingType.CylNormal;
                }
            }
            else
            {
                suiting_type = sr.p_SuitingType;
            }

            // stu is not null here because the empty case has already returned; lr.p_ID supplies
            // the lock system id for the duplicate check.
            stu.SetImageAndFlag(tbl.p_TblID, flag, has_sideB, lr.p_ID, suiting_type, suiting, ci);

            return ci;
        }

        /// <summary>
        /// Decides the matrix sign where a key row meets a cylinder column. Missing suitings, E
        /// suitings and suitings of different lock systems are settled first. Cells come from the
        /// key and cylinder records when given, else from the suitings. When both cells are valid,
        /// the key's object type is matched against the cylinder's to return X with or without the
        /// Set flag, Unknown, or null; combinations not handled end as Error.
        /// </summary>
        public static MxCrossInfo GetCrossInfo(RecFlag FlagCyl, MyRecMain_Cyl Cyl, MyRecMain_Key Key, MyRecMain_Suiting CylSuiting, MyRecMain_Suiting KeySuiting)
        {
            MyStu stu;

            if (CylSuiting == null)
            {
                if (KeySuiting == null)
                {
                    return MxCrossInfo.Get(MxCrossSign.NoSuiting);
                }

                if (KeySuiting.p_IsE)
                {
                    return MxCrossInfo.Get(MxCrossSign.Error);
                }

                // With only a key suiting present, its structure supplies the element settings
                // read below.
                stu = New_ByRec(KeySuiting);
            }
            else
            {
                if (CylSuiting.p_IsE)
                {
                    return MxCrossInfo.Get(MxCrossSign.Error);
                }

                stu = New_ByRec(CylSuiting);

                // A key suiting from another lock system cannot be matched with this cylinder
                // suiting and gives Error.
                if (KeySuiting != null && KeySuiting.p_LockSysID != CylSuiting.p_LockSysID)
                {
                    return MxCrossInfo.Get(MxCrossSign.Error);
                }
            }

            MyCellInfo ci_key;

            if (KeySuiting == null)
            {
                ci_key = null;
            }
            else if (Key == null)
            {
                ci_key = KeySuiting.GetCellInfo_Stu(RecFlag.Suiting);
            }
            else
            {
                ci_key = Key.GetCellInfo_Stu(RecFlag.SideA);
            }

            MyCellInfo ci_cyl;

            if (CylSuiting == null)
            {
                ci_cyl = null;
            }
            else if (Cyl == null)
            {
                ci_cyl = CylSuiting.GetCellInfo_Stu(RecFlag.Suiting);
            }
            else
            {
                ci_cyl = Cyl.GetCellInfo_Stu(FlagCyl);
            }

            // With one side missing, the result is NoSuiting if the other cell is valid, and Error
            // otherwise.
            if (ci_key == null)
            {
                if (ci_cyl == null || ci_cyl.ParamAs<MyStuCellInfoParam>().m_ValidCode != StuValidCode.OK)
                {
                    return MxCrossInfo.Get(MxCrossSign.Error);
                }

                return MxCrossInfo.Get(MxCrossSign.NoSuiting);
            }

            if (ci_cyl == null)
            {
                if (ci_key.ParamAs<MyStuCellInfoParam>().m_ValidCode != StuValidCode.OK)
                {
                    return MxCrossInfo.Get(MxCrossSign.Error);
                }

                return MxCrossInfo.Get(MxCrossSign.NoSuiting);
            }

            MyStuCellInfoParam key_param = ci_key.ParamAs<MyStuCellInfoParam>();
            MyStuCellInfoParam cyl_param = ci_cyl.ParamAs<MyStuCellInfoParam>();

            if (key_param.m_Obj == null || cyl_param.m_Obj == null)
            {
                return MxCrossInfo.Get(MxCrossSign.Error);
            }

            if (key_param.m_ValidCode == StuValidCode.OK && cyl_param.m_ValidCode == StuValidCode.OK)
            {
                MyStuObj key_obj = key_param.m_Obj;
                MyStuObj cyl_obj = cyl_param.m_Obj;
                StuObjType cyl_type = cyl_obj.m_Fix.m_Type;

                switch (key_obj.m_Fix.m_Type)
                {
                    case StuObjType.Key_Stu_GHS:
                        // A GHS key always yields a set cross.
                        return MxCrossInfo.Get(MxCrossSign.X, MxCrossFlag.Set);

                    case StuObjType.Key_Stu_YN:
                    case StuObjType.Key_Stu_YN_HG:
                        // For a YN_HG key, a YN cylinder passes without an HG comparison, an
                        // ES_GHS cylinder gives plain X, and cylinders carrying HG must have the
                        // same HG value. Example: key HG 2 against cylinder HG 3 gives plain X.
                        if (key_obj.m_Fix.m_Type == StuObjType.Key_Stu_YN_HG)
                        {
                            switch (cyl_type)
                            {
                                case StuObjType.Cyl_Stu_YN:
                                    break;

                                case StuObjType.Cyl_Stu_ES_GHS:
                                    return MxCrossInfo.Get(MxCrossSign.X);

                                case StuObjType.Cyl_Stu_YN_HG:
                                case StuObjType.Cyl_Stu_ES_G:
                                case StuObjType.Cyl_Stu_ES_HG:
                                    if (key_obj.GetValue_Long(StuElemType.Elem_HG) != cyl_obj.GetValue_Long(StuElemType.Elem_HG))
                                    {
                                        return MxCrossInfo.Get(MxCrossSign.X);
                                    }
                                    break;

                                default:
                                    return MxCrossInfo.Get(MxCrossSign.Error);
                            }
                        }

                        // Without the cylinder record only the suiting is known, so the result is
                        // Unknown with Set.
                        if (Cyl == null)
                        {
                            return MxCrossInfo.Get(MxCrossSign.Unknown, MxCrossFlag.Set);
                        }

                        // The final decision is left to MyStu_YN.IsCrossSet_YN_Index, given the
                        // key's YNK value and the cylinder's YNK index.
                        return MxCrossInfo.Get(MxCrossSign.X, MyStu_YN.IsCrossSet_YN_Index(key_obj.GetValue_Long(StuElemType.Elem_YNK_or_ES), cyl_obj.GetValue_Long(StuElemType.Elem_YNK_Index)) ? MxCrossFlag.Set : MxCrossFlag.None);

                    case StuObjType.Key_Stu_Free:
                        switch (cyl_type)
                        {
                            case StuObjType.Cyl_Stu_YN:
                            case StuObjType.Cyl_Stu_YN_HG:
                                if (cyl_type == StuObjType.Cyl_Stu_YN_HG)
                                {
                                    // Against HG cylinders, a key HG of -1 always mismatches, 0
                                    // passes any cylinder value, and any other value must equal
                                    // the cylinder's. Example: key 0 against cylinder 4 passes;
                                    // key 4 against cylinder 5 gives X.
                                    long hg = key_obj.GetValue_Long(StuElemType.Elem_HG);

                                    if (hg == -1 || (hg != 0 && hg != cyl_obj.GetValue_Long(StuElemType.Elem_HG)))
                                    {
                                        return MxCrossInfo.Get(MxCrossSign.X);
                                    }
                                }

                                // Position -1 gives plain X and 0 a set cross; any other position
                                // returns null, which makes VirtualAndProtectedCrossInfo report
                                // isVirtual as false.
                                long pos = key_obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);

                                if (pos == -1)
                                {
                                    return MxCrossInfo.Get(MxCrossSign.X);
                                }

                                if (pos == 0)
                                {
                                    return MxCrossInfo.Get(MxCrossSign.X, MxCrossFlag.Set);
                                }

                                return null;

                            case StuObjType.Cyl_Stu_ES_G:
                            case StuObjType.Cyl_Stu_ES_HG:
                            case StuObjType.Cyl_Stu_ES_GHS:
                                // HG and G are compared only when the structure enables them.
                                // Against ES_GHS cylinders the key HG must be -1 or 0; against the
                                // others 0 passes any value and other values must equal the
                                // cylinder's. G works the other way round: ES_G cylinders compare
                                // it with 0 passing any value, while the others need -1 or 0.
                                if (stu.GetVal_Bool(StuElemType.Has_HG))
                                {
                                    long hg = key_obj.GetValue_Long(StuElemType.Elem_HG);

                                    if (cyl_type == StuObjType.Cyl_Stu_ES_GHS)
                                    {
                                        if (hg != -1 && hg != 0)
                                        {
                                            return MxCrossInfo.Get(MxCrossSign.X);
                                        }
                                    }
                                    else if (hg != 0 && hg != cyl_obj.GetValue_Long(StuElemType.Elem_HG))
                                    {
                                        return MxCrossInfo.Get(MxCrossSign.X);
                                    }
                                }

                                if (stu.GetVal_Bool(StuElemType.Has_G))
                                {
                                    long g = key_obj.GetValue_Long(StuElemType.Elem_G);

                                    if (cyl_type == StuObjType.Cyl_Stu_ES_G)
                                    {
                                        if (g != 0 && g != cyl_obj.GetValue_Long(StuElemType.Elem_G))
                                        {
                                            return MxCrossInfo.Get(MxCrossSign.X);
                                        }
                                    }
                                    else if (g != -1 && g != 0)
                                    {
                                        return MxCrossInfo.Get(MxCrossSign.X);
                                    }
                                }

                                // Without the key record the result is Unknown with Set, before
                                // the ES comparison.
                                if (Key == null)
                                {
                                    return MxCrossInfo.Get(MxCrossSign.Unknown, MxCrossFlag.Set);
                                }

                                // ES 0, or an ES equal to the cylinder's, gives a set cross and
                                // any other value plain X. A structure with no ES setting falls
                                // through to Error.
                                if (stu.GetVal_Bool(StuElemType.HasAny_ES))
                                {
                                    long es = key_obj.GetValue_Long(StuElemType.Elem_YNK_or_ES);

                                    return MxCrossInfo.Get(MxCrossSign.X, (es == 0 || es == cyl_obj.GetValue_Long(StuElemType.Elem_YNK_or_ES)) ? MxCrossFlag.Set : MxCrossFlag.None);
                                }

                                break;
                        }

                        break;
                }
            }

            return MxCrossInfo.Get(MxCrossSign.Error);
        }

        /// <summary>
        /// Classifies a key/cylinder suiting pair given in either order. isVirtual is true whenever
        /// GetCrossInfo returns a sign for the two suitings alone; here null arises only for
        /// Key_Stu_Free against YN cylinders with a position other than -1 and 0. isProtected is
        /// asked of DbM for the key suiting, and only for pairs that are not virtual. Two suitings
        /// of the same kind set both flags after a debug message.
        /// </summary>
        public static void VirtualAndProtectedCrossInfo(MyRecMain_Suiting suiting1, MyRecMain_Suiting suiting2, out bool isVirtual, out bool isProtected)
        {
            if (suiting1.p_IsKeySuiting && suiting2.p_IsCylSuiting)
            {
                isVirtual = GetCrossInfo(RecFlag.None, null, null, suiting2, suiting1) != null;
                isProtected = !isVirtual && DbM.IsProtected_Rec(suiting1);
                return;
            }

            if (suiting1.p_IsCylSuiting && suiting2.p_IsKeySuiting)
            {
                isVirtual = GetCrossInfo(RecFlag.None, null, null, suiting1, suiting2) != null;
                isProtected = !isVirtual && DbM.IsProtected_Rec(suiting2);
                return;
            }

            MyEnvironment.ShowDebugMsgBox();
            isVirtual = true;
            isProtected = true;
        }

        /// <summary>
        /// Parses the text with the record's structure and formats it again, so grouping and
        /// leading zeros come out as Obj_ToString_Disp writes them; text that parses to nothing
        /// becomes empty.
        /// </summary>
        public static string Obj_Disp2Disp(TblID_Main TblID, string Disp, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            MyStu stu = New_ByRec(Rec);
            MyStuObj obj = stu.NewObj_FromDisp(TblID, Disp);

            if (obj == null)
            {
                return string.Empty;
            }

            return stu.Obj_ToString_Disp(obj);
        }

        /// <summary>
        /// Base finalization only repopulates the descriptor tables and reports success.
        /// </summary>
        protected virtual bool _Init_Finalize()
        {
            _Populate_Info();
            return true;
        }

        /// <summary>
        /// Rebuilds m_Dict_Info from scratch with one sorted dictionary per table in
        /// m_TblID_KS_CS_K_C, then lets the subclass fill it. On internal workstations each table
        /// must end with the Pos descriptor or an exception is thrown, because NewObj_FromDisp
        /// returns Pos's result unconditionally and so must reach it last.
        /// </summary>
        public void _Populate_Info()
        {
            if (m_Dict_Info != null)
            {
                m_Dict_Info.Clear();
                m_Dict_Info = null;
            }

            m_Dict_Info = new MyDictionary<TblID_Main, MySortedDictionary<StuObjType, MyStuObjFix>>();

            foreach (TblID_Main tbl_id in m_TblID_KS_CS_K_C)
            {
                m_Dict_Info.Add(tbl_id, new MySortedDictionary<StuObjType, MyStuObjFix>());
            }

            Populate_Info();

            if (MyEnvironment.p_IsWorkstation_Intern)
            {
                foreach (KeyValuePair<TblID_Main, MySortedDictionary<StuObjType, MyStuObjFix>> kv in m_Dict_Info)
                {
                    if (kv.Value.p_List.Last().m_Type != StuObjType.Pos)
                    {
                        throw new Exception();
                    }
                }
            }
        }

        private void _Init_Default()
        {
            // Init_Default runs before population so the settings it chooses are visible to
            // Populate_Info and to the GetVal_Bool filters built on them.
            if (!m_Init_Done)
            {
                Init_Default();
                _Populate_Info();
                m_Init_Done = true;
            }
        }

        /// <summary>
        /// Hook for subclasses to set default settings; the base does nothing.
        /// </summary>
        public virtual void Init_Default()
        {
        }

        /// <summary>
        /// Registers one descriptor under each table in ta. The four order arrays are copied, and
        /// only the display orders are re-sorted with Comparer_DispOrder, since NewObj_FromDB reads
        /// stored fields by their position in the DB orders. Images are resolved here from their
        /// ids, and each table gets its own MyStuObjFix over the same lists.
        /// </summary>
        protected void _AddObjInfo(StuObjType ObjType, ImgID imgID, ImgID imgID_sideA, ImgID imgID_sideB, StuElemType HasObj, StuInfoFlag Flag, MyDictionary<StuElemType, StuElemType> Dict_Parse, StuElemType[] Order_Suiting_Disp, StuElemType[] Order_Suiting_DB, StuElemType[] Order_KeyCyl_Disp, StuElemType[] Order_KeyCyl_DB, params TblID_Main[] ta)
        {
            MyList<StuElemType> list_suiting_disp = new MyList<StuElemType>(Order_Suiting_Disp);
            MyList<StuElemType> list_suiting_db = new MyList<StuElemType>(Order_Suiting_DB);
            MyList<StuElemType> list_keycyl_disp = new MyList<StuElemType>(Order_KeyCyl_Disp);
            MyList<StuElemType> list_keycyl_db = new MyList<StuElemType>(Order_KeyCyl_DB);

            if (Comparer_DispOrder != null)
            {
                list_suiting_disp.SortExt(Comparer_DispOrder);
                list_keycyl_disp.SortExt(Comparer_DispOrder);
            }

            foreach (TblID_Main tbl_id in ta)
            {
                m_Dict_Info[tbl_id].Add(ObjType, new MyStuObjFix(tbl_id, ObjType, MyImageResource.GetImage(imgID), MyImageResource.GetImage(imgID_sideA), MyImageResource.GetImage(imgID_sideB), HasObj, Flag, Dict_Parse, list_suiting_disp, list_suiting_db, list_keycyl_disp, list_keycyl_db));
            }
        }

        /// <summary>
        /// Checks free text for electronic or position objects. Blank text is Err_Empty; otherwise
        /// the length must lie within the location's limits for the planning type, and only then is
        /// the character set checked. KeyLink accepts only Elec here, while conventional accepts
        /// Pos and Elec with a maximum that depends on key versus cylinder. Example: with limits 1
        /// and 6, "1234567" gives Err_Len. Other combinations give Err_Unknown after a debug
        /// message.
        /// </summary>
        public StuValidCode IsValid_Text(StuObjType ObjType, bool isKey, string Text)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                return StuValidCode.Err_Empty;
            }

            int len = Text.Length;

            switch (PlanningType)
            {
                case StuPlanningType.KeyLink:
                case StuPlanningType.KeyLink_CUPS:
                    if (ObjType == StuObjType.Elec)
                    {
                        if (len < Location.Len_KeyLink_Elec_Min || len > Location.Len_KeyLink_Elec_Max)
                        {
                            return StuValidCode.Err_Len;
                        }

                        if (!IsCharSetValid(Text))
                        {
                            return StuValidCode.Err_CharSet;
                        }

                        return StuValidCode.OK;
                    }
                    break;

                case StuPlanningType.Conventional:
                case StuPlanningType.Conventional_E:
                    switch (ObjType)
                    {
                        case StuObjType.Pos:
                        case StuObjType.Elec:
                            if (len < Location.Len_Conventional_Min || len > Location.Len_Conventional_Max(isKey))
                            {
                                return StuValidCode.Err_Len;
                            }

                            if (!IsCharSetValid(Text))
                            {
                                return StuValidCode.Err_CharSet;
                            }

                            return StuValidCode.OK;
                    }
                    break;
            }

            MyEnvironment.ShowDebugMsgBox();
            return StuValidCode.Err_Unknown;
        }

        public virtual bool SetVal_Bool(StuElemType ElemType, bool Val)
        {
            // Base setters accept no element type: they show a debug message and return false,
            // leaving subclasses to handle their own.
            MyEnvironment.ShowDebugMsgBox(string.Format("SetVal_Bool(): {0} ElemType not handled", ElemType.ToString()));
            return false;
        }

        public virtual bool SetVal_Long(StuElemType ElemType, long Val)
        {
            MyEnvironment.ShowDebugMsgBox(string.Format("SetVal_Long(): {0} ElemType not handled", ElemType.ToString()));
            return false;
        }

        public virtual bool SetVal_Pattern(StuElemType ElemType, StuPatternType Val)
        {
            MyEnvironment.ShowDebugMsgBox(string.Format("SetVal_Pattern(): {0} ElemType not handled", ElemType.ToString()));
            return false;
        }

        /// <summary>
        /// Returns the element for an object type, creating and caching it on first use. Creation
        /// needs the element type in m_Dict_HasElem, in m_Dict_Len and in the descriptor's parse
        /// map; otherwise the result is false with Elem null. For Key_Stu_Free the YNK/ES element's
        /// pattern is reset on every call from HasAny_ES, which changes the shared cached object.
        /// </summary>
        public bool TryGet_Elem(MyStuObjFix ObjFix, StuElemType ElemType, out MyStuElem Elem)
        {
            MyDictionary<StuElemType, MyStuElem> dict;

            if (!m_Dict_ElemInfo.TryGetValue(ObjFix.m_Type, out dict))
            {
                dict = new MyDictionary<StuElemType, MyStuElem>();
                m_Dict_ElemInfo.Add(ObjFix.m_Type, dict);
            }

            if (!dict.TryGetValue(ElemType, out Elem))
            {
                StuElemType pattern, len, has;

                if (!m_Dict_HasElem.TryGetValue(ElemType, out has) || !m_Dict_Len.TryGetValue(ElemType, out len) || !ObjFix.m_Dict_Parse.TryGetValue(ElemType, out pattern))
                {
                    return false;
                }

                Elem = new MyStuElem(ElemType, pattern, len, has);
                dict.Add(ElemType, Elem);
            }

            if (ObjFix.m_Type == StuObjType.Key_Stu_Free && ElemType == StuElemType.Elem_YNK_or_ES)
            {
                if (GetVal_Bool(StuElemType.HasAny_ES))
                {
                    Elem.m_Pattern = StuElemType.Pattern_ES;
                }
                else
                {
                    Elem.m_Pattern = StuElemType.Pattern_X;
                }
            }

            return true;
        }

        public bool HasElem(StuElemType ElemType)
        {
            StuElemType has;

            // True only when the element type has a presence setting and that setting is on.
            return m_Dict_HasElem.TryGetValue(ElemType, out has) && GetVal_Bool(has);
        }

        /// <summary>
        /// Active elements in the descriptor's display order for its own table; elements that
        /// cannot be built, or whose presence setting is off, are skipped. Formatting and parsing
        /// both use this list, so they stay in step.
        /// </summary>
        public MyList<MyStuElem> GetList_ElemDisp_Active(MyStuObjFix ObjFix)
        {
            MyList<MyStuElem> list = new MyList<MyStuElem>();

            foreach (StuElemType elem_type in ObjFix.GetList_Disp(ObjFix.m_TblID))
            {
                MyStuElem elem;

                if (TryGet_Elem(ObjFix, elem_type, out elem) && GetVal_Bool(elem.m_Has))
                {
                    list.Add(elem);
                }
            }

            return list;
        }

        public bool IsElemActive(MyStuObjFix ObjFix, StuElemType ElemType)
        {
            MyStuElem elem;

            return TryGet_Elem(ObjFix, ElemType, out elem) && GetVal_Bool(elem.m_Has);
        }

        public virtual string ToString_Elem_Disp(MyStuObj Obj, MyStuElem Elem)
        {
            // The base renders only the Pos pattern, by returning the stored string; other
            // patterns show "?" unless a subclass overrides this.
            if (GetVal_Pattern(Elem.m_Pattern) == StuPatternType.Pos)
            {
                return Obj.GetValue_Str(Elem.m_Type);
            }

            return Char_Unknown_AsStr;
        }

        /// <summary>
        /// Joins the active elements in display order, with the separator between them when the
        /// descriptor groups. Example: elements "12" and "345" give "12 345" with grouping and
        /// "12345" without; null gives an empty string.
        /// </summary>
        public string Obj_ToString_Disp(MyStuObj Obj)
        {
            if (Obj == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            foreach (MyStuElem elem in GetList_ElemDisp_Active(Obj.m_Fix))
            {
                string s = ToString_Elem_Disp(Obj, elem);

                if (Obj.m_Fix.HasGrpChar && sb.Length > 0)
                {
                    sb.Append(Char_Grouping);
                }

                sb.Append(s);
            }

            return sb.ToString();
        }

        public virtual string Obj_ToString_Disp_Pattern(TblID_Main TblID, StuObjType ObjType)
        {
            // The base has no pattern text for any object type and returns "?".
            return Char_Unknown_AsStr;
        }

        protected virtual string ToString_Elem_DB(MyStuObj Obj, StuElemType ElemType)
        {
            // The object type is written as a single character whose code is the enum's integer
            // value, which NewObj_FromDB reads back from the first character. Pos elements are
            // written as their string, and any other element throws unless a subclass handles it.
            switch (ElemType)
            {
                case StuElemType.Elem_ObjType:
                    return ((char)(int)Obj.m_Fix.m_Type).ToString();

                case StuElemType.Elem_Pos:
                    return Obj.GetValue_Str(ElemType);

                default:
                    throw new Exception();
            }
        }

        public virtual bool Try_ParseElem_FromDB(MyStuObj Obj, StuElemType ElemType, string s)
        {
            // The base stores Pos values without checks and throws for any other element.
            if (ElemType == StuElemType.Elem_Pos)
            {
                Obj.SetValue(ElemType, s);
                return true;
            }

            throw new Exception();
        }

        public virtual StuValidCode Try_ParseElem_FromDisp(MyStuObj Obj, MyStuElem Elem, string s)
        {
            // Same rule for display text: only Pos is stored, without checks, and anything else
            // throws.
            if (GetVal_Pattern(Elem.m_Pattern) == StuPatternType.Pos)
            {
                Obj.SetValue(Elem.m_Type, s);
                return StuValidCode.OK;
            }

            throw new Exception();
        }

        /// <summary>
        /// Rebuilds an object from its stored parts. The suiting part starts with the type
        /// character, and its '\0'-separated field count must match the descriptor's suiting DB
        /// list; field 0 holds that character, so parsing starts at 1. Example: a three-entry list
        /// needs three fields and parses fields 1 and 2. Key and cylinder tables read a second part
        /// the same way, repeating the type character, unless the descriptor has no such fields.
        /// Any mismatch returns Empty with Obj null; without a suiting part, a non-empty electronic
        /// description gives Elec.
        /// </summary>
        public StuObjType NewObj_FromDB(TblID_Main TblID, string DB_Suiting, string DB_KeyCyl, string ElecDesc, out MyStuObj Obj)
        {
            Obj = null;

            if (DB_Suiting.Length > 0)
            {
                MyStuObjFix fix;
                StuObjType obj_type;

                if (!MyTools.TryConvert2Enum((int)DB_Suiting[0], out obj_type) || !m_Dict_Info[TblID].TryGetValue(obj_type, out fix))
                {
                    return StuObjType.Empty;
                }

                string[] ta_suiting = DB_Suiting.Split(Char_DB_Del);

                if (ta_suiting.Length != fix.m_List_Suiting_DB.Count)
                {
                    return StuObjType.Empty;
                }

                MyStuObj o = fix.NewObj();

                for (int i = 1; i < fix.m_List_Suiting_DB.Count; i++)
                {
                    if (!Try_ParseElem_FromDB(o, fix.m_List_Suiting_DB[i], ta_suiting[i]))
                    {
                        return StuObjType.Empty;
                    }
                }

                switch (TblID)
                {
                    case TblID_Main.CylSuiting:
                    case TblID_Main.KeySuiting:
                        Obj = o;
                        return Obj.m_Fix.m_Type;

                    case TblID_Main.Cyl:
                    case TblID_Main.Key:
                        if (fix.m_List_KeyCyl_DB.Count == 0)
                        {
                            Obj = o;
                            return Obj.m_Fix.m_Type;
                        }

                        StuObjType obj_type_keycyl;

                        if (DB_KeyCyl.Length <= 0 || !MyTools.TryConvert2Enum((int)DB_KeyCyl[0], out obj_type_keycyl) || obj_type_keycyl != obj_type)
                        {
                            return StuObjType.Empty;
                        }

                        string[] ta_keycyl = DB_KeyCyl.Split(Char_DB_Del);

                        if (ta_keycyl.Length != fix.m_List_KeyCyl_DB.Count)
                        {
                            return StuObjType.Empty;
                        }

                        for (int i = 1; i < fix.m_List_KeyCyl_DB.Count; i++)
                        {
                            if (!Try_ParseElem_FromDB(o, fix.m_List_KeyCyl_DB[i], ta_keycyl[i]))
                            {
                                return StuObjType.Empty;
                            }
                        }

                        Obj = o;
                        return Obj.m_Fix.m_Type;

                    default:
                        throw new Exception();
                }
            }

            if (ElecDesc.Length > 0)
            {
                return StuObjType.Elec;
            }

            return StuObjType.Empty;
        }

        /// <summary>
        /// Parses display text against one descriptor. The text is trimmed and upper-cased, cut
        /// into one part per active element and normalized, then each part is parsed. The first
        /// element error is returned, otherwise the object's overall validity. Obj is created
        /// before parsing, so it is set even when parsing fails.
        /// </summary>
        public StuValidCode TryNewObj_FromDisp(MyStuObjFix ObjFix, string s, out MyStuObj Obj)
        {
            string text = s.Trim().ToUpper();

            Obj = ObjFix.NewObj();

            MyList<MyStuElem> elems = GetList_ElemDisp_Active(ObjFix);
            MyList<string> parts;

            if (ObjFix.HasGrpChar)
            {
                if (text.Length > 0)
                {
                    // With separators present the parts come from the separators, empty ones
                    // dropped; without them the text is sliced by each element's length. Example:
                    // lengths 2 and 3 turn "12345" into "12" and "345", and "1234" into "12" and
                    // "34" before stopping.
                    if (text.Contains(Char_Grouping))
                    {
                        parts = new MyList<string>(text.Split(Char_Grouping_AsArray, StringSplitOptions.RemoveEmptyEntries));
                    }
                    else
                    {
                        parts = new MyList<string>();

                        int pos = 0;

                        foreach (MyStuElem elem in elems)
                        {
                            int len = (int)GetVal_Long(elem.m_Len);

                            if (pos + len <= text.Length)
                            {
                                parts.Add(text.Substring(pos, len));
                                pos += len;
                            }
                            else
                            {
                                if (pos < text.Length)
                                {
                                    parts.Add(text.Substring(pos));
                                }

                                break;
                            }
                        }
                    }

                    // When exactly one part is missing and the last element has the dash pattern,
                    // a "-" is supplied for it. Example: three elements ending in a dash element
                    // and input "12 345" give "12", "345" and "-".
                    if (parts.Count > 0 && elems.Count > 0 && parts.Count == elems.Count - 1 && parts[parts.Count - 1] != Str_Dash && elems[elems.Count - 1].m_Pattern == StuElemType.Pattern_Dash)
                    {
                        parts.Add(Str_Dash);
                    }

                    for (int i = 0; i < parts.Count; i++)
                    {
                        // Leading zeros are dropped unless the rest is all X: "012" becomes "12"
                        // and "0XX" stays. An all-zero part such as "000" or "0" also stays,
                        // because All is true for the empty trimmed string, so the "0" fallback
                        // applies only to parts that were already empty.
                        string trimmed = parts[i].TrimStart('0');

                        if (trimmed.Length != parts[i].Length && !trimmed.All(c => c == 'X'))
                        {
                            parts[i] = trimmed;
                        }

                        if (parts[i].Length == 0)
                        {
                            parts[i] = "0";
                        }
                    }
                }
                else
                {
                    parts = new MyList<string>();
                }
            }
            else
            {
                parts = new MyList<string>(text);
            }

            // A part count that differs from the active element count fails before any element is
            // parsed.
            if (parts.Count != elems.Count)
            {
                return StuValidCode.Err_Parse_Group_Cnt;
            }

            for (int i = 0; i < elems.Count; i++)
            {
                StuValidCode vc = Try_ParseElem_FromDisp(Obj, elems[i], parts[i]);

                if (vc != StuValidCode.OK)
                {
                    return vc;
                }
            }

            return IsValid_Obj(Obj);
        }

        /// <summary>
        /// Parses display text for a table by trying, in list order, the descriptors whose presence
        /// setting is on. A descriptor wins if it parses OK or fails only on range, character set
        /// or permutation, so the object is still returned and its cell can report that error;
        /// other errors move on to the next descriptor. Pos returns its object whatever the result.
        /// Null or blank text returns null, as does a table where no descriptor wins.
        /// </summary>
        public MyStuObj NewObj_FromDisp(TblID_Main TblID, string Disp)
        {
            if (Disp == null)
            {
                return null;
            }

            string s = Disp.Trim().ToUpper();

            if (s.Length <= 0)
            {
                return null;
            }

            foreach (MyStuObjFix fix in m_Dict_Info[TblID].p_List.Where(x => GetVal_Bool(x.m_HasObj)))
            {
                MyStuObj obj;
                StuValidCode vc = TryNewObj_FromDisp(fix, s, out obj);

                if (fix.m_Type == StuObjType.Pos)
                {
                    return obj;
                }

                switch (vc)
                {
                    case StuValidCode.OK:
                    case StuValidCode.Err_OutOfRange_Value:
                    case StuValidCode.Err_CharSet:
                    case StuValidCode.Err_NotPermutable:
                        return obj;
                }
            }

            return null;
        }
    }
}
