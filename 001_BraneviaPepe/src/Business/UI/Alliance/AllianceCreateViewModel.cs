/*
 * Runs the alliance creation form. On show it resolves the facades once, resets the form and the
 * facade's AllianceData, reads the cost from the first recipe ingredient, and starts loading flag
 * source textures and then palettes asynchronously. It also registers message listeners, which
 * OnHide removes. Update enables the create button each frame. CreateAlliance trims the inputs,
 * copies them with the selected flag and palette ids into AllianceData, and calls the facade.
 * Success and failure both pass through AllianceCreateFinished. IsLoadingAllianceFlagsOrPalettes
 * stays true until both asset sets are published.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Assets.source.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.UI.Alliance.Data;
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Business.UI.Alliance.Messages;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public class AllianceCreateViewModel : ViewModel
	{
		public PropertyBinding<string> AllianceName;
		public PropertyBinding<string> AllianceMessage;
		public PropertyBinding<int> AllianceMinLevel;
		public PropertyBinding<string> AllianceMinTrophyCount;
		public PropertyBinding<bool> CreateButtonEnabled;
		public PropertyBinding<int> RecipeIngredientQuantity;
		public PropertyBinding<bool> IsIngredientGem;

		public PropertyBinding<List<AllianceFlagSource>> FlagSources;
		public PropertyBinding<List<AllianceFlagPaletteSO>> FlagPalettes;

		public PropertyBinding<bool> IsLoadingAllianceFlagsOrPalettes;

		/// <summary>
		/// These two flags drive IsLoadingAllianceFlagsOrPalettes through the setters below;
		/// writing a field directly skips that refresh.
		/// </summary>
		bool _alliancesFlagSourcesLoaded;
		bool _alliancesFlagPalettesLoaded;

		string _localizedLocaleKeyNone;

		/// <summary>
		/// Localized once in OnShow; the result fills AllianceMinTrophyCount whenever no minimum is
		/// set.
		/// </summary>
		[SerializeField]
		string _localeKeyNone = "alliance_setting_none";

		AllianceFacade _allianceFacade;
		GameItemFacade _gameItemFacade;
		AssetFacade _assetFacade;
		bool _isProcessingCreateAlliance;
		RecipeIngredient _giRecipeIngredient;
		string _flagSourceAssetId;
		string _paletteAssetId;

		/// <summary>
		/// Minimum length of the trimmed name, checked in Update.
		/// </summary>
		const int _minAllianceCharacters = 3;

		bool AlliancesFlagSourcesLoaded
		{
			set
			{
				_alliancesFlagSourcesLoaded = value;
				OnLoadingFlagsChanged();
			}
		}

		bool AlliancesFlagPalettesLoaded
		{
			set
			{
				_alliancesFlagPalettesLoaded = value;
				OnLoadingFlagsChanged();
			}
		}

		void OnLoadingFlagsChanged()
		{
			// Loaded sources with unloaded palettes gives true; only both loaded gives false.
			IsLoadingAllianceFlagsOrPalettes.Value = !_alliancesFlagSourcesLoaded || !_alliancesFlagPalettesLoaded;
		}

		public override void OnShow()
		{
			// _allianceFacade marks first show; the facades and the localized none text are
			// resolved only then.
			if (_allianceFacade == null)
			{
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
				_gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
				_assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

				LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
				_localizedLocaleKeyNone = localizationService.GetLocalizedString(_localeKeyNone);
			}

			base.OnShow();

			// CleanAllianceCreationValues swaps in a new AllianceData, so the later
			// LoadAllianceDataFromFacade reads its defaults. AllianceCreateFinished clears any
			// pending-create flag and the ModalDim layer.
			CleanAllianceCreationValues();
			AllianceCreateFinished();

			// Only the first recipe ingredient is shown, so the recipe needs at least one.
			_giRecipeIngredient = _allianceFacade.AllianceRecipe.Ingredients[0];
			RecipeIngredientQuantity.Value = _giRecipeIngredient.Amount;

			GICurrency gICurrency = _gameItemFacade.GetGameItemById(_giRecipeIngredient.ItemId, GameItemType.Unknown) as GICurrency;
			// If the item is not a GICurrency, IsIngredientGem keeps its previous value.
			if (gICurrency != null)
			{
				IsIngredientGem.Value = gICurrency.Behaviour == CurrencyBehaviour.HardCurrency;
			}

			LoadAllianceDataFromFacade();
			LoadFlagSourcesAndPalettesAsync();

			MessageRouter.AddListener<AllianceErrorNotificationMessage>(OnAllianceError);
			MessageRouter.AddListener<AllianceFlagSourceSelectedMessage>(OnFlagSelectedMessage);
			MessageRouter.AddListener<AllianceFlagPaletteSelectedMessage>(OnAllianceFlagPaletteSelected);
			MessageRouter.AddListener<AllianceSettingsChanged>(OnAllianceSettingsChanged);
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<AllianceErrorNotificationMessage>(OnAllianceError);
			MessageRouter.RemoveListener<AllianceFlagSourceSelectedMessage>(OnFlagSelectedMessage);
			MessageRouter.RemoveListener<AllianceFlagPaletteSelectedMessage>(OnAllianceFlagPaletteSelected);
			MessageRouter.RemoveListener<AllianceSettingsChanged>(OnAllianceSettingsChanged);

			_alliancesFlagSourcesLoaded = false;
			AlliancesFlagPalettesLoaded = false;

			base.OnHide();
		}

		void OnAllianceError(AllianceErrorNotificationMessage obj)
		{
			AllianceCreateFinished();
		}

		/// <summary>
		/// Re-reads the facade data after the settings screen changes it.
		/// </summary>
		void OnAllianceSettingsChanged(AllianceSettingsChanged obj)
		{
			LoadAllianceDataFromFacade();
		}

		void Update()
		{
			if (_allianceFacade != null)
			{
				// For example, "  ab " trims to 2 characters and stays disabled, while "abc"
				// enables the button unless a create request is pending.
				CreateButtonEnabled.Value = !string.IsNullOrEmpty(AllianceName.Value) && !_isProcessingCreateAlliance && AllianceName.Value.Trim().Length >= _minAllianceCharacters;
			}
		}

		public void GoToSettings()
		{
			int.TryParse(AllianceMinTrophyCount.Value, out int minTrophyValue);
			UIManager.Instance.ChangeState("ALLIANCE_SETTINGS");
		}

		public void CreateAlliance()
		{
			// Set first so Update disables the button until AllianceCreateFinished runs.
			_isProcessingCreateAlliance = true;
			// Text that does not parse, such as the localized none string, leaves 0, and
			// LoadAllianceDataFromFacade later shows 0 as none again.
			int.TryParse(AllianceMinTrophyCount.Value, out int minTrophyValue);

			AllianceName.Value = Pepe.Common.MVVM.Bindings.InputFieldBinding.SafeTrim(AllianceName.Value);
			_allianceFacade.AllianceData.Name = AllianceName.Value;

			AllianceMessage.Value = Pepe.Common.MVVM.Bindings.InputFieldBinding.SafeTrim(AllianceMessage.Value);
			// The null fallback keeps Description a string.
			_allianceFacade.AllianceData.Description = AllianceMessage.Value ?? string.Empty;

			_allianceFacade.AllianceData.MinLevel = AllianceMinLevel.Value;
			_allianceFacade.AllianceData.MinTrophyCount = minTrophyValue;
			_allianceFacade.AllianceData.FlagSourceId = _flagSourceAssetId;
			_allianceFacade.AllianceData.FlagPaletteId = _paletteAssetId;

			// AllianceCreateFinished is also the failure callback, so either outcome clears the
			// pending flag and the dim layer.
			_allianceFacade.CreateAlliance(OnCreateAllianceSuccess, AllianceCreateFinished);
		}

		void OnCreateAllianceSuccess()
		{
			AllianceCreateFinished();
			UIManager.Instance.ChangeState("ALLIANCE_CREATED");
		}

		void AllianceCreateFinished()
		{
			_isProcessingCreateAlliance = false;
			UIManager.Instance.DisableLayer(UILayers.ModalDim);
		}

		void CleanAllianceCreationValues()
		{
			AllianceName.Value = string.Empty;
			AllianceMessage.Value = string.Empty;
			AllianceMinLevel.Value = 1;
			AllianceMinTrophyCount.Value = _localizedLocaleKeyNone;
			_flagSourceAssetId = string.Empty;
			_paletteAssetId = string.Empty;

			// A fresh AllianceData drops values left over from an earlier visit.
			_allianceFacade.AllianceData = new AllianceData();
		}

		void LoadAllianceDataFromFacade()
		{
			// Name and message are filled only when empty, so typed text survives a trip to
			// settings; level and trophy count are always overwritten.
			if (string.IsNullOrEmpty(AllianceName.Value))
			{
				AllianceName.Value = _allianceFacade.AllianceData.Name;
			}

			if (string.IsNullOrEmpty(AllianceMessage.Value))
			{
				AllianceMessage.Value = _allianceFacade.AllianceData.Description;
			}

			AllianceMinLevel.Value = _allianceFacade.AllianceData.MinLevel;
			// A MinTrophyCount of 0 shows the none text, while 250 shows "250".
			AllianceMinTrophyCount.Value = _allianceFacade.AllianceData.MinTrophyCount == default(int) ? _localizedLocaleKeyNone : _allianceFacade.AllianceData.MinTrophyCount.ToString();
		}

		void LoadFlagSourcesAndPalettesAsync()
		{
			// A set counts as unloaded when its list is null or any entry is missing its asset, so
			// reopening reloads only then.
			CheckForAnyUnloadedFlagOrPalette();

			if (!_alliancesFlagSourcesLoaded)
			{
				// Palette loading starts only from the completed flag-source callback below.
				GIAlliance giAlliance = _gameItemFacade.GetFirstOrDefaultItemByType<GIAlliance>(GameItemType.Alliance);
				if (giAlliance == null)
				{
					Debug.LogErrorFormat("{0}: giAlliance cannot be null", GetType().Name);
					return;
				}

				var flags = new List<AllianceFlagSource>();

				for (int i = 0; i < giAlliance.FlagSources.Count; ++i)
				{
					string assetId = giAlliance.FlagSources[i];

					System.Action<Texture2D, string> flagSourceCallback = delegate (Texture2D flagSourceTexture2D, string sourceAssetId)
					{
						// Each callback captures its own assetId and ignores results reported for
						// any other id.
						if (sourceAssetId != assetId)
						{
							return;
						}

						// A missing texture is logged and not added, so the count never reaches
						// the total and nothing is published.
						if (!flagSourceTexture2D)
						{
							Debug.LogErrorFormat("{0}: there is no Texture2D asset associated with the assetId = {1}", GetType().Name, assetId);
							return;
						}

						flags.Add(new AllianceFlagSource { FlagSourceAssetId = assetId, FlagSourceTexture2D = flagSourceTexture2D });

						// Results are published only when every source has arrived; with 4
						// sources, the first three callbacks return here.
						if (flags.Count < giAlliance.FlagSources.Count)
						{
							return;
						}

						// Sorting by texture name and then by asset id makes the order and the
						// default independent of arrival order; the first entry becomes the
						// default.
						List<AllianceFlagSource> flagSources = flags.OrderBy(p => p.FlagSourceTexture2D.name).ThenBy(p => p.FlagSourceAssetId).ToList();
						flagSources[0].IsDefaultFlag = true; // Set the default flag
						FlagSources.Value = flagSources;
						AlliancesFlagSourcesLoaded = true;

						LoadPalettesAsync(giAlliance);
					};

					_assetFacade.GetAssetByIdAsync(assetId, flagSourceCallback, "UI/Textures/Alliance/Flag_Source");
				}
			}
		}

		void LoadPalettesAsync(GIAlliance giAlliance)
		{
			if (!_alliancesFlagPalettesLoaded)
			{
				var palettes = new List<AllianceFlagPaletteSO>();

				for (int i = 0; i < giAlliance.FlagPalettes.Count; ++i)
				{
					string assetId = giAlliance.FlagPalettes[i];

					System.Action<AllianceFlagPaletteSO, string> flagPaletteCallback = delegate (AllianceFlagPaletteSO flagPalette, string paletteAssetId)
					{
						if (paletteAssetId != assetId)
						{
							return;
						}

						if (!flagPalette)
						{
							Debug.LogErrorFormat("{0}: there is no AllianceFlagPaletteSO asset associated with the assetId = {1}", GetType().Name, assetId);
							return;
						}

						// The id is stamped on the palette so the selection message can carry it
						// back to _paletteAssetId.
						flagPalette.PaletteAssetId = assetId;
						palettes.Add(flagPalette);

						if (palettes.Count < giAlliance.FlagPalettes.Count)
						{
							return;
						}

						// Same rule as for sources: sorted by name and then by id, with the first
						// entry as the default.
						List<AllianceFlagPaletteSO> alliancePalettes = palettes.OrderBy(p => p.name).ThenBy(p => p.PaletteAssetId).ToList();
						alliancePalettes[0].IsDefaultPalette = true; // Set the default palette
						FlagPalettes.Value = alliancePalettes;
						AlliancesFlagPalettesLoaded = true;
					};

					_assetFacade.GetAssetByIdAsync(assetId, flagPaletteCallback, "UI/Textures/Alliance/Flag_Palettes");
				}
			}
		}

		void CheckForAnyUnloadedFlagOrPalette()
		{
			if (FlagSources.Value == null)
			{
				AlliancesFlagSourcesLoaded = false;
			}
			else
			{
				for (int i = 0; i < FlagSources.Value.Count; ++i)
				{
          if (!FlagSources.Value[i].FlagSourceTexture2D)
					{
						AlliancesFlagSourcesLoaded = false;
						break;
					}
				}
			}

			if (FlagPalettes.Value == null)
			{
				AlliancesFlagPalettesLoaded = false;
			}
			else
			{
				for (int i = 0; i < FlagPalettes.Value.Count; ++i)
				{
					if (!FlagPalettes.Value[i])
					{
						AlliancesFlagPalettesLoaded = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// The selection messages set the ids that CreateAlliance sends; they stay empty until a
		/// selection arrives.
		/// </summary>
		void OnFlagSelectedMessage(AllianceFlagSourceSelectedMessage obj)
		{
			_flagSourceAssetId = obj.FlagSourceAssetId;
		}

		void OnAllianceFlagPaletteSelected(AllianceFlagPaletteSelectedMessage obj)
		{
			_paletteAssetId = obj.Palette.PaletteAssetId;
		}
	}
}
