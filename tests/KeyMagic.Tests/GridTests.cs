/*
 * Tests MyGrid sorting, find filtering, selection and row movement while it sits in a shown form.
 * The constructor binds the action handler and then loads four unsorted names. The handler
 * supplies the flags (sort and multi-select), one column, and a comparer. The comparer reads
 * m_Direction on every compare, so a test can flip the order by changing that field and firing the
 * sort event.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Dialogs;
using Xunit;

namespace KeyMagic.Tests
{
    public class GridTests : IDisposable
    {
        private readonly Form m_Form = new Form { ClientSize = new Size(300, 70) };
        private readonly MyGrid m_Grid = new MyGrid { Dock = DockStyle.Fill };
        /// <summary>
        /// This value multiplies an OrdinalIgnoreCase compare: 1 sorts ascending and -1 reverses
        /// the order. Ignoring case puts "alpha" before "Bravo", because 'A' sorts below 'B'. A
        /// case-sensitive ordinal compare would put "Bravo" first, since 'B' (66) is below 'a'
        /// (97).
        /// </summary>
        private int m_Direction = 1;

        public GridTests()
        {
            m_Form.Controls.Add(m_Grid);
            m_Form.Show();
            // Binding comes before HeavyLoad, and the first test expects the rows to be in the
            // handler's comparer order straight after the load.
            m_Grid.BindGridData(_GridActionHandler);
            m_Grid.HeavyLoad(new MyList<MyGridRowBase>(new[] { "Bravo", "Delta", "alpha", "Charlie" }.Select(s => (MyGridRowBase)new MyGridRow_MsgBox(s))));
        }

        public void Dispose()
        {
            m_Form.Dispose();
        }

        /// <summary>
        /// Any action other than the three handled here gets null.
        /// </summary>
        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    return GridFlag.Sort | GridFlag.MultiSelect;
                case GridAction.GetColumns:
                    return new MyList<MyGridColumnBase> { new MyGridCol_MsgBox("Name") };
                case GridAction.GetComparer:
                    return new MyComparer_WithDelegate<MyGridRowBase>((A, B) => m_Direction * string.Compare(((MyGridRow_MsgBox)A).p_Line, ((MyGridRow_MsgBox)B).p_Line, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        private string[] _Lines()
        {
            // The rows come from p_Data.p_Rows, so a find filter shows here: the find test sees
            // only the matching rows.
            return m_Grid.p_Data.p_Rows.Select(r => ((MyGridRow_MsgBox)r).p_Line).ToArray();
        }

        private string _Current()
        {
            // The null-conditional returns null when the grid has no current row.
            return ((MyGridRow_MsgBox)m_Grid.p_CurrentRow)?.p_Line;
        }

        [Fact]
        public void Load_SortsByTheHandlersComparer_AndSortEventResorts()
        {
            Assert.Equal(new[] { "alpha", "Bravo", "Charlie", "Delta" }, _Lines());

            m_Direction = -1;
            // Firing the Sort control event re-sorts the loaded rows with the same comparer
            // object, which now multiplies by -1.
            MyEvent.FireProgEventCtrl(null, CtrlFlag.Sort);

            Assert.Equal(new[] { "Delta", "Charlie", "Bravo", "alpha" }, _Lines());
        }

        [Fact]
        public void FindBox_ShowsAndSelectsMatchingRows_AndCancelRestoresAll()
        {
            // InitClass must run before NewControlHost, and BindCtrls ties the box to this grid.
            MyTextBox_ToolStripFind.InitClass(GridCmd.Find, 200, null, null, null, "Find", "Cancel");
            ToolStripControlHost host = MyTextBox_ToolStripFind.NewControlHost();
            var find = (MyTextBox_ToolStripFind)host.Control;
            m_Grid.BindCtrls(host);

            find.p_TextBox.Text = "AR";
            // The match ignores case: "AR" occurs only in "Charlie". Bravo has "ra", not "ar".
            // That one row is shown and becomes the current row.
            find.OnClick();
            Assert.Equal(new[] { "Charlie" }, _Lines());
            Assert.Equal("Charlie", _Current());

            // A second click on the same text clears the filter and shows all four rows again.
            find.OnClick();
            Assert.Equal(4, m_Grid.p_Count);

            find.p_TextBox.Text = "zz";
            // No row contains "zz", so both the row count and the selection drop to 0.
            find.OnClick();
            Assert.Equal(0, m_Grid.p_Count);
            Assert.Equal(0, m_Grid.p_SelectedCount);

            find.OnClick();
            Assert.Equal(new[] { "alpha", "Bravo", "Charlie", "Delta" }, _Lines());
        }

        [Fact]
        public void SelectAll_SelectsEveryRow()
        {
            m_Grid.Select_All();

            Assert.Equal(4, m_Grid.p_SelectedCount);
            Assert.Equal(4, m_Grid.GetSelected().Count);
        }

        [Fact]
        public void MoveNextAndPrev_StepOneRow_AndStopAtTheEnds()
        {
            // Moving back from the first row keeps it current instead of wrapping around.
            m_Grid.Select_First();
            m_Grid.OnMovePrev();
            Assert.Equal("alpha", _Current());

            m_Grid.OnMoveNext();
            Assert.Equal("Bravo", _Current());

            // Three steps from Bravo reach Charlie and then Delta, and the last step stays on
            // Delta. Each move leaves exactly one row selected.
            m_Grid.OnMoveNext();
            m_Grid.OnMoveNext();
            m_Grid.OnMoveNext();
            Assert.Equal("Delta", _Current());
            Assert.Equal(1, m_Grid.p_SelectedCount);

            m_Grid.OnMovePrev();
            Assert.Equal("Charlie", _Current());
        }
    }
}
