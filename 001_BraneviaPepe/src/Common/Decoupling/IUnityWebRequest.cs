/*
 * Wraps a web request: Get takes a URL and returns a request, Send starts it, isDone, isError and
 * downloadHandler expose the outcome, and it can be disposed.
 */
using System;

namespace Branevia.Pepe.Common.Decoupling
{
    public interface IUnityWebRequest : IDisposable
    {
        bool isDone { get; }
        bool isError { get; }
        IDownloadHandler downloadHandler { get; }
        IUnityWebRequest Get(string url);
        void Send();
    }
}
