/*
 * Supplies the export dialog's data object and the shared constants and lookup tables for the KWD
 * import/export format. MyDlgData_Export holds the table and rows to export, builds the list of
 * formats the user may choose in Load, and sends the base-condition check to the exporter for the
 * chosen format. The active exporter is held in a static slot on the base class, so creating or
 * disposing an export dialog changes state that the KWD exporter also uses. The static helpers
 * split KWD field numbers into a base and an offset. They also map record kinds to tables,
 * localized titles and file order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	/// <summary>
	/// Dialog data for an export run; the constructor resets the shared exporter to null, so any
	/// exporter left from an earlier run is dropped.
	/// </summary>
	public class MyDlgData_Export : MyDlgData_ImpExp
	{
		public MyDlgData_Export(MyList<MyGridRowBase> List, MyTblMain_Module Tbl)
		{
			p_Tbl = Tbl;
			p_List = List;
			p_State = ImpExpState.Options_ReadyToRead;
			p_FileName = string.Empty;
			p_Export = null;
			m_GotoRec = null;
			m_ShowSymelorWebPage = false;
			m_checkbox_show_opt = null;
		}

		/// <summary>
		/// Stored in the base class's static m_ImpExp, so it is shared by all dialogs; the getter
		/// yields null when the stored object is not an IMyExp.
		/// </summary>
		public static IMyExp p_Export
		{
			get
			{
				return MyDlgData_ImpExp.m_ImpExp as IMyExp;
			}

			set
			{
				MyDlgData_ImpExp.m_ImpExp = value;
			}
		}

		public MyTblMain_Module p_Tbl { get; set; }

		public MyList<MyGridRowBase> p_List { get; set; }

		public string p_Title { get; set; }

		public MyDbMaster<TblID_Main, FldID_Main>.MyRecB m_GotoRec;

		public bool m_ShowSymelorWebPage;

		public CheckBox m_checkbox_show_opt;

		/// <summary>
		/// True only when the option checkbox exists, is visible and is checked; a hidden checkbox
		/// counts as off even if checked.
		/// </summary>
		public bool ShowOpt
		{
			get
			{
				return m_checkbox_show_opt != null && m_checkbox_show_opt.Visible && m_checkbox_show_opt.Checked;
			}
		}

		public void ShowOpt_ShowHide(bool visible)
		{
			if (m_checkbox_show_opt != null)
			{
				m_checkbox_show_opt.Visible = visible;
				m_checkbox_show_opt.Update();
			}
		}

		/// <summary>
		/// Offers every ImpExpVers value except None, and Excel only when the table reports Excel
		/// support, then hands the list and the current version to the type selector.
		/// </summary>
		public void Load()
		{
			bool b;

			MyList<MyComboBoxItem> l = new MyList<MyComboBoxItem>();
			foreach (ImpExpVers v in MyTools.GetEnumValues<ImpExpVers>(ImpExpVers.None))
			{
				if (v == ImpExpVers.Excel)
				{
					b = p_Tbl.p_IsImportExcel;
				}
				else
				{
					b = true;
				}
				if (b)
				{
					l.Add(new MyComboBoxItem(v, GetText_Version(v)));
				}
			}

			m_ImpExpType.Init_ForExport(l, p_Version, p_List, p_Tbl);
		}

		/// <summary>
		/// Returns an error text or null; Kwd asks the KWD exporter, Excel has no base condition,
		/// and any other format shows a debug message box and returns null.
		/// </summary>
		public string GetBaseConditionErr()
		{
			ImpExpFlag f;

			f = m_ImpExpType.p_Sel.Format;
			switch (f)
			{
				case ImpExpFlag.Kwd:
					return MyKwdExp.GetBaseConditionErr(this);

				case ImpExpFlag.Excel:
					return null;
			}

			MyEnvironment.ShowDebugMsgBox();

			return null;
		}

		/// <summary>
		/// Clears the row list, disposes the shared exporter and clears the static KWD exporter
		/// before the base cleanup.
		/// </summary>
		public override void Dispose()
		{
			if (p_List != null)
			{
				p_List.Clear();
				p_List = null;
			}

			if (p_Export != null)
			{
				p_Export.Dispose();
			}

			MyKwdExp.m_KwdExp=null;

			base.Dispose();
		}
	}

	public static class MyImpExp_KWD
	{
		public const string KWD = "KWD";

		public const int VERS_UNKNOWN = 0;
		public const int VERS_1 = 1;
		public const int VERS_12 = 12;
		public const int VERS_13 = 13;
		public const int VERS_CURRENT = VERS_13;

		public const string CHARSET_DOS = "1";
		public const string CHARSET_WINDOWS = "2";

		/// <summary>
		/// Field numbers pack a base and an offset as Base * BASE + Off, e.g. base 2, offset 5
		/// gives 20005.
		/// </summary>
		public const int BASE = 10000;

		public const string EscapeSequence_Delimiter = "&#59";
		public const string EscapeSequence_CRLF = "&#8629";

		public const char DelimiterChar_StructInfo = '-';

		public const char StructPattern_HG = 'H';
		public const char StructPattern_Pos = 'B';
		public const char StructPattern_G = 'G';
		public const char StructPattern_ES = 'E';
		public const char StructPattern_X = 'X';

		public const int StructElemPattern_Numeric = 1;
		public const int StructElemPattern_AlphaNumeric = 2;
		public const int StructElemPattern_Alpha = 3;
		public const int StructElemPattern_Alpha_CupS = 4;

		/// <summary>
		/// For n = 20005, b is 2 and 20005 % 20000 gives 5; for n below BASE, n comes back
		/// unchanged; negative n yields -1.
		/// </summary>
		public static int GetOff(int n)
		{
			int b, d;

			if (n >= 0)
			{
				b = n / BASE;
				if (b == 0)
				{
					return n;
				}
				else
				{
					d = n % (b * BASE);
					return d;
				}
			}
			return -1;
		}

		public static int GetKwdFidOff(KwdFid Fid)
		{
			return GetOff((int)Fid);
		}

		/// <summary>
		/// Integer division drops the offset, e.g. 20005 gives 2; negative input yields -1.
		/// </summary>
		public static int GetBase(int n)
		{
			if (n >= 0)
			{
				return n / BASE;
			}
			return -1;
		}

		public static int FormatBaseAndOff(int Base, int Off)
		{
			return Base * BASE + Off;
		}

		/// <summary>
		/// Two-way map between structure element kinds and the same letters as the StructPattern
		/// constants.
		/// </summary>
		public static MyDictionary_BiDirectional<StuElemType, char> m_Mapper_Scheme = new MyDictionary_BiDirectional<StuElemType, char>(new MyDictionary<StuElemType, char>
		{
			{ StuElemType.Elem_HG , 'H' },
			{ StuElemType.Elem_YNC_or_Pos , 'B' }, 
			{ StuElemType.Elem_G , 'G' }, 
			{ StuElemType.Elem_YNK_or_ES , 'E' }, 
			{ StuElemType.Elem_YNK_Index , 'X' }, 
		});

		/// <summary>
		/// Gives the localized title of a record kind; a kind with no case leaves id null when it
		/// is passed to MyCult.GetStr_Obj.
		/// </summary>
		public static string GetKwdRidText(KwdRid Rid)
		{
			object id = null;

			switch (Rid)
			{
				case KwdRid.Header:
					id = StrID.Header;
					break;

				case KwdRid.LockSys:
					id = StrID.LockSys_p;
					break;

				case KwdRid.Key:
					id = StrID.Key_p;
					break;

				case KwdRid.Cyl:
					id = StrID.Cyl_p;
					break;

				case KwdRid.Build:
					id = StrID.Build_p;
					break;

				case KwdRid.Pers:
					id = StrID.Pers_p;
					break;

				case KwdRid.KeySuiting:
					id = StrID.KeySuiting_p;
					break;

				case KwdRid.CylSuiting:
					id = StrID.CylSuiting_p;
					break;

				case KwdRid.Suiting:
					id = StrID.Suiting_p;
					break;

				case KwdRid.Order:
					id = StrID.Order_p;
					break;

				case KwdRid.JourKey:
					id = StrID.JourKey;
					break;

				case KwdRid.JourCyl:
					id = StrID.JourCyl;
					break;

				case KwdRid.JourOrd:
					id = StrID.JourOrd;
					break;

				case KwdRid.Journal:
					id = StrID.Jour;
					break;

				case KwdRid.MechFunc:
					id = StrID.Function_p;
					break;

				case KwdRid.Conn_Pers_Ord:
					id = StrID.Con_OrdPers;
					break;

				case KwdRid.Epos:
					id = StrID.Epos_p;
					break;

				case KwdRid.Ignored:
					id = StrID.Ignored;
					break;
			}

			return MyCult.GetStr_Obj(id);
		}

		/// <summary>
		/// Header, Suiting, Journal, MechFunc, Conn_Pers_Ord, Epos and Ignored have no case here
		/// and fall back to p_Undefined.
		/// </summary>
		public static MyTblMain_Module KwdRid2Tbl(KwdRid Rid)
		{
			switch (Rid)
			{
				case KwdRid.LockSys:
					return MyTblMain.p_LockSys;

				case KwdRid.Key:
					return MyTblMain.p_Key;

				case KwdRid.Cyl:
					return MyTblMain.p_Cyl;

				case KwdRid.Build:
					return MyTblMain.p_Build;

				case KwdRid.Pers:
					return MyTblMain.p_Pers;

				case KwdRid.KeySuiting:
					return MyTblMain.p_KeySuiting;

				case KwdRid.CylSuiting:
					return MyTblMain.p_CylSuiting;

				case KwdRid.Order:
					return MyTblMain.p_Order;

				case KwdRid.JourKey:
					return MyTblMain.p_JourKey;

				case KwdRid.JourCyl:
					return MyTblMain.p_JourCyl;

				case KwdRid.JourOrd:
					return MyTblMain.p_JourOrd;
			}
			return MyTblMain.p_Undefined;
		}

		/// <summary>
		/// Tables with no matching record kind raise an exception rather than returning a default.
		/// </summary>
		public static KwdRid Tbl2KwdRid(MyTblMain Tbl)
		{
			switch (Tbl.p_TblID)
			{
				case TblID_Main.LockSys:
					return KwdRid.LockSys;

				case TblID_Main.Cyl:
					return KwdRid.Cyl;

				case TblID_Main.Key:
					return KwdRid.Key;

				case TblID_Main.Build:
					return KwdRid.Build;

				case TblID_Main.Person:
					return KwdRid.Pers;

				case TblID_Main.KeySuiting:
					return KwdRid.KeySuiting;

				case TblID_Main.CylSuiting:
					return KwdRid.CylSuiting;

				case TblID_Main.Suiting:
					return KwdRid.Suiting;

				case TblID_Main.Order:
					return KwdRid.Order;

				case TblID_Main.JourCommon:
					return KwdRid.Journal;

				case TblID_Main.JourCyl:
					return KwdRid.JourCyl;

				case TblID_Main.JourKey:
					return KwdRid.JourKey;

				case TblID_Main.JourOrd:
					return KwdRid.JourOrd;

				case TblID_Main.Epos:
					return KwdRid.Epos;
			}

			throw new Exception();
		}

		/// <summary>
		/// Gives the position of each record kind in the file order, Header first; JourKey gets 12
		/// through VERS_12, and unlisted kinds also get 0 like Header.
		/// </summary>
		public static int KwdRid2Order(KwdRid Rid)
		{
			switch (Rid)
			{
				case KwdRid.Header:
					return 0;

				case KwdRid.LockSys:
					return 1;

				case KwdRid.Order:
					return 2;

				case KwdRid.Pers:
					return 3;

				case KwdRid.Build:
					return 4;

				case KwdRid.Suiting:
					return 5;

				case KwdRid.CylSuiting:
					return 6;

				case KwdRid.KeySuiting:
					return 7;

				case KwdRid.Epos:
					return 8;

				case KwdRid.Cyl:
					return 9;

				case KwdRid.Key:
					return 10;

				case KwdRid.Journal:
					return 11;

				case KwdRid.JourKey:
					return VERS_12;

				case KwdRid.JourCyl:
					return 13;

				case KwdRid.JourOrd:
					return 14;

				case KwdRid.MechFunc:
					return 15;

				case KwdRid.Conn_Pers_Ord:
					return 16;
			
				case KwdRid.Ignored:
					return 17;
			}

			return 0;
		}
	}

	/// <summary>
	/// Two-way map between KWD text tokens and values, built with a default string and value passed
	/// to the base.
	/// </summary>
	public class MyImpExp_KWD_Mapper : MyDictionary_BiDirectional<string, object>
	{
		public MyImpExp_KWD_Mapper(string Def_String, object Def_Value) : base(Def_String, Def_Value)
		{
		}

		public bool TryGet_String(object v, out string s)
		{
			return TryGetValueA(v, out s);
		}

		public bool TryGet_Value(string s, out object v)
		{
			return TryGetValueB(s, out v);
		}
	}
}
