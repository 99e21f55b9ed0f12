/*
 * Networking factory seam. It reports whether sockets are available and whether a stream has data,
 * and it builds sockets, network streams, async event args and TCP clients from a host and port.
 */
using System.IO;
using System.Net;

namespace LeanplumSDK
{
    public interface ISocketUtils
    {
        bool AreSocketsAvailable { get; }
        bool IsDataAvailable(Stream stream);
        Stream CreateNetworkStream(ISocket socket, bool ownsSocket);
        ISocket CreateSocket(IPAddress address);
        ISocketAsyncEventArgs CreateSocketAsyncEventArgs();
        ISocketAsyncEventArgs CreateSocketAsyncEventArgs(System.EventArgs e);
        ITcpClient CreateTcpClient(string host, int port);
    }
}
