/*
 * Drives the home screen bank display. Each bank slot animator is paired with a bank, ordered by
 * required player level, and each slot's crate data is kept current. BankCrateFilterProcessor then
 * picks one bank and crate to feature. The featured pair drives the root animator state and the
 * slot indicator, while CrateModelLoader loads its crate model and OnCrateModelLoaded places it on
 * the pivot. Filtering runs only in the FilterEnabled state and only after the slot animators have
 * initialized. A crate assignment message bypasses filtering and shows the assigned crate until UI
 * view-state changes return the item to filtering.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Bank.CrateFilter;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank
{
    [RequireComponent(typeof(Animator))]
    public sealed class HomeScreenBankItem : BaseHomeScreenItem
    {
        /// <summary>
        /// Root animator of this object, fetched in Initialize; it receives bankState, changeSlot
        /// and showCrate, while each slot uses its own animator in _bankSlotAnimators.
        /// </summary>
        private Animator _bankAnimator;

        /// <summary>
        /// Parameter hashes are computed once per instance so the Animator calls below skip string
        /// hashing; the strings must match the parameter names in the animator controllers.
        /// </summary>
        private readonly int _slotStatusHash = Animator.StringToHash("slot_state");
        private readonly int _bankStatusHash = Animator.StringToHash("bankState");
        private readonly int _showCrateHash = Animator.StringToHash("showCrate");
        private readonly int _changeSlotHash = Animator.StringToHash("changeSlot");
        private readonly int _idleTriggerHash = Animator.StringToHash("idle");

        // Bank scene header
        [Header("Bank Slots")]
        [SerializeField]
        private Animator[] _bankSlotAnimators;

        /// <summary>
        /// Set inside the WaitForAnimatorsReady predicate once every slot animator reports
        /// isInitialized; until then FilterAndShowBank returns without doing anything.
        /// </summary>
        private bool _slotAnimatorsReady = false;

        /// <summary>
        /// Indexed in step with _allBanksAndCrates by UpdateBankSlotIndicator, so it must not hold
        /// more renderers than there are slot animators.
        /// </summary>
        [SerializeField]
        private MeshRenderer[] _bankSlotIndicatorRenderer;

        [Header("Crate")]
        [SerializeField]
        private Transform _cratePivot;
        [SerializeField]
        private float _crateSizeMultiplier = 1.3f;

        private CrateModelLoader _crateModelLoader;
        private BankCrateFilterProcessor _crateFilterProcessor;
        /// <summary>
        /// One entry per slot animator, in ascending required player level; index i here is slot i
        /// in _bankSlotAnimators.
        /// </summary>
        private List<BankAndCrateInfo> _allBanksAndCrates;
        /// <summary>
        /// The bank and crate currently featured; FilterAndShowBank compares against it by
        /// reference to skip redundant updates.
        /// </summary>
        private BankAndCrateInfo _showingBankAndCrate;
        /// <summary>
        /// FilterEnabled lets filtering run; ShowAssignedCrate and ReturnToFilterEnabled hold an
        /// assigned crate on screen until OnAfterViewStateChanged moves back to FilterEnabled.
        /// </summary>
        private EHomeScreenBankState _bankState = EHomeScreenBankState.FilterEnabled;

        public override void Initialize()
        {
            _crateFilterProcessor = new BankCrateFilterProcessor();

            _crateModelLoader = new CrateModelLoader
                                    {
                                        OnModelLoaded = OnCrateModelLoaded
                                    };
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            var unsortedGICrates = gameItemFacade.GetGameItemsByType<GIBankBuilding>();
            _allBanksAndCrates = new List<BankAndCrateInfo>(unsortedGICrates.Count);

            // Sorting by required level fixes which bank each slot animator shows; the loop takes
            // the first _bankSlotAnimators.Length entries, so there must be at least that many
            // bank buildings.
            unsortedGICrates.Sort((a, b) => a.RequiredPlayerLevel.CompareTo(b.RequiredPlayerLevel));

            var inventoryFacade = ServiceFactory.Instance.Resolve<BankFacade>();
            int count = _bankSlotAnimators.Length;
            for (int i = 0; i < count; ++i)
            {
                _allBanksAndCrates.Add(new BankAndCrateInfo());
                _allBanksAndCrates[i].Bank = inventoryFacade.GetBankById(unsortedGICrates[i].Id);

                PlayerItemCrate playerItemCrate = _allBanksAndCrates[i].Bank.GetCrate();
                if (playerItemCrate != null)
                {
                    _allBanksAndCrates[i].Crate = new CrateDataInfo(playerItemCrate);
                }
            }

            // Starts with a null bank and crate, so the first filter result that has a bank counts
            // as a change and sets the indicator.
            _showingBankAndCrate = new BankAndCrateInfo();

            _bankAnimator = GetComponent<Animator>();

            MessageRouter.AddListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
            // The wait is started through EventProxy rather than on this component, which is why
            // WaitForAnimatorsReady checks isActiveAndEnabled before filtering.
            EventProxy.StartCoroutine(WaitForAnimatorsReady());
        }

        protected override void OnEnterHomeScreen()
        {
            FilterAndShowBank();
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdated);
        }

        protected override void OnBeforeLeaveHomeScreen()
        {
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdated);
        }


        private IEnumerator WaitForAnimatorsReady()
        {
            yield return new WaitUntil(() =>
            {
                int count = _bankSlotAnimators.Length;
                for (int i = 0; i < count; ++i)
                {
                    if (_bankSlotAnimators[i].isInitialized == false)
                        return false;
                }
                _slotAnimatorsReady = true;
                return true;
            });

            // Filtering once the animators are ready covers the case where OnEnable and
            // OnEnterHomeScreen already ran and were stopped by the _slotAnimatorsReady guard.
            if (isActiveAndEnabled)
            {
                FilterAndShowBank();
            }
        }

        private void OnEnable()
        {
            FilterAndShowBank();
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdated);

            // Removing a handler that was never added does nothing for a C# event, so this runs
            // whatever state the item was left in.
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChanged;
            _crateModelLoader.Unload();
            _crateModelLoader = null;
        }

        private void OnAssignCrateMessageReceived(AssignCrateMessage msg)
        {
            if (!_isUnlocked) return;

            if (msg.Assigned)
            {
                // Subscribes only when leaving FilterEnabled; in the other two states the handler
                // is already attached, so a second assignment does not add it twice.
                if (_bankState == EHomeScreenBankState.FilterEnabled)
                {
                    UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChanged;
                }

                var bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
                _showingBankAndCrate.Bank = bankFacade.GetBankById(msg.BankPlayerItem.GameItem.Id);
                _showingBankAndCrate.Crate = new CrateDataInfo(msg.CratePlayerItem);

                UpdateBankSlotIndicator(_showingBankAndCrate.Bank.Id);

                UpdateBankStatus(_showingBankAndCrate);
                // The assigned crate is loaded straight away, skipping the showCrate false step
                // used by FilterAndShowBank; Load unloads any model already shown.
                _crateModelLoader.Load(_showingBankAndCrate.Crate.GameItem);

                // Already at the home screen, one more home-screen view change returns to
                // filtering; from elsewhere it takes two, the first only marking that the player
                // has arrived.
                if (UIManagerUtils.IsAtHomeScreenUIStateOnly())
                {
                    _bankState = EHomeScreenBankState.ReturnToFilterEnabled;
                }
                else
                {
                    _bankState = EHomeScreenBankState.ShowAssignedCrate;
                }
            }
            else if (_bankState == EHomeScreenBankState.FilterEnabled)
            {
                // do the filtering from scratch
                FilterAndShowBank();
            }
        }

        private void OnAfterViewStateChanged(string previous, string current, int layer, object context)
        {
            if (UIManagerUtils.IsAtHomeScreenUIStateOnly())
            {
                switch (_bankState)
                {
                    case EHomeScreenBankState.ShowAssignedCrate:
                        // The player stopped at the home screen, give him a moment to react
                        _bankState = EHomeScreenBankState.ReturnToFilterEnabled;
                        break;

                    case EHomeScreenBankState.ReturnToFilterEnabled:
                        // Player reacted (either by going somewhere else or just staying) we can update the bank depending on his
                        // current situation
                        UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChanged;
                        _bankState = EHomeScreenBankState.FilterEnabled;
                        FilterAndShowBank();
                        break;

                    default:
                        // This should really never happen, but if it does, lets keep the flow going
                        UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChanged;
                        Debug.LogWarning("[HomeScreenBankItem] This must never happen!");
                        break;
                }
            }
        }

        private void OnInventoryUpdated(InventoryItemsMessage msg)
        {
            // Subscribed only while on the home screen; while an assigned crate is held, inventory
            // changes are ignored and picked up by the filtering OnAfterViewStateChanged runs.
            if (_bankState != EHomeScreenBankState.FilterEnabled) return;

            // If a new item was crate or bank slot was added, we need to update the HSB
            if (msg.Items.Exists(i => i.Type == EPlayerItemType.Crate ||
                                      i.Type == EPlayerItemType.BankUnlocker ||
                                      i.Type == EPlayerItemType.Building))
            {
                FilterAndShowBank();
            }
        }

        /// <summary>
        /// Maps a bank and crate to the integer sent to slot_state and bankState. A crate whose
        /// timer is zero wins over any bank status, so a Busy bank with a finished crate yields
        /// ReadyToOpen; the listed statuses pass through as their own numeric values, which the
        /// animator states must match.
        /// </summary>
        private int GetSlotAnimationState(BankAndCrateInfo info)
        {
            // Locked banks always have locked status
            if (info.Crate != null && info.Crate.TimeToOpenInSeconds == 0)
            {
                return (int)EBankSlotAnimationState.ReadyToOpen;
            }
            else if (info.Bank.Status == BankSlotStatus.Lost)
            {
                return (int)EBankSlotAnimationState.Lost;
            }
            else if (info.Bank.Status == BankSlotStatus.Locked ||
                     info.Bank.Status == BankSlotStatus.Available ||
                     info.Bank.Status == BankSlotStatus.Busy ||
                     info.Bank.Status == BankSlotStatus.Revenge ||
                     info.Bank.Status == BankSlotStatus.Contested ||
                     info.Bank.Status == BankSlotStatus.UnderAttack)
            {
                return (int)info.Bank.Status;
            }

            // Any status not listed above maps to None.
            return (int)EBankSlotAnimationState.None; // && fail gracefully
        }

        // Context menu in order to help debug in the editor and not by the ugly on screen button
        [ContextMenu("FilterAndShowBank")]
        private void FilterAndShowBank()
        {
            if (!_isUnlocked || !_slotAnimatorsReady) return;

            // Only do anything if the state is correct, otherwise the player is likely getting a crate
            if (_bankState != EHomeScreenBankState.FilterEnabled) return;

            // Checked on every pass, not cached, so the display starts updating as soon as the
            // feature becomes available.
            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            if (!inventoryFacade.IsPlayerFeatureAvailable(PlayerFeatureType.Bank))
                return;

            int count = _allBanksAndCrates.Count;
            for (int i = 0; i < count; ++i)
            {
                BankAndCrateInfo info = _allBanksAndCrates[i];
                PlayerItemCrate playerItemCrate = info.Bank.GetCrate();
                if (playerItemCrate == null)
                {
                    _allBanksAndCrates[i].Crate = null;
                    continue;
                }

                // A new CrateDataInfo is made only when the player crate object changes; keeping
                // the old instance otherwise lets the reference comparison below detect an
                // unchanged crate.
                if (_allBanksAndCrates[i].Crate == null || _allBanksAndCrates[i].Crate.PlayerItemCrate != playerItemCrate)
                {
                    _allBanksAndCrates[i].Crate = new CrateDataInfo(playerItemCrate);
                }
            }

            for (int i = 0; i < _bankSlotAnimators.Length; ++i)
            {
                // This runs after the crate refresh above, so the slot animators use the current
                // crate data.
                int animationStatus = GetSlotAnimationState(_allBanksAndCrates[i]);
                _bankSlotAnimators[i].SetInteger(_slotStatusHash, animationStatus);
            }

            // Filters narrow the list in a fixed order, from stolen banks through ready, empty,
            // cheapest and longest crates to the highest level bank, stopping when one entry
            // remains.
            var currentBankAndCrateInfo = _crateFilterProcessor.Process(_allBanksAndCrates);

            // Status is updated before the change check, so a featured bank whose status changed
            // still updates the animator.
            UpdateBankStatus(currentBankAndCrateInfo);

            // Reference comparison: the same bank with a replaced CrateDataInfo counts as a
            // change.
            if (_showingBankAndCrate.Bank == currentBankAndCrateInfo.Bank &&
                _showingBankAndCrate.Crate == currentBankAndCrateInfo.Crate)
            {
                // Nothing changed, return
                return;
            }

            _showingBankAndCrate.Bank = currentBankAndCrateInfo.Bank;
            _showingBankAndCrate.Crate = currentBankAndCrateInfo.Crate;

            // The model swap waits for OnCrateOutAnimationFinished rather than happening here.
            _bankAnimator.SetBool(_showCrateHash, false);
            UpdateBankSlotIndicator(_showingBankAndCrate.Bank.Id);
        }

        private void UpdateBankSlotIndicator(string bankId)
        {
            int length = _bankSlotIndicatorRenderer.Length;
            for (int i = 0; i < length; ++i)
            {
                _bankSlotIndicatorRenderer[i].enabled = _allBanksAndCrates[i].Bank.Id == bankId;
            }
        }

        private void UpdateBankStatus(BankAndCrateInfo currentBankAndCrateInfo)
        {
            int currentBankStatus = GetSlotAnimationState(currentBankAndCrateInfo);
            // Setting the value and trigger only on a change keeps changeSlot from firing again
            // each time the same bank is shown.
            if (_bankAnimator.GetInteger(_bankStatusHash) != currentBankStatus)
            {
                _bankAnimator.SetInteger(_bankStatusHash, currentBankStatus);
                _bankAnimator.SetTrigger(_changeSlotHash);
            }
        }


        private void OnCrateModelLoaded(GameObject obj)
        {
            obj.transform.SetParent(_cratePivot);
            obj.transform.localPosition = Vector3.zero;
            // Scale is set outright, not multiplied with the prefab scale: with the default 1.3
            // the model ends at (1.3, 1.3, 1.3) in pivot space.
            obj.transform.localScale = Vector3.one * _crateSizeMultiplier;
            obj.transform.rotation = _cratePivot.rotation;

            obj.gameObject.name = "CrateObject";
            GameObjectUtils.SetLayerRecursive(obj, _cratePivot.gameObject.layer);

            _bankAnimator.SetBool(_showCrateHash, true);
            // The crate prefab must have an Animator on its root, or the idle trigger call fails.
            var crateAnimator = obj.GetComponent<Animator>();
            crateAnimator.SetTrigger(_idleTriggerHash);
        }

        // Called from an animation event, which is fired once the crate "flies" in
        public void OnCrateOutAnimationFinished()
        {
            // The old model is released first; with no featured crate nothing is loaded and
            // showCrate is set back to true directly.
            _crateModelLoader.Unload();

            if (_showingBankAndCrate.Crate != null)
            {
                _crateModelLoader.Load(_showingBankAndCrate.Crate.GameItem);
            }
            else
            {
                _bankAnimator.SetBool(_showCrateHash, true);
            }
        }
    }
}
