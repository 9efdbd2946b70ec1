/*
 * Pairs a main action with extra parameters for a tool strip item. ConvertTo accepts an existing
 * instance or a bare MainAction and gives null for any other object.
 */
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyToolStripItemParam
    {
        public MyToolStripItemParam(MainAction Action, params object[] Params)
        {
            p_Action = Action;
            // An explicit null array becomes an empty one, so p_Params is never null.
            p_Params = Params ?? new object[0];
        }

        public MainAction       p_Action    { get; private set; }
        public object[]         p_Params    { get; private set; }

        /// <summary>
        /// Searched among p_Params on every access; nothing is cached.
        /// </summary>
        public MyTblMain_Module p_Tbl       { get { return MyTools.FindParam<MyTblMain_Module>(p_Params); } }

        public static MyToolStripItemParam ConvertTo(object Obj)
        {
            if (Obj is MyToolStripItemParam p) return p;
            if (Obj is MainAction a) return new MyToolStripItemParam(a);
            return null;
        }
    }
}
