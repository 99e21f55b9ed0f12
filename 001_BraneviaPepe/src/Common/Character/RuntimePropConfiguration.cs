/*
 * Component that stores a single GameObject reference, PropReference, on an object.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Character
{
	public class RuntimePropConfiguration : MonoBehaviour
	{
		public GameObject PropReference;
	}
}
