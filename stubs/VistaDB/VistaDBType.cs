// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB
{
    public enum VistaDBType
    {
        Int
    }
}
