/*
 * A struct carrying the PlayerAction that was started.
 */
using Branevia.Pepe.Core.PepePlatform.Mission;

namespace Branevia.Pepe.Business.UI.CharacterMission
{
	public struct MissionStarted
	{
		public PlayerAction StartedPlayerAction;
	}
}
