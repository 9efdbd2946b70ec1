/*
 * A text box, hosted in a tool strip, for running a search and undoing it. One button and the
 * Return/Escape keys switch between Find mode, which asks the handler to execute, and Cancel mode,
 * which asks it to restore. The button images, texts, default tag and width are held in static
 * fields set by InitClass, so InitClass has to run before any instance is built: the parameterless
 * constructor reads those fields, and changing mode calls m_GetStr_Obj. The host's find handler is
 * attached afterwards through SetHandler.
 */
using CommonClasses;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CommonControls
{
    public class MyTextBox_ToolStripFind : MyTextBox
    {
        /// <summary>
        /// Turns the stored text objects into the button caption; InitClass replaces a null
        /// delegate with one that returns "?" for null.
        /// </summary>
        public delegate string Delegate_GetStr_Obj(object StrObj);
        private static object m_Tag = null;
        private static int m_Width = 0;
        private static Image m_Img_Find = null;
        private static Image m_Img_Cancel = null;
        private static object m_TxtObj_Find = null;
        private static object m_TxtObj_FindCancel = null;
        private static Delegate_GetStr_Obj m_GetStr_Obj = null;
        /// <summary>
        /// Starts at the enum's default value, so a mode equal to that default counts as already
        /// applied when OnModeChange is first called.
        /// </summary>
        public FindMode m_Mode;
        private OnFind m_Handler;
        /// <summary>
        /// Takes tag and width from the values stored by InitClass, always in Find mode.
        /// </summary>
        public MyTextBox_ToolStripFind()
            : this(m_Tag, m_Width, true, FindMode.Find)
        {
        }
        public MyTextBox_ToolStripFind(object Tag, int Width
            , bool RightAligned, FindMode Mode)
        {
            // The tag is copied onto the inner text box as well, so code that sees only p_TextBox
            // can read it.
            this.Tag = p_TextBox.Tag = Tag;
            Font = CommonClasses.MyAppearance.Font_TextBox;
            this.Width = Width;
            AutoSize = false;
            Padding = new Padding(5, 0, 0, 0);
            OnModeChange(Mode);
        }
        public void SetHandler(OnFind Handler)
        {
            m_Handler = Handler;
        }
        /// <summary>
        /// Sets the button's image, caption and click handler for the new mode; asking for the
        /// current mode does nothing, so the button is not set up again.
        /// </summary>
        public void OnModeChange(FindMode NewMode)
        {
            if (m_Mode == NewMode)
            {
                return;
            }
            switch (NewMode)
            {
                case FindMode.Find:
                    {
                        SetBtnInfo_Custom(m_Img_Find, m_GetStr_Obj(m_TxtObj_Find), _OnBtnClick);
                        break;
                    }
                case FindMode.Cancel:
                    {
                        SetBtnInfo_Custom(m_Img_Cancel, m_GetStr_Obj(m_TxtObj_FindCancel), _OnBtnClick);
                        break;
                    }
            }
            m_Mode = NewMode;
        }
        /// <summary>
        /// Returns false when no handler is set, so the key falls through to normal processing;
        /// otherwise the key is consumed.
        /// </summary>
        private bool _OnFindCmd(FindCmd Cmd)
        {
            if (m_Handler != null)
            {
                switch (Cmd)
                {
                    case FindCmd.Execute:
                        {
                            // Blank input does not reach the handler: it beeps and stays in Find
                            // mode, but still counts as handled.
                            if (string.IsNullOrWhiteSpace(p_TextBox.Text.Trim()))
                            {
                                using (new CommonClasses.MyWaitCursor(100))
                                {
                                    System.Media.SystemSounds.Beep.Play();
                                }
                            }
                            else
                            {
                                // The handler runs before the mode switch, so a handler that
                                // throws leaves the box in its old mode.
                                m_Handler(FindCmd.Execute);
                                OnModeChange(FindMode.Cancel);
                            }
                            return true;
                        }
                    case FindCmd.Restore:
                        {
                            m_Handler(FindCmd.Restore);
                            OnModeChange(FindMode.Find);
                            return true;
                        }
                }
            }
            return false;
        }
        /// <summary>
        /// Matches keyData exactly, so only plain Return and Escape act; Shift+Return and similar
        /// combinations carry modifier bits and go to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var m = (CommonClasses.WM_Msg)msg.Msg;
            if (m == CommonClasses.WM_Msg.WM_KEYDOWN || m == CommonClasses.WM_Msg.WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.Return:
                        {
                            if (_OnFindCmd(FindCmd.Execute))
                            {
                                return true;
                            }
                            break;
                        }
                    case Keys.Escape:
                        {
                            if (_OnFindCmd(FindCmd.Restore))
                            {
                                return true;
                            }
                            break;
                        }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// The same button acts by mode: in Find it executes, in Cancel it restores, and each of
        /// these switches the mode in turn.
        /// </summary>
        private void _OnBtnClick(MyTextBox mtb, object Param)
        {
            switch (m_Mode)
            {
                case FindMode.Find:
                    {
                        _OnFindCmd(FindCmd.Execute);
                        break;
                    }
                case FindMode.Cancel:
                    {
                        _OnFindCmd(FindCmd.Restore);
                        break;
                    }
            }
        }
        #region [ Init ]
        /// <summary>
        /// Builds a box with the parameterless constructor, so InitClass values apply. The host
        /// copies the tag and uses a fixed height of 23 instead of auto-size.
        /// </summary>
        private static ToolStripControlHost NewControlHost(bool RightAligned)
        {
            var txt = new MyTextBox_ToolStripFind();
            var h = new ToolStripControlHost(txt);
            h.Tag = txt.Tag;
            h.Padding = new Padding(5, 0, 0, 0);
            h.AutoSize = false;
            h.Height = 23;
            if (RightAligned)
            {
                h.Alignment = ToolStripItemAlignment.Right;
            }
            return h;
        }
        /// <summary>
        /// Public hosts are always right-aligned.
        /// </summary>
        public static ToolStripControlHost NewControlHost()
        {
            return NewControlHost(true);
        }
        private static string _Delegate_GetStr_Obj(object TxtObj)
        {
            if (TxtObj == null)
            {
                return "?";
            }
            return TxtObj.ToString();
        }
        /// <summary>
        /// Static setup shared by every later instance; instances built before a new call keep
        /// their earlier button settings.
        /// </summary>
        public static void InitClass(object Tag, int Width
            , Image Img_Find, Image Img_Cancel
            , Delegate_GetStr_Obj GetStr_Obj
            , object TxtObj_Find, object TxtObj_FindCancel)
        {
            m_Tag = Tag; m_Width = Width;
            m_Img_Find = Img_Find; m_Img_Cancel = Img_Cancel;
            if (GetStr_Obj == null)
            {
                m_GetStr_Obj = _Delegate_GetStr_Obj;
            }
            else
            {
                m_GetStr_Obj = GetStr_Obj;
            }
            m_TxtObj_Find = TxtObj_Find;
            m_TxtObj_FindCancel = TxtObj_FindCancel;
        }
        #endregion
    }
}
