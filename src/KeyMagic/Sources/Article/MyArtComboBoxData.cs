/*
 * Builds the item list for an article combo box: the given articles are sorted by description and
 * wrapped as items with that description as text, and two fixed entries, the empty article and the
 * free-text article, are put in front.
 */
using System;
using System.Collections.Generic;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.Article
{
    // 物品Comb/物品一覧Comb用データ
    public class MyArtComboBoxData
    {
        // ▼物品数
        public int m_ArtCount;
        // ▼リスト情報
        public MyList<MyComboBoxItem> m_List;

        public MyArtComboBoxData(MyList<MyArt> List)
        {
            m_List = new MyList<MyComboBoxItem>();
            if (List is null)
            {
                // m_ArtCount counts only the passed articles, never the two fixed entries added
                // below.
                m_ArtCount = 0;
            }
            else
            {
                m_ArtCount = List.Count;
                List.SortExt(
                    new MyComparer_WithDelegate<MyArt>(
                        (A, B) => A.Desc.CompareTo(B.Desc)));
                foreach (MyArt Art in List)
                {
                    m_List.Add(new MyComboBoxItem(Art, Art.Desc));
                }
            }
            // Inserted after the sorted items so that the empty entry is always at index 0 and
            // free text at index 1, whatever the sort produced.
            m_List.Insert(0, new MyComboBoxItem(MyArt.m_Art_Empty, MyArt.m_Art_Empty.Desc));
            m_List.Insert(1, new MyComboBoxItem(MyArt.m_Art_FreeText, MyArt.m_Art_FreeText.Desc));
        }
    }
}
