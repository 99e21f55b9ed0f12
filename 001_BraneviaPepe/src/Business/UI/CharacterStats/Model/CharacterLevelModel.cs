/*
 * Computes the level display and the potion-based level preview for a character. With a player
 * item, the constructor builds a model for every potion game item, sorted by XP, and derives the
 * unlocked state from the current XP and the allocated potions. Without one, it sets zeroed locked
 * state and leaves the potion list null. RefreshPotions swaps in a potion list and recomputes
 * everything, while ResetXpPotions only clears allocations and leaves the derived fields as they
 * were.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterStats.Model
{
	public class CharacterLevelModel
	{
		private readonly CharacterDataInfo _charInfo;
		private string _xpProportionFormatString;

		public int OriginalLevel { get; private set; }

		public float OriginalLevelXpProportion { get; private set; }

		public string CurrentXpLabel { get; private set; }

		public bool IsCurrentLevelMax { get; private set; }

		public bool CanDoLevelUp { get; private set; }

		public bool CanConsumeAtLeastOnePotion { get; private set; }
		
		public int PreviewLevel { get; private set; }

		public float PreviewLevelXpProportion { get; private set; }

		public bool WillLevelUp { get; private set; }

		public bool CanAllocateXpPotions { get; private set; }

		public int LevelUpGoldCost { get; private set; }

		public List<CharacterXpPotionModel> AvailableXpPotions { get; private set; }

		public CharacterLevelModel(CharacterDataInfo charInfo)
		{
			_charInfo = charInfo;
		    // Example: with currentXp 30 and xpToLevelUp 100 the label is "30/100 " followed by
		    // the localized "xp" text.
		    _xpProportionFormatString = "{0}/{1} " + ServiceFactory.Instance.Resolve<LocalizationService>().Localize("xp");
            if (_charInfo.PlayerItem != null)
			{
				InitializeAvailablePotions();
				InitializeAsUnlockedCharacter(_charInfo.PlayerItem);
			}
			else
				InitializeAsLockedCharacter();
		}

		private void InitializeAsLockedCharacter()
		{
			OriginalLevel = _charInfo.Level;
			// With a requirement of 0 and level 0 the proportion is 0 and the label is empty,
			// although OriginalLevel still comes from the character data.
			OriginalLevelXpProportion = GetXpProportion(0, 0, 0);
			SetXpLabel(0, 0, 0);
			CanDoLevelUp = false;
			CanConsumeAtLeastOnePotion = false;
			PreviewLevel = 0;
			IsCurrentLevelMax = false;
			WillLevelUp = false;
			CanAllocateXpPotions = false;
			LevelUpGoldCost = 0;
		}

		private void InitializeAsUnlockedCharacter(PlayerItemCharacter playerItem)
		{
			OriginalLevel = _charInfo.Level;
			var currentXp = playerItem.CurrentLevelExperience;
			var xpToLevelUp = _charInfo.GetLevelMaxXp(OriginalLevel);

			OriginalLevelXpProportion = GetXpProportion(currentXp, xpToLevelUp, OriginalLevel);
			SetXpLabel(currentXp, xpToLevelUp, OriginalLevel);

			var totalXpWillAllocate = 0;
			CharacterXpPotionModel lowestXpAvailablePotion = null;
			// Sums the XP of all allocated potions and finds the lowest-XP potion that still has
			// stock. Example: 2 allocated of a 100 XP potion and 1 of a 500 XP potion give 700.
			for (var i = 0; i < AvailableXpPotions.Count; i++)
			{
				var potion = AvailableXpPotions[i];
				totalXpWillAllocate += potion.AllocatedAmount * potion.XpValue;
				if (potion.AvailableAmount > 0)
				{
					if(lowestXpAvailablePotion == null || potion.XpValue < lowestXpAvailablePotion.XpValue)
						lowestXpAvailablePotion = potion;
				}
			}

			if (totalXpWillAllocate > 0)
			{
				var newTotalXp = currentXp + totalXpWillAllocate;
				int truncatedCurrentXp;
				// The preview level is capped at the character's maximum level, and the out value
				// is used as the XP inside that preview level.
				PreviewLevel = Math.Min(_charInfo.CharacterMaxLevel, _charInfo.GetLevelFromExperienceAndStartingLevel(newTotalXp, OriginalLevel, out truncatedCurrentXp));
				// Unlike the original level, which uses GetLevelMaxXp, this indexes
				// ExperiencePerLevel directly by the preview level, so that level must be a valid
				// index.
				var xpNeeded = _charInfo.Experience.ExperiencePerLevel[PreviewLevel];
				PreviewLevelXpProportion = GetXpProportion(truncatedCurrentXp, xpNeeded, PreviewLevel);
				SetXpLabel(truncatedCurrentXp, xpNeeded, PreviewLevel);
				WillLevelUp = PreviewLevel > _charInfo.Level;
				CanDoLevelUp = totalXpWillAllocate > 0;
				LevelUpGoldCost = _charInfo.GetCostForXpUpgrade(totalXpWillAllocate);
			}
			else
			{
				// With nothing allocated, CurrentXpLabel keeps the original-level label set above.
				PreviewLevel = 0;
				PreviewLevelXpProportion = 0;
				WillLevelUp = false;
				CanDoLevelUp = false;
				LevelUpGoldCost = 0;
			}
			
			// The character also counts as at max when the preview reaches the cap, which turns
			// off further potion allocation.
			IsCurrentLevelMax = OriginalLevel >= _charInfo.CharacterMaxLevel || PreviewLevel >= _charInfo.CharacterMaxLevel;
			CanAllocateXpPotions = _charInfo.Unlocked && !IsCurrentLevelMax;
			CanConsumeAtLeastOnePotion = CanAllocateXpPotions && lowestXpAvailablePotion != null;
		}

		/// <summary>
		/// Example: 30 XP of 120 gives 0.25. At max level, or when no XP is required, the result is
		/// 1 for a level above 0 and 0 otherwise.
		/// </summary>
		private float GetXpProportion(int currentXp, float xpToLevelUp, int level)
		{
			if (xpToLevelUp > 0 && level < _charInfo.CharacterMaxLevel)
				return currentXp / xpToLevelUp;
			return level > 0 ? 1 : 0;
		}

		/// <summary>
		/// The label stays empty at max level or when the level requires no XP.
		/// </summary>
		private void SetXpLabel(int currentXp, float xpToLevelUp, int level)
		{
			CurrentXpLabel = xpToLevelUp > 0 && level < _charInfo.CharacterMaxLevel ?
				string.Format(_xpProportionFormatString, currentXp, xpToLevelUp) : string.Empty;
		}
		
		/// <summary>
		/// Builds a model for every potion game item, whatever the inventory holds, sorted by
		/// ascending XP value.
		/// </summary>
		private void InitializeAvailablePotions()
		{
			var gameItems = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIPotion>();
			AvailableXpPotions = new List<CharacterXpPotionModel>(gameItems.Count);
			for (var i = 0; i < gameItems.Count; i++)
				AvailableXpPotions.Add(new CharacterXpPotionModel(gameItems[i]));
			AvailableXpPotions.Sort(CharacterXpPotionModel.XpComparer);
		}
		
		/// <summary>
		/// Keeps the caller's list and recomputes from it. At max level every potion is disabled,
		/// so its view model reports it unavailable.
		/// </summary>
		public void RefreshPotions(List<CharacterXpPotionModel> availableXpPotions)
		{
			AvailableXpPotions = availableXpPotions;
			InitializeAsUnlockedCharacter(_charInfo.PlayerItem);
            if (IsCurrentLevelMax)
			{
				for (var i = 0; i < AvailableXpPotions.Count; i++)
					AvailableXpPotions[i].DisablePotion(); 
			}
		}

		/// <summary>
		/// ResetAllocation also clears the disabled flag, but the derived level fields keep their
		/// old values until they are recomputed.
		/// </summary>
		public void ResetXpPotions()
		{
			for (var i = 0; i < AvailableXpPotions.Count; i++)
				AvailableXpPotions[i].ResetAllocation();
		}
	}
}
