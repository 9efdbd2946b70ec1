/*
 * Export error and hint entries, plus the grid that lists them. MyExpErr_Excel and MyExpErr_KWD
 * each wrap a code, test it for the Err bits, and format a localized message. The KWD entries can
 * also prefix a field name and carry side flags. MyGridInfo_ExpErr_KWD works out one cell's text,
 * image, flags and cell info from a column ID, row ID, field and export record. Columns build that
 * info once for their title, while rows build it again on every cell query, so no per-cell state
 * is cached.
 */
using CommonClasses;
using System.Drawing;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Properties;

namespace KeyMagic.Sources
{
	public class MyExpErr_Excel : IMyImpExpErrItem
	{
		public ExpErrExcel m_Err;

		public MyExpErr_Excel(ExpErrExcel Err)
		{
			m_Err = Err;
		}
		/// <summary>
		/// True only when every bit of ExpErrExcel.Err is set in m_Err, so codes without those bits
		/// count as non-errors.
		/// </summary>
		public bool IsError()
		{
			return (m_Err & ExpErrExcel.Err) == ExpErrExcel.Err;
		}
		/// <summary>
		/// Only Err_Excel_NotInstalled has its own text; every other code shows the generic error
		/// string.
		/// </summary>
		public string Format()
		{
			switch (m_Err)
			{
				case ExpErrExcel.Err_Excel_NotInstalled:		return MyCult.GetStr(StrID.ExcelNotInstalled);
				default:										return MyCult.GetStr(StrID.Error);
			}
		}
	}
	public class MyExpErr_KWD : IMyImpExpErrItem
	{
		public ExpErrKwd		m_Err;
		public MyFldMain		m_Fld;
		public ExpErrFlag_KWD	m_Flag;

		public MyExpErr_KWD(ExpErrKwd Err, ExpErrFlag_KWD Flag, MyFldMain Fld)
		{
			m_Err = Err;
			m_Flag = Flag;
			m_Fld = Fld;
		}
		public MyExpErr_KWD(ExpErrKwd Err, FldID_Main FldID) : this(Err, ExpErrFlag_KWD.None, MyFldMain.Get(FldID)) { }
		public MyExpErr_KWD(ExpErrKwd Err, MyFldMain Fld) : this(Err, ExpErrFlag_KWD.None, Fld) { }
		public MyExpErr_KWD(ExpErrKwd Err) : this(Err, ExpErrFlag_KWD.None, null) { }

		/// <summary>
		/// The side flags choose which half of a dual grid cell gets marked.
		/// </summary>
		public bool IsSideA		{ get { return (m_Flag & ExpErrFlag_KWD.SideA) == ExpErrFlag_KWD.SideA; } }
		public bool IsSideB		{ get { return (m_Flag & ExpErrFlag_KWD.SideB) == ExpErrFlag_KWD.SideB; } }
		public bool IsError()
		{
			return (m_Err & ExpErrKwd.Err) == ExpErrKwd.Err;
		}
		/// <summary>
		/// When a field is set, the message starts with the field text followed by ": ".
		/// </summary>
		public string Format()
		{
			string Text = string.Empty;
			if (m_Fld != null)
				Text += string.Format("{0}: ", m_Fld.p_Text);

			switch (m_Err)
			{
				default:
				// Unknown and any unlisted code share this branch, which shows the debug message
				// box and appends the generic error text.
				case ExpErrKwd.Unknown:							CommonClasses.MyEnvironment.ShowDebugMsgBox(); Text += MyCult.GetStr(StrID.Error); break;
				case ExpErrKwd.Err_LockSys_Missing:				Text += MyCult.GetStr(StrID.LockSys_Missing); break;
				case ExpErrKwd.Err_Suiting_NotValid:			Text += MyCult.GetStr(StrID.Suiting_NotValid); break;
				case ExpErrKwd.Err_Quantity_NotOne:				Text += MyCult.GetStr(StrID.Quantity_NotOne); break;
				case ExpErrKwd.Err_Epos_NotActive:				Text += MyCult.GetStr(StrID.Err_Epos_NotActive); break;
				case ExpErrKwd.Err_Article_NotValid:			Text += MyCult.GetStr(StrID.Article_NotValid); break;
				case ExpErrKwd.Err_Multiple_LockSys:			Text += MyCult.GetStr(StrID.Multiple_LockSys); break;
				case ExpErrKwd.Err_StuYN_Dimension:				Text += MyCult.GetStr(StrID.StuYN_Dimension); break;
				case ExpErrKwd.Err_No_Symelor_LockSys:				Text += MyCult.GetStr(StrID.No_Symelor_LockSys); break;
				case ExpErrKwd.Err_No_Mech_LockSys:				Text += MyCult.GetStr(StrID.No_Mech_LockSys); break;
				// Several codes share one message: both suiting failures map to the not-unique
				// text, and each Err_/Hint_ HasAny pair uses the same string.
				case ExpErrKwd.Err_Suiting_NOK:					
				case ExpErrKwd.Err_Suiting_Notdefined:			Text += MyCult.GetStr(StrID.Suiting_NotUnique); break;
				case ExpErrKwd.Err_ID_Fld_NotUnique:			Text += MyCult.GetStr(StrID.ID_Fld_NotUnique); break;
				case ExpErrKwd.Err_LicWithoutOrderRight:		Text += MyCult.GetStr(StrID.LicWithoutOrderRight); break;
				case ExpErrKwd.Err_OrderType_NotNew:			Text += MyCult.GetStr(StrID.OrderType_NotNew); break;
				case ExpErrKwd.Err_OrderType_NotReorder:		Text += MyCult.GetStr(StrID.OrderType_NotReorder); break;
				case ExpErrKwd.Err_OrderNo_Missing:				Text += MyCult.GetStr(StrID.OrderNo_Missing); break;
				case ExpErrKwd.Err_ShippingAddr:				Text += MyCult.GetStr(StrID.Err_ShippingAddr); break;

				case ExpErrKwd.Err_UniqueDesc:					Text += MyCult.GetStr(StrID.Err_UniqueDesc); break;
				case ExpErrKwd.Err_ContainedInElec:				Text += MyCult.GetStr(StrID.Err_ContainedInElec); break;
				case ExpErrKwd.Err_ContainedInMech:				Text += MyCult.GetStr(StrID.Err_ContainedInMech); break;

				case ExpErrKwd.Err_KeyCyl_HasAny:
				case ExpErrKwd.Hint_KeyCyl_HasAny:				Text += MyCult.GetStr(StrID.NoKeyCyl_Present); break;
				case ExpErrKwd.Err_Suiting_HasAny:
				case ExpErrKwd.Hint_Suiting_HasAny:				Text += MyCult.GetStr(StrID.No_Suiting); break;
				case ExpErrKwd.Hint_Suiting_Unused:				Text += MyCult.GetStr(StrID.Suiting_NotConnected); break;
				case ExpErrKwd.Err_Cross_HasAny:
				case ExpErrKwd.Hint_Cross_HasAny:				Text += MyCult.GetStr(StrID.No_Crosses); break;
				case ExpErrKwd.Hint_Mech_ContainedInElec:		Text += MyCult.GetStr(StrID.Err_ContainedInElec); break;
				case ExpErrKwd.Hint_Elec_ContainedInMech:		Text += MyCult.GetStr(StrID.Err_ContainedInMech); break;
			}
			return Text;
		}
	}
	/// <summary>
	/// Computed state for one grid cell or column header, rebuilt from its column, row, field and
	/// export record.
	/// </summary>
	public class MyGridInfo_ExpErr_KWD
	{
		public GridColID_ExpErr_KWD					m_ColID;
		public MyFldMain							m_Fld;
		public GridRowID_ExpErr_KWD					m_RowID;
		public MyKwdExp_Rec							m_ExpRec;

		public GridColumnFlag						m_Col_Flag;
		public GridCellFlag							m_Cell_Flag;
		public CellInfoFlag							m_CellInfo_Flag;
		public string								m_Cell_Text;
		public Image								m_Cell_Img;
		public bool									m_Cell_BackMarked;
		public bool									m_Cell_OnError;
		public int									m_Col_Width;

		public MyCellInfo							m_CellInfo;

		/// <summary>
		/// Defaults include a column width of 100 and empty text; Init fills in the rest.
		/// </summary>
		private MyGridInfo_ExpErr_KWD()
		{
			m_Cell_Flag			= GridCellFlag.None;
			m_CellInfo_Flag		= CellInfoFlag.None;
			m_Cell_Text			= string.Empty;
			m_Cell_Img			= null;
			m_Cell_BackMarked	= false;
			m_Cell_OnError		= false;
			m_Col_Width			= 100;

			m_Fld				= null;
			m_ExpRec			= null;
			m_CellInfo			= null;
		}

		static public MyGridInfo_ExpErr_KWD New(GridColID_ExpErr_KWD ColID, MyFldMain Fld, GridRowID_ExpErr_KWD RowID, MyKwdExp_Rec ExpRec)
		{
			MyGridInfo_ExpErr_KWD Info = new MyGridInfo_ExpErr_KWD();
			Info.Init(ColID, Fld, RowID, ExpRec);
			return Info;
		}

		static public MyGridInfo_ExpErr_KWD New(GridColID_ExpErr_KWD ColID, GridRowID_ExpErr_KWD RowID)
		{
			MyGridInfo_ExpErr_KWD Info = new MyGridInfo_ExpErr_KWD();
			Info.Init(ColID, null, RowID, null);
			return Info;
		}

		/// <summary>
		/// Count columns are centered and fixed in size. Their title row shows the Error or Hint
		/// label with an icon, and a record row shows the count. Field columns take their title
		/// from the field, and a record row takes the record's cell info, marked where the record
		/// has entries for that field.
		/// </summary>
		public void Init(GridColID_ExpErr_KWD ColID, MyFldMain Fld, GridRowID_ExpErr_KWD RowID, MyKwdExp_Rec ExpRec)
		{
			m_ColID		= ColID;
			m_Fld		= Fld;
			m_RowID		= RowID;
			m_ExpRec	= ExpRec;

			object Text = null;
			switch (ColID)
			{
				case GridColID_ExpErr_KWD.Cnt_Error:
				case GridColID_ExpErr_KWD.Cnt_Hint:
					m_Col_Flag = GridColumnFlag.Centered | GridColumnFlag.HasImage | GridColumnFlag.LockedSize;
					switch (RowID)
					{
						case GridRowID_ExpErr_KWD.Title:
							switch (ColID)
							{
								case GridColID_ExpErr_KWD.Cnt_Error:		Text = StrID.Error;		m_Cell_Img = Resources.Stop_16x16; break;
								case GridColID_ExpErr_KWD.Cnt_Hint:			Text = StrID.Hint_p;	m_Cell_Img = Resources.Warning2_16x16; break;
							}
							break;

						case GridRowID_ExpErr_KWD.Rec:
							// Record rows dereference m_ExpRec, so a Rec row needs a non-null
							// export record. For example, m_Cnt_Error = 3 gives the text "3"
							// marked in the foreground, while 0 gives an empty cell.
							int Count = ColID == GridColID_ExpErr_KWD.Cnt_Error ? m_ExpRec.m_Cnt_Error : ColID == GridColID_ExpErr_KWD.Cnt_Hint ? m_ExpRec.m_Cnt_Hint : 0;
							if (Count > 0)
								m_CellInfo = new MyCellInfo(Count.ToString(), CellInfoFlag.ForeMarked);
							else
								m_CellInfo = new MyCellInfo();

							break;
					}
					break;

				case GridColID_ExpErr_KWD.Fld_Error:
				case GridColID_ExpErr_KWD.Fld_Hint:
					if (ColID == GridColID_ExpErr_KWD.Fld_Error)
						m_Col_Flag |= GridColumnFlag.Marked_B;
					switch (RowID)
					{
						case GridRowID_ExpErr_KWD.Title:
							// Field title rows dereference m_Fld, so field columns need a non-null
							// field.
							Text = m_Fld.p_Text;
							m_Cell_Img = m_Fld.p_Img;
							break;

						case GridRowID_ExpErr_KWD.Rec:
							// Record rows dereference m_Fld and m_ExpRec here as well.
							m_CellInfo = m_ExpRec.m_Rec1.GetCellInfo(m_Fld);

							MyHashSet<MyExpErr_KWD> Hash_ErrOrHint;
							if (m_ExpRec.TryGet_ErrOrHint(m_Fld, out Hash_ErrOrHint))
							{
								m_Cell_BackMarked = true;
								foreach (MyExpErr_KWD ExpErr in Hash_ErrOrHint)
								{
									// Dual cells mark only the side named by each entry's flags.
									// Single cells mark their one value for every entry.
									if (m_CellInfo.p_Dual)
									{
										if (ExpErr.IsSideA)		m_CellInfo.m_Flags1 |= CellInfoFlag.ForeMarked;
										if (ExpErr.IsSideB)		m_CellInfo.m_Flags2 |= CellInfoFlag.ForeMarked;
									}
									else
									{
										m_CellInfo.m_Flags1 |= CellInfoFlag.ForeMarked;
									}
								}
							}
							break;
					}
					break;
			}

			// Text holds either a StrID or the field's text. The cell text is set only when one of
			// the branches assigned it.
			if (Text != null)
				m_Cell_Text = MyCult.GetStr_Obj(Text);

			// Any image adds HasImage, and an image on a title row also adds HasTitelImage.
			if (m_Cell_Img != null)
			{
				m_Col_Flag |= GridColumnFlag.HasImage;
				if (RowID == GridRowID_ExpErr_KWD.Title)
					m_Col_Flag |= GridColumnFlag.HasTitelImage;
			}
		}
	}
	/// <summary>
	/// Grid column whose header text, image, flags and width come from title-row info built at
	/// construction.
	/// </summary>
	public class MyGridCol_ExpErr_KWD : MyGridColumnBase
	{
		public MyGridInfo_ExpErr_KWD m_Info;

		private MyGridCol_ExpErr_KWD(MyGridInfo_ExpErr_KWD Info)
			: base(Info.m_ColID, Info.m_Col_Flag)
		{
			m_Info		= Info;
			p_Image		= Info.m_Cell_Img;
			p_Width		= Info.m_Col_Width;
		}

		/// <summary>
		/// Header for a count column, which has no field.
		/// </summary>
		static public MyGridCol_ExpErr_KWD New(GridColID_ExpErr_KWD ID)
		{
			return new MyGridCol_ExpErr_KWD(MyGridInfo_ExpErr_KWD.New(ID, GridRowID_ExpErr_KWD.Title));
		}
		/// <summary>
		/// Header for a field column; the info takes the field's text and image.
		/// </summary>
		static public MyGridCol_ExpErr_KWD New(GridColID_ExpErr_KWD ID, MyFldMain Fld)
		{
			return new MyGridCol_ExpErr_KWD(MyGridInfo_ExpErr_KWD.New(ID, Fld, GridRowID_ExpErr_KWD.Title, null));
		}

		public override string p_Text
		{
			get
			{
				return m_Info.m_Cell_Text;
			}
		}
	}
	public class MyGridRow_ExpErr_KWD : MyGridRowBase, IMyImpExpErrRow
	{
		public GridRowID_ExpErr_KWD m_ID;
		public MyKwdExp_Rec m_ExpRec;
		public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec { get { return m_ExpRec == null ? null : m_ExpRec.p_Rec; } }

		/// <summary>
		/// Formats only the record's errors, not its hints, in the DashAndReturn style. Returns "?"
		/// when the row has no record.
		/// </summary>
		public string GetErrText()
		{
			if (m_ExpRec == null)
				return "?";
			return MyImpExpErr.Format(ImpExpErrStrFormat.DashAndReturn, m_ExpRec.m_Hash_Error);
		}

		public MyGridRow_ExpErr_KWD(GridRowID_ExpErr_KWD ID, MyKwdExp_Rec ExpRec)
		{
			m_ID = ID;
			m_ExpRec = ExpRec;
		}

		/// <summary>
		/// Builds fresh info for this row and column on each call. It pushes the background and
		/// error marks to the base row before returning the cell info. A foreign column, or info
		/// without cell info, yields "?".
		/// </summary>
		public override MyCellInfo GetCellInfo(object o, params object[] p)
		{
			MyGridCol_ExpErr_KWD Col = o as MyGridCol_ExpErr_KWD;
			if (Col != null)
			{
				MyGridInfo_ExpErr_KWD Info = MyGridInfo_ExpErr_KWD.New(Col.m_Info.m_ColID, Col.m_Info.m_Fld, m_ID, m_ExpRec);
				SetCellBackMarked(Col, Info.m_Cell_BackMarked);
				SetCellError(Col, Info.m_Cell_OnError);
				if (Info.m_CellInfo != null)
					return Info.m_CellInfo;
			}
			return new MyCellInfo("?");
		}

		/// <summary>
		/// Init never changes m_Cell_Flag, so this returns the value set by the constructor,
		/// GridCellFlag.None.
		/// </summary>
		public override GridCellFlag GetCellFlag(MyGridColumnBase c)
		{
			MyGridCol_ExpErr_KWD Col = c as MyGridCol_ExpErr_KWD;
			if (Col != null)
				return MyGridInfo_ExpErr_KWD.New(Col.m_Info.m_ColID, Col.m_Info.m_Fld, m_ID, m_ExpRec).m_Cell_Flag;
			return base.GetCellFlag(c);
		}
	}
}
