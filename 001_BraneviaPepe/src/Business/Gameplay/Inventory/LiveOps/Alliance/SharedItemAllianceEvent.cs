/*
 * Holds one alliance event's scores: a PlayerScore per transport entry and their sum, e.g. scores
 * 10 and 25 give a TotalScore of 35. Copy takes another instance's values into a new list that
 * still holds the same PlayerScore objects.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance
{
    public class SharedItemAllianceEvent
    {
        public string EventId { get; private set; }
        public int TotalScore { get; private set; }
        public List<PlayerScore> PlayerScores { get; private set; }
        
        public SharedItemAllianceEvent(TAllianceEvent obj)
        {
            EventId = obj.LiveOpsEventIdentifier;
            PlayerScores = new List<PlayerScore>(); 

            // TotalScore starts at 0, so an event with no entries totals 0.
            var len = obj.PlayersScore.Count;
            for (var i = 0; i < len; i++)
            {
                //store the score obj
                PlayerScore score = new PlayerScore(obj.PlayersScore[i]);
                PlayerScores.Add(score);

                //add the player score to the total score
                TotalScore += score.Score;
            }
        }

        public void Copy(SharedItemAllianceEvent obj)
        {
            EventId = obj.EventId;
            TotalScore = obj.TotalScore;
            PlayerScores = new List<PlayerScore>(obj.PlayerScores);
        }
    }
}
