/*
 * Holds the setup for one field on an input mask: the control type, flags, the fields it
 * references, shows and writes, and an optional image, label buttons, combo-box items, panel info
 * and created control. Every constructor chains to the first one. The shorter forms use one field
 * for all three roles and leave the other members at their defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
	public class MyMaskFldInfo
	{
		public MaskCtrlType m_CtrlType;
		public MaskFlag m_Flag;
		public MyFldMain m_Fld_Reference, m_Fld_Disp, m_Fld_Write;
		public Image m_Img;
		public Tuple<MaskTag, Image, StrID>[] m_LabelBtnInfo;
		public MyList<MyComboBoxItem> m_List_ComboBox;
		public MyMaskPanelInfo m_PanelInfo;
		public Control m_Ctrl;

		public MyMaskFldInfo(MaskCtrlType CtrlType, MaskFlag Flag, MyFldMain Fld_Reference, MyFldMain Fld_Disp, MyFldMain Fld_Write, Image Img)
		{
			m_CtrlType = CtrlType;
			m_Flag = Flag;
			m_Fld_Reference = Fld_Reference;
			m_Fld_Disp = Fld_Disp;
			m_Fld_Write = Fld_Write;
			m_Img = Img;
			// An empty array rather than null, so label buttons from the other constructors can be
			// iterated without a check.
			m_LabelBtnInfo = new Tuple<MaskTag, Image, StrID>[0];
			m_List_ComboBox = null;
			m_PanelInfo = null;
			m_Ctrl = null;
		}
		public MyMaskFldInfo(MaskCtrlType CtrlType, MaskFlag Flag, MyFldMain Fld)
			: this(CtrlType, Flag, Fld, Fld, Fld, null) { }
		public MyMaskFldInfo(MaskCtrlType CtrlType, MaskFlag Flag, MyFldMain Fld, Image Img)
			: this(CtrlType, Flag, Fld, Fld, Fld, Img) { }
		/// <summary>
		/// The shown and written fields are looked up by ID, while the referenced field is passed
		/// directly.
		/// </summary>
		public MyMaskFldInfo(MaskCtrlType CtrlType, MaskFlag Flag, MyFldMain Fld, FldID_Main FldID_Disp, FldID_Main FldID_Write)
			: this(CtrlType, Flag, Fld, MyFldMain.Get(FldID_Disp), MyFldMain.Get(FldID_Write), null) { }
		public MyMaskFldInfo(MaskCtrlType CtrlType, MaskFlag Flag, MyFldMain Fld, MyList<MyComboBoxItem> List_ComboBox)
			: this(CtrlType, Flag, Fld, Fld, Fld, null)
		{
			m_List_ComboBox = List_ComboBox;
		}
		public MyMaskFldInfo(MaskCtrlType CtrlType, MaskFlag Flag, MyFldMain Fld, params Tuple<MaskTag, Image, StrID>[] LabelBtnInfo)
			: this(CtrlType, Flag, Fld, Fld, Fld, null)
		{
			m_LabelBtnInfo = LabelBtnInfo;
		}

		/// <summary>
		/// IsFlagSet needs every bit of Mask, IsAnyFlagSet needs just one. With Mask = A | B and
		/// only A set, the first gives false and the second true. A zero Mask gives true and false.
		/// </summary>
		public bool IsFlagSet(MaskFlag Mask) { return (m_Flag & Mask) == Mask; }
		public bool IsAnyFlagSet(MaskFlag Mask) { return (m_Flag & Mask) != 0; }

		/// <summary>
		/// Every control type except Label counts as input.
		/// </summary>
		public bool p_IsInput { get { return m_CtrlType != MaskCtrlType.Label; } }

		public override string ToString() { return string.Format("{0} {1} {2}", m_CtrlType, m_Fld_Disp, m_Flag); }
	}
}
