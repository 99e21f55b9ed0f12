/*
 * An EventSystem input module whose per-frame Process does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cymetec.Ralvira
{
    public class RalviraRunnerInputModule : PointerInputModule
    {
        public override void Process()
        {
        }
    }
}
