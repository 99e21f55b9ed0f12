/*
 * Builds a tutorial-only mission action that mimics a real one. It fills the inherited PlayerItem
 * and GameItem from the mission data, from the named character in the player's inventory and from
 * the tutorial step's reward. Its timing is fixed: remaining time and duration both return the
 * configured seconds, and the speed-up costs nothing and claims the reward at once. Start moves
 * the status from New to Started, and ClaimReward moves it to Rewarded; each raises a message
 * through MessageRouter.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.FakeItems
{
    public class TutorialMissionOverride : PlayerAction
    {
        private readonly int _time;
        private readonly PlayerItemCharacter _charPlayerItem;

        public TutorialMissionOverride(
            MissionDataTransport data)
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            var playerInventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

            var charGameItem = gameItemFacade.GetGameItemByName(data.CharacterItemName, GameItemType.Character) as GICharacter;
            // Null when either the character game item or the player's copy of it is not found;
            // the constructor then uses an empty character id.
            _charPlayerItem = charGameItem != null
                ? playerInventory.GetItem(charGameItem.Id) as PlayerItemCharacter
                : null;

            // Both ids derive from the character name; for example, CharacterItemName "Knight"
            // gives "tutorial_mission_Knight".
            PlayerItem.PlayerItemId = "tutorial_mission_" + data.CharacterItemName;
            PlayerItem.ItemId = "tutorial_mission_" + data.CharacterItemName;
            PlayerItem.Quantity = 1;

            PlayerItem.PlayerCharacterId = _charPlayerItem != null ? _charPlayerItem.PlayerItemId : string.Empty;
            PlayerItem.IsTutorialItem = true;

            var tutorial = gameItemFacade.GetGameItemByName(
                data.StepRewardRef,
                GameItemType.TutorialStep) as GITutorialStep;
            // Rewards are set only when the step exists and names a reward that resolves;
            // otherwise Rewards keeps its prior value.
            if (tutorial != null && !string.IsNullOrEmpty(tutorial.RewardReference))
            {
                GameItem.RewardReference = gameItemFacade.GetGameItemById(
                    tutorial.RewardReference,
                    GameItemType.Reward) as GIReward;
                if (GameItem.RewardReference != null)
                {
                    // Creates one drop per guaranteed item, using its minimum quantity. Select is
                    // lazy, so the sequence is rebuilt each time Rewards is enumerated.
                    Rewards = GameItem.RewardReference.GuaranteedItems.Select(
                        i => new GIItemDropEntity(i.GameItem.Id, i.Min, false));
                }
            }

            // The character id is added even when it is empty, so this constructor always adds one
            // entry to the worker list.
            if (GameItem.WorkerIdList == null)
            {
                GameItem.WorkerIdList = new List<string> { PlayerItem.PlayerCharacterId };
            }
            else
            {
                GameItem.WorkerIdList.Add(PlayerItem.PlayerCharacterId);
            }

            GameItem.ActionAllocationPointsCost = 1;
            GameItem.Id = PlayerItem.ItemId;
            GameItem.Name = data.MissionName.ToUpper();
            _time = data.Time;

            Status = EMissionActionStatus.New;
        }

        public override int SpeedUpGem
        {
            get
            {
                return 0;
            }
        }

        public override float RemainingTimeInSecs
        {
            get
            {
                // Returns the full configured time rather than a countdown, so the mission always
                // shows all its time left.
                return _time;
            }
        }

        public override long DurationInSecs
        {
            get
            {
                return _time;
            }
        }

        public override string PlayerActionId
        {
            get
            {
                return PlayerItem.PlayerItemId;
            }
        }

        public override string CharacterId
        {
            get
            {
                return PlayerItem.PlayerCharacterId;
            }
        }

        public override void ClaimReward()
        {
            Status = EMissionActionStatus.Rewarded;

            MessageRouter.RaiseMessage(new CharacterCollectPrizeMessage()
                                        {
                                            CharacterItem = _charPlayerItem,
                                            Action = this
                                        });
        }

        /// <summary>
        /// Finishes at once by claiming the reward, costs 0 gems and always returns true.
        /// </summary>
        public override bool SpeedUp()
        {
            ClaimReward();
            return true;
        }

        public void Start()
        {
            Status = EMissionActionStatus.Started;
            MessageRouter.RaiseMessage(new MissionStartActionEvent() { PlayerAction = this });
        }
    }
}
