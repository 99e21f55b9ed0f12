/*
 * Drives a character's mission popup. It loads the selected character from the city and fills
 * bindings for the character, their house and the missions that the house level allows. It reacts
 * to start, speed-up and collect clicks that arrive through MessageRouter, and each click shows a
 * row of action-point feedback items. Animator callbacks then finish the flow: a speed-up or
 * collect leaves for the city builder state, and a start collapses the popup to the started
 * mission once both the animation end and the mission-start event have arrived, in either order.
 * Listeners are added in OnShow and removed in OnHide, so messages only reach it while it is
 * shown, and while the thin view opens Update eases the scroll rect toward the clicked mission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.UI.CharactersMission;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CharacterMission
{
    public class CharacterMissionViewModel : ViewModel
    {
        #region Private

        /// <summary>
        /// Set in MissionsInfoHandler to the first Started or Completed mission, or to null when
        /// there is none.
        /// </summary>
        private PlayerAction _currentPlayerAction;
        private CharacterDataInfo _charInfo;
        private CityFacade _cityFacade;
        private CollectionFacade _collectionFacade;
        private MissionSystemFacade _missionSystem;
        private LocalizationService _locale;
        private InventoryFacade _inventory;
        private AssetFacade _assetFacade;

        private ScrollRect _actionsScrollRect;

        /// <summary>
        /// Set by FixScrollRectOnPosition and cleared by Update once the target is reached; both
        /// positions use only x, as a horizontal normalized position where 0 is the start and 1 is
        /// the end.
        /// </summary>
        private bool _scrollToAction;
        private Vector2 _targetActionPosition;
        private Vector2 _currentActionPosition;
        /// <summary>
        /// Measured in normalized units per second, so crossing the whole 0..1 range takes about a
        /// third of a second.
        /// </summary>
        private float _scrollSpeed = 3f;
        
        /// <summary>
        /// _speedUp and _collect mean the running feedback animation ends by leaving for
        /// CITY_BUILDER; EndedActionPointsAnimation clears both.
        /// </summary>
        private bool _speedUp;
        private bool _collect;
        /// <summary>
        /// _animationFinished and _missionStartFinished form the mission-start handshake: whichever
        /// of EndedActionPointsAnimation and OnMissionStartSuccess runs second calls
        /// UpdatePopupOnMissionStart; OnShow resets both.
        /// </summary>
        private bool _animationFinished;
        private bool _missionStartFinished;
        /// <summary>
        /// Mission of the last start, speed-up or collect click; FixScrollRectOnPosition does
        /// nothing while it is null.
        /// </summary>
        private CharacterAction _missionClicked;
        /// <summary>
        /// Written by UpdateNoHouseIcon and left unchanged when the character has no house.
        /// </summary>
        private bool _isMaxBuildingLevel;
        /// <summary>
        /// True only when a listed mission has status Started; a Completed mission does not count.
        /// </summary>
        private bool _onGoingMission;
        
        /// <summary>
        /// Horizontal spacing between action-point feedback items and the Y value given to each of
        /// them, both used only in SetupActionFeedback.
        /// </summary>
        private const float _width = 0.175f;
        private const float _yPosition = 2.9f;

        /// <summary>
        /// Counter that the MissionCollection query reads and increments as it is enumerated.
        /// </summary>
        private int _actionIndexCount;

        #endregion Private

        #region PropertyBindings

        public PropertyBinding<string> CharacterName;
        public PropertyBinding<string> CharacterLevel;
        public PropertyBinding<int> CharacterQuality;
        public PropertyBinding<IEnumerable<CharacterAction>> MissionCollection;

        public PropertyBinding<string> HouseTitle;
        public PropertyBinding<string> HouseIconPath;
        public PropertyBinding<string> HouseLevel;
        public PropertyBinding<string> HouseUpgradeText;
        public PropertyBinding<bool> ChangeImmediately;

        public PropertyBinding<bool> ScrollRectActive;

        public PropertyBinding<bool> ThinView;

        public PropertyBinding<string> UpgradeButton;
        public PropertyBinding<bool> UpgradeButtonInteractive;

        public PropertyBinding<bool> ActionFeedback;
        public PropertyBinding<IEnumerable<ActionFeedbackInfo>> ActionFeedbackItems;

        public PropertyBinding<bool> IsUpgradeBuildingActive;

        #endregion PropertyBindings

        #region Unity Events

        protected override void Awake()
        {
            base.Awake();
            _missionSystem = ServiceFactory.Instance.Resolve<MissionSystemFacade>();
            _cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
            _collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            
            UpgradeButton.Value = _locale.Localize("ui_text_actions_pop_up_upgrade");
            
            // Takes the first ScrollRect on this object or its children; Update,
            // FixScrollRectOnPosition and UpdatePopupOnMissionStart all write its horizontal
            // position.
            _actionsScrollRect = GetComponentInChildren<ScrollRect>();
        }

        #endregion Unity Events

        #region Events

        public override void OnShow()
        {
            base.OnShow();

            ActionFeedback.Value = false;
            // ChangeImmediately stays true only across the refill below and is set back to false
            // before the method ends.
            ChangeImmediately.Value = true;
            
            ScrollRectActive.Value = true;
            // The list is emptied before UpdateCharacterInfo refills it, so no earlier character's
            // missions remain if _charInfo is null and the refill is skipped.
            MissionCollection.Value = new CharacterAction[0];
            _animationFinished = false;
            _missionStartFinished = false;
            _scrollToAction = false;
            _speedUp = false;
            _charInfo = _cityFacade.GetCharacterData();
            UpdateCharacterInfo();

            // _onGoingMission is valid only after UpdateCharacterInfo; a started mission opens the
            // popup in thin view with scrolling disabled.
            ThinView.Value = _onGoingMission;
            ChangeImmediately.Value = false;
            ScrollRectActive.Value = !_onGoingMission;
            UpgradeButtonInteractive.Value = true;
            
            // Each AddListener here is paired with a RemoveListener in OnHide.
            MessageRouter.AddListener<MissionStartActionEvent>(OnMissionStartSuccess);
            MessageRouter.AddListener<MissionStartClickEvent>(OnMissionStartClick);
            MessageRouter.AddListener<MissionSpeedUpClickEvent>(OnMissionSpeedUpClick);
            MessageRouter.AddListener<MissionCollectClickEvent>(OnMissionCollectClick);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<MissionStartActionEvent>(OnMissionStartSuccess);
            MessageRouter.RemoveListener<MissionStartClickEvent>(OnMissionStartClick);
            MessageRouter.RemoveListener<MissionSpeedUpClickEvent>(OnMissionSpeedUpClick);
            MessageRouter.RemoveListener<MissionCollectClickEvent>(OnMissionCollectClick);
            base.OnHide();
        }
        
        [UsedImplicitly]
        public void Update()
        {
            // The scroll stops being driven once the point animation has finished, even if the
            // target was not reached.
            if (_scrollToAction && !_animationFinished)
            {
                // Example: moving from 0 toward 0.5 at speed 3 with 0.016 s frames advances x by
                // 0.048 per frame and arrives after about eleven frames.
                _currentActionPosition = Vector2.MoveTowards(_currentActionPosition, _targetActionPosition, _scrollSpeed * Time.deltaTime);
                _actionsScrollRect.horizontalNormalizedPosition = _currentActionPosition.x;
                if (Mathf.Approximately(_actionsScrollRect.horizontalNormalizedPosition, _targetActionPosition.x))
                {
                    _scrollToAction = false;
                }
            }
        }

        [UsedImplicitly]
        public void EndedActionPointsAnimation(Animator parent, AnimatorStateInfo anim, int layer)
        {
            // Speed-up and collect leave for CITY_BUILDER; otherwise a start whose confirmation
            // has already arrived collapses the popup; in every case the feedback items are
            // hidden.
            _animationFinished = true;
            if (_speedUp || _collect)
            {
                _speedUp = false;
                _collect = false;
                UIManager.Instance.ChangeState("CITY_BUILDER");
            }
            else if (_missionStartFinished)
            {
                UpdatePopupOnMissionStart();
            }
            ActionFeedback.Value = false;
        }

        [UsedImplicitly]
        public void PopupThinEnter(Animator parent, AnimatorStateInfo anim, int layer)
        {
            // Scrolling toward the clicked mission begins when the thin popup state is entered.
            FixScrollRectOnPosition();
        }

        [UsedImplicitly]
        public void PopupThinExit(Animator parent, AnimatorStateInfo anim, int layer)
        {
            // Scrolling is re-enabled when the thin state is left; OnShow with a started mission
            // and UpdatePopupOnMissionStart are where it is disabled.
            ScrollRectActive.Value = true;
            
        }

        #endregion Events

        #region Broadcast Events

        private void OnMissionStartClick(MissionStartClickEvent missionStartClickEvent)
        {
            // Switches to the thin view and blocks the upgrade button until OnShow re-enables it;
            // the feedback plays forward, with one item per action point the mission costs.
            ThinView.Value = true;
            UpgradeButtonInteractive.Value = false;
            _missionClicked = missionStartClickEvent.Mission;
            SetupActionFeedback(missionStartClickEvent.Mission.CharacterPlayerAction.GameItem.ActionAllocationPointsCost, false);
        }

        private void OnMissionSpeedUpClick(MissionSpeedUpClickEvent missionSpeedUpClickEvent)
        {
            // A false SpeedUp only clears the flag, and no feedback is shown.
            _speedUp = missionSpeedUpClickEvent.SpeedUp;
            if (_speedUp)
            {
                _missionClicked = missionSpeedUpClickEvent.Mission;
                // Marks on the character data which mission is being finished before
                // EndedActionPointsAnimation leaves for CITY_BUILDER.
                _charInfo.CurrentCompletedAction = _missionClicked.CharacterPlayerAction;
                SetupActionFeedback(missionSpeedUpClickEvent.Mission.CharacterPlayerAction.GameItem.ActionAllocationPointsCost, true);
            }
        }

        private void OnMissionCollectClick(MissionCollectClickEvent missionCollectClickEvent)
        {
            // Follows the same path as a speed-up but without a condition; _collect makes
            // EndedActionPointsAnimation leave for CITY_BUILDER.
            _collect = true;
            _missionClicked = missionCollectClickEvent.Mission;
            _charInfo.CurrentCompletedAction = missionCollectClickEvent.Mission.CharacterPlayerAction;
            SetupActionFeedback(missionCollectClickEvent.Mission.CharacterPlayerAction.GameItem.ActionAllocationPointsCost, true);
        }
        
        #endregion Broadcast Events

        #region Private Methods

        private void FixScrollRectOnPosition()
        {
            if (_missionClicked == null)
            {
                return;
            }

            // Counts the steps between the first and last card: the missions plus one when the
            // upgrade card is shown, minus one when there is more than one card; for example, 3
            // missions with the upgrade card give 4 cards and 3 steps.
            var scrollItemsCount = MissionCollection.Value.Count();
            var buildingItemCount = IsUpgradeBuildingActive.Value ? scrollItemsCount + 1 : scrollItemsCount;
            scrollItemsCount = Mathf.Max(scrollItemsCount, buildingItemCount);
            if (scrollItemsCount > 1)
            {
                scrollItemsCount--;
            }
            
            // index is a float, so the division below is a float division. Missions are matched by
            // game item Id rather than by reference, and if no match is found index ends at the
            // mission count.
            float index = 0;
            foreach (CharacterAction missionItem in MissionCollection.Value)
            {
                if (missionItem.CharacterPlayerAction.GameItem.Id.Equals(_missionClicked.CharacterPlayerAction.GameItem.Id))
                {
                    break;
                }
                index++;
            }
            // Starts from the current scroll position so Update eases toward the target instead of
            // jumping.
            _currentActionPosition = new Vector2(_actionsScrollRect.horizontalNormalizedPosition, 0);
            // Continuing the example: the second mission gives index 1 and a target of 1/3, about
            // 0.33, and the third mission gives 2/3.
            _targetActionPosition = new Vector2(index/ scrollItemsCount, 0);
            _scrollToAction = true;
        }

        private void SetupActionFeedback(int points, bool reverse)
        {
            var actionFeedback = new List<ActionFeedbackInfo>();
            // Item i gets an x offset of _width*i - _width*points/2, so items are spaced 0.175
            // apart starting half the row width left of zero; for 4 points the offsets are -0.35,
            // -0.175, 0 and 0.175.
            for (var i = 0; i < points; i++)
            {
                actionFeedback.Add(new ActionFeedbackInfo()
                {
                    Reverse = reverse,
                    PositionDelta = new Vector2(_width * i - _width * points / 2, 0),
                    TopBarYPosition = _yPosition
                });
            }

            // With zero points the list is empty, but ActionFeedback is still turned on.
            ActionFeedbackItems.Value = actionFeedback;
            ActionFeedback.Value = true;
        }

        private void UpdatePopupOnMissionStart()
        {
            // Resets the scroll to the start and locks it; the refresh does not rebuild
            // MissionCollection and instead raises MissionStarted with the current action.
            _actionsScrollRect.horizontalNormalizedPosition = 0;
            ScrollRectActive.Value = false;
            UpdateCharacterInfo(false);
        }

        private void OnMissionStartSuccess(MissionStartActionEvent obj)
        {
            _missionStartFinished = true;
            // If the point animation has not ended yet, EndedActionPointsAnimation performs the
            // update later.
            if (_animationFinished)
            {
                UpdatePopupOnMissionStart();
            }
            
        }

        private void UpdateNoHouseIcon()
        {
            // Fills the house bindings from the first player item of the character's house; with
            // no house the bindings keep their earlier values and only a warning is logged.
            BuildingDataInfo characterHouse = _charInfo.GetHouseDataInfo();
            if (characterHouse != null)
            {
                string houseName = _locale.Localize(characterHouse.GameItem.Name + "_name");
                var characterBuilding = characterHouse.PlayerItems.First();
                
                HouseIconPath.Value =_assetFacade.GetBuildingIconPath(characterHouse.GameItem.Name);
                HouseTitle.Value = houseName;
                HouseLevel.Value = "lvl " + characterBuilding.Level;
                HouseUpgradeText.Value = string.Format(_locale.Localize("ui_text_actions_pop_up_upgrade_building"), houseName);

                // UpdateCharacterInfo reads this to hide the upgrade option.
                _isMaxBuildingLevel = characterHouse.MaximumLevel(characterBuilding.PlayerItemId);
            }
            else
            {
                DebugLog.Warning($"character \"{_charInfo.GameItem.Name}\" ({_charInfo.GameItem.Id}) without house.",ELogCategory.Mission);
            }
        }

        private void UpdateCharacterInfo(bool updateMissions = true)
        {
            // Without character data nothing is selected or filled.
            if (_charInfo == null)
                return;

            _collectionFacade.SelectCharacter(_charInfo.GameItem.Id);

            var charName = _locale.Localize(_charInfo.GameItem.Name + "_name");
            // The name is localized, inserted into the localized title and then uppercased.
            CharacterName.Value = string.Format(_locale.Localize("ui_text_actions_pop_up_title"), charName).ToUpper();
            CharacterLevel.Value = _charInfo.PlayerItem.Level.ToString();
            CharacterQuality.Value = _charInfo.PlayerItem.Quality;

            // Must run before IsUpgradeBuildingActive is computed at the end, because it sets
            // _isMaxBuildingLevel.
            UpdateNoHouseIcon();
            // Without a house only tutorial missions are listed. With a house, it needs an item
            // with ClientData.
            var bInfo = _charInfo.GetHouseDataInfo();
            // With no house, ?. gives null; with a house, First throws if no item has a non-empty
            // ClientData.
            var characterBuilding = bInfo?.PlayerItems.First(i => !String.IsNullOrEmpty(i.ClientData));

            // Keeps a mission when the house level lies within its inclusive minimum and maximum
            // house levels, or when it is a tutorial item; for example, house level 3 keeps a
            // mission with levels 2..4 and drops one with levels 4..6.
            var missionList = _missionSystem.GetCharacterActions(
                    _charInfo.PlayerItem.ItemId, _charInfo.PlayerItem.PlayerItemId)
                .Where(i => (characterBuilding != null && characterBuilding.Level >= i.GameItem.HouseMinimumLevel && 
                             characterBuilding.Level <= i.GameItem.HouseMaximumLevel) || i.PlayerItem.IsTutorialItem)
                .ToList();
            
            // A mission that is in progress or waiting to be collected replaces the whole list, so
            // only that mission is shown.
            var ongoingMission = missionList.FirstOrDefault(mission =>
                mission.Status == EMissionActionStatus.Started || mission.Status == EMissionActionStatus.Completed);
            if (ongoingMission != null)
            {
                missionList = new List<PlayerAction>() {ongoingMission};
            }
            
            MissionsInfoHandler(missionList, updateMissions);
            _onGoingMission = missionList.Count(mission => mission.Status == EMissionActionStatus.Started) > 0;
            // Example: a single Completed mission leaves _onGoingMission false, so the upgrade
            // option stays available unless the house is at its maximum level.
            IsUpgradeBuildingActive.Value = !_onGoingMission && !_isMaxBuildingLevel;
        }

        private void MissionsInfoHandler(List<PlayerAction> missionList, bool updateMissions = true)
        {
            // The completion markers are cleared first, so they are set only when a Completed
            // mission is found below.
            _charInfo.CurrentCompletedAction = null;
            _charInfo.ActiveMissionCompleteIcon = false;

            _currentPlayerAction = missionList.FirstOrDefault(i =>
                i.Status == EMissionActionStatus.Started || i.Status == EMissionActionStatus.Completed);
            
            if (_currentPlayerAction != null && 
                _currentPlayerAction.Status == EMissionActionStatus.Completed)
            {
                _charInfo.CurrentCompletedAction = _currentPlayerAction;
                _charInfo.ActiveMissionCompleteIcon = true;
            }

            // This refresh-only path, used after a mission start, notifies listeners of the
            // current action and keeps the existing MissionCollection.
            if (!updateMissions)
            {
                MessageRouter.RaiseMessage(new MissionStarted {StartedPlayerAction = _currentPlayerAction});
                return;
            }

            _actionIndexCount = 0;

            // Missions are ordered by duration, shortest first. The query is not materialised, so
            // new CharacterAction objects are created, and ActionIndex is numbered on from
            // _actionIndexCount, each time the sequence is enumerated.
            MissionCollection.Value = missionList.OrderBy(missionInfo => missionInfo.DurationInSecs)
                .Select(missionItem =>
                    new CharacterAction
                    {
                        CharacterPlayerAction = missionItem,
                        ActionIndex = _actionIndexCount++,
                        ItemName = _charInfo.GameItem.Name,
                        ParentViewModel = this
                    });
        }

        #endregion Private Methods
        
        #region UI Events

        /// <summary>
        /// Opens the building upgrade screen for the character's house, which comes back to this screen at its top level.
        /// </summary>
        public void UpgradeBuilding()
        {
            UIManager.Instance.ChangeState("BUILDING_UPGRADE", new BuildUpgradeContext { BuildingId = _charInfo.HouseId, UIStateOrigin = "CHARACTER_MISSIONS" });
        }
        #endregion UI Events
    }

    /// <summary>
    /// Holds a single read-only Reverse flag that is given at construction.
    /// </summary>
    public class ActionPointsAnimationEnded
    {
        public readonly bool Reverse;

        public ActionPointsAnimationEnded(bool reverse)
        {
            Reverse = reverse;
        }
    }

    /// <summary>
    /// One action-point feedback item built by SetupActionFeedback: Reverse is true for speed-up
    /// and collect, PositionDelta is the item's x offset in the row, and TopBarYPosition is 2.9
    /// there.
    /// </summary>
    public class ActionFeedbackInfo
    {
        public bool Reverse;
        public Vector2 PositionDelta;
        public float TopBarYPosition;
    }
}
