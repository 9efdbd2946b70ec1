/*
 * Implements an owner-drawn drop-down list that paints both its closed box and its list entries
 * from MyComboBoxItem objects, each carrying a value, one or more text lines, optional titles,
 * images and error flags. OnPaint and OnDrawItemEvent both turn control state (enabled, read-only,
 * focus, grid mode, error flags) into a ComboBoxDrawFlag set and pass it to Draw. Draw asks
 * GetColors for a color triple, which is cached per flag combination in a static dictionary built
 * from the shared MyComboBoxDrawInfo. Row heights come from p_Lines, p_LineHeight and p_LineSpace,
 * and only the p_Lines setter pushes them into ItemHeight and DropDownHeight. InitClass supplies
 * the arrow bitmap once for all instances, while AddList and the SelectItemByValue methods fill
 * the list and pick a selection, falling back to the first item.
 */
using CommonClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace CommonControls
{
    /// <summary>
    /// Paints itself completely (UserPaint) while keeping the native list and drop-down behaviour;
    /// the static fields below hold images, colors and a color cache shared by every instance.
    /// </summary>
    public class MyComboBox : ComboBox
    {
        /// <summary>
        /// Width of the vector arrow drawn by DrawComboBox in grid mode.
        /// </summary>
        public const int ARROW_WIDTH = 15;

        public const int ARROW_OFFSET = 2;

        /// <summary>
        /// Space kept free right of the text for the arrow plus a 2 px gap, i.e. 17 px; also the
        /// default line height outside grid mode.
        /// </summary>
        public const int TEXT_OFFSET = ARROW_WIDTH + 2;

        /// <summary>
        /// Set only through InitClass; Draw paints the bitmap arrow and its separate background
        /// strip only when this and m_ArrowDisabled are both set.
        /// </summary>
        private static Image m_Arrow;

        /// <summary>
        /// Dimmed copy of m_Arrow, produced once in InitClass with the appearance's
        /// disabled-intensity factors.
        /// </summary>
        private static Image m_ArrowDisabled;

        /// <summary>
        /// One color set for all instances, read from MyAppearance when the static fields are first
        /// initialised.
        /// </summary>
        private static readonly MyComboBoxDrawInfo m_DrawInfo = new MyComboBoxDrawInfo();

        /// <summary>
        /// Static cache of color triples keyed by the full ComboBoxDrawFlag combination, shared by
        /// all instances and filled lazily by GetColors.
        /// </summary>
        private static readonly MyDictionary<ComboBoxDrawFlag, MyComboBocColorItem> dictColorScheme = new MyDictionary<ComboBoxDrawFlag, MyComboBocColorItem>();

        /// <summary>
        /// Fixed at construction; selects the compact grid painting path in Draw and the smaller
        /// default line height.
        /// </summary>
        private readonly bool m_PaintOnGrid;

        /// <summary>
        /// Times the gap between keystrokes for the incremental text search; created on the first
        /// key press that reaches the search.
        /// </summary>
        private Stopwatch sw;

        /// <summary>
        /// Behaviour bits (text search, right alignment, error states) changed through SetFlag.
        /// </summary>
        private ComboBoxFlag m_Flags;

        private ToolTip m_ToolTip;

        /// <summary>
        /// Prefix typed so far for the incremental search; reset after a pause of more than 1.5
        /// seconds.
        /// </summary>
        private string Search = string.Empty;

        /// <summary>
        /// Kept apart from base.Enabled because base.Enabled also goes false when the control is
        /// read-only, and drawing needs to tell the two cases apart.
        /// </summary>
        private bool m_Enabled = true;

        // Height of item (text) [in pixel]
        public int p_LineHeight { get; set; }

        // Spacing between two items (text) [in pixel]
        public int p_LineSpace { get; set; }

        /// <summary>
        /// Must run before the bitmap arrow can appear; until then Draw leaves the arrow area out
        /// of non-grid boxes.
        /// </summary>
        public static void InitClass(Image Arrow)
        {
            m_Arrow = Arrow;
            m_ArrowDisabled = MyExtensions.TransformIntensity(Arrow, MyAppearance.DisabledIntensityA, MyAppearance.DisabledIntensityB);
        }

        public MyComboBox()
            : this(false)
        {
        }

        /// <summary>
        /// Each constructor call subscribes its own handlers and fixes the painting mode; grid mode
        /// cannot be changed afterwards.
        /// </summary>
        public MyComboBox(bool PaintOnGrid)
        {
            m_PaintOnGrid = PaintOnGrid;
            // DropDownList gives no editable text part, so typed characters reach OnKeyPress
            // instead of being entered as text.
            base.DropDownStyle = ComboBoxStyle.DropDownList;
            base.FlatStyle = FlatStyle.System;
            // OwnerDrawVariable makes the list raise MeasureItem for each entry and DrawItem for
            // each visible entry, both handled below.
            base.DrawMode = DrawMode.OwnerDrawVariable;
            base.DrawItem += OnDrawItemEvent;
            base.Resize += OnResize;
            base.MeasureItem += OnMeasureItem;
            base.Font = MyAppearance.Font_TextBox;
            // Line spacing and height must be assigned before p_Lines, because the p_Lines setter
            // reads them to compute ItemHeight and DropDownHeight.
            p_LineSpace = 1;
            p_LineHeight = (PaintOnGrid ? ARROW_WIDTH : TEXT_OFFSET);
            // Goes through the setter; with the non-grid defaults (height 17, spacing 1) this
            // gives ItemHeight 17 on .NET and a drop-down height of 164.
            p_Lines = 1;
            // Computed from the width at construction time and not updated on resize, so callers
            // that show titles usually set it explicitly.
            p_TitleWidth = base.ClientRectangle.Width / 2;
            base.SelectedIndexChanged += OnSelectedIndexChanged;
            // UserPaint and Opaque route all painting through OnPaint with no background erase;
            // double buffering avoids flicker while the box is repainted.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value: true);
            base.KeyPress += OnKeyPress;
        }

        /// <summary>
        /// Computes a border, fore and back color for a flag combination once and stores it in the
        /// shared cache; later calls with the same combination return the cached object.
        /// </summary>
        private MyComboBocColorItem GetColors(ComboBoxDrawFlag drawFlag)
        {
            if (!dictColorScheme.TryGetValue(drawFlag, out var value))
            {
                value = new MyComboBocColorItem();
                // Border priority is Focused, then Disabled, then ReadOnly, then normal; a focused
                // disabled box therefore gets the focused border.
                if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.Focused))
                {
                    value.cBorder = m_DrawInfo.cBorderFocused;
                }
                else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.Disabled))
                {
                    value.cBorder = m_DrawInfo.cBorderDisabled;
                }
                else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.ReadOnly))
                {
                    value.cBorder = m_DrawInfo.cBorderReadOnly;
                }
                else
                {
                    value.cBorder = m_DrawInfo.cBorder;
                }

                // In grid mode either error flag selects the first error fore color; outside grid
                // mode read-only and disabled states take precedence over errors.
                if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.PaintOnGrid))
                {
                    if (IsDrawFlagSetAny(drawFlag, ComboBoxDrawFlag.OnError1 | ComboBoxDrawFlag.OnError2))
                    {
                        value.cFore = m_DrawInfo.m_ColFore_Error1;
                    }
                    else
                    {
                        value.cFore = m_DrawInfo.cFore;
                    }
                }
                else if (p_ReadOnly)
                {
                    if (p_Enabled)
                    {
                        value.cFore = m_DrawInfo.cFore;
                    }
                    else
                    {
                        value.cFore = m_DrawInfo.cForeDisabled;
                    }
                }
                else if (p_Enabled)
                {
                    if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.OnError1))
                    {
                        value.cFore = m_DrawInfo.m_ColFore_Error1;
                    }
                    else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.OnError2))
                    {
                        value.cFore = m_DrawInfo.m_ColFore_Error2;
                    }
                    else
                    {
                        value.cFore = m_DrawInfo.cFore;
                    }
                }
                else
                {
                    value.cFore = m_DrawInfo.cForeDisabled;
                }

                // Background priority: read-only wins (disabled or read-only shade), then
                // Disabled, Selected, OnError1, OnError2 and finally the normal back color.
                if (p_ReadOnly)
                {
                    if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.Disabled))
                    {
                        value.cBack = m_DrawInfo.cBackDisabled;
                    }
                    else
                    {
                        value.cBack = m_DrawInfo.m_ColBack_ReadOnly;
                    }
                }
                else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.Disabled))
                {
                    value.cBack = m_DrawInfo.cBackDisabled;
                }
                else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.Selected))
                {
                    value.cBack = m_DrawInfo.m_ColBack_Selected;
                }
                else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.OnError1))
                {
                    value.cBack = m_DrawInfo.m_ColBack_Error1;
                }
                else if (IsDrawFlagSet(drawFlag, ComboBoxDrawFlag.OnError2))
                {
                    value.cBack = m_DrawInfo.m_ColBack_Error2;
                }
                else
                {
                    value.cBack = m_DrawInfo.m_ColBack_Normal;
                }

                dictColorScheme.Add(drawFlag, value);
            }

            return value;
        }

        /// <summary>
        /// Incremental search: characters typed within 1.5 seconds of each other build up a prefix,
        /// and the first item whose first text line starts with it, ignoring case, is selected.
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Without EnableTextSearch the key press is left entirely to the native ComboBox
            // handling.
            if ((m_Flags & ComboBoxFlag.EnableTextSearch) != ComboBoxFlag.EnableTextSearch)
            {
                return;
            }

            if (sw == null)
            {
                sw = new Stopwatch();
            }

            // A running stopwatch means a previous key was typed; after a pause of more than 1500
            // ms the prefix restarts, e.g. typing "b" then "r" quickly searches for "br", while a
            // pause before "r" searches for "r".
            if (sw.IsRunning)
            {
                if (sw.ElapsedMilliseconds > 1500L)
                {
                    Search = string.Empty;
                }

                sw.Restart();
            }
            else
            {
                // First key ever: start timing with a fresh prefix.
                Search = string.Empty;
                sw.Start();
            }

            Search += e.KeyChar.ToString();
            int num = 0;
            // Every entry is cast to MyComboBoxItem, so a list holding other object types throws
            // here once searching is enabled.
            foreach (object item in base.Items)
            {
                if (((MyComboBoxItem)item).GetText(0).StartsWith(Search, StringComparison.OrdinalIgnoreCase))
                {
                    base.SelectedIndex = num;
                    // Marking the press handled keeps the native first-letter selection from
                    // overriding this match; when nothing matches the key passes through
                    // unchanged.
                    e.Handled = true;
                    break;
                }

                num++;
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Sets or clears bits in m_Flags and repaints so error and alignment changes appear at
        /// once.
        /// </summary>
        public void SetFlag(ComboBoxFlag Flag, bool Set)
        {
            if (Set)
            {
                m_Flags |= Flag;
            }
            else
            {
                // Clears only the given bits; for example clearing OnError1 leaves
                // EnableTextSearch untouched.
                m_Flags = (ComboBoxFlag)((int)m_Flags & ~(int)Flag);
            }

            Invalidate();
        }

        /// <summary>
        /// Right alignment when Text_Right is set, otherwise the default left alignment, used for
        /// all text drawn by Draw.
        /// </summary>
        private TextFormatFlags TextFlag => (m_Flags & ComboBoxFlag.Text_Right) != ComboBoxFlag.Text_Right ? TextFormatFlags.Default : TextFormatFlags.Right;

        /// <summary>
        /// Creates the ToolTip on first use and reuses it afterwards, so repeated calls only
        /// replace the text.
        /// </summary>
        public void SetToolTipText(string Text)
        {
            if (m_ToolTip == null)
            {
                m_ToolTip = new ToolTip();
            }

            m_ToolTip.SetToolTip(this, Text);
        }

        /// <summary>
        /// Refresh repaints synchronously, so the closed box shows the new selection before further
        /// code runs.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private bool m_ReadOnly { get; set; }

        /// <summary>
        /// Read-only disables the underlying control so it cannot drop down or change selection,
        /// while painting still uses read-only rather than disabled colors.
        /// </summary>
        public bool p_ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
            set
            {
                m_ReadOnly = value;
                // base.Enabled is true only when the control is enabled and not read-only;
                // p_Enabled uses the same formula so the two setters stay consistent.
                base.Enabled = (!m_ReadOnly && m_Enabled);
                Invalidate();
            }
        }

        public bool p_Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;
                base.Enabled = (!m_ReadOnly && m_Enabled);
                Invalidate();
            }
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself; erasing first would cause
        /// flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Paints the closed box: builds the draw flags from the control state and draws the
        /// selected item with the arrow and a 3 px vertical text offset.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            MyComboBoxItem myComboBoxItem = base.SelectedItem as MyComboBoxItem;
            // Arrow is always requested for the closed box; it distinguishes this path from list
            // entries, which never carry it.
            ComboBoxDrawFlag a = (!p_Enabled) ? (ComboBoxDrawFlag.Arrow | ComboBoxDrawFlag.Disabled) : ComboBoxDrawFlag.Arrow;
            if (Focused)
            {
                a |= ComboBoxDrawFlag.Focused;
            }

            if (p_ReadOnly)
            {
                a |= ComboBoxDrawFlag.ReadOnly;
            }

            if (m_PaintOnGrid)
            {
                // Grid mode also implies ReadOnly for color selection, giving the read-only
                // background in GetColors.
                a |= (ComboBoxDrawFlag.PaintOnGrid | ComboBoxDrawFlag.ReadOnly);
            }

            if ((m_Flags & ComboBoxFlag.OnError1) == ComboBoxFlag.OnError1)
            {
                a |= ComboBoxDrawFlag.OnError1;
            }

            if ((m_Flags & ComboBoxFlag.OnError2) == ComboBoxFlag.OnError2)
            {
                a |= ComboBoxDrawFlag.OnError2;
            }

            Draw(pevent.Graphics, base.ClientRectangle, 3, myComboBoxItem, a);
        }

        /// <summary>
        /// Item height used by .NET: lines × (height + spacing) − 1, e.g. 1 × (17 + 1) − 1 = 17.
        /// </summary>
        private int p_ItemHeight1 => p_Lines * (p_LineHeight + p_LineSpace) - 1;

        /// <summary>
        /// Height each list entry measures to: lines × (height + spacing) + 5, e.g. 1 × 18 + 5 =
        /// 23, and 2 × 18 + 5 = 41 for two lines.
        /// </summary>
        private int p_ItemHeight2 => p_Lines * (p_LineHeight + p_LineSpace) + 2 + 3;

        public int p_Lines
        {
            get
            {
                return m_Lines;
            }
            set
            {
                // Values below 1 are raised to 1, so an item always has at least one text line.
                m_Lines = Math.Max(1, value);
                base.ItemHeight = Type.GetType("Mono.Runtime") == null ? p_ItemHeight1 : p_ItemHeight2; // Mono's drop-down list scrolls by ItemHeight, not by the measured items
                // Drop-down holds as many whole entries as fit in 170 px plus 3 px of frame: with
                // 23 px entries, 170 / 23 = 7 entries, giving 7 × 23 + 3 = 164.
                base.DropDownHeight = 170 / p_ItemHeight2 * p_ItemHeight2 + 3;
            }
        }

        /// <summary>
        /// Every entry gets the same height, so the entries stay aligned with the DropDownHeight
        /// computed in p_Lines; the width value is fixed at 100.
        /// </summary>
        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = p_ItemHeight2;
            e.ItemWidth = 100;
        }

        /// <summary>
        /// True only when every bit of Mask is present in Flags.
        /// </summary>
        private bool IsDrawFlagSet(ComboBoxDrawFlag Flags, ComboBoxDrawFlag Mask) => (Flags & Mask) == Mask;

        /// <summary>
        /// True when at least one bit of Mask is present in Flags.
        /// </summary>
        private bool IsDrawFlagSetAny(ComboBoxDrawFlag Flags, ComboBoxDrawFlag Mask) => (Flags & Mask) != 0;

        /// <summary>
        /// Shared painter for the closed box and list entries; OffY shifts the text lines downward,
        /// and the Arrow flag marks the closed-box case that adds arrow and border.
        /// </summary>
        private void Draw(Graphics g, Rectangle rcBound, int OffY, MyComboBoxItem Item, ComboBoxDrawFlag DrawFlag)
        {
            // A missing selection is drawn as the shared empty item, so the box still gets its
            // background, arrow and border.
            if (Item == null)
            {
                Item = MyComboBoxItem.m_Empty;
            }

            // Error flags on the item combine with the control's own error flags before colors are
            // chosen.
            if (Item.IsFlagSet(ComboBoxItemFlag.OnError1))
            {
                DrawFlag |= ComboBoxDrawFlag.OnError1;
            }

            if (Item.IsFlagSet(ComboBoxItemFlag.OnError2))
            {
                DrawFlag |= ComboBoxDrawFlag.OnError2;
            }

            bool flag = IsDrawFlagSet(DrawFlag, ComboBoxDrawFlag.Arrow);
            MyComboBocColorItem colors = GetColors(DrawFlag);
            // Grid mode with arrow uses the compact static renderer with a vector arrow instead of
            // the bitmap arrow, border and multi-line layout below.
            if (m_PaintOnGrid & flag)
            {
                Rectangle rcPaint = rcBound;
                // Shrinking by one pixel keeps the right and bottom border lines inside the client
                // area.
                rcPaint.Width--;
                rcPaint.Height--;
                DrawComboBox(g, Item.p_Image, colors.cBorder, colors.cFore, colors.cBack, MyAppearance.Font_SansSerif_10, Item.GetText(0), rcPaint, ComboBoxState.Normal, ComboBoxDrawFlag.Arrow, TextFlag);
                return;
            }

            Rectangle rcBound2 = rcBound;
            MyExtensions.DrawSolidBrush(g, rcBound2, colors.cBack);
            // The bitmap arrow sits in a 23 px strip at the right edge with its own background and
            // a separating line.
            if (m_Arrow != null && m_ArrowDisabled != null && flag)
            {
                Rectangle rc = rcBound2;
                rc.X = rc.Right - 23;
                bool flag2 = p_Enabled && !p_ReadOnly;
                MyExtensions.DrawSolidBrush(g, rc, flag2 ? m_DrawInfo.cArrowBack : m_DrawInfo.cArrowBackDisabled);
                // Centres the bitmap in the strip; with a 16 px wide image, (16 − 23) / 2
                // truncates to −3, so x = Right − 23 + 3 + 1 = Right − 19.
                g.DrawImage((!flag2) ? m_ArrowDisabled : m_Arrow, rcBound2.Right - 23 - (m_Arrow.Width - 23) / 2 + 1, rcBound2.Top + (rcBound2.Height - m_Arrow.Height) / 2, m_Arrow.Width, m_Arrow.Height);
                MyExtensions.DrawLine(g, flag2 ? m_DrawInfo.cBorder : m_DrawInfo.cBorderDisabled, rcBound2.Right - 23, rcBound2.Top, rcBound2.Right - 23, rcBound2.Bottom);
            }

            // Multi-line items draw each text line in its own band; line i starts at Y + 1 + OffY
            // + i × (height + spacing + 2), so with 17/1 and OffY 3 the lines start at Y + 4 and Y
            // + 24.
            if (p_Lines > 1)
            {
                for (int i = 0; i < p_Lines; i++)
                {
                    Rectangle rcBound3 = rcBound2;
                    rcBound3.Y = rcBound2.Y + 1 + OffY + i * (p_LineHeight + p_LineSpace + 2);
                    rcBound3.Height = p_LineHeight;
                    // Items with titles split each band: the title column is p_TitleWidth wide and
                    // the text fills the rest of the band to its right.
                    if (Item.p_HasTitle)
                    {
                        Rectangle rcBound4 = rcBound3;
                        rcBound4.X++;
                        rcBound4.Width = p_TitleWidth;
                        // Only the first line shows the item image; later lines use the
                        // transparent image so titles stay aligned with the first line.
                        MyExtensions.DrawBrushText(g, rcBound4, Color.Empty, null, (i == 0) ? Item.p_Image : Item.p_ImageTransparent, MyAppearance.Font_SansSerif_9_5, colors.cFore, false, Item.GetTitle(i), true, TextFlag);
                        Rectangle rcBound5 = rcBound3;
                        rcBound5.X = rcBound4.Right;
                        rcBound5.Width = rcBound3.Right - rcBound5.X;
                        MyExtensions.DrawBrushText(g, rcBound5, Color.Empty, null, null, MyAppearance.Font_SansSerif_9_5, colors.cFore, false, Item.GetText(i), true, TextFlag);
                    }
                    else
                    {
                        MyExtensions.DrawText(g, MyAppearance.Font_SansSerif_9_5, rcBound3, colors.cFore, Item.GetText(i), TextFlag);
                    }
                }
            }
            else
            {
                // A single-line item uses the dimmed image when the control is disabled;
                // p_Image_Disabled builds it on first access.
                Image img = p_Enabled ? Item.p_Image : Item.p_Image_Disabled;
                Rectangle rcBound6 = rcBound2;
                rcBound6.Y += 3;
                rcBound6.X--;
                // The text area stops before the 23 px arrow strip so long text does not run under
                // the arrow.
                if (flag)
                {
                    rcBound6.Width -= 23;
                }

                int xoffset = 1;
                MyExtensions.DrawBrushText(g, rcBound6, Color.Empty, null, img, xoffset, MyAppearance.Font_SansSerif_9_5, colors.cFore, false, Item.GetText(0), true, TextFlag);
            }

            // The border rectangle is widened one pixel to the left and top while keeping its
            // right and bottom edges, matching the arrow strip and background.
            if (flag)
            {
                Rectangle rect = rcBound2;
                rect.X--;
                rect.Width++;
                rect.Y--;
                rect.Height++;
                MyExtensions.DrawRectangleBorder(g, rect, colors.cBorder, 1);
            }
        }

        /// <summary>
        /// Draws one entry of the open list; no Arrow flag is passed, so entries get neither arrow
        /// nor border, and their text starts at offset 0.
        /// </summary>
        private void OnDrawItemEvent(object sender, DrawItemEventArgs e)
        {
            // An index of −1 (nothing to draw) and entries that are not MyComboBoxItem are skipped
            // without painting.
            if (e.Index >= 0 && base.Items[e.Index] is MyComboBoxItem myComboBoxItem)
            {
                // Highlighted entries get the Selected flag, which chooses the selected background
                // in GetColors unless the control is read-only or disabled.
                ComboBoxDrawFlag comboBoxDrawFlag = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? ComboBoxDrawFlag.Selected : ComboBoxDrawFlag.None;
                if ((m_Flags & ComboBoxFlag.OnError1) == ComboBoxFlag.OnError1)
                {
                    comboBoxDrawFlag |= ComboBoxDrawFlag.OnError1;
                }

                if ((m_Flags & ComboBoxFlag.OnError2) == ComboBoxFlag.OnError2)
                {
                    comboBoxDrawFlag |= ComboBoxDrawFlag.OnError2;
                }

                Draw(e.Graphics, e.Bounds, 0, myComboBoxItem, comboBoxDrawFlag);
            }
        }

        /// <summary>
        /// Replaces all entries with the list's items without choosing a selection; a null list
        /// just empties the control.
        /// </summary>
        public void AddList(MyList<MyComboBoxItem> List)
        {
            if (List == null)
            {
                List = new MyList<MyComboBoxItem>();
            }

            // BeginUpdate and EndUpdate suppress repainting while the items are exchanged.
            BeginUpdate();
            base.Items.Clear();
            base.Items.AddRange(List.ToArray());
            EndUpdate();
        }

        /// <summary>
        /// Replaces the entries and then selects by value, falling back to the first entry when no
        /// value matches.
        /// </summary>
        public void AddList(MyList<MyComboBoxItem> List, object SelectThisValue)
        {
            BeginUpdate();
            base.Items.Clear();
            base.Items.AddRange(List.ToArray());
            SelectItemByValue(SelectThisValue);
            EndUpdate();
        }

        /// <summary>
        /// Replaces the entries and selects the first one accepted by match, otherwise the first
        /// entry, or nothing when the list is empty.
        /// </summary>
        public void AddListAndSelect(MyList<MyComboBoxItem> List, Predicate<MyComboBoxItem> match)
        {
            BeginUpdate();
            base.Items.Clear();
            base.Items.AddRange(List.ToArray());
            // The index in List equals the index in Items because the items were just added in the
            // same order.
            int num = List.FindIndex(match);
            if (num >= 0)
            {
                base.SelectedIndex = num;
            }
            else if (base.Items.Count > 0)
            {
                base.SelectedIndex = 0;
            }
            else
            {
                base.SelectedIndex = -1;
            }

            EndUpdate();
        }

        /// <summary>
        /// Equality test used by SelectItemByValue; when unset, that method installs the default
        /// permanently.
        /// </summary>
        public MyComboBoxValueIsEqual p_Comparison { get; set; }

        /// <summary>
        /// Static object.Equals: true for two nulls, false when only one is null, otherwise
        /// A.Equals(B).
        /// </summary>
        private bool DefaultComboBoxValueIsEqual(object A, object B) => Equals(A, B);

        /// <summary>
        /// Selects the first MyComboBoxItem whose p_Value equals SelectThisValue under
        /// p_Comparison; a null value or no match selects the first entry, and an empty list clears
        /// the selection.
        /// </summary>
        public void SelectItemByValue(object SelectThisValue)
        {
            int num = -1;
            if (p_Comparison == null)
            {
                // The default is stored in the property, so later calls reuse it unless a caller
                // assigns another comparison.
                p_Comparison = DefaultComboBoxValueIsEqual;
            }

            if (p_Comparison != null && SelectThisValue != null)
            {
                for (int i = 0; i < base.Items.Count; i++)
                {
                    if (base.Items[i] is MyComboBoxItem myComboBoxItem && p_Comparison(myComboBoxItem.p_Value, SelectThisValue))
                    {
                        num = i;
                        break;
                    }
                }
            }

            if (num >= 0 && num < base.Items.Count)
            {
                base.SelectedIndex = num;
            }
            else if (base.Items.Count > 0)
            {
                base.SelectedIndex = 0;
            }
            else
            {
                base.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Selects the first entry whose value satisfies match, else the first entry, else nothing;
        /// every entry must be a MyComboBoxItem whose value casts to T, or the cast throws.
        /// </summary>
        public void SelectItemByValue<T>(Predicate<T> match)
        {
            for (int i = 0; i < base.Items.Count; i++)
            {
                if (match((T)((MyComboBoxItem)base.Items[i]).p_Value))
                {
                    base.SelectedIndex = i;
                    return;
                }
            }

            if (base.Items.Count > 0)
            {
                base.SelectedIndex = 0;
            }
            else
            {
                base.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Returns default(T) when nothing is selected; otherwise casts the value directly, which
        /// throws if it is not a T (or is null for a value-type T).
        /// </summary>
        public T SelectedItemValueAs<T>()
        {
            if (!(base.SelectedItem is MyComboBoxItem myComboBoxItem))
            {
                return default(T);
            }

            return (T)myComboBoxItem.p_Value;
        }

        /// <summary>
        /// Backing field for p_Lines, initialised before the constructor body runs so the first
        /// read is already 1.
        /// </summary>
        private int m_Lines = 1;

        /// <summary>
        /// Width in pixels of the title column for items that have titles.
        /// </summary>
        public int p_TitleWidth { get; set; }

        /// <summary>
        /// Wraps a new non-grid combo box for a ToolStrip; AutoSize is off so the given Width is
        /// kept.
        /// </summary>
        public static ToolStripControlHost CreateToolStripComboBox(object Tag, int Width, string ToolTipText)
        {
            ToolStripControlHost toolStripControlHost = new ToolStripControlHost(new MyComboBox
            {
                Tag = Tag,
                Width = Width,
                AutoSize = false
            });

            toolStripControlHost.Margin = new Padding(4, 1, 0, 3);
            ToolStripControlHost toolStripControlHost2 = toolStripControlHost;
            // Null or empty tooltip text leaves the host's tooltip unset.
            if (ToolTipText != null && ToolTipText.Length > 0)
            {
                toolStripControlHost2.ToolTipText = ToolTipText;
            }

            return toolStripControlHost2;
        }

        public static ToolStripControlHost CreateToolStripComboBox(object Tag, int Width) => CreateToolStripComboBox(Tag, Width, null);

        /// <summary>
        /// Draws a filled downward triangle scaled to the rectangle: corners at 20% and 80% of the
        /// width at 30% of the height, and the tip at 50% width, 30% above the bottom.
        /// </summary>
        private static void DrawComboBoxArrow(Graphics g, Rectangle rcArrow, ComboBoxDrawFlag DrawFlag)
        {
            if ((DrawFlag & ComboBoxDrawFlag.Arrow) != ComboBoxDrawFlag.Arrow)
            {
                return;
            }

            // Per-percent scale factors; a 15 × 16 rectangle gives corners at (3, 4.8), (12, 4.8)
            // and (7.5, 11.2) relative to its top left.
            float num = (float)rcArrow.Width / 100f;
            float num2 = (float)rcArrow.Height / 100f;
            PointF[] points = new PointF[3]
            {
                new PointF((float)(rcArrow.Left) + 20f * num, (float)(rcArrow.Top) + 30f * num2),
                new PointF((float)(rcArrow.Right) - 20f * num, (float)(rcArrow.Top) + 30f * num2),
                new PointF((float)(rcArrow.Left) + 50f * num, (float)(rcArrow.Bottom) - 30f * num2)
            };

            // The graphics settings are saved and restored so anti-aliasing does not leak into
            // later drawing on the same Graphics.
            SmoothingMode smoothingMode = g.SmoothingMode;
            InterpolationMode interpolationMode = g.InterpolationMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            using (GraphicsPath graphicsPath = new GraphicsPath())
            {
                graphicsPath.StartFigure();
                graphicsPath.AddLines(points);
                graphicsPath.CloseFigure();
                Color color2 = (((DrawFlag & ComboBoxDrawFlag.Disabled) == ComboBoxDrawFlag.Disabled) ? m_DrawInfo.cArrowDisabled : m_DrawInfo.cArrow);
                using (Brush brush = new SolidBrush(color2))
                {
                    g.FillPath(brush, graphicsPath);
                }
            }

            g.SmoothingMode = smoothingMode;
            g.InterpolationMode = interpolationMode;
        }

        /// <summary>
        /// Static renderer for a compact combo box: filled bordered rectangle, optional image at
        /// the left, text, and a vector arrow when the rectangle leaves room; also used for grid
        /// cells.
        /// </summary>
        public static void DrawComboBox(Graphics g, Image Img, Color cBorder, Color cFore, Color cBack, Font f, string s, Rectangle rcPaint, ComboBoxState State, ComboBoxDrawFlag DrawFlag, TextFormatFlags Flag)
        {
            if (g == null)
            {
                return;
            }

            Rectangle rect = rcPaint;
            Rectangle rectangle = rect;
            // Fills the back color and draws the border in one call, covering the whole paint
            // rectangle.
            MyExtensions.FillRectangle(g, cBorder, cBack, rectangle);
            if (Img != null)
            {
                // Image 5 px from the left edge and vertically centred (plus 1 px); the text area
                // then moves right by the image width plus 3 px.
                Rectangle rectangle2 = new Rectangle(rectangle.Left + 5, rectangle.Top + (rectangle.Height - Img.Height) / 2 + 1, Img.Width, Img.Height);
                g.DrawImage(Img, rectangle2.X, rectangle2.Y, Img.Width, Img.Height);
                int num = Img.Width + 3;
                rectangle.Width -= num;
                rectangle.X += num;
            }

            // NoPrefix shows an ampersand in item text literally instead of as a mnemonic
            // underline.
            Flag |= TextFormatFlags.NoPrefix;
            // The arrow is drawn only when more than 17 px remain; e.g. 100 px leaves 81 px of
            // text width and puts the 15 px arrow at Right − 17, while a 17 px area draws text
            // only.
            if (rectangle.Width > TEXT_OFFSET)
            {
                MyExtensions.DrawText(g, f, new Rectangle(rectangle.Left + 2, rectangle.Top + 1, rectangle.Width - 2 - TEXT_OFFSET, rectangle.Height - 1), cFore, s, Flag);
                DrawComboBoxArrow(g, new Rectangle(rectangle.Right - TEXT_OFFSET, rectangle.Top + 1, ARROW_WIDTH, rectangle.Height - 1), DrawFlag);
            }
            else
            {
                MyExtensions.DrawText(g, f, new Rectangle(rectangle.Left + 2, rectangle.Top + 1, rectangle.Width - 2, rectangle.Height - 1), cFore, s, Flag);
            }

            // Hot state adds a 2 px marked border on top of the normal one.
            if (State == ComboBoxState.Hot)
            {
                MyExtensions.DrawRectangleBorder(g, rcPaint, MyAppearance.GetColor(ColorID.ComboBox_Border_Marked), 2);
            }
        }
    }

    /// <summary>
    /// Color set read from MyAppearance when an instance is created; MyComboBox keeps a single
    /// static instance of it.
    /// </summary>
    public class MyComboBoxDrawInfo
    {
        public Color cFore = MyAppearance.GetColor(ColorID.ComboBox_Fore);

        public Color m_ColFore_Error1 = MyAppearance.GetColor(ColorID.ComboBox_Fore_Error1);

        public Color m_ColFore_Error2 = MyAppearance.GetColor(ColorID.ComboBox_Fore_Error2);

        public Color cForeDisabled = MyAppearance.GetColor(ColorID.ComboBox_Fore_Disabled);

        public Color m_ColBack_Normal = MyAppearance.GetColor(ColorID.ComboBox_Back);

        public Color cBackDisabled = MyAppearance.GetColor(ColorID.ComboBox_Back_Disabled);

        public Color m_ColBack_Selected = MyAppearance.GetColor(ColorID.ComboBox_Back_Selected);

        public Color m_ColBack_Error1 = MyAppearance.GetColor(ColorID.ComboBox_Back_Error1);

        public Color m_ColBack_Error2 = MyAppearance.GetColor(ColorID.ComboBox_Back_Error2);

        public Color m_ColBack_ReadOnly = MyAppearance.GetColor(ColorID.ComboBox_Back_ReadOnly);

        public Color cBorder = MyAppearance.GetColor(ColorID.ComboBox_Border);

        public Color cBorderDisabled = MyAppearance.GetColor(ColorID.ComboBox_Border_Disabled);

        /// <summary>
        /// Read-only borders use the same appearance color as disabled borders.
        /// </summary>
        public Color cBorderReadOnly = MyAppearance.GetColor(ColorID.ComboBox_Border_Disabled);

        public Color cBorderFocused = MyAppearance.GetColor(ColorID.ComboBox_Border_Focused);

        public Color cArrow = MyAppearance.GetColor(ColorID.ComboBox_Arrow);

        public Color cArrowDisabled = MyAppearance.GetColor(ColorID.ComboBox_Arrow_Disabled);

        public Color cArrowBack = MyAppearance.GetColor(ColorID.ComboBox_Arrow_Back);

        public Color cArrowBackDisabled = MyAppearance.GetColor(ColorID.ComboBox_Arrow_Back_Disabled);
    }

    /// <summary>
    /// List entry holding a value, its text lines and optional title lines, images and error flags;
    /// the arrays are kept by reference.
    /// </summary>
    public class MyComboBoxItem
    {
        private readonly object m_Value;

        private string[] m_Title;

        private string[] m_Text;

        private Image m_Image;

        private ComboBoxItemFlag m_Flag;

        /// <summary>
        /// Shared empty item that Draw paints when nothing is selected; it has one empty text line
        /// and no value.
        /// </summary>
        public static MyComboBoxItem m_Empty = new MyComboBoxItem(null, string.Empty);

        private readonly Image m_ImageTransparent;

        private Image m_Image_Disabled;

        /// <summary>
        /// Arrays are stored as passed, so SetText writes into the caller's array as well.
        /// </summary>
        public MyComboBoxItem(object Value, string[] Title, string[] Text, Image Img, Image ImgTransparent, ComboBoxItemFlag Flag)
        {
            m_Value = Value;
            m_Title = Title;
            m_Text = Text;
            m_Image = Img;
            m_ImageTransparent = ImgTransparent;
            m_Flag = Flag;
        }

        public MyComboBoxItem(object Value, string[] Text)
            : this(Value, null, Text, null, null, ComboBoxItemFlag.None)
        {
        }

        public MyComboBoxItem(object Value, string Text, Image Img)
            : this(Value, null, new string[1]
            {
                Text
            }, Img, null, ComboBoxItemFlag.None)
        {
        }

        public MyComboBoxItem(object Value, string DisplayString)
            : this(Value, null, new string[1]
            {
                DisplayString
            }, null, null, ComboBoxItemFlag.None)
        {
        }

        public MyComboBoxItem(object Value, string DisplayString, ComboBoxItemFlag Flag)
            : this(Value, null, new string[1]
            {
                DisplayString
            }, null, null, Flag)
        {
        }

        /// <summary>
        /// Adds bits to the item flags, while RepFlag replaces them all.
        /// </summary>
        public void SetFlag(ComboBoxItemFlag Flag)
        {
            m_Flag |= Flag;
        }

        public void RepFlag(ComboBoxItemFlag Flag)
        {
            m_Flag = Flag;
        }

        public bool IsFlagSet(ComboBoxItemFlag Flag) => (m_Flag & Flag) == Flag;

        /// <summary>
        /// Any non-null title array, even an empty one, makes Draw use the title/text column
        /// layout.
        /// </summary>
        public bool p_HasTitle => m_Title != null;

        /// <summary>
        /// Out-of-range lines or a missing array give an empty string, so callers can ask for more
        /// lines than the item has.
        /// </summary>
        public string GetText(int Line)
        {
            if (m_Text != null && Line >= 0 && Line < m_Text.Length)
            {
                return m_Text[Line];
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes only into an existing slot; out-of-range lines and a missing array are ignored
        /// without growing the array.
        /// </summary>
        public void SetText(int Line, string Text)
        {
            if (m_Text != null && Line >= 0 && Line < m_Text.Length)
            {
                m_Text[Line] = Text;
            }
        }

        public void SetText(string Text)
        {
            SetText(0, Text);
        }

        public string GetTitle(int Line)
        {
            if (m_Title != null && Line >= 0 && Line < m_Title.Length)
            {
                return m_Title[Line];
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the text array length directly, so the item must have been created with a text
        /// array.
        /// </summary>
        public int p_DisplayStringCount => m_Text.Length;

        public object p_Value => m_Value;

        public Image p_Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        public Image p_ImageTransparent => m_ImageTransparent;

        /// <summary>
        /// Built from m_Image on first access and cached; once built it is not refreshed if p_Image
        /// is replaced later.
        /// </summary>
        public Image p_Image_Disabled
        {
            get
            {
                if (m_Image_Disabled == null && m_Image != null)
                {
                    m_Image_Disabled = MyExtensions.MakeWatermark(m_Image);
                }

                return m_Image_Disabled;
            }
        }

        /// <summary>
        /// Returns a new comparer that orders items by their text lines.
        /// </summary>
        public static IComparer<MyComboBoxItem> NewComparer()
        {
            return new MyComparer_ComboBoxItem();
        }
    }

    public class MyComparer_ComboBoxItem : MyComparer<MyComboBoxItem>
    {
        /// <summary>
        /// Compares the text lines pairwise with culture-sensitive string comparison and returns
        /// the first difference; lines beyond an item's count read as empty, so ["a"] sorts before
        /// ["a", "b"].
        /// </summary>
        public override int Compare(MyComboBoxItem A, MyComboBoxItem B)
        {
            for (int i = 0; i < Math.Max(A.p_DisplayStringCount, B.p_DisplayStringCount); i++)
            {
                string text = A.GetText(i);
                string text2 = B.GetText(i);
                int num = text.CompareTo(text2);
                if (num != 0)
                {
                    return num;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Border, back and fore colors for one flag combination; GetColors overwrites all three before
    /// caching.
    /// </summary>
    public class MyComboBocColorItem
    {
        public Color cBorder = Color.Red;

        public Color cBack = Color.Red;

        public Color cFore = Color.Red;
    }
}
