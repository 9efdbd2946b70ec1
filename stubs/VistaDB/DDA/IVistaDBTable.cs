// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;

namespace VistaDB.DDA
{
    public interface IVistaDBTable : IDisposable
    {
        long RowCount { get; }

        bool EndOfTable { get; }

        IVistaDBRow CurrentRow { get; set; }

        IVistaDBRow CurrentKey { get; set; }

        void First();

        void Next();

        void Insert();

        void PutInt32(string ColumnName, int Value);

        void Post();
    }
}
