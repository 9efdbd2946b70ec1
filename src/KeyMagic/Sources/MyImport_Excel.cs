/*
 * Imports rows of an Excel sheet into a chosen main table and reports per-row errors and hints in
 * grids. Rows and columns sit in m_List_Rows and m_List_Cols, and the Job_ methods hand Load,
 * Analyse and Import to m_Data.Job. Analyse finds which column plays which role and collects
 * source duplicates. It loads the existing records of m_Tbl into dictionaries and marks each row
 * New, Upd or Ignored, attaching the matching record to rows marked Upd. Import relies on those
 * modes, records and column roles, so it must run after Analyse. When HasSrcTitle is true, row 0
 * is the header and every row loop starts at 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CommonClasses;
using CommonControls;
using KeyMagic;
using KeyMagic.Properties;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Threading;
using Microsoft.Office.Interop.Excel;

namespace KeyMagic.Sources
{
public partial class MyImport_Excel : IMyImp, IMyImpExp, IDisposable
{
/// <summary>
/// Errors about the whole import rather than one row, such as Err_LimitReached; GetError returns
/// this list whatever step is asked for.
/// </summary>
public MyList<IMyImpExpErrItem> m_List_Err;

/// <summary>
/// Source rows; with a header, index 0 holds the column titles and is skipped by analysis, import
/// and error counting.
/// </summary>
public MyList<MyImpExcel_Row> m_List_Rows;

/// <summary>
/// Source columns; those whose m_Type is Ignore take no part in analysis, import or the error grid.
/// </summary>
public MyList<MyImpExcel_Col> m_List_Cols;

/// <summary>
/// Filled by Load_ComboBoxList_LockSys, in the order its comparer gives.
/// </summary>
public MyList<MyComboBoxItem> m_List_ComboBox_LockSys;

public MyTblMain_Module m_Tbl;

/// <summary>
/// Lock system chosen for Key, Cyl and suiting imports; null means none chosen. A p_ID of 0 marks a
/// record not yet stored, which Import inserts before creating the first new record.
/// </summary>
public MyRecMain_LockSys m_LockSys;

public SystemType m_SystemType;

/// <summary>
/// Set by Analyse; decides, with m_UseDict_Unique, whether existing records are loaded into the
/// dictionaries.
/// </summary>
public bool m_UseDict_Guid;

public bool m_UseDict_Unique;

/// <summary>
/// Column whose m_Type is Unique, used to match rows against existing records; when null every
/// valid row becomes New.
/// </summary>
public MyImpExcel_Col m_Col_Unique;

/// <summary>
/// Column whose field has p_IsGuid set; in Import its value is only written to new records.
/// </summary>
public MyImpExcel_Col m_Col_Guid;

/// <summary>
/// This and the next two columns are only found when m_Tbl.p_IsKeyOrCyl; Import writes their values
/// through Connect_Suiting or p_Article instead of SetValue.
/// </summary>
public MyImpExcel_Col m_Col_UniqueSuitingA;

public MyImpExcel_Col m_Col_UniqueSuitingB;

public MyImpExcel_Col m_Col_Article;

/// <summary>
/// Set by Analyse from the table: the lock system number field for Key, Cyl and both suiting
/// tables, otherwise null.
/// </summary>
public MyFldMain m_Fld_LockSys;

public MyFldMain m_Fld_SuitingType;

/// <summary>
/// Existing records grouped by their Guid field. Import also adds each Guid it writes to a new
/// record, so a later row with the same Guid leaves its record's Guid unset.
/// </summary>
private MyDictionary<Guid, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> m_Dict_Guid;

/// <summary>
/// Existing records grouped by the display text of the unique field. A key that maps to more than
/// one record makes the matching rows Ignored.
/// </summary>
private MyDictionary<string, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> m_Dict_Unique;

private MyDlgData_Import m_Data;

public Excel_SrcTitle m_SrcTitle;

public bool IsModuleSelected
{
get
{
return m_Tbl != MyTblMain.p_Undefined;
}
}

public bool IsTitleSelected
{
get
{
return m_SrcTitle != Excel_SrcTitle.Unknown;
}
}

public bool ShowLockSys
{
get
{
// Lock system choice only applies to key, cylinder and suiting tables.
return m_Tbl.p_IsKeyOrCyl || m_Tbl.p_IsKeyOrCylSuiting;
}
}

public bool IsLockSysSelected
{
get
{
return m_LockSys != null;
}
}

public bool HasSrcTitle
{
get
{
return m_SrcTitle == Excel_SrcTitle.Yes;
}
}

public MyImport_Excel(MyDlgData_Import Data)
{
m_Data = Data;
m_List_Rows = new MyList<MyImpExcel_Row>();
m_List_Cols = new MyList<MyImpExcel_Col>();
m_List_ComboBox_LockSys = new MyList<MyComboBoxItem>();
m_List_Err = new MyList<IMyImpExpErrItem>();
m_Tbl = MyTblMain.p_Undefined;
m_SrcTitle = Excel_SrcTitle.Unknown;
m_Dict_Guid = new MyDictionary<Guid, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>();
m_Dict_Unique = new MyDictionary<string, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>();
m_LockSys = null;
// Default system type until another is chosen.
m_SystemType = MySysInfo.GetDefSysType_Mech(SysClass.Symelor);
// Both dictionaries stay off until Analyse sets them.
m_UseDict_Guid = (m_UseDict_Unique = false);
}

public IEnumerable<IMyImpExpErrItem> GetError(ImpExpStep Step)
{
return m_List_Err;
}

public MyImpExpErr_Info ErrDlg_LoadInfo(object Param)
{
// Starts with zero counts and an empty grid list; counts are summed over all rows below.
MyImpExpErr_Info result = new MyImpExpErr_Info(true, false, 0, 0, new MyList<MyImpExpErr_GridInfo>(), 0);
// Collects every field named by any row error or hint; the columns of these fields get marked.
using (MyHashSet<MyFldMain> myHashSet = new MyHashSet<MyFldMain>())
{
MyList<MyGridRowBase> myList2 = new MyList<MyGridRowBase>();
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
MyImpExcel_Row myImpExcel_Row = m_List_Rows[num];
if (myImpExcel_Row.HasAnyErrorOrHint())
{
int countError = 0;
int countHint = 0;
foreach (MyImpErr_Excel current4 in myImpExcel_Row.m_List_Errors)
{
if (current4.IsError())
{
countError++;
}
else
{
countHint++;
}
myHashSet.TryAdd(current4.m_Fld);
}
myList2.Add(new MyGridRow_ImpExpErr<int>(countError, countHint, myImpExcel_Row));
result.m_Count_Error += countError;
result.m_Count_Hint += countHint;
}
}
using (MyDictionary<MyFldMain, MyGridColumnBase> myDictionary = new MyDictionary<MyFldMain, MyGridColumnBase>())
{
MyList<MyGridColumnBase> myList3 = new MyList<MyGridColumnBase>();
MyGridCol_ImpExpErr<int> item = new MyGridCol_ImpExpErr<int>(GridColImpExpType.Error);
MyGridCol_ImpExpErr<int> item2 = new MyGridCol_ImpExpErr<int>(GridColImpExpType.Hint);
myList3.Add(item);
myList3.Add(item2);
foreach (MyImpExcel_Col current in m_List_Cols.FindAll((MyImpExcel_Col x) => x.m_Type != DestFldType.Ignore))
{
// With a header the title joins the Excel column title and the header cell, e.g. "B - Name";
// otherwise it is the Excel title alone.
current.m_Title = ((!HasSrcTitle || m_List_Rows.Count <= 0) ? current.m_Title_Excel : string.Format("{0} - {1}", current.m_Title_Excel, m_List_Rows[0].AccessFld(current.m_Off)));
MyGridCol_ImpExpErr<int> myGridCol_ImpExpErr;
if (myHashSet.Contains(current.m_Fld))
{
myGridCol_ImpExpErr = new MyGridCol_ImpExpErr<int>(current.Get_Text(), MyGridInfo_ImpLoadExcel.GetDestFld_Image(current.m_Type), current.m_Off, GridColumnFlag.Marked_B);
// Only marked columns enter the dictionary, so later cell marking finds a column just for fields
// that carry a problem.
myDictionary.Add(current.m_Fld, myGridCol_ImpExpErr);
}
else
{
myGridCol_ImpExpErr = new MyGridCol_ImpExpErr<int>(current.Get_Text(), MyGridInfo_ImpLoadExcel.GetDestFld_Image(current.m_Type), current.m_Off, GridColumnFlag.None);
}
myList3.Add(myGridCol_ImpExpErr);
}
MyGridData grid_data = new MyGridData(myList2, myList3, (IComparer<MyGridRowBase>)null, GridDataInitFlag.BitArray);
result.m_List_GridInfo.Add(new MyImpExpErr_GridInfo(m_Tbl, m_Tbl.p_TextPlural, m_Tbl.p_ImgID, grid_data));
// Marks, in each error row, the cells whose field has an error or hint; errors without a field are
// skipped.
foreach (MyGridRowBase current2 in myList2)
{
foreach (MyImpErr_Excel myImpErr_Excel in ((IMyImpExpRow_Properties)current2).p_Errors)
{
MyGridColumnBase value;
if (myImpErr_Excel.m_Fld != null && myDictionary.TryGetValue(myImpErr_Excel.m_Fld, out value))
{
current2.SetCellForeAndBackMarked(value);
}
}
}
}
}
return result;
}

public void ErrDlg_Show(System.Windows.Forms.IWin32Window owner, object Param)
{
// The dialog opens only after analysis has finished and some data row holds an error or hint.
if (m_Data.m_Stage == ImpExpStage.Analyse_Done && HasAnyRowErrorOrHint())
{
MyDlg_ImpExp_ShowErr.ShowDlg(owner, this, Param);
}
}

private bool HasAnyError()
{
return m_List_Err.Count > 0;
}

private bool HasAnyRowError()
{
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
if (m_List_Rows[num].HasAnyError())
{
return true;
}
}
return false;
}

private bool HasAnyRowHint()
{
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
if (m_List_Rows[num].HasAnyHint())
{
return true;
}
}
return false;
}

private bool HasAnyRowErrorOrHint()
{
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
if (m_List_Rows[num].HasAnyErrorOrHint())
{
return true;
}
}
return false;
}

private void Add_Error(ImpErrExcel err)
{
m_List_Err.Add(new MyImpErr_Excel(err));
}

private void Add_Error(ImpErrExcel err, int recordsToAdd)
{
m_List_Err.Add(new MyImpErr_Excel(err, recordsToAdd));
}

public void Dispose()
{
if (m_List_Rows != null)
{
m_List_Rows.Dispose();
m_List_Rows = null;
}
if (m_List_Cols != null)
{
m_List_Cols.Dispose();
m_List_Cols = null;
}
if (m_Dict_Unique != null)
{
m_Dict_Unique.Clear();
m_Dict_Unique = null;
}
if (m_Dict_Guid != null)
{
m_Dict_Guid.Clear();
m_Dict_Guid = null;
}
if (m_List_Err != null)
{
m_List_Err.Dispose();
m_List_Err = null;
}
}

[DebuggerNonUserCode]
private Workbook _SaveOpenWorkbook(Application App, string FileName)
{
// Opens the workbook through Excel interop with defaults for every optional argument; any
// exception is swallowed and null is returned.
Workbook aAY = null;
try
{
aAY = App.Workbooks.Open(FileName, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
}
catch
{
}
return aAY;
}

internal static void ReleaseComObject(params object[] objs)
{
if (objs == null)
{
return;
}
for (int i = 0; i < objs.Length; i++)
{
object obj = objs[i];
try
{
if (obj != null)
{
// Repeats the release until the reference count reaches zero so no interop reference stays held;
// failures are ignored.
while (Marshal.ReleaseComObject(obj) > 0)
{
}
}
}
catch
{
}
finally
{
obj = null;
}
}
}

private void Load_ComboBoxList_LockSys(MyForm_Worker Worker)
{
// The null entry stands for "no lock system"; one new, unstored record per system type follows,
// then every stored lock system.
MyList<MyRecMain_LockSys> myList = new MyList<MyRecMain_LockSys>();
myList.Add(null);
foreach (SystemType current in MySysInfo.GetList(MyLocation.Current.SysInfoFlag_Location, SystemType.Undefined))
{
myList.Add(DbM_Cluster.M.NewRec_LockSys(current, StuPlanningType.Conventional));
}
foreach (MyRecMain_LockSys current2 in DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys, Worker))
{
if (Worker.p_IsCancellationPending)
{
// On cancel the combo list is left untouched, keeping its previous entries.
return;
}
myList.Add(current2);
}
myList.SortExt(new MyComparer_WithDelegate<MyRecMain_LockSys>(delegate(MyRecMain_LockSys A, MyRecMain_LockSys B)
{
int result;
string text;
if (A == null)
{
result = 0;
text = string.Empty;
}
else if (A.p_ID == 0)
{
result = 1;
text = MyFldValues.GetDispText(A.p_SysType);
}
else
{
result = 2;
text = MyFldValues.GetDispText(A.p_DisplayText);
}
int value;
string value2;
if (B == null)
{
value = 0;
value2 = string.Empty;
}
else if (B.p_ID == 0)
{
value = 1;
value2 = MyFldValues.GetDispText(B.p_SysType);
}
else
{
value = 2;
value2 = MyFldValues.GetDispText(B.p_DisplayText);
}
int num = result.CompareTo(value);
return (num == 0) ? text.CompareTo(value2) : num;
}));
m_List_ComboBox_LockSys.Clear();
foreach (MyRecMain_LockSys current3 in myList)
{
m_List_ComboBox_LockSys.Add(new MyComboBoxItem(current3, MyGridInfo_ImpLoadExcel.GetComboBoxText_LockSys(current3)));
}
}

private void _Add_Guid(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
{
// Records sharing a Guid are gathered in one list instead of replacing each other.
Guid value = Rec.GetValue<Guid>(m_Tbl.p_Fld_Guid);
MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB> value2;
if (m_Dict_Guid.TryGetValue(value, out value2))
{
value2.Add(Rec);
}
else
{
m_Dict_Guid.Add(value, new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>(Rec));
}
}

private void _TryPopulateDict_Guid(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
{
if (m_UseDict_Guid)
{
_Add_Guid(Rec);
}
}

private void _Add_Unique(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
{
string text = Rec.GetText_Disp(m_Col_Unique.m_Fld);
// Records with a blank unique value are never indexed, so no blank cell can match them.
if (!string.IsNullOrWhiteSpace(text))
{
MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB> value;
if (m_Dict_Unique.TryGetValue(text, out value))
{
value.Add(Rec);
}
else
{
m_Dict_Unique.Add(text, new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>(Rec));
}
}
}

private void _TryPopulateDict_Unique(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, MyForm_Worker Worker)
{
if (m_UseDict_Unique)
{
bool flag;
// When the unique column is the Guid field, every record is indexed and the suiting-type and
// lock-system checks happen later in Analyse.
if (m_Col_Unique != null && m_Col_Unique.m_Fld == m_Tbl.p_Fld_Guid)
{
flag = true;
}
else
{
// Suiting tables index only records of their own suiting type.
switch (m_Tbl.p_TblID)
{
case TblID_Main.CylSuiting:
flag = ((MyRecMain_Suiting)Rec).p_IsCylSuiting;
break;
case TblID_Main.KeySuiting:
flag = ((MyRecMain_Suiting)Rec).p_IsKeySuiting;
break;
default:
flag = true;
break;
}
if (flag)
{
switch (m_Tbl.p_TblID)
{
case TblID_Main.Key:
case TblID_Main.Cyl:
case TblID_Main.KeySuiting:
case TblID_Main.CylSuiting:
{
// Key, Cyl and suiting imports need a lock system. An unstored one (p_ID 0) owns no records, so
// nothing is indexed and all rows become New.
if (m_LockSys == null)
{
throw new Exception();
}
if (m_LockSys.p_ID == 0)
{
flag = false;
}
else
{
MyRecMain_LockSys myRecMain_LockSys = Rec.GetForeignRec(MyTblMain.p_LockSys) as MyRecMain_LockSys;
// Only records of the chosen lock system are indexed, so rows never match records of other lock
// systems.
flag = myRecMain_LockSys != null && myRecMain_LockSys.p_ID == m_LockSys.p_ID;
}
break;
}
}
}
}
if (flag)
{
_Add_Unique(Rec);
}
}
}

public MyGridData NewGridData()
{
MyList<MyGridRowBase> myList = new MyList<MyGridRowBase>();
MyList<MyGridColumnBase> myList2;
// Six extra rows with indices -6 to -1 lead the data rows. For example, 3 sheet rows give 9 grid
// rows.
foreach (int current in new int[] { -6, -5, -4, -3, -2, -1 })
{
myList.Add(MyGridRow_ImpLoadExcel.New(current));
}
for (int num = 0; num < m_List_Rows.Count; num++)
{
myList.Add(MyGridRow_ImpLoadExcel.New(num));
}
myList2 = new MyList<MyGridColumnBase>();
// At least five columns are shown even when the sheet has fewer.
for (int num = 0; num < Math.Max(m_List_Cols.Count, 5); num++)
{
myList2.Add(MyGridCol_ImpLoadExcel.New(this, num));
}
return new MyGridData(myList, myList2, (IComparer<MyGridRowBase>)null, GridDataInitFlag.BitArray);
}

private void _DisplayGridData(MyGrid Grid, ImpExpStep Step, MyImpExpResult Result)
{
MyGridData data;
switch (Step)
{
case ImpExpStep.Load_Leave:
if (Result.p_Result != ImpExpResult.OK)
{
// The load grid is only built for a successful load.
throw new Exception();
}
data = NewGridData();
break;
case ImpExpStep.Analyse_Leave:
case ImpExpStep.Import_Leave:
{
MyList<MyGridRow_ImpExpInfo> myList = new MyList<MyGridRow_ImpExpInfo>();
// Row errors and hints only count at Analyse_Leave; at Import_Leave the summary uses the OK texts
// and image.
bool flag = Step == ImpExpStep.Analyse_Leave && HasAnyRowError();
bool flag2 = Step == ImpExpStep.Analyse_Leave && HasAnyRowHint();
Image image;
string imgText;
string text;
GridColumnFlag flags;
// Errors take precedence over hints; both show the "double click for details" text and marked
// column.
if (flag)
{
imgText = m_Data.GetText_Step(ImpExpResult.Error, Step);
image = Resources.Stop_16x16;
text = MyCult.GetStr(StrID.DblClk_ForDetails);
flags = GridColumnFlag.Marked_B;
}
else if (flag2)
{
imgText = m_Data.GetText_Step(ImpExpResult.Error, Step);
image = Resources.Warning1_16x16;
text = MyCult.GetStr(StrID.DblClk_ForDetails);
flags = GridColumnFlag.Marked_B;
}
else
{
imgText = m_Data.GetText_Step(ImpExpResult.OK, Step);
image = Resources.OK_16x16;
text = MyCult.GetStr(StrID.OK);
flags = GridColumnFlag.Marked_A;
}
int myInt = m_List_Rows.Count((MyImpExcel_Row x) => x.m_Mode == ImpExcel_RowMode.Ignored);
int myInt2 = m_List_Rows.Count((MyImpExcel_Row x) => x.m_Mode == ImpExcel_RowMode.New);
int myInt3 = m_List_Rows.Count((MyImpExcel_Row x) => x.m_Mode == ImpExcel_RowMode.Upd);
// Builds the single summary row. The count excludes the header row, and the Ignored cell is
// highlighted when any row was ignored.
MyGridRow_ImpExpInfo item = new MyGridRow_ImpExpInfo(new string[7]
{
text,
m_Tbl.p_TextPlural,
HasSrcTitle ? (m_List_Rows.Count - 1).ToString() : m_List_Rows.Count.ToString(),
(m_Col_Unique != null) ? m_Col_Unique.m_Fld.p_Text_AorB : string.Empty,
myInt.ToString(),
myInt2.ToString(),
myInt3.ToString()
}, new Image[7]
{
image,
null,
null,
null,
null,
null,
null
}, (bool[])null, new bool[7]
{
false,
false,
false,
false,
myInt != 0,
false,
false
}, (object)null);
myList.Add(item);
MyList<MyGridCol_ImpExpInfo> list = new MyList<MyGridCol_ImpExpInfo>(new MyGridCol_ImpExpInfo[]
{
MyGridCol_ImpExpInfo.New_Result(0, imgText, flags),
new MyGridCol_ImpExpInfo(1, MyCult.GetStr(StrID.Module)),
new MyGridCol_ImpExpInfo(2, MyCult.GetStr(StrID.Count), true),
new MyGridCol_ImpExpInfo(3, MyCult.GetStr(StrID.ID_Fld)),
new MyGridCol_ImpExpInfo(4, 70, MyCult.GetStr(StrID.Ignored), true, myInt != 0),
new MyGridCol_ImpExpInfo(5, 70, MyCult.GetStr(StrID.New), true),
new MyGridCol_ImpExpInfo(6, 70, MyCult.GetStr(StrID.Synch), true)
});
data = m_Data.NewGridData(list, myList);
break;
}
default:
throw new Exception();
}
Grid.QuickLoad(data, GridFlag.AllowAllZoom | GridFlag.UseHeaderX2_W | GridFlag.IsRO);
}

public void DisplayGridData(MyGrid Grid, ImpExpStep Step, MyImpExpResult Result)
{
// An Error result gets this grid only at Import_Leave and an OK result at the three leave steps;
// every other case falls back to m_Data's base display.
switch (Result.p_Result)
{
case ImpExpResult.Error:
if (Step == ImpExpStep.Import_Leave)
{
_DisplayGridData(Grid, Step, Result);
return;
}
break;
case ImpExpResult.OK:
switch (Step)
{
case ImpExpStep.Analyse_Leave:
case ImpExpStep.Import_Leave:
case ImpExpStep.Load_Leave:
_DisplayGridData(Grid, Step, Result);
return;
}
break;
}
m_Data.DisplayGridData_Base(Grid, Step, Result);
}

public LayoutID GetLayID_FirstOption()
{
return LayoutID.Import_Option_Excel_Module;
}

public object Job_Load(MyForm_Worker Worker)
{
// Each job passes its worker method with the state, steps and final stage to m_Data.Job; the three
// differ only in these values.
return m_Data.Job(LayoutID.Import_Info, ImpExpState.Load_Running, ImpExpStep.Load_Enter, ImpExpStep.Load_Leave, ImpExpStage.Load_Done, Load, 1000L, Worker);
}

public object Job_Analyse(MyForm_Worker Worker)
{
return m_Data.Job(LayoutID.Import_Info, ImpExpState.Analyse_Running, ImpExpStep.Analyse_Enter, ImpExpStep.Analyse_Leave, ImpExpStage.Analyse_Done, Analyse, 2000L, Worker);
}

public object Job_Import(MyForm_Worker Worker)
{
return m_Data.Job(LayoutID.Import_Info, ImpExpState.Import_Running, ImpExpStep.Import_Enter, ImpExpStep.Import_Leave, ImpExpStage.ImpExp_Done, Import, 2000L, Worker);
}

private MyImpExpResult Analyse(MyForm_Worker Worker)
{
// Column roles are found again on each run; if several columns fit one role, the last one wins.
m_Col_Guid = null;
m_Col_Unique = null;
m_Col_UniqueSuitingA = null;
m_Col_UniqueSuitingB = null;
m_Col_Article = null;
foreach (MyImpExcel_Col current in m_List_Cols.Where((MyImpExcel_Col x) => x.m_Type != DestFldType.Ignore))
{
if (current.m_Fld.p_IsGuid)
{
m_Col_Guid = current;
}
if (current.m_Type == DestFldType.Unique)
{
m_Col_Unique = current;
}
if (!m_Tbl.p_IsKeyOrCyl)
{
continue;
}
switch (current.m_Fld.p_FldID)
{
case FldID_Main.Key_Suiting_VirtDisp:
case FldID_Main.Cyl_Suiting_VirtDispA:
m_Col_UniqueSuitingA = current;
break;
case FldID_Main.Cyl_Suiting_VirtDispB:
m_Col_UniqueSuitingB = current;
break;
case FldID_Main.Key_Article_VirtDisp:
case FldID_Main.Cyl_Article_VirtDisp:
m_Col_Article = current;
break;
}
}
// Old dictionary contents from an earlier analysis would cause wrong matches, so both are emptied.
m_Dict_Unique.Clear();
m_Dict_Guid.Clear();
switch (m_Tbl.p_TblID)
{
case TblID_Main.CylSuiting:
m_Fld_SuitingType = MyFldMain.Get(FldID_Main.CylSuiting_Type);
m_Fld_LockSys = MyFldMain.Get(FldID_Main.LockSys_Number);
break;
case TblID_Main.Cyl:
case TblID_Main.Key:
m_Fld_SuitingType = null;
m_Fld_LockSys = MyFldMain.Get(FldID_Main.LockSys_Number);
break;
case TblID_Main.KeySuiting:
m_Fld_SuitingType = MyFldMain.Get(FldID_Main.KeySuiting_Type);
m_Fld_LockSys = MyFldMain.Get(FldID_Main.LockSys_Number);
break;
default:
m_Fld_SuitingType = null;
m_Fld_LockSys = null;
break;
}
m_UseDict_Guid = (m_UseDict_Unique = false);
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
// Two dictionaries of sheet rows, keyed by Guid text and by unique text, find values repeated
// inside the sheet itself.
using (MyDictionary<string, MyList<MyImpExcel_Row>> myDictionary = new MyDictionary<string, MyList<MyImpExcel_Row>>())
{
using (MyDictionary<string, MyList<MyImpExcel_Row>> myDictionary2 = new MyDictionary<string, MyList<MyImpExcel_Row>>())
{
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
MyImpExcel_Row myImpExcel_Row = m_List_Rows[num];
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
foreach (MyImpExcel_Col current in m_List_Cols.FindAll((MyImpExcel_Col x) => x.m_Type != DestFldType.Ignore))
{
string str;
object obj;
// A cell that fails conversion gets a hint below; the Guid and unique dictionaries only take
// converted values.
bool flag = myImpExcel_Row.TryConvertFromString(current, out str, out obj);
if (current == m_Col_Guid)
{
if (flag)
{
MyList<MyImpExcel_Row> value;
if (myDictionary.TryGetValue(str, out value))
{
value.Add(myImpExcel_Row);
}
else
{
myDictionary.Add(str, new MyList<MyImpExcel_Row>(myImpExcel_Row));
}
}
}
else if (current == m_Col_Unique)
{
// A blank unique value counts as a failure, since it could never be matched.
flag = flag && !string.IsNullOrWhiteSpace(str);
if (flag)
{
MyList<MyImpExcel_Row> value2;
if (myDictionary2.TryGetValue(str, out value2))
{
value2.Add(myImpExcel_Row);
}
else
{
myDictionary2.Add(str, new MyList<MyImpExcel_Row>(myImpExcel_Row));
}
}
}
if (flag)
{
continue;
}
// A bad unique cell ignores the whole row; a bad cell in any other column only adds a hint.
if (current == m_Col_Unique)
{
myImpExcel_Row.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Src_Fld_Unique, current.m_Fld));
myImpExcel_Row.m_Mode = ImpExcel_RowMode.Ignored;
}
else
{
myImpExcel_Row.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Src_Fld, current.m_Fld));
}
}
}
// All rows sharing a repeated value are ignored, not just the later ones: two rows with "K1" are
// both dropped.
foreach (MyList<MyImpExcel_Row> item in myDictionary2.Values.Where((MyList<MyImpExcel_Row> x) => x.Count > 1))
{
item.ForEach(delegate(MyImpExcel_Row x)
{
x.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Src_Fld_Duplicate, m_Col_Unique.m_Fld));
x.m_Mode = ImpExcel_RowMode.Ignored;
});
}
foreach (MyList<MyImpExcel_Row> item in myDictionary.Values.Where((MyList<MyImpExcel_Row> x) => x.Count > 1))
{
item.ForEach(delegate(MyImpExcel_Row x)
{
x.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Src_Fld_Duplicate, m_Tbl.p_Fld_Guid));
x.m_Mode = ImpExcel_RowMode.Ignored;
});
}
}
}
// Without a unique column only the Guid dictionary may be needed; with one, both are built.
if (m_Col_Unique == null)
{
m_UseDict_Unique = false;
m_UseDict_Guid = m_Col_Guid != null;
}
else if (m_Col_Unique.m_Fld == m_Tbl.p_Fld_Guid)
{
m_UseDict_Unique = true;
m_UseDict_Guid = true;
}
else
{
m_UseDict_Unique = true;
m_UseDict_Guid = true;
}
if (m_UseDict_Guid || m_UseDict_Unique)
{
// Existing records are loaded once and indexed through both filters.
using (MyList<MyGridRowBase> myList3 = DbM_Cluster.M.LoadList_All(m_Tbl, Worker))
{
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB current2 in myList3)
{
_TryPopulateDict_Guid(current2);
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
_TryPopulateDict_Unique(current2, Worker);
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
}
}
}
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
MyImpExcel_Row myImpExcel_Row2 = m_List_Rows[num];
// Rows already ignored above keep their mode.
if (myImpExcel_Row2.m_Mode != ImpExcel_RowMode.Undefined)
{
continue;
}
if (m_Col_Unique == null)
{
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.New;
continue;
}
// Matches use the raw cell text, compared with the display text stored in m_Dict_Unique.
string text = myImpExcel_Row2.AccessFld(m_Col_Unique.m_Off);
MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB> value3;
if (!m_Dict_Unique.TryGetValue(text, out value3))
{
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.New;
continue;
}
// Several existing records with this value make the match ambiguous, so the row is ignored.
if (value3.Count > 1)
{
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.Ignored;
myImpExcel_Row2.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Dest_Fld_Duplicate, m_Col_Unique.m_Fld));
continue;
}
MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = value3[0];
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.Upd;
// Guid matches were indexed unfiltered, so the suiting type and lock system are checked here
// instead.
if (m_Col_Unique.m_Fld == m_Tbl.p_Fld_Guid)
{
switch (m_Tbl.p_TblID)
{
case TblID_Main.CylSuiting:
if (!((MyRecMain_Suiting)myRecB).p_IsCylSuiting)
{
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.Ignored;
myImpExcel_Row2.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Dest_SuitingType));
}
break;
case TblID_Main.KeySuiting:
if (!((MyRecMain_Suiting)myRecB).p_IsKeySuiting)
{
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.Ignored;
myImpExcel_Row2.Add_Error(new MyImpErr_Excel(ImpErrExcel.Hint_Dest_SuitingType));
}
break;
}
if (myImpExcel_Row2.m_Mode == ImpExcel_RowMode.Upd)
{
switch (m_Tbl.p_TblID)
{
case TblID_Main.Cyl:
case TblID_Main.Key:
case TblID_Main.KeySuiting:
case TblID_Main.CylSuiting:
{
if (m_LockSys == null)
{
throw new Exception();
}
MyRecMain_LockSys myRecMain_LockSys = myRecB.GetForeignRec(MyTblMain.p_LockSys) as MyRecMain_LockSys;
if (myRecMain_LockSys != null && myRecMain_LockSys.p_ID != m_LockSys.p_ID)
{
// A match in another lock system becomes a new record rather than an update of that record.
myImpExcel_Row2.m_Mode = ImpExcel_RowMode.New;
}
break;
}
}
}
}
if (myImpExcel_Row2.m_Mode == ImpExcel_RowMode.Upd)
{
myImpExcel_Row2.m_Rec = myRecB;
}
}
if (MyLimit.IsLimitTbl(m_Tbl))
{
// Counts New rows against the table limit; if it fails, the whole analysis ends with an error and
// no row is imported.
int recordsToAdd = m_List_Rows.Count((MyImpExcel_Row x) => x.m_Mode == ImpExcel_RowMode.New);
if (!MyLimit.CanAddRec(m_Tbl, recordsToAdd, false))
{
Add_Error(ImpErrExcel.Err_LimitReached, recordsToAdd);
return MyImpExpResult.m_Res_Error;
}
}
// Only row errors stop the import from being ready; hints do not.
return new MyImpExpResult(ImpExpResult.OK, HasAnyRowError() ? ImpExpState.Analyse_Done : ImpExpState.Import_ReadyToStart);
}

private MyImpExpResult Import(MyForm_Worker Worker)
{
// One timestamp is used for every imported record.
DateTime now = DateTime.Now;
for (int num = HasSrcTitle ? 1 : 0; num < m_List_Rows.Count; num++)
{
MyImpExcel_Row myImpExcel_Row = m_List_Rows[num];
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
switch (myImpExcel_Row.m_Mode)
{
case ImpExcel_RowMode.Ignored:
// Clearing the record makes the write step below skip this row.
myImpExcel_Row.m_Rec = null;
break;
case ImpExcel_RowMode.Upd:
break;
case ImpExcel_RowMode.New:
switch (m_Tbl.p_TblID)
{
case TblID_Main.Cyl:
case TblID_Main.Key:
case TblID_Main.KeySuiting:
case TblID_Main.CylSuiting:
{
if (m_LockSys == null)
{
throw new Exception();
}
if (m_LockSys.p_ID == 0)
{
// The lock system must be stored first so the new record can refer to its p_ID.
m_LockSys.InsertRec();
}
switch (m_Tbl.p_TblID)
{
case TblID_Main.KeySuiting:
case TblID_Main.CylSuiting:
myImpExcel_Row.m_Rec = DbM_Cluster.M.NewRec_Suiting(m_LockSys.p_ID, (m_Tbl.p_TblID == TblID_Main.KeySuiting) ? SuitingType.KeySuiting : SuitingType.CylSuiting);
break;
case TblID_Main.Key:
myImpExcel_Row.m_Rec = DbM_Cluster.M.NewRec_Key(m_LockSys.p_ID);
break;
case TblID_Main.Cyl:
myImpExcel_Row.m_Rec = DbM_Cluster.M.NewRec_Cyl(m_LockSys.p_ID);
break;
default:
throw new Exception();
}
break;
}
default:
myImpExcel_Row.m_Rec = DbM_Cluster.M.NewRec(m_Tbl);
break;
}
break;
default:
throw new Exception();
}
if (myImpExcel_Row.m_Rec != null)
{
myImpExcel_Row.m_Rec.SetValue(m_Tbl.p_Fld_ImportDate, now);
foreach (MyImpExcel_Col current in m_List_Cols.FindAll((MyImpExcel_Col x) => x.m_Type != DestFldType.Ignore))
{
string text;
object obj2;
// A cell that fails conversion is skipped, leaving the record's current value.
if (!myImpExcel_Row.TryConvertFromString(current, out text, out obj2))
{
continue;
}
if (current == m_Col_Guid)
{
// Updates never change the Guid. New rows take it only if no other record holds it, and Analyse
// turns m_UseDict_Guid on whenever a Guid column exists.
switch (myImpExcel_Row.m_Mode)
{
case ImpExcel_RowMode.Upd:
continue;
case ImpExcel_RowMode.New:
{
Guid key = (Guid)obj2;
if (!m_UseDict_Guid)
{
throw new Exception();
}
if (m_Dict_Guid.ContainsKey(key))
{
continue;
}
myImpExcel_Row.m_Rec.SetValue(m_Tbl.p_Fld_Guid, key);
m_Dict_Guid.Add(key, new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>(myImpExcel_Row.m_Rec));
continue;
}
default:
throw new Exception();
}
}
// Suiting columns link the key or cylinder to a suiting by the cell text on side A or B instead of
// setting a field.
if (current == m_Col_UniqueSuitingA)
{
IMyRecMain_KeyOrCyl rec = (IMyRecMain_KeyOrCyl)myImpExcel_Row.m_Rec;
MyRecMain_Suiting.Connect_Suiting(RecFlag.SideA, rec, false, obj2 as string);
}
else if (current == m_Col_UniqueSuitingB)
{
IMyRecMain_KeyOrCyl rightObjKey = (IMyRecMain_KeyOrCyl)myImpExcel_Row.m_Rec;
MyRecMain_Suiting.Connect_Suiting(RecFlag.SideB, rightObjKey, false, obj2 as string);
}
else if (current == m_Col_Article)
{
((IMyRecMain_KeyOrCyl)myImpExcel_Row.m_Rec).p_Article = obj2 as string;
}
else
{
myImpExcel_Row.m_Rec.SetValue(current.m_Fld, obj2);
}
}
// Each row is written as soon as all its columns are set; rows before a cancel stay written.
myImpExcel_Row.m_Rec.InsertOrUpdateRec();
}
}
// Terminate tells the job the import is complete.
return new MyImpExpResult(ImpExpResult.OK, ImpExpState.Terminate);
}
}
}
