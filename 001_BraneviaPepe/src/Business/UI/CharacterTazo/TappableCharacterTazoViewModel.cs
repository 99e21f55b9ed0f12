/*
 * Handles a tap on a character tile. An owned character has its city entity selected if one
 * exists. A locked one is shown on the collection stats screen, chosen by game item id.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public sealed class TappableCharacterTazoViewModel : CharacterTazoViewModel
	{
		public void OnClick()
		{
			// Empty tiles ignore taps.
			if (_characterDataInfo == null)
				return;

			if (_characterDataInfo.Unlocked)
			{
				// If the character has no entity in the city, the tap does nothing.
				GameObject entity = ServiceFactory.Instance.Resolve<CityFacade>().GetEntity(_characterDataInfo.PlayerItem.ItemId);
				if (entity != null)
				{
					entity.GetComponentInChildren<CityCharacterControl>().SelectCharacter();
				}
			}
			else
			{
				ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(_characterDataInfo.GameItem.Id);
				Branevia.UI.Base.UIManager.Instance.ChangeState("COLLECTION_STATS");
			}
		}
	}
}
