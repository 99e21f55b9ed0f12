/*
 * Declares the abstract contract for the profile sub-service, whose calls report back through
 * callbacks. It covers the player's own profile, another player's profile, title changes, paid
 * name changes, the name config and the titles map. PlayerNameConfig turns the server's
 * name-change config and the player's name status into a cost lookup and a reset time. Change
 * counts with no entry in the cost curve fall back to the cost at the highest level. The reset
 * time is the next multiple of ResetPeriod after the first change that lies past the current
 * server time.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Data.Game.Config.Name;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Name;
using Pepe.Client.Services.Transport.PlayerProfileResponse;

namespace Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile {
	public abstract class BasePlayerProfileService : IClientSubService {
		public abstract void GetPlayerProfileData(Action<PlayerProfileData> successCallback, Action errorCallback);

		public abstract void GetOtherPlayerProfileData(string id, Action<PlayerProfileData> successCallback, Action errorCallback);

		public abstract void ChangeTitle(string playerId, string playerTitle, Action successCallback, Action errorCallback);

		public delegate void BuyChangePlayerNameDelegate(TEChangeNameResult result, string requestedName);

		public abstract void BuyChangePlayerName(string name, BuyChangePlayerNameDelegate callback);
		
		public delegate void PlayerNameConfigDelegate(PlayerNameConfig config);

		public abstract void GetPlayerNameConfig(PlayerNameConfigDelegate callback, Action errorCallback);

		protected BasePlayerProfileService(ClientServices pParent) : base(pParent) { }
		
		public Dictionary<string, GIPlayerTitle> TitlesMap { get; protected set; }
		
		public abstract void InitializeTitlesMap();
	}

	public class PlayerNameConfig {
		/// <summary>
		/// Maps a count of name changes already made to the payment items for the next change.
		/// </summary>
		readonly Dictionary<int, List<GIQuantifiedGameItemReference>> _costCurve;
		int _maxCostLevel;
		long _firstNameChangeTimestamp;

		public PlayerNameConfig(TGameNameConfig gameNameConfig, TGetPlayerNameStatusResponse playerNameStatus) {
			AllowedNameChanges = gameNameConfig.AllowedNameChanges;
			ResetPeriod = gameNameConfig.CounterResetPeriod;
			_costCurve = new Dictionary<int, List<GIQuantifiedGameItemReference>>();
			
			CurrentNameChanges = playerNameStatus.CurrentChanges;
			// SetFirstTimestamp reads ResetPeriod, so ResetPeriod must be assigned before this
			// call.
			SetCostCurve(gameNameConfig);
			SetFirstTimestamp(playerNameStatus.FirstNameChangeTimestamp);
		}

		public int AllowedNameChanges { get; }
		public int CurrentNameChanges { get; set; }
		public long ResetPeriod { get; }
		public long TimeToReset { get; private set; }

		void SetCostCurve(TGameNameConfig gameNameConfig) {
			_costCurve.Clear();
			
			foreach (KeyValuePair<int,List<TQuantifiedGameItemReference>> i in gameNameConfig.ScalingPrice.PaymentItems) {
				// Levels with a null item list are skipped, so they never become _maxCostLevel.
				if (i.Value == null) {
					continue;
				}
				
				var cost = new List<GIQuantifiedGameItemReference>(i.Value.Count);
				foreach (var paymentItem in i.Value) {
					cost.Add(new GIQuantifiedGameItemReference(paymentItem));
				}
				
				// _maxCostLevel starts at 0 and only grows, giving the highest level that has a
				// list.
				if (i.Key > _maxCostLevel) {
					_maxCostLevel = i.Key;
				}
				_costCurve[i.Key] = cost;
			}
		}

		public List<GIQuantifiedGameItemReference> GetCurrentChangeCost() {
			// With levels 0, 1 and 2 and CurrentNameChanges 5, the cost for level 2 is returned.
			return _costCurve.ContainsKey(CurrentNameChanges) ? _costCurve[CurrentNameChanges] : _costCurve[_maxCostLevel];
		}

		public void SetFirstTimestamp(long firstNameChangeTimestamp) {
			// A zero period or a missing first timestamp means there is no countdown, so
			// TimeToReset is 0.
			if (ResetPeriod == 0 || firstNameChangeTimestamp == 0) {
				TimeToReset = 0;
				return;
			}
			
			var globalTime = Frictionless.ServiceFactory.Instance.Resolve<Core.PepePlatform.Facade.GlobalTimeFacade>();
			long serverTime = globalTime.ServerTime();
			long timeDelta = serverTime - firstNameChangeTimestamp;
			// With a first change at 1000, a period of 500 and a server time of 2300: delta 1300,
			// 1300/500 = 2, plus 1 gives 3, so the reset is at 2500. At exactly 2000 the result is
			// also 2500, so the reset always lies after the current time.
			long resetMultiple = timeDelta / ResetPeriod + 1;
			TimeToReset = firstNameChangeTimestamp + resetMultiple * ResetPeriod;
		}
	}
}
