/*
 * Shows the selected collection character's stats screen (name, description, rarity, region,
 * current and preview stats, XP potions, personality skills, archetype and tags) through
 * PropertyBinding fields. OnShow runs Initialize, which reads the selected character from
 * CollectionFacade, rebuilds the sorted potion list, restarts an async skill-loading coroutine and
 * refreshes every binding. It then subscribes to messages, and OnHide unsubscribes them. Level-up,
 * rank-up and skill-update messages compute NextAttributes and set StatsUp. StatsUp freezes
 * Attributes at their old values until InfoClick clears it.
 */
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Messaging;
using Branevia.UI.Base;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
	public class CharacterStatsAttributesViewModel : ViewModel
	{
		/// <summary>
		/// Values shown in the main stat fields; while StatsUp is true UpdateAttributes leaves this
		/// untouched, so it keeps the stats from before the change.
		/// </summary>
		public CharacterAttributeData Attributes { get; private set; }
		
		/// <summary>
		/// Preview stats after a pending level-up, rank-up or skill update; null after Initialize,
		/// in which case UpdateAttributes falls back to the character's current attributes.
		/// </summary>
		public CharacterAttributeData NextAttributes { get; private set; }

		public PropertyBinding<int> Attack;
		public PropertyBinding<List<CharacterXpPotionModel>> AvailableXpPotions;
		public PropertyBinding<string> CharacterDescription;
		public PropertyBinding<string> CharacterName;
		public PropertyBinding<string> CharacterRarityName;
		public PropertyBinding<bool> CharacterUnlocked;
		public PropertyBinding<int> Defense;
		public PropertyBinding<GICharacter> GameCharacter;
		public PropertyBinding<int> Health;
		public PropertyBinding<bool> LevelUpTrigger;
		public PropertyBinding<int> NextAttack;
		public PropertyBinding<int> NextDefense;
		public PropertyBinding<int> NextHealth;
		public PropertyBinding<int> NextPower;
		public PropertyBinding<int> NextSpeed;
		public PropertyBinding<List<CharacterSkillModel>> PersonalitySkills;
		public PropertyBinding<int> Power;
		public PropertyBinding<GIRegion> Region;
		public PropertyBinding<int> Speed;
		public PropertyBinding<bool> StatsUp;
		public PropertyBinding<int> EvolutionLevel;
		public PropertyBinding<Pepe.Common.MVVM.Bindings.CommonData.Indexed2DValue> TazoIndex;
		public PropertyBinding<string> Tags;
		public PropertyBinding<ISkill> Archetype;
		/// <summary>
		/// Reused list instance, cleared and refilled by the skill coroutine and assigned to
		/// PersonalitySkills each time.
		/// </summary>
		private readonly List<CharacterSkillModel> _personalitySkills;
		/// <summary>
		/// Backing list for AvailableXpPotions; rebuilt in Initialize and replaced by reference
		/// when a CharacterStatsAvailablePotions message arrives.
		/// </summary>
		private List<CharacterXpPotionModel> _availableXpPotions;

		private CharacterDataInfo _charInfo;
		private CollectionFacade _collectionFacade;
		private LocalizationService _localizationService;
		private GameItemFacade _gameItemFacade;
		private Coroutine _personalitySkillsCoroutine;
		/// <summary>
		/// Set true in OnShow and toggled by InfoClick; while true, the next level-up or rank-up
		/// animation-ended message clears LevelUpTrigger and then resets this flag to false.
		/// </summary>
		private bool _shouldFlip;

		public CharacterStatsAttributesViewModel()
		{
			_personalitySkills = new List<CharacterSkillModel>(4);
			_availableXpPotions = new List<CharacterXpPotionModel>();
		}
		
		/// <summary>
		/// Clearing StatsUp first lets UpdateAttributes copy NextAttributes, when present, into
		/// Attributes, so the previewed stats become the displayed ones.
		/// </summary>
		public void InfoClick()
		{
			StatsUp.Value = false;
			_shouldFlip = !_shouldFlip;
			UpdateAttributedData();
		}

		public override void OnShow()
		{
			base.OnShow();
			
			Initialize();
			// Set after Initialize, so a toggle left by InfoClick during an earlier showing does
			// not carry over.
			_shouldFlip = true;

			MessageRouter.AddListener<CharacterStatsAllocatePotion>(HandleCharacterStatsAllocatePotionMessage);
			MessageRouter.AddListener<CharacterStatsAvailablePotions>(HandleCharacterStatsAvailablePotionsMessage);
			MessageRouter.AddListener<CharacterLevelUpMessage>(HandleCharacterLevelUpMessageReceived);
			MessageRouter.AddListener<CharacterRankUpMessage>(HandleCharacterRankUpMessageReceived);
			MessageRouter.AddListener<SkillUpdateMessage>(HandleSkillUpdateMessage);
			MessageRouter.AddListener<CharacterLevelUpAnimationEnded>(HandleCharacterLevelUpAnimationEnded);
			MessageRouter.AddListener<CharacterRankUpAnimationEnded>(HandleCharacterRankUpAnimationEnded);
			MessageRouter.AddListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);

			// Removed both in OnHide and in OnDestroy; removing a handler that is no longer
			// attached to a C# event leaves the event unchanged.
			UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
		}
		
		public override void OnHide()
		{
			// Clears the pending level-up and preview flags and the shown character, so the next
			// showing starts without a stale preview.
			LevelUpTrigger.Value = false;
			StatsUp.Value = false;
			GameCharacter.Value = null;

			MessageRouter.RemoveListener<CharacterStatsAllocatePotion>(HandleCharacterStatsAllocatePotionMessage);
			MessageRouter.RemoveListener<CharacterStatsAvailablePotions>(HandleCharacterStatsAvailablePotionsMessage);
			MessageRouter.RemoveListener<CharacterLevelUpMessage>(HandleCharacterLevelUpMessageReceived);
			MessageRouter.RemoveListener<CharacterRankUpMessage>(HandleCharacterRankUpMessageReceived);
			MessageRouter.RemoveListener<SkillUpdateMessage>(HandleSkillUpdateMessage);
			MessageRouter.RemoveListener<CharacterLevelUpAnimationEnded>(HandleCharacterLevelUpAnimationEnded);
			MessageRouter.RemoveListener<CharacterRankUpAnimationEnded>(HandleCharacterRankUpAnimationEnded);
			MessageRouter.RemoveListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);

			UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;

			base.OnHide();
		}

		/// <summary>
		/// Acts only while _shouldFlip is set and consumes it, so later animation-ended messages
		/// leave LevelUpTrigger alone until OnShow or InfoClick sets the flag again.
		/// </summary>
		private void HandleCharacterLevelUpAnimationEnded(CharacterLevelUpAnimationEnded obj)
		{
			if (_shouldFlip)
			{
				LevelUpTrigger.Value = false;
				_shouldFlip = false;
			}
		}

		/// <summary>
		/// Attributes are taken at obj.CurrentLevel and NextAttributes at obj.NextLevel, both with
		/// the stored quality and evolution. StatsUp is set before UpdateAttributedData so
		/// UpdateAttributes keeps the current-level Attributes instead of overwriting them. For
		/// example, levels 4 and 5 display side by side.
		/// </summary>
		private void HandleCharacterLevelUpMessageReceived(CharacterLevelUpMessage obj)
		{
			LevelUpTrigger.Value = true;
			
			Attributes = _charInfo.GetAttributes(_charInfo.Quality, obj.CurrentLevel, _charInfo.EvolutionLevel);
			NextAttributes = _charInfo.GetAttributes(_charInfo.Quality, obj.NextLevel, _charInfo.EvolutionLevel);

			UpdateNextAttributes();

			StatsUp.Value = true;

			UpdateAttributedData();
		}
		
		/// <summary>
		/// Same flag handling as HandleCharacterLevelUpAnimationEnded, for the rank-up animation.
		/// </summary>
		private void HandleCharacterRankUpAnimationEnded(CharacterRankUpAnimationEnded obj)
		{
			if (_shouldFlip)
			{
				LevelUpTrigger.Value = false;
				_shouldFlip = false;
			}
		}

		/// <summary>
		/// Previews the next rank by raising quality by one at the current level and evolution;
		/// Attributes is not recomputed, so the displayed values remain the "before" side.
		/// </summary>
		private void HandleCharacterRankUpMessageReceived(CharacterRankUpMessage obj)
		{
			NextAttributes = _charInfo.GetAttributes(_charInfo.Quality + 1, _charInfo.Level, _charInfo.EvolutionLevel);

			UpdateNextAttributes();

			StatsUp.Value = true;

			UpdateAttributedData();
		}

		/// <summary>
		/// Republishes the current potion list as a CharacterStatsAvailablePotions message, the
		/// same type this view model subscribes to, and then refreshes all bindings.
		/// </summary>
		private void HandleCharacterStatsAllocatePotionMessage(CharacterStatsAllocatePotion obj)
		{
			MessageRouter.RaiseMessage(new CharacterStatsAvailablePotions(_availableXpPotions));

			UpdateAttributedData();
		}

		/// <summary>
		/// Adopts the list carried by the message as the new backing list rather than copying its
		/// entries.
		/// </summary>
		private void HandleCharacterStatsAvailablePotionsMessage(CharacterStatsAvailablePotions obj)
		{
			_availableXpPotions = obj.AvailableXpPotions;

			UpdateAttributedData();
		}

		/// <summary>
		/// Recomputes NextAttributes from the stored quality, level and evolution and shows it as
		/// the preview beside the frozen Attributes.
		/// </summary>
		private void HandleSkillUpdateMessage(SkillUpdateMessage message)
		{
			NextAttributes = _charInfo.GetAttributes(_charInfo.Quality, _charInfo.Level, _charInfo.EvolutionLevel);

			UpdateNextAttributes();

			StatsUp.Value = true;

			UpdateAttributedData();
		}

		/// <summary>
		/// Services are resolved once, with _collectionFacade as the guard; later calls, such as on
		/// a selected-character change, only re-read the selection and rebuild from it.
		/// </summary>
		private void Initialize()
		{
			if (_collectionFacade == null)
			{
				_collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
				_localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
				_gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
			}

			_charInfo = _collectionFacade.GetSelectedCharacterInfo();
			
			StopPersonalitySkillsCoroutine();
			LoadPersonalitySkills();

			// Wraps every GIPotion item in a model and sorts by CharacterXpPotionModel.XpComparer,
			// refilling the current list instance.
			var xpPotions = _gameItemFacade.GetGameItemsByType<GIPotion>();
			_availableXpPotions.Clear();
			for (int i = 0; i < xpPotions.Count; ++i)
			{
				_availableXpPotions.Add(new CharacterXpPotionModel(xpPotions[i]));
			}
			_availableXpPotions.Sort(CharacterXpPotionModel.XpComparer);

			// Dropping any pending preview makes UpdateAttributes show the character's current
			// attributes, as long as StatsUp is false.
			NextAttributes = null;

			GameCharacter.Value = _charInfo.GameItem;
			// Keys are the item name plus a suffix: a name "foo" gives "foo_name" and
			// "foo_short_description"; rarity is lower-cased into the side-menu rarity key.
			CharacterName.Value = _localizationService.Localize(_charInfo.GameItem.Name + "_name");
			CharacterDescription.Value = _localizationService.Localize(_charInfo.GameItem.Name + "_short_description");
			CharacterRarityName.Value = _localizationService.Localize($"character_screen_side_menu_rarity_{_charInfo.GameItem.Rarity.ToString().ToLower()}");
			Region.Value = _charInfo.RegionData;

			UpdateAttributedData();
		}

		private void LoadPersonalitySkills()
		{
			StopPersonalitySkillsCoroutine();

			// Unity cannot start a coroutine on an inactive GameObject, so while inactive nothing
			// is loaded and the skill bindings keep their last values.
			if (gameObject.activeInHierarchy)
			{
				CharacterDataInfo characterToReadSkills = _collectionFacade.GetSelectedCharacterInfo();
				_personalitySkillsCoroutine = StartCoroutine(LoadPersonalitySkillsCR(characterToReadSkills));
			}
		}

		private void StopPersonalitySkillsCoroutine()
		{
			if (_personalitySkillsCoroutine != null)
			{
				StopCoroutine(_personalitySkillsCoroutine);
				_personalitySkillsCoroutine = null;
			}
		}

		/// <summary>
		/// Publishes the emptied list first so skills from a previous character are not shown while
		/// the fetch runs.
		/// </summary>
		private IEnumerator LoadPersonalitySkillsCR(CharacterDataInfo characterInfo)
		{
			_personalitySkills.Clear();
			PersonalitySkills.Value = _personalitySkills;

			IPrankCharacterDataProvider characterDataProvider = PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(_charInfo.GameItem.Id);
			IPrankSkillDataProvider skillDataProvider = PrankDataProviderFactory.GetFactory().GetSkillDataProvider();

			var allSkillIds = new List<string>();
			characterDataProvider.GetAllUnlockableSkills(allSkillIds);

			var unlockedSkillIds = new List<string>();
			characterDataProvider.GetSkillsAtEvolution(characterInfo.EvolutionLevel, unlockedSkillIds);

			var charAttributes = characterInfo.GetAttributes();

			bool done = false;

			var personalitySkillList = new List<CharacterSkillModel>();
			ISkill archetypeIcon = null;
			var skills = new List<ISkill>();
			// GetSkillsAsync fills skills and signals completion through the callback; the loop
			// waits one frame per pass until then, and keeps waiting if the callback never fires
			// until the coroutine is stopped.
			skillDataProvider.GetSkillsAsync(allSkillIds, skills, () => done = true);

			while (!done)
			{
				yield return null;
			}

			// Null entries are skipped. Only Friendship, Rivalry and Nemesis skills become
			// personality models, unlocked when their id is among the evolution's unlocked ids.
			// The first skill of any type whose icon starts with icon_skill_archetype becomes
			// Archetype.
			for (int i = 0; i < skills.Count; i++)
			{
				ISkill skill = skills[i];
				if (skills[i] == null)
				{
					continue;
				}

				if (skill.SkillType == ESkillType.Friendship ||
					skill.SkillType == ESkillType.Rivalry ||
					skill.SkillType == ESkillType.Nemesis)
				{
					var characterSkillModel = new CharacterSkillModel(skill, charAttributes, _localizationService, false)
							{
								IsUnlocked = unlockedSkillIds.Contains(skill.Id)
							};
					personalitySkillList.Add(characterSkillModel);
				}

				if (archetypeIcon == null && skill.Icon.StartsWith("icon_skill_archetype"))
				{
					archetypeIcon = skill;
				}
			}

			_personalitySkills.AddRange(personalitySkillList);
			PersonalitySkills.Value = _personalitySkills;

			// Tags and Archetype are updated only after the fetch has completed.
			SetupTags(characterDataProvider);

			Archetype.Value = archetypeIcon;
		}

		/// <summary>
		/// Joins localized tags with ", " and drops the trailing separator. Archetype tags get a
		/// lower-cased rarity prefix, e.g. rarity R with tag "tag_archetype_x" gives key
		/// "r_tag_archetype_x".
		/// </summary>
		private void SetupTags(IPrankCharacterDataProvider characterDataProvider)
		{
			var queryBuilder = new StringBuilder();
			for (int i = 0; i < characterDataProvider.StatsTags.Count; i++)
			{
				var itemId = characterDataProvider.StatsTags[i];
				string localizationKey = itemId;
				if (itemId.StartsWith("tag_archetype"))
				{
					localizationKey = $"{_charInfo.GameItem.Rarity.ToString().ToLowerInvariant()}_{itemId}";
				}
				queryBuilder.Append(_localizationService.Localize(localizationKey) + ", ");
			}
			var finalString = queryBuilder.ToString();
			// Each entry appends at least two characters, so an empty result (no tags) leaves Tags
			// at its previous value.
			if (finalString.Length > 2)
			{
				Tags.Value = finalString.Substring(0, finalString.Length - 2);
			}
		}

		/// <summary>
		/// Disables this component while the view state is CITY_BUILDER and re-enables it for any
		/// other state; disabling runs OnDisable, which stops the skill coroutine.
		/// </summary>
		private void OnAfterViewStateChange(string old, string current, int layer, object context)
		{
			enabled = !current.Equals("CITY_BUILDER");
		}

		private void OnCollectionSelectedCharacterChanged(CollectionSelectedCharacterChanged obj)
		{
			Initialize();
		}

		/// <summary>
		/// Unsubscribes in case the object is destroyed without OnHide having run.
		/// </summary>
		private void OnDestroy()
		{
			UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
		}

		/// <summary>
		/// Disabling a MonoBehaviour does not by itself stop its coroutines in Unity, so the skill
		/// load is stopped here and its handle cleared.
		/// </summary>
		private void OnDisable()
		{
			StopPersonalitySkillsCoroutine();
		}

		/// <summary>
		/// Every refresh passes through here: stats, evolution, unlocked state, the tazo index from
		/// CharacterFacade (resolved on each call, with argument 0) and the potion list.
		/// </summary>
		private void UpdateAttributedData()
		{
			UpdateAttributes();

			EvolutionLevel.Value = _charInfo.EvolutionLevel;
			CharacterUnlocked.Value = _charInfo.Unlocked;
			TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndex(_charInfo, 0);

			UpdateXpPotions();
		}
		
		/// <summary>
		/// While StatsUp is true, Attributes keeps what the message handlers set; otherwise it
		/// becomes NextAttributes when a preview exists, else the character's current attributes.
		/// </summary>
		private void UpdateAttributes()
		{
			if (!StatsUp.Value)
			{
				Attributes = NextAttributes ?? _charInfo.GetAttributes();
			}

			Power.Value = Attributes.Power;
			Attack.Value = Attributes.Attack;
			Defense.Value = Attributes.Defense;
			Health.Value = Attributes.Health;
			Speed.Value = Attributes.Speed;
		}
		
		/// <summary>
		/// Reads NextAttributes directly, so it is called only after a handler has assigned it.
		/// </summary>
		private void UpdateNextAttributes()
		{
			NextPower.Value = NextAttributes.Power;
			NextAttack.Value = NextAttributes.Attack;
			NextDefense.Value = NextAttributes.Defense;
			NextHealth.Value = NextAttributes.Health;
			NextSpeed.Value = NextAttributes.Speed;
		}

		private void UpdateXpPotions()
		{
			AvailableXpPotions.Value = _availableXpPotions;
		}
	}
}
