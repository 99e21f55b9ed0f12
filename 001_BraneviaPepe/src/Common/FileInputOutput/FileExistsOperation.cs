using UnityEngine;

namespace Branevia.Pepe.Common.FileInputOutput
{
    /// <summary>
    /// Yieldable from a coroutine; Exists holds the answer once the check ends.
    /// </summary>
    public abstract class FileExistsOperation : CustomYieldInstruction
    {
        public bool Exists { get; protected set; }
    }
}
