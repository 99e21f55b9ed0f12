/*
 * Builds the bound list of skills shown for the currently selected character. OnShow resolves the
 * collection and localization services on the first show only, then Initialize reads the selected
 * character and restarts the loading coroutine; the selection-changed message repeats that while
 * the view is shown. The coroutine collects the character's unlockable ids and the ids unlocked at
 * its evolution level, waits for the asynchronous skill fetch, fills four reused caches, prunes
 * the id set along dependency chains, builds the models, sorts them and publishes. The published
 * list is the cached output list itself, which the next load clears and refills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
	public class CharacterStatsSkillsViewModel : ViewModel
	{
		private CharacterDataInfo _charInfo;

		private CollectionFacade _collectionFacade;
		private readonly List<ISkill> _cachedSkillList = new List<ISkill>();
		private readonly List<CharacterSkillModel> _cachedOutputList = new List<CharacterSkillModel>();
		private readonly HashSet<string> _cachedSkillIdSet = new HashSet<string>(StringComparer.Ordinal);
		private readonly Dictionary<string, ISkill> _cachedSkillMap
			= new Dictionary<string, ISkill>(StringComparer.Ordinal);
		private Coroutine _loadingSkillsCoroutine;
		private LocalizationService _localizationService;
		
		public PropertyBinding<List<CharacterSkillModel>> SkillsList;

		public override void OnShow()
		{
			if (_collectionFacade == null)
			{
				_collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
				_localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
			}
			
			base.OnShow();
			Initialize();
			MessageRouter.AddListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);
			base.OnHide();
		}

		private void Initialize()
		{
			_charInfo = _collectionFacade.GetSelectedCharacterInfo();
			if (_charInfo != null)
			{
				StopLoadingSkills();
				LoadSkills();
			}
		}

		private void OnCollectionSelectedCharacterChanged(CollectionSelectedCharacterChanged obj)
		{
			Initialize();
		}

		/// <summary>
		/// Follows Dependency ids back to the chain's root and returns the root's index in skills,
		/// or -1 for a negative index or a dependency id not found in the list. Example: with [A, B
		/// depends on A, C depends on B], index 2 finds B at 1, then A at 0, and A has no
		/// dependency, so the result is 0.
		/// </summary>
		private static int GetBaseDependencyIndex(IList<ISkill> skills, int currentSkillIndex)
		{
			if (currentSkillIndex < 0)
				return -1;
			var skill = skills[currentSkillIndex];
			if (string.IsNullOrEmpty(skill.Dependency))
				return currentSkillIndex;
			for (var i = 0; i < skills.Count; i++)
			{
				if (string.Equals(skills[i].Id, skill.Dependency, StringComparison.Ordinal))
				{
					return GetBaseDependencyIndex(skills, i);
				}
			}

			return -1;
		}
		
		/// <summary>
		/// Walks the Dependency chain backwards and drops every earlier skill from the set. The walk
		/// stops at the first id not present in skillMap.
		/// </summary>
		private static void RemovePrevFromSet(IDictionary<string, ISkill> skillMap, ICollection<string> skillIdSet, string skillId)
		{
			// The starting lookup uses the indexer, so skillId must be in skillMap;
			// PrepareSkillSet checks ContainsKey before calling this.
			for (var s = skillMap[skillId].Dependency; !string.IsNullOrEmpty(s); s = skillMap.TryGetValue(s, out var sk) ? sk.Dependency : null)
			{
				skillIdSet.Remove(s);
			}
		}
		
		/// <summary>
		/// Mirrors RemovePrevFromSet but walks NextSkillId forward and removes every later skill;
		/// the walk ends on an empty id or on an id missing from skillMap.
		/// </summary>
		private static void RemoveNextFromSet(IDictionary<string, ISkill> skillMap, ICollection<string> skillIdSet, string skillId)
		{
			for (var s = skillMap[skillId].NextSkillId; !string.IsNullOrEmpty(s); s = skillMap.TryGetValue(s, out var sk) ? sk.NextSkillId : null)
			{
				skillIdSet.Remove(s);
			}
		}

		/// <summary>
		/// Hides four skill types from the list; every other type is shown.
		/// </summary>
		private static bool ShouldShowSkill(ISkill skill)
		{
			return skill.SkillType != ESkillType.Invisible
					&& skill.SkillType != ESkillType.Friendship
					&& skill.SkillType != ESkillType.Rivalry
					&& skill.SkillType != ESkillType.Nemesis;
		}
		
		
		/// <summary>
		/// Shrinks skillIdSet along chains. An unlocked id removes all its predecessors and
		/// successors. A locked chain root removes its successors up to the first unlocked one.
		/// Locked ids that are not roots are left to the other cases. Example with chain A to B to
		/// C and only B unlocked: A stops at once because B is unlocked; B then removes A and C,
		/// leaving B.
		/// </summary>
		private static void PrepareSkillSet(IDictionary<string, ISkill> skillMap, IList<string> allSkillIds, ICollection<string> unlockedSkillIds, ICollection<string> skillIdSet)
		{
			for (var i = 0; i < allSkillIds.Count; i++)
			{
				// An id whose skill the provider gave no entry for was skipped at load.
				if (!skillMap.ContainsKey(allSkillIds[i]))
					continue;
				if (unlockedSkillIds.Contains(allSkillIds[i]))
				{
					//Level 0 or unlocked
					RemovePrevFromSet(skillMap, skillIdSet, allSkillIds[i]);
					RemoveNextFromSet(skillMap, skillIdSet, allSkillIds[i]);
				}
				else
				{
					//Locked, first in the tree
					var skill = skillMap[allSkillIds[i]];
					// Only a root with no Dependency prunes its chain here, so a locked skill
					// partway along a chain removes nothing.
					if (string.IsNullOrEmpty(skill.Dependency))
					{
						for (var s = skill.NextSkillId; !string.IsNullOrEmpty(s) && !unlockedSkillIds.Contains(s); s = skillMap.TryGetValue(s, out var sk) ? sk.NextSkillId : null)
						{
							skillIdSet.Remove(s);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Turns the pruned id set into models, skipping empty ids and hidden skill types.
		/// firstIndex is the allSkills index of the first visible skill the set enumeration yields,
		/// and a skill counts as the basic attack when it is that skill or its chain's root is that
		/// skill.
		/// </summary>
		private void PopulateProperSkillList(IDictionary<string, ISkill> skillMap, ICollection<string> unlockedSkillIds, HashSet<string> skillIdSet, IList<ISkill> allSkills, ICollection<CharacterSkillModel> outputSkillList)
		{
			var charAttribute = _charInfo.GetAttributes();
			var firstIndex = -1;
			foreach (var skillId in skillIdSet)
			{
				if (string.IsNullOrEmpty(skillId))
					continue;
				var skill = skillMap[skillId];
				if (!ShouldShowSkill(skill))
					continue;
				// The skill's index in allSkills, where GetBaseDependencyIndex finds its chain's root.
				var index = allSkills.IndexOf(skill);
				if (firstIndex < 0)
					firstIndex = index;
				// Example: if the first visible skill sits at index 0 and a later skill at index 2
				// has its chain root at 0, both are flagged as basic attacks.
				var isBasicAttack = index == firstIndex || (GetBaseDependencyIndex(allSkills, index) == firstIndex);
				var skillModel = new CharacterSkillModel(skill, charAttribute, _localizationService, isBasicAttack)
				{
					IsUnlocked = unlockedSkillIds.Contains(skill.Id)
				};
				outputSkillList.Add(skillModel);
			}
		}
		
		/// <summary>
		/// Nulls the handle after stopping it so a later call does not stop a coroutine that is
		/// already finished.
		/// </summary>
		private void StopLoadingSkills()
		{
			if (_loadingSkillsCoroutine != null)
			{
				StopCoroutine(_loadingSkillsCoroutine);
				_loadingSkillsCoroutine = null;
			}
		}

		private void LoadSkills()
		{
			StopLoadingSkills();
			// Unity cannot start a coroutine on an inactive object, so nothing loads while the
			// view is hidden in the hierarchy.
			if (gameObject.activeInHierarchy)
			{
				_loadingSkillsCoroutine = StartCoroutine(LoadSkillsCR());
			}
		}
		
		private IEnumerator LoadSkillsCR()
		{
			// Clearing the binding first leaves the view empty until the new list is ready.
			SkillsList.Value = null;
			if (_charInfo == null)
				yield break;
			
			// The caches are reused between loads and must be emptied before they are refilled for
			// this character.
			_cachedOutputList.Clear();
			_cachedSkillList.Clear();
			_cachedSkillIdSet.Clear();
			_cachedSkillMap.Clear();

			var allSkills = _cachedSkillList;
			var skillList = _cachedOutputList;
			var skillIdSet = _cachedSkillIdSet;
			var skillMap = _cachedSkillMap;

			var skillDataProvider = PrankDataProviderFactory.GetFactory().GetSkillDataProvider();
			var characterDataProvider = PrankDataProviderFactory.GetFactory().GetCharacterDataProvider(_charInfo.GameItem.Id);

			var allSkillIds = new List<string>();
			characterDataProvider.GetAllUnlockableSkills(allSkillIds);
			var unlockedSkillIds = new List<string>();
			characterDataProvider.GetSkillsAtEvolution(_charInfo.EvolutionLevel, unlockedSkillIds);

			var done = false;
			var skills = new List<ISkill>();
			// The callback only sets a flag, and the loop yields one frame at a time until it has
			// run.
			skillDataProvider.GetSkillsAsync(allSkillIds, skills, () => { done = true; });
			while (!done)
			{
				yield return null;
			}
			for (var i = 0; i < skills.Count; i++)
			{
				// Null results are skipped. Dictionary.Add throws on a repeated Id.
				if (skills[i] != null)
				{
					allSkills.Add(skills[i]);
					skillMap.Add(skills[i].Id, skills[i]);
					skillIdSet.Add(skills[i].Id);
				}
			}
			
			PrepareSkillSet(skillMap, allSkillIds, unlockedSkillIds, skillIdSet);
			PopulateProperSkillList(skillMap, unlockedSkillIds, skillIdSet, allSkills, skillList);

			skillList.Sort(SkillListComparer);
			SkillsList.Value = skillList;
		}

		/// <summary>
		/// Sorts unlocked skills first, because true compares greater than false and b is compared
		/// to a. Ties are ordered by SkillType in ascending enum order, then by ascending cooldown.
		/// </summary>
		private static int SkillListComparer(CharacterSkillModel a, CharacterSkillModel b)
		{
			var compareResult = b.IsUnlocked.CompareTo(a.IsUnlocked);
			if (compareResult != 0)
				return compareResult;

			compareResult = a.Skill.SkillType.CompareTo(b.Skill.SkillType);
			if (compareResult != 0)
				return compareResult;
				
			return a.Skill.Cooldown.CompareTo(b.Skill.Cooldown);
		}
	}
}
