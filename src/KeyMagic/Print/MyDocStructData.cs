/*
 * Document data for a structure printout. It keeps the lock system to print and an m_Init flag,
 * provides no table records and never asks for a reload.
 */
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Print
{
    public class MyDocStructData : MyDocData
    {
        #region Members

        /// <summary>
        /// Set on construction and by every InitData call, whatever the flags are.
        /// </summary>
        public bool m_Init;
        public MyRecMain_LockSys m_LockSys;

        #endregion

        #region Constructor

        public MyDocStructData(MyDocDataPool DocDataPool, MyRecMain_LockSys LockSys)
            : base(DocDataPool)
        {
            m_LockSys = LockSys;
            m_Init = true;
        }

        #endregion

        #region MyDocData

        public override MyTblRecList GetTblRecList(DocuObjTblType TblType)
        {
            return null;
        }

        public override void InitData(DocDataInitFlag flag)
        {
            m_Init = true;
        }

        public override bool IsLoadRequired(MyPrintDoc Doc)
        {
            return false;
        }

        #endregion
    }
}
