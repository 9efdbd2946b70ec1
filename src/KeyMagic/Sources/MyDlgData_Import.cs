/*
 * Holds the state of an import dialog: it picks the import kind from the file extension, creates
 * the matching importer on Load, and exposes options from two optional check boxes. The importer
 * lives in a static slot shared through MyDlgData_ImpExp, so only one importer exists at a time,
 * and Dispose releases and clears it.
 */
using System.IO;
using System.Windows.Forms;
using CommonClasses;

namespace KeyMagic.Sources
{
	public class MyDlgData_Import : MyDlgData_ImpExp
	{
		public MyDlgData_Import(string FileName)
		{
			p_FileName = FileName;
			p_State = ImpExpState.Load_ReadyToStart;
			m_Cnt_Current = 0;
			m_Cnt_Total = 0;
			CheckboxShowOpt = null;
			CheckboxShowHint = null;

			// The extension is lower-cased before it is compared with MyPath's extension strings;
			// a null file name gives an empty extension and therefore Unknown.
			string Ext = Path.GetExtension(FileName ?? string.Empty).ToLower();
			if (Ext == MyPath.DotExtKwd)
				m_FileType = MyMainAction.FileType.KWD;
			else if (Ext == MyPath.DotExtExcel)
				m_FileType = MyMainAction.FileType.Excel;
			else
				m_FileType = MyMainAction.FileType.Unknown;
		}

		/// <summary>
		/// Reads and writes the static m_ImpExp of the base class, so setting it from one instance
		/// replaces the importer seen by every instance.
		/// </summary>
		public static IMyImp p_Import
		{
			get
			{
				return MyDlgData_ImpExp.m_ImpExp as IMyImp;
			}

			set
			{
				MyDlgData_ImpExp.m_ImpExp = value;
			}
		}

		public MyMainAction.FileType m_FileType;
		public int m_Cnt_Current;
		public int m_Cnt_Total;
		public CheckBox CheckboxShowOpt;
		public CheckBox CheckboxShowHint;

		public string p_FileNameOnly
		{
			get
			{
				return Path.GetFileName(p_FileName);
			}
		}

		/// <summary>
		/// True only when the check box exists, is visible and is checked; a missing or hidden box
		/// means the options are not shown.
		/// </summary>
		public bool ShowOpt
		{
			get
			{
				return CheckboxShowOpt != null && CheckboxShowOpt.Visible && CheckboxShowOpt.Checked;
			}
		}

		/// <summary>
		/// Unlike ShowOpt, a missing check box counts as true, so hints are shown by default.
		/// </summary>
		public bool ShowHint
		{
			get
			{
				return CheckboxShowHint == null || CheckboxShowHint.Checked;
			}
		}

		public void ShowOpt_Hide()
		{
			if (CheckboxShowOpt != null)
			{
				CheckboxShowOpt.Visible = false;
				CheckboxShowOpt.Update();
			}
		}

		public void ShowHint_Hide()
		{
			if (CheckboxShowHint != null)
			{
				CheckboxShowHint.Visible = false;
				CheckboxShowHint.Update();
			}
		}

		/// <summary>
		/// Replaces the shared importer according to the file type; for Unknown it clears the slot
		/// and returns false so the caller can stop.
		/// </summary>
		public bool Load()
		{
			switch (m_FileType)
			{
				case MyMainAction.FileType.KWD:
					p_Import = new MyKwdImp(this);
					return true;
				case MyMainAction.FileType.Excel:
					p_Import = new MyImport_Excel(this);
					return true;
			}

			p_Import = null;
			return false;
		}

		/// <summary>
		/// Disposes and clears the shared importer before base.Dispose, so a later dialog does not
		/// find a disposed importer in the static slot.
		/// </summary>
		public override void Dispose()
		{
			if (p_Import != null)
			{
				p_Import.Dispose();
				p_Import = null;
			}

			base.Dispose();
		}
	}
}
