using System;
using System.Drawing;
using System.Windows.Forms;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Result of a hit test on the key/cylinder matrix: what was hit, its rectangle, the item, and
    /// the row (key) and column (cylinder) indexes, with -1 meaning none. It also toggles the
    /// crossing under the cursor and sets the mouse cursor. The static captureMode is shared by
    /// every instance, so while a drag is active SetCursor follows the drag and ignores the hit
    /// position.
    /// </summary>
    public class MyHitInfo
    {
        public static CaptureMode captureMode = CaptureMode.Undefined;
        /// <summary>
        /// Shared empty result; its row and column are -1, so both suiting properties return null
        /// for it.
        /// </summary>
        public static readonly MyHitInfo NoWhere = new MyHitInfo(HitPos.Nowhere, Rectangle.Empty, null);

        public HitPos m_hitPos;
        public Rectangle m_rect;
        public MyHG_Item m_item;
        public int m_row;
        public int m_col;
        public Point m_mousePos;

        public MyHitInfo(HitPos HitPos, Rectangle Rect, MyHG_Item Item) : this(HitPos, Rect, Item, -1, -1)
        {
        }

        public MyHitInfo(HitPos HitPos, Rectangle Rect, MyHG_Item Item, int Row, int Col)
        {
            m_hitPos = HitPos;
            m_rect = Rect;
            m_item = Item;
            m_row = Row;
            m_col = Col;
        }

        public bool Containes(Point Pt)
        {
            return m_rect.Contains(Pt);
        }

        /// <summary>
        /// m_row indexes the item's key list; a negative or out-of-range index, or no item, gives
        /// null, as does an entry that is not a MyRecMain_Suiting.
        /// </summary>
        public MyRecMain_Suiting p_KeySuiting
        {
            get
            {
                if (m_item == null || m_row < 0 || m_row >= m_item.m_list_KeySuiting.Count)
                    return null;
                return m_item.m_list_KeySuiting[m_row] as MyRecMain_Suiting;
            }
        }

        public MyRecMain_Suiting p_CylSuiting
        {
            get
            {
                if (m_item == null || m_col < 0 || m_col >= m_item.m_list_CylSuiting.Count)
                    return null;
                return m_item.m_list_CylSuiting[m_col] as MyRecMain_Suiting;
            }
        }

        /// <summary>
        /// True only for a hit on a crossing where both the cylinder and the key resolve and the
        /// item's matrix has that crossing set.
        /// </summary>
        public bool IsCrossSet
        {
            get
            {
                MyRecMain_Suiting cyl = p_CylSuiting;
                MyRecMain_Suiting key = p_KeySuiting;
                if (m_hitPos != HitPos.OnCross || cyl == null || key == null)
                    return false;
                return m_item.m_data.m_matrix.Cross_IsSet(cyl, key);
            }
        }

        /// <summary>
        /// Changes the crossing only if the matrix is not protected, the user may change the
        /// matrix, the key record is not protected, the crossing is not already in the requested
        /// state, and CanChangeCross allows the pair.
        /// </summary>
        public void ChangeCross(Control Parent, bool Set)
        {
            MyRecMain_Suiting cyl = p_CylSuiting;
            MyRecMain_Suiting key = p_KeySuiting;

            if (m_hitPos != HitPos.OnCross || cyl == null || key == null)
                return;
            MyHG_Data data = m_item.m_data;
            if (data.m_ctrlData.m_cache.m_locksysState.p_Matrix_Protected || !MyPrivilege.p_CanChg_Matrix || DbM.IsProtected_Rec(key))
                return;
            if (IsCrossSet == Set || !MyRecMain_Suiting.CanChangeCross(cyl, key))
                return;

            data.m_matrix.Cross_Set(cyl, key, Set);
            // The set records pairs changed an odd number of times: setting and then clearing the
            // same crossing removes the pair again instead of adding it twice.
            var tuple = Tuple.Create(cyl, key);
            if (!data.m_hashCrossesChg.Remove(tuple))
                data.m_hashCrossesChg.Add(tuple);
            // The whole matrix is saved under the cylinder's lock system right after each change,
            // and the view is refreshed afterwards.
            DbM_Cluster.M.Matrix_Save(data.m_matrix, cyl.p_LockSysID);
            data.Refresh(Parent, false);
        }

        public void SetCursor()
        {
            Cursor cursor;

            // Example: during a horizontal-splitter drag the HSplit cursor stays even when the
            // mouse moves over a crossing.
            switch (captureMode != CaptureMode.Undefined ? CaptureModeToHitPos(captureMode) : m_hitPos)
            {
                case HitPos.OnVerSplitterCol1:
                case HitPos.OnVerSplitter:
                    cursor = Cursors.VSplit;
                    break;
                case HitPos.OnHorSplitter:
                    cursor = Cursors.HSplit;
                    break;
                case HitPos.OnCross:
                    cursor = Cursors.Hand;
                    break;
                default:
                    cursor = Cursors.Default;
                    break;
            }
            // The cursor is assigned only when it differs, so repeated mouse moves do not keep
            // resetting it.
            if (Cursor.Current != cursor)
                Cursor.Current = cursor;
        }

        private static HitPos CaptureModeToHitPos(CaptureMode Mode)
        {
            switch (Mode)
            {
                case CaptureMode.DragVerSplitterCol1:
                    return HitPos.OnVerSplitterCol1;
                case CaptureMode.DragVerSplitter:
                    return HitPos.OnVerSplitter;
                case CaptureMode.DragHorSplitter:
                    return HitPos.OnHorSplitter;
                // Any capture mode not listed, including ones with no splitter, maps to OnCross
                // and thus to the hand cursor.
                default:
                    return HitPos.OnCross;
            }
        }
    }
}
