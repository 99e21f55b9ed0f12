using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Gacha;
using Branevia.Pepe.Business.UI.CityPrizes;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
    /// <summary>
    /// The wheel that the gacha screen shows (the wheel's prefab, which GachaWheelSpawner loads and gives its GIGacha):
    /// its wedges (RouletteOptionsBinding), its spin from the spin's start to the drop's wedge (RouletteBehaviorBinding,
    /// which calls OnSpinEnd as the wheel stops) and the prize that the drop gives, handed to its prize item view, a
    /// character's pieces to their own, as the city's prizes are.
    /// </summary>
    public class GachaWheelViewModel : ViewModel
    {
        [SerializeField] private CityPrizeGenericItemViewModel _prize;
        [SerializeField] private CityPrizeGenericItemViewModel _characterPiecePrize;

        public PropertyBinding<List<GachaWedge>> Wedges;
        public PropertyBinding<RouletteBehavior> Roulette;

        /// <summary>The drop whose prize the wheel shows once it stops on the drop's wedge.</summary>
        private GachaDropMessage _drop;

        public override void SetData(object data)
        {
            var gacha = data as GIGacha;
            Wedges.Value = gacha != null ? gacha.GachaWedges : null;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            MessageRouter.AddListener<GachaSpinMessage>(OnGachaSpin);
            MessageRouter.AddListener<GachaDropMessage>(OnGachaDrop);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            MessageRouter.RemoveListener<GachaSpinMessage>(OnGachaSpin);
            MessageRouter.RemoveListener<GachaDropMessage>(OnGachaDrop);
            // Put away before it stopped (another wheel chosen, the screen left), the wheel shows no prize: the top bar
            // takes the drop's amount at once.
            if (_drop != null)
            {
                MessageRouter.RaiseMessage(new HUDInfoConfirmationMessage(DroppedItem()) { Amount = _drop.Amount });
                _drop = null;
            }
        }

        private void OnGachaSpin(GachaSpinMessage message)
        {
            Roulette.Value = new RouletteBehavior { SpinStatus = GachaFacade.ESpinStatus.Accepted };
        }

        private void OnGachaDrop(GachaDropMessage drop)
        {
            // A failed spin has no wedge: the wheel stops where it is.
            if (!drop.Success)
            {
                MessageRouter.RaiseMessage(new GachaResetMessage());
                return;
            }

            _drop = drop;
            WedgeDropFeedbackConfig feedback = ServiceFactory.Instance.Resolve<GachaFacade>().GetLatestDropFeedbackConfig();
            Roulette.Value = new RouletteBehavior
            {
                SpinStatus = GachaFacade.ESpinStatus.Ready,
                Result = drop.Index,
                Behavior = feedback != null ? feedback.GachaBehavior : null
            };
        }

        public void OnSpinEnd()
        {
            CityPrizeGenericItemViewModel prize = _drop.ItemType == GameItemType.CharacterPiece ? _characterPiecePrize : _prize;
            prize.SetReward(new GIItemDropEntity(_drop.ItemId, _drop.Amount, _drop.IsSpecialDrop));
            // The top bar held the dropped item's amount from the drop on (GachaController's preview): that preview ends
            // here, and the prize item's hit adds the amount, or this end where the prize counts it as another type (a
            // ticket as a material).
            var end = new HUDInfoConfirmationMessage(DroppedItem());
            if (prize.GetComponentInChildren<UIRewardFollowReference>(true).Type != end.PreviewType) end.Amount = _drop.Amount;
            MessageRouter.RaiseMessage(end);
            _drop = null;
        }

        private GIModel DroppedItem()
        {
            return ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_drop.ItemId);
        }
    }
}
