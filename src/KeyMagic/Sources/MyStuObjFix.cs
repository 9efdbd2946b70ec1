/*
 * Holds the fixed description of one kind of structured object (table id, object type, images,
 * element lists, flag and parse dictionary) and builds MyStuObj instances tied to it. Each NewObj
 * overload passes this descriptor to the MyStuObj constructor, then applies its element/value
 * pairs through SetValue in argument order. The remaining helpers answer questions from the stored
 * fields: which element types count as suiting, whether a flag is set, and which DB or display
 * list applies to a given table.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System;

namespace KeyMagic.Sources
{
    public class MyStuObjFix
    {
        public TblID_Main m_TblID; // ยังคง enum
        public StuObjType m_Type; // ยังคง enum

        public System.Drawing.Image m_img;
        public System.Drawing.Image m_img_sideA;
        public System.Drawing.Image m_img_sideB;

        public StuElemType m_HasObj;

        public MyDictionary<StuElemType, StuElemType> m_Dict_Parse;

        public MyList<StuElemType> m_List_Suiting_Disp;
        public MyList<StuElemType> m_List_KeyCyl_Disp;

        public MyList<StuElemType> m_List_Suiting_DB;
        public MyList<StuElemType> m_List_KeyCyl_DB;

        /// <summary>
        /// Private, so code outside this class can only test it through HasGrpChar.
        /// </summary>
        StuInfoFlag m_Flag;

        public MyStuObjFix(
            TblID_Main TblID,
            StuObjType Type,

            System.Drawing.Image img,
            System.Drawing.Image img_sideA,
            System.Drawing.Image img_sideB,

            StuElemType HasObj,
            StuInfoFlag Flag,

            MyDictionary<StuElemType, StuElemType> Dict_Parse,

            MyList<StuElemType> List_Suiting_Disp,
            MyList<StuElemType> List_Suiting_DB,

            MyList<StuElemType> List_KeyCyl_Disp,
            MyList<StuElemType> List_KeyCyl_DB)
        {
            // Every argument is stored as passed, with no null checks, so any null list or image
            // surfaces only when a caller uses it.
            m_TblID = TblID;
            m_Type = Type;

            m_img = img;
            m_img_sideA = img_sideA;
            m_img_sideB = img_sideB;

            m_HasObj = HasObj;
            m_Flag = Flag;

            m_Dict_Parse = Dict_Parse;

            m_List_Suiting_Disp = List_Suiting_Disp;
            m_List_Suiting_DB = List_Suiting_DB;

            m_List_KeyCyl_Disp = List_KeyCyl_Disp;
            m_List_KeyCyl_DB = List_KeyCyl_DB;
        }

        public MyStuObj NewObj()
        {
            MyStuObj T = new MyStuObj(this);
            return T;
        }

        /// <summary>
        /// The single-pair overload is NewObj() followed by one SetValue call.
        /// </summary>
        public MyStuObj NewObj(StuElemType ElemType1, long l1)
        {
            MyStuObj T = new MyStuObj(this);
            T.SetValue(ElemType1, l1);
            return T;
        }

        /// <summary>
        /// Pairs are applied left to right; if both pairs name the same element type, the second
        /// SetValue runs last.
        /// </summary>
        public MyStuObj NewObj(StuElemType ElemType1, long l1, StuElemType ElemType2, long l2)
        {
            MyStuObj T = new MyStuObj(this);
            T.SetValue(ElemType1, l1);
            T.SetValue(ElemType2, l2);
            return T;
        }

        public MyStuObj NewObj(StuElemType ElemType1, long l1, StuElemType ElemType2, long l2, StuElemType ElemType3, long l3)
        {
            MyStuObj T = new MyStuObj(this);
            T.SetValue(ElemType1, l1);
            T.SetValue(ElemType2, l2);
            T.SetValue(ElemType3, l3);
            return T;
        }

        public MyStuObj NewObj(StuElemType ElemType1, long l1, StuElemType ElemType2, long l2, StuElemType ElemType3, long l3, StuElemType ElemType4, long l4)
        {
            MyStuObj T = new MyStuObj(this);
            T.SetValue(ElemType1, l1);
            T.SetValue(ElemType2, l2);
            T.SetValue(ElemType3, l3);
            T.SetValue(ElemType4, l4);
            return T;
        }

        /// <summary>
        /// For Key_Stu_Free only Elem_Suiting_1 and Elem_Suiting_2 count; for every other object
        /// type every element except Elem_YNK_Index counts, so Elem_Suiting_1 passes in both cases.
        /// </summary>
        public bool IsElemType_Suiting(StuElemType type)
        {
            if (m_Type == StuObjType.Key_Stu_Free)
            {
                switch (type)
                {
                    case StuElemType.Elem_Suiting_1:
                    case StuElemType.Elem_Suiting_2:
                        return true;
                }
                return false;
            }
            return (type != StuElemType.Elem_YNK_Index);
        }

        // helper ตัวเดียว
        public bool HasGrpChar { get { return (m_Flag & StuInfoFlag.HasGrpChar) == StuInfoFlag.HasGrpChar; } }

        /// <summary>
        /// A table for which IsKeyOrCylSuiting returns true gets m_List_Suiting_DB; any other table
        /// gets m_List_KeyCyl_DB.
        /// </summary>
        public MyList<StuElemType> GetList_DB(TblID_Main TblID)
        {
            return (MyTblMain.IsKeyOrCylSuiting(TblID) == false) ? m_List_KeyCyl_DB : m_List_Suiting_DB;
        }

        /// <summary>
        /// Uses the same table test as GetList_DB, so a table gets the display list from the same
        /// suiting or KeyCyl pair as its DB list.
        /// </summary>
        public MyList<StuElemType> GetList_Disp(TblID_Main TblID)
        {
            return (MyTblMain.IsKeyOrCylSuiting(TblID) == false) ? m_List_KeyCyl_Disp : m_List_Suiting_Disp;
        }

    } // class MyStuObjFix
}
