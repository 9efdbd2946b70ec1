// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;

namespace VistaDB.DDA
{
    public interface IVistaDBDatabase : IDisposable
    {
        bool IsDatabaseCurrentFormatVersion { get; }

        IVistaDBTable OpenTable(string Name, bool Exclusive, bool ReadOnly);

        IVistaDBTableSchema TableSchema(string Name);

        void AlterTable(string Name, IVistaDBTableSchema Schema);
    }
}
