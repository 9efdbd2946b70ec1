/*
 * Represents one all-user template settings page and decides whether a tree node belongs to it.
 * Load wraps the system record's template in a MyDlgData_Template_AllUser and edits go to that
 * object. Save writes its result back to the system record and calls UpdateRec, so Save needs a
 * prior Load.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System.Windows.Forms;

namespace KeyMagic.Sources.Printing
{
    public class MyDlgData_ProjSettAllUser
    {
        private LayoutID m_LayID;
        private object[] m_Params;

        public MyDlgData_Template_AllUser p_AllUserData { get; set; }

        public MyDlgData_ProjSettAllUser(LayoutID LayID, params object[] Params)
        {
            this.m_LayID = LayID;
            this.m_Params = Params;
        }

        /// <summary>
        /// A node matches only if its tag is a MyLayout with the same layout ID. The two culture
        /// layouts also need cultures with equal IDs on both sides, and Docu_Class needs the same
        /// known class on both sides. Any other ID matches on the ID alone.
        /// </summary>
        public bool IsTreeTreeNodeEqual(TreeNode Node)
        {
            MyLayout tag = Node.Tag as MyLayout;
            if (tag == null || this.m_LayID != tag.p_ID)
                return false;
            MyCult cultOwn;
            MyCult cultNode;
            DocuClassType classOwn;
            switch (this.m_LayID)
            {
                case LayoutID.Sett_FldDesc_Cult:
                case LayoutID.Sett_StatusDesc_Cult:
                    cultOwn = MyTools.FindParam<MyCult>(this.m_Params);
                    cultNode = MyTools.FindParam<MyCult>(tag.p_Param);
                    return cultOwn != null && cultNode != null && cultOwn.p_ID == cultNode.p_ID;
                case LayoutID.Docu_Class:
                    classOwn = MyTools.FindParam<DocuClassType>(this.m_Params);
                    DocuClassType docuClassType = MyTools.FindParam<DocuClassType>(tag.p_Param);
                    return classOwn != DocuClassType.Unknown && docuClassType != DocuClassType.Unknown && classOwn == docuClassType;
                default:
                    return true;
            }
        }

        public void Load()
        {
            this.p_AllUserData = new MyDlgData_Template_AllUser(DbM_Cluster.M.p_Rec_System.p_Container.p_Template, false);
        }

        public void Save()
        {
            DbM_Cluster.M.p_Rec_System.p_Container.p_Template = this.p_AllUserData.Save();
            DbM_Cluster.M.p_Rec_System.UpdateRec();
        }
    }
}
