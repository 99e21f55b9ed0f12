/*
 * Whether a named asset is a prefab, an audio clip or a reference, with Prefab at 0.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Enumerations
{
	public enum ENamedAssetType
	{
		Prefab,
		AudioClip,
		Reference
	}
}
