/*
 * Collects, for each person, the keys whose state change is to be printed, together with two
 * letter flags, a key count and the first key with a changed status. AddData creates a person's
 * list the first time that person appears and ignores a key already in the list. Every call, even
 * one that adds nothing, sets p_Calculated back to false, so values derived from the data count as
 * stale.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Journal
{
    public class MyChgKeyStatePrintData
    {
        #region public Properties
        public MyDictionary<MyRecMain_Person, MyList<MyRecMain_Key>> p_Dict { get; set; }
        public bool p_CanPrint_Letter_2 { get; set; }
        public bool p_CanPrint_Letter_6 { get; set; }
        public bool p_Calculated { get; set; }
        public int p_Count_AllKey { get; set; }
        public MyRecMain_Key p_FirstChgStatusKey { get; set; }
        #endregion

        #region public Constructors
        public MyChgKeyStatePrintData(bool CanPrint_Letter_2, bool CanPrint_Letter_6)
        {
            p_Dict = new MyDictionary<MyRecMain_Person, MyList<MyRecMain_Key>>();
            p_CanPrint_Letter_2 = CanPrint_Letter_2;
            p_CanPrint_Letter_6 = CanPrint_Letter_6;
        }
        #endregion

        #region public Methods
        public void AddData(MyRecMain_Person Pers, MyRecMain_Key Key)
        {
            MyList<MyRecMain_Key> list;

            // The first key added for a person creates that person's list in p_Dict.
            if (!p_Dict.TryGetValue(Pers, out list))
            {
                list = new MyList<MyRecMain_Key>();
                p_Dict.Add(Pers, list);
            }
            // Adding the same person and key twice leaves one entry; Contains decides what counts
            // as the same key.
            if (!list.Contains(Key))
            {
                list.Add(Key);
            }
            p_Calculated = false;
        }
        #endregion
    }
}
