using Branevia.Messaging;
using UnityEngine;

namespace Branevia.Pepe.Common.Util.Coroutine.Instructions
{
    /// <summary>
    /// Suspends a coroutine until a message of type T is raised (after the instruction was made).
    /// </summary>
    public class WaitForMessage<T> : CustomYieldInstruction
    {
        private bool _received;

        public WaitForMessage()
        {
            MessageRouter.AddListener<T>(OnMessage);
        }

        public override bool keepWaiting
        {
            get { return !_received; }
        }

        private void OnMessage(T message)
        {
            _received = true;
            MessageRouter.RemoveListener<T>(OnMessage);
        }
    }
}
