/*
 * Combines one character's static game-item definition with the player's inventory state, and
 * answers what the player can do with it: unlock, level up with XP potions, upgrade quality and
 * evolve. The constructor gathers the related definitions once: the pieces item, owning house,
 * experience curve, config and region, plus the level, quality, potion and evolution recipes
 * filtered by the character's hash. Player state comes from the PlayerItem fetched at construction
 * and from inventory quantities read on demand. Checks such as CanUnlock, CanUpgradeQuality and
 * CanEvolve use the same recipe lookups as the matching action methods. Those action methods
 * forward requests to InventoryFacade, or send the player to the store when resources fall short.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using System;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data
{
    public class CharacterDataInfo
    {
        private readonly InventoryFacade _inventoryFacade;
        private readonly GameItemFacade _gameItemFacade;
        private readonly Branevia.Pepe.Common.Assets.AssetFacade _assetFacade;
        /// <summary>
        /// Cached inventory entry for this character's pieces. Pieces sets it on the first lookup
        /// that finds one, and from then on returns its Quantity without asking the inventory
        /// again.
        /// </summary>
        PlayerItem _currentPieces;
        /// <summary>
        /// Cached result of GetUnlockRecipe. It stays null while no recipe matches, so that search
        /// repeats on every call.
        /// </summary>
        private GIRecipeUnlockCharacter _unlockRecipe;
        /// <summary>
        /// First consume-potion recipe; its LevelMultipliers price each XP point per level in
        /// GetCostForXpUpgrade.
        /// </summary>
        private GIRecipeConsumePotion _potionConsumeRecipe;
        /// <summary>
        /// Inventory entry for the character, fetched once in the constructor. Null means the
        /// character is locked, which Unlocked and the Level, Quality and EvolutionLevel defaults
        /// rely on.
        /// </summary>
        public PlayerItemCharacter PlayerItem;
        public GIRegion RegionData;
        /// <summary>
        /// Id of the house building whose OwnerIds list this character, or an empty string when
        /// none does; HasHouse treats empty as no house.
        /// </summary>
        public string HouseId;
        public Core.PepePlatform.Mission.PlayerAction CurrentCompletedAction { get; set; }
        public bool ActiveMissionCompleteIcon { get; set; }

        public CharacterDataInfo(GICharacter gameItem, GameItemFacade gameItemFacade, InventoryFacade inventoryFacade, Branevia.Pepe.Common.Assets.AssetFacade assetFacade)
        {
            _gameItemFacade = gameItemFacade;
            _inventoryFacade = inventoryFacade;
            _assetFacade = assetFacade;
            var characterPieces = _gameItemFacade.GetGameItemsByType<GICharacterPiece>();
            // Null when no pieces item names this character. Pieces then logs a warning and
            // reports 0, and PiecesToUnlock logs an error and reports 0.
            var characterPiece = characterPieces.Find(item => item.CharacterId == gameItem.Id);
            var houseBuildings = _gameItemFacade.GetGameItemsByType<GIHouseBuilding>(GameItemType.BuildingHouse);

            // The first building that lists the character as an owner wins; null entries and null
            // owner lists are skipped rather than throwing.
            var ownerHouse = houseBuildings.Find(house =>
                house != null && house.OwnerIds != null && house.OwnerIds.Contains(gameItem.Id));
            HouseId = ownerHouse != null ? ownerHouse.Id : String.Empty;

            this.PlayerItem = _inventoryFacade.GetItem(gameItem.Id) as PlayerItemCharacter;
            this.GICharPieces = characterPiece;
            this.GameItem = gameItem;
            this.Experience = _gameItemFacade.GetGameItemById(gameItem.ExperienceCurveReference, GameItemType.Experience) as GIExperience;
            // Assumes at least one CharacterConfig item exists; an empty list throws here.
            CharacterConfig = _gameItemFacade.GetGameItemsByType(GameItemType.CharacterConfig)[0] as GICharacterConfig;

            var gregions = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIRegion>();
            // GameItem is assigned above, so this lambda can read it. Only the first related
            // region id is used, so RelatedRegionList must not be empty, and RegionData is null if
            // no region has that id.
            this.RegionData = gregions.Find(r => r.Id == GameItem.RelatedRegionList[0]);

            UpgradeRecipes = new UpgradeRecipesStruct();
            // Level and quality recipes keep every recipe whose ApplicableToHash contains the
            // character's hash. Potion recipes are not filtered, so every character gets the same
            // potion list.
            UpgradeRecipes.Level = this._gameItemFacade.GetGameItemsByType<GIRecipeUpgradeCharacterLevel>().FindAll(item => item.ApplicableToHash.Contains(gameItem.HashId));
            UpgradeRecipes.Potions = this._gameItemFacade.GetGameItemsByType<GIRecipeConsumePotion>();
            UpgradeRecipes.Quality = this._gameItemFacade.GetGameItemsByType<GIRecipeUpgradeCharacterQuality>().FindAll(item => item.ApplicableToHash.Contains(gameItem.HashId));
            // Takes the first evolution recipe; null if none applies to this character.
            UpgradeRecipes.Evolution = this._gameItemFacade.GetGameItemsByType<GIRecipeCharacterEvolution>().Find(item => item.ApplicableToHash.Contains(gameItem.HashId));
            // Sorting by ascending TargetQuality makes each first-match search over Quality pick
            // the recipe with the lowest target that covers the current quality. That applies in
            // CanUpgradeQuality, UpgradeQuality, PiecesToUpgradeQuality and GoldToUpgradeQuality.
            UpgradeRecipes.Quality.Sort(TargetQualityComparer);
            // Requires at least one potion recipe; an empty list throws here.
            _potionConsumeRecipe = UpgradeRecipes.Potions[0];

            // Without an evolution recipe the cap is 1, so CanEvolve is false for a character
            // already at evolution level 1 or above.
            MaxEvolution = UpgradeRecipes.Evolution == null ? 1 : UpgradeRecipes.Evolution.MaxEvolution;
        }

        public int MaxEvolution { get; private set; }

        public GICharacter GameItem { get; private set; }
        public GICharacterPiece GICharPieces { get; private set; }
        public UpgradeRecipesStruct UpgradeRecipes { get; private set; }
        public GIExperience Experience { get; private set; }
        public GICharacterConfig CharacterConfig { get; private set; }

        public bool IsUncollectableForPlayer
        {
            // True only for a locked character whose definition is flagged uncollectable and who
            // has no pieces; holding a single piece makes this false.
            get { return !Unlocked && GameItem.IsUncollectable && Pieces == 0; }
        }

        public string GetFamilyName()
        {
            return _assetFacade.GetCharacterFamily(GameItem.Name);
        }

        public bool Unlocked { get { return PlayerItem != null; } }
        /// <summary>
        /// The higher of the configured cap and the player's account level. For example, a cap of
        /// 30 with account level 35 gives 35.
        /// </summary>
        public int CharacterMaxLevel { get { return Mathf.Max(CharacterConfig.LevelCap, _inventoryFacade.PlayerExperience.Level); } }

        public int Pieces
        {
            get
            {
                // Once the pieces entry is cached, its Quantity is read from that same object. A
                // failed lookup below is not cached, so the inventory is queried again on the next
                // access.
                if (_currentPieces != null) return _currentPieces.Quantity;
                if (GICharPieces == null)
                {
                    Debug.LogWarning("UNKNOWN : character without charpieces game item");
                    return 0;
                }
                _currentPieces = _inventoryFacade.GetItem(GICharPieces.Id);
                return _currentPieces == null ? 0 : _currentPieces.Quantity;
            }
        }

        public bool CanUpgradeQuality
        {
            get
            {
                if (!Unlocked) return false;
                // Recipes are tried in ascending target order. A recipe applies when
                // StartingQuality <= current quality < TargetQuality, so quality 2 matches a
                // 1-to-3 recipe but not a 3-to-4 one. The piece count checked is always that of
                // the first matching recipe, and it must be positive.
                for (int i = 0; i < this.UpgradeRecipes.Quality.Count; i++)
                {
                    var recipe = UpgradeRecipes.Quality[i];

                    // Check if the character is at the correct quality
                    if (recipe.StartingQuality <= PlayerItem.Quality && recipe.TargetQuality > PlayerItem.Quality)
                    {
                        // Then check if we have the cost for the  quality
                        if (PiecesToUpgradeQuality() > 0 && AllIngredients(recipe.Ingredients))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// An ingredient with a null ItemId stands for the character's own pieces and is checked
        /// against Pieces. Any other id is checked against its inventory quantity. An empty
        /// ingredient list passes.
        /// </summary>
        bool AllIngredients(IList<RecipeIngredient> ingredients)
        {
            for (int j = 0; j < ingredients.Count; j++)
            {
                var ingredient = ingredients[j];
                if (ingredient.ItemId == null)
                {
                    if (ingredient.Amount > Pieces)
                    {
                        return false;
                    }
                }
                else
                {
                    var itemInInventory = _inventoryFacade.GetItemQuantity(ingredient.ItemId);
                    if (itemInInventory < ingredient.Amount)
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        public bool CanEvolve
        {
            get
            {
                if (!Unlocked) return false;

                // The target is the current evolution level plus one, so a character already at
                // MaxEvolution cannot evolve.
                if (this.EvolutionLevel >= MaxEvolution) return false;


                // GetEvolutionIngredients returns an empty list, not null, when the recipe has no
                // entry for that level. The loop below then has nothing to check, and the property
                // returns true.
                var ingredients = GetEvolutionIngredients(this.PlayerItem.EvolutionLevel + 1);

                if (ingredients == null)
                {
                    return false;
                }


                foreach (var ingredient in ingredients)
                {
                    // Each key names a generic material item. A key that does not resolve to a
                    // GIGenericItem logs a warning and blocks evolution.
                    var genericItem = _gameItemFacade.GetGameItemById(ingredient.Key, GameItemType.Unknown) as GIGenericItem;
                    if (genericItem == null)
                    {
                        Debug.LogWarning("GenericItem '" + ingredient.Key + "' is null!");
                        return false;
                    }
                    // The generic item may map to a character-specific material id, and that id is
                    // the one looked up in the inventory.
                    var materialId = genericItem.GetOverrideForItem(this.GameItem.Id);

                    var playerItem = _inventoryFacade.GetItem(materialId);

                    if (playerItem == null) return false;

                    // Value is the required amount: 5 required with 3 held gives false. Holding
                    // none at all also gives false, through the null check above.
                    if (ingredient.Value > playerItem.Quantity)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool CanUnlock
        {
            get
            {
                if (Unlocked) return false;
                // Compares held pieces with the unlock recipe's piece amount. When PiecesToUnlock
                // yields 0 (no recipe, no pieces item or no piece ingredient), a locked character
                // with 0 pieces still passes.
                return this.Pieces >= PiecesToUnlock();
            }
        }

        /// <summary>
        /// A locked character reports level 1, quality 0 and evolution level 1; GetAttributes
        /// raises quality 0 to 1 before querying stats.
        /// </summary>
        public int Level { get { return PlayerItem != null ? PlayerItem.Level : 1; } }
        public int Quality { get { return PlayerItem != null ? PlayerItem.Quality : 0; } }
        public int EvolutionLevel { get { return PlayerItem != null ? PlayerItem.EvolutionLevel : 1; } }

        #region XP

        public int GetCostForXpUpgrade(int totalXp)
        {
            // Uses the XP already earned in the current level, the level cap and the first potion
            // recipe's multipliers. PlayerItem must be non-null, so this works only for an
            // unlocked character.
            return GetCostForXpUpgrade(totalXp, PlayerItem.CurrentLevelExperience, Level, CharacterMaxLevel, Experience.ExperiencePerLevel, _potionConsumeRecipe.LevelMultipliers);
        }

        static int GetCostForXpUpgrade(int totalXp, int currentLevelXp, int currentLevel, int maxLevel, List<int> experiencePerLevel, List<double> multiplierPerLevel)
        {
            int cost = 0;
            // Walks level by level from the current one, pricing the XP that lands in each level
            // with that level's multiplier. Example: level 2 with 30 XP already,
            // ExperiencePerLevel[2]=100 and [3]=200, multipliers 0.5 and 1.0, totalXp 150. Level 2
            // needs 70, which costs 35 and leaves 80. Level 3 needs 200; the 80 left cost 80,
            // totalXp goes negative, and the result is 115.
            while (currentLevel < maxLevel && totalXp >= 0)
            {
                // Both lists need an entry for every level index visited, up to maxLevel - 1, or
                // this indexing throws.
                int neededXp = experiencePerLevel[currentLevel] - currentLevelXp;
                currentLevelXp = 0; //only count the source XP for the current level
                int xpSpent = totalXp >= neededXp ? neededXp : totalXp;
                // Each level's product is truncated to an int, so fractional gold per level is
                // dropped: 33 XP at 0.5 adds 16.
                cost += (int)(xpSpent * ClampMultiplier(multiplierPerLevel[currentLevel]));
                // Subtracting the full requirement, not just what was spent, makes totalXp
                // negative once the XP runs out mid-level, and that ends the loop. An exact fit
                // leaves 0, and the one extra pass then adds nothing.
                totalXp -= neededXp;
                currentLevel++;
            }
            return cost;
        }

        static float ClampMultiplier(double input)
        {
            // Rounds the multiplier up to five decimal places, e.g. 0.333333 becomes 0.33334, so
            // the rounding never lowers the price.
            return Mathf.Ceil((float)input * 100000) / 100000;
        }

        #endregion XP

        #region attributes
        public CharacterAttributeData GetPlayerAttributes()
        {
            // Returns null for a locked character rather than stats at default values, which
            // GetAttributes() gives instead.
            return PlayerItem == null ? null : GetAttributes(PlayerItem);
        }

        public CharacterAttributeData GetAttributes()
        {
            return GetAttributes(Quality, Level, EvolutionLevel);
        }

        public CharacterAttributeData GetAttributes(PlayerItemCharacter playerItemCharacter)
        {
            return GetAttributes(playerItemCharacter.Quality, playerItemCharacter.Level, playerItemCharacter.EvolutionLevel);
        }

        public CharacterAttributeData GetAttributes(int quality, int level, int evoLevel)
        {
            // Each input is raised to at least 1, so a locked character's quality 0 is evaluated
            // as quality 1.
            quality = Mathf.Max(1, quality);
            level = Mathf.Max(1, level);
            evoLevel = Mathf.Max(1, evoLevel);

            // Stats come from the per-character data provider, with one GetStat call per attribute
            // using the same quality, level and evolution level.
            IPrankCharacterDataProvider characterDataProvider = PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(GameItem.Id);
            var attack = characterDataProvider.GetStat(ECharacterStat.Attack, quality, level, evoLevel);
            var defense = characterDataProvider.GetStat(ECharacterStat.Defense, quality, level, evoLevel);
            var hp = characterDataProvider.GetStat(ECharacterStat.MaxHealth, quality, level, evoLevel);
            var speed = characterDataProvider.GetStat(ECharacterStat.Speed, quality, level, evoLevel);
            var critChance = characterDataProvider.GetStat(ECharacterStat.CriticalChance, quality, level, evoLevel);
            return new CharacterAttributeData(attack, defense, hp, speed, critChance, evoLevel);
        }

        public CharacterAttributeData GetEvolutionAttributes(int evoLevel)
        {
            // Unlike GetAttributes, these are only the evolution bonuses for evoLevel, and
            // evoLevel is passed through without clamping.
            IPrankCharacterDataProvider characterDataProvider = PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(GameItem.Id);
            var attack = characterDataProvider.GetEvolutionBonus(ECharacterStat.Attack, evoLevel);
            var defense = characterDataProvider.GetEvolutionBonus(ECharacterStat.Defense, evoLevel);
            var hp = characterDataProvider.GetEvolutionBonus(ECharacterStat.MaxHealth, evoLevel);
            var speed = characterDataProvider.GetEvolutionBonus(ECharacterStat.Speed, evoLevel);
            var critChance = characterDataProvider.GetEvolutionBonus(ECharacterStat.CriticalChance, evoLevel);
            return new CharacterAttributeData(attack, defense, hp, speed, critChance, evoLevel);
        }


        #endregion attributes

        #region recipe

        private List<KeyValuePair<string, int>> GetEvolutionIngredients(int evoLevel)
        {
            List<KeyValuePair<string, int>> result;
            // Each entry pairs a generic material id with its amount. A missing recipe, or a level
            // without an entry, yields a new empty list.
            if (this.UpgradeRecipes.Evolution == null || !this.UpgradeRecipes.Evolution.EvolutionIngredientsPerEvoLevel.TryGetValue(evoLevel, out result))
            {
                return new List<KeyValuePair<string, int>>();
            }
            return result;
        }

        public List<MaterialDataInfo> GetEvolutionMaterialDataInfo(int evoLevel)
        {
            var list = GetEvolutionIngredients(evoLevel);
            var res = new List<MaterialDataInfo>();
            // Keys are passed as listed in the recipe, without the per-character override that
            // CanEvolve resolves with GetOverrideForItem.
            foreach (var kok in list)
            {
                res.Add(new MaterialDataInfo(kok.Key, kok.Value, _inventoryFacade, _gameItemFacade));
            }
            return res;
        }

        public List<MaterialRequirementModel> GetEvolutionMaterialRequirementModels(int evoLevel, Core.PepePlatform.Facade.ResourceSearchFacade resourceSearchFacade,
            InventoryFacade inventoryFacade,
            Gameplay.StoreLink.StoreLinkFacade storeLinkFacade,
            Core.PepePlatform.Facade.GameItemFacade gameItemFacade)
        {
            var list = GetEvolutionIngredients(evoLevel);
            var res = new List<MaterialRequirementModel>();
            foreach (var kok in list)
            {
                // The facades here come from the caller's arguments, not from the ones this
                // instance holds.
                res.Add(new MaterialRequirementModel(this, kok.Key, kok.Value, resourceSearchFacade, inventoryFacade, storeLinkFacade, gameItemFacade));
            }
            return res;
        }
        #endregion recipe


        public bool HasHouse()
        {
            // Requires both a house that lists the character as an owner and at least one of that
            // house item in the inventory.
            return !string.IsNullOrEmpty(HouseId) && _inventoryFacade.GetItemQuantity(HouseId) > 0;
        }

        public BuildingDataInfo GetHouseDataInfo()
        {
            return ServiceFactory.Instance.Resolve<BuildingFacade>().GetBuildingByGameItemId(HouseId);
        }

        /// <summary>
        /// <para>Gets the level </para>
        /// </summary>
        public int GetLevelFromExperienceAndStartingLevel(int xp, int level, out int xpLeftOver)
        {
            // Spends XP one whole level at a time, starting at index level. It stops at the level
            // cap, at the end of the table, at a non-positive requirement, or when XP no longer
            // covers the next level. Example: level 3, xp 250, ExperiencePerLevel[3]=100 and
            // [4]=200 give level 4 with 150 left over.
            while (xp > 0 && level < CharacterMaxLevel && level < Experience.ExperiencePerLevel.Count)
            {
                int requiredXp = Experience.ExperiencePerLevel[level];
                if (requiredXp > 0 && xp >= requiredXp)
                {
                    level++;
                    xp -= requiredXp;
                }
                else
                {
                    break;
                }
            }
            xpLeftOver = xp;
            // The Math.Min caps a starting level that was already above CharacterMaxLevel;
            // xpLeftOver is the unspent XP from the loop.
            return Math.Min(level, CharacterMaxLevel);
        }

        public int GetLevelMaxXp(int level)
        {
            // Valid levels run from 1 to Count - 1. Index 0 and anything beyond the table log an
            // error and return -1.
            if (level <= 0 || level >= Experience.ExperiencePerLevel.Count)
            {
                Debug.LogError("[CharacterDataInfo::GetLevelMaxXp] Invalid level requested: '" + level + "'");
                return -1;
            }

            return Experience.ExperiencePerLevel[level];
        }

        public bool UseXpPotions(List<GIPotion> potions, Action<bool> callback)
        {
            int totalXp = 0;
            for (int i = 0; i < potions.Count; i++)
            {
                totalXp += potions[i].ExperiencePoints;
            }
            // The gold cost covers all the potions' XP together, priced per level through the
            // multiplier table.
            var cost = GetCostForXpUpgrade(totalXp);
            if (_inventoryFacade.Currency.Gold < cost)
            {
                // When gold is short, the player is sent to the gold store and nothing is
                // consumed.
                ServiceFactory.Instance.Resolve<Gameplay.StoreLink.StoreLinkFacade>().LinkToStore(EStoreElement.Gold);
                return false;
            }

            // True only means the consume request was sent using the first potion recipe's id; the
            // callback is handed on to the inventory.
            _inventoryFacade.ConsumePotions(PlayerItem.ItemId, UpgradeRecipes.Potions[0].Id, potions, callback);
            return true;
        }

        public void UpgradeLevel()
        {
            // Only the first level recipe is used; with none, the call does nothing.
            var recipe = UpgradeRecipes.Level.Count > 0 ? UpgradeRecipes.Level[0] : null;
            if (recipe != null)
            {
                _inventoryFacade.UpgradeCharacterLevel(PlayerItem.ItemId, recipe.Id);
            }
        }

        public bool UpgradeQuality()
        {
            // Picks the lowest-target recipe that covers the current quality, the same one
            // CanUpgradeQuality checks first.
            var recipe = UpgradeRecipes.Quality.Find(i =>
                    i.StartingQuality <= PlayerItem.Quality && i.TargetQuality > PlayerItem.Quality);
            if (recipe == null)
                return false;

            var store = ServiceFactory.Instance.Resolve<Gameplay.StoreLink.StoreLinkFacade>();
            // If the store facade reports that this recipe needs the store, the player is sent
            // there and no upgrade is requested.
            if (store.NeedLinkToStore(recipe))
            {
                store.LinkToStore(recipe);
                return false;
            }
            _inventoryFacade.UpgradeCharacterQuality(PlayerItem.ItemId, recipe.Id);
            return true;
        }

        public GIRecipeUnlockCharacter GetUnlockRecipe()
        {
            // Returns the first recipe whose ApplicableToHash contains the character's hash, and
            // keeps it for later calls.
            if (_unlockRecipe != null) return _unlockRecipe;
            var recipes = _gameItemFacade.GetGameItemsByType<GIRecipeUnlockCharacter>();
            for (int i = 0; i < recipes.Count; i++)
            {
                if (recipes[i].ApplicableToHash.Contains(GameItem.HashId))
                {
                    _unlockRecipe = recipes[i];
                    return _unlockRecipe;
                }
            }

            return null;
        }

        public int PiecesToUnlock()
        {
            if (GICharPieces == null)
            {
                Debug.LogError("GICharPieces is null.");
                return 0;
            }
            var recipe = GetUnlockRecipe();
            if (recipe == null || GICharPieces == null) return 0;
            var amount = 0;
            for (int i = 0; i < recipe.Ingredients.Count; i++)
            {
                // An empty ItemId or the pieces item id marks the piece ingredient. Only the first
                // such ingredient counts, and 0 is returned when none is listed.
                if (String.IsNullOrEmpty(recipe.Ingredients[i].ItemId)
                    || recipe.Ingredients[i].ItemId.Equals(GICharPieces.Id))
                {
                    amount = recipe.Ingredients[i].Amount;
                    break;
                }
            }
            return amount;
        }

        public int PiecesToUpgradeQuality()
        {
            int pieceCount = -1;
            // -1 is returned when no recipe applies or the recipe has no piece ingredient.
            // PlayerItem must be non-null once the list is not empty.
            if (UpgradeRecipes.Quality == null || UpgradeRecipes.Quality.Count == 0)
            {
                return pieceCount;
            }
            GIRecipeUpgradeCharacterQuality recipe = null;
            var list = UpgradeRecipes.Quality;
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j].StartingQuality <= PlayerItem.Quality && list[j].TargetQuality > PlayerItem.Quality)
                {
                    recipe = list[j];
                    break;
                }
            }
            if (recipe == null)
            {
                return pieceCount;
            }

            RecipeIngredient ingredient = null;
            for (int i = 0; i < recipe.Ingredients.Count; i++)
            {
                // Unlike AllIngredients, an empty ItemId also counts as the piece ingredient here.
                if (String.IsNullOrEmpty(recipe.Ingredients[i].ItemId)
                    || recipe.Ingredients[i].ItemId.Equals(GICharPieces.Id))
                {
                    ingredient = recipe.Ingredients[i];
                    break;
                }
            }

            if (ingredient != null)
            {
                pieceCount = ingredient.Amount;
            }
            return pieceCount;
        }

        public int GoldToUpgradeQuality()
        {
            int goldCount = -1;
            if (UpgradeRecipes.Quality == null || UpgradeRecipes.Quality.Count == 0)
            {
                return goldCount;
            }

            var recipe = UpgradeRecipes.Quality.Find(i =>
                    i.StartingQuality <= PlayerItem.Quality && i.TargetQuality > PlayerItem.Quality);
            if (recipe == null)
            {
                return goldCount;
            }

            RecipeIngredient ingredient = null;
            for (int i = 0; i < recipe.Ingredients.Count; i++)
            {
                // Gold is found by the currency's GoldId; the ids are strings, so == compares
                // their contents.
                if (recipe.Ingredients[i].ItemId == _inventoryFacade.Currency.GoldId)
                {
                    ingredient = recipe.Ingredients[i];
                    break;
                }
            }

            // Returns -1 when no recipe applies but 0 when the applicable recipe has no gold
            // ingredient, so the two cases stay distinct.
            return ingredient != null ? ingredient.Amount : 0;
        }

        public bool Evolve()
        {
            if (UpgradeRecipes.Evolution == null)
                return false;

            // The request names the single evolution recipe; this method does not check CanEvolve
            // itself.
            this._inventoryFacade.UpgradeCharacterEvolution(PlayerItem.ItemId, UpgradeRecipes.Evolution.Id);

            // TargetLevel is read from PlayerItem after the request call, as its evolution level
            // plus one.
            MessageRouter.RaiseMessage(new OnBeginCharacterEvolutionMessage() { Character = this, TargetLevel = PlayerItem.EvolutionLevel + 1 });
            return true;
        }

        static int TargetQualityComparer(GIRecipeUpgradeCharacterQuality x, GIRecipeUpgradeCharacterQuality y)
        {
            // Orders recipes by ascending TargetQuality. Equal targets compare as 0, leaving their
            // relative order to List.Sort.
            if (x.TargetQuality > y.TargetQuality)
            {
                return 1;
            }
            if (x.TargetQuality < y.TargetQuality)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Holds the recipe sets gathered by the constructor. Level and Quality may be empty lists,
        /// Potions has at least one entry once construction succeeds, and Evolution is null when no
        /// evolution recipe applies.
        /// </summary>
        public class UpgradeRecipesStruct
        {
            public List<GIRecipeUpgradeCharacterLevel> Level;
            public List<GIRecipeUpgradeCharacterQuality> Quality;
            public List<GIRecipeConsumePotion> Potions;
            public GIRecipeCharacterEvolution Evolution;
        }
    }
}
