/*
 * Holds the document data items of one print document and steps through them with one cursor,
 * while also tracking page counts for progress. Init resets the cursor and all page counters.
 * GetCurrent, IsLastDoc and MoveToNext then walk the items. Every read goes through GetList, so
 * callers must pass the same IsPreview flag for a whole run.
 */
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using KeyMagic.Sources;

namespace KeyMagic.Print
{
    public class MyDocDataList
    {
        #region Members

        MyList<MyDocData> m_List;
        /// <summary>
        /// Index into the filtered view from GetList, not into m_List. Only Init resets it and only
        /// MoveToNext advances it.
        /// </summary>
        int m_Current;

        public DocuType p_DocuType { get; private set; }
        public bool p_Letter2_PrintNoKeys { get; set; }
        public int p_TotalPagesPrinted { get; set; }

        #endregion

        #region Constructor

        public MyDocDataList(DocuType DocuType)
        {
            p_DocuType = DocuType;
            m_List = new MyList<MyDocData>();
            m_Current = 0;
            p_Letter2_PrintNoKeys = false;
            p_TotalPagesPrinted = 0;
        }

        #endregion

        #region Methods

        public void Add(MyDocData DocData)
        {
            // Null items are dropped, so the list holds no null entries.
            if (DocData != null)
                m_List.Add(DocData);
        }

        public void Add(IEnumerable<MyDocData> List)
        {
            if (List != null)
                foreach (MyDocData DocData in List)
                    Add(DocData);
        }

        public MyList<MyDocData> GetList(bool IsPreview)
        {
            // A new list is built on each call. In print mode only the items whose PrintThisDocu
            // accepts this list are kept; preview keeps every item.
            return new MyList<MyDocData>(m_List.Where(d => IsPreview || d.PrintThisDocu(this)));
        }

        public bool IsLoadRequired(MyPrintDoc Doc)
        {
            // An empty list always counts as needing a load.
            return m_List.Count == 0 || m_List.Any(d => d.IsLoadRequired(Doc));
        }

        public void Init(DocDataInitFlag Flag)
        {
            m_Current = 0;
            p_TotalPagesPrinted = 0;
            foreach (MyDocData DocData in m_List)
            {
                DocData.p_PagePrinting = 0;
                if ((Flag & DocDataInitFlag.TotalPages) == DocDataInitFlag.TotalPages)
                    DocData.p_TotalPages = 0;
                DocData.InitData(Flag);
            }
        }

        public MyDocData GetCurrent(bool IsPreview)
        {
            MyList<MyDocData> List = GetList(IsPreview);
            if (m_Current < 0 || m_Current >= List.Count)
                return null;
            return List[m_Current];
        }

        public bool IsLastDoc(bool IsPreview)
        {
            // An empty filtered list gives a bound of -1, so any cursor at or above it counts as
            // the last document.
            return m_Current >= GetList(IsPreview).Count - 1;
        }

        public void MoveToNext()
        {
            m_Current++;
        }

        public bool NothingPrinted(bool IsPreview)
        {
            return m_Current == 0 && p_TotalPagesPrinted == 0 && GetList(IsPreview).All(d => d.p_PagePrinting == 0);
        }

        public int TotalPages(bool IsPreview)
        {
            return GetList(IsPreview).Sum(d => d.p_TotalPages);
        }

        public int TotalPagePrinting(bool IsPreview)
        {
            MyList<MyDocData> List = GetList(IsPreview);
            int Pages = 0;
            // Adds the full page counts of the documents before the cursor and the page now
            // printing in the current one. For totals 4, 5, 6 with cursor 1 on its page 2, the
            // result is 4 + 2 = 6.
            for (int i = 0; i < List.Count && i <= m_Current; i++)
                Pages += i < m_Current ? List[i].p_TotalPages : List[i].p_PagePrinting;
            return Pages;
        }

        #endregion
    }
}
