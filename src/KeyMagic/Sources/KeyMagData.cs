/*
 * Declares value sets that are shared across the code: modes, IDs, error codes and bit flags, all
 * as enums with no behavior. They come in three kinds: lists that count up from 0, ID groups that
 * restart at explicit base numbers, and powers of two that combine with |. Several enums give one
 * value two names, and such names compare equal. An implicit member takes the value of the member
 * before it plus one, so inserting or reordering a member changes the number of every later member
 * in its group.
 */
namespace KeyMagic.Sources
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// Implicit values from 0 to 4, with Unknown as the zero default.
	/// </summary>
	public enum AcceptBtnMode
	{
		Unknown = 0x00000000,
		Next,
		Next_Error,
		Running_Enter,
		Running_Leave
	}
	/// <summary>
	/// Implicit values from 0 to 6; adding a member in the middle would renumber every member below
	/// it.
	/// </summary>
	public enum AddOrRemMode
	{
		Unknown = 0x00000000,
		TwoGrid_Add,
		TwoGrid_Rem,
		Add,
		Rem,
		AddKeyToPers,
		RemoveKeyFromPers,
	}
	public enum AddrFormatType
	{
		Unknown = 0x00000000,
		Addr_Header,
		Addr_Standard,
		Addr_Matrix,
		Singnature,
		Addr_Struct
	}
	/// <summary>
	/// Bit values, so several errors can be held at once: Type | Matrix is 0x04 | 0x40 = 0x44. OK
	/// is 0, so a result equals OK only when no bit is set. Without a Flags attribute, ToString on
	/// a combined value returns the number, here 68.
	/// </summary>
	public enum ArtErr
	{
		OK = 0x00000000,
		Unknown = 0x00000001,
		Sys = 0x00000002,
		Type = 0x00000004,
		VarOpt = 0x00000008,
		Opt_PleaseSelect = 0x00000010,
		Opt_Unknown = 0x00000020,
		Matrix = 0x00000040,
		Constraints = 0x00000080
	}
	/// <summary>
	/// Order is set to 100, apart from the display formats 1 to 4, so a new format added after
	/// Disp_Art_With_Options takes the value 5 and leaves Order unchanged.
	/// </summary>
	public enum ArtInfoStrFormat
	{
		Unknown = 0x00000000,
		Disp_Art_Only,
		Disp_Art_Color,
		Disp_Art_Length,
		Disp_Art_With_Options,

		Order = 100
	}
	/// <summary>
	/// Undefined is 0, which is the value of any field of this type that has not been assigned.
	/// </summary>
	public enum CaptureMode
	{
		Undefined = 0x00000000,
		DragCross_Set,
		DragCross_Rem,
		DragVerSplitterCol1,
		DragVerSplitter,
		DragHorSplitter
	}
	/// <summary>
	/// Bit values: Struct_Matrix | Struct_List is 3, and None (0) means neither is set.
	/// </summary>
	public enum CompareFlag
	{
		None = 0x00000000,
		Struct_Matrix = 0x00000001,
		Struct_List = 0x00000002
	}
	/// <summary>
	/// IDs are grouped under explicit bases (5, 20, 50, 100, 200 and so on up to 1400), and each
	/// group counts up by one from its base. Every group as listed ends below the next base; for
	/// example, the Stu_ group runs from 20 to 26 and the LockSysState_ group from 1400 to 1443. A
	/// group that grew past the next base would make two IDs share a value.
	/// </summary>
	public enum ContID
	{
		Undefined = 0,
		ContParent,

		WndUser_FormState_Dict = 5,
		WndUser_LoginName,
		WndUser_LruFile_List,
		WndUser_Culture,
		WndUser_Location,
		WndUser_Path_List,
		WndUser_ArtDispMode,

		Stu_ObjType = 20,
		Stu_Pos,
		Stu_HG,
		Stu_YNC_or_Pos,
		Stu_G,
		Stu_YNK_or_ES,
		Stu_YNK_Index,

		Sort_Active_ContStart = 50,
		Sort_Favorite_ContStart,
		Sort_Name,
		Sort_Mode,
		Sort_List_Fld,

		Cons_Active_ContStart = 100,
		Cons_Favorite_ContStart,
		Cons_Name,
		Cons_List_Fld,

		Addr_ContStart = 200,
		Addr_Guid,
		Addr_Name,
		/// <summary>
		/// The explicit 204 leaves 203 unused after Addr_Name (202). The members after it run from
		/// 205 to 219, so Addr_Abreviation is 219.
		/// </summary>
		Addr_Company = 204,
		Addr_FirstName,
		Addr_Name1,
		Addr_Name2,
		Addr_Address1,
		Addr_Address2,
		Addr_PostCode,
		Addr_Place,
		Addr_PhoneOffice,
		Addr_Fax,
		Addr_Email,
		Addr_Title,
		Addr_Salutation,
		Addr_WebAddress,
		Addr_Country,
		Addr_Abreviation,

		Docu_ContStart = 300,
		Docu_Guid,
		Docu_Type,
		Docu_Name,
		Docu_Desc,
		Docu_Printer,
		Docu_Copies,
		Docu_Landscape,
		Docu_Culture,
		Docu_Margins,
		Docu_Obj,
		Docu_Used,

		Docu_ObjImgType = 350,
		Docu_ObjImgPos,
		Docu_ObjImgRect,
		Docu_ObjImgAlignment,
		/// <summary>
		/// The explicit 355 leaves 354 unused after Docu_ObjImgAlignment, which is 353.
		/// </summary>
		Docu_ObjImgAddrObjGuid = 355,

		Docu_ObjTextType = 400,
		Docu_ObjTextPos,
		Docu_ObjTextRect,
		Docu_ObjText,

		Docu_ObjAddrType = 450,
		Docu_ObjAddrPos,
		Docu_ObjAddrRect,
		Docu_ObjAddr,
		Docu_ObjAddrAddressType,
		Docu_ObjAddrAddressGuid,

		Docu_ObjLineType = 500,
		Docu_ObjLinePos,
		Docu_ObjLineRect,
		Docu_ObjLine,

		Docu_ObjTblType = 550,
		Docu_ObjTblPos,
		Docu_ObjTblRect,
		Docu_ObjTbl_List,

		Docu_TblType = 600,
		Docu_TblActive,
		Docu_TblLinesPerRow,
		Docu_TblFont,
		Docu_TblFld,
		Docu_TblTitle,
		Docu_Tbl_List,
		Docu_TblArtForm,

		Docu_TblSubType = 650,
		Docu_TblSubActive,
		Docu_TblSubLinesPerRow,
		Docu_TblSubFont,
		Docu_TblSubFld,
		Docu_TblSubTitle,
		Docu_TblSubArtForm,

		Docu_ObjMxType = 700,
		Docu_ObjMxPos,
		Docu_ObjMxRect,
		Docu_ObjMxFont,
		Docu_ObjMxShowCyl,
		Docu_ObjMxShowKey,
		Docu_ObjMxShowE,
		Docu_ObjMxKeyInLine,
		Docu_ObjMxRotateZM,
		Docu_ObjMxHdrLeft,
		Docu_ObjMxKeyPacked,
		Docu_ObjMxCylPacked,

		Docu_ObjMxTblKeyFld = 800,
		Docu_ObjMxTblKeyLinesPerRow,
		Docu_ObjMxTblKeyRange,
		Docu_ObjMxTblKeyArtForm,

		Docu_ObjMxTblCylFld = 850,
		Docu_ObjMxTblCylLinesPerRow,
		Docu_ObjMxTblCylRange,
		Docu_ObjMxTblCylArtForm,

		Docu_ObjMxTblKeySuitingFld = 900,
		Docu_ObjMxTblKeySuitingLinesPerRow,
		Docu_ObjMxTblKeySuitingRange,

		Docu_ObjMxTblCylSuitingFld = 950,
		Docu_ObjMxTblCylSuitingLinesPerRow,
		Docu_ObjMxTblCylSuitingRange,

		User_State_List_Lru_Docu = 1000,
		User_State_Dict_FormState,
		User_State_List_Lru_ImpExpType,
		User_State_StatusChgPrint,
		User_State_ImpOpt,
		User_State_ExpOpt,

		FormState_ContStart = 1050,
		FormState_FormID,
		FormState_Rect,
		FormState_VerSplit1,
		FormState_VerSplit2,
		FormState_HorSplitA,
		FormState_HorSplitB,
		FormState_Ctrl_HorSplit1,
		FormState_State,

		User_Privilege_Rights = 1100,

		User_Template_JourID = 1150,
		User_Template_Dict_Module,
		User_Template_New,
		User_Template_Cpy,
		User_Template_Del,
		User_Template_Save,
		User_Template_Next,
		User_Template_Prev,
		User_Template_Print,

		/// <summary>
		/// This group runs from 1200 to 1217, ending at User_Module_List_KeyLink, and stays below
		/// the next base of 1251.
		/// </summary>
		User_Module_ContStart = 1200,
		User_Module_TblID,
		User_Module_CurrRecID,
		User_Module_CurrSuitingTypeA,
		User_Module_CurrSuitingTypeB,
		User_Module_FormState,
		User_Module_Sort_Active,
		User_Module_Cons_Active,
		User_Module_List_Sort_Favorite,
		User_Module_List_Cons_Favorite,
		User_Module_List_Main,
		User_Module_List_Grid,
		User_Module_List_Con,
		User_Module_List_MainCon1,
		User_Module_List_MainCon2,
		User_Module_List_MainCon3,
		User_Module_List_Matrix,
		User_Module_List_KeyLink,

		/// <summary>
		/// The group starts at 1251 rather than 1250, so 1250 is unused and the group runs from
		/// 1251 to 1254.
		/// </summary>
		AllUser_Template_Dict_TextFld = 1251,
		AllUser_Template_Dict_TextStat,
		AllUser_Template_Dict_Docu,
		AllUser_Template_Opt_GenZeroItems,

		Docu_ObjStuType = 1300,
		Docu_ObjStuPos,
		Docu_ObjStuRect,

		LockSysState_Key_ShowMatrix = 1400,
		LockSysState_Key_HorSplitt1,
		LockSysState_Key_VerSplitt1,
		LockSysState_Key_VerSplitt2,
		LockSysState_Cyl_ShowMatrix,
		LockSysState_Cyl_HorSplitt1,
		LockSysState_Cyl_VerSplitt1,
		LockSysState_Cyl_VerSplitt2,
		LockSysState_KeyOverview_HorSplitt1,
		LockSysState_KeyOverview_HorSplitt2,
		LockSysState_KeyOverview_VerSplitt1,
		LockSysState_KeyOverview_VerSplitt2,
		LockSysState_CylOverview_HorSplitt1,
		LockSysState_CylOverview_HorSplitt2,
		LockSysState_CylOverview_VerSplitt1,
		LockSysState_CylOverview_VerSplitt2,
		LockSysState_ShowSideA,
		LockSysState_DictOverviewHG,
		LockSysState_Key_RecentArticle,
		LockSysState_Cyl_RecentArticle,
		LockSysState_Key_RecentType,
		LockSysState_Cyl_RecentType,
		LockSysState_Matrix_HorOverviewSplit,
		LockSysState_Matrix_HorSplitA,
		LockSysState_Matrix_VerSplitA,
		LockSysState_Matrix_HorSplitB,
		LockSysState_Matrix_VerSplitB,
		LockSysState_Matrix_ShowKeys,
		LockSysState_Matrix_ShowCyls,
		LockSysState_Matrix_ShowHorNumbers,
		LockSysState_Matrix_ShowVerNumbers,
		LockSysState_Matrix_KeysInLine,
		LockSysState_Matrix_ShowE,
		LockSysState_Matrix_RotateZM,
		LockSysState_Matrix_Protected,
		LockSysState_OverviewHG_Col1,
		LockSysState_OverviewHG_VerSplit,
		LockSysState_SynchSuiting,
		LockSysState_DictFilterElem,
		LockSysState_MixedOverview_HorSplitt1,
		LockSysState_MixedOverview_HorSplitt2,
		LockSysState_MixedOverview_HorSplitt3,
		LockSysState_MixedOverview_VerSplitt1,
		LockSysState_MixedOverview_VerSplitt2
	}
	/// <summary>
	/// DateTime is set to 11 and Dict_TextFld to 20, which leaves 10 and 19 unused. The members in
	/// between keep counting, so Dict_Module is 18 and the last member, Dict_ImpOptState, is 38.
	/// </summary>
	public enum ContTypeClass
	{
		Unknown = 0,
		String,
		Int32,
		Int64,
		Float,
		Guid,
		Int_Enum,
		Bool,
		Rectangle,
		Margins,
		DateTime = 11,
		Container,
		Sort_Active,
		Cons_Active,
		Dict_CultString,
		Dict_DocuObj,
		Dict_FormState,
		Dict_Module,
		Dict_TextFld = 20,
		Dict_TextStat,
		Dict_Docu,
		List_DocuTbl,
		List_DocuTblSub,
		List_Fld,
		List_SortFld,
		List_GridCol_Main,
		List_MxSreenCol,
		List_Sort_Favorite,
		List_Cons_Favorite,
		List_Guid,
		List_LruFile,
		List_Path,
		Hash_Rights,
		List_ImpExpType,
		Dict_KeyLink_OverviewHG,
		Dict_KeyLink_FilterElem,
		Dict_ImpOptState
	}
	public enum ContextMenuMode
	{
		Unknown = 0x00000000,
		Init,
		Opening,
		Item_Init,
		Item_Click,
		Item_Enable
	}
	/// <summary>
	/// Unknown and UseProgCult take 0 and 1, below the culture block that runs from German at 21 to
	/// Italian_Switzerland at 27.
	/// </summary>
	public enum CultID
	{
		Unknown = 0,
		UseProgCult,

		German = 21,
		German_Switzerland,
		English_UnitedKingdom,
		Japanese,
		Dutch,
		French_Switzerland,
		Italian_Switzerland
	}
	/// <summary>
	/// A single bit, Program (1), with None as 0.
	/// </summary>
	public enum CultureFlag
	{
		None = 0x00000000,
		Program = 0x00000001
	}
	/// <summary>
	/// Members 1 to 9 follow Undefined implicitly, and TypeAMech to TypeZNAPreB are then set to 10
	/// to 15, so no value repeats. PleaseSelect is 100 even though it is declared before them.
	/// </summary>
	public enum CylType
	{
		Undefined = 0,
		Mech_A,
		Mech_A_EQUAL_B,
		Mech_A_NOT_EQUAL_B,
		Elec_A,
		Elec_A_EQUAL_B,
		Elec_A_NOT_EQUAL_B,
		MechElec_A,
		MechElec_A_EQUAL_B,
		MechElec_A_NOT_EQUAL_B,

		PleaseSelect = 100,
		TypeAMech = 10,
		TypeBMech = 11,
		TypeAPrepBoth = 12,
		TypeZNAMech = 13,
		TypeZNAPreA = 14,
		TypeZNAPreB = 15,
	}
	public enum DestFldType
	{
		None = 0x00000000,
		Unique,
		Assigne,
		Ignore,
	}
	/// <summary>
	/// Guid is 0, so it is the value of any DictType that has not been assigned.
	/// </summary>
	public enum DictType
	{
		Guid = 0x00000000,
		Unique1,
		Unique2
	}
	/// <summary>
	/// Grid1 is 0, and Grid2 and Grid3 follow as 1 and 2.
	/// </summary>
	public enum DispFilter
	{
		Grid1 = 0x00000000,
		Grid2,
		Grid3
	}
	public enum DocuClassType
	{
		Unknown = 0x00000000,
		Order,
		MatrixOrStruct,
		List,
		Letter
	}
	public enum DocuObjAddrType
	{
		Unknown = 0x00000000,
		Sett,
		Pers,
		Conn_Pers,
		Conn_Sett_Shipping,
		Conn_Sett_Billing,
		Conn_Sett_Recipient,
		Conn_Sett_Sender
	}
	/// <summary>
	/// Implicit values: RtfText is 1 and Struct, the last member, is 7.
	/// </summary>
	public enum DocuObjClass
	{
		Unknown = 0x00000000,
		RtfText,
		RtfTextAddr,
		Line,
		Image,
		Table,
		Matrix,
		Struct
	}
	public enum DocuObjLineType
	{
		Unknown = 0x00000000,
		Line,
		DottedLine,
		DashedLine,
		DoubleLine
	}
	public enum DocuObjMatrixRange
	{
		Unknown = 0x00000000,
		All,
		OnlyAffected
	}
	public enum DocuObjTblType
	{
		Unknown = 0x00000000,
		LockSys,
		Person,
		Order,
		Build,
		Cyl,
		CylSuiting,
		JourKey,
		JourCyl,
		JourOrd,
		Key,
		Key_AlreadyIssued,
		KeySuiting
	}
	/// <summary>
	/// Text_Title to Text_Other count from 9 to 24. Text_1 to Text_3 are then set to 25 to 27,
	/// filling the gap before Line at 30, so no value repeats. Image is 41, not 40.
	/// </summary>
	public enum DocuObjType
	{
		Unknown = 0,

		Text_Title = 9,
		Text_Header,
		Text_End1,
		Text_End2,
		Text_End3,
		Text_Page,
		Text_Date,
		Text_MatrixCol1,
		Text_MatrixCol2,
		Text_MatrixCol3,
		Text_MatrixCol4,
		Text_StructCol1,
		Text_StructCol2,
		Text_DateTitle,
		Text_SignatureTitle,
		Text_Other,

		Line = 30,
		Image = 41,
		Table = 50,
		Matrix = 60,
		Struct = 70,
		Address = 80,
		Text_1 = 25,
		Text_2 = 26,
		Text_3 = 27,
	}
	/// <summary>
	/// Each document family has its own block of a hundred: lists run from 100 to 110, letters from
	/// 200 to 206, Order_1 and Order_2 are 300 and 301, and Matrix and Struct are 400 and 401.
	/// Order and OrderCallback are set to 302 and 303, so they extend the 300 block even though
	/// they are declared after Struct.
	/// </summary>
	public enum DocuType
	{
		Unknown = 0,

		List_L = 100,
		List_K,
		List_C,
		List_B,
		List_P,
		List_KS,
		List_CS,
		List_O,
		List_JK,
		List_JC,
		List_JO,

		Letter_1 = 200,
		Letter_2,
		Letter_3,
		Letter_4,
		Letter_5,
		Letter_6,
		Letter_7,

		Order_1 = 300,
		Order_2,

		Matrix = 400,
		Struct,
		Order = 302,
		OrderCallback = 303,
	}
	/// <summary>
	/// The Old_ members take 1 to 10, and the newer media start at 20 and run to
	/// User_AllTechnologies at 36. None is another name for Undefined (0), and NA is -1, outside
	/// both blocks.
	/// </summary>
	public enum EposMediaType
	{
		Undefined = 0,
		Old_MasterA_Legic,
		Old_MasterB_Legic,
		Old_MasterT_Legic,
		Old_SecCard_C1_Legic,
		Old_SecCard_C2_Legic,
		Old_SecCard_C_Mifare,
		Old_MasterA_Mifare,
		Old_MasterB_Mifare,
		Old_MasterT_Mifare,
		Old_User,

		MasterA_LegicAdvant = 20,
		MasterA_LegicPrime,
		MasterA_MifareDesfire,
		MasterB_LegicAdvant,
		MasterB_LegicPrime,
		MasterB_MifareDesfire,
		MasterT_LegicAdvant,
		MasterT_MifareDesfire,
		SCC1_LegicAdvant,
		SCC1_LegicPrime,
		SCC2_LegicAdvant,
		SCC2_LegicPrime,
		SCC_MifareDesfire,
		SAM54_LegicPrime,
		SAM59_LegicPrime,
		SAM64_LegicPrime,
		User_AllTechnologies,
		None = Undefined,
		NA = -1,
	}
	public enum EposStatus
	{
		Unknown = 0x00000000,
		Active,
		NotActive,
		Deleted,
		Locked,
	}
	/// <summary>
	/// Values are implicit from None at 0, so each member's number is its position in the list;
	/// inserting a member renumbers every member below it.
	/// </summary>
	public enum Event
	{
		None = 0x00000000,
		Load_GridAll_SetFocus,
		Load_GridAll,
		New1_ByBtn,
		New1_ByDblClick,
		New2_ByBtn,
		Del2_ByBtn,
		Cpy,
		Del,
		Save,
		SaveOnly,
		Replace,
		Goto,
		Print,
		FindShowDlg,
		Export,
		Filter,
		KeyArticle,
		CylArticle,
		Status,
		Epos,
		Refresh_ToolStrip1,
		Refresh_ToolStripAll,
		SelChanged_Grid1,
		SelChanged_Grid2,
		SelChanged_Grid3,
		SideChanged,
		ComboBoxChanged,
		Assign2,
		Assign3,
		Assign4,
		Grid_ClipBoard_Copy,
		SelectAll,
		Selection_Copy,
		Selection_Paste,
		Selection_Toggle,
		Sett_Proj_User_Sort_FavoriteSubMenu,
		Sett_Proj_User_Sort_Active,
		Sett_Proj_User_Sort_Favorite,
		Sett_Proj_User_Grid,
		Sett_Proj_User_KeyLink,
		UserDefSort,
		Cyl,
		Key,
		Refresh1,
		RefreshList1,
	}
	/// <summary>
	/// OK is 0, which is the default of an unassigned result; Cancel is 1 and Cancel_Error is 2.
	/// </summary>
	public enum EventResult
	{
		OK = 0x00000000,
		Cancel,
		Cancel_Error
	}
	public enum Excel_SrcTitle
	{
		Unknown = 0x00000000,
		No,
		Yes
	}
	/// <summary>
	/// Err is int.MinValue, the sign bit alone, and each error ORs a small code into it. So
	/// Err_Excel_NotInstalled = -2147483648 | 1 = -2147483647, every error is negative, and Unknown
	/// stays 0.
	/// </summary>
	public enum ExpErrExcel
	{
		Unknown = 0x00000000,
		Err = int.MinValue,
		Err_Excel_NotInstalled = Err | 0x00000001
	}
	/// <summary>
	/// Bit values per side: SideA | SideB is 3, and None (0) flags neither side.
	/// </summary>
	public enum ExpErrFlag_KWD
	{
		None = 0x00000000,
		SideA = 0x00000001,
		SideB = 0x00000002
	}
	/// <summary>
	/// Errors follow the same sign-bit scheme: each Err_ member is Err ORed with a code and is
	/// therefore negative, while each Hint_ member is a small positive number, so testing value
	/// &lt; 0 separates errors from hints. Masking with 0x7FFFFFFF yields the code, and some codes
	/// appear in both kinds; for example, Err_KeyCyl_HasAny and Hint_KeyCyl_HasAny both give 1.
	/// </summary>
	public enum ExpErrKwd
	{
		Unknown = 0x00000000,
		Err = int.MinValue,
		Err_KeyCyl_HasAny = Err | 0x00000001,
		Err_HasLockSys = Err | 0x00000002,
		Err_Key_Epos = Err | 0x00000003,
		Err_KeyCyl_Quantity = Err | 0x00000004,
		Err_KeyCyl_Article = Err | 0x00000006,
		Err_LockSys_Multiple = Err | 0x00000007,
		Err_LockSys_Symelor = Err | 0x00000008,
		Err_LockSys_Symelor_Stu_YN = Err | 0x00000009,
		Err_LockSys_Mech = Err | 0x0000000A,
		Err_LockSys_SuitingUnique = Err | 0x0000000B,
		Err_Suiting_Unique = Err | 0x0000000C,
		Err_Suiting_Unique_NotValid = Err | 0x0000000D,
		Err_Suiting_HasAny = Err | 0x0000000E,
		Err_Cross_HasAny = Err | 0x0000000F,
		Err_Unique = Err | 0x00000010,
		Err_Order_Symelor_OrderType_New = Err | 0x00000011,
		Err_Order_Symelor_OrderType_Reorder = Err | 0x00000012,
		Err_Order_Symelor_OrderNumber = Err | 0x00000013,
		Err_Order_Symelor_Shipping = Err | 0x00000014,
		Err_Order_Symelor_License_HasRight = Err | 0x00000015,
		Err_Mech_ContainedInElec = Err | 0x00000020,
		Err_Elec_ContainedInMech = Err | 0x00000021,
		Err_UniqueDesc = Err | 0x00000037,

		Hint_KeyCyl_HasAny = 0x00000001,
		Hint_Suiting_HasAny = 0x00000003,
		Hint_Suiting_Unused = 0x00000004,
		Hint_Cross_HasAny = 0x00000005,
		Hint_Mech_ContainedInElec = 0x00000006,
		Hint_Elec_ContainedInMech = 0x00000007,
		/// <summary>
		/// The names from here on are aliases of Err_ members above and share their values; for
		/// example, Err_LockSys_Missing equals Err_HasLockSys.
		/// </summary>
		Err_LockSys_Missing = Err_HasLockSys,
		Err_Suiting_NotValid = Err_Suiting_Unique_NotValid,
		Err_Quantity_NotOne = Err_KeyCyl_Quantity,
		Err_Epos_NotActive = Err_Key_Epos,
		Err_Article_NotValid = Err_KeyCyl_Article,
		Err_Multiple_LockSys = Err_LockSys_Multiple,
		Err_StuYN_Dimension = Err_LockSys_Symelor_Stu_YN,
		Err_No_Symelor_LockSys = Err_LockSys_Symelor,
		Err_No_Mech_LockSys = Err_LockSys_Mech,
		Err_Suiting_NOK = Err_LockSys_SuitingUnique,
		Err_Suiting_Notdefined = Err_Suiting_Unique,
		Err_ID_Fld_NotUnique = Err_Unique,
		Err_LicWithoutOrderRight = Err_Order_Symelor_License_HasRight,
		Err_OrderType_NotNew = Err_Order_Symelor_OrderType_New,
		Err_OrderType_NotReorder = Err_Order_Symelor_OrderType_Reorder,
		Err_OrderNo_Missing = Err_Order_Symelor_OrderNumber,
		Err_ShippingAddr = Err_Order_Symelor_Shipping,
		Err_ContainedInElec = Err_Mech_ContainedInElec,
		Err_ContainedInMech = Err_Elec_ContainedInMech,
	}
	/// <summary>
	/// Implicit values from 0 to 7, with Unknown as the zero default.
	/// </summary>
	public enum Exp_BaseTest
	{
		Unknown = 0x00000000,
		Order_Symelor_OrderType_New,
		Order_Symelor_OrderType_Reorder,
		Order_Symelor_OrderNumber,
		Order_Symelor_Shipping,
		KeyCyl_HasAny,
		Suiting_HasAny,
		Order_Symelor_License_HasRight
	}
	/// <summary>
	/// These numbers differ from the codes in ExpErrKwd, so a cast between the two enums does not
	/// carry meaning; Err_KeyCyl_HasAny is 10 here but has code 1 there. Errors take values from 1
	/// to 25, with 2, 6 to 9, 18 and 20 to 23 unused; hints take 30 to 34; and
	/// ErrOrHint_Cross_HasAny is 41.
	/// </summary>
	public enum Exp_Test
	{
		Unknown = 0,
		Err_LockSys_Symelor,
		Err_LockSys_Multiple = 3,
		Err_LockSys_MultipleSymelorMechSuitingUnique,
		Err_LockSys_Symelor_Stu_YN,

		Err_KeyCyl_HasAny = 10,
		Err_KeyCyl_HasLockSys,
		Err_KeyCyl_Quantity,
		Err_KeyCyl_MechElec_Unique,
		Err_Key_Epos,
		Err_Unique,
		Err_Unique_Suiting,
		Err_Suiting_HasAny,
		Err_Cross_HasAny = 19,
		Err_Desc_Valid = 24,
		Err_KeyCyl_Article,

		Hint_KeyCyl_HasAny = 30,
		Hint_Suiting_HasAny,
		Hint_Suiting_Unused,
		Hint_Cross_HasAny,
		Hint_KeyCyl_MechElec_Unique,

		ErrOrHint_Cross_HasAny = 41
	}
	/// <summary>
	/// The underlying type is long because the T_ bits reach 0x20000000000, beyond the 32 bits of
	/// int. The flag word splits into fields: X_ and skip bits in the low byte, I_ bits under
	/// I_Mask (0xF00), ImpRst bits from 0x1000 to 0x4000, E_ bits under E_Mask (0x18000), ExpAddFix
	/// at 0x20000, and the 21 T_ bits, bits 21 to 41, under T_Mask. A field is read by ANDing the
	/// word with its mask, for example (flags &amp; I_Mask) == I_Std_Mech.
	/// </summary>
	public enum FldFlag : long
	{
		None = 0x0000000000000000,

		X_CutLen = 0x0000000000000001,
		X_PossibleID = 0x0000000000000002,
		X_BaseGuid = 0x0000000000000004,
		X_Never_Upd = 0x0000000000000008,
		/// <summary>
		/// Read_Skip is the same bit as I_Never (0x800), not a separate one, so setting I_Never
		/// also makes a Read_Skip test true. C# lets an enum member refer to a member declared
		/// later, which is why I_Never can be named here.
		/// </summary>
		Read_Skip = I_Never,
		Write_Skip = 0x0000000000000020,
		Sync_Md5_Skip = 0x0000000000000040,
		/// <summary>
		/// ImpAddFix shares the bit 0x8 with X_Never_Upd.
		/// </summary>
		ImpAddFix = X_Never_Upd,

		I_Std = 0x0000000000000100,
		I_Std_Mech = 0x0000000000000200,
		I_Std_Elec = 0x0000000000000400,
		I_Never = 0x0000000000000800,
		I_Mask = 0x0000000000000F00,

		ImpRstNul = 0x0000000000001000,
		ImpRstDef = 0x0000000000002000,
		ImpRstFalse = 0x0000000000004000,

		E_Std = 0x0000000000008000,
		E_Spec = 0x0000000000010000,
		E_Mask = 0x0000000000018000,

		ExpAddFix = 0x0000000000020000,

		T_Bool_Empty = 0x0000000000200000,
		T_RidAndNo = 0x0000000000400000,
		T_Map = 0x0000000000800000,
		T_Rid = 0x0000000001000000,
		T_Str = 0x0000000002000000,
		T_Float = 0x0000000004000000,
		T_Empty = 0x0000000008000000,
		T_Date = 0x0000000010000000,
		T_DateEmpty = 0x0000000020000000,
		T_Time = 0x0000000040000000,
		T_TimeEmpty = 0x0000000080000000,
		T_Guid = 0x0000000100000000,
		T_Int = 0x0000000200000000,
		T_Spec = 0x0000000400000000,
		T_HdrID = 0x0000000800000000,
		T_Article = 0x0000001000000000,
		T_Ref_Base1 = 0x0000002000000000,
		T_Ref_Base2 = 0x0000004000000000,
		T_Ref_FK = 0x0000008000000000,
		T_Ref_OrderItem = 0x0000010000000000,
		T_Str_Cont = 0x0000020000000000,
		T_Mask = 0x000003FFFFE00000,

		/// <summary>
		/// Most of these combinations equal I_Std | E_Std = 0x100 | 0x8000 = 0x8100, so Set1, Set2,
		/// SetMod2, SetModDef1, SetModBoth1 and SetModSpec10, 12 and 217 all compare equal. The
		/// others each change one part: SetMod1 adds X_PossibleID, SetModNul adds T_Str_Cont,
		/// SetModSpec9 and SetModSpec20 use I_Std_Mech or I_Std_Elec in place of I_Std, and SetAll
		/// and SetModDef2 use I_Never.
		/// </summary>
		Set1 = I_Std | E_Std,
		Set2 = I_Std | E_Std,
		SetAll = I_Never | E_Spec,
		SetMod1 = I_Std | E_Std | X_PossibleID,
		SetMod2 = I_Std | E_Std,
		SetModNul = I_Std | E_Std | T_Str_Cont,
		SetModDef1 = I_Std | E_Std,
		SetModDef2 = I_Never | E_Std,
		SetModBoth1 = I_Std | E_Std,
		SetModSpec9 = I_Std_Mech | E_Std,
		SetModSpec10 = I_Std | E_Std,
		SetModSpec12 = I_Std | E_Std,
		SetModSpec20 = I_Std_Elec | E_Std,
		SetModSpec217 = I_Std | E_Std
	}
	public enum FldValueListType
	{
		KeyStat_Chg = 0x00000000,
		KeyStat_Split,
		KeyStat_GiveOut,
		KeyStat_GiveBack,
		CylStat_Chg,
		CylStat_GiveOut,
		CylStat_GiveBack,
		OrdStat_Chg,
		SortType,
		SortDirection,
		SortMode_Fld,
		SortMode_FldAndInputOrder,
		Order_Type,
		Order_ShipmentType,
		KeySuiting_Type,
		CylSuiting_Type,
		SystemCode,
		LockSys_ObjCat
	}
	/// <summary>
	/// Unknown is 0 and None is 1, so F1 is 2 and each key's value is its number plus one; for
	/// example, F5 is 6.
	/// </summary>
	public enum FnctKey
	{
		Unknown = 0x00000000,
		None,
		F1,
		F2,
		F3,
		F4,
		F5,
		F6,
		F7,
		F8,
		F9
	}
	/// <summary>
	/// None is the last member at 4, not 0; the zero default is Unknown.
	/// </summary>
	public enum FormClass
	{
		Unknown = 0x00000000,
		WndUser,
		ProjUser,
		ProjUser_Module,
		None
	}
	/// <summary>
	/// Bit values that combine with |; for example, FormWorker | NoWaitCursor is 1 | 4 = 5.
	/// </summary>
	public enum FormFlag
	{
		None = 0x00000000,
		FormWorker = 0x00000001,
		FormWorker_NoCloseWhenBusy = 0x00000002,
		NoWaitCursor = 0x00000004,
		NoSetPanelBackGround = 0x00000008,
		Layout_Standard = 0x00000010
	}
	/// <summary>
	/// Forms fall into blocks: 100 to 114 starting at Main, 300 to 329 starting at ProjSett, 500
	/// for MainMask, and 600 to 602 starting at MessageBox. Sort is set to 302 and Reminder to 319,
	/// so 301 and 318 are unused.
	/// </summary>
	public enum FormID
	{
		Unknown = 0,

		Main = 100,
		Login,
		License,
		ProjNew,
		ProjOpen,
		SaveLocation,
		ProgSett_Addresses,
		ProgSett_Users,
		ProgSett_Templates,
		ProgSett_Privileges,
		Update,
		NewByProject,
		LicenseData,
		ProgSett_Logos,
		ProgSett_Options,

		ProjSett = 300,
		Sort = 302,
		UserDefSort,
		ChgState_Key,
		ChgState_Cyl,
		ChgState_Ord,
		KeyArticle,
		CylArticle,
		OrderAddress,
		SelectKeySuiting,
		SelectCylSuiting,
		SelectPerson,
		SelectLockSys,
		Select_Address,
		Print,
		Copy,
		Delete,
		Reminder = 319,
		PlaceHolder,
		Import,
		Export,
		ImpExp_ShowErr,
		LockSysNewOrChg,
		OrderUndo,
		Epos,
		Find,
		ReplaceNew,
		Filter,

		MainMask = 500,

		MessageBox = 600,
		WaitDlg,
		MessageBoxTiny
	}
	/// <summary>
	/// Bit values from 0x1 to 0x100; WindowState_Min_Allowed (0x100) is the highest bit even though
	/// it comes after Ctrl_HorSplit1 (0x80) only in bit order, not by any grouping.
	/// </summary>
	public enum FormStateFlag
	{
		None = 0x00000000,
		LocationAndSize = 0x00000001,
		VerSplit1 = 0x00000002,
		VerSplit2 = 0x00000004,
		HorSplitA = 0x00000008,
		HorSplitB = 0x00000010,
		WindowState = 0x00000020,
		WindowState_Max_Allowed = 0x00000040,
		Ctrl_HorSplit1 = 0x00000080,
		WindowState_Min_Allowed = 0x00000100,
	}
	public enum FormWndState
	{
		Unknown = 0x00000000,
		Normal,
		Minimized,
		Maximized
	}
	public enum GetStrFlag
	{
		None = 0x00000000,
		NoDbgInfo = 0x00000001,
		Plural = 0x00000002,
		AppendDots = 0x00000004,
		ShortForm = 0x00000008,
		/// <summary>
		/// PL is an alias of Plural (2), not a bit of its own, so setting either one sets both.
		/// </summary>
		PL = Plural,
		RemoveDctSeparator_ABC = 0x00000010,
		ShowAsDefaultItem = 0x00000020,
	}
	/// <summary>
	/// TenthOfMilliMeter is 0, so it is the unit of any GraphUnit value that has not been assigned.
	/// </summary>
	public enum GraphUnit
	{
		TenthOfMilliMeter = 0x00000000,
		Pixel
	}
	/// <summary>
	/// Each member is one bit, from 0x1 to 0x4000000 (bits 0 to 26), so any set of them fits in one
	/// int; for example, Key_YN | Cyl_ES_ESn is 1 | 4 = 5.
	/// </summary>
	public enum Grid3ListFlag
	{
		None = 0x00000000,
		Key_YN = 0x00000001,
		Key_YN_HG = 0x00000002,
		Cyl_ES_ESn = 0x00000004,
		Cyl_ES_ESr = 0x00000008,
		Cyl_ES_ESa = 0x00000010,
		Cyl_ES_Gn_ESn = 0x00000020,
		Cyl_ES_Gn_ESr = 0x00000040,
		Cyl_ES_Gx_ESa = 0x00000080,
		Cyl_ES_Gx_ESr = 0x00000100,
		Cyl_ES_Gr_ESa = 0x00000200,
		Cyl_ES_Gr_ESr = 0x00000400,
		Cyl_ES_Ga_ESa = 0x00000800,
		Cyl_ES_HGa_ESn = 0x00001000,
		Cyl_ES_HGa_ESa = 0x00002000,
		Cyl_ES_HGx_ESa = 0x00004000,
		Cyl_ES_HGx_ESr = 0x00008000,
		Cyl_ES_HGx_ESn = 0x00010000,
		Cyl_ES_HGn_ESn = 0x00020000,
		Cyl_ES_HGn_Gn_ESn = 0x00040000,
		Cyl_ES_HGx_Gn_ESn = 0x00080000,
		Cyl_ES_HGx_Gx_ESa = 0x00100000,
		Cyl_ES_HGx_Gx_ESr = 0x00200000,
		Cyl_ES_HGx_Ga_ESa = 0x00400000,
		Cyl_ES_HGx_Gr_ESa = 0x00800000,
		Cyl_ES_HGx_Gr_ESr = 0x01000000,
		Cyl_ES_HGa_Gn_ESa = 0x02000000,
		Cyl_ES_HGx_Gn_ESr = 0x04000000
	}
	/// <summary>
	/// Empty is 0, the default, and the list kinds follow as 1 to 4.
	/// </summary>
	public enum Grid3ListType
	{
		Empty = 0x00000000,
		Key_YN,
		Cyl_ES_GHS,
		Cyl_ES_HG,
		Cyl_ES_G
	}
	public enum GridColID_ExpErr_KWD
	{
		None = 0x00000000,
		Cnt_Error,
		Cnt_Hint,
		Fld,
		Fld_Error,
		Fld_Hint,
	}
	/// <summary>
	/// Desc is 0 and Value is 1; GridColID_ExpSel below uses the same two numbers.
	/// </summary>
	public enum GridColID_ExpOpt
	{
		Desc = 0x00000000,
		Value
	}
	public enum GridColID_ExpSel
	{
		Desc = 0x00000000,
		Value
	}
}
