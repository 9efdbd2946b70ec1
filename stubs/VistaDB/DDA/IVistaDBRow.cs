// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB.DDA
{
    public interface IVistaDBRow
    {
        IVistaDBValue this[int ColumnIndex] { get; }
    }
}
