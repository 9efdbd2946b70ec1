/*
 * Holds per-user window settings, each registered as a member with its type class and default:
 * form states, login name, recently used files, culture, location, a path list and the article
 * display mode. Form states are read from a flat run of entries. Load_Step1 starts a temporary
 * list, Item_Load opens a new form state at each start marker and feeds the following entries to
 * it, and Load_Step2 moves the collected states into the FormID-keyed dictionary. Load_CheckAndFix
 * then adds a default state for every user-window form still missing.
 */
using System.Linq;
using CommonClasses;
using KeyMagic.Sources.Article;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_WndUser : MyContainer<MyCont_WndUser>
    {
        #region Member
        /// <summary>
        /// Each MyContItem pairs a ContID with its type class and, where given, the enum type and
        /// default value. The property getters and setters below read and write values by these
        /// ContIDs.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict = RegisterMember(
            new MyContItem(ContID.WndUser_FormState_Dict, ContTypeClass.Dict_FormState),
            new MyContItem(ContID.WndUser_LoginName, ContTypeClass.String, string.Empty),
            new MyContItem(ContID.WndUser_LruFile_List, ContTypeClass.List_LruFile),
            new MyContItem(ContID.WndUser_Culture, ContTypeClass.Int_Enum, typeof(CultID), CultID.Unknown),
            new MyContItem(ContID.WndUser_Location, ContTypeClass.Int_Enum, typeof(LocationID), LocationID.Unknown),
            new MyContItem(ContID.WndUser_Path_List, ContTypeClass.List_Path),
            new MyContItem(ContID.WndUser_ArtDispMode, ContTypeClass.Int_Enum, typeof(ArtDispMode), ArtDispMode.Standard)
            );
        public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }
        #endregion

        #region Construct
        public MyCont_WndUser()
        {
            p_FormState = new MyDictionary<FormID, MyCont_FormState>();
            p_LruFile = new MyList<string>();
            // Pre-filling with empty strings up to PathIndex.Max_Path makes p_Path[i] valid for
            // every index below that value.
            p_Path = new MyList<string>(Enumerable.Repeat(string.Empty, (int)PathIndex.Max_Path));
        }
        #endregion

        #region Load&Save steps
        private MyList<MyCont_FormState> m_List_FormState;
        private MyCont_FormState m_CurrentFormState;
        public override void Load_Step1()
        {
            m_List_FormState = new MyList<MyCont_FormState>();
            m_CurrentFormState = null;
        }
        public override void Load_Step2()
        {
            // The dictionary is rebuilt from scratch. Only states whose form class is WndUser are
            // kept; others are dropped.
            p_FormState.Clear();
            if (m_List_FormState != null)
            {
                foreach (var x in m_List_FormState)
                {
                    if (MyCont_FormState.GetFormClass(x.p_FormID) == FormClass.WndUser)
                        p_FormState.TryUpdateOrAdd(x.p_FormID, x);
                }
                m_List_FormState.Clear();
                // With the list set to null, later start markers are ignored until Load_Step1 runs
                // again.
                m_List_FormState = null;
            }
            m_CurrentFormState = null;
        }
        public override void Load_CheckAndFix(object Param)
        {
            foreach (var x in MyTools.GetEnumValues<FormID>(ID => MyCont_FormState.GetFormClass(ID) == FormClass.WndUser))
            {
                if (!p_FormState.ContainsKey(x))
                    p_FormState.Add(x, MyCont_FormState.New(x));
            }
        }
        public override void Item_Load(int ID, string s)
        {
            switch (ID)
            {
                case (int)ContID.FormState_ContStart:
                    // If Load_Step1 has not run, the list is null and the start marker is ignored,
                    // so the entries after it are dropped as well.
                    if (m_List_FormState != null)
                    {
                        m_CurrentFormState = new MyCont_FormState();
                        m_List_FormState.Add(m_CurrentFormState);
                    }
                    break;
                // IDs above the start marker, up to and including FormState_State, belong to the
                // current form state. Before any start marker they are discarded.
                case > (int)ContID.FormState_ContStart and <= (int)ContID.FormState_State:
                    if (m_CurrentFormState != null)
                        m_CurrentFormState.Item_Load(ID, s);
                    break;
                default:
                    base.Item_Load(ID, s);
                    break;
            }
        }
        #endregion

        #region Properties
        public MyDictionary<FormID, MyCont_FormState> p_FormState { get { return (MyDictionary<FormID, MyCont_FormState>)GetValue(ContID.WndUser_FormState_Dict); } set { SetValue(ContID.WndUser_FormState_Dict, value); } }
        public string p_LoginName { get { return (string)GetValue(ContID.WndUser_LoginName); } set { SetValue(ContID.WndUser_LoginName, value); } }
        public MyList<string> p_LruFile { get { return (MyList<string>)GetValue(ContID.WndUser_LruFile_List); } set { SetValue(ContID.WndUser_LruFile_List, value); } }
        public CultID p_Culture { get { return (CultID)GetValue(ContID.WndUser_Culture); } set { SetValue(ContID.WndUser_Culture, value); } }
        public LocationID p_Location { get { return (LocationID)GetValue(ContID.WndUser_Location); } set { SetValue(ContID.WndUser_Location, value); } }
        public MyList<string> p_Path { get { return (MyList<string>)GetValue(ContID.WndUser_Path_List); } set { SetValue(ContID.WndUser_Path_List, value); } }
        public ArtDispMode p_ArtDispMode { get { return (ArtDispMode)GetValue(ContID.WndUser_ArtDispMode); } set { SetValue(ContID.WndUser_ArtDispMode, value); } }
        #endregion
    }
}
