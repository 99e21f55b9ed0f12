/*
 * Translates enum values from the transport layer's TE-prefixed types into the client's own enums,
 * with one static method per pair of types. Each method is a single switch with no state, so calls
 * can be made in any order. Values a method does not list fall back to a fixed result instead of
 * throwing: Unknown for asset types and live-ops states, None for banners and store identifiers,
 * and an ordinary member such as Common, Wood, SoftCurrency, CrateOpen, PvP or Basics elsewhere.
 * Only ToEAssetType logs when it falls back. Several methods map more than one input to the same
 * output, so the conversions cannot be reversed.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Game.Config.Notification.Local;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Token;
using Pepe.Client.Services.Transport.Data.Game.Item.Crate;
using Pepe.Client.Services.Transport.Data.Game.Item.Store;
using Pepe.Client.Services.Transport.Data.Game.Item.Tutorial;
using Pepe.Client.Services.Transport.Data.Player.Item.Store;
using UnityEngine;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	/// <summary>
	/// Holds no fields, so results depend only on the argument passed.
	/// </summary>
	public static class ThriftEnumConversion
	{
		/// <summary>
		/// Most names map one to one, but MODEL_PREFAB becomes Model and UNLOCK_DESCRIPTION becomes
		/// UnlockDescriptionKey. A transport value with no case here returns Unknown, so each new
		/// asset type needs its own case.
		/// </summary>
		public static EAssetType ToEAssetType(TEAssetType type)
		{
			switch (type)
			{
				case TEAssetType.BACKGROUND:
					return EAssetType.Background;

				case TEAssetType.DESCRIPTION_KEY:
					return EAssetType.DescriptionKey;

				case TEAssetType.ICON:
					return EAssetType.Icon;
				case TEAssetType.MATERIAL:
					return EAssetType.Material;

				case TEAssetType.MODEL_PREFAB:
					return EAssetType.Model;

				case TEAssetType.PARTICLE:
					return EAssetType.Particle;
				case TEAssetType.SOUND:
					return EAssetType.Sound;
				case TEAssetType.TAZO:
					return EAssetType.Tazo;

				case TEAssetType.TITLE_KEY:
					return EAssetType.TitleKey;

				case TEAssetType.DEEP_LINK:
					return EAssetType.DeepLink;

				case TEAssetType.GACHA_ROTATION_NAME:
					return EAssetType.GachaRotationName;

				case TEAssetType.GACHA_CHARACTER_GAME_ITEM_ID:
					return EAssetType.GachaCharacterGameItemId;

				case TEAssetType.GACHA_IS_REGIONAL_BOOL:
					return EAssetType.GachaIsRegionalBool;

                case TEAssetType.GACHA_BUTTON_IMAGE:
                    return EAssetType.GachaButtonImage;

                case TEAssetType.GACHA_SIDE_BUTTON:
                    return EAssetType.GachaSideButton;

                case TEAssetType.GACHA_WHEEL:
                    return EAssetType.GachaWheel;

                case TEAssetType.GACHA_SPIN_BUTTON:
                    return EAssetType.GachaSpinButton;

				case TEAssetType.REQUIRED_CHARACTERS_KEY:
					return EAssetType.RequiredCharactersKey;

				case TEAssetType.CAMPAIGN_COVER_IMAGE:
					return EAssetType.CampaignCoverImage;

				case TEAssetType.CAMPAIGN_REGION_IMAGE:
					return EAssetType.CampaignRegionImage;

				case TEAssetType.FIND_RESOURCES:
					return EAssetType.FindResources;

				case TEAssetType.UNLOCK_DESCRIPTION:
					return EAssetType.UnlockDescriptionKey;

				case TEAssetType.CAMPAIGN_BANNER_KEY:
					return EAssetType.CampaignBannerKey;

				case TEAssetType.CAMPAIGN_BANNER_ASSET:
					return EAssetType.CampaignBannerAsset;

				default:
					// The message is built from the enum's ToString, so a value with no named
					// member prints as its number.
					Debug.LogWarning(type + " asset type not found.");
					return EAssetType.Unknown;
			}
		}

		/// <summary>
		/// An unlisted rarity returns Common, so callers cannot tell it apart from a real COMMON
		/// value.
		/// </summary>
		public static EResourceQualifier ToEResourceQualifier(TEItemRarityQualifier tRarity)
		{
			switch (tRarity)
			{
				case TEItemRarityQualifier.COMMON:
					return EResourceQualifier.Common;
				case TEItemRarityQualifier.UNCOMMON:
					return EResourceQualifier.Uncommon;
				case TEItemRarityQualifier.RARE:
					return EResourceQualifier.Rare;
				case TEItemRarityQualifier.VERY_RARE:
					return EResourceQualifier.VeryRare;
				default:
					return EResourceQualifier.Common;
			}
		}

		/// <summary>
		/// This takes the same transport rarity as ToEResourceQualifier but maps to a different
		/// target: VERY_RARE becomes Epic here, not VeryRare.
		/// </summary>
		public static ECharacterRarity ToECharacterRarity(TEItemRarityQualifier tRarity)
		{
			switch (tRarity)
			{
				case TEItemRarityQualifier.COMMON:
					return ECharacterRarity.Common;
				case TEItemRarityQualifier.UNCOMMON:
					return ECharacterRarity.Uncommon;
				case TEItemRarityQualifier.RARE:
					return ECharacterRarity.Rare;
				case TEItemRarityQualifier.VERY_RARE:
					return ECharacterRarity.Epic;
				default:
					return ECharacterRarity.Common;
			}
		}

		/// <summary>
		/// Anything outside the four listed tiers is treated as Wood, giving the same result as a
		/// real WOOD crate.
		/// </summary>
		public static ECrateRarity ToECrateRarity(TECrateRarity teCrateRarity)
		{
			switch (teCrateRarity)
			{
				case TECrateRarity.WOOD:
					return ECrateRarity.Wood;
				case TECrateRarity.SILVER:
					return ECrateRarity.Silver;
				case TECrateRarity.GOLD:
					return ECrateRarity.Gold;
				case TECrateRarity.DIAMOND:
					return ECrateRarity.Diamond;
				default:
					return ECrateRarity.Wood;
			}
		}

		/// <summary>
		/// TROPHY gets its own behaviour, while any unlisted value becomes SoftCurrency, the same
		/// as a real SOFT_CURRENCY.
		/// </summary>
		public static CurrencyBehaviour ToCurrencyBehaviour(TECurrencyBehaviour teCurrencyBehaviour)
		{
			switch (teCurrencyBehaviour)
			{
				case TECurrencyBehaviour.SOFT_CURRENCY:
					return CurrencyBehaviour.SoftCurrency;
				case TECurrencyBehaviour.HARD_CURRENCY:
					return CurrencyBehaviour.HardCurrency;
				case TECurrencyBehaviour.TROPHY:
					return CurrencyBehaviour.Trophy;
				default:
					return CurrencyBehaviour.SoftCurrency;
			}
		}

		/// <summary>
		/// No unknown member is used here, so an unlisted category comes back as CrateOpen and is
		/// indistinguishable from a real CRATE_OPEN.
		/// </summary>
		public static ELocalNotificationCategory ToELocalNotificationCategory(TELocalNotificationCategory teLocalNotificationCategory)
		{
			switch (teLocalNotificationCategory)
			{
				case TELocalNotificationCategory.CHARACTER_TASK_COMPLETE:
					return ELocalNotificationCategory.CharacterTaskComplete;
				case TELocalNotificationCategory.CHARACTER_TASK_IDLE:
					return ELocalNotificationCategory.CharacterTaskIdle;
				case TELocalNotificationCategory.CRATE_DELIVERY:
					return ELocalNotificationCategory.CrateDelivery;
				case TELocalNotificationCategory.CRATE_OPEN:
					return ELocalNotificationCategory.CrateOpen;
				case TELocalNotificationCategory.DAILY_MISSIONS:
					return ELocalNotificationCategory.DailyMissions;
				case TELocalNotificationCategory.ENERGY:
					return ELocalNotificationCategory.Energy;
                // CAMPAIGN_ENERGY maps to its own category rather than sharing Energy with ENERGY.
                case TELocalNotificationCategory.CAMPAIGN_ENERGY:
                    return ELocalNotificationCategory.CampaignEnergy;
				case TELocalNotificationCategory.LAPSED:
					return ELocalNotificationCategory.Lapsed;
				case TELocalNotificationCategory.PVP:
					return ELocalNotificationCategory.PVP;
				case TELocalNotificationCategory.LEADERBOARD_PAYOUT:
					return ELocalNotificationCategory.LeaderboardPayout;
				default:
					return ELocalNotificationCategory.CrateOpen;
			}
		}

		/// <summary>
		/// An unlisted token behaviour returns PvP, the same as a real PVP token.
		/// </summary>
		public static TokenBehaviour ToTokenBehaviour(TETokenBehaviour teTokenBehaviour)
		{
			switch (teTokenBehaviour)
			{
				case TETokenBehaviour.PVP:
					return TokenBehaviour.PvP;
				case TETokenBehaviour.SHIELD:
					return TokenBehaviour.Shield;
				case TETokenBehaviour.SPIN_REFILL:
					return TokenBehaviour.SpinRefill;
				case TETokenBehaviour.PREMIUM_SPIN_REFILL:
					return TokenBehaviour.PremiumSpinRefill;
				case TETokenBehaviour.PVE:
					return TokenBehaviour.PvE;
				default:
					return TokenBehaviour.PvP;
			}
		}

		/// <summary>
		/// Fifteen CONTEXTUAL variants collapse into one Contextual value. For example,
		/// CONTEXTUAL_TRADE and CONTEXTUAL_EPIC_TOON both become Contextual, and the variant is
		/// lost.
		/// </summary>
		public static ETutorialStepType ToETutorialStepType(TETutorialStepType teTutorialStepType)
		{
			switch (teTutorialStepType)
			{
				case TETutorialStepType.INTRO:
					return ETutorialStepType.Intro;
				case TETutorialStepType.BASICS:
					return ETutorialStepType.Basics;
				case TETutorialStepType.CONTEXTUAL:
				case TETutorialStepType.CONTEXTUAL_BASE:
				case TETutorialStepType.CONTEXTUAL_COMBAT:
				case TETutorialStepType.CONTEXTUAL_CRATES:
				case TETutorialStepType.CONTEXTUAL_SQUAD:
				case TETutorialStepType.CONTEXTUAL_TOONS:
				case TETutorialStepType.CONTEXTUAL_TAZOWARDS:
				case TETutorialStepType.CONTEXTUAL_CAMPAIGN:
				case TETutorialStepType.CONTEXTUAL_TRADE:
				case TETutorialStepType.CONTEXTUAL_ALLIANCE:
				case TETutorialStepType.CONTEXTUAL_MIDDLE_GAME:
				case TETutorialStepType.CONTEXTUAL_POWER_COMBAT:
				case TETutorialStepType.CONTEXTUAL_POWER_START:
				case TETutorialStepType.CONTEXTUAL_CRATES_UNLOCKED:
				case TETutorialStepType.CONTEXTUAL_EPIC_TOON:
					return ETutorialStepType.Contextual;
			}

			// Reached only by values that no case matched. Returning after the switch has the same
			// effect as a default label.
			return ETutorialStepType.Basics;
		}

		/// <summary>
		/// NONE and any unlisted banner both give None, so a missing banner and an unrecognised one
		/// look the same after conversion.
		/// </summary>
		public static EBannerType ToEBannerType(TEStoreBanner tStoreBanner)
		{
			switch (tStoreBanner)
			{
				case TEStoreBanner.NONE:
					return EBannerType.None;

				case TEStoreBanner.RIBBON:
					return EBannerType.Ribbon;

				case TEStoreBanner.TIMER:
					return EBannerType.Timer;
			}

			return EBannerType.None;
		}

		/// <summary>
		/// The using alias at the top fixes EStoreIdentifier to the inventory enum, so that is the
		/// type returned here.
		/// </summary>
		public static EStoreIdentifier ToEStoreIdentifier(TEStoreIdentifier identifier)
		{
			// Starts at None and is overwritten only by a matching case, so an identifier with no
			// case is returned as None.
			var result = EStoreIdentifier.None;
			switch (identifier)
			{
				case TEStoreIdentifier.BUILDINGS:
					result = EStoreIdentifier.Buildings;
					break;
				case TEStoreIdentifier.CRATES:
					result = EStoreIdentifier.Crates;
					break;
				case TEStoreIdentifier.GEMS:
					result = EStoreIdentifier.Gems;
					break;
				case TEStoreIdentifier.GOLD:
					result = EStoreIdentifier.Gold;
					break;
				case TEStoreIdentifier.TICKETS:
					result = EStoreIdentifier.Tickets;
					break;
				case TEStoreIdentifier.POTIONS:
					result = EStoreIdentifier.Potions;
					break;
				// Shares Buildings with the BUILDINGS case, so the live-ops building store cannot
				// be told apart from the regular one after conversion.
				case TEStoreIdentifier.LIVEOPS_BUILDINGS:
					result = EStoreIdentifier.Buildings;
					break;
				case TEStoreIdentifier.SPECIAL_OFFER:
					result = EStoreIdentifier.SpecialOffer;
					break;
				case TEStoreIdentifier.TOON:
					result = EStoreIdentifier.Toon;
					break;
				case TEStoreIdentifier.LEAGUE:
					result = EStoreIdentifier.League;
					break;
				case TEStoreIdentifier.GENERIC_STORE_1:
					result = EStoreIdentifier.GenericStore1;
					break;
				case TEStoreIdentifier.GENERIC_STORE_2:
					result = EStoreIdentifier.GenericStore2;
					break;
				case TEStoreIdentifier.GENERIC_STORE_3:
					result = EStoreIdentifier.GenericStore3;
					break;
				case TEStoreIdentifier.GENERIC_STORE_4:
					result = EStoreIdentifier.GenericStore4;
					break;
				case TEStoreIdentifier.GENERIC_STORE_5:
					result = EStoreIdentifier.GenericStore5;
					break;
				case TEStoreIdentifier.GENERIC_STORE_6:
					result = EStoreIdentifier.GenericStore6;
					break;
				case TEStoreIdentifier.GENERIC_STORE_7:
					result = EStoreIdentifier.GenericStore7;
					break;
				case TEStoreIdentifier.GENERIC_STORE_8:
					result = EStoreIdentifier.GenericStore8;
					break;
				case TEStoreIdentifier.GENERIC_STORE_9:
					result = EStoreIdentifier.GenericStore9;
					break;
				case TEStoreIdentifier.GENERIC_STORE_10:
					result = EStoreIdentifier.GenericStore10;
					break;
				// The hub identifier becomes plain Offerwall, while the ten generic stores above
				// map one for one by number.
				case TEStoreIdentifier.OFFERWALL_HUB:
					result = EStoreIdentifier.Offerwall;
					break;
			}
			return result;
		}

		public static ELiveOpsEventState ToELiveOpsEventState(TELiveOpsEventState teLiveOpsEventState)
		{
			switch (teLiveOpsEventState)
			{
				case TELiveOpsEventState.PREVIEW:
					return ELiveOpsEventState.Preview;
				case TELiveOpsEventState.STARTED:
					return ELiveOpsEventState.Started;
				case TELiveOpsEventState.CLAIM:
					return ELiveOpsEventState.Claim;
				case TELiveOpsEventState.END:
					return ELiveOpsEventState.End;
				// UNKNOWN sits next to default, so both the explicit value and any unlisted one
				// give Unknown.
				case TELiveOpsEventState.UNKNOWN:
				default:
					return ELiveOpsEventState.Unknown;
			}
		}
	}
}
