/*
 * Fills a popup's bindings to describe one game item, choosing one of four layouts by item type:
 * character piece, player title, leaderboard point, or anything else treated as a material.
 * SetData stores the item, taken either from an InfoRewardPopupData with a close callback or from
 * a bare GIModel. OnUiInitialized resolves the facades, allocates the reusable lists and caches
 * the localized format strings, and the ShowAs methods rely on all of these, so it has to have run
 * before OnShow. The character-piece layout also starts a coroutine that sets the archetype skill
 * a frame later; OnHide stops it. ClosePopup runs the stored callback once, or else disables UI
 * layer 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class InfoRewardsPopupViewModel : ViewModel
    {
	    public PropertyBinding<string> ItemName;
		public PropertyBinding<string> ItemDescription;
		public PropertyBinding<string> CharacterTags;
		public PropertyBinding<ISkill> CharacterArchetype;
		public PropertyBinding<GIRegion> CharacterRegion;

		public PropertyBinding<string> CharacterProgressBarText;
		public PropertyBinding<float> CharacterProgressBarValue;
		public PropertyBinding<bool> ShowProgressBar;
		public PropertyBinding<string> CharacterAmountText;
		public PropertyBinding<GIModel> GameItem; 

		public PropertyBinding<int> ItemCount;
		public PropertyBinding<bool> IsCharacter;
		public PropertyBinding<bool> IsCharacterUnlocked;
		public PropertyBinding<int> ItemMax;
		public PropertyBinding<bool> IsNeededByCharacters;
		public PropertyBinding<bool> ShowItemAmount;
		/// <summary>
		/// Assigned the _relatedCharacterList instance itself, so the bound list is refilled in
		/// place on each show rather than replaced.
		/// </summary>
		public PropertyBinding<List<CharacterDataInfo>> RelatedCharacers;

		private IPrankSkillDataProvider _skillDataProvider;
		private GIModel _gameItem;
        private LocalizationService _localizationService;
        private ResourceSearchFacade _resourceSearchFacade;
        private InventoryFacade _inventoryFacade;
        private StoreLinkFacade _storeLinkFacade;
        private GameItemFacade _gameItemFacade;
	    private CharacterFacade _characterFacade;
	    /// <summary>
	    /// Reusable buffers for the archetype coroutine, cleared at its start so each run works
	    /// only on the current character's skills.
	    /// </summary>
	    private List<string> _allSkillIds;
	    private List<ISkill> _skills;
	    /// <summary>
	    /// Reused for the tag line; emptied by setting Length to 0 before each fill.
	    /// </summary>
	    private StringBuilder _tags = new StringBuilder();
	    private List<CharacterDataInfo> _tempCharacterList;
	    private List<CharacterDataInfo> _relatedCharacterList;

	    /// <summary>
	    /// Localization keys; they are resolved once in OnUiInitialized into the format fields
	    /// below.
	    /// </summary>
	    private const string _locKeyFormatCollectXMoreToUnlock = "progress_info_pieces_to_activate";
	    private const string _locKeyReadyToUnlockMsg = "progress_info_ready_to_activate";
	    private const string _locKeyFormatCollectXMoreRankupToX = "progress_info_pieces_to_rank_up";
		private const string _locKeyFormatReadyToRankUpToX = "progress_info_ready_to_rank_up";
	    private const string _locKeyLeaderboardPointDesc = "leaderboard_point_desc";

	    /// <summary>
	    /// Cached formats: collect-to-unlock takes the piece shortfall, collect-to-rank-up takes
	    /// the shortfall and the next quality level, ready-to-rank-up takes only the next quality
	    /// level.
	    /// </summary>
	    private string _formatCollectXMoreToUnlock;
	    private string _formatCollectXMoreRankupToX;
	    private string _formatReadyToRankUpToX;
	    private string _readyToUnlockMsg;
	    private string _leaderboardPointDesc;
	    
        /// <summary>
        /// Callback supplied with InfoRewardPopupData; when null, ClosePopup disables UI layer 1
        /// instead.
        /// </summary>
        private System.Action _onDisposeDelegate;
        
        public InfoRewardsPopupViewModel()
		{
			
		}

		/// <summary>
		/// Accepts either wrapper; any other object, or null, leaves _gameItem null, and OnShow
		/// then changes nothing.
		/// </summary>
		public override void SetData(object data)
		{
             
            base.SetData(data);
			InfoRewardPopupData infoData = data as InfoRewardPopupData;
			if (infoData != null)
			{
                _gameItem = infoData.GameItem;
                _onDisposeDelegate = infoData.OnDisposeDelegate;
			}
			else
			{
			    // A bare GIModel carries no callback, so a callback left over from an earlier
			    // SetData is cleared here.
			    _gameItem = data as GIModel;
			    _onDisposeDelegate = null;
			}
		}

	    public override void OnUiInitialized()
	    {
		    _resourceSearchFacade = ServiceFactory.Instance.Resolve<ResourceSearchFacade>();
		    _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
		    _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
		    _storeLinkFacade = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
		    _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _skillDataProvider = PrankDataProviderFactory.GetFactory().GetSkillDataProvider();
		    // Lists are allocated once here and cleared before each use, so showing the popup
		    // again does not allocate new ones.
		    _relatedCharacterList = new List<CharacterDataInfo>(4);
		    _tempCharacterList = new List<CharacterDataInfo>(4);
		    _allSkillIds = new List<string>();
		    _skills = new List<ISkill>();
		    
		    // Looked up once and reused for every item shown afterwards.
		    _formatCollectXMoreToUnlock = _localizationService.Localize(_locKeyFormatCollectXMoreToUnlock);
		    _formatCollectXMoreRankupToX = _localizationService.Localize(_locKeyFormatCollectXMoreRankupToX);
		    _formatReadyToRankUpToX = _localizationService.Localize(_locKeyFormatReadyToRankUpToX);
		    _readyToUnlockMsg = _localizationService.Localize(_locKeyReadyToUnlockMsg);
		    _leaderboardPointDesc = _localizationService.Localize(_locKeyLeaderboardPointDesc);
	    }

	    public override void OnShow()
		{
		    // With no item the bindings keep whatever values the previous show left in them.
		    if (_gameItem == null)
		    {
		        return;
		    }
		   
			bool isCharacter = _gameItem.Type == GameItemType.CharacterPiece;
			// Set before branching, so every layout exposes the raw model.
			GameItem.Value = _gameItem;
            
			if (isCharacter)
			{
				ShowAsCharacterPiece();
			}
            else if (_gameItem.Type == GameItemType.PlayerTitle)
			{
				ShowAsPlayerTitle();
			}
			else if (_gameItem.Type == GameItemType.LeaderboardPoint)
			{
				ShowAsLeaderboardPoint();
			}
			else
			{
				ShowAsMaterial();
			}
		}

        /// <summary>
        /// Reads the event leaderboard keyed by the item's id: the name comes from the competitor's
        /// league and the count is the competitor's score. Without leaderboard info the name stays
        /// empty and the count 0.
        /// </summary>
        private void ShowAsLeaderboardPoint()
        {
	        RelatedCharacers.Value = null;
	        IsNeededByCharacters.Value = false;
	        ItemMax.Value = 0;
	        
	        EventLeaderboardFacade eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
	        string name = string.Empty;
	        int nameValue = 0;
	        EventLeaderboardInfo info = eventLeaderboardFacade.GetEventLeaderboardInfo(_gameItem.Id);
	        if (info != null)
	        {
		        int league = info.Competitor.League;
		        // League is used as an index into Config.Leagues, so it must be within that
		        // array's range.
		        name = _localizationService.Localize(info.Config.Leagues[league].NameLocKey);
		        nameValue = info.Competitor.Score;
	        }
	        
	        ItemCount.Value = nameValue;
	        ItemDescription.Value = _leaderboardPointDesc;
	        ItemName.Value = name;
	        ShowItemAmount.Value = true;
	        IsCharacter.Value = false;
        }

        /// <summary>
        /// Shows the title text itself as the name, without localization, with a localized
        /// description and the amount hidden.
        /// </summary>
        private void ShowAsPlayerTitle()
		{
			RelatedCharacers.Value = null;
			IsNeededByCharacters.Value = false;
			ItemMax.Value = 0;
            ILocalizableItem localizableItem = _gameItem as ILocalizableItem;
            if(localizableItem == null)
            {
                ItemDescription.Value = string.Empty;
            }
            else
            {
                string descriptionKey = localizableItem.GetLocalizationKey("DESCRIPTION");
                ItemDescription.Value = _localizationService.Localize(descriptionKey);
            }
            
            GIPlayerTitle info = _gameItem as GIPlayerTitle;
            ItemCount.Value = 0;
            ItemName.Value = info.Title;
			IsCharacter.Value = false;
			ShowItemAmount.Value = false;
		}

        /// <summary>
        /// Lists the unlocked characters whose next evolution level needs this item, sorted by
        /// power, and shows the owned quantity. Currency items skip the search, so their related
        /// list stays empty and IsNeededByCharacters is false.
        /// </summary>
        private void ShowAsMaterial()
        {
	        _tempCharacterList.Clear();
	        _relatedCharacterList.Clear();
	        _characterFacade.GetUnlockedCharactersListNonAlloc(_tempCharacterList);
	        
	        if (_gameItem.Type != GameItemType.Currency)
	        {
		        foreach (var character in _tempCharacterList)
		        {
			        // For example, a character at evolution level 2 is checked against the
			        // materials for level 3.
			        int nextEvoLevel = character.EvolutionLevel + 1;
			        
			        List<MaterialRequirementModel> mat = character.GetEvolutionMaterialRequirementModels(nextEvoLevel, _resourceSearchFacade, _inventoryFacade, _storeLinkFacade, _gameItemFacade);
			        foreach (var materialRequirementModel in mat)
			        {
				        if (materialRequirementModel.Id == _gameItem.Id)
				        {
					        _relatedCharacterList.Add(character);
					        // Stops at the first match, so a character is added only once even if
					        // the item appears in several requirement entries.
					        break;
				        }
			        }
		        }
		        _relatedCharacterList.Sort(CompareCharacterPowerDescending);
	        }
	        
	        RelatedCharacers.Value = _relatedCharacterList;
	        IsNeededByCharacters.Value = _relatedCharacterList.Count > 0;
	        ItemMax.Value = 0;
	        ILocalizableItem localizableItem = _gameItem as ILocalizableItem;
	        if(localizableItem == null)
	        {
		        ItemDescription.Value = string.Empty;
	        }
	        else
	        {
		        string descriptionKey = localizableItem.GetLocalizationKey("DESCRIPTION");
		        ItemDescription.Value = _localizationService.Localize(descriptionKey);
	        }
		    int itemCount;
		    // The account experience item reports total XP rather than an inventory quantity.
		    if (_inventoryFacade.PlayerExperience.AccountExpId == _gameItem.Id)
		    {
			    itemCount = _inventoryFacade.PlayerExperience.TotalXp;
		    }
		    else
		    {
			    itemCount = _inventoryFacade.GetItemQuantity(_gameItem.Id);
		    }

	        ItemCount.Value = itemCount;
	        ShowItemAmount.Value = true;
	        // The name is the item name with a "_name" suffix, e.g. "gem" becomes "gem_name"; no
	        // localization is applied here.
	        ItemName.Value = string.Format("{0}_name", _gameItem.Name);
		    IsCharacter.Value = false;
        }

	    /// <summary>
	    /// Comparer that puts higher power first by comparing b to a; with powers 100 and 250, the
	    /// 250 character sorts first.
	    /// </summary>
	    private int CompareCharacterPowerDescending(CharacterDataInfo a, CharacterDataInfo b)
	    {
		    var ap = a.GetAttributes().Power;
		    return b.GetAttributes().Power.CompareTo(ap);
	    }

	    /// <summary>
	    /// Fills the character layout: piece counts, region, tags, short description, archetype
	    /// (set asynchronously), a quality progress bar and a status line chosen from the unlock
	    /// and quality state.
	    /// </summary>
	    private void ShowAsCharacterPiece() {
	    	var characterDataInfo = _characterFacade.GetCharacterByCharPieceId(_gameItem.Id);
            ItemCount.Value = characterDataInfo.Pieces;
			ItemMax.Value = characterDataInfo.MaxEvolution;
			CharacterRegion.Value = characterDataInfo.RegionData;

			var dataProvider = PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(characterDataInfo.GameItem.Id);

			_relatedCharacterList.Clear();
			// The related list holds only this character.
			_relatedCharacterList.Add(characterDataInfo);
			RelatedCharacers.Value = _relatedCharacterList;
	        
			_tags.Length = 0;
			LoadCharacterTags(_tags, dataProvider, _localizationService, characterDataInfo);
			CharacterTags.Value = _tags.ToString();

			var characterShortDescriptionKey = string.Format("{0}_short_description", characterDataInfo.GameItem.Name);
			ItemDescription.Value = _localizationService.Localize(characterShortDescriptionKey);

			// The archetype binding is filled by the coroutine a frame later; OnHide stops it if
			// the popup closes first.
			StartCoroutine(SetCharacterArchetypeBinding(dataProvider, _skillDataProvider, CharacterArchetype));

			CharacterQualityModel qualityModel = new CharacterQualityModel(characterDataInfo);
			CharacterProgressBarText.Value = qualityModel.CharacterPiecesLabel;
			CharacterProgressBarValue.Value = qualityModel.CharacterPiecesProportion;
			// The bar is shown only when the proportion is above 0.1.
			ShowProgressBar.Value = CharacterProgressBarValue.Value > 0.1f;

            string amountText;
            // Shortfall of pieces for the next quality, e.g. 30 needed and 12 owned gives 18; zero
            // or less means enough pieces are owned.
            int pieceInShort = qualityModel.CharacterPiecesNeeded - qualityModel.CharacterPiecesOwned;
            int nextQualityLevel = characterDataInfo.Quality + 1;
			// Unlocked: no text at max quality, otherwise "ready to rank up" or "collect N more"
			// toward quality + 1. Locked: the ready-to-unlock message if CanUnlock, otherwise the
			// collect-N-more-to-unlock text.
			if (characterDataInfo.Unlocked)
			{
		        if (qualityModel.IsAtMaxQuality)
		        {
			        amountText = string.Empty;
		        }
		        else if (pieceInShort <= 0)
		        {
					amountText = string.Format(_formatReadyToRankUpToX, nextQualityLevel);
                }
                else
                {
					amountText = string.Format(_formatCollectXMoreRankupToX, pieceInShort, nextQualityLevel);
                }
            }
            else if (characterDataInfo.CanUnlock)
            {
				amountText = _readyToUnlockMsg;
            }
            else
            {
	            amountText = string.Format(_formatCollectXMoreToUnlock, pieceInShort);
            }

		    ShowItemAmount.Value = true;
			CharacterAmountText.Value = amountText;
            ItemName.Value = string.Format("{0}_name", _gameItem.Name);
		    IsCharacter.Value = true;	                
		}
	    
		

	    /// <summary>
	    /// Collects the character's unlockable skills, waits one frame, then sets the binding to a
	    /// skill whose icon starts with "icon_skill_archetype". If none match, the binding keeps
	    /// its earlier value.
	    /// </summary>
	    private IEnumerator SetCharacterArchetypeBinding(IPrankCharacterDataProvider characterDataProvider, IPrankSkillDataProvider skillDataProvider, PropertyBinding<ISkill> archetypeSkillBinding)
	    {
		    _allSkillIds.Clear();
		    _skills.Clear();
		    
		    characterDataProvider.GetAllUnlockableSkills(_allSkillIds);
		    skillDataProvider.GetSkills(_allSkillIds, _skills);

		    // Scanning happens on the frame after the lists are filled.
		    yield return null;
		    
		    var skillCount = _skills.Count;
		    
		    for (int i = 0; i < skillCount; i++)
		    {
				var skill = _skills[i];
			    if (skill == null || skill.Icon == null)
			    {
				    continue;
			    }

			    // A later match overwrites an earlier one, so the last matching skill in the list
			    // wins.
			    if (skill.Icon.StartsWith("icon_skill_archetype"))
			    {
				    archetypeSkillBinding.Value = skill;
			    }
		    }
	    }
		
        /// <summary>
        /// Appends each localized stats tag, separated by ", " with no trailing separator. Tags
        /// starting with "tag_archetype" are prefixed with the lowercased rarity name, e.g. rarity
        /// Rare and tag "tag_archetype_x" give the key "rare_tag_archetype_x".
        /// </summary>
        private void LoadCharacterTags(StringBuilder resultStringBuilder, IPrankCharacterDataProvider characterDataProvider, LocalizationService localizationService, CharacterDataInfo characterDatainfo)
        {
            int count = characterDataProvider.StatsTags.Count;
            int index = 0;
            foreach( string tag in characterDataProvider.StatsTags)
            {
	            string localizationKey = tag;
	            if (tag.StartsWith("tag_archetype"))
	            {
		            localizationKey = characterDatainfo.GameItem.Rarity.ToString().ToLowerInvariant() + "_" + tag;
	            }
	            
                resultStringBuilder.Append(localizationService.Localize(localizationKey));
                // The separator is added only while more tags remain, based on the Count read
                // before the loop.
                if (++index < count)
                {
                    resultStringBuilder.Append(", ");
                }
            }
        }

	    /// <summary>
		/// Called when the view is not visible anymore
		/// </summary>
		public override void OnHide ()
		{
			// Stopping coroutines keeps the archetype binding from being set after the popup is
			// hidden.
			ItemName.Value = null;
			ItemDescription.Value = null;
			
			StopAllCoroutines();
		}

		/// <summary>
		/// Closes the popup.
		/// </summary>
		public void ClosePopup()
		{
            // The field is cleared before the call, so the callback runs at most once per SetData;
            // a later ClosePopup falls through to DisableLayer(1).
            if (_onDisposeDelegate == null)
            {
                UIManager.Instance.DisableLayer(1);
            }
            else
            {
                System.Action onDisposeDelegate = _onDisposeDelegate;
                _onDisposeDelegate = null;
                onDisposeDelegate();
            }
        }

		public void OnAfterScrollRectItemsAdded()
		{
			// Sets the flag to true regardless of how many characters the related list holds.
			IsNeededByCharacters.Value = true;
		}
	}
}
