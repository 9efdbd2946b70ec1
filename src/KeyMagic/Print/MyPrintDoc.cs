/*
 * Abstract print document that turns a stored document layout (p_Docu) into printed pages or
 * preview images. Ensure_Initialization wraps the layout objects into MyPrintObj lists keyed by
 * position and pushes orientation, margins, copies and printer from the layout into the printer
 * settings. Subclasses supply page rules and item borders. During printing, OnBeginPrint prepares
 * the data list. The first OnPrintPage call counts pages in a calculate-only pass, and each call
 * then emits one physical page and sets HasMorePages. Preview rendering swaps in a
 * PreviewPrintController and collects page images into a concurrent dictionary.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Printing;
using KeyMagic.Threading;

namespace KeyMagic.Print
{
	/// <summary>
	/// Layout positions are stored in layout units (0..LAYOUT_WIDTH across the print area), while
	/// drawing and p_Borders use tenths of a millimetre.
	/// </summary>
	public abstract class MyPrintDoc : PrintDocument
	{
		public PrintMode p_Mode { get; set; }
		public MyDocDataPool p_DocDataPool { get; set; }
		/// <summary>
		/// Reset by the constructor and by CloneLayout on the destination documents. While false,
		/// Save_PrintDocObj does nothing and Ensure_Initialization rebuilds everything.
		/// </summary>
		public bool m_Initialized;
		public PrintDataMode p_DataMode { get; set; }

		public MyCont_Docu p_Docu { get; set; }
		public System.Drawing.Printing.PrintRange p_Range { get; set; }
		public string p_SystemDefaultPrinter { get; set; }

		/// <summary>
		/// Page numbers here are 1-based and count across all data records together, as returned by
		/// TotalPagePrinting. They are consulted only when p_Range is SomePages.
		/// </summary>
		public HashSet<int> p_PagesToPrint { get; set; }
		/// <summary>
		/// Set by _InitPrint to the largest entry of p_PagesToPrint in SomePages mode, else 0.
		/// OnPrintPage stops the job once this page has been passed.
		/// </summary>
		public int p_HighestSelectedPage { get; set; }
		public int p_TotalSelectedPages { get; set; }

		public const int SPACING = 20;
		/// <summary>
		/// A layout coordinate of 50000 always means the full print width, so layout positions stay
		/// independent of paper size.
		/// </summary>
		public const int LAYOUT_WIDTH = 50000;
		/// <summary>
		/// A freshly created PrintDocument reports the system default printer here. It is captured
		/// before SetPrinterName can change it and is the fallback whenever the layout names no
		/// installed printer.
		/// </summary>
		public MyPrintDoc(MyCont_Docu Docu, PrintMode Mode)
		{
			p_SystemDefaultPrinter = PrinterSettings.PrinterName;
			p_Docu = Docu;
			p_Mode = Mode;
			m_Initialized = false;
		}

		public int p_TransformX { get; set; }
		public int p_TransformY { get; set; }

		/// <summary>
		/// GetMiddleRect picks one of these by DocData.p_IsFirstPage, and PrintPageHelper checks
		/// whether the end text still fits inside it.
		/// </summary>
		public RectangleF p_MiddleBordersFirst { get; set; }
		public RectangleF p_MiddleBordersOther { get; set; }
		public float p_NextTop { get; set; }

		/// <summary>
		/// Working copy of the layout objects. Edits made through it reach p_Docu only when
		/// Save_PrintDocObj is called.
		/// </summary>
		public MyDictionary<DocuObjPos, MyList<MyPrintObj>> p_PrintDocObj { get; set; }
		public MyTempCulture p_TempCult { get; set; }

		private int m_HardMarginX;
		private int m_HardMarginY;
		private Rectangle m_Borders;
		/// <summary>
		/// While true, the next read of p_Borders re-reads paper size and hard margins.
		/// SetOrientation sets it because turning the page swaps the paper bounds.
		/// </summary>
		public bool m_CalculatePaperMeasurement = true;
		private Size m_PaperSize = Size.Empty;
		/// <summary>
		/// Printable rectangle in tenths of a millimetre. Paper bounds and hard margins arrive in
		/// hundredths of an inch and are converted. In preview the origin is the paper edge, so
		/// each margin is at least the hard margin. When printing, the origin sits at the hard
		/// margin, so margins shrink by it. Example: paper 2100 wide, hard margin 50, margins 200:
		/// preview left 200, width 1700; print left 150, width 2100-150-150-100 = 1700, the same
		/// width.
		/// </summary>
		public Rectangle p_Borders
		{
			get
			{
				if (m_CalculatePaperMeasurement)
				{
					Rectangle bounds = DefaultPageSettings.Bounds;
					m_PaperSize = new Size(MyTools.HundrethsInch2TenthMilliMeter(bounds.Width), MyTools.HundrethsInch2TenthMilliMeter(bounds.Height));
					m_HardMarginX = MyTools.HundrethsInch2TenthMilliMeter(PrinterSettings.DefaultPageSettings.HardMarginX.RoundToInt());
					m_HardMarginY = MyTools.HundrethsInch2TenthMilliMeter(PrinterSettings.DefaultPageSettings.HardMarginY.RoundToInt());
					m_CalculatePaperMeasurement = false;
				}

				// p_Docu.p_Margins is scaled by 10 to match the tenth-millimetre paper values. The
				// Margins constructor takes left, right, top, bottom in that order.
				Margins margins = new Margins(p_Docu.p_Margins.Left * 10, p_Docu.p_Margins.Right * 10, p_Docu.p_Margins.Top * 10, p_Docu.p_Margins.Bottom * 10);

				if (PrintController.IsPreview)
				{
					int marginLeft = Math.Max(m_HardMarginX, margins.Left);
					int marginTop = Math.Max(m_HardMarginY, margins.Top);
					int marginRight = Math.Max(m_HardMarginX, margins.Right);
					int marginBottom = Math.Max(m_HardMarginY, margins.Bottom);
					m_Borders = new Rectangle(marginLeft, marginTop, m_PaperSize.Width - marginLeft - marginRight, m_PaperSize.Height - marginTop - marginBottom);
				}
				else
				{
					int marginLeft = Math.Max(0, margins.Left - m_HardMarginX);
					int marginTop = Math.Max(0, margins.Top - m_HardMarginY);
					int marginRight = Math.Max(0, margins.Right - m_HardMarginX);
					int marginBottom = Math.Max(0, margins.Bottom - m_HardMarginY);
					m_Borders = new Rectangle(marginLeft, marginTop, m_PaperSize.Width - marginLeft - marginRight - (2 * m_HardMarginX), m_PaperSize.Height - marginTop - marginBottom - (2 * m_HardMarginY));
				}
				return m_Borders;
			}
		}

		public abstract DocuObjPos LayID2Position(LayoutID LayID);
		public abstract bool PrintObjOnThisPage(DocuObjPos Pos, bool IsFirstPage);
		public abstract void CalcItemBorders(MyGraphics g, MyDocData DocData);
		public virtual MyDictionary<DocuObjTblType, MyPrintTblInfo> InitPrintTblInfo(MyCont_DocuObjTbl DocuObjTbl)
		{
			return null;
		}
		public virtual void InitDataForSetting()
		{
		}
		public virtual void Print_PreHook(out bool Cancelled)
		{
			Cancelled = false;
		}
		/// <summary>
		/// True only while the table is active and its record list exists, is non-empty and has a
		/// current position before the end, i.e. records remain to be printed.
		/// </summary>
		public virtual bool CanPrintMainDocuTbl(MyCont_Tbl DocuTbl, MyDocData DocData)
		{
			MyTblRecList TblRecList = DocData.GetTblRecList(DocuTbl.p_Type);
			return DocuTbl.p_Active && TblRecList != null && TblRecList.p_List.Count > 0 && TblRecList.p_CurrPos < TblRecList.p_List.Count;
		}

		public RectangleF GetMiddleRect(MyDocData DocData)
		{
			if (DocData.p_IsFirstPage)
				return p_MiddleBordersFirst;
			return p_MiddleBordersOther;
		}
		public virtual RectangleF GetEndTextRect()
		{
			return RectangleF.Empty;
		}

        /// <summary>
        /// Runs only through Ensure_Initialization. Culture comes from the program when the layout
        /// says UseProgCult, otherwise from the layout itself.
        /// </summary>
        void _Init()
		{
			
			p_TempCult = new MyTempCulture(p_Docu.p_CultID == CultID.UseProgCult ? MyCultureInfos.Current : p_Docu.p_Cult);

			p_PrintDocObj = new MyDictionary<DocuObjPos, MyList<MyPrintObj>>();
			// Every position gets a list, even an empty one, so later lookups by key such as
			// p_PrintDocObj[DocuObjPos.EndText] find an entry.
			foreach (DocuObjPos DocuObjPos in MyTools.GetEnumValues<DocuObjPos>(DocuObjPos.Unknown))
				p_PrintDocObj.Add(DocuObjPos, new MyList<MyPrintObj>());

			foreach (KeyValuePair<DocuObjPos, MyList<IMyDocuObj>> p in p_Docu.p_Dict_Obj)
				foreach (IMyDocuObj Obj in p.Value)
					p_PrintDocObj[p.Key].Add(new MyPrintObj(this, Obj));

			// Each initialization starts from all pages. A page selection has to be set again
			// afterwards.
			SetRange(System.Drawing.Printing.PrintRange.AllPages);
			SetOrientation(p_Docu.p_Landscape);
			SetMargins(p_Docu.p_Margins);
			SetCopies(p_Docu.p_Copies);
			// The printer is set last, because a printer change reapplies copies, orientation,
			// margins and range on the new printer.
			SetPrinterName(p_Docu.p_Printer);

			p_PagesToPrint = new HashSet<int>();
			// StandardPrintController prints without the status dialog that PrintDocument
			// otherwise shows. Progress goes through the worker instead.
			PrintController = new StandardPrintController();
        }
		/// <summary>
		/// Copies this document's layout onto every other document in listDest of the same class,
		/// and for MatrixOrStruct only onto those of the same type. Save_PrintDocObj runs first so
		/// pending edits are included. Any exception is caught and shown, so destinations handled
		/// before the failure keep their changes.
		/// </summary>
		public void CloneLayout(MyList<MyPrintDoc> listDest)
		{
			try
			{
				if (listDest == null)
					throw new Exception("listDest is null");
				Save_PrintDocObj();
				foreach (MyPrintDoc PrintDocDest in listDest.Where(x => x != this && x.p_Docu.p_Class == p_Docu.p_Class))
				{
					// Stays null for classes other than MatrixOrStruct, which means any document
					// of the same class qualifies.
					bool? Matching = null;
					if (p_Docu.p_Class == DocuClassType.MatrixOrStruct)
						Matching = p_Docu.p_Type == PrintDocDest.p_Docu.p_Type;
					if (Matching == null || Matching == true)
					{
						foreach (KeyValuePair<DocuObjPos, MyList<IMyDocuObj>> p in p_Docu.p_Dict_Obj)
						{
							switch (p.Key)
							{
								case DocuObjPos.Matrix:
								case DocuObjPos.EndText:
								case DocuObjPos.Header_Matrix:
								case DocuObjPos.Header_First:
								case DocuObjPos.Header_Other:
								case DocuObjPos.Footer_First:
								case DocuObjPos.Footer_Other:
								case DocuObjPos.Struct:
									{
										MyList<IMyDocuObj> newList = new MyList<IMyDocuObj>();
										foreach (IMyDocuObj Obj in p.Value)
										{
											// Objects are cloned, not shared, so later edits on
											// one document do not alter the other.
											IMyDocuObj NewObj = Obj.CloneIt();
											newList.Add(NewObj);
											switch (NewObj.p_Type)
											{
												case DocuObjType.Text_1:
												case DocuObjType.Text_2:
												case DocuObjType.Text_3:
													{
														if (NewObj is MyCont_DocuObjText ObjTextDestNew)
														{
															// A text object keeps the destination's own text
															// dictionary when the destination has exactly one
															// object of that type at that position. Otherwise
															// the cloned source text stays.
															MyList<IMyDocuObj> listObjText_Src = PrintDocDest.p_Docu.p_Dict_Obj[ObjTextDestNew.p_Pos].FindAll(x => x.p_Type == ObjTextDestNew.p_Type);
															if (listObjText_Src != null && listObjText_Src.Count == 1)
															{
																if (listObjText_Src[0] is MyCont_DocuObjText ObjText_Src)
																	ObjTextDestNew.p_Dict_Text = ObjText_Src.p_Dict_Text;
															}
														}
														break;
													}
											}
										}
										PrintDocDest.p_Docu.p_Dict_Obj[p.Key] = newList;
									}
									break;
								case DocuObjPos.Table:
									{
										MyList<IMyDocuObj> listHere = p_Docu.p_Dict_Obj[DocuObjPos.Table];
										MyList<IMyDocuObj> listThere = PrintDocDest.p_Docu.p_Dict_Obj[DocuObjPos.Table];
										// Tables are merged only when both sides have one, and
										// each side must then have exactly one table container.
										if (listHere.Count > 0 && listThere.Count > 0)
										{
											if (listHere.Count != 1 || listThere.Count != 1)
												throw new Exception("count of tbl not 1");
											MyCont_DocuObjTbl NewTbl = (MyCont_DocuObjTbl)listHere[0].CloneIt();
											MyCont_DocuObjTbl OldTbl = (MyCont_DocuObjTbl)listThere[0];
											// Each destination table is replaced by the source
											// table of the same p_Type. Destination tables with no
											// match stay, and source tables with no match are not
											// added.
											for (int j = 0; j < OldTbl.p_List_Tbl.Count; j++)
											{
												MyCont_Tbl TblOld = OldTbl.p_List_Tbl[j];
												for (int i = 0; i < NewTbl.p_List_Tbl.Count; i++)
												{
													MyCont_Tbl TblNew = NewTbl.p_List_Tbl[i];
													if (TblOld.p_Type == TblNew.p_Type)
														OldTbl.p_List_Tbl[j] = TblNew;
												}
											}
										}
									}
									break;
								default:
									// An unlisted position is tolerated only while it holds no
									// objects.
									if (p.Value.Count > 0)
										throw new Exception("DocuObjPos not implemented");
									break;
							}
						}
						PrintDocDest.p_Docu.p_Margins = p_Docu.p_Margins;
						PrintDocDest.p_Docu.p_Used = p_Docu.p_Used;
						PrintDocDest.p_Docu.p_Printer = p_Docu.p_Printer;
						PrintDocDest.p_Docu.p_CultID = p_Docu.p_CultID;
						PrintDocDest.p_Docu.p_Copies = p_Docu.p_Copies;
						PrintDocDest.p_Docu.p_Landscape = p_Docu.p_Landscape;
						// Clearing the flag forces the destination to rebuild its p_PrintDocObj
						// and printer settings from the updated p_Docu.
						PrintDocDest.m_Initialized = false;
						PrintDocDest.Ensure_Initialization();
					}
				}
			}
			catch (Exception e)
			{
				MyEnvironment.ShowDebugMsgBox(e.Message);
			}
		}

		/// <summary>
		/// Safe to call repeatedly: after the first run it returns at once. Settings modes also get
		/// InitDataForSetting after the base setup.
		/// </summary>
		public void Ensure_Initialization()
		{
			if (m_Initialized)
				return;
			_Init();
			switch (p_Mode)
			{
				case PrintMode.Project_Settings:
				case PrintMode.Program_Settings:
					{
						InitDataForSetting();
					}
					break;
				default:
					break;
			}
			m_Initialized = true;
		}

		/// <summary>
		/// Accepts entries separated by ';', each a page or an ascending range "a-b". Pages start
		/// at 1, and duplicates are merged. Example: "1;3-5;4" gives {1,3,4,5}. Any bad entry, such
		/// as "0", "5-3", "1-2-3", an empty entry from "1;;2" or a trailing ';', clears the set and
		/// returns false. Pages is never null on return.
		/// </summary>
		public static bool ParsePagesString(string PagesText, out MyHashSet<int> Pages)
		{
			Pages = new MyHashSet<int>();
			if (string.IsNullOrEmpty(PagesText))
			{
				Pages.Clear();
				return false;
			}
			PagesText.Trim();
			foreach (string str in PagesText.Split(';'))
			{
				string[] tok = str.Split('-');
				switch (tok.Length)
				{
					case 1:
						{
							// int.TryParse with default style allows surrounding whitespace, so "
							// 3 " is accepted. A leading minus splits into an empty token and
							// fails.
							if (int.TryParse(tok[0], out int i) && i > 0)
							{
								if (Pages.Contains(i) == false)
									Pages.Add(i);
							}
							else
							{
								Pages.Clear();
								return false;
							}
						}
						break;
					case 2:
						{
							if (int.TryParse(tok[0], out int i) && int.TryParse(tok[1], out int j) && i > 0 && i <= j)
							{
								for (int k = i; k <= j; k++)
								{
									if (Pages.Contains(k) == false)
										Pages.Add(k);
								}
							}
							else
							{
								Pages.Clear();
								return false;
							}
						}
						break;
					default:
						{
							Pages.Clear();
							return false;
						}
				}
			}
			return Pages.Count > 0;
		}
        /// <summary>
        /// Validation only: the parsed set is discarded.
        /// </summary>
        public static bool ParsePagesString(string PagesText)
		{
			return ParsePagesString(PagesText, out _);
		}

		/// <summary>
		/// Matrix documents use the matrix object's rectangle. Otherwise the height is at least the
		/// width, so landscape 2500x1700 yields 2500x2500 while portrait 1700x2500 stays unchanged.
		/// </summary>
		public Size PrintArea_InTenthMilliMeters()
		{
			if (p_Docu.p_Type == DocuType.Matrix)
				return new Size(p_Docu.p_DocuObj_Matrix.p_Rect.Width, p_Docu.p_DocuObj_Matrix.p_Rect.Height);
			return new Size(p_Borders.Width, Math.Max(p_Borders.Width, p_Borders.Height));
		}

		/// <summary>
		/// Float arithmetic avoids int overflow of 50000*value. Example: print area drawn 500 px
		/// wide, value 100 px gives 50000*100/500 = 10000 layout units.
		/// </summary>
		public int Pixel2LayUnit(int MarginWidthInPixels, int ValueInPixel)
		{
			return (int)(1f * LAYOUT_WIDTH * ValueInPixel / MarginWidthInPixels);
		}
		/// <summary>
		/// Inverse of Pixel2LayUnit. Example: 500 px wide, 10000 layout units gives 100 px. The
		/// result truncates toward zero.
		/// </summary>
		public int LayUnit2Pixel(int MarginInPixels, int ValueInLayUnit)
		{
			return (int)((1f * MarginInPixels * ValueInLayUnit) / LAYOUT_WIDTH);
		}

		/// <summary>
		/// Both axes are divided by LAYOUT_WIDTH, x scaled by the area width and y by its height.
		/// Example: area 1700x2500, left 25000 gives 850, top 10000 gives 500.
		/// </summary>
		public RectangleF MapLayUnitRect2TenthMilliMeter(Rectangle RectInLayUnit)
		{
			Size s = PrintArea_InTenthMilliMeters();
			return new RectangleF(1f * s.Width * RectInLayUnit.Left / LAYOUT_WIDTH
								, 1f * s.Height * RectInLayUnit.Top / LAYOUT_WIDTH
								, 1f * s.Width * RectInLayUnit.Width / LAYOUT_WIDTH
								, 1f * s.Height * RectInLayUnit.Height / LAYOUT_WIDTH);
		}

		/// <summary>
		/// Writes the working objects back into p_Docu. Before initialization p_PrintDocObj does
		/// not exist yet, hence the early return. Every key of p_PrintDocObj must exist in
		/// p_Docu.p_Dict_Obj after ClearDocuObj.
		/// </summary>
		public void Save_PrintDocObj()
		{
			if (m_Initialized == false)
				return;
			p_Docu.ClearDocuObj();
			foreach (KeyValuePair<DocuObjPos, MyList<MyPrintObj>> p in p_PrintDocObj)
				foreach (MyPrintObj Obj in p.Value)
					p_Docu.p_Dict_Obj[p.Key].Add(Obj.p_DocuObj);
		}

		/// <summary>
		/// Each object's metrics are recalculated for DocData first. Header and end-text bands
		/// start at the top border, and their height is the lowest object bottom. Example: bottoms
		/// 120 and 90 give a header height of 150 after the 30 gap.
		/// </summary>
		public RectangleF CalcBoundingRect(MyGraphics g, MyDocData DocData, DocuObjPos ObjPos)
		{
			switch (ObjPos)
			{
				case DocuObjPos.EndText:
				case DocuObjPos.Header_First:
				case DocuObjPos.Header_Other:
					{
						float h = 0;
						bool AnyVisible = false;
						foreach (MyPrintObj po in p_PrintDocObj[ObjPos])
						{
							PrintObjMetrics_HeaderOrFooter met = (PrintObjMetrics_HeaderOrFooter)po.p_Metrics;
							met.CalcBorders(g, DocData);
							h = Math.Max(h, met.GetRect(true).Bottom);
							AnyVisible = true;
						}
						// The 30 gap is added only when the position holds at least one object,
						// and never for the end text.
						if (AnyVisible && ObjPos != DocuObjPos.EndText)
							h += 30;
						return new RectangleF(p_Borders.X, p_Borders.Y, p_Borders.Width, h);
					}
				case DocuObjPos.Footer_First:
				case DocuObjPos.Footer_Other:
					{
						// Footers use the largest object top plus 30 as band height and are
						// anchored at the bottom border. Example: tops 120 and 80 give a band from
						// Bottom-150. Any other position throws.
						float h = 0;
						bool AnyVisible = false;
						foreach (MyPrintObj po in p_PrintDocObj[ObjPos])
						{
							PrintObjMetrics_HeaderOrFooter met = (PrintObjMetrics_HeaderOrFooter)po.p_Metrics;
							met.CalcBorders(g, DocData);
							h = Math.Max(h, met.GetRect(true).Top);
							AnyVisible = true;
						}
						if (AnyVisible)
							h += 30;
						return new RectangleF(p_Borders.X, p_Borders.Bottom - h, p_Borders.Width, h);
					}
			}
			throw new Exception();
		}

		/// <summary>
		/// These setters keep the PrintDocument, its PrinterSettings and p_Docu holding the same
		/// value.
		/// </summary>
		public void SetRange(System.Drawing.Printing.PrintRange Range)
		{
			p_Range = PrinterSettings.PrintRange = Range;
		}
		public void SetOrientation(bool Landscape)
		{
			// Changing orientation invalidates the cached paper size, so p_Borders re-measures on
			// its next read.
			DefaultPageSettings.Landscape = PrinterSettings.DefaultPageSettings.Landscape = p_Docu.p_Landscape = Landscape;
			m_CalculatePaperMeasurement = true;
		}
		public void SetMargins(Margins m)
		{
			DefaultPageSettings.Margins = PrinterSettings.DefaultPageSettings.Margins = p_Docu.p_Margins = m;
		}
		public void SetCopies(int Copies)
		{
			// Copies is stored as short, as PrinterSettings requires.
			p_Docu.p_Copies = PrinterSettings.Copies = (short)Copies;
		}
		/// <summary>
		/// null: use system default
		/// </summary>
		/// <param name="printerName"></param>
		public void SetPrinterName(string printerName)
		{
			// The name is matched case-insensitively against installed printers and stored in
			// their spelling. An unknown or blank name leaves p_Docu.p_Printer empty, which
			// selects the printer captured in the constructor.
			p_Docu.p_Printer = string.Empty;
			if (string.IsNullOrWhiteSpace(printerName) == false)
			{
				foreach (string str in PrinterSettings.InstalledPrinters)
				{
					if (string.Compare(str, printerName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						p_Docu.p_Printer = str;
						break;
					}
				}
			}
			string sNamePrinterChosen = string.IsNullOrWhiteSpace(p_Docu.p_Printer) ? p_SystemDefaultPrinter : p_Docu.p_Printer;
			// The printer is switched only when it differs. The stored settings are then reapplied
			// to the newly selected printer.
			if (string.Compare(PrinterSettings.PrinterName, sNamePrinterChosen, StringComparison.OrdinalIgnoreCase) != 0)
			{
				PrinterSettings.PrinterName = sNamePrinterChosen;
				SetCopies(p_Docu.p_Copies);
				SetOrientation(p_Docu.p_Landscape);
				SetMargins(p_Docu.p_Margins);
				SetRange(p_Range);
			}
		}

		/// <summary>
		/// Factory choosing the subclass by document class, and for MatrixOrStruct by document
		/// type. Unknown combinations throw. The result is not yet initialized:
		/// Ensure_Initialization is still required.
		/// </summary>
		public static MyPrintDoc New(MyCont_Docu Docu, PrintMode Mode, MyDocDataPool DocDataPool, PrintDataMode dataMode)
		{
			MyPrintDoc r;
			switch (Docu.p_Class)
			{
				case DocuClassType.List: r = new MyPrintDocList(Docu, Mode); break;
				case DocuClassType.Letter: r = new MyPrintDocLetter(Docu, Mode); break;
				case DocuClassType.Order: r = new MyPrintDocOrder(Docu, Mode); break;
				case DocuClassType.MatrixOrStruct:
					switch (Docu.p_Type)
					{
						case DocuType.Matrix: r = new MyPrintDocMatrix(Docu, Mode); break;
						case DocuType.Struct: r = new MyPrintDocStruct(Docu, Mode); break;
						default: throw new Exception();
					}
					break;
				default: throw new Exception();
			}
			r.p_DataMode = dataMode;
			r.p_DocDataPool = DocDataPool;
			return r;
		}
		/// <summary>
		/// Returns the text for one placeholder. When drawing on the layout editor, page numbers
		/// show as "X"/"Y" instead of real values. Anything not handled falls through to "?".
		/// </summary>
		public string FormatPlaceHolder(DocuObjDrawMode Mode, MyDocData DocData, MyPrintObj PrintObj, PlaceHolder ph)
		{
			switch (MyPlaceHolderInfo.GetClass(ph))
			{
				case PlaceHolderClass.General:
					{
						switch (ph)
						{
							case PlaceHolder.Page: return (Mode != DocuObjDrawMode.DrawOnLayout ? DocData.p_PagePrinting.ToString() : "X");
							case PlaceHolder.PageTot: return (Mode != DocuObjDrawMode.DrawOnLayout ? DocData.p_TotalPages.ToString() : "Y");
							case PlaceHolder.Date: return DateTime.Now.ToShortDateString();
							case PlaceHolder.Time: return DateTime.Now.ToShortTimeString();
						}
					}
					break;
				case PlaceHolderClass.TblTitle:
					{
						switch (ph)
						{
							case PlaceHolder.T_TotCnt: return (Mode != DocuObjDrawMode.DrawOnLayout ? "?" : "X");
						}
					}
					break;
				case PlaceHolderClass.AddressFld:
					{
						MyCont_DocuObjAddr ObjAddr;
						// Address placeholders on a non-address object show "?" in the layout
						// editor and nothing when printed.
						if ((ObjAddr = PrintObj.p_DocuObj as MyCont_DocuObjAddr) == null)
						{
							if (Mode == DocuObjDrawMode.DrawOnLayout)
								return "?";
							return "";
						}
						switch (ObjAddr.p_AddrType)
						{
							case DocuObjAddrType.Sett:
								return MyPlaceHolderInfo.FormatAddress(ph, ObjAddr.p_AddrObj, p_TempCult.p_Cult);
							case DocuObjAddrType.Pers:
								switch (p_Mode)
								{
									case PrintMode.Program_Settings:
										// In program settings a person address is formatted
										// without an address object.
										return MyPlaceHolderInfo.FormatAddress(ph, null, p_TempCult.p_Cult);
									case PrintMode.Project_Settings:
									case PrintMode.Print:
										// In printing or project settings a person address is
										// formatted when drawing on the layout or when
										// LoadAddressReferences found a record. Otherwise the
										// placeholder is empty.
										if (Mode == DocuObjDrawMode.DrawOnLayout || ObjAddr.p_AddrObj != null)
											return MyPlaceHolderInfo.FormatAddress(ph, ObjAddr.p_AddrObj, p_TempCult.p_Cult);
										return string.Empty;
								}
								break;
							case DocuObjAddrType.Conn_Pers:
							case DocuObjAddrType.Conn_Sett_Shipping:
							case DocuObjAddrType.Conn_Sett_Billing:
							case DocuObjAddrType.Conn_Sett_Recipient:
							case DocuObjAddrType.Conn_Sett_Sender:
								switch (p_Mode)
								{
									case PrintMode.Project_Settings:
									case PrintMode.Program_Settings:
										// Connection addresses only exist with real data, so
										// settings modes format them without an address object,
										// and printing asks DocData.
										return MyPlaceHolderInfo.FormatAddress(ph, null, p_TempCult.p_Cult);
									case PrintMode.Print:
										if (DocData != null)
											return DocData.FormatPlaceHolder(this, Mode, PrintObj, ph);
										break;
								}
								break;
						}
					}
					break;
				case PlaceHolderClass.Fld_L_Name:
					return MyPlaceHolderInfo.GetText(ph, p_TempCult.p_Cult, true);
				case PlaceHolderClass.Fld_L:
					// Field values are empty on the layout. When printing, DocData must be
					// non-null because it formats the value.
					if (Mode == DocuObjDrawMode.DrawOnLayout)
						return string.Empty;
					return DocData.FormatPlaceHolder(this, Mode, PrintObj, ph);
			}
			return "?";
		}

		#region Print

		/// <summary>
		/// Set only for the duration of a print or preview job. OnPrintPage uses m_Form to build
		/// graphics and m_Worker for cancellation and progress.
		/// </summary>
		MyForm m_Form = null;
		MyForm_Worker m_Worker = null;
		/// <summary>
		/// base.Print raises BeginPrint, then PrintPage until HasMorePages is false, then EndPrint.
		/// The form and worker are cleared afterwards even on failure.
		/// </summary>
		public void Print(MyForm Form, MyForm_Worker Worker)
		{
			m_Form = Form;
			m_Worker = Worker;
			try
			{
				base.Print();
			}
			catch
			{
				MyEnvironment.ShowDebugMsgBox();
			}
			finally
			{
				m_Worker = null;
				m_Form = null;
			}
		}

		/// <summary>
		/// Draws, or only measures in CalculateOnly mode, every position the subclass allows on
		/// this page, except the end text. Any object whose Draw returns true requests another
		/// page. The end text comes only once nothing else continues, and only if it fits above the
		/// bottom of the middle area. Otherwise another page is requested for it.
		/// </summary>
		void PrintPageHelper(PrintPageEventArgs e, MyGraphics g, DocuObjDrawMode drawMode, MyDocData DocData, out bool hasMorePages)
		{
			hasMorePages = false;
			foreach (KeyValuePair<DocuObjPos, MyList<MyPrintObj>> p in p_PrintDocObj)
			{
				if (p.Key == DocuObjPos.EndText)
					continue;

				if (PrintObjOnThisPage(p.Key, DocData.p_IsFirstPage) == false)
					continue;

				// Iterates over a ToList snapshot of each list.
				foreach (MyPrintObj PrintObj in p.Value.ToList())
				{
					if (_CancelPrinting(e))
						return;

					if (PrintObj.p_Metrics.Draw(g, DocData, drawMode))
						hasMorePages = true;
				}
			}

			if (hasMorePages == false)
			{
				if (PrintObjOnThisPage(DocuObjPos.EndText, DocData.p_IsFirstPage))
				{
					RectangleF EndTextRect = GetEndTextRect();
					RectangleF MiddleRect = GetMiddleRect(DocData);
					if (EndTextRect.Bottom > MiddleRect.Bottom)
					{
						hasMorePages = true;
						return;
					}

					foreach (MyPrintObj PrintObj in p_PrintDocObj[DocuObjPos.EndText].ToList())
					{
						if (_CancelPrinting(e))
							break;

						PrintObj.p_Metrics.Draw(g, DocData, drawMode);
					}
				}
			}
		}

		/// <summary>
		/// Runs the page logic in CalculateOnly mode until no page continues, so both counters end
		/// at the page count. Example: continuation reported on pages 1 and 2 but not 3 gives 3.
		/// </summary>
		void CalculateTotalPages(PrintPageEventArgs e, MyGraphics g, MyDocData DocData)
		{
			DocData.p_PagePrinting = 0;
			DocData.p_TotalPages = 0;
			bool bMore;
			do
			{
				DocData.p_PagePrinting++;
				DocData.p_TotalPages++;
				PrintPageHelper(e, g, DocuObjDrawMode.CalculateOnly, DocData, out bMore);
			} while (bMore);
		}

		/// <summary>
		/// Turns a worker cancellation request into e.Cancel, so every later check and the final
		/// HasMorePages decision see it.
		/// </summary>
		bool _CancelPrinting(PrintPageEventArgs e)
		{
			if (e.Cancel)
				return true;
			if (m_Worker != null && m_Worker.p_IsCancellationPending)
			{
				e.Cancel = true;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reports progress only with a worker and in Print mode. Preview shows the running page
		/// against the total. Printing counts only pages actually printed against the selected
		/// total.
		/// </summary>
		void _SetProgressText(MyDocDataList DocDataList)
		{
			if (m_Worker != null && p_Mode == PrintMode.Print)
			{
				if (PrintController.IsPreview)
				{
					if (DocDataList.TotalPages(PrintController.IsPreview) <= 1)
						m_Worker.p_ProgressText = MyCult.GetStr_Dots(StrID.Creating_Preview);
					else
						m_Worker.p_ProgressText = MyCult.GetStr_Format("{0} {1} {2} {3}...", StrID.Preview,
									Math.Max(DocDataList.TotalPagePrinting(PrintController.IsPreview), 1), StrID.Of, DocDataList.TotalPages(PrintController.IsPreview));
				}
				else
					m_Worker.p_ProgressText = MyCult.GetStr_Format("{0} {1} {2} {3}", StrID.Page, Math.Max(DocDataList.p_TotalPagesPrinted, 1), StrID.Of, p_TotalSelectedPages);
			}
		}

        /// <summary>
        /// Prepares the data list before the first page: page totals are requested, and matrix
        /// documents also get the matrix-specific flags. Errors are shown but not rethrown.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
		{
			try
			{
				MyDocDataList DocDataList = GetDocData();
				DocDataInitFlag Flags = DocDataInitFlag.TotalPages;
				if (PrintController.IsPreview)
					Flags |= DocDataInitFlag.IsPreview;
				if (p_Docu.p_Type == DocuType.Matrix)
					Flags |= DocDataInitFlag.MxNextPageRecs | DocDataInitFlag.Init_MxAnchor_PrintLastpageRight_PrintFarthestDownToBottom;
				DocDataList.Init(Flags);
				_SetProgressText(DocDataList);
				base.OnBeginPrint(e);
			}
			catch
			{
				MyEnvironment.ShowDebugMsgBox();
			}
		}

		/// <summary>
		/// Runs on the first page of a job. It counts pages per data record, derives the selection
		/// figures, then re-initializes the list, this time without TotalPages, because the
		/// counting pass advanced each DocData through all its pages. Example: selection {2,5,9},
		/// total 6 gives 2 selected pages and a highest page of 9.
		/// </summary>
		void _InitPrint(PrintPageEventArgs e, MyGraphics Graphics, MyDocDataList DocDataList)
		{
			foreach (MyDocData DocData in DocDataList.GetList(PrintController.IsPreview))
			{
				if (_CancelPrinting(e))
					return;
				CalcItemBorders(Graphics, DocData);
				CalculateTotalPages(e, Graphics, DocData);
			}

			if (p_Range == System.Drawing.Printing.PrintRange.SomePages && p_PagesToPrint != null && p_PagesToPrint.Count > 0)
				p_HighestSelectedPage = p_PagesToPrint.Max();
			else
				p_HighestSelectedPage = 0;

			if (p_Range == System.Drawing.Printing.PrintRange.SomePages)
			{
				p_TotalSelectedPages = 0;
				for (int i = 1; i <= DocDataList.TotalPages(PrintController.IsPreview); i++)
					if (p_PagesToPrint.Contains(i))
						p_TotalSelectedPages++;
			}
			else
				p_TotalSelectedPages = DocDataList.TotalPages(PrintController.IsPreview);

			DocDataInitFlag Flag = DocDataInitFlag.None;
			if (PrintController.IsPreview)
				Flag |= DocDataInitFlag.IsPreview;
			if (p_Docu.p_Type == DocuType.Matrix)
				Flag |= DocDataInitFlag.MxNextPageRecs;
			DocDataList.Init(Flag);
		}

		/// <summary>
		/// Fills the page area with the error colour and centres the message horizontally, 100
		/// tenth-millimetres below the top border.
		/// </summary>
		void _PrintError(MyGraphics g, string Text)
		{
			Rectangle rPage = new Rectangle(p_Borders.Left, p_Borders.Top, p_Borders.Width, p_Borders.Height);
			g.DrawSolidBrush(rPage, MyAppearance.GetColor(ColorID.Print_Error_Back));
			SizeF z = g.MeasureString(Text, MyAppearance.Font_SansSerif_13);
			Rectangle rText = new Rectangle(p_Borders.Left + (p_Borders.Width - (int)z.Width) / 2, p_Borders.Top + 100, (int)z.Width + 100, (int)z.Height);
			using (MyPrintResourceCache rc = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_SansSerif, 13))
				rc.PrintText(g, rText, Text, MyAppearance.GetColor(ColorID.Print_Error_Fore), Print_Flag.None);
		}

		/// <summary>
		/// Emits one physical page per call. When printing only some pages, unselected pages are
		/// measured but not drawn, and the loop keeps going until a selected page is reached or
		/// none lies ahead. Trace for selection {2}: page 1 is not selected but lies below 2, so it
		/// is measured and the loop continues. Page 2 is drawn and the loop ends, and with no
		/// selected page ahead HasMorePages becomes false.
		/// </summary>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			try
			{
				if (_CancelPrinting(e))
					return;

				MyDocDataList DocDataList = GetDocData();
				MyGraphics Graphics = new MyGraphics(m_Form, e.Graphics);
				// The graphics work in tenths of a millimetre, the unit of p_Borders and the
				// layout metrics.
				Graphics.InitGraphic(GraphicsUnit.Millimeter, 0.1f);

				if (DocDataList.GetList(PrintController.IsPreview).Count == 0)
				{
					_PrintError(Graphics, "Error: DocData not loaded");
					e.Cancel = true;
					return;
				}
				if (_CancelPrinting(e))
					return;
				// Only before the first page of the job are the page totals computed.
				if (DocDataList.NothingPrinted(PrintController.IsPreview))
				{
					_InitPrint(e, Graphics, DocDataList);
					if (_CancelPrinting(e))
						return;
					_SetProgressText(DocDataList);
				}

				bool bPrintingEnabled = false;
				bool bPrintingOver = false;
				bool moreData = false;
				while (true)
				{
					MyDocData DocData = DocDataList.GetCurrent(PrintController.IsPreview);
					if (DocData == null)
						return;

					DocData.p_PagePrinting++;
					if (p_Range == System.Drawing.Printing.PrintRange.SomePages && p_PagesToPrint != null)
					{
						// The running page number across all records decides selection.
						// bPrintingOver stays true in preview or while the highest selected page
						// still lies ahead.
						bPrintingEnabled = p_PagesToPrint.Contains(DocDataList.TotalPagePrinting(PrintController.IsPreview));
						bPrintingOver = PrintController.IsPreview || DocDataList.TotalPagePrinting(PrintController.IsPreview) < p_HighestSelectedPage;
					}
					else
						bPrintingEnabled = bPrintingOver = true;

					if (_CancelPrinting(e))
						return;
					if (bPrintingEnabled)
						DocDataList.p_TotalPagesPrinted++;
					_SetProgressText(DocDataList);

					// Preview draws every page. Printing only measures unselected pages, which
					// still advances the data.
					DocuObjDrawMode Mode = PrintController.IsPreview || bPrintingEnabled ? DocuObjDrawMode.DrawOnPage : DocuObjDrawMode.CalculateOnly;
					PrintPageHelper(e, Graphics, Mode, DocData, out moreData);
					if (_CancelPrinting(e))
						return;

					// In preview, unselected pages get a translucent banner marking them as not
					// printed.
					if (PrintController.IsPreview && bPrintingEnabled == false)
					{
						Rectangle rOver = new Rectangle(p_Borders.Left + 200, p_Borders.Top + (p_Borders.Height / 2) - 400, p_Borders.Width - 400, 400);
						Graphics.FillRectangle(Color.FromArgb(140, Color.LightYellow), rOver);
						Graphics.DrawRectangleBorder(rOver, Color.FromArgb(100, Color.DarkRed), 15);
						using (MyPrintResourceCache rc = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_SansSerif, 30))
							rc.PrintText(Graphics, rOver, MyCult.GetStr(StrID.NotPrinted), Color.DarkRed, Print_Flag.Alignement_Center);
					}

					if (PrintController.IsPreview || bPrintingEnabled || bPrintingOver == false)
						break;

					// When an unselected page ends a record, the loop moves on to the next record.
					// On the last record it shows a debug message and leaves the loop.
					if (moreData == false)
					{
						if (DocDataList.IsLastDoc(PrintController.IsPreview))
						{
							MyEnvironment.ShowDebugMsgBox("should not happen");
							break; // no more data to print
						}
						DocDataList.MoveToNext();
					}
				}

				// Cancellation, or having passed the highest selected page, ends the job.
				// Otherwise the job continues with the same record, or with the next record if
				// this one is finished.
				if (e.Cancel || bPrintingOver == false)
					e.HasMorePages = false;
				else
				{
					if (moreData)
						e.HasMorePages = true;
					else if (DocDataList.IsLastDoc(PrintController.IsPreview))
						e.HasMorePages = false;
					else
					{
						DocDataList.MoveToNext();
						e.HasMorePages = true;
					}
				}

				// Each preview page updates the image dictionary as it is produced.
				if (PrintController.IsPreview)
					AddPreviewImage(m_Worker);
			}
			catch
			{
			}
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			try
			{
				base.OnEndPrint(e);
			}
			catch
			{
				MyEnvironment.ShowDebugMsgBox();
			}
		}

		#endregion

		#region Others

		/// <summary>
		/// Orders by class rank first. Within the same type it orders by name, then by guid.
		/// Different types compare by their plural type text.
		/// </summary>
		public int CompareTo(MyPrintDoc Other)
		{
			int i = MyCont_Docu.Class2Order(p_Docu.p_Class).CompareTo(MyCont_Docu.Class2Order(Other.p_Docu.p_Class));
			if (i != 0)
				return i;
			if (p_Docu.p_Type == Other.p_Docu.p_Type)
			{
				i = p_Docu.p_Name.CompareTo(Other.p_Docu.p_Name);
				if (i != 0)
					return i;
				return p_Docu.p_Guid.CompareTo(Other.p_Docu.p_Guid);
			}
			return MyCont_Docu.Type2Text(p_Docu.p_Type, GetStrFlag.Plural).CompareTo(MyCont_Docu.Type2Text(Other.p_Docu.p_Type, GetStrFlag.Plural));
		}
		/// <summary>
		/// Comparer that delegates to CompareTo, for sorting lists of print documents.
		/// </summary>
		public static IComparer<MyPrintDoc> NewComparer()
		{
			return new MyComparer_WithDelegate<MyPrintDoc>(delegate (MyPrintDoc A, MyPrintDoc B)
			{
				return A.CompareTo(B);
			});
		}

		/// <summary>
		/// Data loading and lookup are delegated to the shared pool, keyed by this document.
		/// </summary>
		public bool IsDocDataLoadRequired()
		{
			return p_DocDataPool.IsLoadRequired(this);
		}
		public MyDocDataList LoadDocData(MyForm_Worker Worker)
		{
			return p_DocDataPool.Load(this, Worker);
		}
		public MyDocDataList GetDocData()
		{
			return p_DocDataPool.Get(this);
		}

		/// <summary>
		/// Resolves each address object's record from its stored guid, stopping when the worker is
		/// cancelled. Settings addresses come from the address cache. Person addresses are loaded
		/// from the database, except in program settings, where they are cleared.
		/// </summary>
		public void LoadAddressReferences(MyForm_Worker Worker)
		{
			foreach (KeyValuePair<DocuObjPos, MyList<IMyDocuObj>> p in p_Docu.p_Dict_Obj)
				foreach (IMyDocuObj Obj in p.Value)
				{
					if (MyForm_Worker.IsCancellationPending(Worker)) return;
					if (Obj.p_Type != DocuObjType.Address)
						continue;
					if (!(Obj is IMyDocuObjAddrRef ObjRef))
						continue;
					switch (ObjRef.p_AddrType)
					{
						case DocuObjAddrType.Sett:
							ObjRef.p_AddrObj = DbM_Cluster.M.m_Address_Cache.GetAddr(ObjRef.p_AddrObj_Guid, p_Mode != PrintMode.Program_Settings);
							break;
						case DocuObjAddrType.Pers:
							if (p_Mode == PrintMode.Program_Settings)
								ObjRef.p_AddrObj = null;
							else
								ObjRef.p_AddrObj = DbM_Cluster.M.LoadRec_Equal_First<MyRecMain_Person>(FldID_Main.Person_GUID, ObjRef.p_AddrObj_Guid, Worker);
							break;
					}
				}
		}

		/// <summary>
		/// Runs Job_RenderImages through the form's worker with this document as argument.
		/// </summary>
		public void RenderPreview(MyForm Form)
		{
			m_Form = Form;
			try
			{
				Form.Worker_Start(Job_RenderImages, 500, false, this);
			}
			catch
			{
			}
			finally
			{
				m_Form = null;
			}
		}

		/// <summary>
		/// Keeps one image per page, indexed from 0. The first call fills every index up to the
		/// total: rendered pages get their image, the rest get a copy of a "creating preview"
		/// placeholder. Later calls overwrite indexes with rendered images. Example: total 4 after
		/// page 1 gives [img, wait, wait, wait]. After page 2, indexes 0 and 1 hold rendered
		/// images.
		/// </summary>
		void AddPreviewImage(MyForm_Worker worker)
		{
			if (MyForm_Worker.IsCancellationPending(worker))
				return;
			try
			{
				int tot = GetDocData().TotalPages(true);
				if (tot == 0)
					return;
				PreviewPrintController PreviewPrintController = PrintController as PreviewPrintController;
				if (PreviewPrintController == null)
					return;
				if (MyForm_Worker.IsCancellationPending(worker))
					return;
				// GetPreviewPageInfo returns all pages rendered so far in this job.
				PreviewPageInfo[] pageInfo = PreviewPrintController.GetPreviewPageInfo();
				if (pageInfo == null || pageInfo.Length == 0)
					return;
				if (MyForm_Worker.IsCancellationPending(worker))
					return;
				if (concurrentDictPreviewImg.Count == 0)
				{
					Bitmap bmp_wait = new Bitmap(pageInfo[0].PhysicalSize.Width, pageInfo[0].PhysicalSize.Height);
					using (Graphics graphics = Graphics.FromImage(bmp_wait))
					{
						MyGraphics mygraphics = new MyGraphics(m_Form, graphics);
						mygraphics.FillRectangle(Color.White, new RectangleF(0, 0, bmp_wait.Width, bmp_wait.Height));
						int h = 30;
						Rectangle r = new Rectangle(0, (bmp_wait.Height - h) / 2, bmp_wait.Width, h + 10);
						using (MyPrintResourceCache rc = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_SansSerif, h))
							rc.PrintText(mygraphics, r, MyCult.GetStr(StrID.Creating_Preview), MyAppearance.GetColor(ColorID.Label_Fore_Marked), Print_Flag.Alignement_Center);
					}
					for (int i = 0; i < tot; i++)
					{
						if (MyForm_Worker.IsCancellationPending(worker))
							return;
						if (i < pageInfo.Length)
							concurrentDictPreviewImg.TryAdd(i, pageInfo[i].Image);
						else
							concurrentDictPreviewImg.TryAdd(i, (Image)bmp_wait.Clone());
					}
				}
				else
				{
					for (int i = 0; i < pageInfo.Length; i++)
					{
						if (MyForm_Worker.IsCancellationPending(worker))
							return;
						concurrentDictPreviewImg.AddOrUpdate(i, pageInfo[i].Image, delegate (int x, Image y)
						{
							return pageInfo[i].Image;
						});
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Filled on the worker thread during preview rendering, hence the concurrent dictionary.
		/// </summary>
		public ConcurrentDictionary<int, Image> concurrentDictPreviewImg = new ConcurrentDictionary<int, Image>();
		/// <summary>
		/// Clears old images, loads the data, then prints through a PreviewPrintController. The
		/// original controller is restored in finally even when printing fails or is cancelled.
		/// </summary>
		object Job_RenderImages(MyForm_Worker Worker)
		{
			concurrentDictPreviewImg.Clear();
			if (MyForm_Worker.IsCancellationPending(Worker))
				return null;

			LoadDocData(Worker);
			if (MyForm_Worker.IsCancellationPending(Worker))
				return null;

			PrintController origController = null;
			try
			{
				PreviewPrintController ppc = new PreviewPrintController();
				if (ppc != null)
				{
					origController = PrintController;
					PrintController = ppc;
					Print(m_Form, Worker);
					if (MyForm_Worker.IsCancellationPending(Worker))
						return null;
				}
			}
			catch (Exception e)
			{
				if (MyEnvironment.p_IsWorkstation_Intern)
					MyEnvironment.ShowDebugMsgBox(e.Message);
			}
			finally
			{
				if (origController != null)
					PrintController = origController;
			}

			return null;
		}

		/// <summary>
		/// Prints through DoPrint under a wait dialog. The form is kept only for the duration of
		/// the call.
		/// </summary>
		public void ShowProgressDlgAndPrint(MyForm Form)
		{
			m_Form = Form;
			try
			{
				MyDlg_Wait.ShowDlg(Form, MyCult.GetStr_Dots(StrID.Print), DoPrint);
			}
			catch { }
			finally
			{
				m_Form = null;
			}
		}
		/// <summary>
		/// Records this document as the user's last used one before printing, unless already
		/// cancelled.
		/// </summary>
		public object DoPrint(MyForm_Worker Worker)
		{
			DbM_Cluster.M.p_Rec_User.p_Container.p_State.SetLruDocu(p_Docu.p_Guid);
			if (MyForm_Worker.IsCancellationPending(Worker))
				return null;
			Print(m_Form, Worker);
			return null;
		}
		#endregion

		#region Overridden
		/// <summary>
		/// The base class has no data loader, so calling this without an override throws.
		/// </summary>
		public virtual MyDocDataList LoadData(MyForm_Worker Worker)
		{
			throw new Exception();
		}
		#endregion

	}
}
