/*
 * Minimal TCP client: local and remote endpoints, its stream, and closing.
 */
using System.IO;
using System.Net;

namespace LeanplumSDK
{
    public interface ITcpClient
    {
        EndPoint GetLocalEndpoint();
        EndPoint GetRemoteEndpoint();
        Stream GetStream();
        void Close();
    }
}
