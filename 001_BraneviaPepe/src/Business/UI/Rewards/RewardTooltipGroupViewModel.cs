/*
 * Shows one reward tooltip at a time in response to messages that arrive while the screen is
 * visible. OnShow subscribes ShowTooltip to ShowRewardTooltipMessage and HideActiveTooltip to
 * background clicks, and OnHide removes both and closes what is open. ShowTooltip builds the
 * title, owned amount, tags and description from the game item through the localization, inventory
 * and character services. It passes them to a RewardTooltipViewModel taken from a pool or cloned
 * from a prototype. A tooltip being hidden calls RecycleTooltip back when its hide completes,
 * which returns it to the pool; _activeTooltip and _activeTooltipId track the tooltip that is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Branevia.Messaging;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Rewards
{
    public class RewardTooltipGroupViewModel : ViewModel
    {
        /// <summary>
        /// Template for new tooltips; ShowTooltip clones it when the pool is empty, and OnShow
        /// keeps the template itself inactive.
        /// </summary>
        [SerializeField]
        private RewardTooltipViewModel _tooltipPrototype;

        /// <summary>
        /// Parent that each cloned tooltip is attached to.
        /// </summary>
        [SerializeField]
        private RectTransform _tooltipParent;

       
        /// <summary>
        /// Localization keys for the character progress messages; the resolved formats below are
        /// filled in OnUiInitialized and read only by GetCharacterSubtitle.
        /// </summary>
        private const string _locKeyFormatCollectXMoreToUnlock = "progress_info_pieces_to_activate";
        private const string _locKeyReadyToUnlockMsg = "progress_info_ready_to_activate";
        private const string _locKeyFormatCollectXMoreRankupToX = "progress_info_pieces_to_rank_up";
        private const string _locKeyFormatReadyToRankUpToX = "progress_info_ready_to_rank_up";
        private string _formatCollectXMoreToUnlock;
        private string _formatCollectXMoreRankupToX;
        private string _formatReadyToRankUpToX;
        private string _readyToUnlockMsg;

        /// <summary>
        /// Hidden tooltips waiting for reuse; RecycleTooltip pushes to it and ShowTooltip pops from
        /// it.
        /// </summary>
        private readonly Stack<RewardTooltipViewModel> _tooltipPool;

        private AssetFacade _assetFacade;

        private CharacterFacade _characterFacade;

        private InventoryFacade _inventoryFacade;

        private LocalizationService _localizationService;

        /// <summary>
        /// Id of the game item whose tooltip is open, or null; lets a second click on the same item
        /// close its tooltip instead of reopening it.
        /// </summary>
        private string _activeTooltipId;

        private RewardTooltipViewModel _activeTooltip;

        public RewardTooltipGroupViewModel()
        {
            // Starting capacity of 4; the stack grows if more tooltips are recycled than that.
            _tooltipPool = new Stack<RewardTooltipViewModel>(4);
        }

        public override void OnUiInitialized()
        {
            base.OnUiInitialized();

            
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            // The formats are localized once here, so GetCharacterSubtitle gives correct text only
            // after UI initialization.
            _formatCollectXMoreToUnlock = _localizationService.Localize(_locKeyFormatCollectXMoreToUnlock);
            _formatCollectXMoreRankupToX = _localizationService.Localize(_locKeyFormatCollectXMoreRankupToX);
            _formatReadyToRankUpToX = _localizationService.Localize(_locKeyFormatReadyToRankUpToX);
            _readyToUnlockMsg = _localizationService.Localize(_locKeyReadyToUnlockMsg);
        }

        public override void OnShow()
        {
            base.OnShow();

            // Hides the template if it is active in the scene, so it does not show as a stray
            // tooltip.
            if (_tooltipPrototype != null &&
                _tooltipPrototype.gameObject.activeSelf)
            {
                _tooltipPrototype.gameObject.SetActive(false);
            }
            // Listeners exist only while the screen is shown; OnHide removes these same two
            // delegates.
            MessageRouter.AddListener<ShowRewardTooltipMessage>(ShowTooltip);
            MessageRouter.AddListener<RewardScreenBackgroundClickMessage>(HideActiveTooltip);
        }

        public override void OnHide()
        {
            base.OnHide();

            MessageRouter.RemoveListener<ShowRewardTooltipMessage>(ShowTooltip);
            MessageRouter.RemoveListener<RewardScreenBackgroundClickMessage>(HideActiveTooltip);
            // Closing the screen also closes any open tooltip, so it is returned to the pool.
            HideActiveTooltip();
        }

        public void ShowTooltip(ShowRewardTooltipMessage showRewardTooltipMessage)
        {
            // Resolves the services on the first message, and again whenever any of them is still
            // null; later calls return early.
            InitializeReferences();
            
            // Saves the id before HideActiveTooltip clears it, so the toggle check below can still
            // compare against it.
            string oldTooltipId = _activeTooltipId;

            HideActiveTooltip();

            if (string.Equals(oldTooltipId, showRewardTooltipMessage.GameItem.Id))
            {
                // if the clicked item is the one we already have the tooltip opened (we closed the menu) return, to avoid re-opening
                return;
            }
            
            // Reuses a pooled tooltip when there is one, otherwise clones the prototype under
            // _tooltipParent with worldPositionStays true.
            RewardTooltipViewModel tooltip = _tooltipPool.Count > 0
                ? _tooltipPool.Pop()
                : Instantiate(_tooltipPrototype, _tooltipParent, true);
            _activeTooltip = tooltip;
            _activeTooltipId = showRewardTooltipMessage.GameItem.Id;

            GIBaseItem data = showRewardTooltipMessage.GameItem;

            // Account experience is not counted as an inventory item, so its owned count is the
            // player's total XP; any other item reads its inventory quantity by id.
            int collectedItems = string.Equals(_inventoryFacade.PlayerExperience.AccountExpId, data.Id)
                ? _inventoryFacade.PlayerExperience.TotalXp
                : _inventoryFacade.GetItemQuantity(data.Id);


            // Region names are lowercased before the key is built, so a region named Forest looks
            // up forest_name; other types use ItemName unchanged.
            string name = data.Type == GameItemType.Region ? data.ItemName.ToLower() : data.ItemName;

            string titleKey = string.Format("{0}_name", name);
            string title = _localizationService.Localize(titleKey);
            
            string descriptionKey = string.Empty;
           
            // Only items that implement ILocalizableItem supply a description key; for any other
            // item the key stays empty.
            ILocalizableItem localizableItem = data as ILocalizableItem;
            if (localizableItem != null)
            {
                descriptionKey = localizableItem.GetLocalizationKey("DESCRIPTION");

            }
            string description = _localizationService.Localize(descriptionKey);
            
            string remainingInfo = string.Empty;
            string amountInfo = string.Empty;
            string topDescription = string.Empty;

            // Stackable types show the owned count: a count of 1500 becomes the localized you-own
            // text, a space, then 1500, since the D format prints the plain integer.
            if (data.Type == GameItemType.Currency ||
                data.Type == GameItemType.Token ||
                data.Type == GameItemType.AccountExperience ||
                data.Type == GameItemType.Potion ||
                data.Type == GameItemType.Material)
            {
                amountInfo = _localizationService.Localize("info_reward_you_own_text") + " " + collectedItems.ToString("D");
            }
            else
            {
                // Characters and character pieces both resolve to a CharacterDataInfo; any other
                // type leaves it null and keeps the generic description with no tags.
                CharacterDataInfo character = null;
                
                if (data.Type == GameItemType.Character)
                {
                    var characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
                    var characterInGameItem = data as GICharacter;
                        
                    // A Character-typed item that is not a GICharacter is looked up by an empty
                    // name.
                    var characterName = characterInGameItem != null ? characterInGameItem.Name : string.Empty;
                    character = characterFacade.GetCharacterByName(characterName);
                }
                else if (data.Type == GameItemType.CharacterPiece)
                {
                    character = _characterFacade.GetCharacterByCharPieceId(data.Id);
                }

                if (character != null)
                {
                    // Tag data is keyed by the character's own game item id rather than the piece
                    // id, so a piece shows the tags of its character.
                    IPrankCharacterDataProvider characterDataProvider = PrankDataProviderFactory.GetFactory()
                        .GetCharacterDataProvider(character.GameItem.Id);

                    topDescription = GetCharacterTags(characterDataProvider, _localizationService, character);
                    // Replaces the generic description with the character's short description, for
                    // example key X_short_description for a character named X.
                    description = _localizationService.Localize(string.Format("{0}_short_description", character.GameItem.Name));
                }
            }

            ETooltipPositionHint tooltipPositionHint = showRewardTooltipMessage.PreferredTooltipPosition;
            // The tooltip applies the position hint itself; with Auto it chooses above or below
            // from where the reward sits on screen.
            tooltip.SetupTooltip(showRewardTooltipMessage.RewardRect, title, remainingInfo, amountInfo, topDescription, description, tooltipPositionHint);
            tooltip.Show();
        }

        /// <summary>
        /// Builds a progress line from the pieces still needed (needed minus owned) and the next
        /// quality (current plus one). For example, an unlocked character at quality 2 with 30 of
        /// 50 pieces gets the rank-up format with 20 and 3, and the same character with 50 or more
        /// pieces gets the ready-to-rank-up format with 3. A character at max quality gets an empty
        /// string. A locked character gets the ready-to-unlock text if CanUnlock is set, otherwise
        /// the collect-to-unlock format with the pieces still needed.
        /// </summary>
        private string GetCharacterSubtitle(CharacterDataInfo characterData)
        {
            CharacterQualityModel qualityModel = new CharacterQualityModel(characterData);
            var piecesToUnlock = qualityModel.CharacterPiecesNeeded - qualityModel.CharacterPiecesOwned;
            var nextQuality = characterData.Quality + 1;
            if (characterData.Unlocked)
            {
                if (qualityModel.IsAtMaxQuality)
                {
                    return string.Empty;
                }
                if (piecesToUnlock <= 0)
                {
                    return string.Format(_formatReadyToRankUpToX, nextQuality);
                }
                return string.Format(_formatCollectXMoreRankupToX, piecesToUnlock, nextQuality);
            }
            if (characterData.CanUnlock)
            {
                return _readyToUnlockMsg;
            }
            return string.Format(_formatCollectXMoreToUnlock, piecesToUnlock);
        }

        /// <summary>
        /// Joins the localized stat tags with ", ", adding the separator after every tag except the
        /// last; an empty tag list yields an empty string. Archetype tags are prefixed with the
        /// lowercased rarity name, so rarity Rare and tag tag_archetype_x look up
        /// rare_tag_archetype_x.
        /// </summary>
        private static string GetCharacterTags(IPrankCharacterDataProvider characterDataProvider, LocalizationService localizationService, CharacterDataInfo characterData)
        {
            var tags = new StringBuilder();
            var tagsLength = characterDataProvider.StatsTags.Count;

            var j = 0;
            foreach (var tag in characterDataProvider.StatsTags)
            {
                var localizationTag = tag;
                if (tag.StartsWith("tag_archetype"))
                {
                    localizationTag = characterData.GameItem.Rarity.ToString().ToLowerInvariant() + "_" + tag;
                }
                tags.Append(localizationService.Localize(localizationTag));
                if (++j < tagsLength)
                {
                    tags.Append(", ");
                }
            }

            return tags.ToString();
        }

        /// <summary>
        /// Overload with the listener signature, so background clicks reuse the parameterless hide.
        /// </summary>
        public void HideActiveTooltip(RewardScreenBackgroundClickMessage a)
        {
            HideActiveTooltip();
        }
        
        /// <summary>
        /// The hide completes later: the tooltip calls RecycleTooltip when its out_up or out_down
        /// state exits or when it is disabled. The fields are cleared at once, so a new tooltip can
        /// open right away.
        /// </summary>
        public void HideActiveTooltip()
        {
            if (_activeTooltip != null)
            {
                _activeTooltip.Hide(RecycleTooltip);
                _activeTooltip = null;
                _activeTooltipId = null;
            }
        }

        private void InitializeReferences()
        {
            // Returns early only when all four services are set; if any is null, all four are
            // resolved again.
            if (_assetFacade != null &&
                _characterFacade != null &&
                _inventoryFacade != null &&
                _localizationService != null)
            {
                return;
            }

            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
        }

        private void RecycleTooltip(RewardTooltipViewModel tooltip)
        {
            // Deactivates the tooltip before pooling it, so a pooled tooltip stays hidden until
            // ShowTooltip sets it up and shows it again.
            if (tooltip != null)
            {
                if (tooltip.gameObject.activeSelf)
                {
                    tooltip.gameObject.SetActive(false);
                }

                _tooltipPool.Push(tooltip);
            }
        }

        
    }

}
