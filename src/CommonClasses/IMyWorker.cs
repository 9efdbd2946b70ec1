/*
 * Contract for a worker whose callers can poll whether cancellation was requested.
 */
namespace CommonClasses
{
    public interface IMyWorker
    {
        bool p_IsCancellationPending { get; }
    }
}
