/*
 * Asset type that stores a single GameObject reference, PropReference.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Character
{
	public class EditorPropConfiguration : ScriptableObject
	{
		public GameObject PropReference;
	}
}
