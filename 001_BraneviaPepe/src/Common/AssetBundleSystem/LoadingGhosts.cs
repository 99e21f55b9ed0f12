/*
 * ScriptableObject holding four prefab references. Instance loads it on first access from the
 * Resources asset "LoadingGhosts" and caches it in a static field.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
	[CreateAssetMenu]
	public class LoadingGhosts : ScriptableObject
	{
		private static LoadingGhosts _instance;
		
		public static LoadingGhosts Instance
		{
			get { return _instance ?? (_instance = Resources.Load<LoadingGhosts>("LoadingGhosts")); }
		}

		public GameObject LoadingBig;

		public GameObject LoadingBuildingBig;

		public GameObject LoadingBuildingSmall;

		public GameObject LoadingCharacterSmall;
	}
}
