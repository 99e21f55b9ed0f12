/*
 * Sets the canvas sorting order that HighlightBehaviour gives this object.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	public class HighlightBehaviourSetup : MonoBehaviour
	{
		public int TutorialSortingOrder = 99;
	}
}
