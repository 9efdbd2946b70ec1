/*
 * A tool strip with the grip hidden, drawn by MyRenderer, that keeps an appearance value. Changing
 * the appearance repaints the strip.
 */
using CommonClasses;
using System.ComponentModel;
using System.Windows.Forms;

namespace CommonControls
{
    public class MyToolStrip : System.Windows.Forms.ToolStrip
    {
        /// <summary>
        /// Starts as Normal; Appearance_Restore2Default sets it back to Normal.
        /// </summary>
        private ToolStripAppearance m_Appearance;
        public MyToolStrip()
            : base()
        {
            m_Appearance = ToolStripAppearance.Normal;
            InitializeComponent();
            GripStyle = ToolStripGripStyle.Hidden;
            Renderer = new MyRenderer();
        }
        public ToolStripAppearance GetAppearance()
        {
            return m_Appearance;
        }
        /// <summary>
        /// Refresh repaints the strip after the value changes.
        /// </summary>
        public void Appearance_Swap(ToolStripAppearance New)
        {
            m_Appearance = New;
            this.Refresh();
        }
        public void Appearance_Restore2Default()
        {
            Appearance_Swap(ToolStripAppearance.Normal);
        }
        /// <summary>
        /// Finds the first item whose runtime type is exactly T, so items of types derived from T
        /// are skipped. Only that one item is removed.
        /// </summary>
        public bool TryRemoveItemFirstOrDefault<T>(out T firstItem)
            where T : ToolStripItem
        {
            firstItem = default(T);
            foreach (var item in this.Items)
            {
                if (item.GetType() == typeof(T))
                {
                    firstItem = (T)item;
                    break;
                }
            }
            // Null here means no match, and the items stay unchanged.
            if (firstItem == null)
            {
                return false;
            }
            this.Items.Remove(firstItem);
            return true;
        }
        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
