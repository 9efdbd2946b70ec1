/*
 * Caches the sort-key and matrix records of the main database, one per lock-system ID, and hands
 * out successive sort keys and matrix IDs from them during an import. The constructor loads both
 * tables into static dictionaries, and OnDbEvent adds records that are inserted later.
 * GetNextSortKey and GetNextMxID advance the cached counters in memory only.
 * ExecuteBlockSortKeyAndMatrix writes every cached record back in one block and suppresses event
 * handling while it runs. Dispose nulls both dictionaries, after which inserts are no longer
 * cached.
 */
using System.Data;
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
	public class MyDdaImport: MyDbMaster<TblID_Main, FldID_Main>.MyDDA
	{
		/// <summary>
		/// Static, so every instance shares these: constructing a new instance reloads and replaces
		/// both dictionaries. They are keyed by p_LockSysID.
		/// </summary>
		static MyDictionary<int,MyRecMain_SortKey> dictSortKey;
		static MyDictionary<int,MyRecMain_Matrix> dictMatrix;
		public MyDdaImport( DbM db )
			: base( db )
		{
			dictSortKey = new MyDictionary<int,MyRecMain_SortKey>();
			// TryAdd keeps the first record for a lock-system ID and drops any later duplicate.
			foreach ( MyDbMaster<TblID_Main, FldID_Main>.MyRecB r in db.LoadList_All( MyTblMain.p_SortKey ) )
				TryAddSortKey( (MyRecMain_SortKey)r );
			dictMatrix = new MyDictionary<int,MyRecMain_Matrix>();
			foreach ( MyDbMaster<TblID_Main, FldID_Main>.MyRecB r in db.LoadList_All( MyTblMain.p_Matrix ) )
				TryAddMatrix( (MyRecMain_Matrix)r );
		}
		static void TryAddSortKey( MyRecMain_SortKey recSortKey )
		{
			// Null after Dispose, so inserts reported through OnDbEvent are then ignored.
			if ( dictSortKey == null )
				return;
			dictSortKey.TryAdd( recSortKey.p_LockSysID, recSortKey );
		}
		static void TryAddMatrix( MyRecMain_Matrix recMatrix )
		{
			if ( dictMatrix == null )
				return;
			dictMatrix.TryAdd( recMatrix.p_LockSysID, recMatrix );
		}
		public void Dispose()
		{
			this.Db = null;
			dictSortKey = null;
			dictMatrix = null;
		}
		public static void OnDbEvent( DbEventID id, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec )
		{
			// Set only while ExecuteBlockSortKeyAndMatrix runs its own save, so events raised by
			// that save do not feed back into the caches.
			if ( inSaveBlock )
				return;
			TblID_Main TblID = rec.p_Tbl.p_TblID;
			switch ( TblID )
			{
				case TblID_Main.SortKey:
					MyRecMain_SortKey recSortKey = (MyRecMain_SortKey)rec;
					switch ( id )
					{
						case DbEventID.RecInsert:
							TryAddSortKey( recSortKey );
							break;
						case DbEventID.RecUpdate:
						case DbEventID.RecDelete:
							CommonClasses.MyEnvironment.ShowDebugMsgBox( "wop! here we have a problem. This should not happen" );
							break;
					}
					break;
				case TblID_Main.Matrix:
					MyRecMain_Matrix recMatrix = (MyRecMain_Matrix)rec;
					switch ( id )
					{
						case DbEventID.RecInsert:
							TryAddMatrix( recMatrix );
							break;
						case DbEventID.RecUpdate:
						case DbEventID.RecDelete:
							CommonClasses.MyEnvironment.ShowDebugMsgBox( "wop! here we have a problem. This should not happen" );
							break;
					}
					break;
			}
		}
		public string GetNextSortKey( MyTblMain tbl, int lockSysID )
		{
			// Key and cylinder tables share the sort key stored under lock-system ID 0, whatever
			// ID the caller passes.
			if ( tbl.p_IsKeyOrCyl )
				lockSysID = 0;
			FldID_Main FldID = ( (DbM)this.Db ).GetSortKeyFld( tbl );
			if ( FldID == FldID_Main.Undefined_Undefined )
			{
				MyEnvironment.ShowDebugMsgBox( "SortKeyFld undefined" );
				return string.Empty;
			}
			MyRecMain_SortKey rec;
			// Without a cached record for this ID the caller gets an empty string after the debug
			// message.
			if ( dictSortKey.TryGetValue( lockSysID, out rec ) == false )
			{
				MyEnvironment.ShowDebugMsgBox( "SortKey undefined" );
				return string.Empty;
			}
			string Result;
			// Reads the current key from the field chosen for this table, derives the next one
			// with MyUserSort.After and stores it back in the cached record; the database sees it
			// only when ExecuteBlockSortKeyAndMatrix runs.
			Result = rec.GetValue<string>( FldID );
			Result = MyUserSort.After( Result );
			rec.SetValue<string>( FldID, Result );
			return Result;
		}
		public int GetNextMxID( MyTblMain tbl, int lockSysID )
		{
			// -1 is returned for non-suiting tables, for a missing matrix record and for any
			// suiting table other than CylSuiting or KeySuiting.
			int Result = -1;
			if ( tbl.p_IsKeyOrCylSuiting == false )
				return Result;
			MyRecMain_Matrix rec;
			if ( dictMatrix.TryGetValue( lockSysID, out rec ) == false )
			{
				MyEnvironment.ShowDebugMsgBox( "Matrix undefined" );
				return Result;
			}
			// Cylinder and key suiting keep separate counters, each post-incremented: if
			// p_NextMxID_C is 5, this call returns 5 and leaves 6 for the next call.
			switch ( tbl.p_TblID )
			{
				case TblID_Main.CylSuiting:
					Result = rec.p_NextMxID_C;
					rec.p_NextMxID_C = Result + 1;
					break;
				case TblID_Main.KeySuiting:
					Result = rec.p_NextMxID_K;
					rec.p_NextMxID_K = Result + 1;
					break;
			}
			return Result;
		}
		static bool inSaveBlock;
		public void ExecuteBlockSortKeyAndMatrix()
		{
			// Queues every cached record, changed or not, with UpdFlag.None before the block is
			// executed.
			foreach ( MyRecMain_SortKey rec in dictSortKey.Values )
				this.AddBlockItem( rec, UpdFlag.None );
			foreach ( MyRecMain_Matrix rec in dictMatrix.Values )
				this.AddBlockItem( rec, UpdFlag.None );
			try
			{
				inSaveBlock = true;
				this.Db.ExecuteBlock( this.dict );
			}
			catch
			{
				throw;
			}
			finally
			{
				// Reset in finally so that events are processed again even when ExecuteBlock
				// throws.
				inSaveBlock = false;
			}
		}
	}
}
