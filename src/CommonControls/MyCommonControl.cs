/*
 * Factory helpers that build configured ToolStrip menu items and drop-down buttons, attaching
 * click handlers only when one is supplied.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
    public static class MyCommonControl
    {
        public static ToolStripMenuItem NewMenuItem(object Tag, string Text, Image Img, bool Checked, EventHandler OnClick)
        {
            var item = new ToolStripMenuItem(Text, Img)
            {
                Tag = Tag,
                Checked = Checked
            };
            if (OnClick != null)
            {
                item.Click += OnClick;
            }
            return item;
        }

        public static ToolStripDropDownButton NewDropDownBtn(object Tag, string Text, Image Img, string ToolTipText, EventHandler OnItemClick, MyList<ToolStripMenuItem> Items)
        {
            // Without an image the button shows text only; otherwise it shows image and text.
            var btn = new ToolStripDropDownButton(Text, Img)
            {
                Tag = Tag,
                ToolTipText = ToolTipText,
                DisplayStyle = Img == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText
            };
            if (Items != null)
            {
                foreach (ToolStripMenuItem item in Items)
                {
                    if (OnItemClick != null)
                    {
                        // OnItemClick is added to each item on top of any handler it already has,
                        // such as one from NewMenuItem, so both run on a click.
                        item.Click += OnItemClick;
                    }
                    btn.DropDownItems.Add(item);
                }
            }
            return btn;
        }
    }
}
