/*
 * Client model of a mission action, built from its transport object. It copies cost, duration,
 * house level range, worker ids and the reward id, looks the reward id up among already-built
 * rewards, and maps the transport action type onto a local three-value enum. Copy overwrites these
 * fields from another action and then hands the base-item fields to the base class.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using global::Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GIAction : GIBaseItem, ILocalizableItem
	{
		/// <summary>
		/// Values run from 1 to 3. Any transport type other than short or medium becomes Long.
		/// </summary>
		public enum EActionType
		{
			Short = 1,
			Medium = 2,
			Long = 3
		}

		private Dictionary<string, string> _localizationMap;

		public List<string> WorkerIdList;

		public string RewardId;

		public string OverriddenActionId;

		public int HouseMinimumLevel;

		public int HouseMaximumLevel;

		public long Duration;

		public int ActionAllocationPointsCost;

		public GIReward RewardReference;

		public EActionType ActionType;

		/// <summary>
		/// Creates a placeholder with empty id and name, required level -1, and the shared empty
		/// asset map.
		/// </summary>
		public GIAction()
			: base(string.Empty, string.Empty, -1, null)
		{
		}

		public GIAction(Dictionary<string, GIReward> dataSource, TAction obj)
			: base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
		{
			ActionAllocationPointsCost = obj.ActionAllocationPointsCost;
			Duration = obj.Duration;
			HouseMaximumLevel = obj.HouseMaximumLevel;
			HouseMinimumLevel = obj.HouseMinimumLevel;
			OverriddenActionId = obj.OverriddenActionId;
			RewardId = obj.RewardId;
			WorkerIdList = obj.WorkerIdList;
			// RewardReference stays null in three cases: no lookup is given, the action names no
			// reward, or the id is not in the lookup. RewardId keeps the raw id in every case.
			GIReward reward;
			if (dataSource != null &&
				obj.RewardId != null &&
				dataSource.TryGetValue(obj.RewardId, out reward))
			{
				RewardReference = reward;
			}

			ActionType = ToActionType(obj.Type);

			_localizationMap = obj.LocalizationKeysMap;
		}

		public override GameItemType Type
		{
			get { return GameItemType.Action; }
		}

		/// <summary>
		/// Every transport value other than short or medium falls to the default branch. So any
		/// type added later would read as Long here.
		/// </summary>
		private EActionType ToActionType(TEActionType tEActionType)
		{
			switch (tEActionType)
			{
				case TEActionType.TE_ACTION_TYPE_SHORT:
					return EActionType.Short;
				case TEActionType.TE_ACTION_TYPE_MEDIUM:
					return EActionType.Medium;
				default:
					return EActionType.Long;
			}
		}

		/// <summary>
		/// An argument that is not an action leaves this object unchanged. The worker list, reward
		/// and localization map are assigned by reference, so both actions then share them.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIAction;
			if (item == null)
			{
				return;
			}

			ActionAllocationPointsCost = item.ActionAllocationPointsCost;
			Duration = item.Duration;
			HouseMaximumLevel = item.HouseMaximumLevel;
			HouseMinimumLevel = item.HouseMinimumLevel;
			OverriddenActionId = item.OverriddenActionId;
			RewardId = item.RewardId;
			WorkerIdList = item.WorkerIdList;
			RewardReference = item.RewardReference;
			_localizationMap = item._localizationMap;

			// The base copy runs last and takes the icons, required level and asset map.
			base.Copy(newItem);
		}

		/// <summary>
		/// Returns an empty string when there is no map, and null when the key is missing.
		/// </summary>
		public string GetLocalizationKey(string keyType)
		{
			if (_localizationMap == null)
			{
				return string.Empty;
			}

			string locKey;
			_localizationMap.TryGetValue(keyType, out locKey);
			return locKey;
		}
	}
}
