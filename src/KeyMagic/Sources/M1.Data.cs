/*
 * Builds the context menus, function-key handling, active-side properties and event wiring for a
 * structure view. The view has up to two main grids, 1a and 1b, with detail grids 2 and 3, and a
 * mask panel that shows the edit mask of whichever side is active. RegisterCommonCtrl must run
 * first: it stores the controls, derives the overview kind from the control's runtime type,
 * creates the masks and buttons, and fills m_dict_event_2_jobs with the job sequence for each
 * Event. Menu clicks, toolbar buttons and function keys are all turned into an Event and passed to
 * OnEvent. IsKey and IsOverviewMixed together choose the active table, grid, mask and fixed-object
 * list. OnGrid1Enter flips IsKey and swaps the mask in panel4.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using Pen = System.Drawing.Pen;
using Timer = System.Windows.Forms.Timer;

namespace KeyMagic.Sources
{
  //----------------------------------------------------------------------------------------
  // Data managing

  public partial class MyCtrlData_Struct
  {
    //----------------------------------------------------------------------------------------
    // Page Local Grid Context Menu

    // Add Context Menu items from Journal dynamically: Section -> Controls -> Search -> ContextMenu

    private ContextMenuStrip CreateContextMenuStrip_Grid(MyGrid grid, MyTblMain_Module tbl)
    {      // 1a) Start the context menu assembly for the grids

      // At this point, we are generating the Edit menu and then add ALL actions to that.
      // That means, on each overview, you can access all ctrl modules.
      // But since they all have their own Page Local commands, they can act different.
      // The same action will be looked up in each of the ctrl modules. E.g.
      // MainAction.Assign demands that there is an item in the Edit Menu with ID=dto=ctrl.Assign.
      // If you look for it on the overview page (if there is no item with ID=dto=ctrl. Assign
      // added to the context menu), you will not find it -> no menu item of MainAction.Assign
      // appears anywhere.

      MyList<object> arr = new MyList<object>();
      // Every bare MainAction added below is later wrapped together with this same array, so each
      // menu item's handler receives the table first and the grid second.
      object[]       p1  = { tbl, grid };    // Some action items require Table & Grid parameters

      // Entries are listed in menu order; Separator entries are wrapped into MyToolStripItemParam
      // like any other action.
      arr.AddRange(new object[] { MainAction.RecCpy, MainAction.RecDel, MainAction.RecSave,
        MainAction.Separator,
        MainAction.Grid_ClipBoard_Copy, // keys
        MainAction.Separator,
        MainAction.SelectAll, MainAction.Selection_Copy, MainAction.Selection_Toggle, 
        MainAction.Selection_Paste,
        MainAction.Separator,
        MainAction.Filter, MainAction.FindShowDlg, MainAction.Print, MainAction.Goto, 
        MainAction.Replace, MainAction.Export,
        MainAction.Separator, MainAction.StatusChg,
      });
      // Only the Cyl and Key tables get an article item; any other table id shows the debug box,
      // and the menu then has neither article entry.
      if (tbl.p_TblID == TblID_Main.Cyl)
      {
        arr.AddRange(new object[]{ MainAction.CylArticle });
      }
      else if (tbl.p_TblID == TblID_Main.Key)
      {
        arr.AddRange(new object[] { MainAction.KeyArticle });
      }
      else
        MyEnvironment.ShowDebugMsgBox();
      // The user-defined sort item is offered only for tables that allow it.
      if (tbl.p_CanHaveUserDefSort)
      {
        arr.Add(MainAction.UserDefSort);
      }

      //
      // Add favorites sort to View menu
      //
      if (tbl.p_Module.p_List_Sort_Favorite.Count > 0)
      {
        // Could not use my own sorting, but record cache's one for 'romove' to work
        arr.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Sort_FavoriteSubMenu, p1));
      }

      //
      // Settings
      //
      arr.AddRange(new object[]
                             {
                               MainAction.Separator,
                               MainAction.Sett_Proj_User_Grid,
                               MainAction.Sett_Proj_User_Sort_Active,
                             });

      // The mixed list is reduced here to the MyToolStripItemParam list that
      // Ctrl.OnCreateContextMenuStrip expects.
      MyList<MyToolStripItemParam> arr_ts = new MyList<MyToolStripItemParam>();

      foreach (object p in arr)
      {
        // This compares the exact runtime type, so an entry of any other type, including a
        // subclass of MyToolStripItemParam, ends up with tsp null and is skipped.
        Type type = p.GetType();
        MyToolStripItemParam tsp;
        if (type == typeof(MyToolStripItemParam))
          tsp = (MyToolStripItemParam)p;
        else if (type == typeof( MainAction))
          tsp = new MyToolStripItemParam((MainAction)p, p1);
        else
          tsp = null;
        // Skipped entries leave no gap in the menu.
        if (tsp != null)
          arr_ts.Add(tsp);
      }

      // 2) Call ctrl-astract method to add items to array, which puts them into ContextMenu accordingly
      return Ctrl.OnCreateContextMenuStrip(arr_ts);
    }

    /// <summary>
    /// Builds the same kind of menu as the grid version for the mask, but without the selection
    /// items, StatusChg or UserDefSort, with an extra separator before the article item, and with
    /// KeyLink settings in place of grid settings. The grid is still passed so that actions work on
    /// the rows the mask shows.
    /// </summary>
    private ContextMenuStrip CreateContextMenuStrip_Mask(MyGrid grid, MyTblMain_Module tbl)
    {
      MyList<object> arr = new MyList<object>();
      object[] p1 = { tbl, grid };

      // Removed MainAction.CylAssignDel, because defined in each situation, where it is needed

      arr.AddRange(new object[]
        {
          MainAction.RecCpy,
          MainAction.RecDel,
          MainAction.RecSave,
          MainAction.Separator,
          MainAction.Grid_ClipBoard_Copy,
          MainAction.Separator,
          MainAction.Filter, MainAction.FindShowDlg, MainAction.Print, MainAction.Goto, MainAction.Replace, MainAction.Export,
          MainAction.Separator,
        });
      // As in the grid menu, a table that is neither Cyl nor Key gets no article item.
      if (tbl.p_TblID == TblID_Main.Cyl)
      {
        arr.AddRange(new object[]
      { MainAction.Separator,
        MainAction.CylArticle
          });
      }
      else if (tbl.p_TblID == TblID_Main.Key)
      {
        arr.AddRange(new object[]
      { MainAction.Separator,
        MainAction.KeyArticle
          });
      }
      else
        MyEnvironment.ShowDebugMsgBox();

      //
      // Add favorites sort to View menu
      //

      if (tbl.p_Module.p_List_Sort_Favorite.Count > 0)
      {
        // Could not use my own sorting, but record cache's one for 'romove' to work
        arr.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Sort_FavoriteSubMenu, p1)); // Must add this in OnContextMenu
      }

      //
      // Settings
      //

      arr.AddRange(new object[]
                     {
                       MainAction.Separator,
                       MainAction.Sett_Proj_User_KeyLink,
                       MainAction.Sett_Proj_User_Sort_Active,
                     });


      MyList<MyToolStripItemParam> arr_ts = new MyList<MyToolStripItemParam>();

      // Same conversion as in the grid menu: pre-built params are kept, bare actions are wrapped
      // with p1, and anything else is dropped.
      foreach (object p in arr)
      {
        Type type = p.GetType();
        MyToolStripItemParam tsp;
        if (type == typeof(MyToolStripItemParam))
          tsp = (MyToolStripItemParam)p;
        else if (type == typeof(MainAction))
          tsp = new MyToolStripItemParam((MainAction)p, p1);
        else
          tsp = null;
        if (tsp != null)
          arr_ts.Add(tsp);
      }

      // 2) Call ctrl-astract method to add items to array, which puts them into ContextMenu accordingly
      return Ctrl.OnCreateContextMenuStrip(arr_ts);
    }

    /// <summary>
    /// Dispatches context menu work by mode. It returns true when an item click was handled or was
    /// stopped because the save failed, and false otherwise.
    /// </summary>
    public bool OnContextMenu(ContextMenuStrip Strip, ContextMenuMode Mode, ToolStripItem Item)
    {
      switch (Mode)
      {
          // 1) Init ContextMenus for all grids
        case ContextMenuMode.Init:
          // The 1b grid and mask get menus only in a mixed overview; outside it Tbl1b is
          // p_Undefined and m_maskCtrl1b is null.
          myGrid1a.ContextMenuStrip = CreateContextMenuStrip_Grid(myGrid1a, Tbl1a);

          if (IsOverviewMixed)
            myGrid1b.ContextMenuStrip = CreateContextMenuStrip_Grid(myGrid1b, Tbl1b);

          m_maskCtrl1a.ContextMenuStrip = CreateContextMenuStrip_Mask(myGrid1a, Tbl1a);

          if (IsOverviewMixed)
            m_maskCtrl1b.ContextMenuStrip = CreateContextMenuStrip_Mask(myGrid1b, Tbl1b);

          break;

        // The strip being opened is compared with each grid's own menu to make that grid's side
        // active before any item is clicked. fireSelChangedEvent is false, so opening a menu does
        // not reload the detail grids.
        case ContextMenuMode.Opening:

          // Correct(!) context menu opening
          // Bei einem OVerview wurde das falsche Contextmenu verwendet, worin verschiede Items nicht aktiv waren. Kommt wohl daher,
          // daß die Integration des Contextmenus in die MyTextBox vielleicht nicht ganz astrein ist.
          if (myGrid1a != null && myGrid1a.ContextMenuStrip == Strip)
          {
            // true makes the key side (grid 1a) active in a mixed overview.
            OnGrid1Enter(true,false);
          }
          // myGrid1b may be null outside a mixed overview, hence the check.
          if (myGrid1b != null && myGrid1b.ContextMenuStrip == Strip)
          {
            OnGrid1Enter(false,false);
          }

          break;

          // 2) Process menu item output from OnCreateContextMenuStrip
        case ContextMenuMode.Item_Click:

          // Save form first
          if (OnEvent(Event.Save) != EventResult.OK)
            return true;

          // Page Local 
          MyToolStripItemParam tsip = Item.Tag as MyToolStripItemParam;

          // By this point the form has already been saved; if that save did not return OK, the
          // click returned true and no action ran.
          Event ev;
          // An item whose Tag is not a MyToolStripItemParam, or whose action has no mapped Event,
          // ends in the debug box and the method returns false.
          if (tsip != null && m_Mapper_mainaction_event.TryGetValueB(tsip.p_Action, out ev))
          {
            // E.g. PageLocal_Action(KeyMagic.MainAction.CylCpy)
            OnEvent(ev, tsip.p_Params);   // vCylX_ContextMenu_ActionB, but from .Designer.cs -> .ContextMenuStrip1

            // In this branch, returning false does not stop the page loction action from firing! -> Event.PageLocal
            return true;
          }
          else
            MyEnvironment.ShowDebugMsgBox();
          break;
      }

      // false tells the caller the menu event was not consumed here.
      return false;
    }

    //----------------------------------------------------------------------------------------
    // Handle application event

    private Event FuncKey2Event(Keys key)
    {
      // Uses a two-step lookup: the raw key is first mapped to a FnctKey, then the user's template
      // decides which FnctKey starts New, Copy, Delete, Save or Print.
      FnctKey fncKey;
      if (m_mapper_key_2_fnctkey.TryGetValue(key, out fncKey))
      {
        // The template is read on every key press, so changes to the user's key assignment take
        // effect at once.
        MyCont_User_Template t = DbM_Cluster.M.p_Rec_User.p_Container.p_Template;

        Event _event;
        // For example, if the template's p_Save holds the same FnctKey that F5 maps to, F5 returns
        // Event.Save.
        if (new MyDictionary<FnctKey, Event>
        {
          {t.p_New,   Event.New1_ByBtn},
          {t.p_Cpy,   Event.Cpy},
          {t.p_Del,   Event.Del},
          {t.p_Save,  Event.Save},
          {t.p_Print, Event.Print},
        }
          .TryGetValue(fncKey, out _event))
        {
          // Keys with no mapping, or whose FnctKey is not one of the five template entries, fall
          // through to Event.None.
          return _event;
        }
      }

      // Other cases
      return Event.None;
    }

    /// <summary>
    /// Only key-down and system-key-down messages are inspected. A true result means the key was
    /// consumed.
    /// </summary>
    public bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      WM_Msg wm = (WM_Msg)msg.Msg;
      if (wm == WM_Msg.WM_KEYDOWN || wm == WM_Msg.WM_SYSKEYDOWN)
      {
        switch (keyData)
        {
          // Enter is left to a multi-line TextBox. Because of the short-circuit,
          // GridActive.ProcessKey is not called at all in that case.
          case Keys.Return:
            // Keep enter working in multi-line textbox
            TextBox textBox = Control.FromHandle(msg.HWnd) as TextBox;
            if ((textBox != null && textBox.Multiline) || !GridActive.ProcessKey(keyData))
            {
              // Other cases act like usually, e.g. up/down and press return
            }
            else
            {
              // The active grid handled Enter, so it is consumed here.
              return true;
            }

            break;

          // F2 and F4 to F9 are always consumed, even when FuncKey2Event finds no mapping and
          // OnEvent receives Event.None. F3 is not listed and is passed on.
          case Keys.F2:  // See below: return, and edit fields in Package and ... are renamed; OK for now
          case Keys.F4:
          case Keys.F5:
          case Keys.F6:
          case Keys.F7:
          case Keys.F8:
          case Keys.F9:
            OnEvent(FuncKey2Event(keyData));    // Process keys on Grid1a and Grid1b, too
            return true;
        }
      }

      // Any other key, and every non-key-down message, goes back to normal processing.
      return false;
    }

    //----------------------------------------------------------------------------------------
    // Handle Ctrl Data

    public bool OnReadCtrlData(ReadReason Reason)
    {
      // In the job table, SaveOnly maps only to Job_Read, so this reads the controls back without
      // reloading grids. The reason argument is not used.
      return OnEvent(Event.SaveOnly) == EventResult.OK;
    }

    //----------------------------------------------------------------------------------------
    // Get info

    public bool IsKey        { get; set; }
    /// <summary>
    /// Derived from IsKey, so the two can never disagree.
    /// </summary>
    public bool IsCyl { get { return !IsKey; } }
    /// <summary>
    /// While this is true, OnGrid1Enter returns at once and neither the side nor the mask changes.
    /// </summary>
    public bool EnterGrid1Locked { get; set; }

    public bool ShowSideA    { get; set; }    // "Key" or "2Feed" or "AD5700" or ...
    public bool IsOverviewKeyOrCyl { get; set; }
    public bool IsOverviewMixed    { get; set; }
    /// <summary>
    /// Both overview flags are set in RegisterCommonCtrl from the control's exact type; a control
    /// that is neither type gives false.
    /// </summary>
    public bool IsOverview { get { return IsOverviewKeyOrCyl || IsOverviewMixed; } }

    /// <summary>
    /// In a mixed overview grid 1a always shows the key table. Otherwise it shows key or cylinder
    /// according to IsKey.
    /// </summary>
    public MyTblMain_Module Tbl1a        { get { return (IsOverviewMixed || IsKey) ? MyTblMain.p_Key : MyTblMain.p_Cyl; } }
    
    public MyTblMain_Module TblSuiting1a { get { return MyTblMain.KeyOrCyl2Suiting(Tbl1a.p_TblID); } }
    public MyTblMain_Module TblSuiting1b { get { return MyTblMain.KeyOrCyl2Suiting(Tbl1b.p_TblID); } }


    /// <summary>
    /// Only a mixed overview has a second main table; otherwise it is p_Undefined, which
    /// TblSuiting1b also passes on.
    /// </summary>
    public MyTblMain_Module Tbl1b { get { return IsOverviewMixed ? MyTblMain.p_Cyl : MyTblMain.p_Undefined; } }
    /// <summary>
    /// In every case this is the key table exactly when IsKey is true. Mixed with IsKey false gives
    /// Tbl1b (Cyl), mixed with IsKey true gives Tbl1a (Key), and non-mixed gives Tbl1a, which
    /// follows IsKey.
    /// </summary>
    public MyTblMain_Module TblActive      { get { return (IsOverviewMixed && !IsKey) ? Tbl1b : Tbl1a; } }
    public MyTblMain_Module TblSuitingActive { get { return (TblActive.p_TblID == TblID_Main.Key ? MyTblMain.p_KeySuiting : MyTblMain.p_CylSuiting); } }
    public MyTblMain_Module TblSuitingActiveOther { get { return (TblActive.p_TblID == TblID_Main.Key ? MyTblMain.p_CylSuiting : MyTblMain.p_KeySuiting); } }
    /// <summary>
    /// The grid, mask and fixed-object list use the same condition as TblActive, so all of them
    /// switch together when IsKey changes.
    /// </summary>
    public MyGrid           GridActive     { get { return (IsOverviewMixed && !IsKey) ? myGrid1b : myGrid1a; } }
    public MyCtrl_StructMask MaskActive    { get { return (IsOverviewMixed && !IsKey) ? m_maskCtrl1b : m_maskCtrl1a; } }
    public MyList<MyStuObjFix> ListObjFixActive { get { return (IsOverviewMixed && !IsKey) ? m_list_objfix1b : m_list_objfix1a; } }

    /// <summary>
    /// A mixed overview reports the key or cylinder overview id according to the active side. Other
    /// views report their fixed m_item_id.
    /// </summary>
    public StructItemID   ItemIDActive
    {
      get
      {
        if (IsOverviewMixed)
        {
          if (IsKey)
            return StructItemID.Key_Overview;
          else
            return StructItemID.Cyl_Overview;
        }
        else
          return m_item_id;
      }
    }

    //----------------------------------------------------------------------------------------
    // Register common form ctrl

    public void RegisterCommonCtrl(MyUserControl ctrl, MyCtrl_OverviewHG ctrlOverviewHG,
      MySplitContainer verSplit1, 
      MySplitContainer verSplit2, MySplitContainer horSplit1, 
      MySplitContainer horSplit2, MySplitContainer horSplit3,
      MyGrid grid1a, MyGrid grid1b, MyGrid grid2, MyGrid grid3, 
      MyToolStrip strip1, MyToolStrip strip1a, MyToolStrip strip1b, MyToolStrip strip2,MyToolStrip strip3, MyToolStrip strip4,
      Panel pan4)
    {
      // Member
      Ctrl = ctrl;
      myCtrlOverviewHG = ctrlOverviewHG;

      // Splitters, grids, strips and the mask panel are stored first, because the table
      // properties, masks and handlers set below rely on them.
      VerSplit1  = verSplit1; 
      VerSplit2  = verSplit2; 
      HorSplit1  = horSplit1; 
      HorSplit2  = horSplit2; 
      HorSplit3  = horSplit3; 
      myGrid1a   = grid1a; 
      myGrid1b   = grid1b; 
      myGrid2    = grid2; 
      myGrid3    = grid3; 
      myStrip1   = strip1;
      myStrip1a  = strip1a;
      myStrip1b  = strip1b;
      myStrip2   = strip2;
      myStrip3   = strip3;
      myStrip4   = strip4;
      panel4     = pan4;     // Mask container panel
      // Clears the last-selected references for grids 2 and 3.
      m_lastGrid2        = null;
      m_lastGrid3        = null;

      // Emptying the panel makes OnGrid1Enter's Count == 0 check true, so the first grid enter
      // installs a mask.
      if (panel4 != null)
        panel4.Controls.Clear();

      //
      // Overview property
      //

      Type overviewType = ctrl.GetType();
      // These must be set before the masks are created, because Tbl1a and Tbl1b read
      // IsOverviewMixed.
      IsOverviewKeyOrCyl = overviewType == typeof(MyCtrl_StructOverviewKeyOrCyl);
      IsOverviewMixed    = overviewType == typeof(MyCtrl_StructOverviewMixed);

      // Tbl1a is evaluated at this moment with the current IsKey. Outside a mixed overview, the
      // mask's table is the one for the side IsKey holds now.
      m_maskCtrl1a = new MyCtrl_StructMask { Grid = myGrid1a, Tbl = Tbl1a, Data = this };
      m_maskCtrl1a.RegisterList();

      if (IsOverviewMixed)
      {
        // The second mask exists only in a mixed overview; MaskActive asks for it only in that
        // case.
        m_maskCtrl1b = new MyCtrl_StructMask { Grid = myGrid1b, Tbl = Tbl1b, Data = this };
        m_maskCtrl1b.RegisterList();
      }
      else
        m_maskCtrl1b = null;

      //
      // Buttons
      //

      VerSplit2.p_InterceptTabKey = true;

      // Buttons
      m_btn_new2              = MyUserControl.CreateToolStripButton(OnBtnClick_New2,           ImgID.New_16x16,       StrID.New);
      // Each button's click handler only posts its Event inside a wait-cursor scope.
      m_btn_del2              = MyUserControl.CreateToolStripButton(OnBtnClick_Del2,           ImgID.Del_16x16,       StrID.Delete);
      m_btn_synch_suiting     = MyUserControl.CreateToolStripButton(OnBtnClick_SynchSuiting2,  Properties.Resources.SynchSuiting_16x16,       StrID.SynchSuiting);
      // The toggle's checked state mirrors the shared lock-system cache flag that
      // OnBtnClick_SynchSuiting2 flips.
      m_btn_synch_suiting.Checked = m_cache.m_locksysState.p_SynchSuiting;
      m_btn_assign2           = MyUserControl.CreateToolStripButton(OnBtnClick_Assign2,        ImgID.AssignRed_16x16, null);
      m_btn_assign3           = MyUserControl.CreateToolStripButton(OnBtnClick_Assign3,        ImgID.AssignRed_16x16, null);
      m_btn_assign4           = MyUserControl.CreateToolStripButton(OnBtnClick_Assign4,        ImgID.AssignRed_16x16, null);

      // Init
      m_last_timestamp_key_suiting                           = long.MaxValue;

      // Each tuple pairs one or more events with the job sequence stored for them. For example,
      // Save reads the controls, reloads grids 2 and 3, invalidates, refreshes the strips and
      // writes last. Goto only reads and runs the context action.
      var data = new[]
      {
        // Need to load and refresh at the start
        Tuple.Create( new[] { Event.Load_GridAll_SetFocus },
                      new Job[] {Job_Load_Grid1, Job_Write, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.Load_GridAll },
                      new Job[] {Job_Load_Grid1, Job_Write_DoNotSetFocus, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        , 
        Tuple.Create( new[] { Event.New2_ByBtn }, 
                      new Job[] {Job_Read, Job_New2, Job_Write, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.Del2_ByBtn },
                      new Job[] {Job_Read, Job_Del2, Job_Write, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.New1_ByBtn, Event.New1_ByDblClick },
                      new Job[] {Job_Read, Job_New1, Job_Write, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.Cpy,  Event.Replace, Event.Print, Event.FindShowDlg, Event.Export, Event.KeyArticle, Event.CylArticle, Event.Epos, Event.UserDefSort, Event.Status },
                      new Job[] {Job_Read,
                                  Job_ContextAction, Job_Invalidate_Grid_All, Job_Write})
        ,
        Tuple.Create( new[] { Event.Filter },
                      new Job[] {Job_Read, 
                                  Job_ContextAction, Job_Load_Grid1, Job_Write, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.Goto },
                      new Job[] {Job_Read, 
                                  Job_ContextAction})
        ,
        Tuple.Create( new[] { Event.SaveOnly },
                      new Job[] {Job_Read})
        ,
        Tuple.Create( new[] { Event.Save },
                      new Job[] {Job_Read, 
                                 Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All, Job_Write})
        ,
        Tuple.Create( new[] { Event.Del, Event.Sett_Proj_User_KeyLink },
                      new Job[] {Job_ContextAction, Job_Write, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All}) // fire Event.ComboBoxChanged
        ,
        Tuple.Create( new[] { Event.SelectAll, Event.Selection_Copy, Event.Selection_Paste, Event.Selection_Toggle, 
                              Event.Sett_Proj_User_Sort_FavoriteSubMenu, Event.Sett_Proj_User_Grid, Event.Sett_Proj_User_Sort_Active, Event.Sett_Proj_User_Sort_Favorite,
                              Event.Grid_ClipBoard_Copy},
                      new Job[] {Job_ContextAction, Job_SelChanged_Grid1, Job_Write, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.Refresh_ToolStrip1 },
                      new Job[] {Job_Refresh_ToolStrip1, Job_Refresh_ToolStrip1a, Job_Refresh_ToolStrip1b})
        ,
        Tuple.Create( new[] { Event.Refresh_ToolStripAll },
                      new Job[] {Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.SelChanged_Grid1 },
                      new Job[] {Job_SelChanged_Grid1, Job_Write, Job_Load_Grid2, Job_Load_Grid3, Job_Invalidate_Grid_All, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.SelChanged_Grid2 },
                      new Job[] {Job_Load_Grid3, Job_Invalidate_Grid_3, Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.SelChanged_Grid3 },
                      new Job[] {Job_Refresh_ToolStrip_All})
        ,
        Tuple.Create( new[] { Event.Assign2 },
                      new Job[] {Job_Assign2, Job_Load_Grid2, Job_Sel_Grid3, Job_Invalidate_Grid_All})
        ,
        Tuple.Create( new[] { Event.Assign3 },
                      new Job[] {Job_Assign3, Job_Sel_Grid2, Job_Sel_Grid3, Job_Invalidate_Grid_All})
        ,
        Tuple.Create( new[] { Event.Assign4 },
                      new Job[] {Job_Assign4, Job_Load_Grid2,Job_Sel_Grid3, Job_Invalidate_Grid_All})
        ,
        Tuple.Create( new[] { Event.SideChanged, Event.ComboBoxChanged },
                      new Job[] {Job_ReadonlyEnableClear, Job_Load_Grid2, Job_Load_Grid3, Job_Refresh_ToolStrip_All, Job_Invalidate_Grid_All})
        ,
      };

      // The table is rebuilt on every registration. All events in one tuple share the same Job[]
      // instance.
      m_dict_event_2_jobs = new MyDictionary<Event, Job[]>();
      foreach (var tup in data)
      {
        foreach (var e in tup.Item1)
        {
          m_dict_event_2_jobs.Add(e, tup.Item2);
        }
      }

      // Buttons right
      m_btn_assign2.Alignment = ToolStripItemAlignment.Right;
      m_btn_assign3.Alignment = ToolStripItemAlignment.Right;
      m_btn_assign4.Alignment = ToolStripItemAlignment.Right;

      // Data
      myGrid1a.p_Data.p_Flags        = GridFlag.None;
      // Grids 1a and 1b share one action handler; grids 2 and 3 each have their own and show no
      // line numbers.
      myGrid1a.p_ActionHandler       = GridActionHandler1;
      // Grid 1b may be absent, so it is only configured when present.
      if (myGrid1b != null)
      {
        myGrid1b.p_Data.p_Flags      = GridFlag.None;
        myGrid1b.p_ActionHandler     = GridActionHandler1;
      }
      myGrid2.p_Data.p_Flags         = GridFlag.NoLineNumber;
      myGrid2.p_ActionHandler        = GridActionHandler2;
      myGrid3.p_Data.p_Flags         = GridFlag.NoLineNumber;
      myGrid3.p_ActionHandler        = GridActionHandler3;
    }

    //----------------------------------------------------------------------------------------
    // Grid1 enter and mask

    private void OnGrid1Enter(bool swap2Grid1a, bool fireSelChangedEvent)
    {
      // The lock suppresses both the side switch and the optional SelChanged_Grid1 event.
      if (EnterGrid1Locked)
      {
        return;
      }

      // If this enter event sets a new value, the screen mask will be swapped
      bool oldKeyState = IsKey;

      // If in side A mode, swap
      if (IsOverviewMixed)
      {
        // In a mixed overview the entered grid decides the side. Only that side's strip is
        // enabled, and it is drawn as Marked1.
        if (swap2Grid1a)
        {
          IsKey = true;
          myStrip1a.Enabled = true;
          myStrip1b.Enabled = false;

          myStrip1a.Appearance_Swap(ToolStripAppearance.Marked1);
          myStrip1b.Appearance_Swap(ToolStripAppearance.Normal);
        }
        else
        {
          IsKey = false;
          myStrip1a.Enabled = false;
          myStrip1b.Enabled = true;

          myStrip1a.Appearance_Swap(ToolStripAppearance.Normal);
          myStrip1b.Appearance_Swap(ToolStripAppearance.Marked1);
        }
      }
      else if (m_item_id.ToString().StartsWith("Key"))
      {
        // Outside a mixed overview swap2Grid1a is ignored. The side comes from the enum name of
        // m_item_id, so an id whose name starts with "Cyl" sets IsKey to false.
        IsKey = true;
      }
      else if (m_item_id.ToString().StartsWith("Cyl"))
      {
        IsKey = false;
      }
      else
      {
        // An id with neither prefix shows the debug box and falls back to the key side.
        MyEnvironment.ShowDebugMsgBox();
        IsKey = true;
      }

      // The mask is rebuilt only when the side changed, or when the panel is still empty after
      // RegisterCommonCtrl.
      if (oldKeyState != IsKey || panel4.Controls.Count == 0) SetMaskCtrl();

      // SelChanged_Grid1 runs the selection, write, grid 2 and 3 reload, invalidate and strip
      // refresh jobs.
      if (fireSelChangedEvent) OnEvent(Event.SelChanged_Grid1);
    }

    /// <summary>
    /// Replaces the panel's content with the active side's mask, sized to fill the panel.
    /// </summary>
    private void SetMaskCtrl()
    {
      // Clearing first keeps only one mask in the panel when switching sides.
      panel4.Controls.Clear();

      MyCtrl_StructMask ctrl = MaskActive;

      // Apply mask to the behind lying panel

      ctrl.Top = 0;
      ctrl.Width  = panel4.Width;
      ctrl.Height = panel4.Height;

      panel4.Controls.Add(ctrl);
      panel4.Refresh();
    }

    /// <summary>
    /// Each button handler posts its Event inside the using block, so the wait cursor covers the
    /// whole job sequence.
    /// </summary>
    public void OnBtnClick_Del2(object sender, EventArgs e)
    {
      using (new MyWaitCursor(100))
      {
        OnEvent(Event.Del2_ByBtn);
      }
    }

    public void OnBtnClick_New2(object sender, EventArgs e)
    {
      using (new MyWaitCursor(100))
      {
        OnEvent(Event.New2_ByBtn);
      }
    }

    public void OnBtnClick_Assign2(object sender, EventArgs e)
    {
      using (new MyWaitCursor(100))
      {
        OnEvent(Event.Assign2);
      }
    }

    /// <summary>
    /// Flips the shared synch-suiting flag, keeps the button's check state equal to it, then fires
    /// SelChanged_Grid1 so that grids 2 and 3 reload under the new setting.
    /// </summary>
    private void OnBtnClick_SynchSuiting2(object sender, EventArgs e)
    {
      using (new MyWaitCursor(100))
      {
        // The flag is held in m_cache rather than in this class, so its value is kept there
        // between toggles.
        var cch = m_cache.m_locksysState;
        cch.p_SynchSuiting = !cch.p_SynchSuiting;
        m_btn_synch_suiting.Checked = cch.p_SynchSuiting;
        OnEvent(Event.SelChanged_Grid1);
      }

    }

    public void OnBtnClick_Assign3(object sender, EventArgs e)
    {
      using (new MyWaitCursor(100))
      {
        OnEvent(Event.Assign3);
      }
    }

    public void OnBtnClick_Assign4(object sender, EventArgs e)
    {
      using (new MyWaitCursor(100))
      {
        OnEvent(Event.Assign4);
      }
    }
  }
}
