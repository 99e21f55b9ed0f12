/*
 * Wraps the mission service so gameplay code can list a character's missions, start them, speed
 * them up with gems and claim their rewards. Service events are republished unchanged on the
 * message router. Claim results are the exception: they also raise a reward preview and release
 * the claim guard. A registered tutorial mission is shown for its character in place of inventory
 * actions until it reaches Rewarded. A claim sets a flag once its request is sent, and later
 * claims are ignored until the claim or error event clears that flag.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TutorialV2.FakeItems;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Util;
using Frictionless;
using MessageRouter = Branevia.Messaging.MessageRouter;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class MissionSystemFacade
    {
        private readonly IMissionService _service;
        private readonly InventoryFacade _inventory;
        private readonly GameItemFacade _gameItem;
        /// <summary>
        /// Tutorial mission set through RegisterAvailableMission. It is returned in place of
        /// inventory actions for its character and dropped once it is found Rewarded.
        /// </summary>
        private TutorialMissionOverride _tutorialMission;
        /// <summary>
        /// True while a claim request is outstanding. It is set after ClaimPlayerActionReward is
        /// sent and cleared by the claim-reward or error listener.
        /// </summary>
        private bool _semaphoreClaimReward;
        
        public MissionSystemFacade()
        {
            _service = ServiceFactory.Instance.Resolve<ClientServices>().Get<IMissionService>();
            _inventory= ServiceFactory.Instance.Resolve<InventoryFacade>();
            _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _semaphoreClaimReward = false;
            _service.OnListDrawnActions += OnListDrawnActions;
            _service.OnReadAction += OnReadActionsListener;
            _service.OnReadPlayerAction += OnReadPlayerActionsListener;
            _service.OnSpeedUp += OnSpeedUpListener;
            _service.OnClaimPlayerActionReward += OnClaimPlayerActionRewardListener;
            _service.OnStartAction += OnStartActionListener;
            _service.OnError += OnErrorListener;
        }

        /// <summary>
        /// The finalizer detaches the handlers that the constructor attached.
        /// </summary>
        ~MissionSystemFacade()
        {
            _service.OnListDrawnActions -= OnListDrawnActions;
            _service.OnReadAction -= OnReadActionsListener;
            _service.OnReadPlayerAction -= OnReadPlayerActionsListener;
            _service.OnSpeedUp -= OnSpeedUpListener;
            _service.OnClaimPlayerActionReward -= OnClaimPlayerActionRewardListener;
            _service.OnStartAction -= OnStartActionListener;
            _service.OnError -= OnErrorListener;
        }

        /// <summary>
        /// Picks the missions for a character in three tiers. First comes a pending tutorial
        /// mission, then action items the player owns for playerCharacterId. Otherwise it returns
        /// every available action template whose worker list contains characterId.
        /// </summary>
        public List<PlayerAction> GetCharacterActions(string characterId, string playerCharacterId)
        {
            
            if (_tutorialMission != null)
            {
                if (_tutorialMission.CharacterId == playerCharacterId)
                {
                    if (_tutorialMission.Status != EMissionActionStatus.Rewarded)
                    {
                        return new List<PlayerAction>{ _tutorialMission };
                    }

                    // A rewarded tutorial mission is cleared here, so this call and later calls
                    // fall through to the inventory.
                    _tutorialMission = null;
                }
            }
            
            // Each owned item is paired with its definition. The as-cast yields null if the item
            // id resolves to something other than a GIAction.
            var playerActions = _inventory.GetItemsByType(EPlayerItemType.Action).Cast<PlayerItemAction>()
                .Where(i => i.PlayerCharacterId == playerCharacterId).ToList();

            if (playerActions.Count > 0)
            {
                return playerActions.Select(i =>
                    new PlayerAction(i, _gameItem.GetGameItemById(i.ItemId, GameItemType.Unknown) as GIAction))
                    .ToList();
            }
            
            // A template must appear in the inventory's available list and also name characterId
            // among its workers.
            var availableActions = _inventory.GetAvailableActions();
            var actionList = _gameItem.GetGameItemsByType(GameItemType.Action).Cast<GIAction>().Where(
                i => availableActions.Exists

                    (a => a.Equals(i.Id))).Where(i => i.WorkerIdList.Contains(characterId))
                
                .ToList();
            
            // One placeholder item, holding only the player character id, is shared by every
            // returned template action.
            var playerActionItem = new PlayerItemAction
            {
                PlayerCharacterId = playerCharacterId
            };
            
            return actionList.Select(i => new PlayerAction
                (playerActionItem, i)).ToList();
        }

        /// <summary>
        /// Sends a claim using the first RecipeClaimAction whose ApplicableToHash contains the
        /// action's GameItem.HashId. Returns at once while an earlier claim is still pending.
        /// </summary>
        public void CollectPlayerActionReward(PlayerAction pPlayerAction)
        {
            if (_semaphoreClaimReward)
            {
                return;
            }
            var recipeClaimAction = _gameItem.GetGameItemsByType(GameItemType.RecipeClaimAction);
            GIRecipeClaimAction recipe = null;
            foreach (var gameItem in recipeClaimAction)
            {
                if (gameItem is GIRecipeClaimAction)
                {
                    var giRecipeClaimAction = gameItem as GIRecipeClaimAction;
                    if (giRecipeClaimAction.ApplicableToHash.Contains(pPlayerAction.GameItem.HashId))
                    {
                        recipe = giRecipeClaimAction;
                        break;
                    }
                }
            }

            // The guard is set only when a request is actually sent, so a missing recipe leaves
            // later claims possible.
            if (recipe != null)
            {
                _service.ClaimPlayerActionReward(pPlayerAction, recipe.Id);
                _semaphoreClaimReward = true;
            }
            else
            {
                DebugLog.Error("CollectPlayerActionReward: couldn't find a claim action recipe!");
            }
        }   

        /// <summary>
        /// Returns the first instant-claim recipe whose ApplicableToHash contains
        /// actionId.GetHashCode(). Returns null and logs a warning when none matches.
        /// </summary>
        public GIRecipeInstantClaimAction GetSpeedUpRecipe(string actionId)
        {
            var recipeSpeedUp = _gameItem.GetGameItemsByType(GameItemType.RecipeInstantClaimAction);
            GIRecipeInstantClaimAction recipe = null;
            foreach (var gameItem in recipeSpeedUp)
            {
                if (gameItem is GIRecipeInstantClaimAction)
                {
                    var giRecipeInstantClaimAction = gameItem as GIRecipeInstantClaimAction;
                    if (giRecipeInstantClaimAction.ApplicableToHash.Contains(actionId.GetHashCode()))
                    {
                        recipe = giRecipeInstantClaimAction;
                        break;
                    }
                }
            }
            
            if (recipe == null)
            {
                DebugLog.Warning("SpeedUpAction: couldn't find an instant claim action recipe!");
            }

            return recipe;
        }

        /// <summary>
        /// Returns true only when the speed-up request is sent. If SpeedUpGem is above the player's
        /// gem balance, the store is opened for the recipe and false is returned. For example, a
        /// cost of 10 against 6 gems goes to the store, while a cost of 6 against 6 is sent.
        /// </summary>
        public bool SpeedUpAction(PlayerAction pPlayerAction, GIRecipe pRecipe)
        {
            // Both ids must be non-empty. Otherwise nothing is sent and an error is logged.
            if (!string.IsNullOrEmpty(pPlayerAction.PlayerActionId) && !string.IsNullOrEmpty(pRecipe.Id))
            {
                var storeLink = ServiceFactory.Instance.Resolve<Business.Gameplay.StoreLink.StoreLinkFacade>();
                if (pPlayerAction.SpeedUpGem > _inventory.Currency.Gem)
                {
                    storeLink.LinkToStore(pRecipe);
                    return false;
                }
                _service.SpeedUpPlayerAction(pPlayerAction, pRecipe.Id);
                return true;
            }

            DebugLog.Error("SpeedUpAction: couldn't find an instant claim action recipe!");

            return false;
        }

        /// <summary>
        /// Finds the character by the mission's CharacterId and raises a collect-prize message that
        /// pairs that character's player item with the mission.
        /// </summary>
        private void PreviewReward(PlayerAction pMission)
        {
            var playerItemCharacter = ServiceFactory.Instance.Resolve<Business.Gameplay.IntegrationFacade.CharacterFacade>().GetCharacterByPlayerItemId(pMission.CharacterId).PlayerItem;
            MessageRouter.RaiseMessage(new Business.UI.UIMessages.CharacterCollectPrizeMessage{ CharacterItem = playerItemCharacter, Action = pMission });
        }

        public void StartPlayerAction(PlayerAction pPlayerAction)
        {
            // Tutorial missions run locally through Start. All other actions go to the service.
            var tutorialMission = pPlayerAction as TutorialMissionOverride;
            if (tutorialMission != null)
            {
                tutorialMission.Start();
            }
            else
            {
                _service.StartAction(pPlayerAction);
            }
        }

        public void RegisterAvailableMission(TutorialMissionOverride tutorialMission)
        {
            // A new tutorial mission replaces the stored one only if none is stored or the stored
            // one is already Rewarded.
            if (_tutorialMission == null || _tutorialMission.Status == EMissionActionStatus.Rewarded) _tutorialMission = tutorialMission;
        }

        private void OnErrorListener(MissionErrorEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
            // Clearing the guard after an error lets the player retry a claim.
            _semaphoreClaimReward = false;
        }

        /// <summary>
        /// These listeners republish each service event unchanged on the message router.
        /// </summary>
        private void OnListDrawnActions(MissionListDrawnActionsEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
        }

        private void OnReadActionsListener(MissionReadActionEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
        }

        private void OnReadPlayerActionsListener(MissionReadPlayerActionEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
        }

        private void OnStartActionListener(MissionStartActionEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
        }

        private void OnSpeedUpListener(MissionSpeedUpEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
        }

        private void OnClaimPlayerActionRewardListener(MissionClaimRewardEvent evt)
        {
            MessageRouter.RaiseMessage(evt);
            // The preview is raised after the event is republished. The guard is released last, so
            // another claim can then be sent.
            PreviewReward(evt.PlayerAction);
            _semaphoreClaimReward = false;
        }
    }
}
