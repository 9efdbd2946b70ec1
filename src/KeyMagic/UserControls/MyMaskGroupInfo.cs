/*
 * Ties a MaskGroup to two MyTblMain_Module tables and collects its panel descriptions in order.
 */
using System.Windows.Forms;

using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
  public class MyMaskGroupInfo
  {
    public MaskGroup m_Group;
    public MyTblMain_Module m_Tbl_Main, m_Tbl_Group;
    public MyList<MyMaskPanelInfo> m_List_PanelInfo;

    public MyMaskGroupInfo(MaskGroup Group, MyTblMain_Module Tbl_Main, MyTblMain_Module Tbl_Group)
    {
      m_Group = Group;
      m_Tbl_Main = Tbl_Main;
      m_Tbl_Group = Tbl_Group;
      m_List_PanelInfo = new MyList<MyMaskPanelInfo>();
    }

    public void AddPanelInfo(params MyMaskFldInfo[] FldInfo)
    {
      // Each panel keeps a reference back to this group.
      m_List_PanelInfo.Add(new MyMaskPanelInfo(this, FldInfo));
    }
  }
}
