/*
 * Supplies the data behind a matrix that crosses cylinder-side records with key-side records.
 * Subclasses provide the sorted dictionaries, lists and text for each record view, plus loading,
 * sorting and adding of suiting records. GetCrossInfo takes a row record and a column record with
 * their view types. Assign sorts each one into a cylinder, key, cylinder-suiting or key-suiting
 * slot. GetSign then turns the two suiting records into a cross sign, and everything is passed to
 * the subclass's Cross_GetInfo. Cross_Set reports changes back through RecChanged_Synch.
 */
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Threading;

namespace CommonControls
{
    public abstract class MyMxData
    {
        public abstract MxLoadDataType p_LoadDataType { get; }
        public abstract bool HasE { get; }
        public abstract bool Protected { get; set; }

        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_KeySuiting { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_KeySuitingWithoutTrueE { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_KeySuitingRot { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_CylSuiting { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_CylSuitingRot { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_Key { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_KeyPacked { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_KeyWithoutTrueE { get; }
        public abstract MySortedDictionary<int, IMyMatrixRec> p_Dict_KeyPackedWithoutTrueE { get; }
        public abstract MyList<IMyMatrixRec> p_List_Cyl { get; }
        public abstract MyList<IMyMatrixRec> p_List_CylPacked { get; }
        public abstract string p_Text_KeySuiting { get; }
        public abstract string p_Text_CylSuiting { get; }
        public abstract string p_Text_Key { get; }
        public abstract string p_Text_Cyl { get; }

        public abstract void ReloadInitialMatrix();
        public abstract void RecChanged_Synch(MxChangeType type, IMyMatrixRec rec);
        public abstract void AddCylSuiting(object Rec, MyForm_Worker Worker);
        public abstract void AddKeySuiting(object Rec, MyForm_Worker Worker);
        public abstract void Sort(MyForm_Worker Worker);
        public abstract MxCrossInfo Cross_GetInfo(MxCrossSign Sign, IMyMatrixRec_KeyOrCyl Cyl, IMyMatrixRec_KeyOrCyl Key, IMyMatrixRec_Suiting CylSuiting, IMyMatrixRec_Suiting KeySuiting);

        /// <summary>
        /// The base version stores nothing and ignores Set. It only reports Cross_Changed for the
        /// cylinder suiting and then for the key suiting, so subclasses that keep the cross state
        /// must do so themselves.
        /// </summary>
        public virtual void Cross_Set(IMyMatrixRec_Suiting CylSuiting, IMyMatrixRec_Suiting KeySuiting, bool Set)
        {
            RecChanged_Synch(MxChangeType.Cross_Changed, CylSuiting);
            RecChanged_Synch(MxChangeType.Cross_Changed, KeySuiting);
        }

        /// <summary>
        /// The row is assigned before the column, so if both fall into the same slot the column's
        /// record wins. Slots that neither fills stay null. Example: a Cyl row with a KeySuiting
        /// column fills cyl and cylSuiting from the row and keySuiting from the column, leaving key
        /// null.
        /// </summary>
        public MxCrossInfo GetCrossInfo(MxDataType RowType, IMyMatrixRec Row, MxDataType ColType, IMyMatrixRec Col)
        {
            IMyMatrixRec_KeyOrCyl cyl = null, key = null;
            IMyMatrixRec_Suiting cylSuiting = null, keySuiting = null;

            Assign(RowType, Row, ref cyl, ref key, ref cylSuiting, ref keySuiting);
            Assign(ColType, Col, ref cyl, ref key, ref cylSuiting, ref keySuiting);
            return Cross_GetInfo(GetSign(cylSuiting, keySuiting), cyl, key, cylSuiting, keySuiting);
        }

        /// <summary>
        /// A plain cylinder or key record also fills its suiting slot from its foreign suiting
        /// record. A failed cast writes null into both slots for that side. A type not listed here
        /// leaves every slot untouched.
        /// </summary>
        private static void Assign(MxDataType Type, IMyMatrixRec Rec, ref IMyMatrixRec_KeyOrCyl Cyl, ref IMyMatrixRec_KeyOrCyl Key, ref IMyMatrixRec_Suiting CylSuiting, ref IMyMatrixRec_Suiting KeySuiting)
        {
            switch (Type)
            {
                case MxDataType.Cyl:
                case MxDataType.CylPacked:
                    Cyl = Rec as IMyMatrixRec_KeyOrCyl;
                    CylSuiting = Cyl?.Matrix_GetForeignRec_Suiting();
                    break;
                case MxDataType.Key:
                case MxDataType.KeyPacked:
                case MxDataType.KeyWithoutTrueE:
                case MxDataType.KeyPackedWithoutTrueE:
                    Key = Rec as IMyMatrixRec_KeyOrCyl;
                    KeySuiting = Key?.Matrix_GetForeignRec_Suiting();
                    break;
                case MxDataType.CylSuiting:
                case MxDataType.CylSuitingRot:
                    CylSuiting = Rec as IMyMatrixRec_Suiting;
                    break;
                case MxDataType.KeySuiting:
                case MxDataType.KeySuitingRot:
                case MxDataType.KeySuitingWithoutTrueE:
                    KeySuiting = Rec as IMyMatrixRec_Suiting;
                    break;
            }
        }

        /// <summary>
        /// Precedence runs as follows: NoSuiting if either side is missing, then Spec, M and Z
        /// tested on the combined flags, then E, and X otherwise. Example: key M and cylinder Z
        /// combine to M|Z, and the M test comes first, so the result is M.
        /// </summary>
        private static MxCrossSign GetSign(IMyMatrixRec_Suiting CylSuiting, IMyMatrixRec_Suiting KeySuiting)
        {
            if (CylSuiting == null || KeySuiting == null)
            {
                return MxCrossSign.NoSuiting;
            }
            // SuitingType is used as a bit set, so OR-ing both sides lets a flag on either side
            // count.
            SuitingType type = KeySuiting.p_SuitingType | CylSuiting.p_SuitingType;
            if ((type & SuitingType.Spec) == SuitingType.Spec)
            {
                return MxCrossSign.Spec;
            }
            if ((type & SuitingType.M) == SuitingType.M)
            {
                return MxCrossSign.M;
            }
            if ((type & SuitingType.Z) == SuitingType.Z)
            {
                return MxCrossSign.Z;
            }
            if ((KeySuiting.p_SuitingType & SuitingType.E) == SuitingType.E || (CylSuiting.p_SuitingType & SuitingType.E) == SuitingType.E)
            {
                return MxCrossSign.E;
            }
            return MxCrossSign.X;
        }
    }
}
