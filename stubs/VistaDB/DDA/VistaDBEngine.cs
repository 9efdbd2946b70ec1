// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
namespace VistaDB.DDA
{
    public class VistaDBEngine
    {
        private VistaDBEngine()
        {
        }

        public static VistaDBEngine Connections { get; } = new VistaDBEngine();

        public IVistaDBDDA OpenDDA()
        {
            return new VistaDBDDA();
        }
    }
}
