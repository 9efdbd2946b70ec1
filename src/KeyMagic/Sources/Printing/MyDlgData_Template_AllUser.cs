/*
 * Holds the editable state of the all-user print template: documents grouped by class and type,
 * per-culture field and status description grids, and the address rows offered to document
 * layouts. The constructor builds everything from the object returned by Template.Clone(). The
 * Tree_ methods mirror document adds, copies and deletes between a TreeView and p_SortedDocuDict,
 * and Save writes grids and documents back into that template. The static p_Data points at the
 * latest constructed instance until Save clears it, and Tree_AddNodes reads the template through
 * it.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace KeyMagic.Sources.Printing
{
    public class MyDlgData_Template_AllUser
    {
        public MyPrintDoc tempDoc;

        /// <summary>
        /// The template that Save fills from the grids and document lists and then returns.
        /// </summary>
        public MyCont_AllUser_Template m_Template;

        /// <summary>
        /// Set by each constructor call and reset to null by Save.
        /// </summary>
        public static MyDlgData_Template_AllUser p_Data { get; set; }

        /// <summary>
        /// Documents keyed first by class, then by type. After construction every DocuType value
        /// returned by MyTools.GetEnumValues has a list here, even an empty one, so the tree
        /// methods can index it directly.
        /// </summary>
        public SortedDictionary<DocuClassType, SortedDictionary<DocuType, MyList<MyPrintDoc>>> p_SortedDocuDict { get; set; }

        /// <summary>
        /// Shared by every MyPrintDoc created here; NewPrintDoc loads each new document into it.
        /// </summary>
        public MyDocDataPool p_DocDataPool { get; set; }

        public Dictionary<MyCult, MyGridData> p_DescFldGridDict { get; set; }

        public Dictionary<MyCult, MyGridData> p_DescStatusGridDict { get; set; }

        /// <summary>
        /// True when opened from program settings. Addresses then come from the system and customer
        /// lists, documents use PrintMode.AdminTemplate, and the document and description branches
        /// are editable without any privilege check.
        /// </summary>
        public bool p_IsInProgSett { get; set; }

        /// <summary>
        /// Address rows keyed by address Guid, passed to every document layout node.
        /// </summary>
        public MySortedDictionary<Guid, MyGridRow_Address> m_Dict_Address { get; set; }

        public MyDlgData_Template_AllUser(MyCont_AllUser_Template Template, bool IsInProgSett)
        {
            // Published before anything else is built, so p_Data refers to this instance from here
            // on.
            MyDlgData_Template_AllUser.p_Data = this;
            this.p_IsInProgSett = IsInProgSett;
            this.m_Template = Template.Clone();
            this.m_Dict_Address = new MySortedDictionary<Guid, MyGridRow_Address>(MyGridRow_Address.NewComparer());
            if (this.p_IsInProgSett)
            {
                foreach (MyRecAppData_Address mRecAppDataAddress in DbP_Cluster.GetList_Addr_Sys())
                    this.m_Dict_Address.Add(mRecAppDataAddress.p_Guid, new MyGridRow_Address(mRecAppDataAddress));
                foreach (MyRecAppData_Address mRecAppDataAddress in DbP_Cluster.GetList_Addr_Cus())
                    this.m_Dict_Address.Add(mRecAppDataAddress.p_Guid, new MyGridRow_Address(mRecAppDataAddress));
            }
            else
            {
                // The cache is synchronised before GetListAll reads its rows.
                DbM_Cluster.M.m_Address_Cache.Synch();
                foreach (MyGridRow_Address myGridRowAddress in DbM_Cluster.M.m_Address_Cache.GetListAll())
                    this.m_Dict_Address.Add(myGridRowAddress.m_Address.AddrGuid, myGridRowAddress);
            }
            this.p_DescFldGridDict = new Dictionary<MyCult, MyGridData>();
            this.p_DescStatusGridDict = new Dictionary<MyCult, MyGridData>();
            // Each program culture gets one field-description grid (field, table and description
            // columns) and one status-description grid (status, table and description columns).
            // Both are built from the template's stored texts for that culture.
            foreach (MyCult progCult in MyCultureInfos.List_ProgCult)
            {
                this.p_DescFldGridDict.Add(progCult, new MyGridData(MyGridRow_DescFld.NewGridRow_List(this.m_Template.p_Dict_TextFld, progCult), MyGridCol_Main.NewGridCol_List(new FldID_Main[3]
                {
          FldID_Main.NoTbl_Fld,
          FldID_Main.NoTbl_Tbl,
          FldID_Main.NoTbl_Desc
                }), MyGridRow_DescFld.NewComparer(), GridDataInitFlag.Default));
                this.p_DescStatusGridDict.Add(progCult, new MyGridData(MyGridRow_DescStatus.NewGridRow_List(this.m_Template.p_Dict_TextStat, progCult), MyGridCol_Main.NewGridCol_List(new FldID_Main[3]
                {
          FldID_Main.NoTbl_Status,
          FldID_Main.NoTbl_Tbl,
          FldID_Main.NoTbl_Desc
                }), MyGridRow_DescStatus.NewComparer(), GridDataInitFlag.Default));
            }
            this.p_SortedDocuDict = new SortedDictionary<DocuClassType, SortedDictionary<DocuType, MyList<MyPrintDoc>>>(MyCont_Docu.NewComparer_DocuClassType());
            this.p_DocDataPool = new MyDocDataPool();
            // Two passes fill the dictionary. The first adds a class entry for each enumerated
            // class. The second places each type under the class Type2Class gives it, creating the
            // class entry if the first pass lacked it, and adds an empty sorted list per type.
            foreach (DocuClassType enumValue in MyTools.GetEnumValues(DocuClassType.Unknown))
                this.p_SortedDocuDict.Add(enumValue, new SortedDictionary<DocuType, MyList<MyPrintDoc>>(MyCont_Docu.NewComparer_DocuType()));
            foreach (DocuType enumValue in MyTools.GetEnumValues(DocuType.Unknown))
            {
                DocuClassType mcContDocu = MyCont_Docu.Type2Class(enumValue);
                if (!this.p_SortedDocuDict.ContainsKey(mcContDocu))
                    this.p_SortedDocuDict.Add(mcContDocu, new SortedDictionary<DocuType, MyList<MyPrintDoc>>(MyCont_Docu.NewComparer_DocuType()));
                if (!this.p_SortedDocuDict[mcContDocu].ContainsKey(enumValue))
                    this.p_SortedDocuDict[mcContDocu].Add(enumValue, new MyList<MyPrintDoc>(MyPrintDoc.NewComparer()));
            }
            PrintMode Mode = !this.p_IsInProgSett ? PrintMode.Default : PrintMode.AdminTemplate;
            // Existing documents are sorted in by their own p_Class and p_Type. The
            // SortedDictionary indexer throws KeyNotFoundException if a document's class has no
            // entry or its type is not under that class.
            foreach (KeyValuePair<DocuType, MyList<MyCont_Docu>> keyValuePair1 in this.m_Template.p_Dict_Docu)
            {
                foreach (MyCont_Docu mcContDocu in keyValuePair1.Value)
                    this.p_SortedDocuDict[mcContDocu.p_Class][mcContDocu.p_Type].Add(this.NewPrintDoc(mcContDocu, Mode));
            }
        }

        /// <summary>
        /// Creates a standard-data-mode print document that shares p_DocDataPool, and loads its
        /// data into the pool before returning it.
        /// </summary>
        private MyPrintDoc NewPrintDoc(MyCont_Docu Docu, PrintMode Mode)
        {
            MyPrintDoc myPrintDoc = MyPrintDoc.New(Docu, Mode, this.p_DocDataPool, PrintDataMode.Standard);
            this.p_DocDataPool.Load(myPrintDoc, null);
            return myPrintDoc;
        }

        /// <summary>
        /// A null Docu is ignored. The document is added to its sorted list first, and the value
        /// Add returns is passed as the insert position, so the node is placed where the list
        /// reports. The new node then becomes the selection.
        /// </summary>
        private void _Tree_AddDoc(TreeView tv, TreeNode Parent, MyCont_Docu Docu, PrintMode Mode)
        {
            if (Docu == null)
                return;
            MyPrintDoc d = this.NewPrintDoc(Docu, Mode);
            tv.SelectedNode = this._CreateDocuTreeNode(tv, Parent, this.p_SortedDocuDict[d.p_Docu.p_Class][d.p_Docu.p_Type].Add(d), d);
        }

        /// <summary>
        /// Adds a blank document of one type with TemplateID.Unknown. On a type parent node the
        /// type comes from the layout and the new node goes under the selection. On a document node
        /// it takes that document's type and goes beside it under the same parent. Any other layout
        /// leaves Type Unknown, and nothing happens.
        /// </summary>
        public void Tree_NewDoc(TreeView tv, MyLayout Lay, PrintMode Mode)
        {
            DocuType Type = DocuType.Unknown;
            TreeNode Parent = (TreeNode)null;
            switch (Lay.p_ID)
            {
                case LayoutID.Docu_Parent:
                    Type = Lay.FindParam<DocuType>();
                    Parent = tv.SelectedNode;
                    break;
                case LayoutID.Docu:
                    Type = Lay.FindParam<MyPrintDoc>().p_Docu.p_Type;
                    Parent = tv.SelectedNode.Parent;
                    break;
            }
            if (Type == DocuType.Unknown || Parent == null)
                return;
            using (new MyWaitCursor(150))
            {
                tv.BeginUpdate();
                this._Tree_AddDoc(tv, Parent, MyCont_Docu.New(Type, TemplateID.Unknown), Mode);
                tv.EndUpdate();
            }
        }

        /// <summary>
        /// Copies the selected document as a sibling; only a document node with a parent qualifies.
        /// </summary>
        public void Tree_CpyDoc(TreeView tv, MyLayout Lay, PrintMode Mode)
        {
            TreeNode Parent = (TreeNode)null;
            MyPrintDoc Doc = (MyPrintDoc)null;
            if (Lay.p_ID == LayoutID.Docu)
            {
                Doc = Lay.FindParam<MyPrintDoc>();
                Parent = tv.SelectedNode.Parent;
            }
            if (Doc == null || Parent == null)
                return;
            using (new MyWaitCursor(150))
            {
                tv.BeginUpdate();
                // Save_PrintDocObj runs before Container_Clone so the clone is taken from the
                // saved state. The clone then gets a new Guid so it is distinct from its source.
                Doc.Save_PrintDocObj();
                MyCont_Docu Docu1 = Doc.p_Docu.Container_Clone<MyCont_Docu>();
                Docu1.p_Guid = Guid.NewGuid();
                this._Tree_AddDoc(tv, Parent, Docu1, Mode);
                tv.EndUpdate();
            }
        }

        /// <summary>
        /// Removes the selected document node from its parent and the document from its sorted
        /// list, then selects a neighbour.
        /// </summary>
        public void Tree_DelDoc(TreeView tv, MyLayout Lay)
        {
            TreeNode treeNode1 = (TreeNode)null;
            MyPrintDoc Doc = (MyPrintDoc)null;
            if (Lay.p_ID == LayoutID.Docu)
            {
                Doc = Lay.FindParam<MyPrintDoc>();
                treeNode1 = tv.SelectedNode.Parent;
            }
            if (Doc == null || treeNode1 == null)
                return;
            using (new MyWaitCursor(150))
            {
                tv.BeginUpdate();
                // IndexOf gives -1 when the selection is not a child of that parent, and then
                // nothing is removed.
                int index = treeNode1.Nodes.IndexOf(tv.SelectedNode);
                if (index >= 0)
                {
                    treeNode1.Nodes.RemoveAt(index);
                    this.p_SortedDocuDict[Doc.p_Docu.p_Class][Doc.p_Docu.p_Type].Remove(Doc);
                    TreeNode treeNode2;
                    // The node now at the same index is selected, or the last one if the deleted
                    // node was last. With three siblings and index 2 deleted, two remain and index
                    // 1 is chosen. With none left, the parent is selected.
                    if (treeNode1.Nodes.Count > 0)
                        treeNode2 = treeNode1.Nodes[index < treeNode1.Nodes.Count ? index : treeNode1.Nodes.Count - 1];
                    else
                        treeNode2 = treeNode1;
                    tv.SelectedNode = treeNode2;
                }
                tv.EndUpdate();
            }
        }

        /// <summary>
        /// Builds three top-level branches under ParentNodes: documents by class and type, field
        /// and status descriptions with one child per culture, and the options node. Each document
        /// or description branch node receives an info object with its edit permission and
        /// MyPrivilege.Msg. Its children are added only when editing is allowed, either in program
        /// settings or through the matching MyPrivilege flag.
        /// </summary>
        public void Tree_AddNodes(TreeView tv, TreeNodeCollection ParentNodes)
        {
            bool CanEdit = this.p_IsInProgSett || MyPrivilege.p_CanChg_AllUser_Docu;
            MyCtrData_Infos Info = new MyCtrData_Infos(CanEdit, MyPrivilege.Msg, TextBoxDisplayStyle.MarkedA);
            TreeNode ParentNode1 = MyUserControl.CreateAndAddTreeNodes(tv, ParentNodes, LayoutID.Docu_ClassParent, (object)this, (object)Info);
            if (CanEdit)
            {
                foreach (KeyValuePair<DocuClassType, SortedDictionary<DocuType, MyList<MyPrintDoc>>> keyValuePair1 in this.p_SortedDocuDict)
                {
                    DocuClassType key1 = keyValuePair1.Key;
                    TreeNode ParentNode2 = MyUserControl.CreateAndAddTreeNodes(tv, ParentNode1.Nodes, LayoutID.Docu_Class, key1);
                    foreach (KeyValuePair<DocuType, MyList<MyPrintDoc>> keyValuePair2 in this.p_SortedDocuDict[keyValuePair1.Key])
                    {
                        DocuType key2 = keyValuePair2.Key;
                        TreeNode ParentNode3 = MyUserControl.CreateAndAddTreeNodes(tv, ParentNode2.Nodes, LayoutID.Docu_Parent, (object)key1, (object)key2);
                        foreach (MyPrintDoc Doc in keyValuePair2.Value)
                            this._CreateDocuTreeNode(tv, ParentNode3, -1, Doc);
                    }
                }
            }
            TreeNode ParentNode4 = MyUserControl.CreateAndAddTreeNodes(tv, ParentNodes, LayoutID.Sett_DescParent);
            bool CanEdit1 = this.p_IsInProgSett || MyPrivilege.p_CanChg_AllUser_FldDesc;
            MyCtrData_Infos Info1 = new MyCtrData_Infos(CanEdit1, MyPrivilege.Msg, TextBoxDisplayStyle.MarkedA);
            TreeNode ParentNode5 = MyUserControl.CreateAndAddTreeNodes(tv, ParentNode4.Nodes, LayoutID.Sett_FldDesc, (object)this, (object)Info1);
            if (CanEdit1)
            {
                foreach (KeyValuePair<MyCult, MyGridData> keyValuePair in this.p_DescFldGridDict)
                    MyUserControl.CreateAndAddTreeNodes(tv, ParentNode5.Nodes, LayoutID.Sett_FldDesc_Cult, (object)keyValuePair.Key, (object)keyValuePair.Value);
            }
            bool CanEdit2 = this.p_IsInProgSett || MyPrivilege.p_CanChg_AllUser_StatusDesc;
            MyCtrData_Infos Info2 = new MyCtrData_Infos(CanEdit2, MyPrivilege.Msg, TextBoxDisplayStyle.MarkedA);
            TreeNode ParentNode6 = MyUserControl.CreateAndAddTreeNodes(tv, ParentNode4.Nodes, LayoutID.Sett_StatusDesc, (object)this, (object)Info2);
            if (CanEdit2)
            {
                foreach (KeyValuePair<MyCult, MyGridData> keyValuePair in this.p_DescStatusGridDict)
                    MyUserControl.CreateAndAddTreeNodes(tv, ParentNode6.Nodes, LayoutID.Sett_StatusDesc_Cult, (object)keyValuePair.Key, (object)keyValuePair.Value);
            }
            // The options node gets the template through the static p_Data rather than this
            // instance's field.
            MyUserControl.CreateAndAddTreeNodes(tv, ParentNodes, LayoutID.Sett_AllUser_Options, (object)MyDlgData_Template_AllUser.p_Data.m_Template);
        }

        /// <summary>
        /// Picks the layout IDs for the document's class, and for MatrixOrStruct also for its type;
        /// any other class or type throws. The first ID, Docu in each list, becomes the document
        /// node inserted under Parent at InsertPos. Every later ID becomes its child, each carrying
        /// the document and the address dictionary. The document node gets its image and is
        /// returned.
        /// </summary>
        private TreeNode _CreateDocuTreeNode(TreeView tv, TreeNode Parent, int InsertPos, MyPrintDoc Doc)
        {
            using (MyList<LayoutID> myList1 = new MyList<LayoutID>())
            {
                switch (Doc.p_Docu.p_Class)
                {
                    case DocuClassType.List:
                        myList1.AddRange(new LayoutID[3]
                        {
              LayoutID.Docu,
              LayoutID.Docu_List_Header,
              LayoutID.Docu_List_Tbl
                        });
                        // The sub-table node appears only for lists that have a sub table, between
                        // the table and footer nodes.
                        if (Doc.p_Docu.p_HasDocuTbl_Sub)
                            myList1.Add(LayoutID.Docu_List_SubTbl);
                        myList1.Add(LayoutID.Docu_List_Footer);
                        break;
                    case DocuClassType.Letter:
                        myList1.AddRange(new LayoutID[7]
                        {
              LayoutID.Docu,
              LayoutID.Docu_Letter_Header_First,
              LayoutID.Docu_Letter_Header_Other,
              LayoutID.Docu_Letter_Tbl,
              LayoutID.Docu_Letter_EndText,
              LayoutID.Docu_Letter_Footer_First,
              LayoutID.Docu_Letter_Footer_Other
                        });
                        break;
                    case DocuClassType.Order:
                        myList1.AddRange(new LayoutID[7]
                        {
              LayoutID.Docu,
              LayoutID.Docu_Order_Header_First,
              LayoutID.Docu_Order_Header_Other,
              LayoutID.Docu_Order_Tbl,
              LayoutID.Docu_Order_EndText,
              LayoutID.Docu_Order_Footer_First,
              LayoutID.Docu_Order_Footer_Other
                        });
                        break;
                    case DocuClassType.MatrixOrStruct:
                        switch (Doc.p_Docu.p_Type)
                        {
                            case DocuType.Matrix:
                                myList1.AddRange(new LayoutID[5]
                                {
                  LayoutID.Docu,
                  LayoutID.Docu_Matrix_Header,
                  LayoutID.Docu_Matrix_KeyTbl,
                  LayoutID.Docu_Matrix_CylTbl,
                  LayoutID.Docu_Matrix_Options
                                });
                                break;
                            case DocuType.Struct:
                                myList1.AddRange(new LayoutID[5]
                                {
                  LayoutID.Docu,
                  LayoutID.Docu_Struct_Header_First,
                  LayoutID.Docu_Struct_Header_Other,
                  LayoutID.Docu_Struct_Footer_First,
                  LayoutID.Docu_Struct_Footer_Other
                                });
                                break;
                            default:
                                throw new Exception();
                        }
                        break;
                    default:
                        throw new Exception();
                }
                TreeNode treeNode = (TreeNode)null;
                foreach (LayoutID layID in myList1)
                {
                    MyLayout lay = new MyLayout(layID, (object)Doc, (object)this.m_Dict_Address);
                    if (treeNode != null)
                        MyUserControl.CreateAndAddTreeNodes(tv, treeNode.Nodes, lay);
                    else
                        treeNode = MyUserControl.CreateAndInsertTreeNodes(Parent, InsertPos, lay);
                }
                Doc.p_Docu.SetTreeNodeImage(treeNode);
                return treeNode;
            }
        }

        /// <summary>
        /// Rewrites the template from the edit state and clears p_Data, so it belongs at the end of
        /// editing.
        /// </summary>
        public MyCont_AllUser_Template Save()
        {
            this.m_Template.p_Dict_TextFld.Clear();
            foreach (KeyValuePair<MyCult, MyGridData> keyValuePair in this.p_DescFldGridDict)
            {
                foreach (MyGridRow_DescFld row in keyValuePair.Value.p_Rows)
                {
                    // Only texts that differ from the culture's default are stored. A field whose
                    // texts all equal their defaults is left out of p_Dict_TextFld entirely.
                    if (row.p_Text != row.p_Fld.GetText_Default(keyValuePair.Key))
                    {
                        if (!this.m_Template.p_Dict_TextFld.ContainsKey(row.p_Fld))
                            this.m_Template.p_Dict_TextFld.Add(row.p_Fld, new MyDictionary<MyCult, string>());
                        this.m_Template.p_Dict_TextFld[row.p_Fld].Add(keyValuePair.Key, row.p_Text);
                    }
                }
            }
            this.m_Template.p_Dict_TextStat.Clear();
            foreach (KeyValuePair<MyCult, MyGridData> keyValuePair in this.p_DescStatusGridDict)
            {
                foreach (MyGridRow_DescStatus row in keyValuePair.Value.p_Rows)
                {
                    // Status texts follow the same rule against each culture's default status
                    // text.
                    if (row.p_Text != MyFldValues.GetDefaultStatusText(row.p_Status, keyValuePair.Key))
                    {
                        if (!this.m_Template.p_Dict_TextStat.ContainsKey(row.p_Status))
                            this.m_Template.p_Dict_TextStat.Add(row.p_Status, new MyDictionary<MyCult, string>());
                        this.m_Template.p_Dict_TextStat[row.p_Status].Add(keyValuePair.Key, row.p_Text);
                    }
                }
            }
            // Document lists are emptied and refilled from p_SortedDocuDict, so documents deleted
            // in the tree drop out and added ones appear. Each has Save_PrintDocObj called before
            // its p_Docu is added.
            foreach (MyList<MyCont_Docu> myList in this.m_Template.p_Dict_Docu.Values)
                myList.Clear();
            foreach (SortedDictionary<DocuType, MyList<MyPrintDoc>> dictionary in this.p_SortedDocuDict.Values)
            {
                foreach (MyList<MyPrintDoc> myList in dictionary.Values)
                {
                    foreach (MyPrintDoc Doc in myList)
                    {
                        Doc.Save_PrintDocObj();
                        this.m_Template.p_Dict_Docu[Doc.p_Docu.p_Type].Add(Doc.p_Docu);
                    }
                }
            }
            MyDlgData_Template_AllUser.p_Data = (MyDlgData_Template_AllUser)null;
            return this.m_Template;
        }
    }
}
