/*
 * Holds per-culture texts for fields and statuses, lists of document layouts per document type,
 * and a zero-items option, all as values in the container's member dictionary reached through
 * typed properties. Loading runs in steps: Item_Load receives ID/text pairs and buffers each
 * document that begins at a Docu_ContStart marker. Load_Step2 then finishes each buffered document
 * and files it under its type.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_AllUser_Template : MyContainer<MyCont_AllUser_Template>
    {
        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get
            {
                return m_Member_Dict;
            }
        }

        /// <summary>
        /// Only the zero-items flag has an explicit type and default (true); the three dictionary
        /// members get a null default from MyContItem, so the constructor must create them.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict =
            RegisterMember(new MyContItem[]
            {
                new MyContItem(ContID.AllUser_Template_Dict_TextFld,
                               ContTypeClass.Dict_TextFld),
                new MyContItem(ContID.AllUser_Template_Dict_TextStat,
                               ContTypeClass.Dict_TextStat),
                new MyContItem(ContID.AllUser_Template_Dict_Docu,
                               ContTypeClass.Dict_Docu),
                new MyContItem(ContID.AllUser_Template_Opt_GenZeroItems,
                               ContTypeClass.Bool,
                               typeof(bool),
                               true),
            });

        /// <summary>
        /// Documents read during loading and the one currently receiving items; both are used only
        /// between Load_Step1 and Load_Step2.
        /// </summary>
        MyList<MyCont_Docu> m_List_Docu;
        MyCont_Docu         m_CurrentDocu;

        public MyCont_AllUser_Template()
        {
            p_Dict_TextFld = new MyDictionary<MyFldMain, MyDictionary<MyCult, string>>();
            p_Dict_TextStat = new MyDictionary<Status, MyDictionary<MyCult, string>>();
            p_Dict_Docu = new MyDictionary<DocuType, MyList<MyCont_Docu>>();
            p_Opt_GenZeroItems = true;
        }

        /// <summary>
        /// Replaces all document lists with one list per document type yielded by GetEnumValues,
        /// each built from MyCont_Docu.New for that type and the given template ID.
        /// </summary>
        public void Init(TemplateID ID)
        {
            p_Dict_Docu.Clear();
            foreach (DocuType Type in MyTools.GetEnumValues<DocuType>(DocuType.Unknown))
            {
                p_Dict_Docu.Add(Type, new MyList<MyCont_Docu>(MyCont_Docu.New(Type, ID)));
            }
        }

        public static bool UserDefTextFld_IsValid(MyFldMain Fld, MyCult Cult, string s)
        {
            return Fld != null && Cult != null && !string.IsNullOrWhiteSpace(s);
        }

        public static bool UserDefTextStat_IsValid(Status Status, MyCult Cult, string s)
        {
            return Cult != null && !string.IsNullOrWhiteSpace(s);
        }

        public override void Load_Step1()
        {
            m_List_Docu = new MyList<MyCont_Docu>();
            m_CurrentDocu = null;
        }

        /// <summary>
        /// Each buffered document runs its own Load_Step2 before it is filed, then the buffer is
        /// dropped so a later load starts fresh; if nothing was buffered the dictionary is left
        /// unchanged.
        /// </summary>
        public override void Load_Step2()
        {
            if (m_List_Docu != null)
            {
                foreach (MyCont_Docu Docu in m_List_Docu)
                {
                    Docu.Load_Step2();
                    _AddDocu(Docu);
                }
                m_List_Docu.Clear();
                m_List_Docu = null;
            }
            m_CurrentDocu = null;
        }

        /// <summary>
        /// Member IDs go to the base; Docu_ContStart starts a new document, creating the buffer on
        /// first use; any other ID goes to the current document, and IDs arriving before the first
        /// start marker are ignored.
        /// </summary>
        public override void Item_Load(int ID, string s)
        {
            if (p_Member_Dict.ContainsKey(ID))
                base.Item_Load(ID, s);
            else if (ID == (int)ContID.Docu_ContStart)
            {
                if (m_List_Docu == null)
                    Load_Step1();
                m_List_Docu.Add(m_CurrentDocu = new MyCont_Docu());
            }
            else if (m_CurrentDocu != null)
                m_CurrentDocu.Item_Load(ID, s);
        }

        /// <summary>
        /// Appends to the list already held for the document's type, creating it if absent, so
        /// loaded documents are added in load order after whatever that list already contains.
        /// </summary>
        void _AddDocu(MyCont_Docu Docu)
        {
            MyList<MyCont_Docu> List;
            if (!p_Dict_Docu.TryGetValue(Docu.p_Type, out List))
            {
                List = new MyList<MyCont_Docu>();
                p_Dict_Docu.Add(Docu.p_Type, List);
            }
            List.Add(Docu);
        }

        public MyDictionary<MyFldMain, MyDictionary<MyCult, string>> p_Dict_TextFld
        {
            get { return (MyDictionary<MyFldMain, MyDictionary<MyCult, string>>)GetValue(ContID.AllUser_Template_Dict_TextFld); }
            set { SetValue(ContID.AllUser_Template_Dict_TextFld, value); }
        }

        public MyDictionary<Status, MyDictionary<MyCult, string>> p_Dict_TextStat
        {
            get { return (MyDictionary<Status, MyDictionary<MyCult, string>>)GetValue(ContID.AllUser_Template_Dict_TextStat); }
            set { SetValue(ContID.AllUser_Template_Dict_TextStat, value); }
        }

        public MyDictionary<DocuType, MyList<MyCont_Docu>> p_Dict_Docu
        {
            get { return (MyDictionary<DocuType, MyList<MyCont_Docu>>)GetValue(ContID.AllUser_Template_Dict_Docu); }
            set { SetValue(ContID.AllUser_Template_Dict_Docu, value); }
        }

        public bool p_Opt_GenZeroItems
        {
            get { return (bool)GetValue(ContID.AllUser_Template_Opt_GenZeroItems); }
            set { SetValue(ContID.AllUser_Template_Opt_GenZeroItems, value); }
        }
    }
}
