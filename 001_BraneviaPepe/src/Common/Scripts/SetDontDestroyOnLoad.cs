/*
 * Keeps its GameObject across scene loads, then removes this component from it.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.Scripts
{
	public class SetDontDestroyOnLoad : MonoBehaviour
	{
		[UsedImplicitly]
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);

			Destroy(this);
		}
	}
}
