// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB.DDA
{
    internal class VistaDBDDA : IVistaDBDDA
    {
        /// <summary>
        /// Password: SQLite files here carry none, it is not used
        /// </summary>
        public IVistaDBDatabase OpenDatabase(string FileName, VistaDBDatabaseOpenMode Mode, string Password)
        {
            return new VistaDBDatabase(FileName, Mode);
        }

        public void Dispose()
        {
        }
    }
}
