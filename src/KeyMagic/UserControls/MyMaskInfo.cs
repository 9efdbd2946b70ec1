/*
 * Builds and lays out a data-entry form for one main table and its connected tables inside a flow
 * panel. Refresh_Controls rebuilds the form in two steps: the Add_FldInfo overloads turn the field
 * lists into groups of panel descriptions, and the NewPanel helpers turn each description into a
 * one-row TableLayoutPanel of labels, text boxes, combo boxes or picture boxes. OnLayout runs on
 * every layout of the flow panel and re-derives column widths from the widest label, then sizes
 * each row. Control events go back through the field info stored in each control's Tag to the two
 * handlers given to the constructor, and GetList_FldInfo lets callers select field infos by group
 * and field predicates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
	public class MyMaskInfo
	{
		/// <summary>
		/// Main table whose fields form the first group; it also decides the column count and how
		/// connected tables are grouped.
		/// </summary>
		public MyTblMain_Module m_Tbl_Main;
		/// <summary>
		/// Groups in build order, main group first, then one group per connected table; rebuilt by
		/// Refresh_FldInfo and read by Refresh_Controls and GetList_FldInfo.
		/// </summary>
		public MyList<MyMaskGroupInfo> m_List_Group;
		/// <summary>
		/// Replaced on every Refresh_Metrics call, so column widths widened in OnLayout last only
		/// until the next layout pass.
		/// </summary>
		public MyFlowPanelMetrics m_Metrics;
		/// <summary>
		/// Called with a MaskTag, the source control, an optional field info and an optional target
		/// table when a label, text box, combo box or picture button is used.
		/// </summary>
		public Handler_Action m_Action;
		public Handler_Ctrl_Changed m_Ctrl_Changed;

		/// <summary>
		/// Slots for special fields, filled by the scan at the end of Add_FldInfo(); null when the
		/// current table has no such field.
		/// </summary>
		public MyMaskFldInfo m_FldInfo_Suiting_ConA, m_FldInfo_Suiting_TypeA;
		public MyMaskFldInfo m_FldInfo_Suiting_ConB, m_FldInfo_Suiting_TypeB;
		public MyMaskFldInfo m_FldInfo_Picture, m_FldInfo_Type;

		public MySplitContainer m_HorSplit;
		public FlowLayoutPanel m_FlowPanel;

		////////////////////////////////////////////////////////////////////////////////
		public MyMaskInfo(MyTblMain_Module Tbl_Main, MySplitContainer HorSplit, FlowLayoutPanel FlowPanel, Handler_Action Action, Handler_Ctrl_Changed Ctrl_Changed)
		{
			m_Tbl_Main = Tbl_Main;
			m_HorSplit = HorSplit;
			m_FlowPanel = FlowPanel;
			// The handler stays attached for the object's lifetime, so every later layout of the
			// panel re-runs the width calculation against the current m_Tbl_Main.
			m_FlowPanel.Layout += new LayoutEventHandler(OnLayout);
			m_Action = Action;
			m_Ctrl_Changed = Ctrl_Changed;
			m_List_Group = new MyList<MyMaskGroupInfo>();
			Init();
		}
		private void Init()
		{
			// Clears all six special-field slots so that a rebuild for another table leaves none
			// pointing at field infos from the previous form.
			m_FldInfo_Suiting_ConA = m_FldInfo_Suiting_ConB = m_FldInfo_Suiting_TypeA = m_FldInfo_Suiting_TypeB = m_FldInfo_Picture = m_FldInfo_Type = null;
		}
		////////////////////////////////////////////////////////////////////////////////
		private void Refresh_FldInfo()
		{
			// Groups and slots must be emptied before Add_FldInfo runs, since both it and the slot
			// scan only add or overwrite and never remove.
			m_List_Group.Clear();
			Init();
			Add_FldInfo();
		}
		private void Refresh_Metrics()
		{
			// Cyl, Key, JourCyl and Build tables get three columns (label, side A, side B); all
			// others get two. Width leaves 10 px and height 20 px of the split panel's client area
			// as margin.
			m_Metrics = new MyFlowPanelMetrics(m_HorSplit.Panel2.ClientSize.Width - 10, m_HorSplit.Panel2.Height - 20, (m_Tbl_Main.p_TblID == TblID_Main.Cyl || m_Tbl_Main.p_TblID == TblID_Main.Key || m_Tbl_Main.p_TblID == TblID_Main.JourCyl || m_Tbl_Main.p_TblID == TblID_Main.Build) ? 3 : 2);
		}
		/// <summary>
		/// Only the trailing spacer panels from NewPanel_Last carry a boxed true Tag; other tags,
		/// such as field infos, fail the type test.
		/// </summary>
		private bool _IsSeparatorCtrl(Control c) { return (c.Tag != null && c.Tag.GetType() == typeof(bool) && (bool)c.Tag); }
		/// <summary>
		/// Returns the first MyLabel among the panel's controls, or null when it has none.
		/// </summary>
		private MyLabel _FindLabel(TableLayoutPanel LayoutPanel)
		{
			foreach (Control c in LayoutPanel.Controls)
			{
				if (c is MyLabel) return (MyLabel)c;
			}
			return null;
		}
		private int _GetCtrlHeight(Control c) { return ((c != null) ? c.Height : 0); }
		////////////////////////////////////////////////////////////////////////////////
		private void OnLayout(object sender, LayoutEventArgs e)
		{
			// Starting from fresh metrics resets the label column, so it can shrink again when the
			// labels get shorter.
			Refresh_Metrics();
			foreach (Control c in m_FlowPanel.Controls)
			{
				if (c == null) continue;
				Type t = c.GetType();
				// Restores spacer height here because the second loop may have collapsed this
				// spacer to 0 on an earlier pass.
				if (t == typeof(Panel)) { if (_IsSeparatorCtrl(c)) { c.Height = MyFlowPanelMetrics.RowHeight; } }
				else if (t == typeof(TableLayoutPanel))
				{
					TableLayoutPanel LayoutPanel = (TableLayoutPanel)c;
					if (LayoutPanel == null) continue;
					MyLabel lbl = _FindLabel(LayoutPanel);
					// Group title rows are skipped, so long table titles never widen the label
					// column.
					if (lbl == null || lbl.p_Appearance == LabelAppearance.Title) continue;
					// Example: text measuring 95 px gives 100, and a 16 px wide image adds 19, so
					// nLabel is 119.
					int nLabel = TextRenderer.MeasureText(lbl.Text, lbl.GetFont()).Width + 5;
					if (lbl.p_Image != null) nLabel += (lbl.p_Image.Width + 3);
					// Column 0 only grows over the loop: the widest label seen so far wins, but
					// one label can claim at most ColWidth0_Max_Perc of the total width.
					int ColWidth0 = Math.Max(m_Metrics.m_ColWidth0, Math.Min((int)(m_Metrics.m_ColWidth_Tot * MyFlowPanelMetrics.ColWidth0_Max_Perc), nLabel));
					switch (LayoutPanel.ColumnCount)
					{
						case 2: m_Metrics.m_ColWidth0 = ColWidth0; m_Metrics.m_ColWidth1 = m_Metrics.m_ColWidth_Tot - m_Metrics.m_ColWidth0; m_Metrics.m_ColWidth2 = 0; break;
						// The remainder from halving goes to column 0. Example: total 400 and
						// ColWidth0 119 give columns 1 and 2 of 140 each, then column 0 of 400 -
						// 280 = 120.
						case 3: m_Metrics.m_ColWidth0 = ColWidth0; m_Metrics.m_ColWidth2 = m_Metrics.m_ColWidth1 = (m_Metrics.m_ColWidth_Tot - m_Metrics.m_ColWidth0) / 2; m_Metrics.m_ColWidth0 = m_Metrics.m_ColWidth_Tot - m_Metrics.m_ColWidth1 - m_Metrics.m_ColWidth2; break;
					}
				}
			}
			// Running height of the controls stacked since the last wrap; 0 means the next control
			// starts a fresh column of the flow.
			int Row1 = 0;
			for (int i = 0; i < m_FlowPanel.Controls.Count; i++)
			{
				Control c = m_FlowPanel.Controls[i];
				// Every row gets the full total width, and the final widths from the first loop
				// are applied to all panels alike so their columns line up.
				c.Width = m_Metrics.m_ColWidth_Tot;
				TableLayoutPanel LayoutPanel = c as TableLayoutPanel;
				if (LayoutPanel != null)
				{
					switch (LayoutPanel.ColumnCount)
					{
						case 2: LayoutPanel.ColumnStyles[0].Width = m_Metrics.m_ColWidth0; LayoutPanel.ColumnStyles[1].Width = m_Metrics.m_ColWidth1; break;
						case 3: LayoutPanel.ColumnStyles[0].Width = m_Metrics.m_ColWidth0; LayoutPanel.ColumnStyles[1].Width = m_Metrics.m_ColWidth1; LayoutPanel.ColumnStyles[2].Width = m_Metrics.m_ColWidth2; break;
					}
				}
				Control cNext = ((i + 1) < m_FlowPanel.Controls.Count) ? m_FlowPanel.Controls[i + 1] : null;
				// A spacer that would open a new column collapses to 0 height, so no column starts
				// with an empty gap.
				if (_IsSeparatorCtrl(c) && Row1 == 0) { c.Height = 0; }
				Row1 += c.Height;
				// When the next control would no longer fit below the current stack, including the
				// panel's vertical padding, the count resets and the next control is treated as
				// the top of a new column.
				if ((Row1 + _GetCtrlHeight(cNext) + m_FlowPanel.Padding.Vertical) > m_FlowPanel.Height) { Row1 = 0; }
			}
		}
		////////////////////////////////////////////////////////////////////////////////
		private void Add_FldInfo()
		{
			// The main table's own fields always come first, so the main group is the first entry
			// in m_List_Group.
			Add_FldInfo(m_Tbl_Main, m_Tbl_Main.p_Module.GetList_Main());
			if (m_Tbl_Main.IsListTypePossible(MyListType.Con))
			{
				foreach (MyFldMain FldModule in m_Tbl_Main.p_Module.p_List_Con)
				{
					// Each connected field module adds one group for its table, with its field
					// list chosen by the module's list type.
					Add_FldInfo((MyTblMain_Module)FldModule.p_Tbl, m_Tbl_Main.p_Module.GetList_Con(FldModule.p_ConFldListType));
				}
			}
			// Locates the special fields by flag over every group. A later match overwrites an
			// earlier one, so the last matching field wins each slot.
			foreach (MyMaskGroupInfo gi in m_List_Group)
			{
				gi.m_List_PanelInfo.ForEach(pi =>
				{
					foreach (MyMaskFldInfo fi in pi.m_FldInfo)
					{
						// Only fields with at least one of these four flags can fill a slot; all
						// others are passed over here.
						if (!fi.IsAnyFlagSet(MaskFlag.IsSuitingOther | MaskFlag.IsSuitingType | MaskFlag.IsPicture | MaskFlag.IsType)) continue;
						// The branch order decides the slot when a field carries flags for more
						// than one slot; suiting-other checks come before suiting-type checks.
						if (fi.IsFlagSet(MaskFlag.IsSuitingOther | MaskFlag.IsSideA)) { m_FldInfo_Suiting_ConA = fi; }
						else if (fi.IsFlagSet(MaskFlag.IsSuitingOther | MaskFlag.IsSideB)) { m_FldInfo_Suiting_ConB = fi; }
						else if (fi.IsFlagSet(MaskFlag.IsSuitingType | MaskFlag.IsSideA)) { m_FldInfo_Suiting_TypeA = fi; }
						else if (fi.IsFlagSet(MaskFlag.IsSuitingType | MaskFlag.IsSideB)) { m_FldInfo_Suiting_TypeB = fi; }
						else if (fi.IsFlagSet(MaskFlag.IsPicture)) { m_FldInfo_Picture = fi; }
						else if (fi.IsFlagSet(MaskFlag.IsType)) { m_FldInfo_Type = fi; }
					}
				});
			}
		}
		private void Add_FldInfo(MyTblMain_Module Tbl_Group, MyList<MyFldMain> List)
		{
			// Group kind: the main table's own fields form Main; suiting tables connected to a key
			// or cylinder table form Con_Suiting_Other; connections of a journal table form
			// Con_Jour; every other connection forms Con.
			MaskGroup Group;
			if (m_Tbl_Main == Tbl_Group) Group = MaskGroup.Main;
			else if (m_Tbl_Main.p_IsKeyOrCyl && Tbl_Group.p_IsKeyOrCylSuiting) Group = MaskGroup.Con_Suiting_Other;
			else if (m_Tbl_Main.p_IsJour) Group = MaskGroup.Con_Jour;
			else Group = MaskGroup.Con;
			// Added to the list before it has any panels; Refresh_Controls later skips groups that
			// end up empty.
			MyMaskGroupInfo GroupInfo = new MyMaskGroupInfo(Group, m_Tbl_Main, Tbl_Group);
			m_List_Group.Add(GroupInfo);
			switch (Group)
			{
				case MaskGroup.Main:
					foreach (MyFldMain FldInfo in List)
					{
						switch (FldInfo.p_FldID)
						{
							case FldID_Main.LockSys_Info_SysType_Virt:
							case FldID_Main.LockSys_Info_PlanningType_Virt:
							case FldID_Main.LockSys_Info_Location_Virt:
							case FldID_Main.LockSys_ObjectCategory:
							case FldID_Main.LockSys_Brand:
								// Each AddPanelInfo call describes one form row: a label followed
								// by one or more input controls, placed left to right into
								// columns.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.TextBox_Btn_Edit, FldInfo));
								break;
							case FldID_Main.LockSys_SystemCode:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.None, FldInfo, MyComboBoxHelper.NewSystemCode()));
								break;
							case FldID_Main.Cyl_LockSys_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.TextBox_Btn_Edit, FldInfo, FldID_Main.Cyl_LockSys_VirtDisp, FldID_Main.Cyl_FK_LockSys_ID));
								break;
							case FldID_Main.Key_LockSys_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.TextBox_Btn_Edit, FldInfo, FldID_Main.Key_LockSys_VirtDisp, FldID_Main.Key_FK_LockSys_ID));
								break;
							case FldID_Main.Order_LockSys_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.TextBox_Btn_Edit, FldInfo, FldID_Main.Order_LockSys_VirtDisp, FldID_Main.Order_FK_LockSys_ID));
								break;
							case FldID_Main.Cyl_RoomDesc_VirtDisp:
								// Split fields get two text boxes, flagged side A and side B, and
								// each receives its own pair of field IDs in place of the virtual
								// display field.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideA, FldInfo, FldID_Main.Cyl_RoomDescA, FldID_Main.Cyl_RoomDescA), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideB, FldInfo, FldID_Main.Cyl_RoomDescB, FldID_Main.Cyl_RoomDescB));
								break;
							case FldID_Main.Cyl_ElecDesc_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideA | MaskFlag.MultiLine, FldInfo, FldID_Main.Cyl_ElecDescA, FldID_Main.Cyl_ElecDescA), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideB | MaskFlag.MultiLine, FldInfo, FldID_Main.Cyl_ElecDescB, FldID_Main.Cyl_ElecDescB));
								break;
							case FldID_Main.Cyl_KeyQuantity_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideA, FldInfo, FldID_Main.Cyl_KeyQuantityA, FldID_Main.Cyl_KeyQuantityA), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideB, FldInfo, FldID_Main.Cyl_KeyQuantityB, FldID_Main.Cyl_KeyQuantityB));
								break;
							case FldID_Main.Cyl_Suiting_VirtDisp:
								// Suiting rows show an icon on the label; their edit-button text
								// boxes carry IsSuitingOther with a side flag, which the slot scan
								// above uses to find them.
								GroupInfo.AddPanelInfo(
									new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo, Properties.Resources.CylSuiting_16x16),
									new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsLockTypeMask | MaskFlag.IsSideA | MaskFlag.IsSuitingOther | MaskFlag.TextBox_Btn_Edit, FldInfo, FldID_Main.Cyl_Suiting_VirtDispA, FldID_Main.Cyl_FK_SuitingA_ID),
									new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsLockTypeMask | MaskFlag.IsSideB | MaskFlag.IsSuitingOther | MaskFlag.TextBox_Btn_Edit, FldInfo, FldID_Main.Cyl_Suiting_VirtDispB, FldID_Main.Cyl_FK_SuitingB_ID));
								break;
							case FldID_Main.Key_Suiting_VirtDisp:
								// Key suiting has only a side A box, so m_FldInfo_Suiting_ConB
								// stays unset for key forms.
								GroupInfo.AddPanelInfo(
									new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo, Properties.Resources.KeySuiting_16x16),
									new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsLockTypeMask | MaskFlag.IsSideA | MaskFlag.IsSuitingOther | MaskFlag.TextBox_Btn_Edit, FldInfo, FldID_Main.Key_Suiting_VirtDisp, FldID_Main.Key_FK_Suiting_ID));
								break;
							case FldID_Main.Cyl_Desc_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideA, FldInfo, FldID_Main.Cyl_Desc_VirtDispA, FldID_Main.Cyl_Desc_VirtDispA), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideB, FldInfo, FldID_Main.Cyl_Desc_VirtDispB, FldID_Main.Cyl_Desc_VirtDispB));
								break;
							case FldID_Main.Cyl_Type:
								// IsType marks this combo box as the m_FldInfo_Type slot.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.IsType, FldInfo));
								break;
							case FldID_Main.Key_Type:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.IsType, FldInfo));
								break;
							case FldID_Main.Key_ElecDesc:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideA | MaskFlag.MultiLine, FldInfo));
								break;
							case FldID_Main.Key_Epos_VirtDisp:
								// The combo box is paired with a button that opens a dialog; the
								// click reaches m_Action as MaskTag.ComboBox_Btn.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBoxWithButton, MaskFlag.ComboBox_Btn, FldInfo, FldInfo, MyRecMain_Key.Fld_Epos_ID, Properties.Resources.OpenDlg_16x16));
								break;
							case FldID_Main.Order_Status:
							case FldID_Main.Order_Billing_VirtDisp:
							case FldID_Main.Order_Recipient_VirtDisp:
							case FldID_Main.Order_Sender_VirtDisp:
							case FldID_Main.Order_Shipping_VirtDisp:
							case FldID_Main.Key_Status:
							case FldID_Main.Key_Article_VirtDisp:
							case FldID_Main.Cyl_Status:
							case FldID_Main.Cyl_Article_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.TextBox_Btn_Edit, FldInfo));
								break;
							case FldID_Main.KeySuiting_Type:
								// The suiting type combo carries IsSuitingType with IsSideA, so
								// the scan stores it in m_FldInfo_Suiting_TypeA.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.IsSuitingType | MaskFlag.IsSideA, FldInfo, MyComboBoxHelper.NewKeySuiting_Type()));
								break;
							case FldID_Main.CylSuiting_Type:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.IsSuitingType | MaskFlag.IsSideA, FldInfo, MyComboBoxHelper.NewCylSuiting_Type()));
								break;
							case FldID_Main.Order_Type:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.None, FldInfo, MyComboBoxHelper.NewOrderType()));
								break;
							case FldID_Main.Order_ShipmentType:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, MaskFlag.None, FldInfo, MyComboBoxHelper.NewShipmentType()));
								break;
							case FldID_Main.Person_Picture:
								// The picture label carries two buttons, remove and select, whose
								// MaskTag values are passed on to m_Action by OnLabelBtnClick.
								GroupInfo.AddPanelInfo(
									new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.Label_Btn, FldInfo,
										new Tuple<MaskTag, Image, StrID>(MaskTag.Picture_Remove, Properties.Resources.Del_16x16, StrID.Picture_Remove),
										new Tuple<MaskTag, Image, StrID>(MaskTag.Picture_Select, Properties.Resources.New_16x16, StrID.Picture_Choose)),
									new MyMaskFldInfo(MaskCtrlType.PictureBox, MaskFlag.IsPicture, FldInfo, Properties.Resources.AnonymPicture));
								break;
							case FldID_Main.Person_ReminderDate:
							case FldID_Main.Order_DeliveryDate:
							case FldID_Main.Order_Date:
							case FldID_Main.Order_Date_Target:
							case FldID_Main.Key_ReminderDate:
							case FldID_Main.Cyl_ReminderDate:
								// Date fields get a calendar button in place of an edit button.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.TextBox_Btn_Calendar, FldInfo));
								break;
							case FldID_Main.Build_RoomDesc_VirtDisp:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideA, FldInfo, FldID_Main.Build_RoomDescA, FldID_Main.Build_RoomDescA), new MyMaskFldInfo(MaskCtrlType.TextBox, MaskFlag.IsSideB, FldInfo, FldID_Main.Build_RoomDescB, FldID_Main.Build_RoomDescB));
								break;
							default:
								// Note fields make both the label and the text box multi-line, so
								// the label takes the taller height and its text moves to the
								// top-left.
								MaskFlag flag = (FldInfo.p_IsNote ? MaskFlag.MultiLine : MaskFlag.None);
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag, FldInfo));
								break;
						}
					}
					break;
				case MaskGroup.Con:
					foreach (MyFldMain FldInfo in List)
					{
						MaskFlag flag = (FldInfo.p_IsNote ? MaskFlag.MultiLine : MaskFlag.None);
						// In a plain connection only the Build room description is split into side
						// A and B; every other field gets a label and one text box.
						if (Tbl_Group.p_TblID == TblID_Main.Build)
						{
							if (FldInfo.p_FldID == FldID_Main.Build_RoomDesc_VirtDisp)
							{
								GroupInfo.AddPanelInfo(
									new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo),
									new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, FldInfo, FldID_Main.Build_RoomDescA, FldID_Main.Build_RoomDescA),
									new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, FldInfo, FldID_Main.Build_RoomDescB, FldID_Main.Build_RoomDescB));
							}
							else GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag, FldInfo));
						}
						else GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag, FldInfo));
					}
					break;
				case MaskGroup.Con_Jour:
					foreach (MyFldMain FldInfo in List)
					{
						MaskFlag flag = (FldInfo.p_IsNote ? MaskFlag.MultiLine : MaskFlag.None);
						MyJourAB JourAB;
						// Each field must have a journal counterpart registered for the main
						// table; one without a mapping gets a debug message and no row.
						if (MyJourInfo.m_Dict_Orig2Jour[m_Tbl_Main.p_TblID].TryGetValue(FldInfo, out JourAB))
						{
							switch (Tbl_Group.p_TblID)
							{
								case TblID_Main.CylSuiting:
									// Suiting connections show both journal sides for every field.
									GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, JourAB.m_FldA), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, JourAB.m_FldB));
									break;
								case TblID_Main.Cyl:
									switch (FldInfo.p_FldID)
									{
										case FldID_Main.Cyl_Desc_VirtDisp:
											GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, FldInfo, FldID_Main.JourCyl_Cyl_Desc_VirtDispA, FldID_Main.JourCyl_Cyl_Desc_VirtDispA), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, FldInfo, FldID_Main.JourCyl_Cyl_Desc_VirtDispB, FldID_Main.JourCyl_Cyl_Desc_VirtDispB));
											break;
										case FldID_Main.Cyl_KeyQuantity_VirtDisp:
											GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, FldInfo, FldID_Main.JourCyl_Cyl_KeyQuantityA, FldID_Main.JourCyl_Cyl_KeyQuantityA), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, FldInfo, FldID_Main.JourCyl_Cyl_KeyQuantityB, FldID_Main.JourCyl_Cyl_KeyQuantityB));
											break;
										case FldID_Main.Cyl_RoomDesc_VirtDisp:
											GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, FldInfo, FldID_Main.JourCyl_Cyl_RoomDescA, FldID_Main.JourCyl_Cyl_RoomDescA), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, FldInfo, FldID_Main.JourCyl_Cyl_RoomDescB, FldID_Main.JourCyl_Cyl_RoomDescB));
											break;
										case FldID_Main.Cyl_ElecDesc_VirtDisp:
											GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, FldInfo, FldID_Main.JourCyl_Cyl_ElecDescA, FldID_Main.JourCyl_Cyl_ElecDescA), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, FldInfo, FldID_Main.JourCyl_Cyl_ElecDescB, FldID_Main.JourCyl_Cyl_ElecDescB));
											break;
										default:
											// Cylinder fields other than the four split displays
											// show only the side A journal field.
											GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, JourAB.m_FldA));
											break;
									}
									break;
								case TblID_Main.Build:
									if (FldInfo.p_FldID == FldID_Main.Build_RoomDesc_VirtDisp)
									{
										GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, MaskFlag.None, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, FldInfo, FldID_Main.JourCyl_Build_RoomDescA, FldID_Main.JourCyl_Build_RoomDescA), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideB, FldInfo, FldID_Main.JourCyl_Build_RoomDescB, FldID_Main.JourCyl_Build_RoomDescB));
									}
									else GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, JourAB.m_FldA));
									break;
								default:
									GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSideA, JourAB.m_FldA));
									break;
							}
						}
						else MyEnvironment.ShowDebugMsgBox(string.Format("Check Fld: {0}", FldInfo));
					}
					break;
				case MaskGroup.Con_Suiting_Other:
					foreach (MyFldMain FldInfo in List)
					{
						MaskFlag flag = (FldInfo.p_IsNote ? MaskFlag.MultiLine : MaskFlag.None);
						switch (FldInfo.p_FldID)
						{
							case FldID_Main.KeySuiting_Type:
								// Key suiting type gets a single side A combo, while cylinder
								// suiting type gets an A and a B combo, each with its own new item
								// list.
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, flag | MaskFlag.IsSuitingOther | MaskFlag.IsSuitingType | MaskFlag.IsSideA, FldInfo, MyComboBoxHelper.NewKeySuiting_Type()));
								break;
							case FldID_Main.CylSuiting_Type:
								GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.ComboBox, flag | MaskFlag.IsSuitingOther | MaskFlag.IsSuitingType | MaskFlag.IsSideA, FldInfo, MyComboBoxHelper.NewCylSuiting_Type()), new MyMaskFldInfo(MaskCtrlType.ComboBox, flag | MaskFlag.IsSuitingOther | MaskFlag.IsSuitingType | MaskFlag.IsSideB, FldInfo, MyComboBoxHelper.NewCylSuiting_Type()));
								break;
							default:
								// Cylinder suiting tables show side A and side B boxes for each
								// field; other suiting tables show side A only.
								if (Tbl_Group.p_TblID == TblID_Main.CylSuiting) { GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSuitingOther | MaskFlag.IsSideA, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSuitingOther | MaskFlag.IsSideB, FldInfo)); }
								else { GroupInfo.AddPanelInfo(new MyMaskFldInfo(MaskCtrlType.Label, flag, FldInfo), new MyMaskFldInfo(MaskCtrlType.TextBox, flag | MaskFlag.IsSuitingOther | MaskFlag.IsSideA, FldInfo)); }
								break;
						}
					}
					break;
				default:
					MyEnvironment.ShowDebugMsgBox(string.Format("Check MaskGroup: {0}", Group));
					break;
			}
		}
		////////////////////////////////////////////////////////////////////////////////
		public void Refresh_Controls()
		{
			// Metrics must exist before the panels are built, since NewPanel_Title and NewPanel
			// take their table layout panels from m_Metrics.
			Refresh_Metrics();
			Refresh_FldInfo();

			// Hides the panel and suspends layout while it is being refilled, so the many
			// Controls.Add calls don't each trigger OnLayout.
			m_FlowPanel.Visible = false;
			m_FlowPanel.SuspendLayout();
			m_FlowPanel.Controls.Clear();
			m_FlowPanel.Location = m_Metrics.GetFlowPanel_Location();
			m_FlowPanel.Size = m_Metrics.GetFlowPanel_Size();

			// Each non-empty group adds a title row, one row per panel description, and a trailing
			// spacer that OnLayout can collapse or restore.
			foreach (MyMaskGroupInfo gi in m_List_Group.FindAll(gi => gi.m_List_PanelInfo.Count > 0))
			{
				m_FlowPanel.Controls.Add(NewPanel_Title(gi));
				foreach (MyMaskPanelInfo pi in gi.m_List_PanelInfo)
				{
					TableLayoutPanel LayoutPanel = NewPanel(pi);
					if (LayoutPanel == null)
						MyEnvironment.ShowDebugMsgBox("Panel not created");
					else m_FlowPanel.Controls.Add(LayoutPanel);
				}
				m_FlowPanel.Controls.Add(NewPanel_Last());
			}
			// Layout resumes without forcing a pass here; making the panel visible and refreshing
			// it then lets OnLayout size the rows.
			m_FlowPanel.ResumeLayout(false);
			m_FlowPanel.Visible = true;
			m_FlowPanel.Refresh();
			// Turns on Multiline for every multi-line text box after the form is shown; the cast
			// holds because NewPanel builds every TextBox-type field with NewTextBox.
			foreach (MyMaskFldInfo fi in GetList_FldInfo(gi => true, fi => fi.IsFlagSet(MaskFlag.MultiLine) && (fi.m_CtrlType == MaskCtrlType.TextBox)))
			{
				((MyTextBox)fi.m_Ctrl).p_TextBox.Multiline = true;
			}
		}
		private TableLayoutPanel NewPanel_Title(MyMaskGroupInfo GroupInfo)
		{
			// The title label spans all columns of a single row of RowHeight.
			TableLayoutPanel LayoutPanel = m_Metrics.NewTableLayoutPanel();
			MyLabel NewCtrl = NewLabel(GroupInfo);
			LayoutPanel.Controls.Add(NewCtrl, 0, LayoutPanel.RowCount);
			LayoutPanel.SetColumnSpan(NewCtrl, LayoutPanel.ColumnCount);
			LayoutPanel.Height = MyFlowPanelMetrics.RowHeight;
			LayoutPanel.RowCount = 1;
			return LayoutPanel;
		}
		/// <summary>
		/// True only when every bit of Mask is set in Flag. Example: Flag IsSideA|MultiLine with
		/// Mask IsSideA|IsSuitingOther gives false, and Mask None always gives true.
		/// </summary>
		public static bool IsFlagSet(MaskFlag Flag, MaskFlag Mask) { return (Flag & Mask) == Mask; }
		private MyLabel NewLabel() { return new MyLabel { Height = MyFlowPanelMetrics.ItemHeight, Margin = MyFlowPanelMetrics.ItemMargin, Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right) }; }
		private MyLabel NewLabel(MyMaskFldInfo FldInfo)
		{
			MyLabel NewCtrl = NewLabel();
			// The caption comes from the referenced field, and the label is disabled and tagged
			// with its field info.
			NewCtrl.Text = FldInfo.m_Fld_Reference.p_Text;
			NewCtrl.p_Image = FldInfo.m_Img;
			NewCtrl.p_Appearance = (FldInfo.IsFlagSet(MaskFlag.Label_Marked) ? LabelAppearance.Mark : LabelAppearance.Default);
			NewCtrl.Enabled = false;
			NewCtrl.Tag = FldInfo;
			if (FldInfo.IsFlagSet(MaskFlag.Label_Btn))
			{
				// One button per entry in m_LabelBtnInfo: Item2 is its image, Item3 the tooltip
				// string ID and Item1 the MaskTag that OnLabelBtnClick receives. All buttons start
				// disabled.
				MyCommonCtrlBtnInfo[] Array = new MyCommonCtrlBtnInfo[FldInfo.m_LabelBtnInfo.Length];
				for (int i = 0; i < FldInfo.m_LabelBtnInfo.Length; i++)
				{
					Array[i] = new MyCommonCtrlBtnInfo(NewCtrl, OnLabelBtnClick, FldInfo.m_LabelBtnInfo[i].Item2, NewCtrl.Height, NewCtrl.Height, i, MyCult.GetStr(FldInfo.m_LabelBtnInfo[i].Item3), FldInfo.m_LabelBtnInfo[i].Item1);
					Array[i].p_IsEnabled = false;
				}
				NewCtrl.p_BtnInfo = Array;
			}
			if (FldInfo.IsFlagSet(MaskFlag.MultiLine))
			{
				NewCtrl.Height = MyFlowPanelMetrics.MultiLineHeight;
				NewCtrl.p_TextPosition = TextPosition.Left_Top;
			}
			return NewCtrl;
		}
		private MyLabel NewLabel(MyMaskGroupInfo GroupInfo)
		{
			MyLabel NewCtrl = NewLabel();
			// Group titles show the table's image and text; every group kind except Main also gets
			// a Goto button tagged with the connected table.
			NewCtrl.p_Image = GroupInfo.m_Tbl_Group.p_Img;
			NewCtrl.Text = GroupInfo.m_Tbl_Group.p_Text;
			NewCtrl.p_Appearance = LabelAppearance.Title;
			switch (GroupInfo.m_Group)
			{
				case MaskGroup.Con:
				case MaskGroup.Con_Jour:
				case MaskGroup.Con_Suiting_Other: NewCtrl.p_BtnInfo = new MyCommonCtrlBtnInfo[] { new MyCommonCtrlBtnInfo(NewCtrl, OnLabelBtnClick_Goto, Properties.Resources.Goto_16x16, NewCtrl.Height, NewCtrl.Height, 0, MyCult.GetStr(StrID.Goto), GroupInfo.m_Tbl_Group) }; break;
			}
			return NewCtrl;
		}
		private MyTextBox NewTextBox(MyMaskFldInfo FldInfo)
		{
			MyTextBox Ctrl = new MyTextBox();
			Ctrl.Margin = MyFlowPanelMetrics.ItemMargin;
			Ctrl.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			// Text boxes start read-only and disabled.
			Ctrl.p_TextBox.ReadOnly = true;
			Ctrl.p_TextBox.Enabled = false;
			// The inner text box's Tag is what OnTextChanged reads, so it must hold the field info
			// as well as the wrapper's Tag.
			Ctrl.p_TextBox.TextChanged += OnTextChanged;
			Ctrl.p_TextBox.Tag = FldInfo;
			Ctrl.Tag = FldInfo;
			// When both button flags are set, the edit button wins and no calendar button is
			// added.
			if (FldInfo.IsFlagSet(MaskFlag.TextBox_Btn_Edit))
			{
				Ctrl.SetBtnInfo_Custom(Properties.Resources.OpenDlg_16x16, MyCult.GetStr(StrID.Edit), OnTextBoxBtnClick, FldInfo);
				Ctrl.p_OnReturnKeyDelegate = OnTextBox_Return;
			}
			else if (FldInfo.IsFlagSet(MaskFlag.TextBox_Btn_Calendar))
			{
				Ctrl.SetBtnInfo_Calendar(Properties.Resources.OpenDlg_16x16, MyCult.GetStr(StrID.Calendar));
				Ctrl.p_OnReturnKeyDelegate = OnTextBox_Return;
			}
			if (FldInfo.IsFlagSet(MaskFlag.MultiLine))
			{
				Ctrl.p_TextBox.AcceptsReturn = true;
				// Multi-line boxes get MultiLineHeight here; NewPanel reads this height to size
				// the row.
				Ctrl.Height = MyFlowPanelMetrics.MultiLineHeight;
			}
			else Ctrl.Height = MyFlowPanelMetrics.ItemHeight;
			return Ctrl;
		}
		private MyComboBoxWithButton NewComboBoxWithButton(MyMaskFldInfo FldInfo)
		{
			// SelectedIndex is set to -1 in the initializer, before OnComboBoxChanged is attached,
			// so clearing the selection does not report a change. The width of 100 is then
			// stretched by the left-right anchor in its cell.
			MyComboBoxWithButton Ctrl = new MyComboBoxWithButton
			{
				Size = new System.Drawing.Size(100, MyFlowPanelMetrics.ItemHeight),
				Margin = MyFlowPanelMetrics.ItemMargin,
				Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right),
				Enabled = true,
				ComboBox_Enabled = false,
				ComboBox = { SelectedIndex = -1 }
			};
			Ctrl.ComboBox.SelectedIndexChanged += OnComboBoxChanged;
			Ctrl.ComboBox.p_LineSpace = 1;
			Ctrl.ComboBox.p_LineHeight = (MyFlowPanelMetrics.RowHeight - 7);
			Ctrl.ComboBox.p_Lines = 1;
			Ctrl.ComboBox.Tag = FldInfo;
			Ctrl.Btn_Image = FldInfo.m_Img;
			Ctrl.Btn_ToolTip = MyCult.GetStr(StrID.Edit);
			Ctrl.Btn_ClickFnct = OnComboBoxBtnClick;
			Ctrl.Btn_ClickParam = FldInfo;
			// The combo and its button both start disabled.
			Ctrl.Btn_Enabled = false;
			return Ctrl;
		}
		private MyComboBox NewComboBox(MyMaskFldInfo FldInfo)
		{
			MyComboBox Ctrl = new MyComboBox();
			Ctrl.Margin = MyFlowPanelMetrics.ItemMargin;
			Ctrl.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			Ctrl.p_Enabled = false;
			// A combo box without an item list starts empty.
			if (FldInfo.m_List_ComboBox != null)
			{
				Ctrl.AddList(FldInfo.m_List_ComboBox, null);
			}
			// The selection is cleared before the change handler is attached, so building the form
			// fires no m_Ctrl_Changed call.
			Ctrl.SelectedIndex = -1;
			Ctrl.SelectedIndexChanged += OnComboBoxChanged;
			Ctrl.p_LineSpace = 1;
			Ctrl.p_LineHeight = (MyFlowPanelMetrics.RowHeight - 7);
			Ctrl.p_Lines = 1;
			Ctrl.Tag = FldInfo;
			return Ctrl;
		}
		private MyPictureBox NewPictureBox(MyMaskFldInfo FldInfo)
		{
			// The picture box shows FldInfo.m_Img, the anonymous picture for the person field, as
			// its default image and starts with no image of its own.
			return new MyPictureBox
			{
				Margin = MyFlowPanelMetrics.ItemMargin,
				Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right),
				Height = MyFlowPanelMetrics.PictureBoxHeight,
				p_ImageDefault = FldInfo.m_Img,
				p_Image = null,
				p_OnDoubleClick = OnPictureBoxDoubleClick,
				p_DisplayStyle = PictureBoxDisplayStyle.Disabled_Border,
				p_SizeStyle = PictureBoxSizeStyle.TopLeftSize,
				Tag = FldInfo
			};
		}
		private TableLayoutPanel NewPanel(MyMaskPanelInfo PanelInfo)
		{
			TableLayoutPanel LayoutPanel = m_Metrics.NewTableLayoutPanel();
			// Row height starts at RowHeight and grows to the tallest control plus ItemSpace; for
			// example, a multi-line box makes the whole row that tall.
			int col = 0, Height1 = MyFlowPanelMetrics.RowHeight;
			foreach (MyMaskFldInfo FldInfo in PanelInfo.m_FldInfo)
			{
				switch (FldInfo.m_CtrlType)
				{
					case MaskCtrlType.Label:
						FldInfo.m_Ctrl = NewLabel(FldInfo);
						break;
					case MaskCtrlType.TextBox:
						FldInfo.m_Ctrl = NewTextBox(FldInfo);
						break;
					case MaskCtrlType.ComboBox:
						FldInfo.m_Ctrl = NewComboBox(FldInfo);
						break;
					case MaskCtrlType.PictureBox:
						FldInfo.m_Ctrl = NewPictureBox(FldInfo);
						break;
					case MaskCtrlType.ComboBoxWithButton:
						FldInfo.m_Ctrl = NewComboBoxWithButton(FldInfo);
						break;
					// An unknown control type abandons the row and returns null; Refresh_Controls
					// reports it and adds nothing for that row.
					default: return null;
				}
				Height1 = Math.Max(Height1, FldInfo.m_Ctrl.Height + MyFlowPanelMetrics.ItemSpace);
				LayoutPanel.Controls.Add(FldInfo.m_Ctrl, col, 0);
				int ColumnSpan;
				// In a three-column layout a row with only a label and one input lets the input
				// span columns 1 and 2; rows with separate A and B inputs use one column each.
				if (FldInfo.m_CtrlType != MaskCtrlType.Label && LayoutPanel.ColumnCount == 3 && PanelInfo.m_FldInfo.Length == 2) ColumnSpan = 2;
				else ColumnSpan = 1;
				LayoutPanel.SetColumnSpan(FldInfo.m_Ctrl, ColumnSpan);
				col++;
			}
			LayoutPanel.Height = Height1;
			LayoutPanel.RowCount = 1;
			return LayoutPanel;
		}
		private Panel NewPanel_Last()
		{
			// The Tag of true marks this panel as a spacer for _IsSeparatorCtrl.
			return new Panel
			{
				Padding = new Padding(0),
				Margin = new Padding(0),
				BackColor = System.Drawing.Color.Transparent,
				Width = m_Metrics.m_ColWidth_Tot,
				Height = MyFlowPanelMetrics.RowHeight,
				Tag = true
			};
		}
		private void OnLabelBtnClick_Goto(Control c, object BtnTag) { m_Action(MaskTag.Label_Btn_Goto, c, null, BtnTag as MyTblMain_Module); }
		private void OnLabelBtnClick(Control c, object Tag)
		{
			// Every label button reports the picture field slot, whichever label it sits on,
			// together with its own MaskTag.
			m_Action((MaskTag)Tag, c, m_FldInfo_Picture, null);
		}
		private void OnTextBoxBtnClick(MyTextBox mtb, object Param) { m_Action(MaskTag.TextBox_Btn, mtb, Param as MyMaskFldInfo, null); }
		private void OnComboBoxBtnClick(MyButton btn, object Param)
		{
			m_Action(MaskTag.ComboBox_Btn, btn, Param as MyMaskFldInfo, null);
		}
		/// <summary>
		/// Reports edits as the field info stored in the sender's Tag; senders without a field info
		/// tag are ignored.
		/// </summary>
		private void OnTextChanged(object sender, EventArgs e)
		{
			Control c = sender as Control;
			if (c != null)
			{
				MyMaskFldInfo FldInfo = c.Tag as MyMaskFldInfo;
				if (FldInfo != null) { m_Ctrl_Changed(FldInfo); }
			}
		}
		private void OnComboBoxChanged(object sender, EventArgs e)
		{
			Control c = sender as Control;
			if (c != null)
			{
				MyMaskFldInfo FldInfo = c.Tag as MyMaskFldInfo;
				if (FldInfo != null) { m_Ctrl_Changed(FldInfo); }
			}
		}
		private bool OnTextBox_Return(MyTextBox mtb)
		{
			// Enter on an enabled but read-only box triggers the box's click and returns true;
			// otherwise it returns false.
			if (mtb.p_TextBox.Enabled && mtb.p_TextBox.ReadOnly)
			{
				mtb.OnClick();
				return true;
			}
			return false;
		}
		/// <summary>
		/// A double-click on the picture acts like the select-picture label button.
		/// </summary>
		private void OnPictureBoxDoubleClick(MyPictureBox pb) { m_Action(MaskTag.Picture_Select, pb, m_FldInfo_Picture, null); }
		////////////////////////////////////////////////////////////////////////////////
		public MyList<MyMaskFldInfo> GetList_FldInfo(MyList<Tuple<Predicate<MyMaskGroupInfo>, Predicate<MyMaskFldInfo>>> List_Predicate)
		{
			MyList<MyMaskFldInfo> List_FldInfo = new MyList<MyMaskFldInfo>();
			// With no predicates, a null list or an empty one, every field of every group is
			// returned in build order.
			if ((List_Predicate == null) || (List_Predicate.Count == 0))
			{
				foreach (MyMaskGroupInfo gi in m_List_Group)
				{
					foreach (MyMaskPanelInfo pi in gi.m_List_PanelInfo)
					{
						foreach (MyMaskFldInfo fi in pi.m_FldInfo)
						{
							List_FldInfo.Add(fi);
						}
					}
				}
			}
			else
			{
				// A group is visited when any tuple's group predicate accepts it.
				foreach (MyMaskGroupInfo gi in m_List_Group.FindAll(gi => List_Predicate.Any(tu => tu.Item1(gi))))
				{
					foreach (MyMaskPanelInfo pi in gi.m_List_PanelInfo)
					{
						foreach (MyMaskFldInfo fi in pi.m_FldInfo)
						{
							// Predicates work in pairs: a field is kept only when a single tuple
							// accepts both its group and the field. Example: with tuples (Main,
							// IsType) and (Con, MultiLine), a multi-line field in Main is not
							// returned.
							if (List_Predicate.Any(tu => tu.Item1(gi) && tu.Item2(fi))) List_FldInfo.Add(fi);
						}
					}
				}
			}
			return List_FldInfo;
		}
		public MyList<MyMaskFldInfo> GetList_FldInfo() { return GetList_FldInfo(null); }
		/// <summary>
		/// Wraps one group predicate and one field predicate into a single tuple; Refresh_Controls
		/// uses it with a group predicate that accepts every group.
		/// </summary>
		public MyList<MyMaskFldInfo> GetList_FldInfo(Predicate<MyMaskGroupInfo> Match_GroupInfo, Predicate<MyMaskFldInfo> Match_FldInfo) { return GetList_FldInfo(new MyList<Tuple<Predicate<MyMaskGroupInfo>, Predicate<MyMaskFldInfo>>>(new Tuple<Predicate<MyMaskGroupInfo>, Predicate<MyMaskFldInfo>>(Match_GroupInfo, Match_FldInfo))); }
	}
}
