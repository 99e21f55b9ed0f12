/*
 * Places a notification canvas over one house. The canvas shows only when the shared
 * HousesNotificationFacade reports notifications on and at least one of the house's possible
 * residents is unlocked. Initialize must be called with the house id and transform, and until then
 * every state change just hides the canvas. OnEnable and OnDisable pair the subscriptions to
 * facade events and inventory messages. An inventory update for a possible resident rebuilds the
 * unlocked list on the next frame, which re-evaluates visibility. The canvas is registered with
 * CityBuilderObjectCulling while visible and unregistered when hidden.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.CityBuilder;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.BuildingPopup
{
    public class HouseNotificationViewModel : ViewModel
    {
        public PropertyBinding<List<CharacterDataInfo>> Characters;
        
        private readonly LazyObject<HousesNotificationFacade> _housesNotificationFacade;
        
        private Canvas _canvas;
        private GIHouseBuilding _giHouseBuilding;
        /// <summary>
        /// Holds every character that can live in this house, unlocked or not; it is loaded once in
        /// UpdateCharactersList and never reloaded.
        /// </summary>
        private List<CharacterDataInfo> _possibleResidents;
        private Transform _houseTransform;
        /// <summary>
        /// The offset added to the house position when centering; it starts as (1, 11, 1) from the
        /// constructor and can be set in the inspector.
        /// </summary>
        [SerializeField]
        private Vector3 _desiredPositionOffset;

        /// <summary>
        /// Set by Initialize only after a non-empty house id, and checked by
        /// OnNotificationStateChange before any other visibility rule.
        /// </summary>
        private bool _initialized;
        
        public HouseNotificationViewModel()
        {
            _housesNotificationFacade = new LazyObject<HousesNotificationFacade>(ServiceFactory.Instance.Resolve<HousesNotificationFacade>);
            _desiredPositionOffset = new Vector3(1f, 11f, 1f);
        }

        protected override void Awake()
        {
            base.Awake();
            _canvas = GetComponent<Canvas>();
        }

        private void OnEnable()
        {
            // The touch camera is assigned only when no camera is set, so a camera assigned
            // elsewhere is kept.
            if (_canvas.worldCamera == null)
            {
                _canvas.worldCamera = TouchCamera.TouchCameraInst.TargetCamera;
            }
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdated);
            
            // The current state is applied once before subscribing, because the change event only
            // reports later changes.
            OnNotificationStateChange(_housesNotificationFacade.Value.IsShowingNotification);
            _housesNotificationFacade.Value.OnNotificationStateChanged += OnNotificationStateChange;
            _housesNotificationFacade.Value.OnWiggleHouseNotification += OnWiggleHouseNotification;
        }
        
        private void OnDisable()
        {
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdated);
            _housesNotificationFacade.Value.OnNotificationStateChanged -= OnNotificationStateChange;
            _housesNotificationFacade.Value.OnWiggleHouseNotification -= OnWiggleHouseNotification;
        }
        
        /// <summary>
        /// The checks run in this order: no canvas does nothing, not initialized hides, a missing
        /// house transform destroys this popup, and an inactive house hides. Otherwise the facade
        /// flag is combined with having an unlocked resident. For example, a true flag with all
        /// residents locked gives a hidden canvas that is unregistered from culling.
        /// </summary>
        private void OnNotificationStateChange(bool shouldShow)
        {
            if (_canvas == null)
            {
                return;
            }
            
            if (!_initialized)
            {
                _canvas.enabled = false;
                return;
            }

            // A destroyed Unity transform compares equal to null, so the popup removes itself once
            // its house is gone.
            if (_houseTransform == null)
            {
                Destroy(gameObject);
                return;
            }

            if (!_houseTransform.gameObject.activeInHierarchy)
            {
                _canvas.enabled = false;
                return;
            }

            if (shouldShow)
            {
                var isAnyUnlocked = false;
                for (int i = 0; i < _possibleResidents.Count; ++i)
                {
                    if (_possibleResidents[i].Unlocked)
                    {
                        isAnyUnlocked = true;
                    }
                }

                if (!isAnyUnlocked)
                {
                    shouldShow = false;
                }
            }
            
            _canvas.enabled = shouldShow;

            if (shouldShow)
            {
                CentralizePopupOnHouse();
                CityBuilderObjectCulling.Instance.RegisterCanvas(_canvas);
            }
            else
            {
                CityBuilderObjectCulling.Instance.UnregisterCanvas(_canvas);
            }
        }

        /// <summary>
        /// On a null or empty id it returns without changing state, leaving the popup uninitialized
        /// and hidden. The transform and _initialized are set before the list update so that the
        /// update can evaluate visibility and position.
        /// </summary>
        public void Initialize(string houseId, Transform houseTransform)
        {
            if (string.IsNullOrEmpty(houseId))
            {
                Debug.LogErrorFormat("[{0}.Initialize] Invalid house id: '{1}'", nameof(HouseNotificationViewModel), houseId);
                return;
            }
            
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _houseTransform = houseTransform;
            _giHouseBuilding = gameItemFacade.GetGameItemById<GIHouseBuilding>(houseId, GameItemType.Unknown);
            _initialized = true;
            UpdateCharactersList();
            CentralizePopupOnHouse();
        }
        
        private void OnInventoryUpdated(InventoryItemsMessage msg)
        {
            foreach (var item in msg.Items)
            {
                // One call is queued per matching item, so a message naming several residents
                // schedules several rebuilds.
                if (item.Type == EPlayerItemType.Character &&
                    _possibleResidents.Exists(c => c.GameItem.Id == item.ItemId))
                {
                    EventProxy.InvokeNextFrame(() => UpdateCharactersList());
                }
            }
        }

        [ContextMenu("TriggerWiggle")]
        private void OnWiggleHouseNotification()
        {
            
        }

        [ContextMenu(nameof(CentralizePopupOnHouse))]
        private void CentralizePopupOnHouse()
        {
            if(_houseTransform != null)
            {
                transform.position = _houseTransform.position + _desiredPositionOffset;
            }
        }

        [ContextMenu(nameof(UpdateCharactersList))]
        private void UpdateCharactersList()
        {
            var deckFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
            if (_possibleResidents == null)
            {
                // Loaded only on the first call, and it needs Initialize to have set
                // _giHouseBuilding.
                _possibleResidents = deckFacade.GetCollectableCharactersByGameItemId(_giHouseBuilding.OwnerIds);
            }
            
            // The bound list is reused when present, cleared and refilled, then assigned back to
            // the binding.
            var characters = Characters.Value ?? new List<CharacterDataInfo>();
            characters.Clear();
            foreach (var character in _possibleResidents)
            {
                if (character.Unlocked)
                {
                    characters.Add(character);
                }
            }
            
            Characters.Value = characters;
            // Visibility is re-evaluated because the set of unlocked residents may have changed.
            OnNotificationStateChange(_housesNotificationFacade.Value.IsShowingNotification);
        }
    }
}
