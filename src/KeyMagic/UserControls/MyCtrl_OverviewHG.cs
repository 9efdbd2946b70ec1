/*
 * A custom-drawn control that hands its painting, resizing and mouse input to a MyHG_Data object
 * kept on the control data it was last given. OnSetState must run first: it stores the control
 * data and the height option, creates the MyHG_Data on first use or refreshes it when forced, then
 * refreshes it against this control. Until then every handler only calls the base class, because
 * p_HG_Data stays null.
 */
using System.Windows.Forms;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_OverviewHG : MyUserControl
    {
        /// <summary>
        /// Set by OnSetState and null until then.
        /// </summary>
        private MyCtrlData_Struct m_CtrlData;
        /// <summary>
        /// Stored so that metric refreshes after a resize use the same height option as the last
        /// OnSetState call.
        /// </summary>
        private bool m_OptimiseHeight;

        public MyCtrl_OverviewHG()
        {
            m_CtrlData = null;
            m_OptimiseHeight = false;
        }

        /// <summary>
        /// Reads through to the control data, so a MyHG_Data created or replaced there is picked
        /// up. It is null while no data is set.
        /// </summary>
        private MyHG_Data p_HG_Data
        {
            get { return m_CtrlData == null ? null : m_CtrlData.m_HG_Data; }
        }

        public void OnSetState(MyCtrlData_Struct CtrlData, bool ForceRefreshState, bool OptimiseHeight)
        {
            m_CtrlData = CtrlData;
            m_OptimiseHeight = OptimiseHeight;
            // RefreshHG runs only on an existing object and only when the caller forces it. A
            // newly created object skips that call.
            if (CtrlData.m_HG_Data == null)
            {
                CtrlData.m_HG_Data = new MyHG_Data(CtrlData);
            }
            else if (ForceRefreshState)
            {
                CtrlData.m_HG_Data.RefreshHG(true);
            }
            // Runs in both branches, so the object is always refreshed against this control with
            // the current height option.
            CtrlData.m_HG_Data.Refresh(this, OptimiseHeight);
        }

        public void OnRefreshMetrics()
        {
            if (p_HG_Data != null)
            {
                p_HG_Data.RefreshMetrics(this, m_OptimiseHeight);
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // Recomputes metrics on every resize, and does nothing before OnSetState.
            OnRefreshMetrics();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (p_HG_Data != null)
            {
                p_HG_Data.OnPaint(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (p_HG_Data != null)
            {
                p_HG_Data.OnMouseDown(this, e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (p_HG_Data != null)
            {
                p_HG_Data.OnMouseMove(this, e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (p_HG_Data != null)
            {
                p_HG_Data.OnMouseUp(this, e);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (p_HG_Data != null)
            {
                p_HG_Data.OnMouseWheel(this, e);
            }
        }
    }
}
