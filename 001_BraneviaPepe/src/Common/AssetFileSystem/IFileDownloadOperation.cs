/*
 * A download that is both an IEnumerator, so a coroutine can yield on it, and IDisposable; it
 * reports progress, done and error flags, its URI and the downloaded file.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public interface IFileDownloadOperation<out T> : IEnumerator, IDisposable
    {
        float Progress { get; }
        T DownloadedFile { get; }
        bool IsDone { get; }
        bool IsError { get; }
        string Uri { get; }
    }
}
