/*
 * Holds references to a camera, a head transform and a character object; FormerlySerializedAs lets
 * values saved under the listed names still load.
 */
using UnityEngine;

namespace Branevia.Pepe.Prototype.Talvarel
{
    public class DebugCharacterHeadTransform : MonoBehaviour
    {
		[UnityEngine.Serialization.FormerlySerializedAs("_localCamera")] 
		public Camera LocalCamera;

		[UnityEngine.Serialization.FormerlySerializedAs("DebugHead_Ref")] 
		public Transform HeadTransform;

		[UnityEngine.Serialization.FormerlySerializedAs("_newCharacterObj")] 
		public GameObject NewCharacterGameObject;
    }
}
