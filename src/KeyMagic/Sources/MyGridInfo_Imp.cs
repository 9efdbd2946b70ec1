/*
 * Computes what one cell of the import grid shows: its text, image, column flags, width and error
 * marking. These are derived from the column ID, the row kind (title, module or info), and the
 * status and counters of the import and its module. A fresh instance is built through New for each
 * query, and Init fills it in a single pass. Columns use the title-row form, rows the module form.
 * The chosen StrID or string is turned into the cell text through MyCult.GetStr_Obj at the end.
 */
using CommonControls;
using CommonClasses;
namespace KeyMagic.Sources
{
	public class MyGridInfo_Imp
	{
		public GridColID_Imp m_ColID;
		public GridRowID_Imp m_RowID;
		public string m_Cell_Text;
		public GridColumnFlag m_Col_Flag;
		public int m_Col_Width;
		public CellInfoFlag m_CellInfo_Flag;
		public System.Drawing.Image m_Cell_Img;
		public GridCellFlag m_Cell_Flag;
		public bool m_Cell_BackMarked;
		public bool m_Cell_OnError;
		public MyKwdModImp m_Mod;
		public MyKwdImp m_Imp;
		MyGridInfo_Imp()
		{
			// Defaults for whatever Init leaves unset; the width of 130 becomes 200 for the status
			// title cell or 85 for right-aligned columns.
			this.m_Cell_Text = string.Empty;
			this.m_Col_Flag = GridColumnFlag.None;
			this.m_Col_Width = 130;
			this.m_CellInfo_Flag = CellInfoFlag.None;
			this.m_Cell_Img = null;
			this.m_Cell_Flag = GridCellFlag.None;
			this.m_Cell_BackMarked = false;
			this.m_Cell_OnError = false;
			this.m_Mod = null;
			this.m_Imp = null;
		}
		/// <summary>
		/// Reads the import from the dialog data, not from the m_Imp that Init stores.
		/// </summary>
		public MyKwdImp Imp
		{ get { return (MyKwdImp)MyDlgData_Import.p_Import; } }
		public MyKwdRecImp_Header Hdr
		{ get { return this.Imp.m_Rec_Header; } }
		public static MyGridInfo_Imp New( GridColID_Imp ColID, MyKwdImp Imp, MyGridRow_Imp Row )
		{
			MyGridInfo_Imp Result = new MyGridInfo_Imp();
			// The row supplies both the row ID and the module that the Module-row branches read.
			Result.Init( ColID, Row.m_RowID, Imp, Row.m_Mod );
			return Result;
		}
		public static MyGridInfo_Imp New( GridColID_Imp ColID, MyKwdImp Imp )
		{
			MyGridInfo_Imp Result = new MyGridInfo_Imp();
			// Title-row form with no module, so no branch reading m_Mod is reached unless the row
			// ID is Module.
			Result.Init( ColID, GridRowID_Imp.Title, Imp, null );
			return Result;
		}
		void Init( GridColID_Imp ColID, GridRowID_Imp RowID, MyKwdImp Imp, MyKwdModImp Mod )
		{
			this.m_Imp = Imp;
			this.m_Mod = Mod;
			this.m_ColID = ColID;
			this.m_RowID = RowID;
			this.m_Col_Flag |= GridColumnFlag.CalculateWidth;
			this.m_CellInfo_Flag |= CellInfoFlag.UseBackColor | CellInfoFlag.UseBlackFont;
			// Holds a StrID or a plain string; if no case sets it, m_Cell_Text stays empty.
			object obj = null;
			switch ( this.m_ColID )
			{
				case GridColID_Imp.Status:
					this.m_Col_Flag |= GridColumnFlag.HasImage;
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							this.m_Col_Width = 200;
							obj = StrID.Status;
							// The status header is colour-marked by the import's overall status: A
							// for import OK, C for hints, B for errors; the remaining statuses
							// leave it unmarked.
							switch ( this.m_Imp.m_Status )
							{
								case KwdModImpStatus.Analyse_OK: break;
								case KwdModImpStatus.Analyse_Waiting: break;
								case KwdModImpStatus.Analyse_Running: break;
								case KwdModImpStatus.Import_OK:
									this.m_Col_Flag |= GridColumnFlag.Marked_A;
									break;
								case KwdModImpStatus.Analyse_Hint:
									this.m_Col_Flag |= GridColumnFlag.Marked_C;
									break;
								case KwdModImpStatus.Import_Hint:
									this.m_Col_Flag |= GridColumnFlag.Marked_C;
									break;
								case KwdModImpStatus.Analyse_Err:
									this.m_Col_Flag |= GridColumnFlag.Marked_B;
									break;
								case KwdModImpStatus.Import_Err:
									this.m_Col_Flag |= GridColumnFlag.Marked_B;
									break;
							}
							break;
						case GridRowID_Imp.Module:
							// Module status is evaluated three times, for text, image and error
							// marking. While analysis or import is waiting or running, the cell
							// shows progress dots and no text; with MyKwd.speedUp set, an
							// Analyse_OK module is still shown that way.
							switch ( this.m_Mod.m_Status )
							{
								case KwdModImpStatus.Analyse_Waiting:
								case KwdModImpStatus.Analyse_Running:
								case KwdModImpStatus.Import_Waiting:
								case KwdModImpStatus.Import_Running:
									obj = string.Empty;
									break;
								case KwdModImpStatus.Analyse_OK:
									if ( MyKwd.speedUp )
										obj = string.Empty;
									else
										obj = StrID.OK;
									break;
								case KwdModImpStatus.Import_OK:
									obj = StrID.OK;
									break;
								case KwdModImpStatus.Analyse_Hint:
								case KwdModImpStatus.Import_Hint:
									obj = StrID.Hint_p;
									break;
								case KwdModImpStatus.Analyse_Err:
								case KwdModImpStatus.Import_Err:
									obj = StrID.Error;
									break;
								// Any status not listed gets "?" as text and, below, the Warning1
								// image.
								default:
									obj = "?";
									break;
							}
							switch ( this.m_Mod.m_Status )
							{
								case KwdModImpStatus.Analyse_Waiting:
								case KwdModImpStatus.Analyse_Running:
								case KwdModImpStatus.Import_Waiting:
								case KwdModImpStatus.Import_Running:
									this.m_Cell_Img = this.m_Imp.m_DlgData.GetProgressDotsImage();
									break;
								case KwdModImpStatus.Analyse_OK:
									if ( MyKwd.speedUp )
										this.m_Cell_Img = this.m_Imp.m_DlgData.GetProgressDotsImage();
									else
										this.m_Cell_Img = Properties.Resources.OK_16x16;
									break;
								case KwdModImpStatus.Import_OK:
									this.m_Cell_Img = Properties.Resources.OK_16x16;
									break;
								case KwdModImpStatus.Analyse_Hint:
								case KwdModImpStatus.Import_Hint:
									this.m_Cell_Img = Properties.Resources.Warning2_16x16;
									break;
								case KwdModImpStatus.Analyse_Err:
								case KwdModImpStatus.Import_Err:
									this.m_Cell_Img = Properties.Resources.Stop_16x16;
									break;
								default:
									this.m_Cell_Img = Properties.Resources.Warning1_16x16;
									break;
							}
							switch ( this.m_Mod.m_Status )
							{
								// Hints mark the cell as erroneous just like errors do.
								case KwdModImpStatus.Analyse_Err:
								case KwdModImpStatus.Import_Err:
								case KwdModImpStatus.Analyse_Hint:
								case KwdModImpStatus.Import_Hint:
									this.m_Cell_OnError = true;
									break;
								default:
									this.m_Cell_OnError = false;
									break;
							}
							break;
						case GridRowID_Imp.Info:
							this.m_Cell_Img = null;
							// The info row shows the double-click hint except while analysing,
							// while importing, or after analysis finished OK.
							switch ( this.m_Imp.m_Status )
							{
								case KwdModImpStatus.Analyse_OK: break;
								case KwdModImpStatus.Analyse_Running: break;
								case KwdModImpStatus.Import_Running: break;
								default:
									obj = StrID.DblClk_ForDetails;
									this.m_Cell_Img = null;
									break;
							}
							break;
					}
					break;
				case GridColID_Imp.Module:
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.Module;
							break;
						case GridRowID_Imp.Module:
							obj = this.m_Mod.m_Info.m_ModDisp;
							break;
					}
					break;
				case GridColID_Imp.Analyse:
					this.m_Col_Flag |= GridColumnFlag.RightAligned;
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.Analize;
							break;
						case GridRowID_Imp.Module:
							// A module still waiting for analysis shows a blank instead of a count
							// of 0.
							if ( this.m_Mod.m_Status == KwdModImpStatus.Analyse_Waiting )
								obj = string.Empty;
							else
								obj = this.m_Mod.CntAnalyse.ToString();
							break;
					}
					break;
				case GridColID_Imp.Import:
					this.m_Col_Flag |= GridColumnFlag.RightAligned;
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.Importing;
							break;
						case GridRowID_Imp.Module:
							// The import count appears only from Import_Running on, or for import
							// hints, import errors and unlisted statuses; analysis states and
							// Import_Waiting stay blank.
							switch ( this.m_Mod.m_Status )
							{
								case KwdModImpStatus.Analyse_Waiting:
								case KwdModImpStatus.Analyse_Running:
								case KwdModImpStatus.Analyse_OK:
								case KwdModImpStatus.Analyse_Err:
								case KwdModImpStatus.Analyse_Hint:
								case KwdModImpStatus.Import_Waiting:
									obj = string.Empty;
									break;
								default:
									obj = this.m_Mod.CntImport.ToString();
									break;
							}
							break;
					}
					break;
				case GridColID_Imp.Fld:
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.ID_Fld;
							break;
						case GridRowID_Imp.Module:
							obj = this.m_Mod.m_IdInfo.m_DispText;
							break;
					}
					break;
				case GridColID_Imp.Cnt_New:
					this.m_Col_Flag |= GridColumnFlag.RightAligned;
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.New;
							break;
						case GridRowID_Imp.Module:
							obj = this.m_Mod.m_Cnt_New_Import.ToString();
							break;
					}
					break;
				case GridColID_Imp.Cnt_Upd:
					this.m_Col_Flag |= GridColumnFlag.RightAligned;
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.Synch;
							break;
						case GridRowID_Imp.Module:
							obj = this.m_Mod.m_Cnt_Match_Import.ToString();
							break;
					}
					break;
				case GridColID_Imp.Cnt_Ignored:
					this.m_Col_Flag |= GridColumnFlag.RightAligned;
					switch ( this.m_RowID )
					{
						case GridRowID_Imp.Title:
							obj = StrID.Ignored;
							break;
						case GridRowID_Imp.Module:
							obj = this.m_Mod.m_Cnt_Ignore_Import.ToString();
							// Ignored records mark the cell only in match modes other than NoSynch
							// and SynchFlexible, and only when the count is above 0; for example,
							// 3 ignored records in such a mode set m_Cell_OnError.
							switch ( this.m_Mod.m_MatchRec.m_Mode )
							{
								case MatchMode.NoSynch:
								case MatchMode.SynchFlexible:
									break;
								default:
									if ( this.m_Mod.m_Cnt_Ignore_Import > 0 )
										this.m_Cell_OnError = true;
									break;
							}
							break;
					}
					break;
			}
			// Runs after the switch, so every right-aligned count column gets a fixed width of 85.
			if ( ( this.m_Col_Flag & GridColumnFlag.RightAligned ) == GridColumnFlag.RightAligned )
				this.m_Col_Width = 85;
			if ( obj != null )
				this.m_Cell_Text = MyCult.GetStr_Obj( obj );
		}
	}
}
