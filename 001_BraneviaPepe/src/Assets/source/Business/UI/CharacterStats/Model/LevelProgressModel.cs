/*
 * Pairs a character level with the fraction of that level's XP earned; both values are public
 * mutable fields that the constructor sets and that callers can overwrite later.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Assets.source.Business.UI.CharacterStats.Model
{
    public class LevelProgressModel
    {
        public int Level;
        public float XpProportion;

        public LevelProgressModel(int level, float xpProportion)
        {
            Level = level;
            XpProportion = xpProportion;
        }
    }
}
