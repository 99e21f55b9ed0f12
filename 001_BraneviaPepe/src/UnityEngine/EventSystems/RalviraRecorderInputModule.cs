/*
 * An input module declared in UnityEngine.EventSystems whose Process does nothing.
 */
using UnityEngine.EventSystems;
using Cymetec.Ralvira;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class RalviraRecorderInputModule : PointerInputModule
    {
        public override void Process()
        {
        }
    }
}
