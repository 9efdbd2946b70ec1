/*
 * Builds and describes the field metadata of the main database. The static factory New parses a
 * FldID_Main name, picks storage flags, type class, column size and default value, and then sets
 * per-field flags from the name and from static ID sets. The resulting instances serve display
 * text lookup, input validation, sort setup, read-only decisions for masks and the creation of
 * list, grid and matrix items. Text lookup runs from GetText through template texts for
 * user-defined fields to GetText_Default and finally the raw enum name. Validation has two paths:
 * TryConvert and Read return a ValidateResult, while ConvertAndCheckValue fills a
 * MyValidationItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Printing;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// Field descriptor for the main database, built on the generic field base of MyDbMaster. Both
    /// constructors are private and New is the only caller inside the class, so every instance
    /// passes through New's flag setup. IComparable orders instances by field ID.
    /// </summary>
    public class MyFldMain : MyDbMaster<TblID_Main, FldID_Main>.MyFldB, IComparable<MyFldMain>
    {
        /// <summary>
        /// Hides the base table property with the concrete table type. The cast throws
        /// InvalidCastException if the base value is another table type, and it passes null through
        /// unchanged.
        /// </summary>
        public MyTblMain p_Tbl { get { return (MyTblMain)base.p_Tbl; } }

        /// <summary>
        /// Compares the underlying enum values of the field IDs, so sorting follows FldID_Main and
        /// not the display text. Other must not be null, or reading its p_FldID throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(MyFldMain Other) { return p_FldID.CompareTo(Other.p_FldID); }

        /// <summary>
        /// These are column dimensions passed to the constructor for string fields.
        /// ConvertAndCheckValue rejects strings whose length is equal to or above the dimension, so
        /// the longest accepted text is one character shorter: 19 allows 18 characters, 150 allows
        /// 149, 3000 allows 2999 and 16000 allows 15999. FormatErrMsg reports the same dimension
        /// minus one.
        /// </summary>
        static int m_Max_Str_Fld_CustomerMatNo = 19;
        static int m_Max_Str_Fld = 150;
        static int m_Max_Str_Fld_Note = 16000;
        static int m_Max_Str_Fld_Article = 3000;

        /// <summary>
        /// New sets this when the last name part starts with UserDef. GetText then looks for a
        /// template text for the field, and GetText_Default builds a numbered label from the last
        /// character of the name.
        /// </summary>
        public bool p_IsUserDef { get; set; }

        /// <summary>
        /// New assigns the name-derived flags, from p_IsCodeX to p_IsProtectType, after its main
        /// switch. The side flags and the fixed-mask flags come from the static ID sets, again in
        /// New.
        /// </summary>
        public bool p_IsCodeX { get; set; }
        public bool p_IsCon { get; set; }
        public bool p_IsImportDate { get; set; }
        public bool p_IsGuid { get; set; }
        public bool p_IsLastUser { get; set; }
        public bool p_IsLastUpd { get; set; }
        public bool p_IsProtectType { get; set; }
        public bool p_IsSortKey { get; set; }
        public bool p_IsSideA { get; set; }
        public bool p_IsSideB { get; set; }
        public bool p_IsFixInMainMask { get; set; }
        public bool p_ExcludeFromOverview { get; set; }
        public bool p_IsFixInConMask { get; set; }
        public bool p_IsFixInKeyLinkMask { get; set; }
        /// <summary>
        /// New gives the status fields ComboBox_Status and every other field TextBox.
        /// </summary>
        public FindCtrlType p_FindCtrlType { get; set; }
        /// <summary>
        /// When set, GetText uses this field instead of the current one to look up template texts
        /// for user-defined fields.
        /// </summary>
        public MyFldMain p_Fld_Frozen { get; set; } // is mapped to this field when overview:ContConsolidation

        public MyFldMain p_Fld_Jour { get; set; } // is mapped to this field in DlgJournal

        /// <summary>
        /// Backing field for Fld_PleaseSelect; it stays null until the first read.
        /// </summary>
        private static MyFldMain m_Fld_PleaseSelect = null;
        /// <summary>
        /// The field is fetched through Get on first read and kept in the static field, so later
        /// reads return the cached instance. If Get returns null, the next read repeats the lookup.
        /// </summary>
        public static MyFldMain Fld_PleaseSelect
        {
            get
            {
                if (m_Fld_PleaseSelect == null) { m_Fld_PleaseSelect = Get(FldID_Main.NoTbl_PleaseSelect); }
                return m_Fld_PleaseSelect;
            }
        }

        /// <summary>
        /// Maps each combined side field to its (A, B) pair. The static constructor fills it from
        /// m_Fld_SideAB; for example, Cyl_ElecDesc_VirtDisp maps to (Cyl_ElecDescA, Cyl_ElecDescB).
        /// </summary>
        public static MyDictionary<FldID_Main, Tuple<FldID_Main, FldID_Main>> m_Dict_SideAB = new MyDictionary<FldID_Main, Tuple<FldID_Main, FldID_Main>>();
        /// <summary>
        /// A pure set lookup on the field ID against m_Hash_NeverCutInPrintMatrix.
        /// </summary>
        public bool NeverCutInPrintMatrix { get { return m_Hash_NeverCutInPrintMatrix.Contains(p_FldID); } }

        /// <summary>
        /// Inclusive quantity range that TryConvert checks for Key_Quantity and Cyl_Quantity and
        /// that FormatErrMsg shows. The values 0 and 10000 pass; -1 and 10001 give
        /// Err_Range_Quantity.
        /// </summary>
        static int m_MinQuantityInt = 0;
        static int m_MaxQuantityInt = 10000; // Cylinder Max_Quantity per order
        /// <summary>
        /// Inclusive date range used by ConvertAndCheckValue and by the range error messages.
        /// DateTime.MaxValue lies above the upper bound, so only DateTime_EmptyAllowed fields
        /// accept it, through an explicit exception in that check.
        /// </summary>
        static DateTime m_MinDt   = new DateTime(1900, 1, 1);
        static DateTime m_MaxDt   = new DateTime(2150, 1, 1);

        /// <summary>
        /// IsReadOnly_MainMask uses this set only after its earlier rules have not decided. Adding
        /// an ID here locks the field in the main mask unless it is one of the three virtual fields
        /// that method declares editable.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_MainMask_ReadOnly = new MyHashSet<FldID_Main>()
        {
            FldID_Main.JourKey_Date,
            FldID_Main.JourCyl_Date,
            FldID_Main.JourOrd_Date,
            FldID_Main.Key_Status,
            FldID_Main.Cyl_Status,
            FldID_Main.Key_LastStatUpd,
            FldID_Main.Key_LastStatUser,
            FldID_Main.Cyl_LastStatUpd,
            FldID_Main.Cyl_LastStatUser,
            FldID_Main.Order_LastStatUpd,
            FldID_Main.Order_LastStatUser,
            FldID_Main.Order_Status,
            FldID_Main.JourKey_StatusOld,
            FldID_Main.JourKey_StatusNew,
            FldID_Main.JourKey_StatUser,
            FldID_Main.JourCyl_StatusOld,
            FldID_Main.JourCyl_StatusNew,
            FldID_Main.JourCyl_StatUser,
            FldID_Main.JourOrd_StatusOld,
            FldID_Main.JourOrd_StatusNew,
            FldID_Main.JourOrd_StatUser,
            FldID_Main.Key_SubCont_Struct,
            FldID_Main.Cyl_SubCont_StructA,
            FldID_Main.Cyl_SubCont_StructB,
            FldID_Main.Order_SubCont_Billing,
            FldID_Main.Order_SubCont_Recipient,
            FldID_Main.Order_SubCont_Sender,
            FldID_Main.Order_SubCont_Shipping,
            FldID_Main.Key_FK_LockSys_ID,
            FldID_Main.Cyl_FK_LockSys_ID,
            FldID_Main.Order_FK_LockSys_ID,
            FldID_Main.LockSys_ObjectCategory,
            FldID_Main.JourKey_LockSys_ObjectCategory,
            FldID_Main.JourCyl_LockSys_ObjectCategory,
            FldID_Main.LockSys_Brand,             // becomes readonly when locksystem is in use
            FldID_Main.LockSys_FirstOrderDate     // becomes readonly after first import
        };

        /// <summary>
        /// IDs of the side A fields. New copies set membership into p_IsSideA, and p_Text_AorB uses
        /// that flag to append " A" to the label. The list mirrors m_Hash_IsSideB entry for entry,
        /// with the A suffix.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_IsSideA = new MyHashSet<FldID_Main>()
        {
            FldID_Main.Build_RoomDescA,
            FldID_Main.Cyl_FK_SuitingA_ID,
            FldID_Main.Cyl_KeyQuantityA,
            FldID_Main.Cyl_ElecDescA,
            FldID_Main.Cyl_RoomDescA,
            FldID_Main.Cyl_SubCont_StructA,
            FldID_Main.Cyl_Desc_VirtDispA,
            FldID_Main.Cyl_Suiting_VirtDispA,                          // used in Build_UpdateMask

            FldID_Main.JourCyl_Build_RoomDescA,
            FldID_Main.JourCyl_Cyl_KeyQuantityA,
            FldID_Main.JourCyl_Cyl_ElecDescA,
            FldID_Main.JourCyl_Cyl_RoomDescA,
            FldID_Main.JourCyl_Cyl_SubCont_StructA,
            FldID_Main.JourCyl_Cyl_Desc_VirtDispA,

            FldID_Main.JourCyl_CylSuiting_TypeA,
            FldID_Main.JourCyl_CylSuiting_DescA,
            FldID_Main.JourCyl_CylSuiting_SpecDescA,
            FldID_Main.JourCyl_CylSuiting_StyleA,
            FldID_Main.JourCyl_CylSuiting_NumberA,
            FldID_Main.JourCyl_CylSuiting_UserDef1A,
            FldID_Main.JourCyl_CylSuiting_UserDef2A,
            FldID_Main.JourCyl_CylSuiting_UserDef3A,
            FldID_Main.JourCyl_CylSuiting_UserDef4A,
            FldID_Main.JourCyl_CylSuiting_UserDef5A,
            FldID_Main.JourCyl_CylSuiting_Unique_VirtDispA,
            FldID_Main.JourCyl_CylSuiting_SubCont_StructA
        };
        /// <summary>
        /// Counterpart of m_Hash_IsSideA for side B. New sets p_IsSideB from it. p_Text_AorB
        /// appends " B" only when the A test has not matched first.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_IsSideB = new MyHashSet<FldID_Main>()
        {
            FldID_Main.Build_RoomDescB,
            FldID_Main.Cyl_FK_SuitingB_ID,
            FldID_Main.Cyl_KeyQuantityB,
            FldID_Main.Cyl_ElecDescB,
            FldID_Main.Cyl_RoomDescB,
            FldID_Main.Cyl_SubCont_StructB,
            FldID_Main.Cyl_Desc_VirtDispB,
            FldID_Main.Cyl_Suiting_VirtDispB,                          // used in Build_UpdateMask

            FldID_Main.JourCyl_Build_RoomDescB,
            FldID_Main.JourCyl_Cyl_KeyQuantityB,
            FldID_Main.JourCyl_Cyl_ElecDescB,
            FldID_Main.JourCyl_Cyl_RoomDescB,
            FldID_Main.JourCyl_Cyl_SubCont_StructB,
            FldID_Main.JourCyl_Cyl_Desc_VirtDispB,

            FldID_Main.JourCyl_CylSuiting_TypeB,
            FldID_Main.JourCyl_CylSuiting_DescB,
            FldID_Main.JourCyl_CylSuiting_SpecDescB,
            FldID_Main.JourCyl_CylSuiting_StyleB,
            FldID_Main.JourCyl_CylSuiting_NumberB,
            FldID_Main.JourCyl_CylSuiting_UserDef1B,
            FldID_Main.JourCyl_CylSuiting_UserDef2B,
            FldID_Main.JourCyl_CylSuiting_UserDef3B,
            FldID_Main.JourCyl_CylSuiting_UserDef4B,
            FldID_Main.JourCyl_CylSuiting_UserDef5B,
            FldID_Main.JourCyl_CylSuiting_Unique_VirtDispB,
            FldID_Main.JourCyl_CylSuiting_SubCont_StructB
        };
        /// <summary>
        /// Source of p_IsFixInMainMask, which New sets once per field with a set lookup.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_FixInMainMask = new MyHashSet<FldID_Main>
        {
            FldID_Main.KeySuiting_Unique_VirtDisp,
            FldID_Main.CylSuiting_Unique_VirtDisp,
            FldID_Main.Key_LockSys_VirtDisp,
            FldID_Main.Key_Type,
            FldID_Main.Key_Article_VirtDisp,
            FldID_Main.Key_Suiting_VirtDisp,
            FldID_Main.Key_ElecDesc,
            FldID_Main.Key_Epos_VirtDisp,
            FldID_Main.Key_ElecNo,
            FldID_Main.Cyl_LockSys_VirtDisp,
            FldID_Main.Cyl_Type,
            FldID_Main.Cyl_Article_VirtDisp,
            FldID_Main.Cyl_Suiting_VirtDisp,
            FldID_Main.Cyl_ElecDesc_VirtDisp,
            FldID_Main.Order_LockSys_VirtDisp,
            FldID_Main.Order_Type
        };
        /// <summary>
        /// Source of p_IsFixInKeyLinkMask. It overlaps m_Hash_FixInMainMask but is checked on its
        /// own, so a field can be fixed in one mask and not in the other; Key_LockSys_VirtDisp, for
        /// example, appears only in the main-mask set.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_FixInKeyLinkMask = new MyHashSet<FldID_Main>
        {
            FldID_Main.Key_Type,
            FldID_Main.Key_Article_VirtDisp,
            FldID_Main.Key_ElecDesc,
            FldID_Main.Key_Suiting_VirtDisp,
            FldID_Main.Key_Epos_VirtDisp,
            FldID_Main.Cyl_Type,
            FldID_Main.Cyl_Article_VirtDisp,
            FldID_Main.Cyl_ElecDesc_VirtDisp,
            FldID_Main.Cyl_Suiting_VirtDisp
        };

        /// <summary>
        /// Source of p_ExcludeFromOverview; Person_Picture is the only entry.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_ExcludeFromOverview = new MyHashSet<FldID_Main>
        {
            FldID_Main.Person_Picture
        };

        /// <summary>
        /// Source of p_IsFixInConMask, which holds the two unique suiting display fields.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_FixForConMask = new MyHashSet<FldID_Main>
        {
            FldID_Main.KeySuiting_Unique_VirtDisp,
            FldID_Main.CylSuiting_Unique_VirtDisp
        };

        /// <summary>
        /// Backs the NeverCutInPrintMatrix property. Membership is the only test.
        /// </summary>
        static MyHashSet<FldID_Main> m_Hash_NeverCutInPrintMatrix = new MyHashSet<FldID_Main>
        {
            // DescFld_Internal:
            FldID_Main.Key_Quantity,
            FldID_Main.Cyl_Quantity,
            FldID_Main.KeySuiting_Unique_VirtDisp,
            FldID_Main.CylSuiting_Unique_VirtDisp,
            FldID_Main.Key_Desc_VirtDisp,
            FldID_Main.Cyl_Desc_VirtDisp,
            FldID_Main.Key_Suiting_VirtDisp,
            FldID_Main.Cyl_Suiting_VirtDisp
        };

        /// <summary>
        /// Each row holds a combined virtual field followed by its side A and side B fields. The
        /// static constructor turns every row into an m_Dict_SideAB entry, so each row needs
        /// exactly three entries. Each first-column ID appears once here.
        /// </summary>
        static FldID_Main[,] m_Fld_SideAB = 
        {
            { FldID_Main.Build_RoomDesc_VirtDisp, FldID_Main.Build_RoomDescA, FldID_Main.Build_RoomDescB },
            { FldID_Main.Cyl_KeyQuantity_VirtDisp, FldID_Main.Cyl_KeyQuantityA, FldID_Main.Cyl_KeyQuantityB},
            { FldID_Main.Cyl_ElecDesc_VirtDisp, FldID_Main.Cyl_ElecDescA, FldID_Main.Cyl_ElecDescB },
            { FldID_Main.Cyl_RoomDesc_VirtDisp, FldID_Main.Cyl_RoomDescA, FldID_Main.Cyl_RoomDescB },
            { FldID_Main.Cyl_Desc_VirtDisp, FldID_Main.Cyl_Desc_VirtDispA,FldID_Main.Cyl_Desc_VirtDispB},
            { FldID_Main.Cyl_Suiting_VirtDisp, FldID_Main.Cyl_Suiting_VirtDispA, FldID_Main.Cyl_Suiting_VirtDispB },

            { FldID_Main.JourCyl_Build_RoomDesc_VirtDisp, FldID_Main.JourCyl_Build_RoomDescA, FldID_Main.JourCyl_Build_RoomDescB },
            { FldID_Main.JourCyl_Cyl_KeyQuantity_VirtDisp, FldID_Main.JourCyl_Cyl_KeyQuantityA, FldID_Main.JourCyl_Cyl_KeyQuantityB},
            { FldID_Main.JourCyl_Cyl_ElecDesc_VirtDisp, FldID_Main.JourCyl_Cyl_ElecDescA, FldID_Main.JourCyl_Cyl_ElecDescB },
            { FldID_Main.JourCyl_Cyl_RoomDesc_VirtDisp, FldID_Main.JourCyl_Cyl_RoomDescA, FldID_Main.JourCyl_Cyl_RoomDescB },            
            { FldID_Main.JourCyl_Cyl_Desc_VirtDisp, FldID_Main.JourCyl_Cyl_Desc_VirtDispA, FldID_Main.JourCyl_Cyl_Desc_VirtDispB}
        };

        /// <summary>
        /// Runs after all static field initializers. Both the array and the empty dictionary
        /// therefore exist when the loop reads them, even though the dictionary is declared first.
        /// </summary>
        static MyFldMain()
        {
            // GetLength(0) is the row count, 11 rows here. Column 0 becomes the key, and columns 1
            // and 2 become the tuple.
            for (int i = 0; i < m_Fld_SideAB.GetLength(0); i++)
            {
                m_Dict_SideAB.Add(m_Fld_SideAB[i, 0], Tuple.Create(m_Fld_SideAB[i, 1], m_Fld_SideAB[i, 2]));
            }
        }

        /// <summary>
        /// Main constructor, private so that fields come only from New. ColDimension is the string
        /// size used by the length checks. Most flags reset here are reassigned in New; p_IsSortKey
        /// is set to true only for the sort key group.
        /// </summary>
        private MyFldMain(FldID_Main FldID, FldFlag FldFlags, FldTypeClass TypeClass, int ColDimension, Type Type, object DefaultValue)
            : base(FldID, FldFlags, TypeClass, ColDimension, Type, DefaultValue)
        {
            p_IsUserDef = false;
            p_IsCodeX = false;
            p_IsCon = false;
            p_IsLastUser = false;
            p_IsProtectType = false;
            p_IsLastUpd = false;
            p_IsSortKey = false;
            p_Fld_Frozen = null;
        }
        /// <summary>
        /// Overload for fields without a size. It passes ColDimension 0, which ConvertAndCheckValue
        /// treats as no length limit; the sort key strings, for example, are built this way.
        /// </summary>
        private MyFldMain(FldID_Main FldID, FldFlag FldFlags, FldTypeClass FldType, Type Type, object DefaultValue)
            : this(FldID, FldFlags, FldType, 0, Type, DefaultValue) { }

        /// <summary>
        /// Builds the descriptor for one field ID. The enum name is split at underscores: the first
        /// part names the table and the last part drives the name flags. An explicit switch fixes
        /// flags, type class, size and default value, and IDs it does not list fall to rules based
        /// on name and table. Afterwards New applies the name flags, the set memberships, the
        /// search control, the suiting mapping and a debug check, then returns the field.
        /// </summary>
        public static MyFldMain New(FldID_Main FldID)
        {
            // For example, Person_UserDef3 splits into Person and UserDef3, and LockSys_Code_Note
            // splits into LockSys, Code and Note. Only the first and last parts are used; middle
            // parts are ignored.
            string[] saParts = FldID.ToString().Split('_');
            string sName = saParts[saParts.Length - 1];
            string sTbl = saParts[0];
            bool IsNote = false;
            bool IsCon = false;
            bool IsUserDef = false;
            bool IsImportDate = false;
            bool IsGuid = false;
            bool IsLastUser = false;
            bool IsLastUpd = false;
            bool IsProtectType = false;
            bool IsCodeX = false;
            // The table comes from the first name part. NoTbl IDs that reach the default branch
            // without a LastUpdate or ProtectType name become untyped fields with FldFlag.None.
            TblID_Main TblID = MyTools.Convert2Enum<TblID_Main>(sTbl);
            // The chain stops at the first match, so each field gets at most one of these name
            // flags. A last part ending in Note never also counts as UserDef or LastUser. Con must
            // equal the whole last part, so a part that merely ends in Con does not qualify.
            if (sName.EndsWith("Note"))             { IsNote = true; }
            else if (sName.EndsWith("Code1")
                || sName.EndsWith("Code2")
                || sName.EndsWith("Code3")
                || sName.EndsWith("Code4")
                || sName.EndsWith("Code5"))         { IsCodeX = true; }
            else if (sName == "Con")                { IsCon = true; }
            else if (sName.StartsWith("UserDef"))   { IsUserDef = true; }
            else if (sName.StartsWith("LastUser"))  { IsLastUser = true; }
            else if (sName.StartsWith("LastUpdate")) { IsLastUpd = true; }
            else if (sName.StartsWith("ProtectType")) { IsProtectType = true; }
            else if (sName.StartsWith("ImportDate")) { IsImportDate = true; }
            else if (sName.StartsWith("GUID"))       { IsGuid = true; }

            // Every branch of the switch below assigns Fld, including all nested defaults, so Fld
            // is not null when the flag assignments after the switch run.
            MyFldMain Fld = null;
            switch (FldID)
            {
                // Integer primary keys, searchable and stored in the database, with default 0.
                // IsReadOnly_MainMask treats them as read-only through p_IsPrimaryKey.
                case FldID_Main.System_ID:
                case FldID_Main.SortKey_ID:
                case FldID_Main.User_ID:
                case FldID_Main.LockSys_ID:
                case FldID_Main.Build_ID:
                case FldID_Main.Person_ID:
                case FldID_Main.Order_ID:
                case FldID_Main.Key_ID:
                case FldID_Main.Cyl_ID:
                case FldID_Main.Suiting_ID:
                case FldID_Main.Matrix_ID:
                case FldID_Main.Image_ID:
                case FldID_Main.KeySuiting_ID:
                case FldID_Main.CylSuiting_ID:
                case FldID_Main.JourKey_ID:
                case FldID_Main.JourCyl_ID:
                case FldID_Main.JourOrd_ID:
                case FldID_Main.Epos_ID:
                case FldID_Main.Address_ID:
                    Fld = new MyFldMain(FldID, FldFlag.Search | FldFlag.IsPrimaryKey | FldFlag.IsInDb, FldTypeClass.Int_PrimaryKey, typeof(int), 0); break;

                // Foreign keys that carry OnDeleteCascade. The next group has the same flags
                // without it.
                case FldID_Main.SortKey_FK_LockSys_ID:
                case FldID_Main.Suiting_FK_LockSys_ID:
                case FldID_Main.Matrix_FK_LockSys_ID:
                case FldID_Main.Image_FK_Person_ID:
                case FldID_Main.KeySuiting_FK_LockSys_ID:
                case FldID_Main.CylSuiting_FK_LockSys_ID:
                case FldID_Main.Epos_FK_LockSys_ID:
                    Fld = new MyFldMain(FldID, FldFlag.Search | FldFlag.IsForeignKey | FldFlag.OnDeleteCascade | FldFlag.IsInDb, FldTypeClass.Int_ForeignKey, typeof(int), 0); break;

                // Foreign keys without OnDeleteCascade. Key_FK_Epos_ID in this group also gets
                // special record handling in TryConvert.
                case FldID_Main.Order_FK_LockSys_ID:
                case FldID_Main.Key_FK_LockSys_ID:
                case FldID_Main.Key_FK_Suiting_ID:
                case FldID_Main.Key_FK_Order_ID:
                case FldID_Main.Key_FK_Person_ID:
                case FldID_Main.Key_FK_Epos_ID:
                case FldID_Main.Cyl_FK_LockSys_ID:
                case FldID_Main.Cyl_FK_SuitingA_ID:
                case FldID_Main.Cyl_FK_SuitingB_ID:
                case FldID_Main.Cyl_FK_Order_ID:
                case FldID_Main.Cyl_FK_Build_ID:
                case FldID_Main.JourKey_FK_Key_ID:
                case FldID_Main.JourKey_FK_Person_ID:
                case FldID_Main.JourCyl_FK_Cyl_ID:
                case FldID_Main.JourCyl_FK_Build_ID:
                case FldID_Main.JourOrd_FK_Order_ID:
                    Fld = new MyFldMain(FldID, FldFlag.Search | FldFlag.IsForeignKey | FldFlag.IsInDb, FldTypeClass.Int_ForeignKey, typeof(int), 0); break;

                // Container fields of type MyContB, flagged IsCont_Master and Suspend_UpdateMask.
                // The System and User containers below differ only in using the compressed type
                // class.
                case FldID_Main.LockSys_Container:
                case FldID_Main.Build_Container:
                case FldID_Main.Person_Container:
                case FldID_Main.Order_Container:
                case FldID_Main.Key_Container:
                case FldID_Main.Cyl_Container:
                case FldID_Main.Suiting_Container:
                case FldID_Main.KeySuiting_Container:
                case FldID_Main.CylSuiting_Container:
                case FldID_Main.JourKey_Container:
                case FldID_Main.JourCyl_Container:
                case FldID_Main.JourOrd_Container:
                case FldID_Main.Epos_Container:
                case FldID_Main.Address_Container:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb | FldFlag.IsCont_Master | FldFlag.Suspend_UpdateMask, FldTypeClass.Container, typeof(MyDbMaster<TblID_Main, FldID_Main>.MyContB), null); break;

                case FldID_Main.System_Container:
                case FldID_Main.User_Container:        
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb | FldFlag.IsCont_Master | FldFlag.Suspend_UpdateMask, FldTypeClass.Container_Compressed, typeof(MyDbMaster<TblID_Main, FldID_Main>.MyContB), null); break;

                // Matrix data uses the ByteArray type class while its declared type is
                // MyLockSysMatrix. Images and logos use the Image type class, which
                // ConvertAndCheckValue parses as Bitmap.
                case FldID_Main.Matrix_Data:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.ByteArray, typeof(MyLockSysMatrix), null); break;
                case FldID_Main.Image_Data:
                case FldID_Main.Address_Logo:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Image, typeof(Image), null); break;
                // GUID fields are unique and default to Guid.Empty. The name parse also sets
                // p_IsGuid for them, because their last part is GUID, and that flag makes them
                // read-only in the main mask.
                case FldID_Main.User_GUID:
                case FldID_Main.LockSys_GUID:
                case FldID_Main.Build_GUID:
                case FldID_Main.Person_GUID:
                case FldID_Main.Order_GUID:
                case FldID_Main.Key_GUID:
                case FldID_Main.Cyl_GUID:
                case FldID_Main.Suiting_GUID:
                case FldID_Main.KeySuiting_GUID:
                case FldID_Main.CylSuiting_GUID:
                case FldID_Main.JourKey_GUID:
                case FldID_Main.JourCyl_GUID:
                case FldID_Main.JourOrd_GUID:
                case FldID_Main.Epos_GUID:
                case FldID_Main.Address_GUID:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb | FldFlag.IsUnique | FldFlag.IsGuid, FldTypeClass.Guid, typeof(Guid), Guid.Empty); break;

                // Row timestamps stored as long with default 0L. Like the containers, they carry
                // Suspend_UpdateMask.
                case FldID_Main.System_Timestamp:
                case FldID_Main.SortKey_Timestamp:
                case FldID_Main.User_Timestamp:
                case FldID_Main.LockSys_Timestamp:
                case FldID_Main.Build_Timestamp:
                case FldID_Main.Person_Timestamp:
                case FldID_Main.Order_Timestamp:
                case FldID_Main.Key_Timestamp:
                case FldID_Main.Cyl_Timestamp:
                case FldID_Main.Suiting_Timestamp:
                case FldID_Main.Matrix_Timestamp:
                case FldID_Main.Image_Timestamp:
                case FldID_Main.KeySuiting_Timestamp:
                case FldID_Main.CylSuiting_Timestamp:
                case FldID_Main.JourKey_Timestamp:
                case FldID_Main.JourCyl_Timestamp:
                case FldID_Main.JourOrd_Timestamp:
                case FldID_Main.Epos_Timestamp:
                case FldID_Main.Address_Timestamp:
                    Fld = new MyFldMain(FldID,
                          FldFlag.IsInDb | FldFlag.IsTimeStamp | FldFlag.Suspend_UpdateMask | FldFlag.Auto_SortUpdate,
                          FldTypeClass.Timestamp, typeof(long), 0L);
                    break;

                // Plain stored integers with default 0. Key_Quantity and Cyl_Quantity also get
                // range checks in TryConvert and ConvertAndCheckValue.
                case FldID_Main.Key_Quantity:
                case FldID_Main.Cyl_Quantity:
                case FldID_Main.Cyl_KeyQuantityA:
                case FldID_Main.Cyl_KeyQuantityB:
                case FldID_Main.Matrix_NextMxID_K:
                case FldID_Main.Matrix_NextMxID_C: Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int, typeof(int), 0); break;

                case FldID_Main.LockSys_ObjectCategory:
                case FldID_Main.JourKey_LockSys_ObjectCategory:
                case FldID_Main.JourCyl_LockSys_ObjectCategory:  Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(LockSys_ObjCat), LockSys_ObjCat.ObjCat_NotDefined); break;
                // These integer fields default to -1 instead of 0.
                case FldID_Main.Suiting_MxID_K:
                case FldID_Main.Suiting_MxID_C:
                case FldID_Main.KeySuiting_MxID_K:
                case FldID_Main.KeySuiting_MxID_C:
                case FldID_Main.CylSuiting_MxID_K:
                case FldID_Main.CylSuiting_MxID_C:               Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int, typeof(int), -1); break;
                case FldID_Main.Suiting_Type:
                case FldID_Main.KeySuiting_Type:
                case FldID_Main.CylSuiting_Type:                 Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(SuitingType),SuitingType.Undefined); break;

                case FldID_Main.Epos_Status:                     Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(EposStatus), EposStatus.Unknown); break;
                case FldID_Main.Epos_MediaType:                 Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(EposMediaType), EposMediaType.Undefined); break;
                // The default status depends on the table: Key_Projected for keys, Cyl_Projected
                // for cylinders and Ord_Projected for orders.
                case FldID_Main.Key_Status:                      Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(Status), Status.Key_Projected); break;
                case FldID_Main.Cyl_Status:                      Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(Status), Status.Cyl_Projected); break;
                case FldID_Main.Order_Status:                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(Status), Status.Ord_Projected); break;

                // Journal status snapshots default to Status.Unknown rather than a projected
                // state. Like the main status fields, they get the status combobox later in New.
                case FldID_Main.JourKey_StatusOld:
                case FldID_Main.JourKey_StatusNew:
                case FldID_Main.JourCyl_StatusOld:
                case FldID_Main.JourCyl_StatusNew:
                case FldID_Main.JourOrd_StatusOld:
                case FldID_Main.JourOrd_StatusNew:               Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(Status), Status.Unknown); break;

                case FldID_Main.Order_Type:                      Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(OrderType), OrderType.Undefined); break;
                case FldID_Main.Order_ShipmentType:              Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(ShipmentType), ShipmentType.Undefined); break;

                // Stored floats with default 0. The next groups are virtual, flagged IsVirtual
                // instead of IsInDb.
                case FldID_Main.Person_Deposit:
                case FldID_Main.Person_BalanceRest:
                case FldID_Main.Key_Deposit:                     Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Float, typeof(float), (float)0); break;

                // Virtual integer sums. IsReadOnly_MainMask treats every virtual field as
                // read-only unless it is one of its three exceptions.
                case FldID_Main.Build_CylQuantity:
                case FldID_Main.Build_CylKeyQuantity:
                case FldID_Main.Person_KeyQuantity:
                case FldID_Main.Order_CylQuantity:
                case FldID_Main.Order_KeyQuantity:
                case FldID_Main.Suiting_Sum1:
                case FldID_Main.Suiting_Sum2:
                case FldID_Main.Suiting_Sum3:
                case FldID_Main.Suiting_Sum4:
                case FldID_Main.Suiting_Sum5:
                case FldID_Main.Suiting_Sum6:
                case FldID_Main.KeySuiting_Sum1:
                case FldID_Main.KeySuiting_Sum2:
                case FldID_Main.KeySuiting_Sum3:
                case FldID_Main.KeySuiting_Sum4:
                case FldID_Main.KeySuiting_Sum5:
                case FldID_Main.KeySuiting_Sum6:
                case FldID_Main.CylSuiting_Sum1:
                case FldID_Main.CylSuiting_Sum2:
                case FldID_Main.CylSuiting_Sum3:
                case FldID_Main.CylSuiting_Sum4:
                case FldID_Main.CylSuiting_Sum5:
                case FldID_Main.CylSuiting_Sum6:
                case FldID_Main.Epos_Sum1:
                    Fld = new MyFldMain(FldID, FldFlag.IsVirtual, FldTypeClass.Int, typeof(int), 0); break;

                case FldID_Main.Person_Balance:
                    Fld = new MyFldMain(FldID, FldFlag.IsVirtual, FldTypeClass.Float, typeof(float), 0.0f); break;

                // Fields with FldFlag.None, an Undefined type class and neither a type nor a
                // default. The Con names here still get p_IsCon from the name parse, which
                // p_ConFldListType relies on.
                case FldID_Main.Undefined_Undefined:
                case FldID_Main.Build_Con:
                case FldID_Main.Person_Picture:
                case FldID_Main.Person_Con:
                case FldID_Main.Order_Con:
                case FldID_Main.Key_Con:
                case FldID_Main.Cyl_Con:
                case FldID_Main.KeySuiting_Con:
                case FldID_Main.CylSuiting_Con: Fld = new MyFldMain(FldID, FldFlag.None, FldTypeClass.Undefined, null, null); break;

                /////////////////////////////////////////////////////////////////////////////////////
                // unique field_names
                /////////////////////////////////////////////////////////////////////////////////////
                case FldID_Main.System_Stamp:                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, 21,  typeof(string), DbM_Cluster.Stamp); break;
                // The version field defaults to the text of MyVers.Vers_DB, and the open counter
                // to 1. The stamp above is the only field here with an explicit fixed length, 21.
                case FldID_Main.System_Version:                 Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Version, typeof(string), MyVers.Vers_DB.ToString()); break;
                case FldID_Main.System_OpenCnt:                 Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int,    typeof(int),    1); break;

                // Dates that may be empty use DateTime_EmptyAllowed with DateTime.MaxValue as
                // default. That default is the one value above m_MaxDt that ConvertAndCheckValue
                // still accepts for this type class.
                case FldID_Main.LockSys_ImportDate:
                case FldID_Main.Build_ImportDate:
                case FldID_Main.Person_ReminderDate:
                case FldID_Main.Person_ImportDate:
                case FldID_Main.Order_DeliveryDate:
                case FldID_Main.Order_Date:
                case FldID_Main.Order_Date_Target:
                case FldID_Main.Order_LastStatUpd:
                case FldID_Main.Order_ImportDate:
                case FldID_Main.Key_ReminderDate:
                case FldID_Main.Key_LastStatUpd:
                case FldID_Main.Key_ImportDate:
                case FldID_Main.Cyl_ReminderDate:
                case FldID_Main.Cyl_LastStatUpd:
                case FldID_Main.Cyl_ImportDate:
                case FldID_Main.Suiting_ImportDate:
                case FldID_Main.KeySuiting_ImportDate:
                case FldID_Main.CylSuiting_ImportDate:
                case FldID_Main.JourKey_ImportDate:
                case FldID_Main.JourCyl_ImportDate:
                case FldID_Main.JourOrd_ImportDate:
                case FldID_Main.Epos_ImportDate:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.DateTime_EmptyAllowed, typeof(DateTime), DateTime.MaxValue); break;

                // Required dates have the same default, but with the DateTime type class
                // ConvertAndCheckValue rejects DateTime.MaxValue, so a valid date must be entered.
                case FldID_Main.User_LastAccess:
                case FldID_Main.JourKey_Date:
                case FldID_Main.JourCyl_Date:
                case FldID_Main.JourOrd_Date:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb,FldTypeClass.DateTime, typeof(DateTime), DateTime.MaxValue); break;

                // Virtual display strings limited to the 150 dimension, grouped by main, JourKey
                // and JourCyl fields. The debug check at the end of New expects every name
                // containing VirtDisp to get an IsVirtual flag like these.
                case FldID_Main.LockSys_Info_SysType_Virt:
                case FldID_Main.LockSys_Info_PlanningType_Virt:
                case FldID_Main.LockSys_Info_Location_Virt:
                case FldID_Main.LockSys_VirtDisp:
                case FldID_Main.Build_RoomDesc_VirtDisp:
                case FldID_Main.Order_Billing_VirtDisp:
                case FldID_Main.Order_Recipient_VirtDisp:
                case FldID_Main.Order_Sender_VirtDisp:
                case FldID_Main.Order_Shipping_VirtDisp:
                case FldID_Main.Order_LockSys_VirtDisp:
                case FldID_Main.Key_Desc_VirtDisp:
                case FldID_Main.Key_Article_VirtDisp:
                case FldID_Main.Key_Suiting_VirtDisp:
                case FldID_Main.Key_LockSys_VirtDisp:
                case FldID_Main.Key_Epos_VirtDisp:
                case FldID_Main.Cyl_Desc_VirtDisp:
                case FldID_Main.Cyl_Desc_VirtDispA:
                case FldID_Main.Cyl_Desc_VirtDispB:
                case FldID_Main.Cyl_Article_VirtDisp:
                case FldID_Main.Cyl_RoomDesc_VirtDisp:
                case FldID_Main.Cyl_LockSys_VirtDisp:
                case FldID_Main.Cyl_Suiting_VirtDisp:
                case FldID_Main.Cyl_Suiting_VirtDispA:
                case FldID_Main.Cyl_Suiting_VirtDispB:
                case FldID_Main.Cyl_ElecDesc_VirtDisp:
                case FldID_Main.Suiting_Unique_VirtDisp:
                case FldID_Main.KeySuiting_Unique_VirtDisp:
                case FldID_Main.CylSuiting_Unique_VirtDisp: 
                 //JourKey
                case FldID_Main.JourKey_Key_Article_VirtDisp:
                case FldID_Main.JourKey_Key_Desc_VirtDisp:
                case FldID_Main.JourKey_Key_LockSys_VirtDisp:
                case FldID_Main.JourKey_LockSys_Info_SysType_Virt:
                case FldID_Main.JourKey_LockSys_Info_PlanningType_Virt:
                case FldID_Main.JourKey_LockSys_Info_Location_Virt:
                case FldID_Main.JourKey_LockSys_VirtDisp:
                case FldID_Main.JourKey_KeySuiting_Unique_VirtDisp:
                    // JourCyl
                case FldID_Main.JourCyl_Build_RoomDesc_VirtDisp:
                case FldID_Main.JourCyl_Cyl_Article_VirtDisp:
                case FldID_Main.JourCyl_Cyl_Desc_VirtDisp:
                case FldID_Main.JourCyl_Cyl_Desc_VirtDispA:
                case FldID_Main.JourCyl_Cyl_Desc_VirtDispB:
                case FldID_Main.JourCyl_Cyl_ElecDesc_VirtDisp:
                case FldID_Main.JourCyl_Cyl_RoomDesc_VirtDisp:
                case FldID_Main.JourCyl_Cyl_LockSys_VirtDisp:
                case FldID_Main.JourCyl_LockSys_Info_SysType_Virt:
                case FldID_Main.JourCyl_LockSys_Info_PlanningType_Virt:
                case FldID_Main.JourCyl_LockSys_Info_Location_Virt:
                case FldID_Main.JourCyl_LockSys_VirtDisp:
                case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispA:
                case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispB:
                    Fld = new MyFldMain(FldID, FldFlag.IsVirtual, FldTypeClass.String_VarLen, m_Max_Str_Fld, typeof(string), string.Empty); break;

                // The virtual key quantity fields are integers with default 0. p_Alignment and
                // p_IsConsolidateSumFld name Cyl_KeyQuantity_VirtDisp explicitly.
                case FldID_Main.Cyl_KeyQuantity_VirtDisp:
                case FldID_Main.JourCyl_Cyl_KeyQuantity_VirtDisp:    
                    Fld = new MyFldMain(FldID, FldFlag.IsVirtual, FldTypeClass.Int, typeof(int), 0); break;

                // Sort key strings are container members without a length limit. Only this group
                // sets p_IsSortKey; every other field keeps the false from the constructor.
                case FldID_Main.Key_SortKey:
                case FldID_Main.Cyl_SortKey:            
                case FldID_Main.Suiting_SortKey_K:
                case FldID_Main.Suiting_SortKey_C:       
                case FldID_Main.KeySuiting_SortKey_K:
                case FldID_Main.KeySuiting_SortKey_C:
                case FldID_Main.CylSuiting_SortKey_K:
                case FldID_Main.CylSuiting_SortKey_C:
                    Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.String_VarLen, typeof(string), string.Empty); Fld.p_IsSortKey = true; break;
                // Stored strings without a length limit, using the size-less constructor overload.
                case FldID_Main.SortKey_K:
                case FldID_Main.SortKey_C:
                case FldID_Main.LockSys_Info:
                case FldID_Main.JourKey_LockSys_Info:
                case FldID_Main.JourCyl_LockSys_Info:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.String_VarLen, typeof(string), string.Empty); break;

                // Key and cylinder types default to KeyType.Mech and CylType.Mech_A. TryConvert
                // then restricts input to the values MyFldValues.IsKeyType and IsCylType allow.
                case FldID_Main.Cyl_Type:               
                case FldID_Main.JourCyl_Cyl_Type:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(CylType), CylType.Mech_A); break;
                case FldID_Main.Key_Type:               
                case FldID_Main.JourKey_Key_Type:
                    Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(KeyType), KeyType.Mech); break;

                // Article strings are container members with the 3000 dimension, so at most 2999
                // characters pass ConvertAndCheckValue.
                case FldID_Main.Key_Article:            
                case FldID_Main.Cyl_Article:
                case FldID_Main.JourKey_Key_Article:
                case FldID_Main.JourCyl_Cyl_Article:
                    Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.String_FixLen, m_Max_Str_Fld_Article, typeof(string), string.Empty); break;

                // For unlisted IDs, LastUpdate and ProtectType names are checked before the table,
                // so they win even for NoTbl names. The remaining NoTbl IDs become untyped
                // placeholders, and every other ID goes to the inner switch.
                default:
                    if (IsLastUpd) { Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.DateTime_Auto, typeof(DateTime), DateTime.MaxValue); }
                    else if (IsProtectType) { Fld = new MyFldMain(FldID, FldFlag.IsInDb, FldTypeClass.Int_Enum, typeof(ProtectType), ProtectType.NotProtected); }

                    // ANY tables
                    else if (TblID == TblID_Main.NoTbl) { Fld = new MyFldMain(FldID, FldFlag.None, FldTypeClass.Undefined, null, null); }

                    else
                    {
                        // container fields
                        switch (FldID)
                        {
                            // Sub-containers of type MyCont_Struct, covering the key, cylinder
                            // side A and B, suiting and journal structures.
                            case FldID_Main.Key_SubCont_Struct:
                            case FldID_Main.Cyl_SubCont_StructA:
                            case FldID_Main.Cyl_SubCont_StructB:
                            case FldID_Main.Suiting_SubCont_Struct:
                            case FldID_Main.KeySuiting_SubCont_Struct:
                            case FldID_Main.CylSuiting_SubCont_Struct:
                            case FldID_Main.JourKey_Key_SubCont_Struct:
                            case FldID_Main.JourKey_KeySuiting_SubCont_Struct:
                            case FldID_Main.JourCyl_Cyl_SubCont_StructA:
                            case FldID_Main.JourCyl_Cyl_SubCont_StructB:
                            case FldID_Main.JourCyl_CylSuiting_SubCont_StructA:
                            case FldID_Main.JourCyl_CylSuiting_SubCont_StructB:
                                Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.SubContainer, typeof(MyCont_Struct), null); break;

                            // The lock system state and the four order addresses use their own
                            // sub-container types.
                            case FldID_Main.LockSys_SubCont_State:
                                Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.SubContainer, typeof(MyCont_LockSysState), null); break;
                            case FldID_Main.Order_SubCont_Billing:
                            case FldID_Main.Order_SubCont_Recipient:
                            case FldID_Main.Order_SubCont_Sender:
                            case FldID_Main.Order_SubCont_Shipping:
                                Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.SubContainer, typeof(MyCont_AddressOrd), null); break;

                            // User sub-containers are typed only as object.
                            case FldID_Main.User_SubCont_Template:
                            case FldID_Main.User_SubCont_State:
                            case FldID_Main.User_SubCont_Privilege:
                                Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.SubContainer, typeof(object), null); break;

                            // Journal copies of the type enums default to their Empty member,
                            // while the main-table counterparts default to Undefined.
                            case FldID_Main.JourKey_KeySuiting_Type:
                            case FldID_Main.JourCyl_CylSuiting_TypeA:
                            case FldID_Main.JourCyl_CylSuiting_TypeB:   Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.Int_Enum, typeof(SuitingType), SuitingType.Empty); break;
                            case FldID_Main.JourOrd_Order_Type:         Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.Int_Enum, typeof(OrderType), OrderType.Empty); break;
                            case FldID_Main.JourOrd_Order_ShipmentType: Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.Int_Enum, typeof(ShipmentType), ShipmentType.Empty); break;
                            // System codes default to SystemCode.Unknown, including the journal
                            // copies.
                            case FldID_Main.LockSys_SystemCode:
                            case FldID_Main.JourKey_LockSys_SystemCode:
                            case FldID_Main.JourCyl_LockSys_SystemCode: Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.Int_Enum, typeof(SystemCode), SystemCode.Unknown); break;  

                            // Container-member dates that may stay empty, using the same
                            // DateTime.MaxValue default as the stored empty-allowed dates.
                            case FldID_Main.LockSys_FirstOrderDate:
                            case FldID_Main.JourOrd_Order_Date:
                            case FldID_Main.JourOrd_Order_Date_Target:
                            case FldID_Main.JourOrd_Order_DeliveryDate: Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.DateTime_EmptyAllowed, typeof(DateTime), DateTime.MaxValue); break;

                            // Journal copies of the deposit and balance values are
                            // container-member floats with default 0.
                            case FldID_Main.JourKey_Person_Deposit:
                            case FldID_Main.JourKey_Person_BalanceRest:
                            case FldID_Main.JourKey_Person_Balance:
                            case FldID_Main.JourKey_Key_Deposit: Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.Float, typeof(float), 0.0f); break;

                            // Journal copies of the quantities are container-member integers with
                            // default 0; they are not covered by the quantity range checks.
                            case FldID_Main.JourKey_Key_Quantity:
                            case FldID_Main.JourCyl_Cyl_KeyQuantityA:
                            case FldID_Main.JourCyl_Cyl_KeyQuantityB:
                            case FldID_Main.JourCyl_Cyl_Quantity: Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.Int, typeof(int), 0); break;

                            // Customer material numbers use the 19 dimension, so at most 18
                            // characters are accepted.
                            case FldID_Main.Key_CustomerMatNo:
                            case FldID_Main.Cyl_CustomerMatNo: Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.String_FixLen, m_Max_Str_Fld_CustomerMatNo, typeof(string), string.Empty); break;

                            // Fallback for ordinary table fields. LastUser names become stored
                            // strings with Suspend_UpdateMask. Note names become long stored
                            // strings with IsNote and Auto_SortUpdate. Any other name becomes a
                            // container-member string of dimension 150. For example,
                            // Order_ShipmentNote ends with Note and gets the 16000 dimension.
                            default:
                                if (IsLastUser) { Fld = new MyFldMain(FldID, FldFlag.IsInDb | FldFlag.Suspend_UpdateMask, FldTypeClass.String_FixLen, m_Max_Str_Fld, typeof(string), string.Empty); }
                                else if (IsNote) { Fld = new MyFldMain(FldID, FldFlag.IsInDb | FldFlag.Auto_SortUpdate | FldFlag.IsNote, FldTypeClass.String_FixLen, m_Max_Str_Fld_Note, typeof(string), string.Empty); }
                                else { Fld = new MyFldMain(FldID, FldFlag.IsCont_Member, FldTypeClass.String_FixLen, m_Max_Str_Fld, typeof(string), string.Empty); }
                                break;
                        }
                    }
                    break;
            }

            // The name flags are copied for every branch, including the explicit ones, and
            // override the false values set by the constructor.
            Fld.p_IsCon = IsCon;
            Fld.p_IsUserDef = IsUserDef;
            Fld.p_IsCodeX = IsCodeX;
            Fld.p_IsImportDate = IsImportDate;
            Fld.p_IsGuid = IsGuid;
            Fld.p_IsLastUser = IsLastUser;
            Fld.p_IsLastUpd = IsLastUpd;
            Fld.p_IsProtectType = IsProtectType;

            // Set memberships become instance flags, so later checks such as p_Text_AorB and the
            // mask code need no set lookup.
            Fld.p_IsSideA = m_Hash_IsSideA.Contains(Fld.p_FldID);
            Fld.p_IsSideB = m_Hash_IsSideB.Contains(Fld.p_FldID);
            Fld.p_ExcludeFromOverview = m_Hash_ExcludeFromOverview.Contains(Fld.p_FldID);
            Fld.p_IsFixInMainMask = m_Hash_FixInMainMask.Contains(Fld.p_FldID);
            Fld.p_IsFixInConMask = m_Hash_FixForConMask.Contains(Fld.p_FldID);
            Fld.p_IsFixInKeyLinkMask = m_Hash_FixInKeyLinkMask.Contains(Fld.p_FldID);


            // Only the three main status fields and the six journal status snapshots get the
            // status combobox in search; all others use a text box.
            switch (Fld.p_FldID)
            {
                case FldID_Main.Order_Status:
                case FldID_Main.Key_Status:
                case FldID_Main.Cyl_Status:
                case FldID_Main.JourKey_StatusOld:
                case FldID_Main.JourKey_StatusNew:
                case FldID_Main.JourCyl_StatusOld:
                case FldID_Main.JourCyl_StatusNew:
                case FldID_Main.JourOrd_StatusOld:
                case FldID_Main.JourOrd_StatusNew:
                    Fld.p_FindCtrlType = FindCtrlType.ComboBox_Status;
                    break;

                default:
                    Fld.p_FindCtrlType = FindCtrlType.TextBox;
                    break;
            }

            // Key and cylinder suiting fields map to the shared Suiting table. For example,
            // KeySuiting_Desc gets Suiting_Desc as both mapped and query field, or null when
            // Suiting has no field with the same suffix. All other fields map to themselves.
            if (TblID == TblID_Main.CylSuiting || TblID == TblID_Main.KeySuiting)
            {
                Fld.p_MappedFld = Fld.MapSuitingFld(TblID_Main.Suiting);
                Fld.p_QryFld = Fld.MapSuitingFld(TblID_Main.Suiting);
            }
            else
            {
                Fld.p_MappedFld = Fld;
                Fld.p_QryFld = Fld;
            }

            // On an internal workstation, a non-virtual field whose name contains VirtDisp
            // triggers a debug message box. The field is still returned unchanged.
            if (MyEnvironment.p_IsWorkstation_Intern && Fld.p_IsVirtual == false)
            {
                if (Fld.p_FldID.ToString().Contains("VirtDisp"))
                {
                    MyEnvironment.ShowDebugMsgBox(string.Format("Check IsVirtual Flag: {0}", Fld.p_FldID));
                }
            }

            return Fld;
        }

        /// <summary>
        /// Returns the raw enum name, which is also the last-resort label in GetText_Default.
        /// </summary>
        public override string ToString() { return p_FldID.ToString(); }

        /// <summary>
        /// The two article display fields have their own icons and the please-select placeholder
        /// has a dot icon. Every other field shows its table's icon through p_Tbl.
        /// </summary>
        public Image p_Img
        {
            get
            {
                switch (p_FldID)
                {
                    case FldID_Main.Key_Article_VirtDisp: return KeyMagic.Properties.Resources.KeyArticle_16x16;
                    case FldID_Main.Cyl_Article_VirtDisp: return KeyMagic.Properties.Resources.CylArticle_16x16;
                    default: return p_FldID == FldID_Main.NoTbl_PleaseSelect ? KeyMagic.Properties.Resources.YellowDot_16x16 : p_Tbl.p_Img;
                }
            }
        }
        /// <summary>
        /// Groups Con fields into ConFld1 (Order, Key and Cyl), ConFld2 (Build and Person) or
        /// ConFld3 (the two suiting tables). Fields without the Con flag return Unknown.
        /// </summary>
        public MyListType p_ConFldListType
        {
            get
            {
                MyListType Type = MyListType.Unknown;
                switch (p_FldID)
                {
                    case FldID_Main.Order_Con:
                    case FldID_Main.Key_Con:
                    case FldID_Main.Cyl_Con: Type = MyListType.ConFld1; break;

                    case FldID_Main.Build_Con:
                    case FldID_Main.Person_Con: Type = MyListType.ConFld2; break;

                    case FldID_Main.KeySuiting_Con:
                    case FldID_Main.CylSuiting_Con: Type = MyListType.ConFld3; break;
                }
                // A field flagged IsCon but not listed above makes the getter throw. Suiting_Con
                // is one such field: its last name part is Con, so the name parse sets the flag.
                if (p_IsCon && Type == MyListType.Unknown) { throw new Exception(); }
                return Type;
            }
        }
        /// <summary>
        /// These lookups delegate to MyDbB.GetFld and GetFldList; New is not called here.
        /// </summary>
        public static MyFldMain Get(FldID_Main FldID) { return MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFld<MyFldMain>(FldID); }
        public static MyList<MyFldMain> GetList(IEnumerable<FldID_Main> Enumerable) { return MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFldList<MyFldMain>(Enumerable); }
        public static MyList<MyFldMain> GetList(params FldID_Main[] FldIDs) { return MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFldList<MyFldMain>(FldIDs); }

        /// <summary>
        /// Enum fields get their display text from MyFldValues.GetDispText. Every other type class
        /// uses the base implementation.
        /// </summary>
        public override string GetDispText(object Value, params object[] p)
        {
            if (p_TypeClass == FldTypeClass.Int_Enum) { return MyFldValues.GetDispText(Value, p); }
            else { return base.GetDispText(Value, p); }
        }

        /// <summary>
        /// Fills labels from argument rows, where element 0 is the label and element 1 is the text
        /// source. A FldID_Main is resolved through Get, a MyFldMain gives its p_Text, and a string
        /// is used as is. Rows without exactly two elements, with a null source or with another
        /// type show "?". A row whose first element is not a MyLabel is skipped.
        /// </summary>
        public static void SetLabelText(object[][] args) // e.g. new object[] { Lbl_SysType, FldID, Text }, { Lbl_LocationNo, StrID, StrID } 
        {
            for (int i = 0; i < args.Length; i++)
            {
                string sText = "?";
                MyLabel Lbl = args[i][0] as MyLabel;

                if (args[i].Length == 2 && args[i][1] != null)
                {
                    // The check compares exact runtime types, so a subclass instance matches none
                    // of the branches and leaves "?".
                    Type Type = args[i][1].GetType();
                    object o  = args[i][1];

                    if (Type == typeof(FldID_Main)) { sText = Get((FldID_Main)o).p_Text; }
                    else if (Type == typeof(MyFldMain)) { sText = ((MyFldMain)o).p_Text; }
                    else if (Type == typeof(string)) { sText = (string)o; }
                }
                if (Lbl != null) { Lbl.Text = sText; }
            }
        }

        /// <summary>
        /// Converts raw input for this field and runs field-specific checks, returning the first
        /// failure. Null gives Err_Null with Out left null. The Epos foreign key expects a record
        /// instead of a value. Every other field goes through the base conversion first, then
        /// through a range or membership check for quantities, types, statuses, shipment types and
        /// order types. Out keeps the converted value even when a later check fails.
        /// </summary>
        public override ValidateResult TryConvert(object In, out object Out)
        {
            ValidateResult Res;
            Out = null;
            if (In == null) { return ValidateResult.Err_Null; }

            // A MyRecMain_Epos record is accepted and reduced to its ID, which skips the base
            // conversion. The shared please-select record and any other input give Err_Type.
            if (p_FldID == FldID_Main.Key_FK_Epos_ID)
            {
                MyRecMain_Epos Epos = In as MyRecMain_Epos;
                if (Epos == null || ReferenceEquals(Epos, MyRecMain_Epos.m_recPleaseSelect)) { return ValidateResult.Err_Type; }
                Out = Epos.p_ID;
                return ValidateResult.OK;
            }

            // Any base conversion error is returned unchanged, and the field checks below then do
            // not run.
            if ((Res = base.TryConvert(In, out Out)) != ValidateResult.OK) { return Res; }

            switch (p_FldID)
            {
                // Out is cast to int here, so the base conversion must yield an int for these
                // fields. For example, 10000 passes and 10001 fails.
                case FldID_Main.Key_Quantity:
                case FldID_Main.Cyl_Quantity:
                    if ((int)Out < m_MinQuantityInt || (int)Out > m_MaxQuantityInt) { return ValidateResult.Err_Range_Quantity; }
                    break;
                case FldID_Main.Suiting_Type:
                case FldID_Main.KeySuiting_Type:
                case FldID_Main.CylSuiting_Type:
                    switch (p_FldID)
                    {
                        case FldID_Main.KeySuiting_Type: if (MyFldValues.IsKeySuitingType((SuitingType)Out) == false) { return ValidateResult.Err_Type; } break;
                        case FldID_Main.CylSuiting_Type: if (MyFldValues.IsCylSuitingType((SuitingType)Out) == false) { return ValidateResult.Err_Type; } break;
                        case FldID_Main.Suiting_Type: break;
                        default: return ValidateResult.Err;
                    }
                    break;
                // Type and status enums are checked against the subsets MyFldValues allows;
                // KeySuiting_Type, for example, accepts only values that IsKeySuitingType
                // approves. Suiting_Type accepts any value the base conversion produced.
                case FldID_Main.Key_Type: if (MyFldValues.IsKeyType((KeyType)Out) == false) { return ValidateResult.Err_Type; } break;
                case FldID_Main.Cyl_Type: if (MyFldValues.IsCylType((CylType)Out) == false) { return ValidateResult.Err_Type; } break;
                case FldID_Main.Order_Status:
                case FldID_Main.Key_Status:
                case FldID_Main.Cyl_Status:
                    switch (p_FldID)
                    {
                        case FldID_Main.Key_Status: if (MyFldValues.IsKeyStatus((Status)Out) == false) { return ValidateResult.Err_Type; } break;
                        case FldID_Main.Cyl_Status: if (MyFldValues.IsCylStatus((Status)Out) == false) { return ValidateResult.Err_Type; } break;
                        case FldID_Main.Order_Status: if (MyFldValues.IsOrdStatus((Status)Out) == false) { return ValidateResult.Err_Type; } break;
                        default: return ValidateResult.Err;
                    }
                    break;
                case FldID_Main.Order_ShipmentType:     if (MyFldValues.IsShipmentType(       (ShipmentType)Out) == false) { return ValidateResult.Err_Type; } break;
                case FldID_Main.Order_Type:             if (MyFldValues.IsOrderType(          (OrderType)Out)    == false) { return ValidateResult.Err_Type; } break;
            }
            return ValidateResult.OK;
        }

        /// <summary>
        /// Reads the control's value with MyValidate.ReadValueFromCtrl and runs TryConvert. It
        /// packs the result, the field label, the formatted message, the control and the converted
        /// value into one item. FormatErrMsg is called for every result, OK included.
        /// </summary>
        public MyValidateItem Read(Control Ctrl, ValidateFlag flag)
        {
            object Out;
            ValidateResult Res = TryConvert(MyValidate.ReadValueFromCtrl(Ctrl, flag), out Out);
            return new MyValidateItem(Res, p_Text, FormatErrMsg(Res), Ctrl, Out);
        }

        /// <summary>
        /// Turns a result into localized text. Err_StrLen reports the dimension minus one, so 150
        /// gives [149]. Range errors show their bounds, and any other result shows its enum name
        /// after the error prefix.
        /// </summary>
        public string FormatErrMsg(ValidateResult Res)
        {
            switch (Res)
            {
                case ValidateResult.Err_StrLen:         return MyCult.GetStr_Format("{0} [{1}]", StrID.TxtLen_Invalid, p_ColDimension - 1);
                case ValidateResult.Err_Range_DateTime: return MyCult.GetStr_Format("{0} [{1}..{2}]", StrID.Err_Range, m_MinDt.ToShortDateString(), m_MaxDt.ToShortDateString());
                case ValidateResult.Err_Range_Quantity: return MyCult.GetStr_Format("{0} [{1}..{2}]", StrID.Err_Range, m_MinQuantityInt, m_MaxQuantityInt);
                case ValidateResult.Err_Type:           return MyCult.GetStr(StrID.Err_Value);
                default: return MyCult.GetStr_Format("{0}: {1}", StrID.Error, Res.ToString());
            }
        }
        /// <summary>
        /// Second validation path, working with MyValidationItem and ValidationRes. The item is
        /// created with OK, an empty message and the raw input. Each type-class branch either
        /// stores the value parsed by MyValidation.TryParse or sets an error result, and adds a
        /// message for length and range errors. A failing branch does not reassign the value.
        /// </summary>
        public MyValidationItem ConvertAndCheckValue(object ValueIn)
        {
            MyValidationItem VItem = new MyValidationItem(null, p_Text, ValidationRes.OK, string.Empty, ValueIn);
            switch (p_TypeClass)
            {
                // Image fields must parse as a Bitmap; on success the bitmap replaces the raw
                // input.
                case FldTypeClass.Image:
                    Bitmap Bmp; if (MyValidation.TryParse<Bitmap>(ValueIn, out Bmp) == true) { VItem.m_Value = Bmp as object; }
                    else { VItem.m_Res = ValidationRes.Err_Type; }
                    break;
                case FldTypeClass.String_FixLen:
                case FldTypeClass.String_VarLen:
                    // String fields must be declared as string and parse as one. A positive
                    // dimension sets the limit: dimension 150 accepts 149 characters and rejects
                    // 150. Dimension 0 means no limit.
                    string s; if (p_Type != typeof(string) || MyValidation.TryParse<string>(ValueIn, out s) == false) { VItem.m_Res = ValidationRes.Err_Type; }
                    else if (p_ColDimension > 0 && s.Length >= p_ColDimension) { VItem.m_Res = ValidationRes.Err_StringLen; VItem.m_Msg = MyCult.GetStr_Format("{0} [{1}]", StrID.TxtLen_Invalid, p_ColDimension - 1); }
                    else
                    {
                        VItem.m_Value = s;
                    }
                    break;
                // All three date type classes parse the input first; the range rule then depends
                // on the type class.
                case FldTypeClass.DateTime:
                case FldTypeClass.DateTime_EmptyAllowed:
                case FldTypeClass.DateTime_Auto:
                    DateTime dt;
                    if (MyValidation.TryParse<DateTime>(ValueIn, out dt) == true)
                    {
                        Boolean IsCheckOk = false;
                        switch (p_TypeClass)
                        {
                            // Empty-allowed dates accept DateTime.MaxValue as well as the
                            // m_MinDt..m_MaxDt range. Plain and auto dates accept only the range,
                            // so DateTime.MaxValue fails for them.
                            case FldTypeClass.DateTime_EmptyAllowed: IsCheckOk = (dt == DateTime.MaxValue || (dt >= m_MinDt && dt <= m_MaxDt)); break;
                            case FldTypeClass.DateTime:
                            case FldTypeClass.DateTime_Auto: IsCheckOk = dt >= m_MinDt && dt <= m_MaxDt; break;
                            default: throw new Exception();
                        }
                        if (IsCheckOk) { VItem.m_Value = dt; }
                        else { VItem.m_Res = ValidationRes.Err_Range_DateTime; VItem.m_Msg = MyCult.GetStr_Format("{0} [{1}..{2}]", StrID.Err_Range, m_MinDt.ToShortDateString(), m_MaxDt.ToShortDateString()); }
                    }
                    else { VItem.m_Res = ValidationRes.Err_Type; }
                    break;
                // Integers must parse; only the two quantity fields get an extra check.
                case FldTypeClass.Int:
                    int i; if (MyValidation.TryParse<int>(ValueIn, out i) == true)
                    {
                        switch (p_FldID)
                        {
                            case FldID_Main.Key_Quantity:
                            // In this path only negative quantities are rejected, and the message
                            // shows the bounds 0 and 10000.
                            case FldID_Main.Cyl_Quantity: if (i < 0) { VItem.m_Res = ValidationRes.Err_Range_Int; VItem.m_Msg = MyCult.GetStr_Format("{0} [{1}..{2}]", StrID.Err_Range, 0, 10000); } break;
                        }
                        if (VItem.m_Res == ValidationRes.OK) { VItem.m_Value = (int)i; }
                    }
                    else { VItem.m_Res = ValidationRes.Err_Type; }
                    break;
                // Enum fields with a dedicated case parse into their enum and then pass a
                // MyFldValues subset check. Suiting_Type skips the subset check.
                case FldTypeClass.Int_Enum:
                    switch (p_FldID)
                    {
                        case FldID_Main.Suiting_Type:
                        case FldID_Main.KeySuiting_Type:
                        case FldID_Main.CylSuiting_Type:
                            SuitingType Sui; 
                            Boolean IsOk = MyValidation.TryParse<SuitingType>(ValueIn, out Sui);
                            if (IsOk) 
                            {
                                switch (p_FldID)
                                {
                                    case FldID_Main.KeySuiting_Type: IsOk = MyFldValues.IsKeySuitingType(Sui); break;
                                    case FldID_Main.CylSuiting_Type: IsOk = MyFldValues.IsCylSuitingType(Sui); break;
                                    case FldID_Main.Suiting_Type: break;
                                    default: throw new Exception();
                                }                                
                            }
                            if (IsOk) { VItem.m_Value = Sui; } else { VItem.m_Res = ValidationRes.Err_Type; } 
                            break;
                        case FldID_Main.Order_Status:
                        case FldID_Main.Key_Status:
                        case FldID_Main.Cyl_Status:
                            Status Status;
                            IsOk = MyValidation.TryParse<Status>(ValueIn, out Status);
                            if (IsOk)
                            {
                                switch (p_FldID)
                                {
                                    case FldID_Main.Key_Status: IsOk = MyFldValues.IsKeyStatus(Status); break;
                                    case FldID_Main.Cyl_Status: IsOk = MyFldValues.IsCylStatus(Status); break;
                                    case FldID_Main.Order_Status: IsOk = MyFldValues.IsOrdStatus(Status); break;
                                    default: throw new Exception();
                                }
                            }
                            if (IsOk) { VItem.m_Value = Status; } else { VItem.m_Res = ValidationRes.Err_Type; }
                            break;
                        case FldID_Main.Order_ShipmentType:
                            ShipmentType ShippingT; if (MyValidation.TryParse<ShipmentType>(ValueIn, out ShippingT) && MyFldValues.IsShipmentType(ShippingT) == true) { VItem.m_Value = ShippingT as object; } else { VItem.m_Res = ValidationRes.Err_Type; }
                            break;
                        case FldID_Main.Order_Type:
                            OrderType Ot; if (MyValidation.TryParse<OrderType>(ValueIn, out Ot) && MyFldValues.IsOrderType(Ot) == true) { VItem.m_Value = Ot as object; } else { VItem.m_Res = ValidationRes.Err_Type; }
                            break;
                        // Enum fields without a dedicated case are parsed as plain object. On an
                        // internal workstation a message box also names the field, whatever the
                        // parse result.
                        default:
                            object o; if (MyValidation.TryParse<object>(ValueIn, out o) == true) { VItem.m_Value = o; }
                            else { VItem.m_Res = ValidationRes.Err_Type; }
                            if (MyEnvironment.p_IsWorkstation_Intern) { MessageBox.Show("Fld not supported: " + p_FldID.ToString()); }
                            break;
                    }
                    break;
                case FldTypeClass.Guid:
                    Guid Guid; if (MyValidation.TryParse<Guid>(ValueIn, out Guid)) { VItem.m_Value = Guid; } else { VItem.m_Res = ValidationRes.Err_Type; }
                    break;
                case FldTypeClass.Float:
                    float f; if (MyValidation.TryParse<float>(ValueIn, out f)) { VItem.m_Value = f as object; } else { VItem.m_Res = ValidationRes.Err_Type; }
                    break;
                // Unsupported type classes leave the item as it was created and only show a debug
                // message.
                default:
                    MyEnvironment.ShowDebugMsgBox(string.Format("Type not supported: {0} {1}", p_TypeClass, this));
                    break;
            }
            return VItem;
        }

        /// <summary>
        /// Presets the out value and then returns the base conversion unchanged.
        /// </summary>
        public override bool TryConvertFromString(string s, out object Value)
        {  
            Value = null;
            return base.TryConvertFromString(s, out Value);
        }

        /// <summary>
        /// Lists the quantity, deposit and balance fields that count as sums when consolidating;
        /// every other field returns false.
        /// </summary>
        public bool p_IsConsolidateSumFld
        {
            get
            {
                switch (p_FldID)
                {
                    case FldID_Main.Build_CylQuantity:
                    case FldID_Main.Build_CylKeyQuantity:
                    case FldID_Main.Person_Deposit:
                    case FldID_Main.Person_BalanceRest:
                    case FldID_Main.Person_Balance:
                    case FldID_Main.Person_KeyQuantity:
                    case FldID_Main.Key_Quantity:
                    case FldID_Main.Key_Deposit:
                    case FldID_Main.Cyl_Quantity:
                    case FldID_Main.Cyl_KeyQuantity_VirtDisp:
                        return true;

                    default: return false;
                }
            }
        }
        /// <summary>
        /// Integer, enum, foreign-key and float fields align right. Every other type class aligns
        /// left, except the virtual key quantity display field.
        /// </summary>
        public FldMain_Alignment p_Alignment
        {
            get
            {
                switch (p_TypeClass)
                {
                    case FldTypeClass.Int:
                    case FldTypeClass.Int_Enum:
                    case FldTypeClass.Int_ForeignKey: 
                    case FldTypeClass.Float: 
                        return FldMain_Alignment.Right;
                    default:
                        if (p_IsVirtual && p_FldID == FldID_Main.Cyl_KeyQuantity_VirtDisp) { return FldMain_Alignment.Right; }
                        return FldMain_Alignment.Left;
                }
            }
        }
        /// <summary>
        /// Decides editability in the main mask in three steps, and their order matters. Structural
        /// flags make a field read-only first. Then three virtual display fields are declared
        /// editable although they are virtual. Finally, virtual fields and the IDs in
        /// m_Hash_MainMask_ReadOnly are read-only. For example, Key_Epos_VirtDisp is virtual but
        /// returns false, while Key_LockSys_VirtDisp returns true.
        /// </summary>
        public Boolean IsReadOnly_MainMask()
        {
            if (p_IsPrimaryKey || p_IsImportDate || p_IsGuid || p_IsLastUpd || p_IsLastUser || p_IsProtectType) { return true; }
            switch (p_FldID)
            {
                case FldID_Main.Key_Epos_VirtDisp:
                case FldID_Main.KeySuiting_Unique_VirtDisp:
                case FldID_Main.CylSuiting_Unique_VirtDisp: return false;
                default: break;
            }
            return p_IsVirtual || m_Hash_MainMask_ReadOnly.Contains(p_FldID);
        }
        /// <summary>
        /// Returns false for any record that DbM.IsProtected_Rec reports as unprotected. For a
        /// protected record, only the listed lock system, key and cylinder fields become read-only;
        /// all other fields stay editable.
        /// </summary>
        public Boolean IsReadOnly_Protect(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            if (DbM.IsProtected_Rec(Rec) == false) { return false; }
            switch (p_FldID)
            {
                case FldID_Main.LockSys_Number:
                case FldID_Main.LockSys_Info_SysType_Virt:
                case FldID_Main.LockSys_Info_PlanningType_Virt:

                case FldID_Main.Key_FK_LockSys_ID:
                case FldID_Main.Key_FK_Suiting_ID:
                case FldID_Main.Key_Quantity:
                case FldID_Main.Key_ContNo:
                case FldID_Main.Key_ElecNo:
                case FldID_Main.Key_ElecDesc:
                case FldID_Main.Key_Suiting_VirtDisp:

                case FldID_Main.Cyl_FK_LockSys_ID:
                case FldID_Main.Cyl_FK_SuitingA_ID:
                case FldID_Main.Cyl_FK_SuitingB_ID:
                case FldID_Main.Cyl_Quantity:
                case FldID_Main.Cyl_ElecDescA:
                case FldID_Main.Cyl_ElecDescB:
                case FldID_Main.Cyl_Suiting_VirtDisp:
                case FldID_Main.Cyl_Suiting_VirtDispA:
                case FldID_Main.Cyl_Suiting_VirtDispB:
                case FldID_Main.Cyl_ElecDesc_VirtDisp:
                case FldID_Main.KeySuiting_Unique_VirtDisp:
                case FldID_Main.CylSuiting_Unique_VirtDisp: return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a field to the field with the same suffix in another table by replacing the part
        /// before the first underscore; CylSuiting_Desc mapped to Suiting gives Suiting_Desc.
        /// Returns null when no such enum name exists. The name must contain an underscore, because
        /// IndexOf would return -1 and Substring(-1) throws.
        /// </summary>
        public MyFldMain MapSuitingFld(TblID_Main TblID_MapToThis)
        {
            string sFldSrc = p_FldID.ToString();
            string sFldDest;

            int i = sFldSrc.IndexOf("_");
            string sTblDest = TblID_MapToThis.ToString();

            sFldDest = sFldSrc.Substring(i);
            sFldDest = sTblDest + sFldDest;

            FldID_Main FldID;
            if (MyTools.TryConvert2Enum<FldID_Main>(sFldDest, out FldID) == false) { return null; } // no fld maped...
            return MyFldMain.Get(FldID);
        }

        /// <summary>
        /// Resolves the built-in label. An explicit table of StrID values or literal text per ID
        /// comes first, then labels from the flags, then patterns in the name after the first
        /// underscore, and as a last resort the raw enum name. The result goes to MyCult.GetStr_Obj
        /// with the culture and flag.
        /// </summary>
        public string GetText_Default(MyCult Cult, GetStrFlag flag)
        {
            object Txt = null;
            switch (p_FldID)
            {
                case FldID_Main.NoTbl_Consolidate: Txt = StrID.Operator; break;
                case FldID_Main.NoTbl_Desc: Txt = StrID.Text; break;
                case FldID_Main.NoTbl_DocuActive: Txt = StrID.Use; break;
                case FldID_Main.NoTbl_Fld_Active: Txt = MyCult.GetStr_Format("{0} - {1}", StrID.Field, StrID.Active); break;
                case FldID_Main.NoTbl_Fld_FixMain:
                case FldID_Main.NoTbl_Fld_FixCon:
                case FldID_Main.NoTbl_Fld_FixKeyLink:
                case FldID_Main.NoTbl_Fld_Frozen: Txt = string.Empty; break;
                case FldID_Main.NoTbl_Fld_NotActive: Txt = MyCult.GetStr_Format("{0} - {1}", StrID.Field, StrID.Not_Active); break;
                case FldID_Main.NoTbl_Tbl_Active: Txt = MyCult.GetStr_Format("{0} - {1}", StrID.Module, StrID.Active); break;
                case FldID_Main.NoTbl_Tbl_NotActive: Txt = MyCult.GetStr_Format("{0} - {1}", StrID.Module, StrID.Not_Active); break;
                case FldID_Main.NoTbl_Fld: Txt = StrID.Field; break;
                case FldID_Main.NoTbl_PlaceHolder_Col2: Txt = StrID.Field; break;
                case FldID_Main.NoTbl_Validate_Col1: Txt = StrID.Field; break;
                case FldID_Main.NoTbl_Status: Txt = StrID.Status; break;
                case FldID_Main.NoTbl_Error: Txt = string.Empty; break;
                case FldID_Main.NoTbl_SortDirection: Txt = StrID.SortOrder; break;
                case FldID_Main.NoTbl_SortFunction: Txt = StrID.Function; break;
                case FldID_Main.NoTbl_Tbl: Txt = StrID.Module; break;

                case FldID_Main.NoTbl_PleaseSelect: Txt = StrID.PleaseSelect; break;

                case FldID_Main.NoTbl_PlaceHolder_Col1: Txt = StrID.Category; break;
                case FldID_Main.NoTbl_Validate_Col2: Txt = StrID.Text; break;

                case FldID_Main.LockSys_Info_SysType_Virt: Txt = StrID.LockSys_System; break; // ATTENTION: WHEN CHG: CHECK IMPORT
                case FldID_Main.LockSys_Number: Txt = StrID.LockSys_Number; break;
                case FldID_Main.LockSys_SystemDesc: Txt = StrID.LockSys_SystemDesc; break;
                case FldID_Main.LockSys_Info_PlanningType_Virt: Txt = StrID.PlanningType; break;
                case FldID_Main.LockSys_Info_Location_Virt: Txt = StrID.Location; break;
                case FldID_Main.KeySuiting_Number:
                case FldID_Main.CylSuiting_Number: Txt = StrID.Suiting_Number; break;
                case FldID_Main.KeySuiting_SpecDesc:
                case FldID_Main.CylSuiting_SpecDesc: Txt = StrID.Suiting_SpecDesc; break;
                case FldID_Main.KeySuiting_Style:
                case FldID_Main.CylSuiting_Style: Txt = StrID.Suiting_Style; break;
                case FldID_Main.LockSys_Style: Txt = StrID.Locksys_Style; break;
                case FldID_Main.LockSys_SystemCode: Txt = StrID.LockSys_SystemCode; break;
                case FldID_Main.LockSys_SystemInfo: Txt = StrID.LockSys_SystemInfo; break;
                case FldID_Main.LockSys_Brand: Txt = StrID.LockSys_Brand; break;
                case FldID_Main.LockSys_SecurityCard: Txt = StrID.LockSys_SecurityCard; break;
                case FldID_Main.LockSys_ObjNumber: Txt = StrID.LockSys_ObjNumber; break;
                case FldID_Main.LockSys_Feature: Txt = StrID.LockSys_Feature_p; break;
                case FldID_Main.LockSys_ObjName1: Txt = StrID.LockSys_ObjName1; break;
                case FldID_Main.LockSys_ObjName2: Txt = StrID.LockSys_ObjName2; break;
                case FldID_Main.LockSys_ObjAddr1: Txt = StrID.LockSys_ObjAddr1; break;
                case FldID_Main.LockSys_ObjAddr2: Txt = StrID.LockSys_ObjAddr2; break;
                case FldID_Main.LockSys_ObjPostCode: Txt = StrID.LockSys_ObjPostCode; break;
                case FldID_Main.LockSys_ObjPlace: Txt = StrID.LockSys_ObjPlace; break;
                case FldID_Main.LockSys_ObjCountry: Txt = StrID.LockSys_ObjCountry; break;
                case FldID_Main.LockSys_VirtDisp:
                case FldID_Main.Order_LockSys_VirtDisp: 
                case FldID_Main.Key_FK_LockSys_ID:
                case FldID_Main.Key_LockSys_VirtDisp:
                case FldID_Main.Cyl_FK_LockSys_ID:
                case FldID_Main.Cyl_LockSys_VirtDisp:
                case FldID_Main.JourKey_LockSys_VirtDisp:
                case FldID_Main.JourCyl_LockSys_VirtDisp: Txt = StrID.LockSys; break;
                case FldID_Main.Key_Quantity:
                case FldID_Main.Cyl_Quantity: Txt = StrID.Quantity; break;
                case FldID_Main.Key_CustomerMatNo:
                case FldID_Main.Cyl_CustomerMatNo: Txt = StrID.CustomerMatNo; break;
                case FldID_Main.LockSys_FirstOrderDate: Txt = StrID.FirstOrderDate; break;
                case FldID_Main.LockSys_ObjectCategory:
                case FldID_Main.JourKey_LockSys_ObjectCategory:
                case FldID_Main.JourCyl_LockSys_ObjectCategory: Txt = StrID.ObjectCategorie; break;

                case FldID_Main.Cyl_KeyQuantityA:
                case FldID_Main.Cyl_KeyQuantityB:
                case FldID_Main.Cyl_KeyQuantity_VirtDisp:           Txt = StrID.Quantity_Key; break;

                case FldID_Main.Order_Status:
                case FldID_Main.Key_Status: 
                case FldID_Main.Cyl_Status: Txt = StrID.Status; break;
                case FldID_Main.Key_User: Txt = StrID.User; break;
                case FldID_Main.Order_LastStatUpd:
                case FldID_Main.Key_LastStatUpd: 
                case FldID_Main.Cyl_LastStatUpd: Txt = StrID.StatChg_Date; break;
                case FldID_Main.Order_LastStatUser: 
                case FldID_Main.Key_LastStatUser:
                case FldID_Main.Cyl_LastStatUser: 
                case FldID_Main.JourKey_StatUser:
                case FldID_Main.JourCyl_StatUser:
                case FldID_Main.JourOrd_StatUser: Txt = StrID.StatChg_Through; break;
                case FldID_Main.Key_FK_Epos_ID:
                case FldID_Main.Key_Epos_VirtDisp: Txt = StrID.Epos; break;

                case FldID_Main.Key_Article:
                case FldID_Main.Key_Article_VirtDisp:
                case FldID_Main.Cyl_Article:
                case FldID_Main.Cyl_Article_VirtDisp:
                case FldID_Main.JourKey_Key_Article:
                case FldID_Main.JourKey_Key_Article_VirtDisp:
                case FldID_Main.JourCyl_Cyl_Article:
                case FldID_Main.JourCyl_Cyl_Article_VirtDisp: Txt = StrID.Article; break;
                case FldID_Main.Key_ContNo:
                case FldID_Main.Cyl_ContNo: Txt = StrID.KeyCyl_ContNo; break;
                case FldID_Main.Key_Repository: Txt = StrID.Key_Repository; break;
                case FldID_Main.Person_Deposit:
                case FldID_Main.Key_Deposit: Txt = StrID.Deposit; break;
                case FldID_Main.Person_BalanceRest: Txt = StrID.Person_BalanceRest; break;
                case FldID_Main.Build_CylKeyQuantity:
                case FldID_Main.Person_KeyQuantity:
                case FldID_Main.Order_KeyQuantity: Txt = StrID.KeyQuantity; break;
                case FldID_Main.Build_CylQuantity:
                case FldID_Main.Order_CylQuantity: Txt = StrID.CylQuantity; break;
                case FldID_Main.Person_Balance: Txt = StrID.Person_Balance; break;
                case FldID_Main.Key_ElecNo: Txt = StrID.CarrierNo; break;
                case FldID_Main.Cyl_ElecNo: Txt = StrID.ElecNo; break;
                case FldID_Main.Key_ElecDesc:
                case FldID_Main.Cyl_ElecDescA:
                case FldID_Main.Cyl_ElecDescB:
                case FldID_Main.Cyl_ElecDesc_VirtDisp: Txt = StrID.ElecDesc; break;

                case FldID_Main.Key_Desc_VirtDisp:
                case FldID_Main.Epos_Desc: Txt = StrID.Desc; break;
                case FldID_Main.Cyl_Desc_VirtDisp: Txt = StrID.CylSuiting_UniqueName; break;
                case FldID_Main.Person_FirstName: Txt = StrID.FirstName; break;
                case FldID_Main.Person_Name1: Txt = StrID.Name; break;
                case FldID_Main.Person_Name2: Txt = StrID.Name2; break;
                case FldID_Main.Build_Addr1: 
                case FldID_Main.Person_Address1: Txt = StrID.Address; break;
                case FldID_Main.Build_Addr2: 
                case FldID_Main.Person_Address2: Txt = StrID.Addr2; break;
                case FldID_Main.Person_Abreviation: Txt = StrID.Abreviation; break;
                case FldID_Main.Build_Place: 
                case FldID_Main.Person_Place: Txt = StrID.Place; break;
                case FldID_Main.Build_Country: 
                case FldID_Main.Person_Country: Txt = StrID.Country; break;
                case FldID_Main.Build_PostCode: 
                case FldID_Main.Person_PostCode: Txt = StrID.PostCode; break;
                case FldID_Main.Person_PhoneHome: Txt = StrID.Person_PhoneHome; break;
                case FldID_Main.Person_PhoneOffice: Txt = StrID.Person_PhoneOffice; break;
                case FldID_Main.Person_Fax: Txt = StrID.Fax; break;
                case FldID_Main.Person_Email: Txt = StrID.EMail; break;
                case FldID_Main.Person_Salutation: Txt = StrID.Salutation; break;
                case FldID_Main.Person_Title: Txt = StrID.Title; break;
                case FldID_Main.Person_WebAddress: Txt = StrID.WebAddress; break;
                case FldID_Main.Person_Company: Txt = StrID.Company; break;
                case FldID_Main.Person_Department: Txt = StrID.Person_Department; break;
                case FldID_Main.Person_Function: Txt = StrID.Person_Function; break;
                case FldID_Main.Person_StaffNumber: Txt = StrID.Person_StaffNumber; break;
                case FldID_Main.Person_Picture: Txt = StrID.Picture; break;

                case FldID_Main.Build_DoorNumber:
                case FldID_Main.Cyl_DoorNumber: Txt = StrID.DoorNumber; break;
                case FldID_Main.Build_Desc: Txt = StrID.Door_Desc; break;
                case FldID_Main.Build_RoomDescA:
                case FldID_Main.Build_RoomDescB:
                case FldID_Main.Build_RoomDesc_VirtDisp: 
                case FldID_Main.Cyl_RoomDescA:
                case FldID_Main.Cyl_RoomDescB:
                case FldID_Main.Cyl_RoomDesc_VirtDisp: Txt = StrID.RoomDesc; break;
                case FldID_Main.Cyl_Desc:            
                case FldID_Main.JourCyl_Cyl_Desc: Txt = StrID.CylDesc; break;
                case FldID_Main.Key_Desc:            
                case FldID_Main.JourKey_Key_Desc: Txt = StrID.KeyDesc; break;
                case FldID_Main.Build_RoomNumber: Txt = StrID.Door_RoomNumber; break;
                case FldID_Main.Build_Renter1: Txt = StrID.Door_Renter1; break;
                case FldID_Main.Build_Renter2: Txt = StrID.Door_Renter2; break;
                case FldID_Main.Build_Level: Txt = StrID.Door_Level; break;
                case FldID_Main.Build_ObjName1: Txt = StrID.Door_ObjName1; break;
                case FldID_Main.Build_ObjName2: Txt = StrID.Door_ObjName2; break;
                case FldID_Main.Suiting_Type:
                case FldID_Main.KeySuiting_Type:
                case FldID_Main.CylSuiting_Type: Txt = StrID.Suiting_Type; break;
                case FldID_Main.Suiting_Desc: 
                case FldID_Main.KeySuiting_Desc:
                case FldID_Main.CylSuiting_Desc: Txt = StrID.Desc; break;

                case FldID_Main.Key_Suiting_VirtDisp:
                case FldID_Main.Cyl_Suiting_VirtDisp:
                case FldID_Main.Cyl_Suiting_VirtDispA:
                case FldID_Main.Cyl_Suiting_VirtDispB:
                case FldID_Main.Suiting_Unique_VirtDisp:
                case FldID_Main.KeySuiting_Unique_VirtDisp: 
                case FldID_Main.CylSuiting_Unique_VirtDisp:
                case FldID_Main.JourKey_KeySuiting_Unique_VirtDisp:
                case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispA:
                case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispB: Txt = StrID.Suiting; break;
                case FldID_Main.KeySuiting_Sum1: Txt = StrID.KeySuiting_Sum1; break;
                case FldID_Main.CylSuiting_Sum1: Txt = StrID.CylSuiting_Sum1; break;
                case FldID_Main.KeySuiting_Sum2: Txt = StrID.KeySuiting_Sum2; break;
                case FldID_Main.CylSuiting_Sum2: Txt = StrID.CylSuiting_Sum2; break;
                case FldID_Main.KeySuiting_Sum3: Txt = StrID.KeySuiting_Sum3; break;
                case FldID_Main.CylSuiting_Sum3: Txt = StrID.CylSuiting_Sum3; break;
                case FldID_Main.KeySuiting_Sum4: Txt = StrID.KeySuiting_Sum4; break;
                case FldID_Main.CylSuiting_Sum4: Txt = StrID.CylSuiting_Sum4; break;
                case FldID_Main.KeySuiting_Sum5: Txt = StrID.KeySuiting_Sum5; break;
                case FldID_Main.CylSuiting_Sum5: Txt = StrID.CylSuiting_Sum5; break;
                case FldID_Main.KeySuiting_Sum6: Txt = StrID.KeySuiting_Sum6; break;
                case FldID_Main.CylSuiting_Sum6: Txt = StrID.CylSuiting_Sum6; break;

                case FldID_Main.Epos_Sum1: Txt = StrID.Epos_Sum1; break;
                case FldID_Main.Order_SubCont_Billing:
                case FldID_Main.Order_Billing_VirtDisp: Txt = StrID.Billing_Addr; break;
                case FldID_Main.Order_SubCont_Recipient:
                case FldID_Main.Order_Recipient_VirtDisp: Txt = StrID.Recipient_Addr; break;
                case FldID_Main.Order_SubCont_Sender:
                case FldID_Main.Order_Sender_VirtDisp: Txt = StrID.Sender_Addr; break;
                case FldID_Main.Order_SubCont_Shipping:
                case FldID_Main.Order_Shipping_VirtDisp: Txt = StrID.Shipping_Addr; break;
                case FldID_Main.Order_Type: Txt = StrID.Order_Type; break;
                case FldID_Main.Order_Commission: Txt = StrID.Order_Commission; break;
                case FldID_Main.Order_Number: Txt = StrID.Order_Number; break;
                case FldID_Main.Order_Kind: Txt = StrID.Order_Kind; break;
                case FldID_Main.Order_ShipmentNote: Txt = StrID.Order_ShipmentNote; break;
                case FldID_Main.Order_ShipperNumber: Txt = StrID.Order_ShipperNumber; break;
                case FldID_Main.Order_ContactPerson: Txt = StrID.Order_ContactPerson; break;
                case FldID_Main.Order_ManufacturerNumber: Txt = StrID.Order_ManufacturerNumber; break;
                case FldID_Main.Order_DeliveryDate: Txt = StrID.Order_DeliveryDate; break;
                case FldID_Main.Order_Date: Txt = StrID.Order_Date; break;
                case FldID_Main.Order_Date_Target: Txt = StrID.Order_Date_Target; break;
                case FldID_Main.Order_Responsible: Txt = StrID.Order_Responsible; break;
                case FldID_Main.Order_ShipmentType: Txt = StrID.Order_ShipmentType; break;
                case FldID_Main.Order_CustID: Txt = StrID.Order_CustID; break;
                case FldID_Main.Order_Manufacturer: Txt = StrID.Order_Manufacturer; break;
                case FldID_Main.Order_Con: Txt = StrID.Order; break;
                case FldID_Main.Key_Con: Txt = StrID.Key; break;
                case FldID_Main.Cyl_Con: Txt = StrID.Cyl; break;
                case FldID_Main.Build_Con: Txt = StrID.Build; break;
                case FldID_Main.Person_Con: Txt = StrID.Pers; break;
                case FldID_Main.JourKey_Activity:
                case FldID_Main.JourCyl_Activity:
                case FldID_Main.JourOrd_Activity: Txt = StrID.Activity; break;
                case FldID_Main.JourKey_Comment:
                case FldID_Main.JourCyl_Comment:
                case FldID_Main.JourOrd_Comment: Txt = StrID.Comment; break;
                case FldID_Main.JourKey_Date:
                case FldID_Main.JourCyl_Date:
                case FldID_Main.JourOrd_Date: Txt = StrID.DateAndTime; break;
                case FldID_Main.JourKey_StatusOld:
                case FldID_Main.JourCyl_StatusOld:
                case FldID_Main.JourOrd_StatusOld: Txt = StrID.StatusOld; break;
                case FldID_Main.JourKey_StatusNew:
                case FldID_Main.JourCyl_StatusNew:
                case FldID_Main.JourOrd_StatusNew: Txt = StrID.StatusNew; break;
                case FldID_Main.Suiting_Con: Txt = StrID.Suiting; break;
                case FldID_Main.KeySuiting_Con: Txt = StrID.KeySuiting; break;
                case FldID_Main.CylSuiting_Con: Txt = StrID.CylSuiting; break;
                case FldID_Main.LockSys_Code_Note: 
                case FldID_Main.KeySuiting_Code_Note: 
                case FldID_Main.CylSuiting_Code_Note: Txt = StrID.Code_Note; break;
                case FldID_Main.Cyl_Type:            
                case FldID_Main.JourCyl_Cyl_Type: Txt = StrID.Cyl_Type; break;
                case FldID_Main.Key_Type: 
                case FldID_Main.JourKey_Key_Type: Txt = StrID.Key_Type; break;
                case FldID_Main.Epos_Status: Txt = StrID.Status; break;
                case FldID_Main.Epos_MediaType: Txt = StrID.EposMediaType; break;
                case FldID_Main.NoTbl_RadioBtn: Txt = StrID.Side; break;
                default:
                    // Flag labels are tried in a fixed order, so the first matching flag decides
                    // the label.
                    if (p_IsNote) { Txt = StrID.Note; }
                    else if (p_IsImportDate) { Txt = StrID.Import_Date; }
                    else if (p_IsGuid) { Txt = StrID.Guid; }
                    else if (p_IsProtectType) { Txt = StrID.Protection; }
                    else if (p_IsLastUser) { Txt = StrID.Chg_Through; }
                    else if (p_IsLastUpd) { Txt = StrID.Chg_Date; }
                    else
                    {
                        // sName keeps the leading underscore: Key_ID gives _ID and Person_UserDef3
                        // gives _UserDef3. That is why the tests below start with an underscore.
                        string sFld = p_FldID.ToString(); string sName;
                        int j = sFld.IndexOf("_"); sName = sFld.Substring(j);

                        // User-defined and code fields take the last character of the name as
                        // their number. _UserDef3 yields the UserDefined text followed by 3, and a
                        // name ending in Code5 yields the Code text followed by 5.
                        if (p_IsUserDef) { Txt = MyCult.GetStr_Format("{0} {1}", Cult, GetStrFlag.NoDbgInfo, StrID.UserDefined, sName[sName.Length - 1]); }
                        else if (p_IsCodeX) { Txt = MyCult.GetStr_Format("{0} {1}", Cult, GetStrFlag.NoDbgInfo, StrID.Code, sName[sName.Length - 1]); }
                        else if (sName.StartsWith("_ID") && p_IsPrimaryKey_Int) { Txt = StrID.ID; }
                        else if (sName.StartsWith("_ReminderDate")) { Txt = StrID.Reminder_Date; }
                        else if (sName.StartsWith("_XmlData")) { Txt = "XML Data"; }
                    }
                    break;
            }
            // No rule matched, so the enum name itself is passed to GetStr_Obj.
            if (Txt == null) { Txt = p_FldID.ToString(); }
            return MyCult.GetStr_Obj(Txt,Cult,flag);
        }
        /// <summary>
        /// Convenience overloads with GetStrFlag.None; the parameterless one passes a null culture.
        /// </summary>
        public string GetText_Default(MyCult cult) { return GetText_Default(cult, GetStrFlag.None); }
        public string GetText_Default() { return GetText_Default(null, GetStrFlag.None); }
        /// <summary>
        /// For user-defined fields outside the Suiting table, a template text takes precedence. It
        /// comes from the template dialog data when useTemp is set and that data exists, or else
        /// from the open database's system record template when it holds an entry for this field
        /// and culture. In all other cases GetText_Default is used, and shortForm selects
        /// RemoveDctSeparator_ABC. A null culture means the current one.
        /// </summary>
        public string GetText(MyCult Cult, Boolean useTemp, Boolean shortForm)
        {
            if (Cult == null) { Cult = MyCultureInfos.Current; }
            if (p_IsUserDef && p_Tbl.p_TblID != TblID_Main.Suiting)
            {
                // A frozen mapping redirects the template lookup to the mapped field.
                MyFldMain QryFld = p_Fld_Frozen == null ? this : p_Fld_Frozen;

                // Searches the description grid for this culture and takes the text of the first
                // row whose field is QryFld.
                if (useTemp && MyDlgData_Template_AllUser.p_Data != null)
                {
                    return ((MyGridRow_DescFld)MyDlgData_Template_AllUser.p_Data.p_DescFldGridDict[Cult].p_Rows.FirstOrDefault(r => ((MyGridRow_DescFld)r).p_Fld == QryFld)).p_Text;
                }
                // Both dictionary levels are checked before indexing, so a missing field or
                // culture falls through to the default text instead of throwing.
                if (DbM_Cluster.M.m_IsOpen && DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_TextFld.ContainsKey(QryFld) && DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_TextFld[QryFld].ContainsKey(Cult)) { return DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_TextFld[QryFld][Cult]; }
            }
            return GetText_Default(Cult, shortForm ? GetStrFlag.RemoveDctSeparator_ABC : GetStrFlag.None);
        }
        /// <summary>
        /// Same lookup as GetText, with template dialog texts allowed and the full form.
        /// </summary>
        public string GetText_Temp(MyCult Cult) { return GetText(Cult, true, false); }
        /// <summary>
        /// Current culture, no template dialog data and the full form.
        /// </summary>
        public string p_Text { get { return GetText(null, false, false); } }
        /// <summary>
        /// Appends " A" or " B" to the label for side fields, checking A first; for example,
        /// Cyl_RoomDescB gets the room description text followed by " B".
        /// </summary>
        public string p_Text_AorB { get { string s = GetText(null, false, false); if (p_IsSideA) { return s + " A"; } if (p_IsSideB) { return s + " B"; } return s; } }
        /// <summary>
        /// Chooses the sort function from the type class: number, date, decimal or text. The
        /// direction is always ascending.
        /// </summary>
        public MyDbMaster<TblID_Main, FldID_Main>.MySortFldB NewSortFld()
        {
            SortFunction Fct;
            SortDirection Dir;
            switch (p_TypeClass)
            {
                case FldTypeClass.Int:
                case FldTypeClass.Int_Enum:
                case FldTypeClass.Int_ForeignKey:
                    Fct = SortFunction.Number; Dir = SortDirection.Ascending;
                    break;
                case FldTypeClass.DateTime:
                case FldTypeClass.DateTime_Auto:
                case FldTypeClass.DateTime_EmptyAllowed:
                    Fct = SortFunction.Date; Dir = SortDirection.Ascending;
                    break;
                case FldTypeClass.Float:
                    Fct = SortFunction.DecimalNumber; Dir = SortDirection.Ascending;
                    break;
                default:
                    Fct = SortFunction.Text; Dir = SortDirection.Ascending;
                    break;
            }
            return new MyDbMaster<TblID_Main, FldID_Main>.MySortFldB(this, Fct, Dir);
        }
        /// <summary>
        /// Depending on T, returns this field, a new sort field, a matrix column or a grid column,
        /// passing 150 to both column constructors. Any other T throws.
        /// </summary>
        public object NewFldItem<T>()
        {
            if (typeof(T) == typeof(MyFldMain)) { return (T)(object)this; }
            else if (typeof(T) == typeof(MyDbMaster<TblID_Main, FldID_Main>.MySortFldB)) { return (T)(object)NewSortFld(); }
            else if (typeof(T) == typeof(MyFldMxCol)) { return (T)(object)new MyFldMxCol(this, 150); }
            else if (typeof(T) == typeof(MyGridCol_Main)) { return (T)(object)MyGridCol_Main.New(this, 150, GridColumnFlag.HasTitelImage); }
            else { throw new Exception(); }
        }
        /// <summary>
        /// Maps a list type to the item kind: grids get grid columns, the matrix gets matrix
        /// columns, the sort lists get sort fields and the other listed types get the field itself.
        /// Unlisted types throw.
        /// </summary>
        public object NewFldItem(MyListType Type)
        {
            switch (Type)
            {
                case MyListType.Grid: return NewFldItem<MyGridCol_Main>();
                case MyListType.Main:
                case MyListType.Con:
                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                case MyListType.Print:
                case MyListType.KeyLink:
                case MyListType.ConsolidateFavorite:
                case MyListType.ConsolidateActive: return NewFldItem<MyFldMain>();
                case MyListType.Matrix: return NewFldItem<MyFldMxCol>();
                case MyListType.SortFavorite:
                case MyListType.SortActive: return NewFldItem<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB>();
                default: throw new Exception();
            }
        }

        /// <summary>
        /// Converts each field into an item of type T through NewFldItem. A null input gives an
        /// empty list.
        /// </summary>
        public static MyList<T1> NewList<T1>(IEnumerable<MyFldMain> Enumerable)
        {
            MyList<T1> List = new MyList<T1>();
            if (Enumerable != null) { foreach (MyFldMain Fld in Enumerable) { List.Add((T1)Fld.NewFldItem<T1>()); } }
            return List;
        }

        /// <summary>
        /// Delegates to MyValidation.Validate_Fld_ByValue and returns only the validation item,
        /// discarding the converted value.
        /// </summary>
        public MyValidationItem IsValid(Object ValueIn)
        {
            object ValueOut;
            MyValidationItem VItem;
            MyValidation.Validate_Fld_ByValue<object>(ValueIn, this, out ValueOut, out VItem);
            return VItem;
        }

        /// <summary>
        /// Returns the three reminder date fields, for persons, keys and cylinders, in that order.
        /// </summary>
        static public MyList<MyFldMain> GetReminderFld()
        {
            return GetList(FldID_Main.Person_ReminderDate, FldID_Main.Key_ReminderDate, FldID_Main.Cyl_ReminderDate);
        }
    }
}
