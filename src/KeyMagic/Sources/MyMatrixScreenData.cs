/*
 * Supplies the row lists for a matrix screen of one lock system. The constructor takes the
 * container's status through Clone and builds a MyMatrixData from the lock system. GetList builds
 * one list of matrix records per MxDataType on first use and caches it. The state's horizontal and
 * vertical data types decide which list backs each axis. ResetLists empties the cache, so the next
 * access rebuilds the lists from p_MxData.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyMatrixScreenData
    {
        /// <summary>
        /// A cache of lists keyed by MxDataType, filled by GetList and emptied only by ResetLists.
        /// </summary>
        private MyDictionary<MxDataType, MyList<IMyMatrixRec>> m_Dict_List = new MyDictionary<MxDataType, MyList<IMyMatrixRec>>();

        public MyRecMain_LockSys p_LockSys { get; private set; }
        public MyCont_LockSysState p_State { get; private set; }
        public MyMatrixData p_MxData { get; private set; }

        public MyMatrixScreenData(MyRecMain_LockSys LockSys)
        {
            p_LockSys = LockSys;
            p_State = LockSys.p_Container.p_Status.Clone();
            p_MxData = new MyMatrixData(LockSys);
            // The matrix data's protection flag is taken from the state once, at construction.
            p_MxData.Protected = p_State.p_Matrix_Protected;
        }

        public int p_HorCountA { get { return GetList(p_State.GetHorDataType(false)).Count; } }
        public int p_VerCountA { get { return GetList(p_State.GetVerDataType(false)).Count; } }
        /// <summary>
        /// The second ("B") axes exist only when RotateZM is set; otherwise their counts are 0 and
        /// their lists are never built.
        /// </summary>
        public int p_HorCountB { get { return p_State.p_Matrix_RotateZM ? GetList(p_State.GetHorDataType(true)).Count : 0; } }
        public int p_VerCountB { get { return p_State.p_Matrix_RotateZM ? GetList(p_State.GetVerDataType(true)).Count : 0; } }

        public void ResetLists()
        {
            m_Dict_List.Clear();
        }

        /// <summary>
        /// The first call for a type builds the list and later calls return the same instance until
        /// ResetLists. Lists therefore reflect p_MxData as it was on first access.
        /// </summary>
        public MyList<IMyMatrixRec> GetList(MxDataType Type)
        {
            MyList<IMyMatrixRec> List;
            if (m_Dict_List.TryGetValue(Type, out List))
            {
                return List;
            }
            switch (Type)
            {
                case MxDataType.KeySuiting: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_KeySuiting.Values); break;
                case MxDataType.KeySuitingWithoutTrueE: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_KeySuitingWithoutTrueE.Values); break;
                case MxDataType.KeySuitingRot: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_KeySuitingRot.Values); break;
                case MxDataType.CylSuiting: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_CylSuiting.Values); break;
                case MxDataType.CylSuitingRot: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_CylSuitingRot.Values); break;
                case MxDataType.Key: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_Key.Values); break;
                case MxDataType.KeyWithoutTrueE: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_KeyWithoutTrueE.Values); break;
                case MxDataType.KeyPacked: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_KeyPacked.Values); break;
                case MxDataType.KeyPackedWithoutTrueE: List = new MyList<IMyMatrixRec>(p_MxData.p_Dict_KeyPackedWithoutTrueE.Values); break;
                case MxDataType.Cyl: List = new MyList<IMyMatrixRec>(p_MxData.p_List_Cyl); break;
                case MxDataType.CylPacked: List = new MyList<IMyMatrixRec>(p_MxData.p_List_CylPacked); break;
                // Unknown types get an empty list, which is cached like the others.
                default: List = new MyList<IMyMatrixRec>(); break;
            }
            m_Dict_List.Add(Type, List);
            return List;
        }

        public IMyMatrixRec GetHorRow(int Index, bool RotZM)
        {
            MyList<IMyMatrixRec> List = GetList(p_State.GetHorDataType(RotZM));
            // An index outside the list returns null instead of throwing; GetVerRow behaves the
            // same way.
            return (Index >= 0 && Index < List.Count) ? List[Index] : null;
        }

        public IMyMatrixRec GetVerRow(int Index, bool RotZM)
        {
            MyList<IMyMatrixRec> List = GetList(p_State.GetVerDataType(RotZM));
            return (Index >= 0 && Index < List.Count) ? List[Index] : null;
        }
    }
}
