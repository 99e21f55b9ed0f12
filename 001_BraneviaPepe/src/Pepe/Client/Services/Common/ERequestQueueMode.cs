namespace Pepe.Client.Services.Common
{
    /// <summary>
    /// How the platform facade runs the requests it is given: Queued and SequentialExecution run
    /// one request at a time, in the order they were made; Concurrent starts each one at once.
    /// </summary>
    public enum ERequestQueueMode
    {
        Queued,
        SequentialExecution,
        Concurrent
    }
}
