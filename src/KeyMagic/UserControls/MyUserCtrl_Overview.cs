/*
 * Modes for initialising or refreshing controls, overview kinds, the reasons for reading control
 * data, and the edit stages passed to OnTreeNode_Edit.
 */
namespace KeyMagic.UserControls {

  public enum InitOrRefreshMode { Unknown, Init, Refresh, Culture, RefreshTree, Text, Overview, MainMask }

  public enum OverviewType { Unknown, Table, Article }

  public enum ReadReason {
    Unknown,

    TreeNode_SelectionChanging
  }

  public enum TreeNodeEditMode {
    Unknown,

    CanEdit,

    Text_Changing,
    Text_Changed
  }
}
