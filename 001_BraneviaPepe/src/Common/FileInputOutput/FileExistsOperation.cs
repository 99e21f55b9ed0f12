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

    /// <summary>
    /// A check that ends when Finish gives its answer.
    /// </summary>
    public class StreamingFileExistsOperation : FileExistsOperation
    {
        private volatile bool _finished;

        public override bool keepWaiting
        {
            get { return !_finished; }
        }

        public void Finish(bool exists)
        {
            Exists = exists;
            _finished = true;
        }
    }
}
