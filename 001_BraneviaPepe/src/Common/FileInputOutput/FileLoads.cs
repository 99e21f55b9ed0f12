using System.Collections.Generic;
using System.IO;

namespace Branevia.Pepe.Common.FileInputOutput
{
    /// <summary>
    /// A file read from disk in BufferSize chunks by asynchronous reads; it ends when the stream
    /// is exhausted, with all the bytes read.
    /// </summary>
    public class NormalLoad : FileLoadOperation
    {
        public const int BufferSize = 4096;

        public readonly FileStream Stream;
        public readonly byte[] Buffer = new byte[BufferSize];
        public readonly List<byte> LoadedBytes = new List<byte>();

        private volatile bool _finished;

        public NormalLoad(FileStream stream)
        {
            Stream = stream;
        }

        public override bool keepWaiting
        {
            get { return !_finished; }
        }

        public void FinishLoading()
        {
            LoadedFile = LoadedBytes.ToArray();
            Stream.Dispose();
            _finished = true;
        }
    }

    /// <summary>
    /// A file read through a web request (streaming assets); it ends with the data received.
    /// </summary>
    public class AndroidStreamingAssetsLoad : FileLoadOperation
    {
        private bool _finished;

        public override bool keepWaiting
        {
            get { return !_finished; }
        }

        public void FinishLoading(byte[] data)
        {
            LoadedFile = data;
            _finished = true;
        }
    }
}
