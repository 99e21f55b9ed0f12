/*
 * Keeps the character tasks built from action game items and the player's Action inventory items,
 * and places the tasks in progress into task slots that unlock with player level. The constructor
 * indexes actions by worker, builds the slots from the level curve, subscribes to inventory
 * overrides, inventory messages and the per-frame update, and then seeds tasks from the Action
 * items already owned. Every change is collected in the shared scratch list _updatedCharacterTasks
 * and passed to UpdateCrossDependantCharacterTaskStates. That method re-evaluates all tasks of the
 * affected characters, keeps _tasksInProgress sorted by finish time, reassigns slots and notifies
 * listeners. Start, claim and speed-up change the task's local state before calling the service,
 * and OnError re-evaluates on failure.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.CharacterTasks;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Business.UI.CharacterTasks;
using Branevia.Pepe.Business.UI.CityPrizes;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CharacterTasks
{
    public class CharacterTaskSystem : ICharacterTaskListener
    {
        /// <summary>
        /// Built once by SetupTaskSlots; after each state pass, slot i holds the i-th task in
        /// progress by finish time, or null.
        /// </summary>
        public readonly List<CharacterTaskSlot> TaskSlots = new List<CharacterTaskSlot>();
        /// <summary>
        /// Number of slots whose RequiredPlayerLevelToUnlock is at most the current player level;
        /// AvailableSlotsCount subtracts the tasks in progress from it.
        /// </summary>
        private int _unlockedSlotsCount;

        /// <summary>
        /// Every GIAction is listed once under each worker id in its WorkerIdList.
        /// UpdateCharacterTasks indexes this map directly, so a character id with no actions throws
        /// KeyNotFoundException there.
        /// </summary>
        private readonly Dictionary<string, List<GIAction>> _giActionsByCharacterId =
            new Dictionary<string, List<GIAction>>();
        /// <summary>
        /// Filled only by InstantiateCharacterTask with Add, so a second task with the same Id
        /// throws. Lookups use both player item ItemIds and GIAction Ids as keys, so the two ids
        /// must match for one task.
        /// </summary>
        private readonly Dictionary<string, CharacterTask> _tasksById = new Dictionary<string, CharacterTask>();
        /// <summary>
        /// Each character's list is what UpdateState receives to check sibling tasks, and its
        /// content decides AreCharacterTasksBuilt.
        /// </summary>
        private readonly Dictionary<string, List<CharacterTask>> _tasksByCharacterId = new Dictionary<string, List<CharacterTask>>();
        /// <summary>
        /// Its order after sorting decides which task goes into which slot, and Update scans it for
        /// the first Started task.
        /// </summary>
        private readonly List<CharacterTask> _tasksInProgress = new List<CharacterTask>();
        /// <summary>
        /// Shared by every entry point, and each entry point clears it before use; it is not
        /// readonly because it is passed by ref.
        /// </summary>
        private List<CharacterTask> _updatedCharacterTasks = new List<CharacterTask>();
        /// <summary>
        /// Snapshot iterated in UpdateCrossDependantCharacterTaskStates, because that loop appends
        /// to updatedTasks, which is often this same scratch list; iterating the list directly
        /// would throw on modification.
        /// </summary>
        private readonly List<CharacterTask> _crossDependantCharacterTasksTempList = new List<CharacterTask>();

        /// <summary>
        /// Character ids with a RequestCharacterTasks call still waiting for a reply.
        /// OnGameItemOverridesUpdated removes a single id, and OnError empties the whole list.
        /// </summary>
        private readonly List<string> _charactersWaitingResponse = new List<string>();

        private readonly CharacterTaskService _service;
        private readonly InventoryFacade _inventoryFacade;
        private readonly GlobalTimeFacade _globalTimeFacade;
        private readonly CharacterFacade _characterFacade;
        private readonly BuildingFacade _buildingFacade;
        private readonly InfoButtonFacade _infoButtonFacade;
        private readonly MobileFacade _mobileFacade;
        private readonly LocalizationService _localizationService;
        private readonly IMessageRouter _messageRouter;

        private readonly CharacterTaskListener _characterActionListener = new CharacterTaskListener();

        /// <summary>
        /// Matched to a task when the hash of the task Id appears in the recipe's ApplicableToHash;
        /// filled in the constructor.
        /// </summary>
        private readonly List<GIRecipeClaimAction> _claimRecipes = null;
        /// <summary>
        /// Level curve whose values are cumulative slot counts, read only by SetupTaskSlots.
        /// </summary>
        private readonly GILevelCurve _actionPointsCurve = null;
        private readonly List<GIRecipeInstantClaimAction> _speedUpRecipes = null;

        /// <summary>
        /// Guards ClaimCharacterTask only; StartCharacterTask and SpeedUpCharacterTask do not check
        /// it.
        /// </summary>
        private bool _semaphoreClaimReward;

        /// <summary>
        /// Raised from OnTaskClaimedSuccess, which is the success callback of the service call made
        /// in StartCharacterTask.
        /// </summary>
        public event Action OnTaskClaimedCallback = null;
        /// <summary>
        /// Raised from OnTaskClaimed, after the service answers a claim or speed-up with reward
        /// drops.
        /// </summary>
        public event Action OnTaskStartedCallback = null;
        public event Action OnTaskSlotsUpdated = null;
        public event Action OnCharacterTasksUpdated
        {
            add { _characterActionListener.OnCharacterTasksUpdated += value; }
            remove { _characterActionListener.OnCharacterTasksUpdated -= value; }
        }

        /// <summary>
        /// Example: 3 unlocked slots and 1 task in progress give 2.
        /// </summary>
        public int AvailableSlotsCount
        {
            get { return _unlockedSlotsCount - _tasksInProgress.Count; }
        }

        /// <summary>
        /// Expects at least one PlayerProgression game item, because playerProgressions[0] throws
        /// on an empty list. The slots must exist before the task seeding below, because the state
        /// pass writes tasks into TaskSlots.
        /// </summary>
        public CharacterTaskSystem(CharacterTaskService characterTaskService, InventoryFacade inventoryFacade, GameItemFacade gameItemFacade,
            GlobalTimeFacade globalTimeFacade, CharacterFacade characterFacade, BuildingFacade buildingFacade, InfoButtonFacade infoButtonFacade,
            MobileFacade mobileFacade, LocalizationService localizationService, IMessageRouter messageRouter)
        {
            _service = characterTaskService;
            _inventoryFacade = inventoryFacade;
            _globalTimeFacade = globalTimeFacade;
            _characterFacade = characterFacade;
            _buildingFacade = buildingFacade;
            _infoButtonFacade = infoButtonFacade;
            _mobileFacade = mobileFacade;
            _localizationService = localizationService;
            _messageRouter= messageRouter;

            _semaphoreClaimReward = false;

            List<GIPlayerProgression> playerProgressions = gameItemFacade
                .GetGameItemsByType<GIPlayerProgression>(GameItemType.PlayerProgression);
            _actionPointsCurve = gameItemFacade.GetGameItemById<GILevelCurve>(
                playerProgressions[0].ActionReference, GameItemType.Unknown);
            _claimRecipes = gameItemFacade.GetGameItemsByType<GIRecipeClaimAction>(GameItemType.RecipeClaimAction);
            _speedUpRecipes = gameItemFacade.GetGameItemsByType<GIRecipeInstantClaimAction>(GameItemType.RecipeInstantClaimAction);

            List<GIAction> actions = gameItemFacade.GetGameItemsByType<GIAction>(GameItemType.Action);
            // Example: an action whose workers are A and B is added to both the A list and the B
            // list.
            for(int i = 0, length = actions.Count; i < length; ++i)
            {
                GIAction action = actions[i];
                for (int j = 0, length2 = action.WorkerIdList.Count; j < length2; ++j)
                {
                    string workerId = action.WorkerIdList[j];
                    List<GIAction> list;
                    if (!_giActionsByCharacterId.TryGetValue(workerId, out list))
                    {
                        list = new List<GIAction>();
                        _giActionsByCharacterId.Add(workerId, list);
                    }
                    list.Add(action);
                }
            }

            SetupTaskSlots();

            _inventoryFacade.OnGameItemOverridesForCharacterUpdated += OnGameItemOverridesUpdated;
            _messageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessage);

            // Every existing Action item is applied first, and then a single forced pass settles
            // states, in-progress membership and slots for all of them together.
            long serverTime = _globalTimeFacade.ServerTime();
            List<PlayerItem> playerItemActions = _inventoryFacade.GetItemsByType<PlayerItem>(EPlayerItemType.Action);
            for(int i = 0, length = playerItemActions.Count; i < length; ++i)
            {
                UpdateCharacterTasksBasedOnPlayerItems(serverTime, playerItemActions[i],
                    ref _updatedCharacterTasks);
            }
            UpdateCrossDependantCharacterTaskStates(serverTime, _updatedCharacterTasks, true);

            // Update is called on every frame from here on; it throttles itself to one check per
            // second.
            EventProxy.OnUpdate.AddListener(Update);
        }

        /// <summary>
        /// Removes the three subscriptions made in the constructor when the object is finalized.
        /// </summary>
        ~CharacterTaskSystem()
        {
            _inventoryFacade.OnGameItemOverridesForCharacterUpdated -= OnGameItemOverridesUpdated;
            _messageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessage);
            EventProxy.OnUpdate.RemoveListener(Update);
        }

        /// <summary>
        /// Walks the curve in its enumeration order and adds slots until the count reaches each
        /// entry's value, passing the entry key to every new slot. Example: entries {1:2, 3:2, 5:3}
        /// add two slots with key 1, skip key 3, and add one slot with key 5.
        /// </summary>
        private void SetupTaskSlots()
        {
            int last = 0;
            int playerLevel = _inventoryFacade.PlayerExperience.Level;

            foreach (KeyValuePair<int, int> pair in _actionPointsCurve.LevelCurve)
            {
                // An entry that repeats the previous count adds nothing; a smaller count also adds
                // nothing, because the while condition is already false.
                if (last == pair.Value)
                {
                    continue;
                }

                while (TaskSlots.Count < pair.Value)
                {
                    TaskSlots.Add(new CharacterTaskSlot(pair.Key, playerLevel));
                }

                last = pair.Value;
            }

            UpdateUnlockedSlotsCount();
        }

        /// <summary>
        /// Runs when overrides for a character arrive, which is how the reply to
        /// RequestCharacterTasks comes back; clearing the waiting mark allows a later request for
        /// that character.
        /// </summary>
        private void OnGameItemOverridesUpdated(string characterId)
        {
            _charactersWaitingResponse.Remove(characterId);

            _updatedCharacterTasks.Clear();
            UpdateCharacterTasks(_globalTimeFacade.ServerTime(), characterId, true, _updatedCharacterTasks);
        }

        private void OnInventoryItemsMessage(InventoryItemsMessage obj)
        {
            long serverTime = _globalTimeFacade.ServerTime();

            // check to see if there is a progression update
            PlayerItemExperience experienceItem =
                obj.Items.Find(item => item.Type == EPlayerItemType.Experience) as PlayerItemExperience;
            if (experienceItem != null)
            {
                // Slots are updated before task states, so the unlocked count already reflects the
                // new level when tasks are placed into slots.
                UpdateTaskSlotsUnlocked(experienceItem);
            }

            _updatedCharacterTasks.Clear();
            for (int i = 0, length = obj.Items.Count; i < length; ++i)
            {
                PlayerItem item = obj.Items[i];
                if(item.Type == EPlayerItemType.Action)
                {
                    UpdateCharacterTasksBasedOnPlayerItems(serverTime, item, ref _updatedCharacterTasks);
                }

                // A house item makes every owner that exists in the inventory request its tasks
                // again; the waiting list in RequestCharacterTasks drops repeated requests for the
                // same owner.
                PlayerItemBuildingHouse playerItemHouse = obj.Items[i] as PlayerItemBuildingHouse;
                if (playerItemHouse != null)
                {
                    GIHouseBuilding gameItem = playerItemHouse.GetGameItem<GIHouseBuilding>();
                    for (int j = 0; j < gameItem.OwnerIds.Count; ++j)
                    {
                        string ownerId = gameItem.OwnerIds[j];
                        if (_inventoryFacade.GetItem(ownerId) != null)
                        {
                            RequestCharacterTasks(ownerId);
                        }
                    }
                }
            }

            if (obj.RemovedItemIds != null)
            {
                foreach (string removedItemId in obj.RemovedItemIds)
                {
                    CharacterTask task;
                    // Only removed ids that match a task id matter; the task loses its player item
                    // but stays registered.
                    if (_tasksById.TryGetValue(removedItemId, out task))
                    {
                        RemovePlayerItemFromCharacterTask(serverTime, task, ref _updatedCharacterTasks);
                    }
                }
            }

            // A single pass covers every task collected from added, changed and removed items.
            if (_updatedCharacterTasks.Count > 0)
            {
                UpdateCrossDependantCharacterTaskStates(serverTime, _updatedCharacterTasks, true);
            }
        }

        /// <summary>
        /// Orders tasks by ascending FinishTime, so the task that finishes first gets slot 0; equal
        /// times compare as 0, and List.Sort does not keep their original order.
        /// </summary>
        private static int RemainingTimeComparer(CharacterTask x, CharacterTask y)
        {
            if (x.FinishTime < y.FinishTime)
            {
                return -1;
            }

            if (x.FinishTime > y.FinishTime)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// SetPlayerLevel reports whether a slot changed, and the recount and the event happen only
        /// then.
        /// </summary>
        private void UpdateTaskSlotsUnlocked(PlayerItemExperience progressionItem)
        {
            bool taskSlotUpdated = false;
            for (int i = 0; i < TaskSlots.Count; i++)
            {
                if (TaskSlots[i].SetPlayerLevel(progressionItem.Level))
                {
                    taskSlotUpdated = true;
                }
            }

            if (taskSlotUpdated)
            {
                UpdateUnlockedSlotsCount();

                if(OnTaskSlotsUpdated != null)
                    OnTaskSlotsUpdated();
            }
        }

        /// <summary>
        /// Example: slots requiring levels 1, 1 and 5 at player level 3 give 2 unlocked slots.
        /// </summary>
        private void UpdateUnlockedSlotsCount()
        {
            int playerLevel = _inventoryFacade.PlayerExperience.Level;
            _unlockedSlotsCount = 0;
            for (int i = 0; i < TaskSlots.Count; i++)
            {
                if (TaskSlots[i].RequiredPlayerLevelToUnlock <= playerLevel)
                {
                    ++_unlockedSlotsCount;
                }
            }
        }

        /// <summary>
        /// Time.time until which Update skips its check, so the finish check runs at most once per
        /// second.
        /// </summary>
        private float _nextCheck;
        private void Update()
        {
            if (_tasksInProgress.Count <= 0)
            {
                return;
            }

            if (_nextCheck > Time.time)
            {
                return;
            }
            _nextCheck = Time.time + 1;

            long serverTime = _globalTimeFacade.ServerTime();
            // Only the first Started task in list order is checked, which is the earliest
            // finishing one while the list is sorted; other finished tasks are picked up on later
            // ticks.
            CharacterTask characterTask = _tasksInProgress.Find(task => task.CurrentState == CharacterTask.EState.Started);
            // A FinishTime of 0 or less is treated as having no finish time; a FinishTime later
            // than server time means the task is still running.
            if (characterTask == null || characterTask.FinishTime <= 0 || characterTask.FinishTime > serverTime)
            {
                return;
            }

            _updatedCharacterTasks.Clear();
            // The task is forced through UpdateState without its siblings; the pass that follows
            // then re-evaluates all of the character's tasks with the full list.
            characterTask.UpdateState(serverTime, null, true);
            _updatedCharacterTasks.Add(characterTask);
            UpdateCrossDependantCharacterTaskStates(serverTime, _updatedCharacterTasks, true);
        }

        /// <summary>
        /// Changes the task's local state first, so the UI sees it at once, and then sends the
        /// request. The character's tasks are refreshed against the current overrides before the
        /// service call is made.
        /// </summary>
        public void StartCharacterTask(CharacterTask characterTask)
        {
            if (characterTask.CurrentState != CharacterTask.EState.Startable)
            {
                Debug.LogWarning("Trying to start character task on " + characterTask.CurrentState + " state. " +
                                 characterTask.ToString());
                return;
            }

            characterTask.StartStart();

            _updatedCharacterTasks.Clear();
            _updatedCharacterTasks.Add(characterTask);
            UpdateCharacterTasks(_globalTimeFacade.ServerTime(), characterTask.CharacterId, false,
                _updatedCharacterTasks);
            // On success OnTaskClaimedSuccess raises the event and schedules the notification; on
            // failure OnError re-evaluates every task in progress.
            _service.StartCharacterTask(characterTask.CharacterId, characterTask.Id,
                () => OnTaskClaimedSuccess(characterTask), OnError);
        }

        private void OnTaskClaimedSuccess(CharacterTask characterTask)
        {
            if(OnTaskClaimedCallback != null)
                OnTaskClaimedCallback();

            ScheduleMobileNotification(characterTask, _globalTimeFacade.ServerTime());
        }

        private const string _notificationKeySuffix = "_name";
        /// <summary>
        /// The delay is the task's remaining seconds at serverTime, cast to int, and the text is
        /// the localized value of the character's game item name followed by "_name".
        /// </summary>
        private void ScheduleMobileNotification(CharacterTask characterTask, long serverTime)
        {
            CharacterDataInfo character = _characterFacade.GetCharacterByPlayerItemId(characterTask.CharacterId);
            _mobileFacade.ScheduleNotification(ELocalNotificationCategory.CharacterTaskComplete,
                (int) characterTask.GetRemainingTimeInSecs(serverTime),
                _localizationService.Localize(character.GameItem.Name + _notificationKeySuffix));
        }


        public void ClaimCharacterTask(CharacterTask characterTask)
        {
            if (characterTask.CurrentState != CharacterTask.EState.Claimable)
            {
                Debug.LogWarning("Trying to claim character task on " + characterTask.CurrentState + " state. " +
                                 characterTask.ToString());
                return;
            }
            // Only one claim can be waiting for the server at a time. The flag is cleared in
            // OnTaskClaimed and in OnError.
            if (_semaphoreClaimReward)
            {
                return;
            }
            // The recipe is the first one whose ApplicableToHash contains the hash of the task Id;
            // the same lookup finds speed-up recipes in GetSpeedUpRecipe.
            int taskIdHash = characterTask.Id.GetHashCode();
            GIRecipeClaimAction claimRecipe = _claimRecipes.Find(
                recipeModel => recipeModel.ApplicableToHash.Contains(taskIdHash));
            if (claimRecipe != null)
            {
                try
                {
                    characterTask.StartClaim();

                    _updatedCharacterTasks.Clear();
                    _updatedCharacterTasks.Add(characterTask);
                    UpdateCharacterTasks(_globalTimeFacade.ServerTime(), characterTask.CharacterId, false,
                        _updatedCharacterTasks);
                    _service.ClaimCharacterTask(characterTask, claimRecipe.Id, rewards => OnTaskClaimed(characterTask, rewards), OnError);
                    // The flag is set only after the service call returns without throwing, so an
                    // exception leaves claims unblocked.
                    _semaphoreClaimReward = true;
                }
                catch (Exception e)
                {
                    Debug.LogError("Error trying to claim character task. " + characterTask.ToString() + "\n" +
                                   e.ToString());
                }
            }
            else
            {
                Debug.LogError("ClaimCharacterTask: couldn't find a GIRecipeClaimAction for task. " +
                               characterTask.ToString());
            }
        }

        /// <summary>
        /// The cost is computed at the current server time, and a cost equal to the gem balance
        /// counts as affordable.
        /// </summary>
        public bool CanSpeedUpCharacterTask(CharacterTask characterTask)
        {
            return characterTask.GetSpeedUpCost(_globalTimeFacade.ServerTime()) <= _inventoryFacade.Currency.Gem;
        }

        /// <summary>
        /// Like StartCharacterTask, this changes local state before the request. If the task has no
        /// speed-up recipe, reading SpeedUpRecipe.Id throws, and the catch below logs it after the
        /// local state has already changed.
        /// </summary>
        public void SpeedUpCharacterTask(CharacterTask characterTask)
        {
            if (characterTask.CurrentState != CharacterTask.EState.Started)
            {
                Debug.LogWarning("Trying to speed up character task on " + characterTask.CurrentState + " state. " +
                                 characterTask.ToString());
                return;
            }

            try
            {
                characterTask.StartSpeedUp();
                _updatedCharacterTasks.Clear();
                _updatedCharacterTasks.Add(characterTask);
                UpdateCharacterTasks(_globalTimeFacade.ServerTime(), characterTask.CharacterId, false,
                    _updatedCharacterTasks);
                _service.SpeedUpCharacterTask(characterTask, characterTask.SpeedUpRecipe.Id,
                    rewards => OnTaskClaimed(characterTask, rewards), OnError);
            }
            catch (Exception e)
            {
                Debug.LogError("Error trying to speed up character task. " + characterTask.ToString() + "\n" +
                               e.ToString());
            }
        }

        /// <summary>
        /// Clears the claim guard first, so the event handlers can issue a new claim, and then
        /// broadcasts the drops along with the task's reward id and character id.
        /// </summary>
        private void OnTaskClaimed(CharacterTask characterTask, List<GIItemDropEntity> rewards)
        {
            _semaphoreClaimReward = false;
            if (OnTaskStartedCallback != null)
                OnTaskStartedCallback();

            _messageRouter.RaiseMessage(new CharacterRewardDropMessage(characterTask.RewardId, rewards, characterTask.CharacterId));
        }

        private void OnError()
        {
            // On failure every pending request is forgotten and all in-progress tasks are
            // re-evaluated.
            _semaphoreClaimReward = false;
            // Clearing every waiting mark lets GetCharacterTasks send its requests again after a
            // failure.
            _charactersWaitingResponse.Clear();
            _updatedCharacterTasks.Clear();
            _updatedCharacterTasks.AddRange(_tasksInProgress);
            UpdateCrossDependantCharacterTaskStates(_globalTimeFacade.ServerTime(), _updatedCharacterTasks, true);
        }

        /// <summary>
        /// Items that are not PlayerItemAction are ignored. A known task takes the new item and is
        /// reported only if SetPlayerItem says it changed. An unknown id creates a task with no
        /// override, under the item's PlayerCharacterId.
        /// </summary>
        private void UpdateCharacterTasksBasedOnPlayerItems(long serverTime, PlayerItem playerItem,
            ref List<CharacterTask> updatedTasks)
        {
            PlayerItemAction playerItemAction = playerItem as PlayerItemAction;
            if (playerItemAction == null)
            {
                return;
            }

            CharacterTask task;
            if (_tasksById.TryGetValue(playerItem.ItemId, out task))
            {
                if (!task.SetPlayerItem(serverTime, (PlayerItemAction) playerItem))
                {
                    // player item is the same
                    return;
                }
            }
            else
            {
                task = InstantiateCharacterTask(serverTime,
                    playerItemAction.GetGameItem<GIAction>(), null, playerItemAction,
                    playerItemAction.PlayerCharacterId);
            }

            if (updatedTasks != null)
            {
                updatedTasks.Add(task);
            }
        }

        private static readonly List<CharacterTask> _emptyList = new List<CharacterTask>();
        /// <summary>
        /// For each updated task, every task of the same character runs UpdateState with the full
        /// sibling list, and tasks whose state changes are appended to updatedTasks for dispatch.
        /// Tasks appended this way are not checked for in-progress membership in this call.
        /// </summary>
        private void UpdateCrossDependantCharacterTaskStates(long serverTime,
            List<CharacterTask> updatedTasks, bool forceUpdate = false)
        {
            bool taskInProgressUpdated = false;
            _crossDependantCharacterTasksTempList.Clear();
            _crossDependantCharacterTasksTempList.AddRange(updatedTasks);

            foreach (CharacterTask task in _crossDependantCharacterTasksTempList)
            {
                // This indexer does not fail for tasks made by InstantiateCharacterTask, because
                // that method always registers the character here.
                List<CharacterTask> characterTasks = _tasksByCharacterId[task.CharacterId];
                foreach (CharacterTask crossDependantTask in characterTasks)
                {
                    if (!crossDependantTask.UpdateState(serverTime, characterTasks, forceUpdate))
                    {
                        continue;
                    }

                    if (!updatedTasks.Contains(crossDependantTask))
                    {
                        updatedTasks.Add(crossDependantTask);
                    }
                }

                // Syncs membership with IsInProgressState; a task that becomes Claimable also
                // forces the slots to be refreshed, even when membership does not change.
                if (task.IsInProgressState && !_tasksInProgress.Contains(task))
                {
                    _tasksInProgress.Add(task);
                    taskInProgressUpdated = true;
                }
                else if (!task.IsInProgressState && _tasksInProgress.Contains(task))
                {
                    _tasksInProgress.Remove(task);
                    taskInProgressUpdated = true;
                }
                else if (task.CurrentState == CharacterTask.EState.Claimable)
                {
                    taskInProgressUpdated = true;
                }
            }

            if (taskInProgressUpdated)
            {
                if (_tasksInProgress.Count > 1)
                {
                    _tasksInProgress.Sort(RemainingTimeComparer);
                }

                bool taskSlotUpdated = false;
                // Every slot is assigned, because |= does not short-circuit. Example: 3 slots and
                // 2 tasks in progress give slot 0 the earliest task, slot 1 the next one, and slot
                // 2 null. Tasks beyond the slot count get no slot.
                for (int i = 0; i < TaskSlots.Count; i++)
                {
                    taskSlotUpdated |=
                        TaskSlots[i].SetTask(i < _tasksInProgress.Count ? _tasksInProgress[i] : null);
                }

                if (taskSlotUpdated && OnTaskSlotsUpdated != null)
                {
                    OnTaskSlotsUpdated();
                }
            }

            // Listeners receive every task collected, including those changed only through a
            // sibling's update.
            if (updatedTasks != null && updatedTasks.Count > 0)
            {
                _characterActionListener.DispatchCharacterTasksUpdated(updatedTasks);
            }
        }

        /// <summary>
        /// Registers the new task in both lookup maps. The character's name and house id come from
        /// looking up characterId as a game item id.
        /// </summary>
        private CharacterTask InstantiateCharacterTask(long serverTime,
            GIAction gameItem, GIAction gameItemOverride, PlayerItemAction playerItem, string characterId)
        {
            CharacterDataInfo characterInfo = _characterFacade.GetCharacterByGameItemId(characterId);
            CharacterTask task = new CharacterTask(gameItem, gameItemOverride, playerItem, characterId,
                serverTime, GetSpeedUpRecipe(gameItem.Id), _inventoryFacade.Currency.GemId,
                characterInfo.GameItem.Name, characterInfo.HouseId, _buildingFacade);
            _tasksById.Add(task.Id, task);

            List<CharacterTask> characterTasks;
            if (_tasksByCharacterId.TryGetValue(characterId, out characterTasks))
            {
                characterTasks.Add(task);
            }
            else
            {
                _tasksByCharacterId.Add(characterId, new List<CharacterTask> {task});
            }

            return task;
        }

        /// <summary>
        /// Returns null when no recipe lists the hash of the id; the error is logged, and the task
        /// is still created with a null recipe.
        /// </summary>
        private GIRecipeInstantClaimAction GetSpeedUpRecipe(string taskId)
        {
            int taskIdHash = taskId.GetHashCode();
            GIRecipeInstantClaimAction recipe = _speedUpRecipes.Find(
                recipeModel => recipeModel.ApplicableToHash.Contains(taskIdHash));
            if (recipe == null)
            {
                Debug.LogError("SpeedUpAction: couldn't find an instant claim action recipe for id = " + taskId);
            }

            return recipe;
        }

        /// <summary>
        /// Returns true when the task list still has to be built from actions: either there is no
        /// entry, and characterTasks is null, or the list holds one task that is in progress, such
        /// as one created from a player item alone. The &amp;&amp; binds before the ||.
        /// </summary>
        private bool AreCharacterTasksBuilt(string characterId, out List<CharacterTask> characterTasks)
        {
            return !_tasksByCharacterId.TryGetValue(characterId, out characterTasks) ||
                   characterTasks.Count == 1 && characterTasks[0].IsInProgressState;
        }

        /// <summary>
        /// All callers pass a non-null list, which both branches add to. A list still to be built
        /// gets a task for every action of the character, and an existing list only has its
        /// overrides refreshed.
        /// </summary>
        private void UpdateCharacterTasks(long serverTime, string characterId, bool forceUpdate,
            List<CharacterTask> updatedTasks = null)
        {
            Dictionary<string, GIModel> gameItemOverrideById = _inventoryFacade.GetGameItemOverrides();

            List<CharacterTask> characterTasks;
            if (AreCharacterTasksBuilt(characterId, out characterTasks))
            {
                if (characterTasks == null)
                {
                    characterTasks = new List<CharacterTask>();
                    _tasksByCharacterId.Add(characterId, characterTasks);
                }

                List<GIAction> actions = _giActionsByCharacterId[characterId];
                foreach (GIAction giAction in actions)
                {
                    GIModel gameItemOverride;
                    // An action with no override passes null to SetGameItemOverride, so a
                    // previously set override is replaced with null.
                    gameItemOverrideById.TryGetValue(giAction.Id, out gameItemOverride);
                    CharacterTask task;
                    if (_tasksById.TryGetValue(giAction.Id, out task))
                    {
                        // An existing task, for example one made from a player item, is reused,
                        // and it is added to updatedTasks only when its override changed.
                        if (!task.SetGameItemOverride(serverTime, gameItemOverride as GIAction))
                        {
                            // override is the same
                            continue;
                        }
                    }
                    else
                    {
                        task = InstantiateCharacterTask(serverTime, giAction, gameItemOverride as GIAction, null,
                            characterId);
                    }

                    updatedTasks.Add(task);
                }
            }
            else
            {
                foreach (CharacterTask task in characterTasks)
                {
                    GIModel gameItemOverride;
                    gameItemOverrideById.TryGetValue(task.Id, out gameItemOverride);
                    if (!task.SetGameItemOverride(serverTime, gameItemOverride as GIAction))
                    {
                        // override is the same
                        continue;
                    }

                    updatedTasks.Add(task);
                }
            }

            // The state pass runs only if some task was created or its override changed.
            if (updatedTasks.Count > 0)
            {
                UpdateCrossDependantCharacterTaskStates(serverTime, updatedTasks, forceUpdate);
            }
        }

        private void RemovePlayerItemFromCharacterTask(long serverTime, CharacterTask task,
            ref List<CharacterTask> updatedTasks)
        {
            // Nothing is added when clearing the player item changes nothing, or when the task is
            // already listed, which keeps updatedTasks free of duplicates.
            if (!task.SetPlayerItem(serverTime, null) || updatedTasks.Contains(task))
            {
                return;
            }

            updatedTasks.Add(task);
        }

        /// <summary>
        /// Returns the live list, or a shared static empty list that callers must not modify. An
        /// unbuilt character also triggers a request, and its tasks arrive later through
        /// OnGameItemOverridesUpdated and the OnCharacterTasksUpdated event.
        /// </summary>
        public List<CharacterTask> GetCharacterTasks(string characterId)
        {
            List<CharacterTask> characterTasks;
            if (AreCharacterTasksBuilt(characterId, out characterTasks))
            {
                RequestCharacterTasks(characterId);
            }
            return characterTasks ?? _emptyList;
        }

        /// <summary>
        /// At most one request per character is pending at a time; the mark is cleared by the
        /// override reply or by OnError.
        /// </summary>
        private void RequestCharacterTasks(string characterId)
        {
            if (_charactersWaitingResponse.Contains(characterId))
            {
                return;
            }

            _charactersWaitingResponse.Add(characterId);
            _service.RequestCharacterTasks(characterId);
        }

        /// <summary>
        /// With a null or empty RewardId nothing is requested, and onRewardsReceived is never
        /// called.
        /// </summary>
        public void RequestRewards(CharacterTask characterTask, Action<RewardInfoList> onRewardsReceived)
        {
            if (string.IsNullOrEmpty(characterTask.RewardId))
            {
                return;
            }
            _infoButtonFacade.GetRewardInfo(characterTask.RewardId, onRewardsReceived, null);
        }

        /// <summary>
        /// These four methods only forward to _characterActionListener, which keeps callbacks per
        /// task id and per character id.
        /// </summary>
        public void AddCharacterTaskListener(string characterTaskId, Action callback)
        {
            _characterActionListener.AddCharacterTaskListener(characterTaskId, callback);
        }

        public void AddCharacterTasksListener(string characterId, Action callback)
        {
            _characterActionListener.AddCharacterTasksListener(characterId, callback);
        }

        public void RemoveCharacterTaskListener(string characterTaskId, Action callback)
        {
            _characterActionListener.RemoveCharacterTaskListener(characterTaskId, callback);
        }

        public void RemoveCharacterTasksListener(string characterId, Action callback)
        {
            _characterActionListener.RemoveCharacterTasksListener(characterId, callback);
        }
    }
}
