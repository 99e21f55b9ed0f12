/*
 * Fills the bindings of a popup that shows where the item named by the resource search service's
 * ItemId can be obtained. On each show it resolves its services once, looks up the item and
 * branches. A character piece fills the character card: icon, tags, region, piece progress and a
 * localized collect-more text. Any other item fills the material card. It then loads the source
 * list and subscribes to the service's lookup-finished event, which reloads that list. OnHide
 * removes the handler and clears the list, so every OnShow that subscribes needs a matching
 * OnHide.
 */
namespace Branevia.Pepe.Business.UI.ResourcesPopup
{
    using System.Collections.Generic;
    using System.Text;
    using Branevia.Pepe.Common.Localization;
    using Branevia.Pepe.Common.MVVM;
    using Branevia.Pepe.Common.Util;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using Branevia.Pepe.Battle.Skills;
    using Branevia.Pepe.Business.UI.CharacterStats.Model;
    using Frictionless;
    using Branevia.Pepe.Battle.DataImport;
    using Branevia.Pepe.Battle;
    using Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
    using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
    using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
    using Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard;
    using UnityEngine;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

    /// <summary>
    /// This Viewmodel loads data from the Source List.
    /// </summary>
    public class FindResourcesPopupViewModel : ViewModel
    {
        [SerializeField]
        private const string _locKeyFormatCollectXMoreToUnlock = "progress_info_pieces_to_activate";

        [SerializeField]
        private const string _locKeyFormatCollectXMoreRankupToX = "progress_info_pieces_to_rank_up";

        /// <summary>
        /// The localized text from this key is a format string whose {0} receives the item's
        /// localized name.
        /// </summary>
        [SerializeField]
        [Header("Localization Keys")]
        private string _availableOnKey = "findresources_available_on";

        /// <summary>
        /// Localized once on first show from the two constants above, then used as format strings
        /// for the collect-more text of the character card.
        /// </summary>
        private string _formatCollectXMoreToUnlock;
        private string _formatCollectXMoreRankupToX;

        private ResourceSearchFacade _resourceSearch;
        private GameItemFacade _gameItems;
        private LocalizationService _locale;
        private InventoryFacade _inventoryFacade;
        private CharacterFacade _characterFacade;
        /// <summary>
        /// Reused for every character tag line instead of allocating a new builder per show.
        /// </summary>
        private StringBuilder _tags = new StringBuilder();

        /// <summary>
        /// Guards the one-time service resolution and format localization in OnShow.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Gets a binding with the localized description,
        /// clarifying that the desired item is available in one of the listed sources.
        /// </summary>
        /// <value>The Name based description.</value>
        public PropertyBinding<string> NameBasedDescription;

        /// <summary>
        /// Replaced from the resource search service on show and whenever its lookup finishes, and
        /// set to null on hide.
        /// </summary>
        public PropertyBinding<IEnumerable<ItemSource>> SourcesList;

        /// <summary>
        /// Set to EItemType.Character for character pieces and to EItemType.GenericItem for every
        /// other item.
        /// </summary>
        public PropertyBinding<short> ShowItemIcon;
        public PropertyBinding<GICharacter> CharacterGameItem;
        public PropertyBinding<GIModel> GameItem; //used for show GI not character
        /// <summary>
        /// Set to true each time the source list is replaced.
        /// </summary>
        public PropertyBinding<bool> ResetScrollRect;

        public PropertyBinding<string> ItemName;
        public PropertyBinding<string> ItemDescription;
        public PropertyBinding<bool> IsCharacter;
        public PropertyBinding<int> ItemCount;
        public PropertyBinding<int> ItemMax;
        public PropertyBinding<bool> IsCharacterUnlocked;
        public PropertyBinding<bool> IsMaterialItem;
        public PropertyBinding<string> CharacterName;
        public PropertyBinding<string> CharacterTags;
        public PropertyBinding<GIRegion> CharacterRegion;
        public PropertyBinding<string> CharacterProgressBarText;
        public PropertyBinding<float> CharacterProgressBarValue;
        public PropertyBinding<List<CharacterDataInfo>> RelatedCharacers;
        public PropertyBinding<bool> ShowProgressBar;
        public PropertyBinding<string> CharacterAmountText;

        private List<string> _allSkillIds;
        private List<ISkill> _skills;
        private IPrankSkillDataProvider _skillDataProvider;
        private List<CharacterDataInfo> _tempCharacterList;
        private List<CharacterDataInfo> _relatedCharacterList;
        public PropertyBinding<Indexed2DValue> TazoIndex;

        private static class EItemType
        {
            public const short GenericItem = 0;
            public const short Character = 1;
        }

        public FindResourcesPopupViewModel()
        { }

        public override void OnShow()
        {
            // Services and the two format strings are resolved only on the first show, and later
            // shows reuse them.
            if (!_initialized)
            {
                _resourceSearch = ServiceFactory.Instance.Resolve<ResourceSearchFacade>();
                _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
                _gameItems = ServiceFactory.Instance.Resolve<GameItemFacade>();
                _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
                _relatedCharacterList = new List<CharacterDataInfo>();

                _formatCollectXMoreToUnlock = _locale.Localize(_locKeyFormatCollectXMoreToUnlock);
                _formatCollectXMoreRankupToX = _locale.Localize(_locKeyFormatCollectXMoreRankupToX);
                _initialized = true;
            }

            base.OnShow();

            // With no item id the method returns before touching any item binding or subscribing
            // to the event, so the bindings keep whatever an earlier show set.
            if (string.IsNullOrEmpty(_resourceSearch.ItemId))
            {
                return;
            }

            GIBaseItem gameItem = _gameItems.GetGameItemById(_resourceSearch.ItemId, GameItemType.Unknown);

            // A character piece is shown through the character it belongs to: its CharacterId is
            // looked up again, and the 'as' cast leaves CharacterGameItem null if the result is
            // not a GICharacter.
            if (gameItem.Type == GameItemType.CharacterPiece)
            {
                string characterId = ((GICharacterPiece)gameItem).CharacterId;
                ShowItemIcon.Value = EItemType.Character;
                CharacterGameItem.Value = _gameItems.GetGameItemById(characterId, GameItemType.Unknown) as GICharacter;
                TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndexByCharacterId(characterId, 1); //1 = quality
            }
            else
            {
                GameItem.Value = gameItem;
                ShowItemIcon.Value = EItemType.GenericItem;
                CharacterGameItem.Value = null;
            }
            // Example: for an item named "gold", the key "gold_name" is localized and substituted
            // as {0} into the localized available-on text.
            NameBasedDescription.Value = string.Format(_locale.Localize(_availableOnKey), _locale.Localize(gameItem.Name + "_name"));

            if(gameItem.Type == GameItemType.CharacterPiece) //is character
            {
                IsMaterialItem.Value = false;
                ShowCharacterDetailCard(gameItem);
            }
            else
            {
                IsMaterialItem.Value = true;
                ShowMaterialDetailCard(gameItem);
            }

            UpdateSourcesList();
            // Added on every show that gets this far. If OnShow ran twice without an OnHide in
            // between, the handler would be attached twice and would reload the list twice per
            // event.
            _resourceSearch.OnFindResourceLookupTargetsFinished += HandleFindResourcesLookupTargetsFinished;
        }

        /// <summary>
        /// Appends the localized stats tags, separated by commas, to the builder without clearing
        /// it. A tag starting with "tag_archetype" gets the lowercased rarity name prefixed before
        /// localizing, so rarity Epic and tag "tag_archetype_tank" give the key
        /// "epic_tag_archetype_tank". Because index is pre-incremented, ", " goes only between
        /// entries: tags a and b give "A, B", a single tag gets no separator, and an empty tag list
        /// appends nothing.
        /// </summary>
        private void LoadCharacterTags(StringBuilder resultStringBuilder, IPrankCharacterDataProvider characterDataProvider, LocalizationService localizationService, CharacterDataInfo characterDatainfo)
        {
            int tagCount = characterDataProvider.StatsTags.Count;
            int index = 0;

            foreach (string tag in characterDataProvider.StatsTags)
            {
                string localizedTagName = tag;
                if(tag.StartsWith("tag_archetype"))
                {
                    localizedTagName = characterDatainfo.GameItem.Rarity.ToString().ToLowerInvariant() + "_" + tag;
                }

                resultStringBuilder.Append(localizationService.Localize(localizedTagName));
                if ((++index) < tagCount)
                {
                    resultStringBuilder.Append(", ");
                }
            }
        }

        //Show a detail card for materials
        private void ShowMaterialDetailCard(GIModel item)
        {
            //get Name
            ItemName.Value = string.Format("{0}_name", item.Name);

            // Materials have no maximum, so ItemMax is zeroed. ItemName and ItemDescription
            // receive localization keys, "<name>_name" and the item's DESCRIPTION key, rather than
            // the localized text the character card uses.
            ItemMax.Value = 0;

            // Items that do not implement ILocalizableItem get an empty description.
            ILocalizableItem localizableItem = item as ILocalizableItem;
            if (localizableItem == null)
                ItemDescription.Value = string.Empty;
            else
            {
                string desKey = localizableItem.GetLocalizationKey("DESCRIPTION");
                ItemDescription.Value = desKey;
            }

            //get Quantity in stock
            ItemCount.Value = _inventoryFacade.GetItemQuantity(item.Id);
        }

        //Show a detalied card for characters (or character pieces)
        private void ShowCharacterDetailCard(GIModel item)
        {
            // The character record is found from the piece id, and the remaining character
            // bindings are all filled from it.
            CharacterDataInfo character = _characterFacade.GetCharacterByCharPieceId(item.Id);

            //get character count
            //get character max count (max evo) (pieces get)
            ItemCount.Value = character.Pieces;
            ItemMax.Value = character.MaxEvolution;
            CharacterRegion.Value = character.RegionData;

            //get class id; from class id, get skill ids
            IPrankCharacterDataProvider _characterDataProvider = Business.Gameplay.NewPrank.DataImport.PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(character.GameItem.Id);

            //get character name
            CharacterName.Value = _locale.Localize(string.Format("{0}_name", character.GameItem.Name));

            // The same list instance is cleared and refilled with only this character, so
            // RelatedCharacers holds exactly one entry and receives the same reference on every
            // show.
            _relatedCharacterList.Clear();
            _relatedCharacterList.Add(character);
            RelatedCharacers.Value = _relatedCharacterList;

            // Setting Length to 0 empties the reused builder, because LoadCharacterTags only
            // appends.
            _tags.Length = 0;
            LoadCharacterTags(_tags, _characterDataProvider, _locale, character);
            CharacterTags.Value = _tags.ToString();

            string characterDescriptionKey = string.Format("{0}_short_description", character.GameItem.Name);
            ItemDescription.Value = _locale.Localize(characterDescriptionKey);

            const float epsilon = .1f;

            CharacterQualityModel characterQualityModel = new CharacterQualityModel(character);
            CharacterProgressBarText.Value = characterQualityModel.CharacterPiecesLabel;
            CharacterProgressBarValue.Value = characterQualityModel.CharacterPiecesProportion;
            // The progress bar shows only when the pieces proportion exceeds 0.1: a value of 0.05
            // hides it and 0.5 shows it.
            ShowProgressBar.Value = CharacterProgressBarValue.Value > epsilon;
            string amountText;
            // Example: 50 pieces needed and 20 owned give 30 missing. An unlocked character at
            // quality 2 gets the rank-up text with 30 and target quality 3, while a locked one
            // gets the activate text with 30 only.
            int missingPieceCount = characterQualityModel.CharacterPiecesNeeded - characterQualityModel.CharacterPiecesOwned;
            if (character.Unlocked)
            {
                int targetQuality = character.Quality + 1;
                amountText = string.Format(_formatCollectXMoreRankupToX, missingPieceCount, targetQuality);
            }
            else
            {
                // Get more Pieces to activate
                amountText = string.Format(_formatCollectXMoreToUnlock, missingPieceCount);
            }
            CharacterAmountText.Value = amountText;
        }

        /// <summary>
        /// Runs when the search service reports that its lookup finished, so sources found after
        /// the popup opened replace the list on screen.
        /// </summary>
        private void HandleFindResourcesLookupTargetsFinished(object sender, System.EventArgs e)
        {
            UpdateSourcesList();
        }

        private void UpdateSourcesList()
        {
            SourcesList.Value = _resourceSearch.GetSources();
            ResetScrollRect.Value = true;
        }

        public override void OnHide()
        {
            // The null check covers OnHide running before any OnShow has resolved the service.
            if (_resourceSearch != null)
            {
                _resourceSearch.OnFindResourceLookupTargetsFinished -= HandleFindResourcesLookupTargetsFinished;
            }
            // Cleared so the binding holds no sources while the popup is hidden.
            SourcesList.Value = null;

            base.OnHide();
        }
    }
}
