/*
 * Plain data holder for one character skill, with no behavior of its own.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data
{
    public class CharacterSkillData
    {
        public string ItemId;
        public string Name;
        public SkillType Type;
        public int Quality;
        public bool Available;
        public int MinPower;
        public int MaxPower;
    }
}
