/*
 * Holds the working state of an article dialog for the key or cylinder rows selected in a grid.
 * The constructor checks whether the selected rows share one lock system and one article. It then
 * takes the system type, feature info and location from the first row's lock system, and seeds a
 * per-article item cache from that row. OnArt_Chg switches the current article, reusing a cached
 * item when one exists. OnSave writes the current item to every selected row.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;
using System.Drawing;
using System.Runtime;

namespace KeyMagic.Sources.Dialogs
{
  //## Class
  public class MyDlgData_Article : IDisposable
  {
    public MyDlgData_Article(CommonControls.MyGrid Grid)
    {
      this.m_Grid_Art = null;

      // The code below reads m_Rows[0], so at least one row must be selected.
      this.m_Rows = Grid.GetSelected();

      this.m_DispMode = KeyMagic.Sources.DataBase.DbU_Cluster.p_ArtDispMode;

      this.m_Dict_Art = new CommonClasses.MyDictionary<KeyMagic.Sources.Article.MyArt, MyArtItem>();
      this.m_LockSysOK = true;

      this.m_Different = false;

      this.m_Img_OptDefault = Resources.OptDefault_16x16;

      this.m_Img_Warning = Resources.Warning1_16x16;

      this.m_Img_OptMarked = Resources.OptMarked_16x16;

      this.m_Img_OptFeature = Resources.OptFeature_16x16;

      KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl mrmkc = (KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl) this.m_Rows[ 0 ];

      // The first row is compared with itself. Each flag is tested only until it flips, so later
      // rows cannot reset it.
      foreach ( KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl row in (CommonClasses.MyList<CommonControls.MyGridRowBase>) this.m_Rows )
      {
        if ( this.m_LockSysOK )
        {
          this.m_LockSysOK = ((KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl) row).p_LockSysID == mrmkc.p_LockSysID;
        }

        if ( !this.m_Different )
        {
          this.m_Different = mrmkc.p_Article.CompareTo( ((KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl) row).p_Article ) != 0;
        }
      }

      this.m_IsKey = mrmkc.p_IsKey;

      this.m_Tbl = (KeyMagic.Sources.DataBase.MyTblMain) ( (KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl) mrmkc ).p_Tbl;

      KeyMagic.Sources.DataBase.MyRecMain_LockSys lock_sys = mrmkc.GetForeignRec_LockSys();

      // Without a lock system, the defaults are SystemType.Empty, feature info parsed from an
      // empty string, and the current location.
      if ( lock_sys == null )
      {
        this.m_Sys = SystemType.Empty;
        this.m_FeatureInfo = KeyMagic.Sources.Article.MyFeatureInfo.New_ByStr_DB( this.m_Sys, string.Empty );
        this.m_location = MyLocation.Current;
      }
      else
      {
        this.m_Sys = lock_sys.p_SysType;
        this.m_FeatureInfo = lock_sys.p_FeatureInfo;
        this.m_location = lock_sys.p_Stu.Location;
      }

      this.m_ArtComboBoxData = KeyMagic.Sources.Article.MyArtData.GetComboBoxData( this.m_Sys, this.m_IsKey );

      // Puts the first row's article into the dictionary as the starting current item.
      this.OnArt_Init( (KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB) mrmkc );
    }

    //## Function
    public bool OnArt_Chg( KeyMagic.Sources.Article.MyArt Art )
    {
      // Computed before TryGetValue overwrites m_ArtItem. Choosing the article that is already
      // current returns false.
      var ret = ( this.m_ArtItem.Art != Art );

      this.m_ArtType = Art.ArtType;

      if ( this.m_Dict_Art.TryGetValue( Art, out this.m_ArtItem ) )
      {
        this.m_ArtType = Art.ArtType;
        return ret;
      }

      // On a cache miss, builds a new item for the article at the stored location and forces the
      // feature fix.
      this.AddArtItem( true, MyArtItem.New_ByArt( Art, this.m_location ) );
      return ret;
    }


    //## Function
    public void OnArt_Init( KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB rec )
    {
      // Unlike OnArt_Chg, the initial item is added without forcing the feature fix.
      this.AddArtItem( false, MyArtItem.New_ByRec( rec ) );
    }

    //## Function
    private void AddArtItem( bool forceFix, MyArtItem artItem )
    {
      this.m_ArtItem = artItem;
      this.m_ArtType = artItem.ArtType;
      this.m_Dict_Art.Add( artItem.Art, this.m_ArtItem );
      this.m_FeatureInfo.Fix_ByArtItem( forceFix, artItem );
    }

    //## Function
    public void OnSave()
    {
      // Formatted once, then the same string is given to every selected row, each flagged
      // Article_Changed.
      string str = this.m_ArtItem.Format_ForDB();

      this.m_Rows.ForEach( r =>
      {
        KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl mrm = (KeyMagic.Sources.DataBase.IMyRecMain_KeyOrCyl) r;
        mrm.p_Article = str;
        ((KeyMagic.Sources.DataBase.IMyRecB)mrm).UpdateRec( KeyMagic.Sources.DataBase.UpdFlag.Article_Changed );
      });

      // The chosen display mode becomes the shared default only when saving.
      KeyMagic.Sources.DataBase.DbU_Cluster.p_ArtDispMode = this.m_DispMode;
    }

    public void Dispose()
    {
      // Only empties the row list; the images and dictionary are left as they are.
      this.m_Rows.Clear();
    }

    public bool m_IsKey;

    /// <summary>
    /// True when every selected row has the first row's lock system ID.
    /// </summary>
    public bool m_LockSysOK;

    /// <summary>
    /// True when at least one selected row's article differs from the first row's.
    /// </summary>
    public bool m_Different;

    public CommonClasses.MyList<CommonControls.MyGridRowBase> m_Rows;

    public MyTblMain m_Tbl;

    /// <summary>
    /// One item per article visited, so switching back to an article reuses its earlier item.
    /// </summary>
    public CommonClasses.MyDictionary<KeyMagic.Sources.Article.MyArt, MyArtItem> m_Dict_Art;

    public MyArtItem m_ArtItem;

    public CommonControls.MyGrid m_Grid_Art;

    public KeyMagic.Sources.Article.ArtDispMode m_DispMode;

    public KeyMagic.Sources.Article.ArtType m_ArtType;

    public CommonClasses.SystemType m_Sys;

    public KeyMagic.Sources.Article.MyFeatureInfo m_FeatureInfo;

    public KeyMagic.Sources.Article.MyArtComboBoxData m_ArtComboBoxData;

    public Image m_Img_OptDefault;

    public Image m_Img_Warning;

    public Image m_Img_OptMarked;

    public Image m_Img_OptFeature;

    public MyLocation m_location;

  }
}
