/*
 * Drives the full-screen crate popup. It shows a 3D crate model, lets the player send it to the
 * header, open it, open it instantly or discard it, and picks the UI state to return to on close.
 * SetData stores an optional OpenCrateContextData. OnShow then resolves services once, and
 * SetFields takes the crate from that context (an item asset or a ready prefab) or, without
 * context, from the facade's opening or new crate, loading the model asynchronously. When the
 * crate is not already opening, a coroutine waits a configurable delay and then calls GoToHeader
 * as if the player had tapped. CloseLogic either restores the idle crate inside the popup or
 * leaves for a state chosen by the crate UI flow, and a ResetCrateStateMessage forces the restore
 * path and replays the animator triggers.
 */
using System;
using System.Collections;
using UnityEngine;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Branevia.Util;
using Frictionless;
using IntServices = Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class CratePopupViewModel : CratePopupBaseViewModel
    {
        #region Bindings

        public PropertyBinding<bool> CrateOpening;

        public PropertyBinding<bool> DiscardInteract;
        public PropertyBinding<bool> OpenInteract;
        
        public PropertyBinding<string> CrateTier;
        public PropertyBinding<string> TopPanelMessage;

        #endregion

        #region Attributes
        
        CrateFacade _crateFacade;
        UiFlowFacade _uiFlowFacade;
        PepeStateManager _stateManager;
        ShopFacade _shopFacade;
        OpenCrateContextData _openCrateContextData;
        
        /// <summary>
        /// Crate item being shown. OnHide clears it together with the context, so the next show
        /// starts again from SetData's data or from the facade.
        /// </summary>
        GICrate _crate;
        
        /// <summary>
        /// Handle to the running auto-click coroutine. SetFields and GoToHeader keep it so they can
        /// stop it before starting another timer or moving the crate.
        /// </summary>
        IEnumerator _autoClickCoroutine;
        
        /// <summary>
        /// Seconds WaitForDelayAndPressTheCreate waits before moving the crate automatically. The
        /// inspector limits it to 0 to 10.
        /// </summary>
        [SerializeField]
        [RangeAttribute(0.0f, 10.0f)]
        [TooltipAttribute("How long we wait for the user's input until the crate is pressed automatically?")]
        private float _autoClickCrateDelay = 3.0f;

        RewardInjection _rewardInjection;
        #endregion

        #region Constants
        
        /// <summary>
        /// Trigger and bool names set on _prefabAnim and _crateAnim by name, so they must match the
        /// animator controller parameters.
        /// </summary>
        const string _toPopup = "to_popup";
        const string _showPopup = "show_popup";
        const string _reset = "reset";
        const string _error = "error";
        const string _opened = "opened";
        const string _in = "in";
        const string _out = "out";
        /// <summary>
        /// Localization key for the top panel message, shown whenever a current crate exists.
        /// </summary>
        const string _localization_key_stole_crate = "ui_text_stole_crate_from_bot";

        #endregion

        #region Base Implementation
        
        protected override void Awake()
        {
            base.Awake();

            // Registered in Awake and removed in OnDestroy, so resets are received even while the
            // popup is hidden. The view-state hook, by contrast, is added in OnShow.
            MessageRouter.AddListener<ResetCrateStateMessage>(OnResetCrateStateMessage);
        }

        void OnDestroy()
        {
            MessageRouter.RemoveListener<ResetCrateStateMessage>(OnResetCrateStateMessage);
        }
        
        public override void SetData(object data)
        {
            // Does not call the base. A non-context object leaves the field null, which sends
            // SetFields down the facade path.
            _openCrateContextData = data as OpenCrateContextData;
        }

        public override void OnShow()
        {
            base.OnShow();

            Initialize();
            SetFields();
            
            // Subscribed on each show and removed in OnHide, so repeated shows do not stack
            // handlers.
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
        }

        public override void OnHide()
        {
            base.OnHide();

            _crate = null;
            _openCrateContextData = null;
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
        }

        protected override void Initialize()
        {
            // Resolves the four services only while the base reports that it is not initialized.
            if(!Initialized())
            {
                _uiFlowFacade = ServiceFactory.Instance.Resolve<UiFlowFacade>();
                _crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
                _stateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
                _shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();
            }
        }

        /// <summary>
        /// Used only on the context path. SetCrateProperties and OpenContextRewards both read
        /// _openCrateContextData, so the context must still be set when the asset callback runs.
        /// </summary>
        private void InitializeCratePrefab(UnityEngine.Object cratePrefabAsset)
        {
            SetCrateProperties(InstantiateCrate(cratePrefabAsset));

            OnCrateModelCreated();
            OpenContextRewards();
        }

        protected override void SetFields(bool justReceived = false)
        {
            ShowLoadingFeedback.Value = true;

            SetPrizesInactive();

            if (_openCrateContextData != null)
            {
                _crate = _openCrateContextData.CrateItem;
                var cratePrefab = _openCrateContextData.CratePrefab;

                CrateOpening.Value = _openCrateContextData.IsOpening;

                if (_crate != null)
                {
                    // The callback may run after SetFields returns, so the model is created and
                    // positioned later than the bindings below.
                    _assetFacade.GetAssetFromAssetMapByType(_crate.Name, _crate.AssetsMap, (obj) => 
                    {
                        InitializeCratePrefab(obj.Asset);
                    }, IntServices.EAssetType.Model);
                    
                }
                else if (cratePrefab != null)
                {
                    InitializeCratePrefab(cratePrefab);
                }
                else
                {
                    Debug.LogError(DebugLogHelper.FormatWithMethodCalls("You need to pass the CrateItem if you did not pass the CratePrefab in the " + typeof(OpenCrateContextData).Name + " object to be able to open the CRATES_POPUP UI State."));
                }
            }
            else
            {
                // Without context, a crate that is already being opened takes precedence over a
                // newly won one.
                var openingCrate = _crateFacade.OpeningCrate ?? _crateFacade.NewCrate;

                if (openingCrate != null)
                {
                    _crate = openingCrate.GameItem;

                    _assetFacade.GetAssetFromAssetMapByType(_crate.Name, _crate.AssetsMap, asset =>
                    {
                        // This path only stores and positions the model. It applies no won-crate
                        // effect flag and opens no context rewards.
                        _crateModel = InstantiateCrate(asset.Asset);

                        OnCrateModelCreated();
                    }, IntServices.EAssetType.Model);
                }

                CrateOpening.Value = _crateFacade.OpeningCrate != null;
            }

            // The header texts, gem cost and open button come only from the facade's NewCrate,
            // even when a context crate was given. With no new crate, the open button is disabled.
            _currentCrate = null;

            DiscardInteract.Value = true;

            if (_crateFacade.NewCrate != null)
            {
                _currentCrate = _crateFacade.NewCrate;
            }

            if (_currentCrate != null)
            {
                CrateTier.Value = _currentCrate.GameItem.TierLocKey;
                
                TextTopTitle.Value = _locale.Localize(_currentCrate.Name);
                // Formats the remaining seconds with the current locale.
                TextTopTimer.Value = TimeFormat.FormatTime(_currentCrate.TimeToOpenInSeconds, _locale);
                TextGems.Value = _currentCrate.CostToOpen;
                OpenInteract.Value = true;
                TopPanelMessage.Value = _locale.Localize(_localization_key_stole_crate);
            }
            else
            {
                OpenInteract.Value = false;
                Debug.LogWarning("No crate found.");
            }

            GenerateBanksList();
            
            // An opening crate is not interactable and gets no auto-click.
            CrateInteractable.Value = !CrateOpening.Value;

            if (CrateInteractable.Value)
            {
                if(_autoClickCoroutine != null)
                {
                    // Stops the previous auto-click so that only one timer runs after repeated
                    // SetFields calls.
                    StopCoroutine(_autoClickCoroutine);
                }
                
                _autoClickCoroutine = WaitForDelayAndPressTheCreate();
                StartCoroutine(_autoClickCoroutine);
            } 
            
            _idleState = true;
        }

        protected override void GenerateBanksList()
        {
            GenerateBanksList(_crate);
        }
        #endregion

        #region UI Messages
        
        /// <summary>
        /// Overrides the base handler so that only the discard and open buttons follow the
        /// message's flags.
        /// </summary>
        protected override void UICrateAssignedHandler(UICrateAssignedMessage message)
        {
            DiscardInteract.Value = message.DiscardEnabled;
            OpenInteract.Value = message.OpenEnabled;
        }
        #endregion

        #region Header Control
        public override void GoToHeader()
        {
            // There is nothing to move until the asynchronous load has produced _crateModel, so an
            // earlier auto-click does nothing.
            if(_crateModel == null)
            {
                return;
            }
            
            // Cancels the pending auto-click so that a manual tap and the timer do not both move
            // the crate.
            if(_autoClickCoroutine != null)
            {
                StopCoroutine(_autoClickCoroutine);
            }

            BlockInteractionNextFrame();
            
            if(_prefabAnim != null)
            {
                _prefabAnim.SetTrigger(_toPopup);
            }
            
            if(_crate != null)
            {
                // Passes false here, whereas true is passed when the model first appears at the
                // start point.
                StartCoroutine(ActivateJustGotCrateEffect(false));
            }

            MoveCrate(_header, OnCrateOnHeader);
        }

        public override void Close()
        {
            CloseLogic();
            // Besides the shared close logic, tells listeners that the reward background was
            // clicked.
            MessageRouter.RaiseMessage(new RewardScreenBackgroundClickMessage());
        }

        private void CloseLogic(bool forceAnimatorReset = false)
        {
            _idleState = true;

            SetPrizesInactive();
            
            // When the shown model is not the crate being opened, or on a forced reset, the popup
            // stays open. Any opened crate copy is destroyed, the idle model is shown again with
            // the in trigger, and the method returns before any state change.
            if(_crateModel != _crateToOpen || forceAnimatorReset)                        
            {
                GenerateBanksList();
                
                if(_crateToOpen != null)
                {
                    Destroy(_crateToOpen);
                    _crateToOpen = null;
                }
                
                if(_crateModel != null)
                {
                    _crateModel.SetActive(true);
                    _crateAnim = _crateModel.GetComponent<Animator>();
                    _prefabAnim.SetTrigger(_in);                    
                }
                
                _crateReadyToPop = false;
                _runPrizeAnim = false;
                return;
            }
            else if(_prefabAnim != null)
            {
                _prefabAnim.SetTrigger(_out);
            }

            // Leaving the popup disables layer 1, and the next state depends on the crate UI flow:
            // INBOX from the crate popup, SHOP_GENERIC with the current store id from the shop,
            // otherwise the city builder game state.
            UIManager.Instance.DisableLayer(1);
            
            switch (_uiFlowFacade.CrateUiState)
            {
                case UiStateHelper.CratePopup:
                    UIManager.Instance.ChangeState("INBOX");
                    
                    break;
                case UiStateHelper.CrateShop:
                    // With no current store, the shop case changes no state.
                    if (_shopFacade.CurrentStore != null)
                    {
                        EStoreIdentifier context = _shopFacade.CurrentStore.StoreIdentifier;
                        UIManager.Instance.ChangeState("SHOP_GENERIC", true, new UIContext { { "context", context.ToString()} });
                    }
                    break;
                default:
                    _stateManager.RequestStateChange(GameState.CityBuilder);
                    break;
            }
        }

        public void DiscardCrate()
        {
            // Only a crate with a player item id is sent to the facade, but the popup closes to
            // HOME either way.
            if (_currentCrate != null && !string.IsNullOrEmpty(_currentCrate.PlayerItemId))
            {
                _crateFacade.DiscardCrate(_currentCrate.PlayerItemId);
            }

            UIManager.Instance.DisableLayer(1);
            UIManager.Instance.DisableLayer(7);
            
            UIManager.Instance.ChangeState("HOME");
        }

        private void SetCrateProperties(GameObject crateModel)
        {
            _crateModel = crateModel;

            _crateAnim = crateModel.GetComponent<Animator>();

            if (_crateAnim != null)
            {
                // Reads the context, so this is valid only on the context path.
                _crateAnim.SetBool(_wonCrateEffectParamName, _openCrateContextData.PrankWonCrateFx);
            }

            CrateOpening.Value = _openCrateContextData.IsOpening;
        }

        private void OnCrateModelCreated()
        {
            SetCrateModelPosition();

            // An opening crate jumps to its opened animator state at the center. Otherwise it
            // moves to the start point with the just-got effect on.
            if(CrateOpening.Value)
            {
                _crateToOpen = _crateModel;
                _crateAnim.SetTrigger(_opened);
                GoToCenter();
            }
            else
            {
                StartCoroutine(ActivateJustGotCrateEffect(true));
                MoveCrate(_start);
            }
        }

        void OnAfterViewStateChange(string old, string current, int layer, object context)
        {
            // After an ERROR or MAINTENANCE_POPUP state is left, the popup animator gets the error
            // trigger and layer 1 is disabled.
            if(old.Equals("ERROR") || old.Equals("MAINTENANCE_POPUP"))
            {
                _crateAnim = _crateModel.GetComponent<Animator>();
                _prefabAnim.SetTrigger(_error);
                UIManager.Instance.DisableLayer(1);
            }
        }

        void OnResetCrateStateMessage(ResetCrateStateMessage msg)
        {
            // Passing true forces the restore branch of CloseLogic even when the opened crate is
            // the shown model.
            CloseLogic(true);
            StartCoroutine(ResetAnimator());          
        }
        #endregion
        
        #region Rewards
        
        void OpenContextRewards()
        {
            // Rewards are opened only when the context carries a non-empty list, and the open is
            // deferred to the next frame.
            if(_openCrateContextData.Rewards != null && _openCrateContextData.Rewards.Count > 0)
            {
                if(_rewardInjection == null)
                {
                    _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
                }

                EventProxy.InvokeNextFrame(OpenCrateContext);
            }
        }

        void OpenCrateContext()
        {
            // Without a context crate item, a null reward reference id is passed along with the
            // rewards.
            OpenCrateHandler(_rewardInjection.GetUpdatedRewards(_openCrateContextData.CrateItem == null ? null : _openCrateContextData.CrateItem.RewardReference.Id, _openCrateContextData.Rewards));
        }
        #endregion
        
        #region Coroutines
        
        IEnumerator ResetAnimator()
        {
            _prefabAnim.SetTrigger(_reset);
            // Waits one frame after the reset trigger before setting the popup bool and trigger.
            yield return null;
            _prefabAnim.SetBool(_showPopup, true);
            _prefabAnim.SetTrigger(_toPopup);
        }

        IEnumerator WaitForDelayAndPressTheCreate()
        {
            yield return new WaitForSeconds(_autoClickCrateDelay);
            GoToHeader();
        }
        #endregion

        #region UI  Buttons
        public void OpenInstantCrate()
        {
            TryOpenInstantCrate();
        }

        #endregion
    }
}
