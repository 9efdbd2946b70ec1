/*
 * Builds the settings object for systems grouped as Grp_NoStruct, whose objects carry only a
 * position value. New runs the private constructor and then _Populate_Info, so an instance is
 * ready only after both steps. ToString_DB writes the system type, planning type and location ID
 * in the order of m_List_DB. Populate_Info registers two position-only object kinds, one for the
 * key table and one for the cylinder table. The GetVal_ overrides answer from fixed values keyed
 * by StuElemType alone, not from stored data.
 */
using CommonClasses;
using System;
using System.Linq;
using System.Text;
using static KeyMagic.Sources.DataBase.MyTblMain;

namespace KeyMagic.Sources
{
    public class MyStu_NoStruct : MyStu
    {
        /// <summary>
        /// Private, so callers must use New, which also populates the object info.
        /// </summary>
        private MyStu_NoStruct(SystemType sysType, StuPlanningType planningType, MyLocation Loc)
        {
            Type_Sys = sysType;
            PlanningType = planningType;
            Location = Loc;
        }
        public static MyStu_NoStruct New(SystemType sysType, StuPlanningType planningType, MyLocation Loc)
        {
            var Me = new MyStu_NoStruct(sysType, planningType, Loc);
            // Population runs only after the three fields above are assigned.
            Me._Populate_Info();
            return Me;
        }

        public override StuElemType p_TypeGrp => StuElemType.Grp_NoStruct;

        public override string ToString_KWD()
        {
            var Text = new StringBuilder();
            // A failed keyword format yields null rather than a partial string.
            if (!_Format_KWD_PlanningType(Text))
                return null;
            return Text.ToString();
        }

        public override string ToString_DB(StuSaveMode Mode)
        {
            var Text = new StringBuilder();
            // Values are joined with '\0' in list order, e.g. SysType 1, PlanningType 2, location
            // ID 7 gives "1\02\07".
            for (int i=0; i<m_List_DB.Count; i++)
            {
                object FieldVal;
                var ElemType = m_List_DB[i];
                switch (ElemType)
                {
                case StuElemType.SysType: FieldVal = (int)Type_Sys; break;
                case StuElemType.PlanningType: FieldVal = (int)PlanningType; break;
                case StuElemType.Location: FieldVal = (int)Location.m_ID; break;
                // Element types with no case here show a debug message and are left out of the
                // output.
                default: MyEnvironment.ShowDebugMsgBox(); continue;
                }
                if (i > 0)
                    Text.Append('\0');
                Text.Append(FieldVal);
            }
            return Text.ToString();
        }

        public override StuValidCode IsValid_Obj(MyStuObj Obj)
        {
            // Only Pos objects are checked; the key-or-suiting flag comes from the object's table
            // ID and the text from its Elem_Pos value.
            if (Obj.m_Fix.m_Type == StuObjType.Pos)
                return IsValid_Text(Obj.m_Fix.m_Type, IsKeyOrKeySuiting(Obj.m_Fix.m_TblID), Obj.GetValue_Str(StuElemType.Elem_Pos));

            // Any other object type shows a debug message and reports Err_Unknown.
            MyEnvironment.ShowDebugMsgBox();
            return StuValidCode.Err_Unknown;
        }

        public override void Populate_Info()
        {
            // Both kinds use the same position-only element layout; the key passes one image three
            // times.
            _AddObjInfo(StuObjType.Pos,     // For Mechanical Key
                m_ImgID_KeyMech, m_ImgID_KeyMech, m_ImgID_KeyMech,
                StuElemType.Has_Pos, 0,
                new MyDictionary<StuElemType, StuElemType>() { { StuElemType.Elem_Pos, StuElemType.Pattern_Pos } },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[] { },
                m_TblID_KS_K
            );

            // The cylinder differs only in its separate side A and side B images and the cylinder
            // table ID.
            _AddObjInfo(StuObjType.Pos,     // For Mechanical Cylider
                m_ImgID_CylMech, m_ImgID_CylMech_sideA, m_ImgID_CylMech_sideB,
                StuElemType.Has_Pos, 0,
                new MyDictionary<StuElemType, StuElemType>() { { StuElemType.Elem_Pos, StuElemType.Pattern_Pos } },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[] { },
                m_TblID_CS_C
            );
        }

        public override Int64 GetVal_Long(StuElemType ElemType)
        {
            // The element must carry the Type_Long bit, or an exception is thrown.
            if ((ElemType & StuElemType.Type_Long) != StuElemType.Type_Long)
                throw new Exception();
            switch (ElemType & StuElemType.Class_Mask)
            {
            case StuElemType.Class_Fix:
                switch (ElemType)
                {
                // The fixed position length is 20; any other long shows a debug message and
                // returns 0.
                case StuElemType.Len_Pos: return 20;
                }
                break;
            }
            MyEnvironment.ShowDebugMsgBox();
            return 0;
        }

        public override StuPatternType GetVal_Pattern(StuElemType ElemType)
        {
            // Based on StuElemType value only
            if ((ElemType & StuElemType.Type_Enum_Pattern) != StuElemType.Type_Enum_Pattern)
                throw new Exception();
            // Only the fixed Pattern_Pos has a pattern; every other element throws.
            switch (ElemType & StuElemType.Class_Mask)
            {
            case StuElemType.Class_DB: throw new Exception();
            case StuElemType.Class_Fix:
                switch (ElemType)
                {
                case StuElemType.Pattern_Pos: return StuPatternType.Pos;
                default: throw new Exception();
                }
            default: throw new Exception();
            case StuElemType.Class_Calc: throw new Exception();
            }
        }

        public override bool GetVal_Bool(StuElemType ElemType)
        {
            // Based on StuElemType value only
            if ((ElemType & StuElemType.Type_Bool) != StuElemType.Type_Bool)
                throw new Exception();
            switch (ElemType & StuElemType.Class_Mask)
            {
            // DB-class booleans are not expected here and read as false after a debug message.
            case StuElemType.Class_DB:
                MyEnvironment.ShowDebugMsgBox();
                return false;
            case StuElemType.Class_Fix:
                switch (ElemType)
                {
                // Has_Pos is the only fixed flag set; other fixed flags read false.
                case StuElemType.Has_Pos: return true;
                default: return false;
                }
            default: throw new Exception();
            }
        }

        /// <summary>
        /// Shared field order for ToString_DB; changing it changes the saved layout.
        /// </summary>
        static private MyList<StuElemType> m_List_DB = new MyList<StuElemType>
        {
            StuElemType.SysType, StuElemType.PlanningType, StuElemType.Location,
        };
    }
}
