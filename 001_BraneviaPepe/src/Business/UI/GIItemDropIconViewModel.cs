/*
 * Shows one level-up reward drop as an icon, on top of the generic game-item icon. SetData accepts
 * only a LevelUpRewardDrop. An action-points drop is drawn directly from its icon and its before
 * and after point values. Any other drop is looked up as a game item and passed to the base class.
 * OnShow lets the base fill its bindings first and may then replace the text with the drop amount,
 * and a card click raises a tooltip message for the dropped item.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class GIItemDropIconViewModel : GIModelIconViewModel
    {
        public bool ShowNameAsQuantity;
        private AssetFacade _asset;
        private GameItemFacade _gameItem;

        public PropertyBinding<bool> ShowActionPoints;
        public PropertyBinding<int> CurrentActionPoints;
        public PropertyBinding<int> NextActionPoints;
        public PropertyBinding<bool> IsSpecialDrop;
        

        private GIItemDropEntity _itemDropEntity;

        public GIItemDropIconViewModel()
        {
        }

        /// <summary>
        /// Runs at the start of each SetData call, so both facades are resolved before this class
        /// uses them.
        /// </summary>
        void Initialize()
        {
            _asset = ServiceFactory.Instance.Resolve<AssetFacade>();
            _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>();
        }

        public override void SetData(object data)
        {
            Initialize();
            
            //we only support LevelUpRewardDrop
            var drop = data as LevelUpRewardDrop;
            if (drop != null)
            {
                _itemDropEntity = drop.ItemDropEntity;
                IsSpecialDrop.Value = _itemDropEntity.IsSpecialDrop;
                
                //special case, action points
                ShowActionPoints.Value = _itemDropEntity.ItemId == "action_points";
                if (ShowActionPoints.Value)
                {
                    //set the correct icon
                    Icon.Value = _asset.GetGameItemSetupIconById(_itemDropEntity.ItemId, AssetFacade.EIconType.Regular);

                    // Point values and the zero text are set only when the level-up changed the
                    // action points; otherwise those bindings keep their earlier values.
                    if (drop.Message.PreviousActionPoints != drop.Message.CurrentActionPoints)
                    {
                        CurrentActionPoints.Value = drop.Message.PreviousActionPoints;
                        NextActionPoints.Value = drop.Message.CurrentActionPoints;
                        Text.Value = "0";
                    }

                    // Clearing the model makes the base OnShow return early, so it neither
                    // overwrites the icon set here nor reuses a model from an earlier SetData.
                    _giModel = null;
                }
                else
                {
                    base.SetData(_gameItem.GetGameItemById(_itemDropEntity.ItemId, GameItemType.Unknown));
                }
            }
            else
            {
                Debug.LogWarning("data is not an instance of LevelUpRewardDrop!",this);
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_itemDropEntity == null)
            {
                return;
            }

            // Runs after base.OnShow, so the amount replaces the name-based text the base wrote;
            // an amount of 5, for example, shows "5".
            if (ShowNameAsQuantity)
            {
                Text.Value = _itemDropEntity.Amount.ToString();
            }
        }

        public void OnCardClick(RectTransform clickedRect)
        {
            var gameItem = _gameItem.GetGameItemById(_itemDropEntity.ItemId, GameItemType.Unknown);

            if (gameItem != null)
            {
                MessageRouter.RaiseMessage(new ShowRewardTooltipMessage(clickedRect, gameItem));
            }
        }
    }
}
