/*
 * Acts as the front of the prank battle view: scene, camera, animation, command, flow-event and
 * input calls are forwarded to the injected collaborators, while this class drives asset loading
 * itself. Adding a character runs a coroutine chain. The loader fetches the character, and the
 * manager registers it as attacker or defender. Its skills, props and the VFX named in animation
 * events are then loaded and registered before the caller's callback receives the scene object.
 * The _loadedVfxs list is shared by character and status loading, so each VFX id is requested from
 * the loader once per view. Busy state is the OR of the loader, animation view and manager flags,
 * and listeners are told of changes one frame late.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Skill;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView
{
	/// <summary>
	/// Holds the ids, animation state names and VFX ids shared by the prank view. The four layer
	/// indices are looked up by name once, when the class is first used, and NameToLayer gives -1
	/// for a layer name that is not defined.
	/// </summary>
	public class PrankViewConstants
	{
		public const string CurrentCameraIdentifier = "camera";
		public const string SelectedAttackerIdentifier = "currentattacker";
		public const string SelectedDefenderIdentifier = "currentdefender";

		public const string AnimStateKoed = "defeated";
		public const string AnimStateIdle = "idle";
		public const string AnimStateDodge = "dodge";
		public const string AnimStateStun = "stunned";

		public const string HealVfxId = "HEAL_TARGET_VFX";
		public const string SpecialBuffVfxId = "SPECIAL_BUFF_01";
		public const string BossBuffVfxId = "BOSS_BUFF_01";

		public static readonly int DefenderSceneLayer = LayerMask.NameToLayer("PrankDefender");
		public static readonly int AttackerSceneLayer = LayerMask.NameToLayer("PrankAttacker");
		public static readonly int ParticleDefenderSceneLayer = LayerMask.NameToLayer("PrankParticleMirror");
		public static readonly int ParticleAttackerSceneLayer = LayerMask.NameToLayer("PrankParticle");
	}

	public class PepePrankView : IPrankView, INotifyBusyState, IAnimationCommandHandler, IFlowEventHandler, IDisposable
	{
		private IAnimationView _animationView;
		private ISceneView _sceneView;
		private IAnimationCommandHandler _commandHandler;
		private IFlowEventHandler _eventHandler;
		private IInputHandler _inputHandler;
		private IPrankViewLoader _loader;
		private IPrankViewManager _prankViewManager;

		/// <summary>
		/// This is the last combined busy value; the IsBusy setter compares against it so listeners
		/// hear only real changes.
		/// </summary>
		private bool _isBusy;

		/// <summary>
		/// The Split calls that parse VFX names all reuse this separator array.
		/// </summary>
		private static readonly char[] _spaceSeparator = { ' ' };

		/// <summary>
		/// Holds the VFX ids already requested from the loader, across all characters and the
		/// status pass. An id is added when its load starts, not when it finishes, so later checks
		/// treat a load still in flight as done.
		/// </summary>
		private readonly List<string> _loadedVfxs = new List<string>();
		/// <summary>
		/// Subscriptions go straight to the input handler, so they only work while that handler is
		/// set.
		/// </summary>
		public event Action<PrankCharacter, string> OnInput
		{
			add => _inputHandler.OnInput += value;
			remove => _inputHandler.OnInput -= value;
		}

		public event Action<bool> OnBusyStateChanged;

		public bool IsBusy
		{
			get => _isBusy;
			// Listeners are raised through a coroutine, so they hear of a change on the next
			// frame. A change to true and back within one frame queues two notifications, one per
			// change.
			private set
			{
				var oldValue = _isBusy;
				_isBusy = value;
				if (oldValue != _isBusy)
				{
					EventProxy.StartCoroutine(DelayedBusyUpdateCallback(value));
				}
			}
		}

		public MaestroCameraComponent MaestroCamera => _sceneView.MaestroCameraComponent;

		public PepePrankView(IAnimationView animationView,
			ISceneView sceneView,
			IAnimationCommandHandler commandHandler,
			IFlowEventHandler eventHandler,
			IPrankViewManager prankViewManager,
			IInputHandler inputHandler)
		{
			_loader = new PrankViewLoader();

			_animationView = animationView;
			_sceneView = sceneView;
			_commandHandler = commandHandler;
			_eventHandler = eventHandler;
			_inputHandler = inputHandler;
			_prankViewManager = prankViewManager;

			// All three sources share one handler that recomputes the combined flag, so the value
			// a single source reports is not used directly.
			_prankViewManager.OnBusyStateChanged += UpdateBusyState;
			_animationView.OnBusyStateChanged += UpdateBusyState;
			_loader.OnBusyStateChanged += UpdateBusyState;
		}

		public void AddCharacter(string sceneObjectIdentifier, string characterId, string characterName,
			int characterSkin, EPrankTeam team, int teamOrder, Action<ISceneObject> callback)
		{
			// Team1 characters become attackers on the attacker layer; any other team value is
			// treated as a defender.
			var addCallback = team == EPrankTeam.Team1 ?
				(Action<int, string, CharacterData>)_prankViewManager.AddAttacker :
				_prankViewManager.AddDefender;
			var layer = team == EPrankTeam.Team1 ?
				PrankViewConstants.AttackerSceneLayer :
				PrankViewConstants.DefenderSceneLayer;

			// Loading is asynchronous: callback runs only after the character and its skills,
			// props and VFX have been registered.
			EventProxy.StartCoroutine(AddCharacterCoroutine(sceneObjectIdentifier, characterId, characterName,
				characterSkin, teamOrder, layer, addCallback, callback));
		}

		public void AddSceneObject(string identifier, ISceneObject actor)
		{
			_sceneView.AddSceneObject(identifier, actor);
		}

		public void Dispose()
		{
			// Clearing listeners first means a pending DelayedBusyUpdateCallback finds no one to
			// notify.
			OnBusyStateChanged = null;

			_prankViewManager.OnBusyStateChanged -= UpdateBusyState;
			_animationView.OnBusyStateChanged -= UpdateBusyState;
			_loader.OnBusyStateChanged -= UpdateBusyState;

			_inputHandler.Dispose();
			_loader.Dispose();
			_animationView.Dispose();
			_commandHandler.Dispose();
			_inputHandler.Dispose();

			_inputHandler = null;
			_loader = null;
			_animationView = null;
			_sceneView = null;
			_commandHandler = null;
			_eventHandler = null;
			_inputHandler = null;
			_prankViewManager = null;
		}

		public IHelperComponent GetHelper(string helperIdentifier)
		{
			return _prankViewManager.GetHelper(helperIdentifier);
		}

		public ISceneObject GetSceneObject(string objectIdentifier)
		{
			return _sceneView.GetSceneObject(objectIdentifier, true);
		}

		public void HandleCommand(string command, ISceneObject sender = null)
		{
			_commandHandler.HandleCommand(command, sender);
		}

		public void HandleEvent(PrankModel prankModel, BasePrankFlowEvent flowEvent)
		{
			_eventHandler.HandleEvent(prankModel, flowEvent);
		}

		/// <summary>
		/// Scans a clip's animation events for string parameters that start with "vfx " (any case,
		/// leading spaces ignored) and adds the second space-separated token. For example, "  VFX
		/// Spark01 loop" adds "Spark01". Duplicates are kept, and callers dedupe through
		/// _loadedVfxs.
		/// </summary>
		private static void GetAnimationClipVfx(AnimationClip animationClip, List<string> vfxNameList)
		{
			for (var eventIndex = 0; eventIndex < animationClip.events.Length; eventIndex++)
			{
				var currentEvent = animationClip.events[eventIndex];
				if (currentEvent.stringParameter.TrimStart().StartsWith("vfx ", StringComparison.InvariantCultureIgnoreCase))
				{
					var vfxName = currentEvent.stringParameter.Split(_spaceSeparator, StringSplitOptions.RemoveEmptyEntries)[1];
					vfxNameList.Add(vfxName);
				}
			}
		}

		/// <summary>
		/// Does the same scan over a list of clips, skipping null entries.
		/// </summary>
		private static void GetAnimationClipVfx(IList<AnimationClip> clips, List<string> vfxNames)
		{
			for (var i = 0; i < clips.Count; i++)
			{
				var clip = clips[i];
				if (clip == null)
				{
					continue;
				}

				GetAnimationClipVfx(clip, vfxNames);
			}
		}

		/// <summary>
		/// Builds the prop map one skill sees. Plain props keep their own name, and each override
		/// entry with key K and value V exposes the prop stored under V+K as K. For K "cake" and V
		/// "gold", the skill gets "cake" mapped to the prop stored as "goldcake". A name missing
		/// from characterProps throws KeyNotFoundException.
		/// </summary>
		private static Dictionary<string, PropData> GetPropDictionary(SkillData skillData, IDictionary<string, PropData> characterProps)
		{
			var propDictionary = new Dictionary<string, PropData>();
			for (var propIndex = 0; propIndex < skillData.Props.Count; propIndex++)
			{
				var propName = skillData.Props[propIndex];
				propDictionary[propName] = characterProps[propName];
			}
			foreach (var propEntry in skillData.OverridedProps)
			{
				propDictionary[propEntry.Key] = characterProps[propEntry.Value + propEntry.Key];
			}

			return propDictionary;
		}

		/// <summary>
		/// Flattens the props of every skill into load requests. An override entry becomes Name =
		/// value and OverrideName = key, the same order GetPropDictionary concatenates when it
		/// looks them up. A prop used by several skills is listed once per skill.
		/// </summary>
		private static void GetPropOverrideInfo(IList<SkillData> skillDataList, ICollection<PropOverrideInfo> propList)
		{
			for (var skillIndex = 0; skillIndex < skillDataList.Count; skillIndex++)
			{
				var skillPropsList = skillDataList[skillIndex].Props;
				for (var propIndex = 0; propIndex < skillPropsList.Count; propIndex++)
				{
					propList.Add(new PropOverrideInfo(skillPropsList[propIndex]));
				}

				var overrideDict = skillDataList[skillIndex].OverridedProps;
				foreach (var overridedProp in overrideDict)
				{
					propList.Add(new PropOverrideInfo(overridedProp.Value, overridedProp.Key));
				}
			}
		}

		/// <summary>
		/// Collects VFX from each clip of each character animation, skipping null lists, null clips
		/// and clips without events.
		/// </summary>
		private static void GetVfxInCharacter(CharacterData charData, List<string> vfxNameList)
		{
			foreach (var animationEntry in charData.CharacterAnimations)
			{
				var animationClips = animationEntry.Value;
				if (animationClips == null)
				{
					continue;
				}

				for (var clipIndex = 0; clipIndex < animationClips.Count; ++clipIndex)
				{
					var clip = animationEntry.Value[clipIndex];
					if (clip == null || clip.events.Length == 0)
					{
						continue;
					}
					GetAnimationClipVfx(clip, vfxNameList);
				}
			}
		}

		private static void GetVfxInProp(PropData propData, List<string> vfxNameList)
		{
			foreach (var animationClips in propData.PropAnimations.Values)
			{
				GetAnimationClipVfx(animationClips, vfxNameList);
			}
		}

		/// <summary>
		/// Besides the VFX in the skills' control clips, this always appends the special and boss
		/// buff ids. They are therefore requested with the first character that loads and are found
		/// in _loadedVfxs afterwards.
		/// </summary>
		private static void GetVfxInSkills(List<SkillData> skillDataList, List<string> vfxNameList)
		{
			for (int i = 0; i < skillDataList.Count; i++)
			{
				for (int j = 0; j < skillDataList[i].ControlClips.Count; j++)
				{
					if (skillDataList[i].ControlClips[j] == null)
					{
						continue;
					}
					GetAnimationClipVfx(skillDataList[i].ControlClips[j], vfxNameList);
				}
			}

			vfxNameList.Add(PrankViewConstants.SpecialBuffVfxId);
			vfxNameList.Add(PrankViewConstants.BossBuffVfxId);
		}

		/// <summary>
		/// Loads the VFX referenced by the status and battle effect feedback timelines. Here the id
		/// comes from the event's functionName, which must start with "vfx" (case-sensitive), and
		/// the id is its second space-separated token.
		/// </summary>
		public IEnumerator AddStatusVfx()
		{
			// If the singleton is not loaded yet, this starts loading it and polls once per frame
			// until it appears.
			if (BattleEffectFeedbackScriptableObject.Instance == null)
			{
				BattleEffectFeedbackScriptableObject.LoadInstance();
				while (BattleEffectFeedbackScriptableObject.Instance == null)
				{
					yield return null;
				}
			}

			var statusVfxList = BattleEffectFeedbackScriptableObject.Instance.StatusVfxList;
			var statusVfxListCount = statusVfxList.Count;
			for (int i = 0; i < statusVfxListCount; i++)
			{
				// Entries without a timeline clip are logged and skipped, and the pass continues
				// with the next entry.
				if (statusVfxList[i].FeedbackAssets.TimelineClip == null)
				{
					Debug.LogError("Missing VFX Timeline Clip for Status Effect: " + statusVfxList[i].StatusEffectType);
					continue;
				}

				var timelineEvents = statusVfxList[i].FeedbackAssets.TimelineClip.events;
				var timelineEventsCount = timelineEvents.Length;
				for (int j = 0; j < timelineEventsCount; j++)
				{
					if (timelineEvents[j].functionName.StartsWith("vfx"))
					{
						var id = timelineEvents[j].functionName.Split(_spaceSeparator, StringSplitOptions.RemoveEmptyEntries)[1];
						if (_loadedVfxs.Contains(id))
						{
							continue;
						}

						_loadedVfxs.Add(id);
						_loader.LoadVfx(id, vfxData => {
							_prankViewManager.AddVfxPrefab(vfxData.Id, vfxData.VfxSceneObject);
						});
					}
				}
			}

			// Runs the same pass for battle effects, sharing _loadedVfxs so ids already requested
			// by status effects or characters are skipped.
			var effectVfxList = BattleEffectFeedbackScriptableObject.Instance.EffectVfxList;
			var effectVfxListCount = effectVfxList.Count;
			for (int i = 0; i < effectVfxListCount; i++)
			{
				if (effectVfxList[i].FeedbackAssets.TimelineClip == null)
				{
					Debug.LogError("Missing VFX Timeline Clip for Battle Effect: " + effectVfxList[i].EffectType);
					continue;
				}

				var timelineEvents = effectVfxList[i].FeedbackAssets.TimelineClip.events;
				var timelineEventsCount = timelineEvents.Length;
				for (int j = 0; j < timelineEventsCount; j++)
				{
					if (timelineEvents[j].functionName.StartsWith("vfx"))
					{
						var id = timelineEvents[j].functionName.Split(_spaceSeparator, StringSplitOptions.RemoveEmptyEntries)[1];
						if (_loadedVfxs.Contains(id))
						{
							continue;
						}

						_loadedVfxs.Add(id);
						_loader.LoadVfx(id, vfxData => {
							_prankViewManager.AddVfxPrefab(vfxData.Id, vfxData.VfxSceneObject);
						});
					}
				}
			}

			// The VFX loads started above are not awaited, so finishing here does not mean their
			// prefabs are registered.
			yield return null;
		}

		public void PlaySceneMaestroAnimation(AnimationClip[] clips)
		{
			_animationView.PlaySceneMaestroAnimation(clips);
		}

		public void PlaySceneObjectAnimation(IAnimationComponent sceneObject, AnimationClip[] clips, bool blend, bool needToWait)
		{
			_animationView.PlaySceneObjectAnimation(sceneObject, clips, blend, needToWait);
		}

		public void RemoveSceneObject(string identifier)
		{
			_sceneView.RemoveSceneObject(identifier);
		}

		public void ResetScene()
		{
			_prankViewManager.ResetView();
		}

		public void SetAttacker(string attackerIdentifier)
		{
			_prankViewManager.SetPrankAttacker(attackerIdentifier);
		}

		public void SetCamera(string cameraIdentifier)
		{
			_prankViewManager.SetCamera(cameraIdentifier);
		}

		public void SetDefenders(string[] defenderIdentifiers)
		{
			_prankViewManager.SetPrankDefenders(defenderIdentifiers);
		}

		public void SetReactions(Dictionary<string, ESkillReaction> reactions)
		{
			_prankViewManager.SetReactions(reactions);
		}

		/// <summary>
		/// Reloads only when the requested region differs from the one the manager holds; if the
		/// manager has no region, it always loads.
		/// </summary>
		public void SetRegion(string selectedRegion)
		{
			var regionData = _prankViewManager.GetRegion();
			if (regionData != null && regionData.RegionId == selectedRegion)
			{
				return;
			}

			regionData = _loader.LoadRegion(selectedRegion);
			_prankViewManager.SetRegion(regionData);
		}

		public void WaitForInput(PrankModel prankModel, IList<PrankCharacter> validTargets,
			IList<PrankCharacter> tauntTargets, IList<PrankCharacter> stealthTargets)
		{
			// The input handler also receives the model's current turn owner.
			_inputHandler.WaitForInput(prankModel, prankModel.TurnOwner, validTargets, tauntTargets, stealthTargets);
		}

		private IEnumerator AddCharacterCoroutine(string sceneObjId, string id, string name, int skin,
			int teamOrder, int layer, Action<int, string, CharacterData> addAction, Action<ISceneObject> callback)
		{
			// The loader reports back through a callback, so the coroutine polls each frame until
			// that callback has set characterData.
			CharacterData characterData = null;
			_loader.LoadCharacter(sceneObjId, id, name, skin, layer, data => { characterData = data; });

			while (characterData == null)
			{
				yield return null;
			}

			// Registration with the manager happens before AddSkills, which adds skills under the
			// same scene id.
			addAction(teamOrder, sceneObjId, characterData);

			// The empty callback is enough because yielding the nested coroutine already waits
			// until AddSkills completes.
			yield return AddSkills(sceneObjId, name, characterData, () => { });

			callback(characterData.SceneObject);
		}

		private IEnumerator AddSkills(string characterSceneId, string characterName, CharacterData charData, Action callback)
		{
			var skillNames = charData.Skills;

			var skillDataList = new List<SkillData>();
			var skillDataCoroutine = LoadSkillDatas(characterName, skillNames, skillDataList);
			// MoveNext runs the first step now, which issues every skill load request. Yielding
			// the same enumerator then resumes it until all skill data has arrived.
			skillDataCoroutine.MoveNext();
			yield return skillDataCoroutine;

			var skillVfxList = new List<string>();
			// Skill VFX and character animation VFX go into one list and are counted together.
			GetVfxInSkills(skillDataList, skillVfxList);
			GetVfxInCharacter(charData, skillVfxList);

			var loadedSkillVfxs = 0;
			for (int i = 0; i < skillVfxList.Count; ++i)
			{
				var vfx = skillVfxList[i];
				// Ids that were already requested count as loaded straight away, so this wait
				// never depends on loads started by another character.
				if (_loadedVfxs.Contains(vfx))
				{
					loadedSkillVfxs++;
					continue;
				}

				_loadedVfxs.Add(vfx);
				_loader.LoadVfx(vfx, (vfxData) => {
					loadedSkillVfxs++;
					_prankViewManager.AddVfxPrefab(vfxData.Id, vfxData.VfxSceneObject);
				});
			}

			var propList = new List<PropOverrideInfo>();
			GetPropOverrideInfo(skillDataList, propList);

			// Keys are the prop name plus the override name, compared case-insensitively, matching
			// how GetPropDictionary reads them.
			var propDictionary = new Dictionary<string, PropData>(StringComparer.OrdinalIgnoreCase);
			var loadedProps = 0;
			var loadedPropVfxs = 0;
			var totalPropVfxs = 0;
			bool hasPropVfx = false;
			for (int i = 0; i < propList.Count; ++i)
			{
				var propEntry = propList[i];
				var propDictId = propEntry.Name + propEntry.OverrideName;
				// Runs when a prop arrives: it stores the prop, registers its prefab and requests
				// the prop's own VFX. totalPropVfxs grows here, so the prop-VFX target is known
				// only once every prop has arrived.
				Action<PropData> addToDict = (propData) =>
				{
					loadedProps++;
					propDictionary[propDictId] = propData;
					_prankViewManager.AddPropPrefab(propData.Id, propData.PropPrefab);

					var vfxList = new List<string>();
					GetVfxInProp(propData, vfxList);
					var propVfxAmount = vfxList.Count;
					totalPropVfxs += propVfxAmount;
					if (!hasPropVfx && totalPropVfxs > 0)
					{
						hasPropVfx = true;
					}

					var localLoadedVfxs = 0;
					for (int j = 0; j < vfxList.Count; ++j)
					{
						var vfx = vfxList[j];
						if (_loadedVfxs.Contains(vfx))
						{
							loadedPropVfxs++;
							localLoadedVfxs++;
							continue;
						}

						_loadedVfxs.Add(vfx);
						// Unlike the skill VFX callback, this one still counts a null vfxData as
						// loaded but does not register it.
						_loader.LoadVfx(vfx, (vfxData) =>
						{
							loadedPropVfxs++;
							localLoadedVfxs++;
							if (vfxData != null)
							{
								_prankViewManager.AddVfxPrefab(vfxData.Id, vfxData.VfxSceneObject);
							}
						});
					}
				};

				_loader.LoadProp(characterName, propEntry.Name, propEntry.OverrideName, addToDict);
			}

			var isLoadingPropsFinished = false;
			var isLoadingPropVfxsFinished = false;
			var isLoadingSkillVfxsFinished = false;

			// Waits frame by frame until all three targets are met, and each flag stays true once
			// set. Take 2 props with 3 and 0 VFX: after the first prop, 3 of 3 VFX would pass, but
			// props stand at 1 of 2. The wait therefore continues until the second prop has
			// arrived and added its count.
			while (!isLoadingPropsFinished || !isLoadingPropVfxsFinished || !isLoadingSkillVfxsFinished)
			{
				var finishedLoadingProps = loadedProps >= propList.Count;
				var finishedLoadingPropVfxs = finishedLoadingProps && loadedPropVfxs >= totalPropVfxs;
				var finishedLoadingSkillVfxs = loadedSkillVfxs >= skillVfxList.Count;
				if (!isLoadingPropsFinished && finishedLoadingProps)
				{
					isLoadingPropsFinished = true;
				}

				if (!isLoadingPropVfxsFinished && finishedLoadingPropVfxs)
				{
					isLoadingPropVfxsFinished = true;
				}

				if (!isLoadingSkillVfxsFinished && finishedLoadingSkillVfxs)
				{
					isLoadingSkillVfxsFinished = true;
				}

				yield return null;
			}

			// With everything loaded, each skill is registered together with the props it uses,
			// looked up from the shared dictionary.
			for (int i = 0; i < skillDataList.Count; ++i)
			{
				var skillData = skillDataList[i];
				var propDictionaryForSkill = GetPropDictionary(skillData, propDictionary);

				var skillInfo = new SkillInfo
				{
					PrankId = skillData.Id,
					PrankName = skillData.Name,
					ControlClips = skillData.ControlClips,
					UsedProps = propDictionaryForSkill,
					Reactions = new SkillReactions
					{
						AttackerReactions = skillData.AttackerReactions,
						DefendersReactions = skillData.DefenderReactions
					}
				};
				_prankViewManager.AddSkill(characterSceneId, skillInfo);
			}

			callback();
		}

		private IEnumerator DelayedBusyUpdateCallback(bool newValue)
		{
			yield return null;

			OnBusyStateChanged?.Invoke(newValue);
		}

		/// <summary>
		/// Requests every skill at once, then waits until as many results have arrived as names
		/// were requested. Results are stored in arrival order, not in name order.
		/// </summary>
		private IEnumerator LoadSkillDatas(string characterName, List<string> skillNames, List<SkillData> skillDatas)
		{
			for (int i = 0; i < skillNames.Count; ++i)
			{
				var skillName = skillNames[i];
				_loader.LoadSkill(characterName, skillName, skillDatas.Add);
			}

			while (skillDatas.Count < skillNames.Count)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Ignores the argument and recomputes the OR of all three sources, so one source going
		/// idle does not clear busy while another is still working.
		/// </summary>
		private void UpdateBusyState(bool busyState)
		{
			IsBusy = _loader.IsBusy || _animationView.IsBusy || _prankViewManager.IsBusy;
		}
	}
}
