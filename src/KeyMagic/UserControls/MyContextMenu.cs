/*
 * Drives context menu items from the MyToolStripItemParam stored in each item's Tag. OnInit sets
 * the localized text, image and text colour; OnEnable decides whether the item is enabled; OnClick
 * forwards the chosen action to the owning user control. Items without such a tag are left
 * untouched by all three. Submenu parents, recognised by having drop-down items, are always
 * enabled and never send an action themselves.
 */
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public static class MyContextMenu
    {
        #region Item

        /// <summary>
        /// Sets one item's display; the strip parameter is not used here.
        /// </summary>
        public static void OnInit(ContextMenuStrip Strip, ToolStripItem Item)
        {
            MyToolStripItemParam p = Item.Tag as MyToolStripItemParam;
            if (p == null) return;

            object TextObj;
            ImgID ImgID;
            _GetTextAndImage(p, out TextObj, out ImgID);

            Item.Text = MyCult.GetStr_Obj(TextObj);
            // Transparent_16x16 means no image, so any image already on the item is kept.
            if (ImgID != ImgID.Transparent_16x16) Item.Image = MyImageResource.GetImage(ImgID);
            Item.ForeColor = MyAppearance.GetColor(ColorID.Menu_Fore_Text);
        }

        public static void OnClick(MyUserControl Ctrl, ContextMenuStrip Strip, ToolStripItem Item)
        {
            MyToolStripItemParam p = Item.Tag as MyToolStripItemParam;
            // Separators carry a tag but do nothing when clicked.
            if (p == null || p.p_Action == MainAction.Separator) return;

            ToolStripMenuItem MenuItem = Item as ToolStripMenuItem;
            // Clicking a submenu parent only opens its children, so no action is sent.
            if (MenuItem != null && MenuItem.DropDownItems.Count > 0) return;

            // SourceControl is the control the menu was opened on; the user control interprets the
            // action together with the stored parameters.
            Ctrl.OnContextAction(p.p_Action, Strip.SourceControl, p.p_Params);
        }

        public static void OnEnable(MyUserControl Ctrl, ContextMenuStrip Strip, ToolStripItem Item)
        {
            MyToolStripItemParam p = Item.Tag as MyToolStripItemParam;
            if (p == null) return;

            ToolStripMenuItem MenuItem = Item as ToolStripMenuItem;
            // Submenu parents stay enabled so their children can be reached; each child decides
            // its own state.
            if (MenuItem != null && MenuItem.DropDownItems.Count > 0)
            {
                Item.Enabled = true;
                return;
            }

            object[] ParamOut;
            // The control first resolves its parameters for the action. Only when it accepts does
            // MyMainAction.IsEnabled check them, because && skips the second call when the first
            // returns false.
            Item.Enabled = Ctrl.OnContextParam(p.p_Action, Strip.SourceControl, p.p_Params, out ParamOut) &&
                           MyMainAction.IsEnabled(p.p_Action, ParamOut);
        }

        #endregion

        #region Text and image

        /// <summary>
        /// TextObj is either a StrID or a string, which MyCult.GetStr_Obj in OnInit turns into the
        /// shown text. Actions that set no image keep the transparent default.
        /// </summary>
        private static void _GetTextAndImage(MyToolStripItemParam p, out object TextObj, out ImgID ImgID)
        {
            ImgID = ImgID.Transparent_16x16;
            switch (p.p_Action)
            {
                case MainAction.RecNew:                 TextObj = StrID.New;                                    ImgID = ImgID.New_16x16;            break;
                case MainAction.RecCpy:                 TextObj = StrID.Copy;                                   ImgID = ImgID.Cpy_16x16;            break;
                case MainAction.RecDel:                 TextObj = StrID.Delete;                                 ImgID = ImgID.Del_16x16;            break;
                case MainAction.RecSave:                TextObj = StrID.Save;                                   ImgID = ImgID.Save_16x16;           break;
                case MainAction.RecNext:                TextObj = StrID.Next;                                   ImgID = ImgID.MoveNext_16x16;       break;
                case MainAction.RecPrev:                TextObj = StrID.Previous;                               ImgID = ImgID.MovePrevious_16x16;   break;
                case MainAction.Grid_ClipBoard_Copy:    TextObj = StrID.CopyToClipBoard;                        ImgID = ImgID.Cpy_16x16;            break;
                case MainAction.SelectAll:              TextObj = StrID.SelectAll;                                                                  break;
                case MainAction.Selection_Copy:         TextObj = StrID.Cpy_Selection;                                                              break;
                case MainAction.Selection_Paste:        TextObj = StrID.Insert_Selection;                                                           break;
                case MainAction.Selection_Toggle:       TextObj = StrID.Toggle_Selection;                                                           break;
                // Filter and most later entries pass their text through GetStr_Dots, whereas the
                // record commands above and Goto, Add and Remove use the bare StrID.
                case MainAction.Filter:                 TextObj = MyCult.GetStr_Dots(StrID.Filter);             ImgID = ImgID.Filter_16x16;         break;
                case MainAction.FindShowDlg:            TextObj = MyCult.GetStr_Dots(StrID.Find);               ImgID = ImgID.FindDlg_16x16;        break;
                case MainAction.Print:                  TextObj = MyCult.GetStr_Dots(StrID.Print);              ImgID = ImgID.Printer_16x16;        break;
                case MainAction.Goto:                   TextObj = StrID.Goto;                                   ImgID = ImgID.Goto_16x16;           break;
                case MainAction.Replace:                TextObj = MyCult.GetStr_Dots(StrID.Replace);            ImgID = ImgID.Replace_16x16;        break;
                case MainAction.Export:                 TextObj = MyCult.GetStr_Dots(StrID.Export);             ImgID = ImgID.Export_16x16;         break;
                case MainAction.StatusChg:              TextObj = MyCult.GetStr_Dots(StrID.Status);             ImgID = ImgID.StatusChange_16x16;   break;
                // The key and cylinder article entries share one text and differ only in their
                // images.
                case MainAction.KeyArticle:             TextObj = MyCult.GetStr_Dots(StrID.Article);            ImgID = ImgID.KeyArticle_16x16;     break;
                case MainAction.CylArticle:             TextObj = MyCult.GetStr_Dots(StrID.Article);            ImgID = ImgID.CylArticle_16x16;     break;
                case MainAction.Epos:                   TextObj = MyCult.GetStr_Dots(StrID.Epos);               ImgID = ImgID.Epos_16x16;           break;
                case MainAction.UserDefSort:            TextObj = MyCult.GetStr_Dots(StrID.UserDefSort);        ImgID = ImgID.UserDefSort_16x16;    break;
                case MainAction.OrderUndo:              TextObj = MyCult.GetStr_Dots(StrID.Order_Undo);         ImgID = ImgID.OrderUndo_16x16;      break;
                case MainAction.Add:                    TextObj = StrID.Add;                                    ImgID = ImgID.Add_16x16;            break;
                case MainAction.Rem:                    TextObj = StrID.Remove;                                 ImgID = ImgID.Rem_16x16;            break;
                case MainAction.LockSysChg:             TextObj = MyCult.GetStr_Dots(StrID.LockSys);            ImgID = ImgID.LockSysRight_16x16;   break;
                // LockSysChg and Sel_Rec_LockSys show the same text and image and differ only in
                // the action sent.
                case MainAction.Sel_Rec_LockSys:        TextObj = MyCult.GetStr_Dots(StrID.LockSys);            ImgID = ImgID.LockSysRight_16x16;   break;
                case MainAction.Sel_Rec_Suiting:        TextObj = MyCult.GetStr_Dots(StrID.Suiting);            ImgID = ImgID.Suiting_16x16;        break;
                case MainAction.Order_Addr_Billing:     TextObj = MyCult.GetStr_Dots(StrID.Billing_Addr);       ImgID = ImgID.Address_16x16;        break;
                case MainAction.Order_Addr_Recipient:   TextObj = MyCult.GetStr_Dots(StrID.Recipient_Addr);     ImgID = ImgID.Address_16x16;        break;
                case MainAction.Order_Addr_Sender:      TextObj = MyCult.GetStr_Dots(StrID.Sender_Addr);        ImgID = ImgID.Address_16x16;        break;
                case MainAction.Order_Addr_Shipping:    TextObj = MyCult.GetStr_Dots(StrID.Shipping_Addr);      ImgID = ImgID.Address_16x16;        break;

                // In the project settings entries, those ending in SubMenu use the plain StrID,
                // while the matching action entries use GetStr_Dots.
                case MainAction.Sett_Proj_UserAll_DocuParent:   TextObj = StrID.PrintDocu_p;                    ImgID = ImgID.Docu_16x16;           break;
                case MainAction.Sett_Proj_UserAll_FldDesc:      TextObj = MyCult.GetStr_Dots(StrID.FldDesc_p);  ImgID = ImgID.Settings_16x16;       break;
                case MainAction.Sett_Proj_UserAll_StatusDesc:   TextObj = MyCult.GetStr_Dots(StrID.StatusDesc_p); ImgID = ImgID.Settings_16x16;     break;
                case MainAction.Sett_Proj_User_Grid:            TextObj = MyCult.GetStr_Dots(StrID.Column_Title); ImgID = ImgID.Settings_16x16;     break;
                case MainAction.Sett_Proj_User_KeyLink:         TextObj = MyCult.GetStr_Dots(StrID.Stu_KeyLink); ImgID = ImgID.Settings_16x16;      break;
                case MainAction.Sett_Proj_User_MatrixSubMenu:   TextObj = StrID.ModDoorMx;                      ImgID = ImgID.MatrixRight_16x16;    break;
                case MainAction.Sett_Proj_User_Matrix:          TextObj = MyCult.GetStr_Dots(StrID.ModDoorMx);  ImgID = ImgID.MatrixRight_16x16;    break;
                case MainAction.Sett_Proj_User_Sort_Active:     TextObj = MyCult.GetStr_Dots(StrID.Sort);       ImgID = ImgID.Sort_16x16;           break;
                case MainAction.Sett_Proj_User_Sort_FavoriteSubMenu: TextObj = StrID.Favourite;                 ImgID = ImgID.Sort_16x16;           break;
                case MainAction.Sett_Proj_User_Sort_Favorite:
                    {
                        // A favourite sort entry shows the name of the MyCont_Sort found in its
                        // parameters; without one, it falls back to the generic sort text.
                        MyCont_Sort Sort = MyTools.FindParam<MyCont_Sort>(p.p_Params);
                        // The cast to object gives the StrID branch and the string branch a common
                        // type.
                        TextObj = Sort == null ? (object)StrID.Sort : Sort.p_Name;
                        ImgID = ImgID.Sort_16x16;
                        break;
                    }
                case MainAction.Sett_Proj_User_Consolidate_SubMenu:         TextObj = StrID.Consolidate;       ImgID = ImgID.Sum_16x16;            break;
                case MainAction.Sett_Proj_User_Consolidate_Active:          TextObj = MyCult.GetStr_Dots(StrID.Consolidation); ImgID = ImgID.Sum_16x16; break;
                case MainAction.Sett_Proj_User_Consolidate_Restore:         TextObj = StrID.Restore_OrigList;  ImgID = ImgID.Refresh_16x16;        break;
                // Active consolidation entries are formatted as "{0} ({1})" from the consolidate
                // string and either Selected or All.
                case MainAction.Sett_Proj_User_Consolidate_Active_Selected: TextObj = MyCult.GetStr_Format("{0} ({1})", StrID.Consolidate, StrID.Selected); ImgID = ImgID.Sum_16x16; break;
                case MainAction.Sett_Proj_User_Consolidate_Active_All:      TextObj = MyCult.GetStr_Format("{0} ({1})", StrID.Consolidate, StrID.All);      ImgID = ImgID.Sum_16x16; break;
                case MainAction.Sett_Proj_User_Consolidate_Favorite_Selected:
                case MainAction.Sett_Proj_User_Consolidate_Favorite_All:
                    {
                        MyCont_Cons Cons = MyTools.FindParam<MyCont_Cons>(p.p_Params);
                        // Favorite_All gets the All suffix, and Favorite_Selected gets the
                        // Selected suffix.
                        StrID Which = p.p_Action == MainAction.Sett_Proj_User_Consolidate_Favorite_All ? StrID.All : StrID.Selected;
                        // When a MyCont_Cons is among the parameters, its name replaces the
                        // consolidate text, followed by the bracketed suffix.
                        TextObj = MyCult.GetStr_Format("{0} ({1})", Cons == null ? MyCult.GetStr(StrID.Consolidate) : Cons.p_Name, Which);
                        ImgID = ImgID.Sum_16x16;
                        break;
                    }
                // Any action not listed shows its enum name as text and no image.
                default: TextObj = p.p_Action.ToString(); break;
            }
        }

        #endregion
    }
}
