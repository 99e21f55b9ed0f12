/*
 * Describes one evolution level of a character for the UI. The constructor uses the data providers
 * and the character's game item to decide which skill, stat increases and skin the level unlocks,
 * and it builds the level's material requirements. The remaining state is computed from the
 * character info on each read. Evolve asks the character to evolve and, if that call succeeds,
 * sets IsWaitingEvolveConfirmation. The flag stays true until a
 * RequestCharacterEvolutionResultMessage arrives, and that handler is registered only between
 * AddListener and RemoveListener.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.CharacterEvolution.Model
{
    public class EvolutionModel
    {
        public bool IsWaitingEvolveConfirmation;
        public List<MaterialRequirementModel> Requirements;
        public List<StatEvolutionData> StatIncrements;
        public CharacterSkillModel UnlockedSkill;

        private readonly CharacterDataInfo _charInfo;
        private ResourceSearchFacade _resourceSearchFacade;
        private LocalizationService _localizationService;

        public EvolutionModel(CharacterDataInfo charInfo, int evolutionLevel, IPrankCharacterDataProvider dataProvider,IPrankSkillDataProvider skillDataProvider,
            ResourceSearchFacade resourceSearchFacade, InventoryFacade inventoryFacade, StoreLinkFacade storeLinkFacade,
            GameItemFacade gameItemFacade, LocalizationService localizationService)
        {
            
            _resourceSearchFacade = resourceSearchFacade;
            _localizationService = localizationService;
            _charInfo = charInfo;
            EvolutionLevel = evolutionLevel;
            HasSkillUnlock = false;
            var skillUnlocks = new List<string>();
            dataProvider.GetEvolutionSkillUnlocks(skillUnlocks);
            // The unlock list is indexed by evolution level. A level past the end of the list, an
            // empty id or an invisible skill all mean no skill unlock.
            if (evolutionLevel < skillUnlocks.Count)
            {
                var sId = skillUnlocks[evolutionLevel];
                if (!string.IsNullOrEmpty(sId))
                {
                    var skill = skillDataProvider.GetSkill(sId);
                    if (skill.SkillType != ESkillType.Invisible)
                    {
                        HasSkillUnlock = true;
                        UnlockedSkill = new CharacterSkillModel(skill, _charInfo.GetAttributes(), _localizationService, false);
                    }
                }
            }

            if (!HasSkillUnlock)
            {
                // A placeholder with a null skill keeps UnlockedSkill non-null, so callers can
                // read its fields without checking.
                UnlockedSkill = new CharacterSkillModel(null, _charInfo.GetAttributes(), _localizationService, false);
            }

            StatIncrements = new List<StatEvolutionData>();
            // Only stats with a positive bonus at this level are listed; HasStatUnlock is true
            // when at least one is.
            foreach (ECharacterStat stat in Enum.GetValues(typeof(ECharacterStat)))
            {
                var increment = dataProvider.GetEvolutionBonus(stat, evolutionLevel);
                if (increment > 0)
                {
                    StatIncrements.Add(new StatEvolutionData() {Stat = stat, Increment = increment});
                }
            }
            HasStatUnlock = StatIncrements.Count > 0;

            var skinMap = _charInfo.GameItem.EvolutionSkinsMap;
            // A skin unlock needs a skin map with more than one entry and a skin at this exact
            // level.
            HasSkinUnlock = skinMap != null && skinMap.Count > 1 && _charInfo.GameItem.HasSkinAtEvolutionLevel(evolutionLevel);
            if (HasSkinUnlock)
            {
                // IsLocked is set from IsNextEvolution at construction; GetUpdatedSkinInfo in the
                // item view model recomputes it.
                SkinUnlock = new CharacterSkinInfo()
                {
                    Character = _charInfo.GameItem,
                    SkinId = _charInfo.GameItem.RetrieveSkinIndex(evolutionLevel),
                    IsLocked = !IsNextEvolution
                };
            }

            Requirements = _charInfo.GetEvolutionMaterialRequirementModels(evolutionLevel, resourceSearchFacade,inventoryFacade,storeLinkFacade,gameItemFacade);
        }

        /// <summary>
        /// True when each requirement's owned amount reaches its required amount, and also for an
        /// empty list. For example, owning 3 of a required 5 makes it false.
        /// </summary>
        public bool CanEvolve =>
            Requirements.TrueForAll(req => req.OwnedAmount >= req.RequiredAmount);

        public int EvolutionLevel { get; private set; }

        public Core.PepePlatform.Services.GameItem.Model.GICharacter GameCharacter => _charInfo.GameItem;

        public bool HasAnyUnlock => HasSkinUnlock || HasSkillUnlock || HasStatUnlock;

        public bool HasSkillAndStatUnlock => HasSkillUnlock && HasStatUnlock;

        public bool HasSkillOrStatUnlock => HasSkillUnlock || HasStatUnlock;

        public bool HasSkillUnlock { get; private set; }

        public bool HasSkinAndOtherUnlock => HasSkinUnlock && HasSkillOrStatUnlock;

        public bool HasSkinUnlock { get; private set; }

        public bool HasStatUnlock { get; private set; }

        /// <summary>
        /// For a character at level 2, the models for levels 3 and 4 are active, while those for
        /// levels 1 and 2 are not.
        /// </summary>
        public bool IsActive => EvolutionLevel > _charInfo.EvolutionLevel;

        /// <summary>
        /// True only for the level right after the current one, and only for an unlocked character;
        /// for example, level 3 for a character at level 2.
        /// </summary>
        public bool IsNextEvolution => _charInfo.Unlocked && _charInfo.EvolutionLevel + 1 == EvolutionLevel;

        public CharacterSkinInfo SkinUnlock { get; private set; }

        public void AddListener()
        {
            MessageRouter.AddListener<RequestCharacterEvolutionResultMessage>(HandleRequestCharacterEvolutionResult);
        }

        /// <summary>
        /// The flag is left unchanged when the character's Evolve call returns false.
        /// </summary>
        public void Evolve()
        {
            if (_charInfo.Evolve())
            {
                IsWaitingEvolveConfirmation = true;
            }
        }

        public void FindResources()
        {
            
            MaterialRequirementModel.FindMaterials(Requirements, _resourceSearchFacade);
            
        }

        public void RemoveListener()
        {
            MessageRouter.RemoveListener<RequestCharacterEvolutionResultMessage>(
                HandleRequestCharacterEvolutionResult);
        }

        /// <summary>
        /// Any evolution result message clears the flag, whatever its content or character.
        /// </summary>
        private void HandleRequestCharacterEvolutionResult(RequestCharacterEvolutionResultMessage obj)
        {
            IsWaitingEvolveConfirmation = false;
        }
    }
}
