/*
 * Reads the used range of the active sheet of an Excel file through Office interop into string
 * rows, then names the columns A, B, … and loads the lock-system list. The row, column and error
 * lists are cleared first, so each call starts fresh. Failures are recorded with Add_Error and end
 * with an error result. Cancellation is checked before each row and again at the end.
 */
using System;
using System.Reflection;
using CommonClasses;
using KeyMagic.Threading;
using Microsoft.Office.Interop.Excel;

namespace KeyMagic.Sources
{
public partial class MyImport_Excel
{
private MyImpExpResult Load(MyForm_Worker Worker)
{
m_List_Rows.Clear();
m_List_Cols.Clear();
m_List_Err.Clear();
if (!m_Data.IsExcelInstalled())
{
Add_Error(ImpErrExcel.Err_NotInstalled);
return MyImpExpResult.m_Res_Error;
}
Application application = null;
Workbook workbook = null;
Worksheet worksheet = null;
Range range = null;
try
{
application = new Application();
workbook = _SaveOpenWorkbook(application, m_Data.p_FileName);
if (workbook == null)
{
Add_Error(ImpErrExcel.Err_FileType);
return MyImpExpResult.m_Res_Error;
}
worksheet = (Worksheet)workbook.ActiveSheet;
range = worksheet.UsedRange;
object value = range.Value2;
object[,] array = value as object[,];
// Value2 of a single-cell range is a scalar, not an array. It is wrapped in a 1-based 1×1 array so
// that the loop below handles both cases the same way.
if (array == null && value != null)
{
array = (object[,])Array.CreateInstance(typeof(object), new int[] { 1, 1 }, new int[] { 1, 1 });
array[1, 1] = value;
}
if (array == null)
{
Add_Error(ImpErrExcel.Err_FileEmpty);
return MyImpExpResult.m_Res_Error;
}
// The bounds are read from the array instead of assumed, because interop arrays are usually
// 1-based.
int rowBase = array.GetLowerBound(0);
int colBase = array.GetLowerBound(1);
int colCount = array.GetLength(1);
for (int num = 0; num < array.GetLength(0); num++)
{
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
string[] array2 = new string[colCount];
bool flag = false;
for (int num2 = 0; num2 < colCount; num2++)
{
array2[num2] = Convert.ToString(array[rowBase + num, colBase + num2]) ?? string.Empty;
flag = flag || !string.IsNullOrWhiteSpace(array2[num2]);
}
// Rows where every cell is null or whitespace are skipped, so the indexes in m_List_Rows can
// differ from the sheet's row numbers.
if (flag)
{
m_List_Rows.Add(new MyImpExcel_Row(array2));
}
}
if (m_List_Rows.Count == 0)
{
Add_Error(ImpErrExcel.Err_FileEmpty);
return MyImpExpResult.m_Res_Error;
}
for (int num3 = 0; num3 < colCount; num3++)
{
m_List_Cols.Add(new MyImpExcel_Col(num3, _GetColumnName(num3)));
}
workbook.Close(false);
}
finally
{
// This runs on every early return and on exceptions, so Excel is quit and the COM objects are
// released in each case.
if (application != null)
{
application.Quit();
}
ReleaseComObject(range, worksheet, workbook, application);
}
// This runs only after Excel has been closed and released.
Load_ComboBoxList_LockSys(Worker);
if (Worker.p_IsCancellationPending)
{
return MyImpExpResult.m_Res_Cancelled;
}
return new MyImpExpResult(ImpExpResult.OK, ImpExpState.Options_ReadyToDisplay);
}

private static string _GetColumnName(int Off)
{
string text = string.Empty;
// Bijective base 26: Off 0 gives "A" and Off 25 gives "Z". Off 27 gives num 28, which yields 'B';
// then num becomes 1, which yields 'A', so the result is "AB".
for (int num = Off + 1; num > 0; num = (num - 1) / 26)
{
text = (char)('A' + (num - 1) % 26) + text;
}
return text;
}
}
}
