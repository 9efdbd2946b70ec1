/*
 * Caches one loaded document data list per print document, next to the table, selected records and
 * key-state data that documents read while loading. IsLoadRequired reports whether a document
 * still needs loading. Load runs LoadData with a worker and stores the result. Get returns the
 * cached list or loads it at once without a worker.
 */
using System.Collections.Generic;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Journal;
using KeyMagic.Threading;

namespace KeyMagic.Print
{
    public class MyDocDataPool
    {
        #region Members

        Dictionary<MyPrintDoc, MyDocDataList> m_Dict;

        public MyTblMain_Module p_Tbl { get; private set; }
        public MyList<MyGridRowBase> p_Recs { get; private set; }
        public MyChgKeyStatePrintData p_ChgKeyStatePrintData { get; private set; }

        #endregion

        #region Constructor

        public MyDocDataPool()
            : this(null, null, null)
        {
        }

        public MyDocDataPool(MyTblMain_Module Tbl, MyList<MyGridRowBase> Recs, MyChgKeyStatePrintData ChgKeyStatePrintData)
        {
            p_Tbl = Tbl;
            p_Recs = Recs;
            p_ChgKeyStatePrintData = ChgKeyStatePrintData;
            m_Dict = new Dictionary<MyPrintDoc, MyDocDataList>();
        }

        #endregion

        #region Methods

        public bool IsLoadRequired(MyPrintDoc Doc)
        {
            MyDocDataList List;
            // A document never loaded here always needs a load.
            if (!m_Dict.TryGetValue(Doc, out List))
                return true;
            return List.IsLoadRequired(Doc);
        }

        public MyDocDataList Load(MyPrintDoc Doc, MyForm_Worker Worker)
        {
            MyDocDataList List = Doc.LoadData(Worker);
            // A null or cancelled result gives an empty list that is not stored, so the document
            // still reports that it needs a load.
            if (List == null || MyForm_Worker.IsCancellationPending(Worker))
                return new MyDocDataList(Doc.p_Docu.p_Type);
            lock (m_Dict)
                m_Dict[Doc] = List;
            return List;
        }

        public MyDocDataList Get(MyPrintDoc Doc)
        {
            MyDocDataList List;
            lock (m_Dict)
            {
                if (m_Dict.TryGetValue(Doc, out List))
                    return List;
            }
            // Loading runs outside the lock, so the pool is not held while it runs. A null result
            // is stored as an empty list.
            List = Doc.LoadData(null) ?? new MyDocDataList(Doc.p_Docu.p_Type);
            lock (m_Dict)
                m_Dict[Doc] = List;
            return List;
        }

        #endregion
    }
}
