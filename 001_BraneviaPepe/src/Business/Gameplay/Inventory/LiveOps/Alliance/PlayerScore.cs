/*
 * Holds one player's id, name, level and score, copied from a TPlayerScore and read-only to
 * outside code; SharedItemAllianceEvent builds one of these per score entry and sums their scores.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance
{
    public class PlayerScore
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public int Level { get; private set; }
        public int Score { get; private set; }
        
        public PlayerScore(TPlayerScore obj)
        {
            Id = obj.Id;
            Name = obj.Name;
            Level = obj.Level;
            Score = obj.Score;
        }
    }
}
