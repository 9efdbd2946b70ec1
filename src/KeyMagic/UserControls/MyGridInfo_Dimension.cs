/*
 * Works out everything the dimension grid shows for one column and row pair: column flags and
 * header text, cell flags and text, the structure element the cell edits, and whether the cell is
 * in error. Every instance reads the static m_Data, whose Stu is used as a MyStu_YN. Callers build
 * a fresh instance with New each time they need it, so results always reflect the current
 * structure. For combo-box cells, ComboBox_Action is the grid callback. On init it lists candidate
 * values and flags those that analysis on a temporary copy of the structure reports as errors. On
 * change it writes the chosen value into the real structure and calls Refresh_Len.
 */
#nullable disable warnings

using System;
using System.Drawing;

using CommonControls;
using CommonClasses;

using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;


namespace KeyMagic.UserControls
{

  public class MyGridInfo_Dimension
	{

		/// <summary>
		/// Shared dialog data. Init reads CanEdit_Struct_Dimension without a null check, so this
		/// must be set before any instance is built, including the one a column constructor builds
		/// for its header.
		/// </summary>
		public static MyDlgData_LockSysNewOrChg? m_Data = null;

    public static MyList<Tuple<GridRowID_Dimension, StuElemType, StuElemType, StuElemType>>? m_List = null;


		/// <summary>
		/// Casts on every access, so it throws if m_Data is null or its Stu is not a MyStu_YN.
		/// </summary>
		private MyStu_YN Stu_YN
    {
      get
      {
        return (MyStu_YN)m_Data!.Stu;
      }
    }

    private GridColID_Dimension m_ColID;
		private GridRowID_Dimension m_RowID;

    public GridColumnFlag m_Col_Flag;
    public String m_Col_Text;

    public GridCellFlag m_Cell_Flag;

    public CellInfoFlag m_CellInfo_Flag;

		public String m_Cell_Text;
    public StuElemType m_Cell_ElemType;
    public Image? m_Cell_Img;
    public bool m_Cell_OnError;
		/// <summary>
		/// Error kinds this cell answers for. When it is null, Init skips the analysis and
		/// m_Cell_OnError stays false.
		/// </summary>
		private StuAnalyseErr[]? m_Cell_AnalyseErr;


    /// <summary>
    /// The defaults describe an empty, plain, non-editable cell. Init overwrites only what a given
    /// column and row pair needs, so pairs with no matching case keep these values.
    /// </summary>
    private MyGridInfo_Dimension()
    {
      
			m_Col_Flag = GridColumnFlag.None;
			m_Col_Text = string.Empty;

      m_Cell_Flag = GridCellFlag.None;
      m_CellInfo_Flag = CellInfoFlag.None;

			m_Cell_Text = string.Empty;
      m_Cell_ElemType = StuElemType.None;
      m_Cell_Img = null;

      m_Cell_OnError = false;
			m_Cell_AnalyseErr = null;
		}


    /// <summary>
    /// The only way to create an instance. The result is a snapshot of m_Data at call time, which
    /// is why the grid code rebuilds it instead of keeping it.
    /// </summary>
    public static MyGridInfo_Dimension New(GridColID_Dimension ColID, GridRowID_Dimension RowID)
    {
      var x = new MyGridInfo_Dimension();
      x.Init(ColID, RowID);
      return x;
		}

		/// <summary>
		/// Works in one pass. The outer switch sets the column flags and header ID (Desc). The
		/// inner switch sets either a fixed Cell value, or an element type with its error list.
		/// After that, the error state, edit lock and texts are derived. For example, column
		/// Under_HG with row HG matches an empty case and keeps the default empty cell.
		/// </summary>
		public void Init(GridColID_Dimension ColID, GridRowID_Dimension RowID)
    {

			// Desc and Cell hold string IDs or raw values that MyCult.GetStr_Obj turns into text
			// at the end. Leaving either null keeps the empty default text.
			object? Desc = null;
			object? Cell = null;

			m_ColID = ColID;
			m_RowID = RowID;

			switch (ColID)
			{
				// Label column: cells get fixed names and no element type, so they are never combo
				// boxes and never analysed.
				case GridColID_Dimension.Elem:
					{

						m_Col_Flag = GridColumnFlag.CalculateWidth;
						Desc = StrID.Desc;

            switch (RowID)
            {
              case GridRowID_Dimension.HG:
                {

                  Cell = StrID.Stu_HG_p;
									break;
								}
							case GridRowID_Dimension.G:
								{

									Cell = StrID.Stu_G_p;
									break;
								}
							case GridRowID_Dimension.YNC:
								{

									Cell = StrID.Stu_YN_Cyl;
									break;
								}
							case GridRowID_Dimension.YNK:
								{

									Cell = StrID.Stu_YN_Key;
									break;
								}
							case GridRowID_Dimension.ES:
								{

									Cell = StrID.Stu_ES_p;
									break;
								}
						}

						break;
					}
				case GridColID_Dimension.Under_GHS:
					{

            // In each count column, a row becomes a combo only when the structure reports that
            // count as possible. Otherwise it stays an empty cell with no element type.
            m_Col_Flag = GridColumnFlag.CalculateWidth | GridColumnFlag.RightAligned | GridColumnFlag.LimitedWidth;
						Desc = StrID.Stu_Under_GHS;

						switch (RowID)
						{
							case GridRowID_Dimension.HG:
								{

									if (Stu_YN.Possible_HG)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
										m_Cell_ElemType = StuElemType.Cnt_HG;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_HG, StuAnalyseErr.Overflow_Criteria };
				          }

									break;
								}
							case GridRowID_Dimension.G:
								{

									// The G row appears here only when there is no HG. When Has_HG
									// is true, the Under_HG column offers Cnt_G instead, so at
									// most one of the two columns shows it.
									if (!Stu_YN.Has_HG && Stu_YN.Possible_G)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_G;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_G, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
							case GridRowID_Dimension.YNC:
								{

									if (Stu_YN.Possible_YNC)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_YNC;
                    // YNC is the one count here that also reports Min_YNC, next to its overflow
                    // errors.
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Min_YNC, StuAnalyseErr.Overflow_YNC, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
							case GridRowID_Dimension.YNK:
								{

									if (Stu_YN.Possible_YNK)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_YNK;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_YNK, StuAnalyseErr.Overflow_Criteria };
                  }

                  break;
								}
							case GridRowID_Dimension.ES:
								{

									if (Stu_YN.Possible_ES_GHS)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_ES_GHS;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_ES_GHS, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
						}

						break;
					}
				case GridColID_Dimension.Under_HG:
					{

						m_Col_Flag = GridColumnFlag.CalculateWidth | GridColumnFlag.RightAligned | GridColumnFlag.LimitedWidth;
						Desc = StrID.Stu_Under_HG;

						switch (RowID)
						{
							// The HG row has no cell under its own column.
							case GridRowID_Dimension.HG:
							{

								break;
							}
							case GridRowID_Dimension.G:
								{

									if (Stu_YN.Has_HG && Stu_YN.Possible_G)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_G;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_G, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
							case GridRowID_Dimension.YNC:
								{

									if (Stu_YN.Possible_YNC_HG)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_YNC_HG;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_YNC_HG, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
							case GridRowID_Dimension.YNK:
								{

									if (Stu_YN.Possible_YNK_HG)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_YNK;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_YNK, StuAnalyseErr.Overflow_Criteria };
                  }

                  break;
								}
							case GridRowID_Dimension.ES:
								{

									if (Stu_YN.Possible_ES_HG)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_ES_HG;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_ES_HG, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
						}

						break;
					}
				case GridColID_Dimension.Under_G:
					{

						m_Col_Flag = GridColumnFlag.CalculateWidth | GridColumnFlag.RightAligned | GridColumnFlag.LimitedWidth;
						Desc = StrID.Stu_Under_G;

						// Only the ES row has a cell in this column.
						switch (RowID)
						{
							case GridRowID_Dimension.ES:
								{

									if (Stu_YN.Possible_ES_G)
									{

                    m_Cell_Flag = GridCellFlag.HasComboBox;
                    m_Cell_ElemType = StuElemType.Cnt_ES_G;
                    m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.No_ES_G, StuAnalyseErr.Overflow_ES_G, StuAnalyseErr.Overflow_Criteria };
                  }

									break;
								}
						}

						break;
					}
				case GridColID_Dimension.Pattern:
					{

						m_Col_Flag = GridColumnFlag.CalculateWidth | GridColumnFlag.LimitedWidth;
						Desc = StrID.Stu_Pattern;

            // Pattern cells are combos whatever the Possible_ flags say. The YNC and YNK rows have
            // no pattern cell.
            switch (RowID)
						{
							case GridRowID_Dimension.HG:
								{

                  m_Cell_Flag = GridCellFlag.HasComboBox;
                  m_Cell_ElemType = StuElemType.Pattern_HG;
                  m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Pattern_HG };
                  break;
								}
							case GridRowID_Dimension.G:
								{

                  m_Cell_Flag = GridCellFlag.HasComboBox;
                  m_Cell_ElemType = StuElemType.Pattern_G;
                  m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Pattern_G };
                  break;
								}
							case GridRowID_Dimension.ES:
								{

                  m_Cell_Flag = GridCellFlag.HasComboBox;
                  m_Cell_ElemType = StuElemType.Pattern_ES;
                  m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Pattern_ES };
                  break;
								}
						}

						break;
					}
				case GridColID_Dimension.Lenght:
					{

						m_Col_Flag = GridColumnFlag.CalculateWidth | GridColumnFlag.RightAligned | GridColumnFlag.LimitedWidth;
						Desc = StrID.Length;

						// Per-row lengths are shown without HasComboBox, so they are display only.
						// Only Total is editable, and it shows the requested total length, not an
						// element value.
						switch (RowID)
						{
							case GridRowID_Dimension.HG:
								{

									m_Cell_ElemType = StuElemType.Len_HG;
									break;
								}
							case GridRowID_Dimension.G:
								{

									m_Cell_ElemType = StuElemType.Len_G;
									break;
								}
							case GridRowID_Dimension.YNC:
								{

									m_Cell_ElemType = StuElemType.Len_YNC_or_Pos;
                  break;
								}
							case GridRowID_Dimension.YNK:
								{

									m_Cell_ElemType = StuElemType.Len_YNK_Index;
                  break;
								}
							case GridRowID_Dimension.ES:
								{

									m_Cell_ElemType = StuElemType.Len_YNK_or_ES;
                  break;
								}
							case GridRowID_Dimension.Total:
								{

									m_Cell_Flag = GridCellFlag.HasComboBox;
                  // Cell is a number here, so MyCult.GetStr_Obj formats it and the element-type
                  // branch at the end is skipped.
                  Cell = m_Data!.Len_Total_Requested;
                  m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Len_Increase };
									break;
								}
							default:
							{

								break;
							}
						}

						break;
					}

				case  GridColID_Dimension.Criteria:
					{
						m_Col_Flag = GridColumnFlag.CalculateWidth | GridColumnFlag.RightAligned;
						Desc = StrID.Stu_Criteria;

						// One analysis at the requested total length supplies every criteria cell.
						// When m_Criteria_Check is false, all of them stay empty.
						MyStuAnalyse Analyse = Stu_YN.DoAnalyse(m_Data!.Len_Total_Requested);

						switch(RowID)
						{
							default:
								break;

							case GridRowID_Dimension.HG:
								{
									if (Analyse.m_Criteria_Check)
									{

                    Cell = Analyse.m_Criteria_HG;
                  }

									break;
								}
							case GridRowID_Dimension.G:
								{
									if (Analyse.m_Criteria_Check)
									{

										Cell = Analyse.m_Criteria_G;
									}

									break;
								}
							case GridRowID_Dimension.YNC:
								{
									if (Analyse.m_Criteria_Check)
									{

										Cell = Analyse.m_Criteria_YNC;
									}

									break;
								}
							case GridRowID_Dimension.YNK:
								{
									if (Analyse.m_Criteria_Check)
									{

										Cell = Analyse.m_Criteria_YNK;
									}

									break;
								}
							case GridRowID_Dimension.ES:
								{
									if (Analyse.m_Criteria_Check)
									{

										Cell = Analyse.m_Criteria_ES;
									}

									break;
								}
							case GridRowID_Dimension.Total:
								{
									if (Analyse.m_Criteria_Check)
									{

                    // Example: used 3 and max 5 give "3", the text of StrID.Of, and "5", separated
                    // by single spaces.
                    Cell = MyCult.GetStr_Format("{0} {1} {2}", Analyse.m_Criteria_Used, StrID.Of!, Analyse.m_Criteria.m_Max_Criteria);
									  m_Cell_AnalyseErr = new StuAnalyseErr[] { StuAnalyseErr.Overflow_Criteria };
									}
									break;
								}
						}

						break;
					}
			}

			// The analysis is run again at the current requested length, and OnError gets this
			// cell's error list to decide the red state.
			if (m_Cell_AnalyseErr != null)
			{
				m_Cell_OnError = Stu_YN.DoAnalyse(m_Data.Len_Total_Requested).OnError(m_Cell_AnalyseErr);
			}

			// The disabled bit is added to every cell's flags, combo or not, when the dialog
			// forbids structure edits.
			if (!m_Data.CanEdit_Struct_Dimension)
			{
				m_Cell_Flag |= GridCellFlag.ComboBox_Disabled;
			}

			if (Desc != null)
			{
				m_Col_Text = MyCult.GetStr_Obj(Desc);
			}

			// A fixed Cell value wins. Otherwise the text is the structure's current value for the
			// element type, chosen by its type bits. Types that match neither branch, including
			// None, leave the text empty.
			if (Cell != null)
			{
				m_Cell_Text = MyCult.GetStr_Obj(Cell);
			}
			else
			{
				switch (m_Cell_ElemType & StuElemType.Type_Mask)
				{
					case StuElemType.Type_Long:				{ m_Cell_Text = Stu_YN.GetVal_Long(m_Cell_ElemType).ToString(); break; }
					case StuElemType.Type_Enum_Pattern:		{ m_Cell_Text = MyFldValues.GetDispText(Stu_YN.GetVal_Pattern(m_Cell_ElemType)); break; }
				}
			}
		}

		/// <summary>
		/// Ascending numeric order, assigned to candidate lists before the current value is added
		/// to them.
		/// </summary>
		private static MyComparer_WithDelegate<long> m_Comparer = new MyComparer_WithDelegate<long>((long A, long B) => A.CompareTo(B));


		/// <summary>
		/// The casts throw if the dynamic control is not a MyComboBox or the cell is not a
		/// dimension row and column. Returns true only when _ComboBox_Chg wrote a change. Init and
		/// all other actions return false.
		/// </summary>
		public static bool ComboBox_Action(GridAction Action, MyGridActionArg Arg)
    {
			var cb = (MyComboBox)Arg.p_DynCtrl!.m_Ctrl!;
      var Row = (MyGridRow_Dimension)Arg.p_Cell!.p_Row!;
      var Col = (MyGridCol_Dimension)Arg.p_Cell!.p_Col!;

			// Rebuilt from the IDs so that flags, element type and error list match the current
			// structure.
			var x = New(Col.m_ID, Row.m_ID);

			if ((x.m_Col_Flag & GridColumnFlag.RightAligned) == GridColumnFlag.RightAligned)
				cb.SetFlag(ComboBoxFlag.Text_Right, true);

      switch (Action)
      {
				case GridAction.DynCtrl_Init:
        {
					x._ComboBox_Fill(cb);
					break;
        }
				case GridAction.DynCtrl_Chg:
        {

					return x._ComboBox_Chg(cb);
        }
      }

			return false;
    }


		/// <summary>
		/// Each candidate is tried on a temporary copy of the structure. That lets analysis flag
		/// values that would raise this cell's errors without touching the real structure.
		/// </summary>
		private void _ComboBox_Fill(MyComboBox cb)
    {

			var Stu = Stu_YN.GetTmp_Copy();

			MyList<MyComboBoxItem> L = new MyList<MyComboBoxItem>();

      // Total length: the candidates are every length from the mechanical minimum to maximum,
      // inclusive. For example, minimum 3 and maximum 5 give 3, 4 and 5, plus the current request.
      if (m_ColID == GridColID_Dimension.Lenght && m_RowID == GridRowID_Dimension.Total)
			{

				MyList<long> L1 = new MyList<long>();

				for (Int64 i = Stu_YN.Location.Len_KeyLink_Mech_Min; i <= Stu_YN.Location.Len_KeyLink_Mech_Max; i++)
				{

					L1.Add(i);
				}

				Int64 Sel = m_Data!.Len_Total_Requested;

				L1.p_Comparer = m_Comparer;
				// The current request is added as well, so the list has an item to select.
				L1.Add(Sel, false);

				foreach (var l in L1)
        {
					var i = new MyComboBoxItem(l, l.ToString(), m_Cell_Img);

					// Here the candidate length is what gets analysed. The copy's elements stay
					// unchanged, and the error list is Len_Increase.
					if (Stu.DoAnalyse(l).OnError(m_Cell_AnalyseErr!))
						i.SetFlag(ComboBoxItemFlag.OnError1);

					L.Add(i);
				}

				cb.AddListAndSelect(L, (x) => (Int64)x.p_Value == Sel);
			}
      else
      {

        // Cells without an element type get no items.
        if (m_Cell_ElemType == StuElemType.None)
          return;

        switch (m_Cell_ElemType & StuElemType.Type_Mask)
        {
          case StuElemType.Type_Long:
            {

              MyList<long> L1; long Sel;

              L1 = Stu_YN.Criteria.GetComboBoxList_Long(m_Cell_ElemType);
              Sel = Stu_YN.GetVal_Long(m_Cell_ElemType);

              L1.p_Comparer = m_Comparer;
              L1.Add(Sel, false);

              foreach (var l in L1)
              {
                var i = new MyComboBoxItem(l, l.ToString(), m_Cell_Img);

                // Each candidate overwrites the same element in the copy. Every analysis therefore
                // differs from the real structure only in this one element.
                Stu.SetVal_Long(m_Cell_ElemType, l);
                if (Stu.DoAnalyse(m_Data!.Len_Total_Requested).OnError(m_Cell_AnalyseErr!))
                  i.SetFlag(ComboBoxItemFlag.OnError1);

                L.Add(i);
              }

              // Pre-selects the value the structure currently holds.
              cb.AddListAndSelect(L, (x) => (Int64)x.p_Value == Sel);

              break;
            }
          case StuElemType.Type_Enum_Pattern:
            {

              StuPatternType Sel;

              Sel = Stu_YN.GetVal_Pattern(m_Cell_ElemType);
              foreach (var i in Stu_YN.Criteria.GetComboBoxList_Pattern())
              {
                var l = new MyComboBoxItem(i, MyFldValues.GetDispText(i));

                Stu.SetVal_Pattern(m_Cell_ElemType, i);
                if (Stu.DoAnalyse(m_Data!.Len_Total_Requested).OnError(m_Cell_AnalyseErr!))
                  l.SetFlag(ComboBoxItemFlag.OnError1);

                L.Add(l);
              }

              cb.AddListAndSelect(L, (x) => (StuPatternType)x.p_Value == Sel);

              break;
            }
        }
      }
    }


		/// <summary>
		/// Does nothing while structure edits are locked. Otherwise it writes back only a value
		/// that differs from the current one, calls Refresh_Len, and returns true so the caller
		/// knows the data changed.
		/// </summary>
		private bool _ComboBox_Chg(MyComboBox cb)
    {
			if (!m_Data!.CanEdit_Struct_Dimension)
				return false;

			if (m_ColID == GridColID_Dimension.Lenght && m_RowID == GridRowID_Dimension.Total)
			{

        Int64 Sel = cb.SelectedItemValueAs<Int64>();
        if (Sel != m_Data.Len_Total_Requested)
        {
          // For Total, the new length goes straight to Refresh_Len. Element changes below refresh
          // with the requested length unchanged.
          m_Data.Refresh_Len(Sel);
          return true;

        }
      }
      else
      {
        if (m_Cell_ElemType == StuElemType.None)
          return false;

        StuElemType type = m_Cell_ElemType & StuElemType.Type_Mask;
        switch (type)
        {
          case StuElemType.Type_Long:
            {

              Int64 Sel2 = cb.SelectedItemValueAs<Int64>();
              if (Sel2 != Stu_YN.GetVal_Long(m_Cell_ElemType))
              {
                // Written to the real structure, unlike the temporary copy used while filling.
                Stu_YN.SetVal_Long(m_Cell_ElemType, Sel2);
                m_Data.Refresh_Len(m_Data.Len_Total_Requested);
                return true;

              }
              break;
            }
          case StuElemType.Type_Enum_Pattern:
            {

              StuPatternType Sel3 = cb.SelectedItemValueAs<StuPatternType>();
              if (Sel3 != Stu_YN.GetVal_Pattern(m_Cell_ElemType))
              {
                Stu_YN.SetVal_Pattern(m_Cell_ElemType, Sel3);
                m_Data.Refresh_Len(m_Data.Len_Total_Requested);
                return true;

              }
              break;
            }
        }
      }

      return false;
		}

	}
}
