/*
 * Represents a player's character item: a PlayerItem tagged as Character that adds quality, level,
 * experience and evolution values. These values are filled from a TPlayerCharacter transport
 * object or copied from another character item. Because their setters are private, those are the
 * only ways to set them.
 */
using System;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
	[Serializable]
	public class PlayerItemCharacter : PlayerItem
	{
		/// <summary>
		/// The parameterless constructor sets only the type, leaving every stat property at zero.
		/// </summary>
		public PlayerItemCharacter () : base()
		{
			Type = EPlayerItemType.Character;
		}

		public PlayerItemCharacter(TPlayerCharacter obj) : base()
		{
			Type					= EPlayerItemType.Character;

			PlayerItemId 			= obj.Id;
			ItemId					= obj.ItemId;
			Quantity 				= obj.Quantity;
			ClientData				= obj.ClientData;

			Quality					= obj.Quality;
			Level					= obj.Level;
			CurrentLevelExperience	= obj.CurrentLevelExperience;
			TotalExperience			= obj.TotalExperience;
			// Evolution is cast to int, so EvolutionLevel stores its underlying numeric value.
			EvolutionLevel			= (int) obj.Evolution;
		}


		public int Quality {
			get;
			private set;
		}

		public int Level {
			get;
			private set;
		}

		public int CurrentLevelExperience {
			get;
			private set;
		}

		public int TotalExperience {
			get;
			private set;
		}

		public int EvolutionLevel {
			get;
			private set;
		}

		public override void Copy (PlayerModel src)
		{
			PlayerItemCharacter item = src as PlayerItemCharacter;

			// A source of any other model type leaves this item wholly untouched, base fields
			// included, since the return comes before base.Copy.
			if (item == null) {
				return;
			}

			base.Copy (src);

			Quality 				= item.Quality;
			Level					= item.Level;
			CurrentLevelExperience	= item.CurrentLevelExperience;
			TotalExperience			= item.TotalExperience;
			EvolutionLevel			= item.EvolutionLevel;
		}

		public override string ToString ()
		{
			return string.Format ("[PlayerItemCharacter: Quality={0}, Level={1}, CurrentLevelExperience={2}, TotalExperience={3}, Base={4}]", Quality, Level, CurrentLevelExperience, TotalExperience, base.ToString());
		}
	}
}
