/*
 * Config model for competitive battles. It holds the team size range, the item and quantity a
 * battle costs, and the cap on refreshes before a battle. Copy overwrites all five values from
 * another battle config.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public class GIBattleConfig : GIConfig
	{
		/// <summary>
		/// Placeholder with empty id and name. The cost item is null and the numbers are zero.
		/// </summary>
		public GIBattleConfig()
			: base(string.Empty, string.Empty)
		{
		}

		public GIBattleConfig(global::Pepe.Client.Services.Transport.Data.Game.Config.Battle.Competitive.TCompetitivePlayConfig obj)
			: base(obj.Id, obj.Name)
		{
			// Team size comes from the transport's defender counts: the minimum and maximum
			// defenders become the minimum and maximum characters per team.
			MinCharactersPerTeam = obj.MinNumberOfDefenders;
			MaxCharactersPerTeam = obj.MaxNumberOfDefenders;
			BattleCostItemId = obj.BattleCostItemId;
			BattleCostQuantity = obj.BattleCostQuantity;
			MaximumRefreshesBeforeBattle = obj.MaximumRefreshesBeforeBattle;
		}

		public override GameItemType Type { get { return GameItemType.BattleConfiguration; } }

		public string BattleCostItemId { get; private set; }

		public int BattleCostQuantity { get; private set; }

		public int MinCharactersPerTeam { get; private set; }

		public int MaxCharactersPerTeam { get; private set; }

		public int MaximumRefreshesBeforeBattle { get; private set; }

		/// <summary>
		/// Does not call the base Copy. An argument that is not a battle config changes nothing.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIBattleConfig;
			if (item == null)
			{
				return;
			}

			MinCharactersPerTeam = item.MinCharactersPerTeam;
			MaxCharactersPerTeam = item.MaxCharactersPerTeam;
			BattleCostItemId = item.BattleCostItemId;
			BattleCostQuantity = item.BattleCostQuantity;
			MaximumRefreshesBeforeBattle = item.MaximumRefreshesBeforeBattle;
		}
	}
}
