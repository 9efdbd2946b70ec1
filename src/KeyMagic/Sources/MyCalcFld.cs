/*
 * Keeps running totals for computed display fields, updated incrementally as Key and Cylinder
 * records of the main database are inserted, updated or deleted. OnDbEvent routes each change to
 * an insert, update or delete handler. These handlers adjust aggregate entries keyed by person,
 * building, order, suiting and Epos IDs, and keep a per-record snapshot of the values last
 * applied. Updates depend on that snapshot: they subtract the old contribution from the old parent
 * entries, add the new one, then overwrite the snapshot. GetDispText and the GetConCnt_ methods
 * only read these totals, and Clear empties snapshots and totals together.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System;

namespace KeyMagic.Sources
{
	public static class MyCalcFld
	{
		/// <summary>
		/// Snapshot per key record ID of the parent IDs, status, quantity and deposit last added to
		/// the totals. Updates and deletes subtract exactly these values, so it must stay in step
		/// with the aggregate dictionaries.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Key> m_CalFldDict_Key = new MyDictionary<int, MyCalcFld_Key>();
		/// <summary>
		/// Same snapshot role for cylinder records, holding the building, the order, both suiting
		/// slots, the status, the quantity and both key quantities.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Cyl> m_CalFldDict_Cyl = new MyDictionary<int, MyCalcFld_Cyl>();
		/// <summary>
		/// Per person ID: summed key quantity and deposit, plus a count of linked keys, read by
		/// GetDispText and GetConCnt_Pers_Key.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Pers> m_CalFldDict_Pers = new MyDictionary<int, MyCalcFld_Pers>();
		/// <summary>
		/// Per building ID: summed cylinder quantity, summed key quantities A plus B, and a count
		/// of linked cylinders.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Build> m_CalFldDict_Build = new MyDictionary<int, MyCalcFld_Build>();
		/// <summary>
		/// Per order ID, shared by both record kinds: keys add to the key quantity, and cylinders
		/// add to the cylinder quantity.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Order> m_CalFldDict_Order = new MyDictionary<int, MyCalcFld_Order>();
		/// <summary>
		/// Key suitings and cylinder suitings use separate dictionaries, so the same suiting ID is
		/// totalled independently for keys and for cylinders.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Suiting> m_CalFldDict_KeySuiting = new MyDictionary<int, MyCalcFld_Suiting>();
		private static MyDictionary<int, MyCalcFld_Suiting> m_CalFldDict_CylSuiting = new MyDictionary<int, MyCalcFld_Suiting>();
		/// <summary>
		/// Per Epos ID quantity totals, fed only by key records.
		/// </summary>
		private static MyDictionary<int, MyCalcFld_Epos> m_CalFldDict_Epos = new MyDictionary<int, MyCalcFld_Epos>();

		/// <summary>
		/// メイン DB データに変更が生じたときにコールバックされてくる．
		/// </summary>
		public static void OnDbEvent(
			DbEventID ID,
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			// Only the Key and Cyl tables feed the totals; changes to any other table, and event
			// IDs other than update, insert and delete, are ignored. The casts rely on the
			// record's concrete type matching its table ID.
			switch (Rec.p_Tbl.p_TblID)
			{
				case TblID_Main.Key:
					switch (ID)
					{
						case DbEventID.RecUpdate: _Update_Key((MyRecMain_Key)Rec); break;
						case DbEventID.RecInsert: _Insert_Key((MyRecMain_Key)Rec); break;
						case DbEventID.RecDelete: _Delete_Key((MyRecMain_Key)Rec); break;
					}
					break;
				case TblID_Main.Cyl:
					switch (ID)
					{
						case DbEventID.RecUpdate: _Update_Cyl((MyRecMain_Cyl)Rec); break;
						case DbEventID.RecInsert: _Insert_Cyl((MyRecMain_Cyl)Rec); break;
						case DbEventID.RecDelete: _Delete_Cyl((MyRecMain_Cyl)Rec); break;
					}
					break;
			}
		}

		/// <summary>
		/// Adds one key's contribution to each parent it references and records its snapshot. An ID
		/// of zero means no parent, so that parent is skipped. If all four IDs are zero the method
		/// returns before storing a snapshot, so a later update of that key falls back to insertion
		/// and a later delete does nothing.
		/// </summary>
		static public void Insert_Key(int Key_ID, int Person_ID, int Order_ID, int Suiting_ID, int Epos_ID, int Quantity, float Deposit, Status Stat)
		{
			if (Person_ID == 0 && Order_ID == 0 && Suiting_ID == 0 && Epos_ID == 0) return;

			// The first key for a person creates the entry with a link count of 1; later keys add
			// quantity and deposit and bump the count. Example: keys of quantity 2 and 3 for
			// person 7 leave quantity 5 and count 2.
			if (Person_ID != 0)
			{
				MyCalcFld_Pers Val;
				if (m_CalFldDict_Pers.TryGetValue(Person_ID, out Val))
				{
					Val.m_Quantity += Quantity;
					Val.m_Deposit += Deposit;
					Val.m_ConCnt_Key++;
				}
				else m_CalFldDict_Pers.Add(Person_ID, new MyCalcFld_Pers(Quantity, Deposit, 1));
			}
			// The order's cylinder side is not touched here; Insert_Cyl passes its quantity in the
			// second constructor position instead.
			if (Order_ID != 0)
			{
				MyCalcFld_Order Val;
				if (m_CalFldDict_Order.TryGetValue(Order_ID, out Val))
				{
					Val.m_KeyQuantity += Quantity;
				}
				else m_CalFldDict_Order.Add(Order_ID, new MyCalcFld_Order(Quantity, 0));
			}
			// Only one suiting slot exists for keys (_Insert_Key fills it from SuitingA). It goes
			// to the key-side suiting dictionary together with the status.
			if (Suiting_ID != 0)
			{
				MyCalcFld_Suiting Val;
				if (m_CalFldDict_KeySuiting.TryGetValue(Suiting_ID, out Val))
				{
					Val.Increment(Stat, Quantity, 1);
				}
				else m_CalFldDict_KeySuiting.Add(Suiting_ID, new MyCalcFld_Suiting(Stat, Quantity, 1));
			}
			// Epos entries track quantity only; deposit and status do not reach them.
			if (Epos_ID != 0)
			{
				MyCalcFld_Epos Val;
				if (m_CalFldDict_Epos.TryGetValue(Epos_ID, out Val))
				{
					Val.Increment(Quantity);
				}
				else m_CalFldDict_Epos.Add(Epos_ID, new MyCalcFld_Epos(Quantity));
			}

			// 辞書に登録しておくと DbMaster.OnDbStrokeEvent() 呼び出し時に便利．
			m_CalFldDict_Key.Add(Key_ID, new MyCalcFld_Key(Person_ID, Order_ID, Suiting_ID, Epos_ID, Stat, Quantity, Deposit));
		}
		/// <summary>
		/// Unpacks a database key record into Insert_Key; the record's SuitingA field fills the
		/// single suiting slot.
		/// </summary>
		static private void _Insert_Key(MyRecMain_Key Key)
		{
			Insert_Key(Key.p_ID, Key.p_PersonID, Key.p_OrderID, Key.p_SuitingA_ID, Key.p_EposID, Key.p_Quantity, Key.p_Deposit, Key.p_Status);
		}
		/// <summary>
		/// Replaces a key's old contribution with its new one. With no snapshot the record is
		/// treated as new, and with an unchanged snapshot nothing happens. Each parent kind is
		/// handled the same way: for the same parent, adjust in place if a relevant value changed;
		/// for a different parent, remove from the old and add to the new. A missing parent entry
		/// only shows a debug message and skips that adjustment.
		/// </summary>
		static private void _Update_Key(MyRecMain_Key Key)
		{
			MyCalcFld_Key Val;
			if (m_CalFldDict_Key.TryGetValue(Key.p_ID, out Val))
			{
				if (Val.m_Person_ID != Key.p_PersonID ||
					 Val.m_Order_ID != Key.p_OrderID ||
					 Val.m_Suiting_ID != Key.p_SuitingA_ID ||
					 Val.m_Epos_ID != Key.p_EposID ||
					 Val.m_Stat != Key.p_Status ||
					 Val.m_Quantity != Key.p_Quantity ||
					 Val.m_Deposit != Key.p_Deposit)
				{
					// Same person: only the net change is applied, and the link count is
					// untouched. Example: quantity 3 to 5 and deposit 1.5 to 2.0 raise the
					// person's totals by 2 and 0.5.
					if (Val.m_Person_ID == Key.p_PersonID)
					{
						if (Key.p_PersonID != 0 && (Val.m_Quantity != Key.p_Quantity || Val.m_Deposit != Key.p_Deposit))
						{
							MyCalcFld_Pers x;
							if (m_CalFldDict_Pers.TryGetValue(Val.m_Person_ID, out x))
							{
								x.m_Quantity -= Val.m_Quantity;
								x.m_Deposit -= Val.m_Deposit;
								x.m_Quantity += Key.p_Quantity;
								x.m_Deposit += Key.p_Deposit;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: PersonID not found in _OnUpdate_Key()");
						}
					}
					else
					{
						// Person changed: the old person loses this key's old values and one link,
						// and the new person gains the new values and one link, being created if
						// absent. Example: a quantity-2 key moving from person 10 to person 20
						// takes 2 from 10 and adds 2 to 20.
						if (Val.m_Person_ID != 0)
						{
							MyCalcFld_Pers x;
							if (m_CalFldDict_Pers.TryGetValue(Val.m_Person_ID, out x))
							{
								x.m_Quantity -= Val.m_Quantity;
								x.m_Deposit -= Val.m_Deposit;
								x.m_ConCnt_Key--;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: PersonID not found in _OnUpdate_Key()");
						}
						if (Key.p_PersonID != 0)
						{
							MyCalcFld_Pers x;
							if (m_CalFldDict_Pers.TryGetValue(Key.p_PersonID, out x))
							{
								x.m_Quantity += Key.p_Quantity;
								x.m_Deposit += Key.p_Deposit;
								x.m_ConCnt_Key++;
							}
							else m_CalFldDict_Pers.Add(Key.p_PersonID, new MyCalcFld_Pers(Key.p_Quantity, Key.p_Deposit, 1));
						}
					}

					// Orders only sum quantity, so a deposit or status change alone leaves them
					// unchanged.
					if (Val.m_Order_ID == Key.p_OrderID)
					{
						if (Key.p_OrderID != 0 && (Val.m_Quantity != Key.p_Quantity))
						{
							MyCalcFld_Order x;
							if (m_CalFldDict_Order.TryGetValue(Val.m_Order_ID, out x))
							{
								x.m_KeyQuantity -= Val.m_Quantity;
								x.m_KeyQuantity += Key.p_Quantity;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: OrderID not found in _OnUpdate_Key()");
						}
					}
					else
					{
						if (Val.m_Order_ID != 0)
						{
							MyCalcFld_Order x;
							if (m_CalFldDict_Order.TryGetValue(Val.m_Order_ID, out x))
							{
								x.m_KeyQuantity -= Val.m_Quantity;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: OrderID not found in _OnUpdate_Key()");
						}
						if (Key.p_OrderID != 0)
						{
							MyCalcFld_Order x;
							if (m_CalFldDict_Order.TryGetValue(Key.p_OrderID, out x))
							{
								x.m_KeyQuantity += Key.p_Quantity;
							}
							else m_CalFldDict_Order.Add(Key.p_OrderID, new MyCalcFld_Order(Key.p_Quantity, 0));
						}
					}

					// Unlike the person and order branches, this condition also fires on a status
					// change alone, because the suiting entry receives the status with each
					// increment and decrement.
					if (Val.m_Suiting_ID == Key.p_SuitingA_ID)
					{
						if (Key.p_SuitingA_ID != 0 && (Val.m_Quantity != Key.p_Quantity || Val.m_Stat != Key.p_Status))
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_KeySuiting.TryGetValue(Val.m_Suiting_ID, out x))
							{
								x.Decrement(Val.m_Stat, Val.m_Quantity);
								x.Increment(Key.p_Status, Key.p_Quantity, 1);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnUpdate_Key()");
						}
					}
					else
					{
						if (Val.m_Suiting_ID != 0)
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_KeySuiting.TryGetValue(Val.m_Suiting_ID, out x))
							{
								x.Decrement(Val.m_Stat, Val.m_Quantity);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnUpdate_Key()");
						}
						if (Key.p_SuitingA_ID != 0)
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_KeySuiting.TryGetValue(Key.p_SuitingA_ID, out x))
							{
								x.Increment(Key.p_Status, Key.p_Quantity, 1);
							}
							else m_CalFldDict_KeySuiting.Add(Key.p_SuitingA_ID, new MyCalcFld_Suiting(Key.p_Status, Key.p_Quantity, 1));
						}
					}

					// Epos totals depend on quantity only, so a status or deposit change alone
					// does not touch them.
					if (Val.m_Epos_ID == Key.p_EposID)
					{
						if (Key.p_EposID != 0 && Val.m_Quantity != Key.p_Quantity)
						{
							MyCalcFld_Epos x;
							if (m_CalFldDict_Epos.TryGetValue(Val.m_Epos_ID, out x))
							{
								x.Decrement(Val.m_Quantity);
								x.Increment(Key.p_Quantity);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: EposID not found in _OnUpdate_Key()");
						}
					}
					else
					{
						if (Val.m_Epos_ID != 0)
						{
							MyCalcFld_Epos x;
							if (m_CalFldDict_Epos.TryGetValue(Val.m_Epos_ID, out x))
							{
								x.Decrement(Val.m_Quantity);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: EposID not found in _OnUpdate_Key()");
						}
						if (Key.p_EposID != 0)
						{
							MyCalcFld_Epos x;
							if (m_CalFldDict_Epos.TryGetValue(Key.p_EposID, out x))
							{
								x.Increment(Key.p_Quantity);
							}
							else m_CalFldDict_Epos.Add(Key.p_EposID, new MyCalcFld_Epos(Key.p_Quantity));
						}
					}


					// The snapshot is overwritten only after every branch above has read the old
					// values from it. Moving these assignments earlier would make the old parents
					// lose the new values instead of the old ones.
					Val.m_Person_ID = Key.p_PersonID;
					Val.m_Order_ID = Key.p_OrderID;
					Val.m_Suiting_ID = Key.p_SuitingA_ID;
					Val.m_Epos_ID = Key.p_EposID;
					Val.m_Stat = Key.p_Status;
					Val.m_Quantity = Key.p_Quantity;
					Val.m_Deposit = Key.p_Deposit;
				}
			}
			else _Insert_Key(Key);
		}
		/// <summary>
		/// TryRemove takes the snapshot out first, so a repeated delete, or a key that was never
		/// registered, does nothing. Each parent then loses exactly the snapshot's values. Parent
		/// entries are kept even when their totals fall to zero.
		/// </summary>
		static private void _Delete_Key(MyRecMain_Key Key)
		{
			MyCalcFld_Key Val;
			if (m_CalFldDict_Key.TryRemove(Key.p_ID, out Val))
			{
				if (Val.m_Person_ID != 0)
				{
					MyCalcFld_Pers x;
					if (m_CalFldDict_Pers.TryGetValue(Val.m_Person_ID, out x))
					{
						x.m_Quantity -= Val.m_Quantity;
						x.m_Deposit -= Val.m_Deposit;
						x.m_ConCnt_Key--;
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: PersonID not found in _OnDelete_Key()");
				}
				if (Val.m_Order_ID != 0)
				{
					MyCalcFld_Order x;
					if (m_CalFldDict_Order.TryGetValue(Val.m_Order_ID, out x))
					{
						x.m_KeyQuantity -= Val.m_Quantity;
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: OrderID not found in _OnDelete_Key()");
				}
				if (Val.m_Suiting_ID != 0)
				{
					MyCalcFld_Suiting x;
					if (m_CalFldDict_KeySuiting.TryGetValue(Val.m_Suiting_ID, out x))
					{
						x.Decrement(Val.m_Stat, Val.m_Quantity);
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnDelete_Key()");
				}
				if (Val.m_Epos_ID != 0)
				{
					MyCalcFld_Epos x;
					if (m_CalFldDict_Epos.TryGetValue(Val.m_Epos_ID, out x))
					{
						x.Decrement(Val.m_Quantity);
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: EposID not found in _OnDelete_Key()");
				}
			}
		}

		/// <summary>
		/// Cylinder counterpart of Insert_Key: the building, the order and both suiting slots
		/// receive the contribution. With all four IDs zero, no snapshot is stored.
		/// </summary>
		static public void Insert_Cyl(int Cyl_ID, int Build_ID, int Order_ID, int SuitingA_ID, int SuitingB_ID, int Quantity, int KeyQuantityA, int KeyQuantityB, Status Stat)
		{
			if (Build_ID == 0 && Order_ID == 0 && SuitingA_ID == 0 && SuitingB_ID == 0) return;

			// The building's key total is the sum of both key quantities. Example: KeyQuantityA 3
			// and KeyQuantityB 2 add 5, while the quantity and the cylinder count grow separately.
			if (Build_ID != 0)
			{
				MyCalcFld_Build Val;
				if (m_CalFldDict_Build.TryGetValue(Build_ID, out Val))
				{
					Val.m_Quantity += Quantity;
					Val.m_KeyQuantity += KeyQuantityA + KeyQuantityB;
					Val.m_ConCnt_Cyl++;
				}
				else m_CalFldDict_Build.Add(Build_ID, new MyCalcFld_Build(Quantity, KeyQuantityA + KeyQuantityB, 1));
			}
			if (Order_ID != 0)
			{
				MyCalcFld_Order Val;
				if (m_CalFldDict_Order.TryGetValue(Order_ID, out Val))
				{
					Val.m_CylQuantity += Quantity;
				}
				else m_CalFldDict_Order.Add(Order_ID, new MyCalcFld_Order(0, Quantity));
			}
			// Both suiting slots write to the cylinder-side dictionary independently. If
			// SuitingA_ID and SuitingB_ID are equal, say both 5, entry 5 is incremented twice for
			// this cylinder.
			if (SuitingA_ID != 0)
			{
				MyCalcFld_Suiting Val;
				if (m_CalFldDict_CylSuiting.TryGetValue(SuitingA_ID, out Val))
				{
					Val.Increment(Stat, Quantity, 1);
				}
				else m_CalFldDict_CylSuiting.Add(SuitingA_ID, new MyCalcFld_Suiting(Stat, Quantity, 1));
			}
			if (SuitingB_ID != 0)
			{
				MyCalcFld_Suiting Val;
				if (m_CalFldDict_CylSuiting.TryGetValue(SuitingB_ID, out Val))
				{
					Val.Increment(Stat, Quantity, 1);
				}
				else m_CalFldDict_CylSuiting.Add(SuitingB_ID, new MyCalcFld_Suiting(Stat, Quantity, 1));
			}

			// 辞書に登録しておくと DbMaster.OnDbStrokeEvent() 呼び出し時に便利．
			m_CalFldDict_Cyl.Add(Cyl_ID, new MyCalcFld_Cyl(Build_ID, Order_ID, SuitingA_ID, SuitingB_ID, Stat, Quantity, KeyQuantityA, KeyQuantityB));
		}
		/// <summary>
		/// Unpacks a database cylinder record into Insert_Cyl.
		/// </summary>
		static private void _Insert_Cyl(MyRecMain_Cyl Cyl)
		{
			Insert_Cyl(Cyl.p_ID, Cyl.p_BuildID, Cyl.p_OrderID, Cyl.p_SuitingA_ID, Cyl.p_SuitingB_ID, Cyl.p_Quantity, Cyl.p_KeyQuantityA, Cyl.p_KeyQuantityB, Cyl.p_Status);
		}
		/// <summary>
		/// Same scheme as _Update_Key, with the building, the order's cylinder side and the two
		/// suiting slots as parents.
		/// </summary>
		static private void _Update_Cyl(MyRecMain_Cyl Cyl)
		{
			MyCalcFld_Cyl Val;
			if (m_CalFldDict_Cyl.TryGetValue(Cyl.p_ID, out Val))
			{
				if (Val.m_Build_ID != Cyl.p_BuildID ||
					 Val.m_Order_ID != Cyl.p_OrderID ||
					 Val.m_SuitingA_ID != Cyl.p_SuitingA_ID ||
					 Val.m_SuitingB_ID != Cyl.p_SuitingB_ID ||
					 Val.m_Stat != Cyl.p_Status ||
					 Val.m_Quantity != Cyl.p_Quantity ||
					 Val.m_KeyQuantityA != Cyl.p_KeyQuantityA ||
					 Val.m_KeyQuantityB != Cyl.p_KeyQuantityB)
				{
					if (Val.m_Build_ID == Cyl.p_BuildID)
					{
						// The building is re-booked when the quantity or either key quantity
						// changes: the old sum of A plus B is removed and the new sum added.
						if (Cyl.p_BuildID != 0 && (Val.m_Quantity != Cyl.p_Quantity || Val.m_KeyQuantityA != Cyl.p_KeyQuantityA || Val.m_KeyQuantityB != Cyl.p_KeyQuantityB))
						{
							MyCalcFld_Build x;
							if (m_CalFldDict_Build.TryGetValue(Val.m_Build_ID, out x))
							{
								x.m_Quantity -= Val.m_Quantity;
								x.m_KeyQuantity -= Val.m_KeyQuantityA + Val.m_KeyQuantityB;
								x.m_Quantity += Cyl.p_Quantity;
								x.m_KeyQuantity += Cyl.p_KeyQuantityA + Cyl.p_KeyQuantityB;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: DoorID not found in _OnUpdate_Cyl()");
						}
					}
					else
					{
						if (Val.m_Build_ID != 0)
						{
							MyCalcFld_Build x;
							if (m_CalFldDict_Build.TryGetValue(Val.m_Build_ID, out x))
							{
								x.m_Quantity -= Val.m_Quantity;
								x.m_KeyQuantity -= Val.m_KeyQuantityA + Val.m_KeyQuantityB;
								x.m_ConCnt_Cyl--;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: DoorID not found in _OnUpdate_Cyl()");
						}
						if (Cyl.p_BuildID != 0)
						{
							MyCalcFld_Build x;
							if (m_CalFldDict_Build.TryGetValue(Cyl.p_BuildID, out x))
							{
								x.m_Quantity += Cyl.p_Quantity;
								x.m_KeyQuantity += Cyl.p_KeyQuantityA + Cyl.p_KeyQuantityB;
								x.m_ConCnt_Cyl++;
							}
							else m_CalFldDict_Build.Add(Cyl.p_BuildID, new MyCalcFld_Build(Cyl.p_Quantity, Cyl.p_KeyQuantityA + Cyl.p_KeyQuantityB, 1));
						}
					}

					// Key quantities do not feed the order, so only the cylinder quantity is
					// compared.
					if (Val.m_Order_ID == Cyl.p_OrderID)
					{
						if (Cyl.p_OrderID != 0 && (Val.m_Quantity != Cyl.p_Quantity))
						{
							MyCalcFld_Order x;
							if (m_CalFldDict_Order.TryGetValue(Val.m_Order_ID, out x))
							{
								x.m_CylQuantity -= Val.m_Quantity;
								x.m_CylQuantity += Cyl.p_Quantity;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: OrderID not found in _OnUpdate_Cyl()");
						}
					}
					else
					{
						if (Val.m_Order_ID != 0)
						{
							MyCalcFld_Order x;
							if (m_CalFldDict_Order.TryGetValue(Val.m_Order_ID, out x))
							{
								x.m_CylQuantity -= Val.m_Quantity;
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: OrderID not found in _OnUpdate_Cyl()");
						}
						if (Cyl.p_OrderID != 0)
						{
							MyCalcFld_Order x;
							if (m_CalFldDict_Order.TryGetValue(Cyl.p_OrderID, out x))
							{
								x.m_CylQuantity += Cyl.p_Quantity;
							}
							else m_CalFldDict_Order.Add(Cyl.p_OrderID, new MyCalcFld_Order(0, Cyl.p_Quantity));
						}
					}

					// Each slot's old and new IDs are compared on their own. Swapping the two IDs
					// decrements and re-increments both entries, for no net change.
					if (Val.m_SuitingA_ID == Cyl.p_SuitingA_ID)
					{
						if (Cyl.p_SuitingA_ID != 0 && (Val.m_Quantity != Cyl.p_Quantity || Val.m_Stat != Cyl.p_Status))
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_CylSuiting.TryGetValue(Val.m_SuitingA_ID, out x))
							{
								x.Decrement(Val.m_Stat, Val.m_Quantity);
								x.Increment(Cyl.p_Status, Cyl.p_Quantity, 1);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnUpdate_Cyl()");
						}
					}
					else
					{
						if (Val.m_SuitingA_ID != 0)
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_CylSuiting.TryGetValue(Val.m_SuitingA_ID, out x))
							{
								x.Decrement(Val.m_Stat, Val.m_Quantity);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnUpdate_Cyl()");
						}
						if (Cyl.p_SuitingA_ID != 0)
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_CylSuiting.TryGetValue(Cyl.p_SuitingA_ID, out x))
							{
								x.Increment(Cyl.p_Status, Cyl.p_Quantity, 1);
							}
							else m_CalFldDict_CylSuiting.Add(Cyl.p_SuitingA_ID, new MyCalcFld_Suiting(Cyl.p_Status, Cyl.p_Quantity, 1));
						}
					}

					if (Val.m_SuitingB_ID == Cyl.p_SuitingB_ID)
					{
						if (Cyl.p_SuitingB_ID != 0 && (Val.m_Quantity != Cyl.p_Quantity || Val.m_Stat != Cyl.p_Status))
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_CylSuiting.TryGetValue(Val.m_SuitingB_ID, out x))
							{
								x.Decrement(Val.m_Stat, Val.m_Quantity);
								x.Increment(Cyl.p_Status, Cyl.p_Quantity, 1);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnUpdate_Cyl()");
						}
					}
					else
					{
						if (Val.m_SuitingB_ID != 0)
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_CylSuiting.TryGetValue(Val.m_SuitingB_ID, out x))
							{
								x.Decrement(Val.m_Stat, Val.m_Quantity);
							}
							else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnUpdate_Cyl()");
						}
						if (Cyl.p_SuitingB_ID != 0)
						{
							MyCalcFld_Suiting x;
							if (m_CalFldDict_CylSuiting.TryGetValue(Cyl.p_SuitingB_ID, out x))
							{
								x.Increment(Cyl.p_Status, Cyl.p_Quantity, 1);
							}
							else m_CalFldDict_CylSuiting.Add(Cyl.p_SuitingB_ID, new MyCalcFld_Suiting(Cyl.p_Status, Cyl.p_Quantity, 1));
						}
					}


					// As in _Update_Key, the snapshot is written last because the branches above
					// read its old values.
					Val.m_Build_ID = Cyl.p_BuildID;
					Val.m_Order_ID = Cyl.p_OrderID;
					Val.m_SuitingA_ID = Cyl.p_SuitingA_ID;
					Val.m_SuitingB_ID = Cyl.p_SuitingB_ID;
					Val.m_Stat = Cyl.p_Status;
					Val.m_Quantity = Cyl.p_Quantity;
					Val.m_KeyQuantityA = Cyl.p_KeyQuantityA;
					Val.m_KeyQuantityB = Cyl.p_KeyQuantityB;
				}
			}
			else _Insert_Cyl(Cyl);
		}
		/// <summary>
		/// Mirrors _Delete_Key for cylinders: removes the snapshot, then subtracts it from the
		/// building, the order's cylinder side and each nonzero suiting slot.
		/// </summary>
		static private void _Delete_Cyl(MyRecMain_Cyl Cyl)
		{
			MyCalcFld_Cyl Val;
			if (m_CalFldDict_Cyl.TryRemove(Cyl.p_ID, out Val))
			{
				if (Val.m_Build_ID != 0)
				{
					MyCalcFld_Build x;
					if (m_CalFldDict_Build.TryGetValue(Val.m_Build_ID, out x))
					{
						x.m_Quantity -= Val.m_Quantity;
						x.m_KeyQuantity -= Val.m_KeyQuantityA + Val.m_KeyQuantityB;
						x.m_ConCnt_Cyl--;
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: DoorID not found in _OnDelete_Cyl()");
				}
				if (Val.m_Order_ID != 0)
				{
					MyCalcFld_Order x;
					if (m_CalFldDict_Order.TryGetValue(Val.m_Order_ID, out x))
					{
						x.m_CylQuantity -= Val.m_Quantity;
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: OrderID not found in _OnDelete_Cyl()");
				}
				if (Val.m_SuitingA_ID != 0)
				{
					MyCalcFld_Suiting x;
					if (m_CalFldDict_CylSuiting.TryGetValue(Val.m_SuitingA_ID, out x))
					{
						x.Decrement(Val.m_Stat, Val.m_Quantity);
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnDelete_Cyl()");
				}
				if (Val.m_SuitingB_ID != 0)
				{
					MyCalcFld_Suiting x;
					if (m_CalFldDict_CylSuiting.TryGetValue(Val.m_SuitingB_ID, out x))
					{
						x.Decrement(Val.m_Stat, Val.m_Quantity);
					}
					else MyEnvironment.ShowDebugMsgBox("MyCalcFld: SuitingID not found in _OnDelete_Cyl()");
				}
			}
		}

		/// <summary>
		/// Returns the number of keys currently linked to the person, or 0 when no key for that
		/// person was ever recorded.
		/// </summary>
		static public int GetConCnt_Pers_Key(int PersID)
		{
			MyCalcFld_Pers Val;
			if (m_CalFldDict_Pers.TryGetValue(PersID, out Val))
			{
				return Val.m_ConCnt_Key;
			}
			return 0;
		}
		/// <summary>
		/// Returns the number of cylinders currently linked to the building, or 0 if none was ever
		/// recorded.
		/// </summary>
		static public int GetConCnt_Build_Cyl(int BuildID)
		{
			MyCalcFld_Build Val;
			if (m_CalFldDict_Build.TryGetValue(BuildID, out Val))
			{
				return Val.m_ConCnt_Cyl;
			}
			return 0;
		}
		/// <summary>
		/// Returns the key-side suiting entry's Sum6, or 0 if no key ever referenced this suiting.
		/// </summary>
		static public int GetConCnt_Suiting_Key(int SuitingID)
		{
			MyCalcFld_Suiting Val;
			if (m_CalFldDict_KeySuiting.TryGetValue(SuitingID, out Val))
			{
				return Val.Sum6;
			}
			return 0;
		}
		/// <summary>
		/// Returns the cylinder-side suiting entry's Sum6, or 0 if no cylinder ever referenced this
		/// suiting.
		/// </summary>
		static public int GetConCnt_Suiting_Cyl(int SuitingID)
		{
			MyCalcFld_Suiting Val;
			if (m_CalFldDict_CylSuiting.TryGetValue(SuitingID, out Val))
			{
				return Val.Sum6;
			}
			return 0;
		}

		/// <summary>
		/// ダイアログ表示のときに、Fld の DD からこの関数がコールバックされてくる．<br/>
		/// Fld の表示文字列として返させたい文字列を返してくる．
		/// </summary>
		static public string GetDispText(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			// Dispatches on the field's table; any table or field not handled below falls through
			// to "?".
			switch (Fld.p_TblID)
			{
				case TblID_Main.Person:
					{
						MyRecMain_Person Person = (MyRecMain_Person)Rec;
						switch (Fld.p_FldID)
						{
							// The balance adds the person record's own deposit to the summed
							// deposits of its keys and shows two decimals. Example: 100.5 plus
							// 20.25 gives "120.75". A person with no key entry shows only their
							// own deposit.
							case FldID_Main.Person_Balance:
								{
									double Sum;
									MyCalcFld_Pers x;
									if (m_CalFldDict_Pers.TryGetValue(Person.p_ID, out x))
									{
										Sum = Person.p_Deposit + x.m_Deposit;
									}
									else Sum = Person.p_Deposit;
									return Sum.ToString("F2");
								}
							// Shows the summed quantities of all keys currently linked to the
							// person, or 0 without an entry.
							case FldID_Main.Person_KeyQuantity:
								{
									int Sum;
									MyCalcFld_Pers x;
									if (m_CalFldDict_Pers.TryGetValue(Person.p_ID, out x))
									{
										Sum = x.m_Quantity;
									}
									else Sum = 0;
									return Sum.ToString();
								}
						}
					} break;
				case TblID_Main.Build:
					{
						MyRecMain_Build Build = (MyRecMain_Build)Rec;
						switch (Fld.p_FldID)
						{
							// Building fields read the summed cylinder quantity and the summed key
							// quantities; an absent entry shows 0.
							case FldID_Main.Build_CylQuantity:
								{
									int Quantity;
									MyCalcFld_Build x;
									if (m_CalFldDict_Build.TryGetValue(Build.p_ID, out x))
									{
										Quantity = x.m_Quantity;
									}
									else Quantity = 0;
									return Quantity.ToString();
								}
							case FldID_Main.Build_CylKeyQuantity:
								{
									int KeyQuantity;
									MyCalcFld_Build x;
									if (m_CalFldDict_Build.TryGetValue(Build.p_ID, out x))
									{
										KeyQuantity = x.m_KeyQuantity;
									}
									else KeyQuantity = 0;
									return KeyQuantity.ToString();
								}
						}
					} break;
				case TblID_Main.Order:
					{
						MyRecMain_Order Order = (MyRecMain_Order)Rec;
						switch (Fld.p_FldID)
						{
							// Orders show the two sides collected separately, from cylinders and
							// from keys.
							case FldID_Main.Order_CylQuantity:
								{
									int CylQuantity;
									MyCalcFld_Order x;
									if (m_CalFldDict_Order.TryGetValue(Order.p_ID, out x))
									{
										CylQuantity = x.m_CylQuantity;
									}
									else CylQuantity = 0;
									return CylQuantity.ToString();
								}
							case FldID_Main.Order_KeyQuantity:
								{
									int KeyQuantity;
									MyCalcFld_Order x;
									if (m_CalFldDict_Order.TryGetValue(Order.p_ID, out x))
									{
										KeyQuantity = x.m_KeyQuantity;
									}
									else KeyQuantity = 0;
									return KeyQuantity.ToString();
								}
						}
					} break;
				case TblID_Main.KeySuiting:
					switch (Fld.p_FldID)
					{
						// All six sum fields go through MyCalcFld_Suiting.GetValue, which receives
						// the key-side dictionary, the record and the requested field.
						case FldID_Main.KeySuiting_Sum1:
						case FldID_Main.KeySuiting_Sum2:
						case FldID_Main.KeySuiting_Sum3:
						case FldID_Main.KeySuiting_Sum4:
						case FldID_Main.KeySuiting_Sum5:
						case FldID_Main.KeySuiting_Sum6:
							{
								int v = MyCalcFld_Suiting.GetValue(m_CalFldDict_KeySuiting, Rec, Fld.p_FldID);
								return v.ToString();
							}
					} break;
				// Same as the key suiting case, but reads from the cylinder-side dictionary.
				case TblID_Main.CylSuiting:
					switch (Fld.p_FldID)
					{
						case FldID_Main.CylSuiting_Sum1:
						case FldID_Main.CylSuiting_Sum2:
						case FldID_Main.CylSuiting_Sum3:
						case FldID_Main.CylSuiting_Sum4:
						case FldID_Main.CylSuiting_Sum5:
						case FldID_Main.CylSuiting_Sum6:
							{
								int v = MyCalcFld_Suiting.GetValue(m_CalFldDict_CylSuiting, Rec, Fld.p_FldID);
								return v.ToString();
							}
					} break;
				case TblID_Main.Epos:
					switch (Fld.p_FldID)
					{
						// The Epos sum is looked up by Rec.p_ID directly, without casting the
						// record; a missing entry shows 0.
						case FldID_Main.Epos_Sum1:
							{
								int Quantity;
								MyCalcFld_Epos x;
								if (m_CalFldDict_Epos.TryGetValue(Rec.p_ID, out x))
								{
									if (Fld.p_FldID == FldID_Main.Epos_Sum1) Quantity = x.m_Sum1;
									else throw new Exception();
								}
								else Quantity = 0;
								return Quantity.ToString();
							}
					} break;
			}
			return "?";
		}

		/// <summary>
		/// Empties snapshots and totals together. Clearing only some would leave snapshots whose
		/// values are no longer in the totals, and later updates or deletes would subtract them
		/// again.
		/// </summary>
		public static void Clear()
		{
			if (m_CalFldDict_Key != null) m_CalFldDict_Key.Clear();
			if (m_CalFldDict_Cyl != null) m_CalFldDict_Cyl.Clear();
			if (m_CalFldDict_Pers != null) m_CalFldDict_Pers.Clear();
			if (m_CalFldDict_Build != null) m_CalFldDict_Build.Clear();
			if (m_CalFldDict_Order != null) m_CalFldDict_Order.Clear();
			if (m_CalFldDict_KeySuiting != null) m_CalFldDict_KeySuiting.Clear();
			if (m_CalFldDict_CylSuiting != null) m_CalFldDict_CylSuiting.Clear();
			if (m_CalFldDict_Epos != null) m_CalFldDict_Epos.Clear();
		}
	}
}
