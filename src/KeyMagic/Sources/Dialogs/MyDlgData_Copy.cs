/*
 * Holds the copy dialog's settings for one main table and builds the text previews the dialog
 * shows. The constructor takes a snapshot of the grid's selected rows into p_RowsSelected and
 * fills p_CopyOptDict with the options that fit the table. Load then scans those rows to decide
 * which split and transfer controls to show and how many partial copies are allowed. The preview
 * methods read the same rows together with p_SplitAll, p_PartialCopies and p_KeySplitAll.
 * MyCpyData later reads the counts and options to carry out the copy.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Linq;

namespace KeyMagic.Sources.Dialogs {
	public class MyDlgData_Copy : IDisposable {
		public MyTblMain_Module p_Tbl { get; set; }
		public MyGrid p_Grid { get; set; }
		public MyList<MyCpyItemSrc> p_RowsSelected { get; set; }
		/// <summary>
		/// Number of times each selected row is copied; MyCpyData multiplies it by the selected
		/// count to get the progress total.
		/// </summary>
		public int p_Copies { get; set; }
		public bool p_InsertBehindSrc { get; set; }
		public MyDictionary<CopyOpt, MyCopyOpt> p_CopyOptDict { get; set; }
		public bool p_ShowSplitKeyCtrl { get; set; }
		public bool p_ShowSplitCylCtrl { get; set; }
		public bool p_ShowTransferKeyCtrl { get; set; } // Could be a ctrl for Cyl
		public bool p_ShowTransferBuildCtrl { get; set; } // Could be a ctrl for Cyl
		public MyFldMain p_QuantityFld { get; set; }
		public bool p_SplitAll { get; set; }
		public bool p_KeySplitAll { get; set; }
		public Status p_KeySplitStatus { get; set; }
		/// <summary>
		/// Upper limit for p_PartialCopies, set by Load to the largest selected quantity minus one.
		/// </summary>
		public int p_MaxPartialCopies { get; set; }
		public int p_PartialCopies { get; set; }
		public int p_ContNo { get; set; }
		public bool p_CalcContNo { get; set; }

		public const int MinCopies = 1;
		public const int MaxCopies = 50000;
		public const int MinContNo = 1;
		public const int MaxContNo = int.MaxValue;
		public const int MinPartialCopies = 1;


		public MyDlgData_Copy(MyTblMain_Module Tbl, MyGrid Grid) {
			p_Tbl = Tbl;
			p_Grid = Grid;
			p_Copies = 1;
			p_InsertBehindSrc = false;

			p_SplitAll = true;
			p_KeySplitAll = true;
			p_PartialCopies = 1;
			p_MaxPartialCopies = 1;
			p_CalcContNo = false;
			p_ContNo = 1;
			p_ShowSplitCylCtrl = p_ShowSplitKeyCtrl = p_ShowTransferKeyCtrl = p_ShowTransferBuildCtrl = false;
			p_KeySplitStatus = Status.Key_Projected;

			// Snapshot of the selected grid rows in grid order, built as a new list; the copy and
			// the previews work on this list, not on the live selection.
			p_RowsSelected = MyCpyItemSrc.NewList(p_Grid.p_Data.p_Rows.Where(x => x.p_IsRowSelected));


			// A checked option keeps that part in the copies: MyCpyData clears Note, Article,
			// Order, Suiting and Build when they are unchecked, and copies Crosses and Picture
			// only when they are checked.
			p_CopyOptDict = new MyDictionary<CopyOpt, MyCopyOpt>();

			switch (p_Tbl.p_TblID) {
			case TblID_Main.Key:
				p_CopyOptDict.Add(CopyOpt.Note, new MyCopyOpt(CopyOpt.Note, true));
				p_CopyOptDict.Add(CopyOpt.Article, new MyCopyOpt(CopyOpt.Article, true));
				p_CopyOptDict.Add(CopyOpt.Suiting, new MyCopyOpt(CopyOpt.Suiting, true));
				// Order is the only key and cylinder option that starts unchecked, so copies lose
				// their order link unless the user ticks it.
				p_CopyOptDict.Add(CopyOpt.Order, new MyCopyOpt(CopyOpt.Order, false));
				break;

			case TblID_Main.Cyl:
				p_CopyOptDict.Add(CopyOpt.Note, new MyCopyOpt(CopyOpt.Note, true));
				p_CopyOptDict.Add(CopyOpt.Article, new MyCopyOpt(CopyOpt.Article, true));
				p_CopyOptDict.Add(CopyOpt.Suiting, new MyCopyOpt(CopyOpt.Suiting, true));
				p_CopyOptDict.Add(CopyOpt.Order, new MyCopyOpt(CopyOpt.Order, false));
				p_CopyOptDict.Add(CopyOpt.Build, new MyCopyOpt(CopyOpt.Build, true));
				break;

			case TblID_Main.CylSuiting:
			case TblID_Main.KeySuiting:
				p_CopyOptDict.Add(CopyOpt.Note, new MyCopyOpt(CopyOpt.Note, true));
				p_CopyOptDict.Add(CopyOpt.Crosses, new MyCopyOpt(CopyOpt.Crosses, true));
				break;

			case TblID_Main.Person:
				// Pictures start unchecked, so person copies carry no picture unless the user
				// chooses it.
				p_CopyOptDict.Add(CopyOpt.Picture, new MyCopyOpt(CopyOpt.Picture, false));
				p_CopyOptDict.Add(CopyOpt.Note, new MyCopyOpt(CopyOpt.Note, true));
				break;

			default:
				p_CopyOptDict.Add(CopyOpt.Note, new MyCopyOpt(CopyOpt.Note, true));
				break;
			}
		}

		public void Dispose() {
			//currently nothing
		}

		/// <summary>
		/// Builds one line per selected key or cylinder, numbered from 1, telling how its packet
		/// quantity will be split; other tables give an empty string. At most 100 lines are
		/// written: the 101st row stops the loop, and a trailing "..." line marks the cut.
		/// </summary>
		public string GetPreview_Split() {
			string TmpStr = string.Empty;

			switch (p_Tbl.p_TblID) {
			case TblID_Main.Key:
			case TblID_Main.Cyl:
				int Cnt = 0;

				foreach (MyCpyItemSrc e in p_RowsSelected) {
					IMyRecMain_KeyOrCyl Rec = e.Rec as IMyRecMain_KeyOrCyl;
					Cnt++;
					if (Cnt > 100) break;

					int Quantity = Rec.p_Quantity;
					if (TmpStr.Length > 0) TmpStr += Environment.NewLine;
					TmpStr += string.Format("{0}.  ", Cnt);

					// Full split: a packet of 4 becomes 4 single items, while a quantity of 1 or
					// less is shown unchanged.
					if (p_SplitAll) {
						if (Quantity > 1) // C.f. with Code_A_64768346
							TmpStr += MyCult.GetStr_Format("{0} {1} ->  {2} {3}", GetStrFlag.NoDbgInfo, StrID.Packet, Quantity, Quantity, p_Tbl.GetText_Plural());
						else
							TmpStr += MyCult.GetStr_Format("{0} {1} ->  {2}", GetStrFlag.NoDbgInfo, StrID.Packet, Quantity, StrID.Unchanged);
					}
					else {
						if (Quantity > 1) {
							// Partial split: the packet keeps Rest and p_PartialCopies items come
							// out, e.g. quantity 5 with 2 partial copies gives a packet of 3 and 2
							// items. If Rest is 1 or less, e.g. quantity 3 with 2, the line uses
							// the full-split wording instead.
							int Rest = Quantity - p_PartialCopies;
							if (Rest > 1)// C.f. with Code_A_64768346
								TmpStr += MyCult.GetStr_Format("{0} {1} ->  {2} {3} {4} {5} {6}", GetStrFlag.NoDbgInfo, StrID.Packet, Quantity, StrID.Packet, Rest, StrID.And, p_PartialCopies, p_Tbl.GetText_Plural());
							else
								TmpStr += MyCult.GetStr_Format("{0} {1} ->  {2} {3}", GetStrFlag.NoDbgInfo, StrID.Packet, Quantity, Quantity, p_Tbl.GetText_Plural());
						}
						else
							TmpStr += MyCult.GetStr_Format("{0} {1} ->  {2}", GetStrFlag.NoDbgInfo, StrID.Packet, Quantity, StrID.Unchanged);
					}
				}

				if (Cnt > 100) {
					TmpStr += Environment.NewLine;
					TmpStr += "...";
				}
				break;
			}

			return TmpStr;
		}

		/// <summary>
		/// Builds the same numbered, 100-line-capped preview for cylinders only, using the key
		/// quantity that GetKeyQuantity returns for the side given by Flag; other tables give an
		/// empty string.
		/// </summary>
		public string GetPreview_KeySplit(RecFlag Flag) {
			string TmpStr = string.Empty;

			switch (p_Tbl.p_TblID) {
			case TblID_Main.Cyl:
				int Cnt = 0;

				foreach (MyCpyItemSrc e in p_RowsSelected) {
					MyRecMain_Cyl Rec = e.Rec as MyRecMain_Cyl;
					Cnt++;
					if (Cnt > 100) break;

					if (TmpStr.Length > 0) TmpStr += Environment.NewLine;
					TmpStr += string.Format("{0}.  ", Cnt);

					int new_KeyQuantity = Rec.GetKeyQuantity(Flag);
					// No keys on that side, so the line reads unchanged.
					if (new_KeyQuantity == 0) {
						TmpStr += MyCult.GetStr_Format("{0} ->  {1}", GetStrFlag.NoDbgInfo, new_KeyQuantity, StrID.Unchanged);
					}
					else {
						// The split-all line puts 1 before the key text and the key quantity after
						// StrID.Quantity; otherwise p_KeyQuantityA comes first and the quantity
						// shown is 1.
						if (p_KeySplitAll)
							TmpStr += MyCult.GetStr_Format("{0} ->  {1} {2} {3} {4}", new_KeyQuantity, 1, MyTblMain.p_Key.GetText(), StrID.Quantity, new_KeyQuantity);
						else
							TmpStr += MyCult.GetStr_Format("{0} ->  {1} {2} {3} {4}", new_KeyQuantity, Rec.p_KeyQuantityA, MyTblMain.p_Key.GetText(), StrID.Quantity, 1);
					}
				}

				if (Cnt > 100) {
					TmpStr += Environment.NewLine;
					TmpStr += "...";
				}
				break;
			}

			return TmpStr;
		}

		/// <summary>
		/// Scans the selected rows, which must be records of the table's type, to set control
		/// visibility and p_MaxPartialCopies; other tables leave both as they are. Example:
		/// cylinders with quantities 1, 5 and 3 give MaxQty 5, so the split control is shown and up
		/// to 4 partial copies are allowed.
		/// </summary>
		public void Load() {
			switch (p_Tbl.p_TblID) {
			case TblID_Main.Cyl: {
				int MaxQty = 0;
				int MaxKeyCount = 0;
				bool HasDoorNumber = false;
				foreach (MyCpyItemSrc e in p_RowsSelected) {
					MyRecMain_Cyl Rec = e.Rec as MyRecMain_Cyl;
					if (Rec.p_Quantity > MaxQty) MaxQty = Rec.p_Quantity;
					// Keys on both side A and side B count toward showing the key transfer
					// control.
					if (Rec.p_KeyQuantityA + Rec.p_KeyQuantityB > MaxKeyCount) MaxKeyCount = Rec.p_KeyQuantityA + Rec.p_KeyQuantityB;
					// Once a door number is found the flag stays true; a door number made only of
					// whitespace doesn't count.
					if (!HasDoorNumber) HasDoorNumber = !string.IsNullOrWhiteSpace(Rec.p_DoorNumber);
				}
				p_ShowSplitCylCtrl = (MaxQty > 1);
				p_ShowTransferKeyCtrl = (MaxKeyCount > 0);
				p_ShowTransferBuildCtrl = HasDoorNumber;
				// With no selected rows MaxQty stays 0 and this becomes -1.
				p_MaxPartialCopies = MaxQty - 1;
			}
			break;

			case TblID_Main.Key: {
				int MaxQty = 0;
				foreach (MyCpyItemSrc e in p_RowsSelected) {
					MyRecMain_Key Rec = e.Rec as MyRecMain_Key;
					if (Rec.p_Quantity > MaxQty) MaxQty = Rec.p_Quantity;
				}
				p_ShowSplitKeyCtrl = (MaxQty > 1);
				p_MaxPartialCopies = MaxQty - 1;
			}
			break;
			}
		}
	}
}
