using CommonClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KeyMagic.Sources.DataBase {

	/// <summary>
	/// Diese Klasse verwaltet eine Doppelblockadentabelle.
	/// Als Schlüssel für die Doppelblockadentabelle wird das Produkt vom Cylinderstruktur und Schließanlage verwendet.
	/// Die Doppelblockadentabelle besteht aus Listen der Datensätze aus Schließungen (Child) oder Schlüsseln (Parent) ihrer Schließanlage.
	/// Von der Form MyDictionary [ ProduktSchließanlageUndCylinderStruktur, MyList[ SchließungsID, MyRecMain_Unbekannte ] ]
	/// ZB wenn zwei gleiche Schließungen im Spiel sind: MyDictionary [ SK1.XK2, MyList[ 10068/Cyl, 10070/Cyl ] ]
	/// </summary>
	public static class MyUniqueSuiting {

		/// <summary>
		/// The outer key is the lock system ID. The inner dictionary maps each suiting ID to its
		/// cleaned structure and groups suitings whose structures are equal.
		/// </summary>
		private static MyDictionary<int, MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem>> m_Dict = new MyDictionary<int, MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem>>();

		/// <summary>
		/// Initialisiert die Tabelle der Doppelblockaden
		/// </summary>
		public static void Populate() {
			// Cleared first, so suitings removed since the last build do not remain.
			m_Dict.Clear();
			foreach (MyRecMain_LockSys lockSys in MyLockSys_Cache.GetList_LockSys()) {
				foreach (MyRecMain_Suiting recSuiting in MyLockSys_Cache.GetList(lockSys.p_ID, TblID_Main.Suiting)) {
					TryAdd(lockSys, recSuiting.p_ID, recSuiting.p_Struct, recSuiting.p_SuitingType);
				}
			}
		}

		private static TblID_Main SuitingType2TblID(SuitingType type) {
			// Key is tested before Cyl, so a type with both bits counts as a key suiting. A type
			// with neither bit throws.
			if ((type & SuitingType.Key) == SuitingType.Key) {
				return TblID_Main.KeySuiting;
			} else if ((type & SuitingType.Cyl) == SuitingType.Cyl) {
				return TblID_Main.CylSuiting;
			} else {
				throw new Exception();
			}
		}

		/// <summary>
		/// Bearbeitet einen neu eingefügten Datensatz
		/// </summary>
		public static void TryAdd(MyRecMain_LockSys recLockSys, int SuitingID, MyCont_Struct suitingStruct, SuitingType type) {
			if (!m_Dict.TryGetValue(recLockSys.p_ID, out MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem> dict)) {
				dict = new MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem>();
				m_Dict.Add(recLockSys.p_ID, dict);
			}
			// The structure is stored after CopyAndClean with the lock system's p_Stu and table.
			// Lookups must clean the same way, or equal structures will not match.
			dict.TryAdd(SuitingID, suitingStruct.CopyAndClean(recLockSys.p_Stu, SuitingType2TblID(type)), new MySuitingItem(SuitingID, type));
		}

		/// <summary>
		/// Bearbeitet einen gelöschten Datensatz.
		/// </summary>
		public static void TryRem(int LockSysID, int SuitingID) {
			// An unknown lock system or suiting ID is ignored.
			if (m_Dict.TryGetValue(LockSysID, out MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem> dict)) {
				dict.TryRem(SuitingID);
			}
		}

		/// <summary>
		/// bearbeitet einen geupdateten Datensatz
		/// </summary>
		public static void TryUpd(MyRecMain_LockSys recLockSys, int SuitingID, MyCont_Struct suitingStruct, SuitingType type) {
			// Creates the inner dictionary if it is missing, as TryAdd does, so an update for an
			// unseen lock system still registers.
			if (!m_Dict.TryGetValue(recLockSys.p_ID, out MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem> dict)) {
				dict = new MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem>();
				m_Dict.Add(recLockSys.p_ID, dict);
			}
			dict.TryUpd(SuitingID, suitingStruct.CopyAndClean(recLockSys.p_Stu, SuitingType2TblID(type)), new MySuitingItem(SuitingID, type));
		}

		/// <summary>
		/// Event-Handler für Datenbankänderungen
		/// </summary>
		public static void OnDbEvent(DbEventID ID, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec) {
			// Only records written to the Suiting table are tracked. If the lock system is not in
			// the cache, the event is skipped, and the table can lag until the next Populate.
			if (Rec.p_Tbl.p_TblID_Write == TblID_Main.Suiting) {
				if (Rec is MyRecMain_Suiting recSuiting) {
					if (MyLockSys_Cache.TryGet(recSuiting.p_LockSysID, out MyLockSys_CacheItem suggLockSystem)) {
						switch (ID) {
							case DbEventID.RecInsert:
								TryAdd(suggLockSystem.m_rec_locksys, recSuiting.p_ID, recSuiting.p_Struct, recSuiting.p_SuitingType);
								break;
							case DbEventID.RecUpdate:
								TryUpd(suggLockSystem.m_rec_locksys, recSuiting.p_ID, recSuiting.p_Struct, recSuiting.p_SuitingType);
								break;
							case DbEventID.RecDelete:
								TryRem(suggLockSystem.m_rec_locksys.p_ID, recSuiting.p_ID);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sucht in der Doppelblockadentabelle passende Liste der Gegenparts zu dem übergebenen Datensatz Tbl mit den Struktur der Schließung und gibt 
		/// die erste Blockadendefinition zurück.
		/// </summary>
		public static MyRecMain_Suiting TryGetSuiting_First(MyTblMain Tbl, MyRecMain_LockSys recLockSys, MyCont_Struct suitingStruct) {
			if (m_Dict.TryGetValue(recLockSys.p_ID, out MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem> dict)) {
				// A group may hold both key and cylinder suitings, so the items are filtered by
				// table. Null comes back when there is no match, when the table is neither
				// CylSuiting nor KeySuiting, or when the record is not in the cache.
				if (dict.TryGetKeyItemList(suitingStruct.CopyAndClean(recLockSys.p_Stu, Tbl.p_TblID), out MyList<MySuitingItem> list)) {
					MySuitingItem firstItem;
					switch (Tbl.p_TblID) {
						case TblID_Main.CylSuiting:
							firstItem = list.FirstOrDefault(i => MyFldValues.IsCylSuitingType(i.m_Type));
							break;
						case TblID_Main.KeySuiting:
							firstItem = list.FirstOrDefault(i => MyFldValues.IsKeySuitingType(i.m_Type));
							break;
						default:
							firstItem = null;
							break;
					}
					if (firstItem != null) {
						return DbM_Cluster.M.TryGetFromCache(MyTblMain.p_Suiting, firstItem.p_Key) as MyRecMain_Suiting;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Sucht in der Doppelblockadentabelle passende Liste der Schlösser der Schließanlage recLockSys mit dem Muster suitingStruct.
		/// </summary>
		public static MyList<MyRecMain_Suiting> TryGetSuiting_List(MyTblMain tbl, MyRecMain_LockSys recLockSys, MyCont_Struct suitingStruct) {
			MyList<MyRecMain_Suiting> list = new MyList<MyRecMain_Suiting>();
			if (m_Dict.TryGetValue(recLockSys.p_ID, out MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem> dict)) {
				// Items whose record is not in the cache are skipped. The result is never null,
				// only empty.
				if (dict.TryGetKeyItemList(suitingStruct.CopyAndClean(recLockSys.p_Stu, tbl.p_TblID), out MyList<MySuitingItem> lock_entry)) {
					IEnumerable<MySuitingItem> selectedSuiting;
					switch (tbl.p_TblID) {
						case TblID_Main.CylSuiting:
							selectedSuiting = lock_entry.Where(i => MyFldValues.IsCylSuitingType(i.m_Type));
							break;
						case TblID_Main.KeySuiting:
							selectedSuiting = lock_entry.Where(i => MyFldValues.IsKeySuitingType(i.m_Type));
							break;
						default:
							selectedSuiting = null;
							break;
					}
					if (selectedSuiting != null) {
						foreach (MySuitingItem item in selectedSuiting) {
							if (DbM_Cluster.M.TryGetFromCache(MyTblMain.p_Suiting, item.p_Key) is MyRecMain_Suiting recSuiting) {
								list.Add(recSuiting);
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Gibt TRUE zurück wenn die Struktur suitingStruct doppelt in der Blockadendefinition der Schließanlage lockSysID vorkommt
		/// </summary>
		public static bool HasDuplicate(TblID_Main tblID, int lockSysID, MyCont_Struct suitingStruct) {
			// An unknown lock system counts as having no duplicate.
			if (MyLockSys_Cache.TryGet(lockSysID, out MyLockSys_CacheItem lockSys)) {
				return HasDuplicate(tblID, lockSys.m_rec_locksys, suitingStruct);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Gibt TRUE zurück wenn die Struktur suitingStruct doppelt in der Blockadendefinition der Schließanlage recLockSys vorkommt
		/// </summary>
		public static bool HasDuplicate(TblID_Main tblID, MyRecMain_LockSys recLockSys, MyCont_Struct suitingStruct) {
			if (m_Dict.TryGetValue(recLockSys.p_ID, out MyDuplicateValuesDictionary<int, MyCont_Struct, MySuitingItem> dict)) {
				// The checked record is itself in the group, so a duplicate needs more than one
				// item of the same kind. Other tables return false.
				if (dict.TryGetKeyItemList(suitingStruct.CopyAndClean(recLockSys.p_Stu, tblID), out MyList<MySuitingItem> list)) {
					switch (tblID) {
						case TblID_Main.KeySuiting:
							return list.Count(x => MyFldValues.IsKeySuitingType(x.m_Type)) > 1;
						case TblID_Main.CylSuiting:
							return list.Count(x => MyFldValues.IsCylSuitingType(x.m_Type)) > 1;
						default:
							MyEnvironment.ShowDebugMsgBox();
							break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// löscht die ganze Doppelblockadentabelle
		/// </summary>
		public static void Clear() {
			m_Dict.Clear();
		}
	}

	/// <summary>
	/// Carries the suiting ID as the group key and the suiting type used to filter key from
	/// cylinder entries.
	/// </summary>
	class MySuitingItem : IMyKeyItem<int> {
		public MySuitingItem(int Key, SuitingType Type) {
			p_Key = Key;
			m_Type = Type;
		}

		/// <summary>
		/// serves as a key in the family dictionary
		/// </summary>
		public int p_Key { get; set; }
		/// <summary>
		/// the suiting type
		/// </summary>
		public SuitingType m_Type;
	}
}
