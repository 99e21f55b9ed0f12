using System;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A character as it stood in a battle: which one, and its level, quality and evolution then.
    /// </summary>
    [Serializable]
    public class PlayerCharacterSnapshot
    {
        public string CharacterItemId;
        public int Level;
        public int Quality;
        public int Evolution;

        public PlayerCharacterSnapshot()
        {
        }

        public PlayerCharacterSnapshot(TPlayerCharacterSnapshot obj)
        {
            CharacterItemId = obj.CharacterItemId;
            Level = obj.Level;
            Quality = obj.Quality;
            Evolution = (int) obj.Evolution;
        }
    }
}
