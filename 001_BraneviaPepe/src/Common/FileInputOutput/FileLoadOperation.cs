/*
 * Yieldable operation whose LoadedFile holds the bytes once finished.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.FileInputOutput
{
    public abstract class FileLoadOperation : CustomYieldInstruction
    {
        public byte[] LoadedFile { get; protected set; }
    }
}
