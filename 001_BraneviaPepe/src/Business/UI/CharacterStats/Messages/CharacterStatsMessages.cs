/*
 * Message payload types for the character stats screen. CharacterXpPotionModel raises the empty
 * allocate type after each allocation. Other types carry the potion list, a level change from a
 * current level to a next level, and the character for a rank-up, and two more are empty marker
 * types.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.CharacterStats.Model;

namespace Branevia.Pepe.Business.UI.CharacterStats.Messages
{
	public class CharacterStatsAllocatePotion
	{
		
	}

	public class CharacterStatsAvailablePotions
	{
		/// <summary>
		/// The constructor stores the caller's list itself, so later changes to that list are
		/// visible through the message.
		/// </summary>
		public List<CharacterXpPotionModel> AvailableXpPotions;

		public CharacterStatsAvailablePotions(List<CharacterXpPotionModel> availableXpPotions)
		{
			AvailableXpPotions = availableXpPotions;
		}
	}
	
	public class CharacterLevelUpMessage
	{
		public CharacterLevelUpMessage(CharacterDataInfo character, int currentLevel, int nextLevel)
		{
			Character = character;
			CurrentLevel = currentLevel;
			NextLevel = nextLevel;
		}
		
		public CharacterDataInfo Character { get; private set; }
		public int CurrentLevel { get; private set; }
		public int NextLevel { get; private set; }
		
	}
	
	public class CharacterRankUpMessage
	{
		public CharacterRankUpMessage(CharacterDataInfo character)
		{
			Character = character;
		}
		
		public CharacterDataInfo Character {get; private set; }
	}

	public class CharacterRankUpAnimationEnded
	{
		
	}

	public class CharacterLevelUpAnimationEnded
	{
		
	}
}
