/*
 * Holds the state of a delete run. The rows selected in a grid are captured when the object is
 * built. DoDelete hands them to the cluster's block delete on the form's thread, which fills the
 * deleted-row list and a per-reason count of rows it kept. UpdateGrid then removes the deleted
 * rows from the grid, and GetMsg describes the current p_Stat. The status moves from
 * Waiting_ForStart to Working and then to a Done state.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using System;
using System.Text;

namespace KeyMagic.Sources.Dialogs {
	public class MyDlgData_Delete : IDisposable {
		public MyTblMain_Module p_Tbl { get; set; }
		public MyGrid p_Grid { get; set; }
		public DelStat p_Stat { get; set; }

		public MyList<MyGridRowBase> m_List_Delete;
		public MyList<MyGridRowBase> m_List_Deleted;
		public MyDictionary<DeleteState, int> m_Dict_DeleteState;

		public MyDlgData_Delete(MyTblMain_Module Tbl, MyGrid Grid) {
			p_Tbl = Tbl;
			p_Grid = Grid;
			// The selection is taken only once, here. With no grid the list is empty.
			m_List_Delete = (Grid == null) ? new MyList<MyGridRowBase>() : Grid.GetSelected();
			m_List_Deleted = new MyList<MyGridRowBase>();
			m_Dict_DeleteState = new MyDictionary<DeleteState, int>();
			p_Stat = DelStat.Waiting_ForStart;
		}

		/// <summary>
		/// Adds up the per-reason counts, for example Protect 2 and Key_ReservedOrIssued 1 give 3.
		/// </summary>
		public int p_CntNotDeleted {
			get {
				int Cnt = 0;
				foreach (int n in m_Dict_DeleteState.Values) Cnt += n;
				return Cnt;
			}
		}

		public object DoDelete(MyForm Form, MyForm_Worker Worker) {
			p_Stat = DelStat.Working;
			m_List_Deleted.Clear();
			// Both result collections are cleared so a repeated run does not add to the previous
			// counts.
			m_Dict_DeleteState.Clear();
			try {
				if (MyForm_Worker.IsCancellationPending(Worker)) {
					p_Stat = DelStat.Done_Cancled;
					// The status enum is returned boxed, as the worker's result object.
					return p_Stat;
				}
				Form.ThreadSave(() => DbM_Cluster.M.BlockDelete_ById(DelFlag.None, m_List_Delete, m_Dict_DeleteState, m_List_Deleted));
				// Any entry in the reason dictionary makes the result Done_Error, even if other
				// rows were deleted. An exception also ends in Done_Error.
				p_Stat = (m_Dict_DeleteState.Count == 0) ? DelStat.Done_OK : DelStat.Done_Error;
			}
			catch (Exception) {
				p_Stat = DelStat.Done_Error;
			}
			return p_Stat;
		}

		public void UpdateGrid() {
			if (p_Grid != null && m_List_Deleted.Count > 0) {
				// A copy of the deleted list is passed, so m_List_Deleted keeps its rows.
				p_Grid.DeleteByRow(new MyList<MyGridRowBase>(m_List_Deleted));
				p_Grid.OnSelChanged();
				p_Grid.Refresh();
			}
		}

		public static string GetText(DeleteState State) {
			switch (State) {
			case DeleteState.Key_ReservedOrIssued: return MyCult.GetStr_Format("{0}: {1}", StrID.Key, StrID.NotDeleted);
			case DeleteState.Cyl_ReservedOrMounted: return MyCult.GetStr_Format("{0}: {1}", StrID.Cyl, StrID.NotDeleted);
			case DeleteState.LockSys_With_KeyCylSuiting: return MyCult.GetStr_Format("{0}: {1}", StrID.LockSys, StrID.RecordsInUse);
			case DeleteState.Order_With_KeyCyl: return MyCult.GetStr_Format("{0}: {1}", StrID.Order, StrID.RecordsInUse);
			case DeleteState.Protect: return MyCult.GetStr(StrID.Rec_Protected_p);
			default: return State.ToString();
			}
		}

		public string GetMsg() {
			StringBuilder SB = new StringBuilder();
			switch (p_Stat) {
			case DelStat.Waiting_ForStart:
				SB.AppendFormat("{0}: {1} {2}", MyCult.GetStr(StrID.Delete), m_List_Delete.Count, (m_List_Delete.Count == 1) ? p_Tbl.GetText() : p_Tbl.GetText_Plural());
				break;
			case DelStat.Working:
				SB.Append(MyCult.GetStr_Dots(StrID.Delete));
				break;
			case DelStat.Done_Cancled:
				SB.Append(MyCult.GetStr(StrID.Cancel));
				break;
			case DelStat.Done_OK: case DelStat.Done_Error:
				// The text reads, for example, "Delete: 3 / 5", followed by one line per reason
				// with its count.
				SB.AppendFormat("{0}: {1} / {2}", MyCult.GetStr(StrID.Delete), m_List_Deleted.Count, m_List_Delete.Count);
				foreach (var e in m_Dict_DeleteState) {
					SB.AppendLine();
					SB.AppendFormat("{0} ({1})", GetText(e.Key), e.Value);
				}
				break;
			}
			return SB.ToString();
		}

		public void Dispose() {
			m_List_Delete.Clear();
			m_List_Deleted.Clear();
		}
	}
}
