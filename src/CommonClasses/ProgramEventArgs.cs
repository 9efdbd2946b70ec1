/*
 * Event data pairing a program event ID with an untyped parameter.
 */
using System;

namespace CommonClasses
{
    public delegate void ProgramEventHandler(object Sender, ProgramEventArgs e);

    public class ProgramEventArgs : EventArgs
    {
        public ProgramEvent EventID { get; }
        public object Param { get; }

        public ProgramEventArgs(ProgramEvent EventID, object Param)
        {
            this.EventID = EventID;
            this.Param = Param;
        }

        public T ParamAs<T>()
        {
            // No conversion happens: a null Param, or one of another type such as a boxed int read
            // as long, gives default.
            return Param is T t ? t : default(T);
        }
    }
}
