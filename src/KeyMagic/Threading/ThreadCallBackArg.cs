/*
 * Argument for a thread callback: the parameter is fixed at construction, and the result starts as
 * Unknown until set.
 */
namespace KeyMagic.Threading
{
    public class ThreadCallBackArg
    {
        public ThreadCallBackArg(object Param)
        {
            p_Param  = Param;
            p_Result = ThreadCallBackResult.Unknown;
        }

        public object               p_Param     { get; private set; }
        public ThreadCallBackResult p_Result    { get; set; }
    }
}
