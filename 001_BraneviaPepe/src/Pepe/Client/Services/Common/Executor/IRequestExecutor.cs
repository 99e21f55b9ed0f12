using System;

namespace Pepe.Client.Services.Common.Executor
{
    /// <summary>
    /// Sends the bytes of one request to its path and holds the answer: the facade prepares it
    /// with the request, adds its done listener, executes it, and disposes it once it is done.
    /// </summary>
    public interface IRequestExecutor
    {
        /// <summary>The server time the last answer carried (X-Server-Time), if any.</summary>
        string ServerTime { get; }

        void Prepare(Request request);

        void Execute();

        bool IsDone();

        bool IsError();

        int GetResponseCode();

        byte[] GetData();

        void AddExecutorDoneListener(Action<Request, IRequestExecutor> request);

        void Dispose();
    }
}
