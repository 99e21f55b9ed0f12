/*
 * One pooled prize icon. SetReward resolves services on first use, looks up the drop's game item
 * and fills the bindings. Character pieces get evolution level, tazo index and character. Other
 * items get a combo index and reward-follow type by item type, and ids that resolve to nothing
 * fall back to a dummy account-XP model. SetReward then raises a HUD preview. CollectHit raises
 * the HUD confirmation with the drop amount. CollectAnimationFinished marks the icon Free and
 * hides it, so the owning view model can recycle it.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Events;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityPrizes
{
	
	public class CityPrizeGenericItemViewModel : ViewModel 
	{
		/// <summary>
		/// Placeholder model with an empty id and name that reports AccountExperience. It stands in
		/// when the drop's item id resolves to no game item. Copy does nothing.
		/// </summary>
		private class GIDummyAccountXp : GIModel
		{
			public GIDummyAccountXp() : base(string.Empty, string.Empty)
			{
			}

			public override GameItemType Type
			{
				get { return GameItemType.AccountExperience; }
			}

			public override void Copy(GIModel newItem)
			{
			}
		}

		/// <summary>
		/// Busy while a reward is shown and Free after CollectAnimationFinished. The parent's
		/// LateUpdate recycles items that are Free.
		/// </summary>
		public GenericPrizeState State;
		[SerializeField] private UIRewardFollowReference _rewardFollow;
		
		private CharacterFacade _characterFacade;
		private GameItemFacade _gameItemFacade;
		private LocalizationService _localeService;
		private GIItemDropEntity _reward;
		private GIModel _rewardGameItem;
		private bool _initialized;

		//Text
		public PropertyBinding<string> Amount;
		public PropertyBinding<string> ItemName;
		public PropertyBinding<int> ItemAmount;

		public PropertyBinding<GIModel> GameItem;
		public PropertyBinding<int> ComboIndex;
		public PropertyBinding<int> EvoLevel;
		public PropertyBinding<bool> Special;
		public PropertyBinding<Indexed2DValue> TazoIndex;
		public PropertyBinding<GICharacter> CharacterGameItem;

		/// <summary>
		/// World position that the parent projects onto the canvas every frame. It is reset to zero
		/// when the item is freed.
		/// </summary>
		public Vector3 LinkedPosition { get; set; }

		public void SetReward(GIItemDropEntity pRewardItem)
		{
			// SetReward can be the first call into this object, so the services are resolved here
			// once.
			Initialize();
			_reward = pRewardItem;
			_rewardGameItem = _gameItemFacade.GetGameItemById(pRewardItem.ItemId);
			gameObject.SetActive(true);
			
			if(_rewardGameItem != null)
			{
				GameItem.Value = _rewardGameItem;
				var unlockItem = _rewardGameItem as GICharacterPiece;
				if (unlockItem != null)
				{
					var characterInfo = _characterFacade.GetCharacterByGameItemId(unlockItem.CharacterId);
					// A locked character shows evolution level 0.
					EvoLevel.Value = characterInfo.Unlocked ? characterInfo.PlayerItem.EvolutionLevel : 0;
					TazoIndex.Value = _characterFacade.GetTazoIndex(characterInfo);
					CharacterGameItem.Value = characterInfo.GameItem;

					// The key is the lower-cased name with spaces turned into underscores plus
					// "_name". For example, "Fire Dragon" becomes "fire_dragon_name".
					var locKey = characterInfo.GameItem.Name.ToLower().Replace(' ', '_')+ "_name";
					var nameString = _localeService.Localize(locKey);
					// Puts the name and amount on two lines. For example, a name "Gold" with
					// amount 50 gives "Gold\n+50".
					Amount.Value = string.Format("{0}\n+{1}", nameString , pRewardItem.Amount);
					ItemName.Value = nameString;
					ItemAmount.Value = pRewardItem.Amount;
					Special.Value = pRewardItem.IsSpecialDrop;
				}
				else
				{
					EvoLevel.Value = 0;
					TazoIndex.Value = new Indexed2DValue();
					var locKey = _rewardGameItem.Name.ToLower().Replace(' ', '_')+ "_name";
					var nameString = _localeService.Localize(locKey);
					Amount.Value = string.Format("{0}\n+{1}", nameString , pRewardItem.Amount);
					ItemName.Value = nameString;
					ItemAmount.Value = pRewardItem.Amount;
					Special.Value = pRewardItem.IsSpecialDrop;

					// Falls back to a child component when none was assigned in the inspector.
					if (_rewardFollow == null)
					{
						_rewardFollow = GetComponentInChildren<UIRewardFollowReference>();
					}

					// ComboIndex by type: soft currency 0, hard currency 1, material and any other
					// type 4, experience or account experience 5. The character-piece branch above
					// sets neither ComboIndex nor the follow type, so a reused item keeps its
					// earlier values.
					switch (_rewardGameItem.Type)
					{
						case GameItemType.Currency:
							if(((GICurrency)_rewardGameItem).Behaviour == CurrencyBehaviour.HardCurrency)
							{
								ComboIndex.Value = 1;
								_rewardFollow.Type = UIRewardType.Gem;
							}
							else
							{
								ComboIndex.Value = 0;
								_rewardFollow.Type = UIRewardType.Gold;
							}
							break;
						case GameItemType.Material:
							ComboIndex.Value = 4;
							_rewardFollow.Type = UIRewardType.Material;
							break;
						case GameItemType.Experience:
						case GameItemType.AccountExperience:
							ComboIndex.Value = 5;
							_rewardFollow.Type = UIRewardType.XP;
							break;
						default:
							ComboIndex.Value = 4;
							_rewardFollow.Type = UIRewardType.Material;
							break;
					}
				}
			}
			else
			{
				GameItem.Value = new GIDummyAccountXp();
				ItemName.Value = string.Empty;
				// Negative amounts display as 0. For example, -3 shows "0".
				ItemAmount.Value = pRewardItem.Amount > 0 ? pRewardItem.Amount : 0;
				Amount.Value = ItemAmount.Value.ToString();
				ComboIndex.Value = 5;
				_rewardFollow.Type = UIRewardType.XP;
				Special.Value = pRewardItem.IsSpecialDrop;
			}

			// The HUD preview uses whatever follow type the branches above left on _rewardFollow.
			MessageRouter.RaiseMessage(new HUDInfoPreviewMessage() { PreviewType = _rewardFollow.Type});
		}

		private void Initialize()
		{
			if(!_initialized)
			{
				_initialized = true;
				_localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
				_gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
				_characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
			}
		}

		public void CollectHit()
		{
			// Reports the amount of the drop stored by SetReward, so SetReward must have run
			// first.
			MessageRouter.RaiseMessage(new HUDInfoConfirmationMessage { PreviewType = _rewardFollow.Type, Amount = _reward.Amount });
		}

		public void CollectAnimationFinished()
		{
			// The parent's LateUpdate sees Free, returns the item to a pool and drops it from the
			// active list.
			State = GenericPrizeState.Free;
			LinkedPosition = Vector3.zero;
			gameObject.SetActive(false);
		}
	}
}
