/*
 * Records a tab direction and the local time at which the record was created.
 */
using System;

namespace CommonControls
{
    public class MyLastTabInfo
    {
        public DateTime m_datetime;
        public bool m_forward;

        public MyLastTabInfo(bool Forward)
        {
            m_datetime = DateTime.Now;
            m_forward = Forward;
        }
    }
}
