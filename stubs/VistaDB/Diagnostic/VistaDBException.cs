// Stand-in for VistaDB 6, which hands the work to SQLite (Mono.Data.Sqlite).
using System;

namespace VistaDB.Diagnostic
{
    public class VistaDBException : Exception
    {
        internal VistaDBException(int ErrorId, string Message, Exception Inner)
            : base(Message, Inner)
        {
            this.ErrorId = ErrorId;
        }

        public int ErrorId { get; }

        /// <summary>
        /// true if this error or one of its inner errors has the id
        /// </summary>
        public bool Contains(long ErrorId)
        {
            for (Exception e = this; e != null; e = e.InnerException)
            {
                if (e is VistaDBException err && err.ErrorId == ErrorId)
                    return true;
            }
            return false;
        }
    }
}
