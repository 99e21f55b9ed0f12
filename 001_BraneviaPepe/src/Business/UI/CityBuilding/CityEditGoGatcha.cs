/*
 * Resolves the state manager from the service factory on each call and requests a switch to the
 * Gacha game state.
 */
using Branevia.Pepe.Business.Management;
using UnityEngine;
using ServiceFactory = Frictionless.ServiceFactory;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class CityEditGoGatcha : MonoBehaviour
	{
		public void GoGacha()
		{
			var pepeStateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
			pepeStateManager.RequestStateChange(GameState.Gacha);
		}
	}
}
