/*
 * Base control for the program's panels. It provides empty virtual hooks for layout, state,
 * worker, tree-node and data steps, builds context menus and toolbar items, and paints a flat
 * background with a splitter line. A control built with init data subscribes to program events;
 * _OnProgEvent passes each event to OnProgEvent and also passes Ctrl events to OnProgEventCtrl.
 * Context menus run through OnContextMenu: each item is initialised when created, the strip
 * reports Opening, each menu item is then enabled, and clicks come back with the clicked item.
 * Static helpers build labels, buttons, tree nodes and other controls from the shared fonts,
 * colours and margins.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace KeyMagic.UserControls
{
    public class MyUserControl : UserControl
    {
        /// <summary>
        /// The fonts, text colour and button margin are static, so every instance and all the
        /// static helpers share the same objects.
        /// </summary>
        private static Font m_BigFont = new Font("MS Sans Serif", 11, FontStyle.Regular);
        private static Font m_NormalFont = new Font("MS Sans Serif", 8.25F, FontStyle.Regular);
        /// <summary>
        /// Read once, when the class is first used; later changes to the ToolStrip_Fore colour do
        /// not reach this field.
        /// </summary>
        private static Color m_TxtColor = MyAppearance.GetColor(ColorID.ToolStrip_Fore);
        /// <summary>
        /// Shared by all instances, so it holds the cursor position of whichever context menu
        /// opened last.
        /// </summary>
        private static Point m_ContextMenuCursorPosWhenOpened = Point.Empty;
        private static Padding m_BtnMargin = new Padding(2, 1, 2, 2);
        /// <summary>
        /// Stays null after the parameterless constructor until p_InitData is set; p_LayHandler,
        /// p_Lay, p_Strip and FindParam all read through it.
        /// </summary>
        private MyUserCtrlInitData m_InitData;
        private DataHandlingType m_DataHandlingType = DataHandlingType.No;
        private bool m_UseTabStop = true;

        public static Point p_ContextMenuCursorPosWhenOpened
        {
            get { return m_ContextMenuCursorPosWhenOpened; }
            set { m_ContextMenuCursorPosWhenOpened = value; }
        }


        //--- V i r t u a l L a y o u t - F u n c t i o n s 

        public virtual void         OnInitDesignerCode()                       {}
        /// <summary>
        /// Every hook here is empty, so a derived control overrides only the steps it needs, and
        /// calling base from an override does nothing.
        /// </summary>
        public virtual void         OnInitCode()                               {}
        public virtual void         OnDispose()                                {}
        public virtual void         OnInitCtrls()                              {}
        public virtual void         OnRefreshCtrls()                           {}
        public virtual void         OnCtrlAdded()                              {}
        public virtual void         OnCtrlRemoving()                           {}
        public virtual void         OnSetInitialFocus()                        {}
        public virtual void         OnSetState()                               {}
        public virtual void         OnSynchState()                             {}
        public virtual void         OnGetState()                               {}
        public virtual void         OnRegisterDataHandlingType()               {}
        public virtual void         OnSetNewInstanceData()                     {}
        public virtual void         OnProgEvent(ProgramEventArgs e)            {}

        /// <summary>
        /// Any of the three flags in the mask makes the control rerun the context menu Init stage
        /// with no strip. The base OnContextMenu ignores Init, so this only has an effect in
        /// overrides that handle Init.
        /// </summary>
        public virtual void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            if ((Flags & (CtrlFlag.OnBlackList_Changed | CtrlFlag.OnColorTheme_Changed | CtrlFlag.OnSomethingChanged_PlzRefreshMeIfYouHaveAContextMenu)) != 0) OnContextMenu(null, ContextMenuMode.Init, null);
        }


        //--- V i r t u a l - T r e e v i e w - F u n c t i o n s 

        public virtual void         OnWorker_Init()                            {}
        /// <summary>
        /// Worker hooks; all of them are empty in the base class.
        /// </summary>
        public virtual void         OnWorker_ProgressStep()                    {}
        public virtual void         OnWorker_ProgressText(MyForm_Worker Worker){}
        public virtual void OnWorker_Completed(MyForm_Worker Worker) { }
        public virtual void         OnWorker_FormClosing()                     {}

        /// <summary>
        /// The base marks the edit as not processed; it counts as processed only when an override
        /// sets p_Processed.
        /// </summary>
        public virtual void OnTreeNode_Edit(TreeNodeEditMode Mode, MyTreeNodeEditArgs Args)
        {
            Args.p_Processed = false;
        }

        public virtual void         OnInstanceDataSet()                        {}
        /// <summary>
        /// Returns true unless overridden.
        /// </summary>
        public virtual bool OnReadCtrlData(ReadReason Reason) { return true; }
        public virtual void         OnWriteCtrlData()                          {}
        public virtual void         OnHeavyLoadData(bool SetFocus)             {}
        public virtual void         OnSaveData() { }


        //--- V i r t u a l - C o n t e x t - M e n u - F u n c t i o n s 

        public virtual void OnContextMenu(ContextMenuStrip Strip, ContextMenuMode Mode, ToolStripItem Item)
        {
            // Only the three item stages go to MyContextMenu; Init and Opening fall through and
            // are left to overrides. An override that skips calling base loses item
            // initialisation, click handling and enabling.
            switch (Mode)
            {
                case ContextMenuMode.Item_Init:   MyContextMenu.OnInit(Strip, Item); break;
                case ContextMenuMode.Item_Click:  MyContextMenu.OnClick(this, Strip, Item); break;
                case ContextMenuMode.Item_Enable: MyContextMenu.OnEnable(this, Strip, Item); break;
            }
        }

        /// <summary>
        /// The base supplies no parameters and returns false, which makes OnContextAction do
        /// nothing. An override must return true and fill ParamOut for the action to run.
        /// </summary>
        public virtual bool OnContextParam(MainAction Action, Control SourceControl, object[] ParamIn, out object[] ParamOut)
        {
            ParamOut = new object[0];
            return false;
        }

        /// <summary>
        /// Asks OnContextParam to turn the source control and inputs into action parameters, and
        /// calls MyMainAction.OnAction only when it returns true.
        /// </summary>
        public void OnContextAction(MainAction Action, MainActionFlag flag, Control SourceControl, params object[] ParamsIn)
        {
            if (OnContextParam(Action, SourceControl, ParamsIn, out object[] ParamsOut)) MyMainAction.OnAction(Action, flag, ParamsOut);
        }
        /// <summary>
        /// Same as the overload above, with MainActionFlag.None.
        /// </summary>
        public void OnContextAction(MainAction Action, Control SourceControl, params object[] ParamsIn) => OnContextAction(Action, MainActionFlag.None, SourceControl, ParamsIn);

        /// <summary>
        /// Designer constructor: it turns on user painting with double buffering and redraw on
        /// resize. It neither stores init data nor subscribes to program events.
        /// </summary>
        public MyUserControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
        }

        /// <summary>
        /// Runtime constructor. C# runs base constructors first, so a derived control's
        /// OnInitDesignerCode override runs here before that control's own constructor body.
        /// </summary>
        public MyUserControl(MyUserCtrlInitData InitData)
        {
            m_InitData = InitData;

            // Removed again in Dispose(true); the handler is on a static member, so while it is
            // attached it keeps this control reachable.
            MyEvent.p_ProgramEventHandler += _OnProgEvent;
            InitializeComponent();
            OnInitDesignerCode();
        }

        /// <summary>
        /// Every program event reaches OnProgEvent; only Ctrl events also unpack their CtrlFlag
        /// parameter and go on to OnProgEventCtrl.
        /// </summary>
        void _OnProgEvent(object Sender, ProgramEventArgs e)
        {
            OnProgEvent(e);
            if (e.EventID == ProgramEvent.Ctrl)
            {
                CtrlFlag p = e.ParamAs<CtrlFlag>();
                OnProgEventCtrl(Sender, p);
            }
        }
        /// <summary>
        /// Fills the client area with BackColor and draws a one-pixel line in the splitter colour
        /// across the full width at y = 1. base.OnPaint is not called, so handlers attached to the
        /// Paint event are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(BackColor, ClientRectangle);
            e.Graphics.DrawLine(MyAppearance.GetColor(ColorID.Splitter_Back), 0, 1, ClientRectangle.Width, 1);
        }

        /// <summary>
        /// Unhooks from program events only when disposing; OnDispose runs on both paths, before
        /// the base releases the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) MyEvent.p_ProgramEventHandler -= _OnProgEvent;
            OnDispose();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds one menu item from an object that MyToolStripItemParam.ConvertTo accepts, and
        /// returns null when it does not. The three-argument form attaches the given children as a
        /// drop-down.
        /// </summary>
        public ToolStripItem CreateContextMenuItem(ContextMenuStrip Strip, object Obj, IEnumerable<object> SubObjEnumerable)
        {
            MyToolStripItemParam p = MyToolStripItemParam.ConvertTo(Obj);
            if (p == null) return null;

            // A separator keeps its parameter in Tag but gets no owner, no click handler and no
            // Item_Init call.
            if (p.p_Action == MainAction.Separator)
            {
                return new ToolStripSeparator() { Tag = p };
            }
            ToolStripMenuItem Item = new ToolStripMenuItem();
            Item.Tag = p;
            // Setting Owner puts the item into the strip's Items. The click handler later finds
            // the strip again through the Owner of the top-level item.
            Item.Owner = Strip;
            Item.Click += _OnContextMenuClick;
            // Shortcut texts come from the current user's template: for new, copy, delete, save
            // and print, the assigned function key is shown, and no shortcut is shown when it is
            // FnctKey.None.
            MyCont_User_Template t = DbM_Cluster.M.p_Rec_User.p_Container.p_Template;
            switch (p.p_Action)
            {
                case MainAction.RecNew:  if (t.p_New != FnctKey.None) Item.ShortcutKeyDisplayString = MyFldValues.GetDispText(t.p_New); break;
                case MainAction.RecCpy:  if (t.p_Cpy != FnctKey.None) Item.ShortcutKeyDisplayString = MyFldValues.GetDispText(t.p_Cpy); break;
                case MainAction.RecDel:  if (t.p_Del != FnctKey.None) Item.ShortcutKeyDisplayString = MyFldValues.GetDispText(t.p_Del); break;
                case MainAction.RecSave: if (t.p_Save != FnctKey.None) Item.ShortcutKeyDisplayString = MyFldValues.GetDispText(t.p_Save); break;
                case MainAction.Print:   if (t.p_Print != FnctKey.None) Item.ShortcutKeyDisplayString = MyFldValues.GetDispText(t.p_Print); break;
            }
            // Item_Init runs after Tag and the shortcut text are set, so the handler sees both.
            OnContextMenu(Strip, ContextMenuMode.Item_Init, Item);
            if (SubObjEnumerable != null)
            {
                foreach (object p2 in SubObjEnumerable)
                {
                    // Each child goes through the two-argument overload, so a child can expand
                    // into its own submenu. Because its Owner is the strip, it is removed from the
                    // strip's top-level Items before being nested under Item.
                    ToolStripItem SubItem = CreateContextMenuItem(Strip, p2);
                    Strip.Items.Remove(SubItem);
                    Item.DropDownItems.Add(SubItem);
                }
            }

            return Item;
        }

        /// <summary>
        /// Expands the actions that have submenus into lists of child parameters and passes them to
        /// the three-argument overload; every other action becomes a single item.
        /// </summary>
        public ToolStripItem CreateContextMenuItem(ContextMenuStrip Strip, object Obj)
        {
            MyToolStripItemParam Data = MyToolStripItemParam.ConvertTo(Obj);
            if (Data == null) return null;

            switch (Data.p_Action)
            {
                case MainAction.Sett_Proj_User_Sort_FavoriteSubMenu:
                    {
                        MyList<object> l = new MyList<object>();
                        // One entry for each favourite sort of the module that MyTools.FindParam
                        // picks from the parameters. Each entry gets the sort first, then the
                        // non-null original parameters. The list stops at 7 entries, so with 10
                        // favourites only the first 7 appear.
                        foreach (MyCont_Sort Sort in MyTools.FindParam<MyTblMain_Module>(Data.p_Params).p_Module.p_List_Sort_Favorite)
                        {
                            MyList<object> Args = new MyList<object> {Sort};
                            foreach (object inp in Data.p_Params.Where(x => x != null)) Args.Add(inp);
                            l.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Sort_Favorite, Args.ToArray()));
                            if (l.Count == 7) break;
                        }
                        return CreateContextMenuItem(Strip, Data, l);
                    }
                case MainAction.Sett_Proj_User_Consolidate_SubMenu:
                    {
                        // The two entries for the active consolidation come first. A separator
                        // follows only when favourites exist, and then each favourite adds a
                        // Selected entry and an All entry.
                        MyList<object> l = new MyList<object>();
                        MyTblMain_Module Tbl = MyTools.FindParam<MyTblMain_Module>(Data.p_Params);
                        l.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Consolidate_Active_Selected, Tbl, Tbl.p_Module.p_Cons_Active));
                        l.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Consolidate_Active_All, Tbl, Tbl.p_Module.p_Cons_Active));
                        if (Tbl.p_Module.p_List_Cons_Favorite.Count > 0) l.Add(MainAction.Separator);
                        foreach (MyCont_Cons Cons in Tbl.p_Module.p_List_Cons_Favorite)
                        {
                            l.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Consolidate_Favorite_Selected, Tbl, Cons));
                            l.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Consolidate_Favorite_All, Tbl, Cons));
                            if (l.Count == 14) break;
                        }
                        return CreateContextMenuItem(Strip, Data, l);
                    }
                case MainAction.Sett_Proj_User_MatrixSubMenu:
                    {
                        // The list is disposed when the block is left, after the item and all its
                        // children have been built. When favourite sorts exist, a favourite
                        // submenu entry and a separator come first; the recursive call expands
                        // that entry through the Sort_FavoriteSubMenu case.
                        using (MyList<object> l = new MyList<object>())
                        {
                            if (Data.p_Tbl.p_Module.p_List_Sort_Favorite.Count > 0) l.AddRange(new object[] { new MyToolStripItemParam(MainAction.Sett_Proj_User_Sort_FavoriteSubMenu, Data.p_Tbl), MainAction.Separator });
                            l.AddRange(new object[] { new MyToolStripItemParam(MainAction.Sett_Proj_User_Matrix, Data.p_Tbl), new MyToolStripItemParam(MainAction.Sett_Proj_User_Sort_Active, Data.p_Tbl) });
                            return CreateContextMenuItem(Strip, Data, l);
                        }
                    }
                default: return CreateContextMenuItem(Strip, Data, (IEnumerable<object>)null);
            }
        }


        /// <summary>
        /// Nested items are owned by their drop-down, not by the strip. The handler therefore walks
        /// OwnerItem up to the top-level item, whose Owner is the ContextMenuStrip, before
        /// reporting the click. Clicks whose top owner is not a ContextMenuStrip are ignored.
        /// </summary>
        void _OnContextMenuClick(object sender, EventArgs e)
        {
            ToolStripItem Item = sender as ToolStripItem;
            if (Item != null)
            {
                ToolStripItem OwnerItem = Item, OwnerItem2; while ((OwnerItem2 = OwnerItem.OwnerItem) != null) OwnerItem = OwnerItem2;
                ContextMenuStrip Strip = OwnerItem.Owner as ContextMenuStrip;
                if (Strip != null) OnContextMenu(Strip, ContextMenuMode.Item_Click, Item);
            }
        }

        /// <summary>
        /// Creates the strip and hooks Opening before filling it, so the enable pass runs each time
        /// the menu opens.
        /// </summary>
        public ContextMenuStrip OnCreateContextMenuStrip(IEnumerable<object> Enumerable)
        {
            MyContextMenuStrip Strip = new MyContextMenuStrip();
            Strip.Opening += _OnMenuStripOpening;
            OnAddContextMenuItems(Strip, Enumerable);
            return Strip;
        }


        /// <summary>
        /// Walks the items recursively. It asks OnContextMenu to enable each ToolStripMenuItem and
        /// then descends into that item's drop-down; separators and other item types are skipped.
        /// </summary>
        void _EnableItems(ContextMenuStrip Strip, ToolStripItemCollection Items)
        {
            foreach (ToolStripItem Item in Items)
            {
                if (Item.GetType() != typeof(ToolStripSeparator))
                {
                    ToolStripMenuItem Item2 = Item as ToolStripMenuItem;
                    if (Item2 != null)
                    {
                        OnContextMenu(Strip, ContextMenuMode.Item_Enable, Item);
                        if (Item2.DropDownItems.Count > 0)
                            _EnableItems(Strip, Item2.DropDownItems);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the cursor position, gives overrides the Opening stage, and only then runs the
        /// enable pass, so items added or changed during Opening are enabled too. When the sender
        /// is not a ContextMenuStrip, Opening is still reported with a null strip, but no items are
        /// enabled.
        /// </summary>
        void _OnMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStrip Strip = sender as ContextMenuStrip;
            p_ContextMenuCursorPosWhenOpened = Cursor.Position;
            OnContextMenu(Strip, ContextMenuMode.Opening, null);

            if (Strip != null) _EnableItems(Strip, Strip.Items);
        }

        /// <summary>
        /// Appends ready-made items; a null array is ignored.
        /// </summary>
        public void OnAddContextMenuItems(ContextMenuStrip Strip, ToolStripItem[] Items)
        {
            if (Items != null)
            {
                foreach (ToolStripItem Item in Items)
                    Strip.Items.Add(Item);
            }
        }

        /// <summary>
        /// Adds items while keeping separators tidy. A separator is skipped on an empty strip or
        /// straight after another separator, and a trailing separator is removed at the end. For
        /// example, Sep, A, Sep, Sep, B, Sep on an empty strip gives A, Sep, B.
        /// </summary>
        public void OnAddContextMenuItems(ContextMenuStrip Strip, IEnumerable<object> Enumerable)
        {
            if (Enumerable != null)
            {
                bool SeparatorAdded = false;
                foreach (object Item in Enumerable)
                {
                    MyToolStripItemParam p = MyToolStripItemParam.ConvertTo(Item);
                    // Objects that ConvertTo rejects are skipped.
                    if (p == null) continue;

                    bool Result;
                    switch (p.p_Action)
                    {
                        case MainAction.Sett_Proj_UserAll_DocuParent:
                        case MainAction.Sett_Proj_UserAll_FldDesc:
                        case MainAction.Sett_Proj_UserAll_StatusDesc:
                        case MainAction.Export:
                            Result = true;
                            break;

                        // Strip.Items.Count includes items that were on the strip before this
                        // call, so a leading separator is kept when the strip already holds items.
                        case MainAction.Separator: Result = (Strip.Items.Count > 0 && !SeparatorAdded); break;
                        default: Result = true; break;
                    }

                    if (Result)
                    {
                        Strip.Items.Add(CreateContextMenuItem(Strip, p));
                        SeparatorAdded = p.p_Action == MainAction.Separator;
                    }
                }
                // SeparatorAdded is true only when the last added item was a separator, so only
                // that one is removed.
                if (Strip.Items.Count > 0 & SeparatorAdded) Strip.Items.RemoveAt(Strip.Items.Count - 1);
            }
        }

        /// <summary>
        /// Disposes every control in the collection, descending first into table, flow and split
        /// containers. The controls are copied out first because disposing a control removes it
        /// from its parent's collection, which would disturb the loop.
        /// </summary>
        public void DestroyAllChildCtrl(Control.ControlCollection Controls)
        {
            Collection<Control> Ctrls = new Collection<Control>();
            foreach (Control c in Controls) Ctrls.Add(c);
            foreach (Control c in Ctrls)
            {
                // Matching uses the exact runtime type name, so subclasses of these panels are
                // disposed without the explicit descent.
                switch (c.GetType().Name)
                {
                    case "TableLayoutPanel":
                        DestroyAllChildCtrl(((TableLayoutPanel)c).Controls);
                        break;
                    case "FlowLayoutPanel":
                        DestroyAllChildCtrl(((FlowLayoutPanel)c).Controls);
                        break;
                    case "SplitContainer":
                        SplitContainer p = (SplitContainer)c;
                        DestroyAllChildCtrl(p.Panel1.Controls);
                        DestroyAllChildCtrl(p.Panel2.Controls);
                        break;
                }
                c.Dispose();
            }
        }

        /// <summary>
        /// Replaces the strip's items with Items. Hosted controls that are not among the new items
        /// are disposed, the strip is cleared, and each non-null new item is added. Passing null
        /// disposes every hosted control and leaves the strip empty.
        /// </summary>
        public static void RefreshToolStripItems(ToolStrip Strip, params ToolStripItem[] Items)
        {
            if (Strip != null)
            {
                // ToList takes a snapshot of the hosts, because disposing one can change
                // Strip.Items during the loop.
                foreach (ToolStripControlHost Host in Strip.Items.OfType<ToolStripControlHost>().Where(x => Items == null || !Items.Contains(x)).ToList()) Host.Dispose();
                Strip.Items.Clear();
                if (Items != null)
                {
                    foreach (ToolStripItem Item in Items)
                        if (Item != null) Strip.Items.Add(Item);
                }
                Strip.Update();
            }
        }

        /// <summary>
        /// Main label builder; the image is set, unscaled and to the left of the text, only when
        /// Img is not null.
        /// </summary>
        public static ToolStripLabel CreateToolStripLabel(object Tag, string Text, Image Img, Font f, Color TextForeColor, Padding Pad)
        {
            ToolStripLabel l = new ToolStripLabel();
            l.Tag = Tag;
            l.Text = Text;
            l.Font = f;
            l.ForeColor = TextForeColor;
            l.Margin = Pad;
            if (Img != null)
            {
                l.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                l.ImageScaling = ToolStripItemImageScaling.None;
                l.ImageAlign = ContentAlignment.MiddleLeft;
                l.Image = Img;
            }
            return l;
        }

        /// <summary>
        /// These overloads fill in defaults: m_TxtColor, the bold title font and zero padding. The
        /// image-with-text and font overloads instead leave 20 pixels of padding on the right.
        /// </summary>
        public static ToolStripLabel CreateToolStripLabel(object Tag, string Text, Image Img, Font f, Padding Pad) { return CreateToolStripLabel(Tag, Text, Img, f, m_TxtColor, Pad); }
        public static ToolStripLabel CreateToolStripLabel(string Text, Color TextForeColor) { return CreateToolStripLabel(null, Text, null, MyAppearance.Font_TitleBold, TextForeColor, new Padding(0)); }
        public static ToolStripLabel CreateToolStripLabel(string Text) { return CreateToolStripLabel(null, Text, null, MyAppearance.Font_TitleBold, m_TxtColor, new Padding(0)); }
        public static ToolStripLabel CreateToolStripLabel(Image Img, string Text) { return CreateToolStripLabel(null, Text, Img, MyAppearance.Font_TitleBold, m_TxtColor, new Padding(0)); }
        public ToolStripLabel CreateToolStripLabel(object Tag, StrID StrID, Padding Pad) { return CreateToolStripLabel(Tag, MyCult.GetStr(StrID), null, MyAppearance.Font_TitleBold, Pad); }
        public ToolStripLabel CreateToolStripLabel(object Tag, StrID StrID) { return CreateToolStripLabel(Tag, MyCult.GetStr(StrID), null, MyAppearance.Font_TitleBold, new Padding(0)); }
        public static ToolStripLabel CreateToolStripLabel(object Tag, string Text) { return CreateToolStripLabel(Tag, Text, null, MyAppearance.Font_TitleBold, new Padding(0)); }
        public ToolStripLabel CreateToolStripLabel(object Tag, string Text, Padding Pad) { return CreateToolStripLabel(Tag, Text, null, MyAppearance.Font_TitleBold, Pad); }
        public ToolStripLabel CreateToolStripLabel(object Tag, string Text, Image Img) { return CreateToolStripLabel(Tag, Text, Img, MyAppearance.Font_TitleBold, new Padding(0,0,20,0)); }
        public ToolStripLabel CreateToolStripLabel(object Tag, MyUserCtrlInitData InitData, Padding Pad) { return CreateToolStripLabel(Tag, InitData.p_TreeNodeText, InitData.p_ImgSmall, MyAppearance.Font_TitleBold, Pad); }
        public ToolStripLabel CreateToolStripLabel(object Tag, MyUserCtrlInitData InitData) { return CreateToolStripLabel(Tag, InitData.p_TreeNodeText, InitData.p_ImgSmall, MyAppearance.Font_TitleBold, new Padding(0)); }
        
        public ToolStripLabel CreateToolStripLabel(string Text, Font f) { return CreateToolStripLabel(null, Text, null, f, new Padding(0,0,20,0)); }


        /// <summary>
        /// Main button builder. Width and Height both 0 keep AutoSize; otherwise the size is fixed,
        /// so Width 24 and Height 22 give a 24×22 button. Null or empty Text makes an image-only
        /// button, and ToolTipText goes through MyCult.GetStr_Obj when it is given.
        /// </summary>
        public static ToolStripButton CreateToolStripButton(object Tag, string Text, Image Img, EventHandler ClickHandler, bool RightAligned, bool Enabled, Padding Margin, int Width, int Height, object ToolTipText)
        {
            ToolStripButton b = new ToolStripButton();
            b.Tag = Tag;
            b.Image = Img;
            b.Enabled = Enabled;
            if (ToolTipText != null) b.ToolTipText = MyCult.GetStr_Obj(ToolTipText);
            b.Margin = Margin;
            b.ForeColor = m_TxtColor;
            if (ClickHandler != null) b.Click += ClickHandler;
            if (Width != 0 || Height != 0)
            {
                b.AutoSize = false;
                b.Size = new Size(Width, Height);
            }
            else
            {
                b.AutoSize = true;
            }
            if (string.IsNullOrEmpty(Text))
            {
                b.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
            else
            {
                b.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                b.Text = Text;
            }
            if (RightAligned) b.Alignment = ToolStripItemAlignment.Right;
            return b;
        }

        /// <summary>
        /// These overloads map an ImgID through MyImageResource.GetImage and use m_BtnMargin with
        /// no fixed size; the Disabled variants also pass Enabled = false.
        /// </summary>
        public ToolStripButton CreateToolStripButton(object Tag, string Text, ImgID ImgID, EventHandler ClickHandler, bool RightAligned, Padding Margin) { return CreateToolStripButton(Tag, Text, MyImageResource.GetImage(ImgID), ClickHandler, RightAligned, true, Margin, 0, 0, null); }
        public ToolStripButton CreateToolStripButton(object Tag, ImgID ImgID, EventHandler ClickHandler, bool RightAligned, string ToolTipText) { return CreateToolStripButton(Tag, Text, MyImageResource.GetImage(ImgID), ClickHandler, RightAligned, true, m_BtnMargin, 0, 0, ToolTipText); }

        public ToolStripButton CreateToolStripButtonDisabled(object Tag, Image Img) { return CreateToolStripButton(Tag, null, Img, null, false, false, m_BtnMargin, 0, 0, null); }
        public ToolStripButton CreateToolStripButtonDisabled(object Tag, ImgID ImgID) { return CreateToolStripButton(Tag, null, MyImageResource.GetImage(ImgID), null, false, false, m_BtnMargin, 0, 0, null); }
        public ToolStripButton CreateToolStripButtonDisabled(object Tag, ImgID ImgID, object ToolTipTextObj) { return CreateToolStripButton(Tag, null, MyImageResource.GetImage(ImgID), null, false, false, m_BtnMargin, 0, 0, ToolTipTextObj); }
        public ToolStripButton CreateToolStripButtonDisabled(object Tag, Image Img, object ToolTipTextObj) { return CreateToolStripButton(Tag, null, Img, null, false, false, m_BtnMargin, 0, 0, ToolTipTextObj); }
        public static ToolStripButton CreateToolStripButtonDisabled(Image Img, EventHandler ClickHandler) { return CreateToolStripButton(null, null, Img, ClickHandler, false, false, m_BtnMargin, 0, 0, null); }
        public static ToolStripButton CreateToolStripButtonDisabled(Image Img, EventHandler ClickHandler, object ToolTipTextObj) { return CreateToolStripButton(null, null, Img, ClickHandler, false, false, m_BtnMargin, 0, 0, ToolTipTextObj); }

        /// <summary>
        /// The RightAligned variants set Alignment to Right, so the button sits at the far end of
        /// the strip.
        /// </summary>
        public ToolStripButton CreateToolStripButtonRightAlignedDisabled(object Tag, ImgID ImgID) { return CreateToolStripButton(Tag, null, MyImageResource.GetImage(ImgID), null, true, false, m_BtnMargin, 0, 0, null); }
        public ToolStripButton CreateToolStripButtonRightAlignedDisabled(object Tag, ImgID ImgID, StrID ToolTipText) { return CreateToolStripButton(Tag, null, MyImageResource.GetImage(ImgID), null, true, false, m_BtnMargin, 0, 0, ToolTipText); }
        public static ToolStripButton CreateToolStripButtonRightAligned(ImgID ImgID, EventHandler ClickHandler, object ToolTipTextObj) { return CreateToolStripButton(null, null, MyImageResource.GetImage(ImgID), ClickHandler, true, true, m_BtnMargin, 0, 0, ToolTipTextObj); }
        public ToolStripButton CreateToolStripButton(object Tag, ImgID ImgID, EventHandler ClickHandler) { return CreateToolStripButton(Tag, null, MyImageResource.GetImage(ImgID), ClickHandler, false, true, m_BtnMargin, 0, 0, null); }
        public ToolStripButton CreateToolStripButton(object Tag, Image Img, EventHandler ClickHandler) { return CreateToolStripButton(Tag, null, Img, ClickHandler, false, true, m_BtnMargin, 0, 0, null); }

        /// <summary>
        /// Image-only builder that is always enabled and keeps the image unscaled, while the main
        /// builder leaves ImageScaling at its default.
        /// </summary>
        public static ToolStripButton CreateToolStripButton(object Tag, Image Img, EventHandler ClickHandler, object ToolTipTextObj)
        {
            ToolStripButton b = new ToolStripButton();
            b.Tag = Tag;
            b.Image = Img;
            b.Enabled = true;
            if (ToolTipTextObj != null) b.ToolTipText = MyCult.GetStr_Obj(ToolTipTextObj);
            b.Margin = m_BtnMargin;
            b.ImageScaling = ToolStripItemImageScaling.None;
            b.ForeColor = m_TxtColor;
            if (ClickHandler != null) b.Click += ClickHandler;
            b.AutoSize = true;
            b.DisplayStyle = ToolStripItemDisplayStyle.Image;
            return b;
        }

        public static ToolStripButton CreateToolStripButton(object Tag, ImgID ImgID, EventHandler ClickHandler, object ToolTipTextObj) { return CreateToolStripButton(Tag, MyImageResource.GetImage(ImgID), ClickHandler, ToolTipTextObj); }
        public static ToolStripButton CreateToolStripButton(object Tag, ImgID ImgID, EventHandler ClickHandler, object ToolTipTextObj, Padding Margin) { return CreateToolStripButton(Tag, null, MyImageResource.GetImage(ImgID), ClickHandler, false, true, Margin, 0, 0, ToolTipTextObj); }
        /// <summary>
        /// The image and the tooltip are both given as objects and resolved through
        /// MyImageResource.GetImageObj and MyCult.GetStr_Obj.
        /// </summary>
        public static ToolStripButton CreateToolStripButton(EventHandler ClickHandler, object ImgObj, object TextObj_ToolTip) { return CreateToolStripButton(null, MyImageResource.GetImageObj(ImgObj), ClickHandler, TextObj_ToolTip); }

        /// <summary>
        /// Menu item in the normal font, using the system control text colour.
        /// </summary>
        public ToolStripMenuItem CreateToolStripMenuItem(object Tag, string Text, Image Image, Color TransparentColor)
        {
            return new ToolStripMenuItem() { Tag = Tag, Text = Text, Font = m_NormalFont, ForeColor = SystemColors.ControlText, Image = Image };
        }

        /// <summary>
        /// Split button whose drop-down clicks go to ClickHandler; the items are added in the given
        /// order.
        /// </summary>
        public ToolStripSplitButton CreateToolStripSplitButton(object Tag, string Text, Image Img, ToolStripItemClickedEventHandler ClickHandler, ToolStripItem[] Items)
        {
            ToolStripSplitButton b = new ToolStripSplitButton() { Tag = Tag, Text = Text, Image = Img, ForeColor = SystemColors.ControlText, Font = MyAppearance.Font_Label };
            b.DropDownItemClicked += ClickHandler;
            b.DropDownItems.AddRange(Items);
            return b;
        }

        /// <summary>
        /// Left-aligned drop-down button in the title font, with the given display style.
        /// </summary>
        public ToolStripDropDownButton CreateToolStripDropDownButton(object Tag, ToolStripItemClickedEventHandler ClickHandler, ToolStripItem[] Items, ToolStripItemDisplayStyle DispStyle)
        {
            ToolStripDropDownButton b = new ToolStripDropDownButton() { Tag = Tag, ForeColor = m_TxtColor, Font = MyAppearance.Font_Title };
            b.DropDownItemClicked += ClickHandler;
            b.DisplayStyle = DispStyle;
            b.Alignment = ToolStripItemAlignment.Left;
            b.DropDownItems.AddRange(Items);
            return b;
        }

        /// <summary>
        /// Shows the text and image of the first drop-down item whose Tag equals LayID. Items with
        /// a null Tag are skipped, and any other Tag must be a boxed LayoutID or the cast throws.
        /// Nothing changes when no item matches.
        /// </summary>
        public void OnDropDownButtonChanged(ToolStripDropDownButton DropDownBtn, LayoutID LayID)
        {
            foreach (ToolStripItem Item in DropDownBtn.DropDownItems)
            {
                if (Item.Tag != null && (LayoutID)Item.Tag == LayID)
                {
                    DropDownBtn.Text = Item.Text;
                    DropDownBtn.Image = Item.Image;
                    break;
                }
            }
         }

        /// <summary>
        /// Builds a MyLayout from the ID and arguments, then adds a node for it.
        /// </summary>
        public static TreeNode CreateAndAddTreeNodes(TreeView Tree, TreeNodeCollection Nodes, LayoutID ID, params object[] Args) { return CreateAndAddTreeNodes(Tree, Nodes, new MyLayout(ID, Args)); }

        /// <summary>
        /// Image keys are ImgID names, so the tree's image list needs keys with those names for the
        /// image to appear.
        /// </summary>
        public static TreeNode NewTreeNode(TreeView Tree, TreeNodeCollection Nodes, ImgID ImgID, string Text)
        {
            TreeNode n = new TreeNode(Text);
            n.ImageKey = n.SelectedImageKey = ImgID.ToString();
            Nodes.Add(n);
            return n;
        }

        public static TreeNode NewTreeNode(TreeView Tree, TreeNodeCollection Nodes, string Text)
        {
            TreeNode n = new TreeNode(Text);
            Nodes.Add(n);
            return n;
        }

        public static TreeNode NewTreeNode(TreeView Tree, TreeNodeCollection Nodes, ImgID ImgID, string Text, Font NodeFont)
        {
            TreeNode n = new TreeNode(Text);
            n.ImageKey = n.SelectedImageKey = ImgID.ToString();
            n.NodeFont = NodeFont;
            Nodes.Add(n);
            return n;
        }


        /// <summary>
        /// Builds layouts for the IDs, orders them with MyTblMain.Sort, adds a node for each in
        /// that order and returns the nodes.
        /// </summary>
        public static MyList<TreeNode> CreateAndAddTreeNodes_SortByTbl(TreeView Tree, TreeNodeCollection Nodes, params LayoutID[] la)
        {
            MyList<TreeNode> Result = new MyList<TreeNode>();
            var en = MyTblMain.Sort(MyLayout.New(la));
            foreach (MyLayout Lay in en) Result.Add(CreateAndAddTreeNodes(Tree, Nodes, Lay));
            return Result;
        }

        public static MyList<TreeNode> CreateAndAddTreeNodes(TreeView Tree, TreeNodeCollection Nodes, params MyLayout[] la)
        {
            MyList<TreeNode> Result = new MyList<TreeNode>();
            foreach (MyLayout Lay in la) Result.Add(CreateAndAddTreeNodes(Tree, Nodes, Lay));
            return Result;
        }


        /// <summary>
        /// Adds the nodes in the order given, without returning them.
        /// </summary>
        public static void CreateAndAddTreeNodes(TreeView Tree, TreeNodeCollection Nodes, params LayoutID[] la)
        {
            foreach (MyLayout Lay in MyLayout.New(la))
                CreateAndAddTreeNodes(Tree, Nodes, Lay);
        }

        public static TreeNode CreateAndAddTreeNodes(TreeView Tree, TreeNodeCollection Nodes, LayoutID ID) { return CreateAndAddTreeNodes(Tree, Nodes, MyLayout.New(ID)); }

        /// <summary>
        /// Node text and image come from the layout, which is also stored in Tag. A
        /// LockSysLeft_16x16 image is shown as LockSysRight_16x16; every other ImgID is used as it
        /// is.
        /// </summary>
        public static TreeNode CreateAndAddTreeNodes(TreeView Tree, TreeNodeCollection Nodes, MyLayout Lay)
        {
            TreeNode Node = new TreeNode(Lay.p_Text);
            ImgID NodeImgID;
            if (Lay.p_ImgID == ImgID.LockSysLeft_16x16) { NodeImgID = ImgID.LockSysRight_16x16; } else { NodeImgID = Lay.p_ImgID; }
            Node.Tag = Lay;
            Node.ImageKey = Node.SelectedImageKey = NodeImgID.ToString();
            Nodes.Add(Node);
            return Node;
        }


        /// <summary>
        /// Inserts at InsertPos when it lies between 0 and the current child count; otherwise the
        /// node is appended. With 3 children, position 3 inserts last, while -1 or 5 append. Unlike
        /// CreateAndAddTreeNodes, the layout image is used without the LockSys swap.
        /// </summary>
        public static TreeNode CreateAndInsertTreeNodes(TreeNode Parent, int InsertPos, MyLayout Lay)
        {
            TreeNode Node = new TreeNode(Lay.p_Text);
            Node.Tag = Lay;
            Node.ImageKey = Node.SelectedImageKey = Lay.p_ImgID.ToString();
            if (InsertPos >= 0 && InsertPos <= Parent.Nodes.Count)
                Parent.Nodes.Insert(InsertPos, Node);
            else
                Parent.Nodes.Add(Node);
            return Node;
        }

        /// <summary>
        /// Button in the big font; its image is taken from the shared MyImageResource.m_ImgList by
        /// the ImgID name.
        /// </summary>
        public static System.Windows.Forms.Button CreateButton(Point Location, Size Size, string Text, int TabIndex, object Tag, EventHandler ClickHandler, ImgID ImgID, ContentAlignment ImgAligne)
        {
            Button b = new Button { Location = Location, Size = Size, TabIndex = TabIndex, UseVisualStyleBackColor = true, Tag = Tag, Text = Text, ImageAlign = ImgAligne, Font = m_BigFont, ForeColor = m_TxtColor, ImageList = MyImageResource.m_ImgList, ImageKey = ImgID.ToString() };
            b.Click += ClickHandler;
            return b;
        }

        /// <summary>
        /// Transparent label with middle-left text, in the bold title font when Bold is set and in
        /// the big font otherwise.
        /// </summary>
        public static System.Windows.Forms.Label CreateLabel(object Tag, Point Location, Size Size, int TabIndex, string Text, bool Bold)
        {
            Label l = new Label
            {
                Font = Bold ? MyAppearance.Font_TitleBold : m_BigFont,
                ForeColor = m_TxtColor,
                BackColor = Color.Transparent,
                Location = Location,
                Name = "Lbl",
                Size = Size,
                TabIndex = TabIndex,
                Text = Text,
                Tag = Tag,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            return l;
        }

        /// <summary>
        /// Picture box outside the tab order, with no initial image.
        /// </summary>
        public static System.Windows.Forms.PictureBox CreatePictureBox(Point Location, Size Size, Image Img)
        {
            PictureBox p = new PictureBox();
            p.Image = Img;
            p.InitialImage = null;
            p.Location = Location;
            p.Size = Size;
            p.TabStop = false;
            return p;
        }

        /// <summary>
        /// p_LayHandler, p_Lay and p_Strip read through p_InitData and throw while it is null.
        /// </summary>
        public MyUserCtrlInitData   p_InitData                { get { return m_InitData; } set { m_InitData = value; } }
        public object               p_InstanceData            { get; set; }
        public DataHandlingType     p_DataHandlingType        { get { return m_DataHandlingType;} set { m_DataHandlingType = value; } }
        public MyLayoutHandler      p_LayHandler              { get { return m_InitData.p_LayHandler;   } }
        public MyLayout             p_Lay                     { get { return m_InitData.p_Lay;          } }
        public ToolStrip            p_Strip                   { get { return m_InitData.p_Strip;        } }
        public bool                 p_UseTabStop              { get { return m_UseTabStop; } set { m_UseTabStop = value;} }

        /// <summary>
        /// Looks up a parameter of type T in the control's layout, so it needs init data to be set.
        /// </summary>
        public T FindParam<T>() { return m_InitData.p_Lay.FindParam<T>(); }

        public MyForm p_Form { get; set; }

        /// <summary>
        /// Returns null when p_Form is null or is not a T.
        /// </summary>
        public T p_FormAs<T>() where T : MyForm  { return p_Form as T; }
        /// <summary>
        /// Requires p_Form to be set.
        /// </summary>
        public T p_FormDataAs<T>() { return p_Form.DataAs<T>(); }

        /// <summary>
        /// Designer layout: white background and font-based scaling at 6×13.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MyUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "MyUserControl";
            this.ResumeLayout(false);

        }
    }
}
