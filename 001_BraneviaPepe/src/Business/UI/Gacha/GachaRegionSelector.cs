/*
 * Scrolls the region list to a requested gacha: it listens for selector events between Start and
 * OnDestroy, finds the first child region view whose tag equals the event's tag, and moves the
 * ScrollRect there.
 */
using Branevia.Messaging;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
	public class GachaRegionSelector : MonoBehaviour
	{
		private void Start()
		{
			MessageRouter.AddListener<GachaRegionSelectorEvent>(OnGachaRegionSelectorEvent);
		}

		private void OnDestroy()
		{
			MessageRouter.RemoveListener<GachaRegionSelectorEvent>(OnGachaRegionSelectorEvent);
		}

		private void OnGachaRegionSelectorEvent(GachaRegionSelectorEvent msg)
		{
			GachaRegionViewModel[] cont = GetComponentsInChildren<GachaRegionViewModel>();
			for (int i = 0; i < cont.Length; i++)
			{
				if (cont[i].GetGachaTag().Equals(msg.GachaTag))
				{
					// Vertical normalized position 1 is the top, so index 0 of 4 gives 1 and index
					// 2 gives 1 - 0.5 = 0.5.
					GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1 - (float)i / cont.Length;
					break;
				}
			}
		}
	}
}
