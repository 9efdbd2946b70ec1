/*
 * Holds one system type's articles in separate key and cylinder dictionaries looked up by
 * description, plus key and cylinder feature lists that MyFeatureInfo reads when it builds its
 * per-variable feature choices.
 */
using CommonClasses;

namespace KeyMagic.Sources.Article
{
    /// convert from article.dtb to dictionary automatically
    // -------------------------------
    public class Sys2Art
    {
        // -----------------------------
        public SystemType m_Sys;

        // -----------------------------
        private MyDictionary<string, MyArt> m_Dict_KeyArt;
        private MyDictionary<string, MyArt> m_Dict_CylArt;
        public MyList<string> m_List_SpecPerm_NotAllowedArt;

        // -----------------------------
        public MyDictionary<string, MyList<MyFeature>> m_Dict_Features_Key;
        /// <summary>
        /// MyFeatureInfo.TryParse reads only the values of these two maps and adds each feature to
        /// its key or cylinder lists, so their keys never reach the parsed result.
        /// </summary>
        public MyDictionary<string, MyList<MyFeature>> m_Dict_Features_Cyl;

        // -----------------------------
        public Sys2Art(SystemType Sys)
        {
            // -------------
            m_Sys = Sys;
            m_Dict_KeyArt = new MyDictionary<string, MyArt>();
            m_Dict_CylArt = new MyDictionary<string, MyArt>();
            m_List_SpecPerm_NotAllowedArt = new MyList<string>();
            m_Dict_Features_Key = new MyDictionary<string, MyList<MyFeature>>();
            m_Dict_Features_Cyl = new MyDictionary<string, MyList<MyFeature>>();
        }

        // -----------------------------
        public void Add(MyArt Art)
        {
            // p_IsKey picks the key or cylinder dictionary, and Desc is the same lookup key that
            // TryGet uses later.
            GetDict(Art.p_IsKey).Add(Art.Desc, Art);
            if (Art.p_SpecPerm_NotAllowed) m_List_SpecPerm_NotAllowedArt.Add(Art.Desc);
        }

        // -----------------------------
        public MyDictionary<string, MyArt> GetDict(bool IsKey) => IsKey ? m_Dict_KeyArt : m_Dict_CylArt;

        // -----------------------------
        public MyArt TryGet(bool IsKey, string Desc)
        {
            // Gives null instead of failing when the description is not found on the chosen side.
            return GetDict(IsKey).TryGetValue(Desc, out var art) ? art : null;
        }
    }
}
