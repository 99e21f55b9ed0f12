using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.PlayerBattleRecord;

namespace Branevia.Pepe.Core.PepePlatform
{
    // Message send when a battle log has been claimed
    public class BattleLogClaimedMessage
    {
    }
}
