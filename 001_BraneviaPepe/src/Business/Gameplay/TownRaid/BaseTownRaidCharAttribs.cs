/*
 * Base class for a raid combatant's stats, built from a GICharacter. The constructor copies Rarity
 * and sets Level, Quality and Evolution to 1 and all combat stats to 0. Subclasses then assign
 * Level, Quality and Evolution and call UpdateAttributes and UpdateSkin. UpdateAttributes fetches
 * stats for those values through CharacterFacade and derives Power from them.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Gameplay.TownRaid {
    public abstract class BaseTownRaidCharAttribs {
        protected readonly GICharacter _gameItem;

        protected BaseTownRaidCharAttribs(GICharacter gameItem) {
            _gameItem = gameItem;

            // Rarity is fixed here from the game item and has no setter outside this class.
            Rarity = (int)_gameItem.Rarity;

            Evolution = Quality = Level = 1;
            // UpdateAttributes never writes ComebackChance, so it keeps this 0 unless a subclass
            // sets it.
            ComebackChance = CriticalChance = Speed = Health = Defense = Attack = 0;
        }

        public string GameItemId => _gameItem.Id;

        public string GameItemName => _gameItem.Name;

        public int Rarity { get; private set; }

        public int Level { get; protected set; }
        public int Quality { get; protected set; }
        public int Evolution { get; protected set; }
        public int Skin { get; protected set; }
        public int Attack { get; protected set; }
        public int Defense { get; protected set; }
        public int Health { get; protected set; }
        public int Speed { get; protected set; }
        public int CriticalChance { get; protected set; }
        public int ComebackChance { get; protected set; }

        /// <summary>
        /// Stays 0 until UpdateAttributes runs, because that is the only place it is assigned.
        /// </summary>
        public int Power { get; private set; }


        /// <summary>
        /// Stats come from the quality, level and evoLevel arguments. Power reads the Evolution
        /// property, so subclasses assign Evolution before calling.
        /// </summary>
        protected void UpdateAttributes(string characterId, int quality, int level, int evoLevel) {
            var characterData = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId(characterId);
            var attributeData = characterData.GetAttributes(quality, level, evoLevel);
            Attack = attributeData.Attack;
            Defense = attributeData.Defense;
            Health = attributeData.Health;
            Speed = attributeData.Speed;
            CriticalChance = attributeData.CriticalChance;
            Power = CharacterFacade.CalculatePower(Attack, Defense, Health, Speed, Evolution);
        }

        protected void UpdateSkin(int evoLevel) {
            // The skin index depends only on the evolution level passed in.
            Skin = _gameItem.RetrieveSkinIndex(evoLevel);
        }

        /// <summary>
        /// Builds multi-line debug text: the ID, then one attribute per line. Name and Power are
        /// not included.
        /// </summary>
        public override string ToString() {
            var toString = GameItemId;
            toString += "\n Rarity: " + Rarity;
            toString += "\n Level: " + Level;
            toString += "\n Quality: " + Quality;
            toString += "\n Evolution: " + Evolution;
            toString += "\n Skin: " + Skin;
            toString += "\n Attack: " + Attack;
            toString += "\n Defense: " + Defense;
            toString += "\n Health: " + Health;
            toString += "\n Speed: " + Speed;
            toString += "\n CriticalChance: " + CriticalChance;
            toString += "\n ComebackChance: " + ComebackChance;
            return toString;
        }
    }
}
