/*
 * Holds one user's template: a journal table id, a dictionary of module containers keyed by main
 * table id, and the function keys bound to new, copy, delete, save, next, previous and print.
 * Every value is stored through GetValue/SetValue under a ContID slot that m_Member_Dict declares.
 * Item_Load only collects modules after Load_Step1 has created the holding list. Load_Step2 then
 * moves the main-table modules from that list into p_ModuleDict. Load_CheckAndFix adds a module
 * for every main table still missing and repairs each one.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_User_Template : MyContainer<MyCont_User_Template>
    {
        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get
            {
                return m_Member_Dict;
            }
        }

        /// <summary>
        /// Declares nine stored slots with their type class and default. The journal id defaults to
        /// Undefined and each key to None; the constructor then replaces these with real starting
        /// values.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict =
            RegisterMember(new MyContItem[]
            {
                new MyContItem(ContID.User_Template_JourID,
                               ContTypeClass.Int_Enum,
                               typeof(TblID_Main),
                               TblID_Main.Undefined),
                new MyContItem(ContID.User_Template_Dict_Module,
                               ContTypeClass.Dict_Module),
                new MyContItem(ContID.User_Template_New,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
                new MyContItem(ContID.User_Template_Cpy,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
                new MyContItem(ContID.User_Template_Del,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
                new MyContItem(ContID.User_Template_Save,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
                new MyContItem(ContID.User_Template_Next,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
                new MyContItem(ContID.User_Template_Prev,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
                new MyContItem(ContID.User_Template_Print,
                               ContTypeClass.Int_Enum,
                               typeof(FnctKey),
                               FnctKey.None),
            });

        /// <summary>
        /// Exists only while loading: created in Load_Step1, filled by item 1200 and emptied and
        /// set to null in Load_Step2.
        /// </summary>
        MyList<MyCont_Module> m_List_Module;
        /// <summary>
        /// These three cursors point at the objects most recently opened by the item stream, so
        /// later item IDs are routed to them.
        /// </summary>
        MyCont_Module         m_CurrentModule;
        MyCont_Sort           m_CurrentSort;
        MyCont_Cons           m_CurrentCons;

        /// <summary>
        /// Starting values: JourKey as journal, an empty module dictionary, and keys F4 new, F2
        /// copy, F6 delete, F5 save, F7 next, F8 previous, F9 print.
        /// </summary>
        public MyCont_User_Template()
        {
            p_JourID = TblID_Main.JourKey;
            p_ModuleDict = new MyDictionary<TblID_Main, MyCont_Module>();
            p_New = FnctKey.F4;
            p_Cpy = FnctKey.F2;
            p_Del = FnctKey.F6;
            p_Save = FnctKey.F5;
            p_Next = FnctKey.F7;
            p_Prev = FnctKey.F8;
            p_Print = FnctKey.F9;
        }

        /// <summary>
        /// Opens a load pass with an empty module list and no current targets, so earlier cursors
        /// cannot receive new items.
        /// </summary>
        public override void Load_Step1()
        {
            m_List_Module = new MyList<MyCont_Module>();
            m_CurrentModule = null;
            m_CurrentSort = null;
            m_CurrentCons = null;
        }

        public override void Load_Step2()
        {
            // The dictionary is rebuilt from scratch, so modules from before the load do not
            // survive it.
            p_ModuleDict.Clear();
            if (m_List_Module != null)
            {
                foreach (MyCont_Module item in m_List_Module)
                {
                    // A module whose table id fails IsMain is dropped; the rest are stored under
                    // their own table id through TryUpdateOrAdd instead of Add.
                    if (MyTblMain_Module.IsMain(item.p_TblID))
                        p_ModuleDict.TryUpdateOrAdd(item.p_TblID, item);
                }
                // With the list gone, any later item 1200 is ignored until Load_Step1 runs again.
                m_List_Module.Clear();
                m_List_Module = null;
            }
            // Clearing the cursors stops stray items after loading from writing into the last
            // loaded module, sort or cons.
            m_CurrentModule = null;
            m_CurrentSort = null;
            m_CurrentCons = null;
        }

        public override void Load_CheckAndFix(object Param)
        {
            // Param counts only if its runtime type is exactly TemplateID, for example a boxed
            // TemplateID value; null or any other type gives Unknown.
            TemplateID myTID =
                Param != null && Param.GetType() == typeof(TemplateID) ? (TemplateID)Param : TemplateID.Unknown;
            // Modules already present are kept; each main table without one gets a new module
            // built from its table id and myTID.
            foreach (MyTblMain_Module tbl in MyTblMain.p_TblList_Main)
            {
                if (!p_ModuleDict.ContainsKey(tbl.p_TblID))
                    p_ModuleDict.Add(tbl.p_TblID, MyCont_Module.New(tbl.p_TblID, myTID));
            }
            // Runs after the additions, so the modules just created are checked as well as the
            // loaded ones.
            foreach (MyCont_Module item in p_ModuleDict.Values)
            {
                item.CheckAndFix();
            }
        }

        /// <summary>
        /// Routes one stored item by its ID. For example, 1200 opens a module, 1201 fills it, 50
        /// gives it an active sort, 52 goes to that sort, 51 adds a favourite sort and the next 53
        /// goes to the favourite.
        /// </summary>
        public override void Item_Load(int ID, string s)
        {
            switch (ID)
            {
                case 1200:
                    // The module is made current even when the list is absent? No: the assignment
                    // sits inside the Add, so without Load_Step1 no module is created or made
                    // current.
                    if (m_List_Module != null)
                        m_List_Module.Add(m_CurrentModule = new MyCont_Module());
                    break;

                // Plain module fields go to the module opened last; they are dropped if no module
                // has been opened yet.
                case 1201:
                case 1202:
                case 1203:
                case 1204:
                case 1206:
                case 1207:
                case 1208:
                case 1209:
                case 1210:
                case 1211:
                case 1212:
                case 1213:
                case 1214:
                case 1215:
                case 1216:
                case 1217:
                    if (m_CurrentModule != null)
                        m_CurrentModule.Item_Load(ID, s);
                    break;

                // 50 sets the current module's active sort, while 51 appends a favourite sort;
                // both make the new sort the target for 52 to 54.
                case 50:
                    if (m_CurrentModule != null)
                    {
                        m_CurrentSort = new MyCont_Sort();
                        m_CurrentModule.p_Sort_Active = m_CurrentSort;
                    }
                    break;

                case 51:
                    if (m_CurrentModule != null)
                    {
                        m_CurrentSort = new MyCont_Sort();
                        m_CurrentModule.p_List_Sort_Favorite.Add(m_CurrentSort);
                    }
                    break;

                // Sort fields go to whichever sort was opened last by 50 or 51.
                case 52:
                case 53:
                case 54:
                    if (m_CurrentSort != null)
                        m_CurrentSort.Item_Load(ID, s);
                    break;

                // 100 and 101 work like 50 and 51, but for cons: they set the active cons or add a
                // favourite and make it the target of 102 and 103.
                case 100:
                    if (m_CurrentModule != null)
                    {
                        m_CurrentCons = new MyCont_Cons();
                        m_CurrentModule.p_Cons_Active = m_CurrentCons;
                    }
                    break;

                case 101:
                    if (m_CurrentModule != null)
                    {
                        m_CurrentCons = new MyCont_Cons();
                        m_CurrentModule.p_List_Cons_Favorite.Add(m_CurrentCons);
                    }
                    break;

                case 102:
                case 103:
                    if (m_CurrentCons != null)
                        m_CurrentCons.Item_Load(ID, s);
                    break;

                // Consumed with no effect, so it never reaches the base handler.
                case 1050:
                    break;

                // These IDs fill the current module's form state.
                case 1051:
                case 1052:
                case 1053:
                case 1054:
                case 1055:
                case 1056:
                case 1057:
                case 1058:
                    if (m_CurrentModule != null)
                        m_CurrentModule.p_FormState.Item_Load(ID, s);
                    break;

                // Every ID not listed above, for example this class's own slot values, is passed
                // to the base container.
                default:
                    base.Item_Load(ID, s);
                    break;
            }
        }

        /// <summary>
        /// The journal table id is stored as an object in its slot and cast back to TblID_Main on
        /// read.
        /// </summary>
        public TblID_Main p_JourID
        {
            get
            {
                return (TblID_Main)GetValue(ContID.User_Template_JourID);
            }
            set
            {
                SetValue(ContID.User_Template_JourID, value);
            }
        }

        /// <summary>
        /// Load_Step2 and Load_CheckAndFix read and change this dictionary in place; the setter
        /// swaps the whole dictionary.
        /// </summary>
        public MyDictionary<TblID_Main, MyCont_Module> p_ModuleDict
        {
            get
            {
                return (MyDictionary<TblID_Main, MyCont_Module>)GetValue(ContID.User_Template_Dict_Module);
            }
            set
            {
                SetValue(ContID.User_Template_Dict_Module, value);
            }
        }

        /// <summary>
        /// Each key property casts its slot back to FnctKey; the constructor sets all seven, and
        /// they default to None before that.
        /// </summary>
        public FnctKey p_New
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_New);
            }
            set
            {
                SetValue(ContID.User_Template_New, value);
            }
        }

        public FnctKey p_Cpy
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_Cpy);
            }
            set
            {
                SetValue(ContID.User_Template_Cpy, value);
            }
        }

        public FnctKey p_Del
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_Del);
            }
            set
            {
                SetValue(ContID.User_Template_Del, value);
            }
        }

        public FnctKey p_Save
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_Save);
            }
            set
            {
                SetValue(ContID.User_Template_Save, value);
            }
        }

        public FnctKey p_Next
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_Next);
            }
            set
            {
                SetValue(ContID.User_Template_Next, value);
            }
        }

        public FnctKey p_Prev
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_Prev);
            }
            set
            {
                SetValue(ContID.User_Template_Prev, value);
            }
        }

        /// <summary>
        /// The print key starts as F9, the last of the seven bindings made in the constructor.
        /// </summary>
        public FnctKey p_Print
        {
            get
            {
                return (FnctKey)GetValue(ContID.User_Template_Print);
            }
            set
            {
                SetValue(ContID.User_Template_Print, value);
            }
        }
    }
}
