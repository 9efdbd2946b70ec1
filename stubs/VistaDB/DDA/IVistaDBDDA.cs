// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;

namespace VistaDB.DDA
{
    public interface IVistaDBDDA : IDisposable
    {
        IVistaDBDatabase OpenDatabase(string FileName, VistaDBDatabaseOpenMode Mode, string Password);
    }
}
