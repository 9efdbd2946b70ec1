/*
 * Wraps the outcome of a database operation as a result code plus a message, and binds name/value
 * pairs to VistaDB commands. AddToCommand copies an array of MyVistaParam onto a command's
 * parameter list. MyDbResult takes a code and message directly, or derives them from an exception.
 * In that case, certain VistaDB error ids or the low HResult bits can replace the caller's code
 * with a more specific one. Shared static instances cover the common codes.
 */
using System;
using VistaDB.Diagnostic;
using VistaDB.Provider;
namespace KeyMagic.Sources.DataBase
{
    public class MyVistaParam
    {
        public string m_Name;
        public object m_Value;
        public MyVistaParam(string Name, object Value)
        {
            m_Name = Name;
            m_Value = Value;
        }
        public static void AddToCommand(VistaDBCommand cmd, MyVistaParam[] vistaParams)
        {
            // Clears first so a reused command carries only the parameters in this array; an empty
            // array leaves it with none.
            cmd.Parameters.Clear();
            foreach (MyVistaParam p in vistaParams)
            {
                cmd.Parameters.AddWithValue(p.m_Name, p.m_Value);
            }
        }
    }
    public class MyDbResult
    {
        public DbResult m_Result = DbResult.OK;
        public string m_Msg = string.Empty;
        /// <summary>
        /// Each of these static properties returns the same instance on every read, built once with
        /// the code's name as its message.
        /// </summary>
        public static MyDbResult OK { get; } = new MyDbResult(DbResult.OK);
        public static MyDbResult Cancled { get; } = new MyDbResult(DbResult.Cancled);
        public static MyDbResult NotExist { get; } = new MyDbResult(DbResult.NotExist);
        public static MyDbResult Err { get; } = new MyDbResult(DbResult.Err);
        public static MyDbResult LimitReached { get; } = new MyDbResult(DbResult.LimitReached);
        public static MyDbResult Stamp { get; } = new MyDbResult(DbResult.Stamp);
        public static MyDbResult Vers { get; } = new MyDbResult(DbResult.Version);
        /// <summary>
        /// Only OK counts as success; every other code, Cancled included, is a failure.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return m_Result == DbResult.OK;
            }
        }
        public MyDbResult(DbResult Res, string Msg)
        {
            m_Result = Res;
            m_Msg = Msg;
        }
        public MyDbResult(DbResult Res, Exception e)
        {
            m_Result = Res;
            // With an exception the message is its text; with null it falls back to the name of
            // the given code.
            if (e != null)
            {
                m_Msg = e.Message;
                // Keeps the low 16 bits, so an HResult of 0x8007ABCD gives 0xABCD.
                int iHResult = (e.HResult & 0xFFFF);
                // Exact type match, so subclasses of VistaDBException take the else branch.
                if (e.GetType() == typeof(VistaDBException))
                {
                    VistaDBException err = (VistaDBException)e;
                    iHResult = err.ErrorId;
                    // The contained ids are tested in this order and the first match wins; if none
                    // match, the caller's code and the exception message stay.
                    if (iHResult == 117 || iHResult == 336)
                    {
                        if (err.Contains(108L))
                        {
                            m_Result = DbResult.ReadOnly;
                            return;
                        }
                        if (err.Contains(54L))
                        {
                            m_Result = DbResult.Version;
                            return;
                        }
                        if (err.Contains(51L))
                        {
                            m_Result = DbResult.InvalidDBFormat;
                            return;
                        }
                        if (err.Contains(101L))
                        {
                            m_Result = DbResult.AccessViolation;
                            return;
                        }
                    }
                }
                else
                {
                    if (iHResult == 0x20)
                    {
                        m_Result = DbResult.AccessViolation;
                        return;
                    }
                }
            }
            else
            {
                m_Msg = Res.ToString();
            }
        }
        /// <summary>
        /// The message becomes the enum name, for example "NotExist".
        /// </summary>
        public MyDbResult(DbResult Res) : this(Res, Res.ToString()) { }
    }
}
