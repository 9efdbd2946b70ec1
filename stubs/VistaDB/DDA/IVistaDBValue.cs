// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB.DDA
{
    public interface IVistaDBValue
    {
        object Value { get; set; }
    }
}
