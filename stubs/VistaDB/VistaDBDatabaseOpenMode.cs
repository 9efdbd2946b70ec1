// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB
{
    public enum VistaDBDatabaseOpenMode
    {
        ExclusiveReadWrite = 0,
        ExclusiveReadOnly = 1,
        MultiProcessReadWrite = 2,
        MultiProcessReadOnly = 3,
        SharedReadOnly = 4,
        SingleProcessReadWrite = 5,
        SingleProcessReadOnly = 6
    }
}
