/*
 * Holds one shared DbM instance: Init replaces it with a new one, and Close closes it only if Init
 * has run.
 */
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    public static class DbM_Cluster
    {

        public static DbM M;
        public static void Init()
        {
            M = new DbM();
        }

        public static void Close()
        {
            if (M != null)
            {
                M.Close();
            }
        }

        public static string Stamp = "DrateFen DataBase";
       
    }
}
