/*
 * Links a group descriptor with its field descriptors and gives each field a back-reference to
 * this owning panel.
 */
namespace KeyMagic.UserControls
{
  public class MyMaskPanelInfo
  {
    public MyMaskGroupInfo m_GroupInfo;
    public MyMaskFldInfo[] m_FldInfo;

    public MyMaskPanelInfo(MyMaskGroupInfo GroupInfo, params MyMaskFldInfo[] FldInfo)
    {
      m_GroupInfo = GroupInfo;

      foreach (MyMaskFldInfo  fi in FldInfo)
        fi.m_PanelInfo = this;

      m_FldInfo = FldInfo;
    }
  }
}
