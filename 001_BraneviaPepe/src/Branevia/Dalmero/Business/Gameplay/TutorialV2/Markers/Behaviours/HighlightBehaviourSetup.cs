using UnityEngine;

namespace Branevia.Dalmero.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	public class HighlightBehaviourSetup : MonoBehaviour
	{
		/// <summary>
		/// Canvas sorting order used while highlighted.
		/// </summary>
		public int TutorialSortingOrder = 99;
	}
}
