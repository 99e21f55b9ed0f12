/*
 * Drives the screen where the player picks a team before a battle. When shown, it clears the
 * match's current team and restores the team saved in player prefs, then fills the title, icon and
 * color from either the campaign stage's region or the raid target's bank building, and subscribes
 * to router messages. Add and remove messages fill or empty the slot view models and keep the
 * attacker power total and its comparison with the defenders up to date. Battle either opens a
 * confirmation popup or starts a campaign, revenge or raid match, then saves the team's ids as one
 * joined string.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Business.UI.Prank
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class SetAttackerPrankViewModel : ViewModel
    {
        /// <summary>
        /// Result of comparing total attacker power with total defender power, set only by
        /// UpdatePowerComparison.
        /// </summary>
        public enum EComparisonResult
        {
            Less,
            Equal,
            Greater
        }

        /// <summary>
        /// Defender slots are filled by position in AnimatorInFinished, so there must be at least
        /// as many slots as the match has defenders.
        /// </summary>
        [SerializeField, UsedImplicitly] private DefenderButtonViewModel[] _defenderEntries = null;
        /// <summary>
        /// SetAttacker scans the first _maxAttackers entries, so this array must be at least that
        /// long.
        /// </summary>
        [SerializeField, UsedImplicitly] private AttackerButtonViewModel[] _attackerEntries = null;

        private MatchMakingFacade _matchFacade;
        [UsedImplicitly] public PropertyBinding<bool> CanClick;
        [UsedImplicitly] public PropertyBinding<string> Title;
        [UsedImplicitly] public PropertyBinding<Sprite> RegionIcon;
        [UsedImplicitly] public PropertyBinding<int> TotalDefenderPower;
        [UsedImplicitly] public PropertyBinding<int> TotalAttackerPower;
        [UsedImplicitly] public PropertyBinding<bool> TutorialTapBattleBinding;
        [UsedImplicitly] public PropertyBinding<EComparisonResult> PowerComparison;
        [UsedImplicitly] public PropertyBinding<bool> IsRevenge;
        [UsedImplicitly] public PropertyBinding<string> TopDescription;
        [UsedImplicitly] public PropertyBinding<Color> RegionColor;

        /// <summary>
        /// SetData stores these keys in TopDescription as they are, not their localized text.
        /// </summary>
        private const string _revengeHeaderKey = "ui_text_revenge_header";
        private const string _attackHeaderKey = "ui_text_competitive_header";

        /// <summary>
        /// Copied once from the battle config in Initialize and used only to enable the battle
        /// button.
        /// </summary>
        private int _minAttackers;
        private int _maxAttackers;
        /// <summary>
        /// Number of the campaign stage's required characters that the inventory holds, set in
        /// OnShow and read by Battle.
        /// </summary>
        private int _ownedRequiredCharactersCount;
        private CharacterFacade _characterFacade;

        [SerializeField] private string _campaignTitleLocaleKey = "campaign_battle_counter_header";

        // criteria to validate team when player battles (battle_bnt_scene)
        [SerializeField] private bool _allAttackersMustMatchRestrictionsToBeLoadedFromLastAssignedTeam = true;
        private const char _attackersStringSeparator = '|';
        private bool _initialized;
        private BattleModeFacade _battleModeFacade;

        /// <summary>
        /// Counts slots that are not null and hold a character, whether or not the slot is active.
        /// </summary>
        int _assignedAttackers => _attackerEntries.Count(entry => entry != null && entry.HasCharacter);

        /// <summary>
        /// Result is the smaller of the owned character count (characters with a PlayerItem) and
        /// the config's team limit. For example, owning 3 characters with a limit of 5 gives 3.
        /// </summary>
        private int GetMaxAttackers()
        {
            var ownedCharactersCount = _characterFacade.GetCharactersList().Count(i => i.PlayerItem != null);
            var attackersLimit = _matchFacade.BattleConfig.MaxCharactersPerTeam;

            return ownedCharactersCount < attackersLimit ? ownedCharactersCount : attackersLimit;
        }

        /// <summary>
        /// Only a bool payload is handled: true marks a revenge and picks the revenge header key,
        /// false picks the standard header. Any other payload changes nothing.
        /// </summary>
        public override void SetData(object data)
        {
            if (data is bool)
            {
                IsRevenge.Value = (bool)data;

                if (IsRevenge.Value)
                {
                    TopDescription.Value = _revengeHeaderKey;
                }
                else
                {
                    TopDescription.Value = _attackHeaderKey;
                }
            }
        }

        public override void OnShow()
        {
            // Must run first, because GetMaxAttackers and everything below use the facades it
            // resolves.
            Initialize();
            UIManager.Instance.OnBeforeViewStateChange += StateChanging;

            base.OnShow();


            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            _maxAttackers = GetMaxAttackers();

            // Clearing before the restore stops the saved team from being added on top of a team
            // left from an earlier showing.
            _matchFacade.ClearAttackers();

            RecoverLastAttackers(GetLastAttackersString());


            // In the campaign branch, the title is the localized counter header formatted with the
            // stage's position in its act.
            if (_battleModeFacade.IsCampaignAndSetAttackersState())
            {
                // this is campaign battle
                var region = gameItemFacade.GetGameItemById(_battleModeFacade.CurrentStage.GameItem.RelatedRegion, GameItemType.Region) as GIRegion;

                // Both branches return early on missing data, before the listeners are added and
                // before the battle button is updated.
                if (region == null)
                {
                    Debug.LogError("GIRegion not found for stage RelatedRegion " + _battleModeFacade.CurrentStage.GameItem.RelatedRegion);
                    return;
                }

                TopDescription.Value = string.Empty;

                RegionIcon.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetGameItemSetupIconById(_battleModeFacade.CurrentStage.GameItem.RelatedRegion, AssetFacade.EIconType.Small);
                RegionColor.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetRegionColor(region.Id);
                // FindIndex is zero-based, so the third stage (index 2) gives 3. A stage not found
                // in its act gives -1 + 1 = 0.
                var stageNumber = _battleModeFacade.CurrentStage.Act.Stages.FindIndex(i => i.StageId == _battleModeFacade.CurrentStage.StageId) + 1;
                Title.Value = string.Format(localizationService.Localize(_campaignTitleLocaleKey), stageNumber);

                var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _ownedRequiredCharactersCount = _battleModeFacade.CurrentStage.GameItem.RequiredCharacters.Count(i => inventory.GetItem(i) != null);
            }
            else
            {
                // this is standard raid battle
                var bankItem = gameItemFacade.GetGameItemsByType<GIBankBuilding>().FirstOrDefault(i => i.RelatedRegionList.Contains(_matchFacade.SelectedRaidTarget.TargetRegionId));

                if (bankItem == null)
                {
                    Debug.LogErrorFormat("There is no GIBankBuilding with this region id ({0})", _matchFacade.SelectedRaidTarget.TargetRegionId);
                    return;
                }

                // The localization key is built by appending "_name" to the bank building's name.
                Title.Value = localizationService.Localize(bankItem.Name + "_name");
                RegionIcon.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetGameItemSetupIconById(_matchFacade.SelectedRaidTarget.TargetRegionId, AssetFacade.EIconType.Small);
                RegionColor.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetRegionColor(_matchFacade.SelectedRaidTarget.TargetRegionId);
            }


            MessageRouter.AddListener<NewAttackerMessage>(OnNewAttackerMessageReceived);
            MessageRouter.AddListener<AttackerRemovedMessage>(OnAttackerRemovedMessageReceived);
            MessageRouter.AddListener<AssignConfirmationMessage>(OnAssignConfirmationReceived);
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdate);

            UpdateBattleButton();
        }

        /// <summary>
        /// Resolves the shared facades and reads the minimum team size only on the first call.
        /// Later calls do nothing.
        /// </summary>
        private void Initialize()
        {
            if (!_initialized)
            {
                _initialized = true;

                _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
                _matchFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
                _minAttackers = _matchFacade.BattleConfig.MinCharactersPerTeam;
                _maxAttackers = GetMaxAttackers();
                _battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            }
        }

        /// <summary>
        /// Mirrors OnShow: it removes the view-state handler and the four listeners, and empties
        /// every attacker and defender slot by passing null.
        /// </summary>
        public override void OnHide()
        {
            UIManager.Instance.OnBeforeViewStateChange -= StateChanging;

            for (int i = 0; i < _attackerEntries.Length; i++)
            {
                _attackerEntries[i].SetData(null);
            }

            for (int i = 0; i < _defenderEntries.Length; i++)
            {
                _defenderEntries[i].SetData(null);
            }

            MessageRouter.RemoveListener<NewAttackerMessage>(OnNewAttackerMessageReceived);
            MessageRouter.RemoveListener<AttackerRemovedMessage>(OnAttackerRemovedMessageReceived);
            MessageRouter.RemoveListener<AssignConfirmationMessage>(OnAssignConfirmationReceived);
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);

            base.OnHide();
        }

        /// <summary>
        /// Only layer 0 changes count. Leaving SET_ATTACKERS for PRANK or COLLECTION_RESUME keeps
        /// the stage. Every other layer-0 change, including one that does not start from
        /// SET_ATTACKERS, cancels the current stage.
        /// </summary>
        private void StateChanging(string fromState, string toState, int layer, object data)
        {
            if (layer != 0)
            {
                //Panel change called because of dialog box.
                //Panel is the less priority layer.
                return;
            }

            if (fromState.Equals("SET_ATTACKERS") && (toState.Equals("PRANK") || toState.Equals("COLLECTION_RESUME")))
            {
                // system has automatically got a prank
            }
            else
            {
                ServiceFactory.Instance.Resolve<BattleModeFacade>().CancelStage(_battleModeFacade.CurrentStage);
            }
        }

        /// <summary>
        /// Character or building changes can change the owned count, so the maximum team size is
        /// recomputed. Slots already filled are not touched.
        /// </summary>
        private void OnInventoryUpdate(InventoryItemsMessage obj)
        {
            if (obj.Items.Any(i => i.Type == EPlayerItemType.Character || i.Type == EPlayerItemType.Building))
            {
                _maxAttackers = GetMaxAttackers();
            }
        }

        private void UpdatePowerComparison()
        {
            if (TotalAttackerPower.Value > TotalDefenderPower.Value)
            {
                PowerComparison.Value = EComparisonResult.Greater;
            }
            else if (TotalAttackerPower.Value < TotalDefenderPower.Value)
            {
                PowerComparison.Value = EComparisonResult.Less;
            }
            else
            {
                PowerComparison.Value = EComparisonResult.Equal;
            }
        }

        /// <summary>
        /// Clears only the first active slot whose CharacterId equals the removed item's
        /// GameItemId, and subtracts that item's power. If no slot matches, the power stays the
        /// same, but the button is still updated.
        /// </summary>
        private void OnAttackerRemovedMessageReceived(AttackerRemovedMessage obj)
        {
            for (int i = 0; i < _attackerEntries.Length; i++)
            {
                AttackerButtonViewModel attacker = _attackerEntries[i];
                if (attacker != null && attacker.gameObject.activeSelf && attacker.CharacterId == obj.Attacker.GameItemId)
                {
                    TotalAttackerPower.Value -= obj.Attacker.Power;
                    attacker.SetData(null);
                    UpdatePowerComparison();
                    break;
                }
            }

            UpdateBattleButton();
        }

        private void OnNewAttackerMessageReceived(NewAttackerMessage obj)
        {
            SetAttacker(obj.Attacker);
        }

        /// <summary>
        /// Puts the attacker in the first non-null empty slot among the first _maxAttackers. If
        /// every one of those slots is taken, the attacker is not shown and its power is not added,
        /// though the button state is still recomputed.
        /// </summary>
        private void SetAttacker(LocalTownRaidCharAttribs attacker)
        {
            for (int i = 0; i < _maxAttackers; i++)
            {
                if (_attackerEntries[i] != null && !_attackerEntries[i].HasCharacter)
                {
                    _attackerEntries[i].gameObject.SetActive(true);
                    _attackerEntries[i].SetData(attacker);
                    TotalAttackerPower.Value += attacker.Power;
                    UpdatePowerComparison();
                    break;
                }
            }

            UpdateBattleButton();
        }

        /// <summary>
        /// Fills defender slots in the facade's order and totals their power. The attacker total is
        /// reset to 0 and then rebuilt by passing each of the facade's attackers through
        /// SetAttacker, so only attackers that find a free slot add power.
        /// </summary>
        public void AnimatorInFinished(Animator parent, AnimatorStateInfo anim, int layer)
        {
            int counter = 0;
            for (int i = 0; i < _matchFacade.Defenders.Count; i++)
            {
                _defenderEntries[counter].SetData(new DefenderButtonViewModelData
                {
                    TownRaidCharacterAttribs = _matchFacade.Defenders[i]
                });
                counter++;
            }

            TotalDefenderPower.Value = _matchFacade.Defenders.Sum(item => item.Power);

            //attackers taken from persistence, so we need to sum power here between 0 and attackers count.
            TotalAttackerPower.Value = 0;
            UpdatePowerComparison();

            for (var i = 0; i < _matchFacade.Attackers.Count; i++)
            {
                SetAttacker(_matchFacade.Attackers[i]);
            }
        }

        /// <summary>
        /// A confirmation message calls Battle with force, which skips the team-size check.
        /// </summary>
        private void OnAssignConfirmationReceived(AssignConfirmationMessage obj)
        {
            Battle(true);
        }

        private void Battle(bool force)
        {
            // Without force, a full team is expected. In a campaign with owned required
            // characters, the bar drops to that count: for example, a maximum of 5 with 2 owned
            // required characters needs only 2.
            var attackersMinRequired = _maxAttackers;
            if (_battleModeFacade.IsCampaignAndSetAttackersState())
            {
                if (_ownedRequiredCharactersCount > 0)
                    attackersMinRequired = Mathf.Min(attackersMinRequired, _ownedRequiredCharactersCount);
            }

            if (!force && _assignedAttackers < attackersMinRequired)
            {
                // A short team opens the confirmation popup instead of starting the match.
                UIManager.Instance.ChangeState("CONFIRMATION_POPUP");
            }
            else
            {
                UIManager.Instance.ChangeState("LOADING_01");

                // Turning off the button stops a second battle from starting while loading.
                CanClick.Value = false;

                if (_battleModeFacade.IsCampaignAndSetAttackersState()) // campaign stage battle
                {
                    ServiceFactory.Instance.Resolve<MatchMakingFacade>().StartCampaignStage();
                }
                else // normal battle
                {
                    var target = _matchFacade.SelectedRaidTarget;
                    // A target with a SharedCrateId starts a revenge match. A null target or null
                    // id starts a normal raid.
                    if (target != null && target.SharedCrateId != null)
                    {
                        ServiceFactory.Instance.Resolve<MatchMakingFacade>().StartRevenge(target);
                    }
                    else
                    {
                        ServiceFactory.Instance.Resolve<MatchMakingFacade>().StartRaidAttack();
                    }
                }
                
                // The team is saved from the slots as they are when the match starts.
                SetLastAttackersString(ConvertAttackersToString(_attackerEntries));
            }
        }

        /// <summary>
        /// Waits until the end of the frame before a non-forced Battle, so the team-size check runs
        /// then.
        /// </summary>
        public void GotoPrank()
        {
            EventProxy.InvokeLater(new WaitForEndOfFrame(), () => Battle(false));
        }


        private void UpdateBattleButton()
        {
            // The button only needs the configured minimum, while Battle compares against the
            // higher bar above before it skips the popup.
            CanClick.Value = _assignedAttackers >= _minAttackers;
        }
        
        /// <summary>
        /// Does nothing until the tutorial is completed. Empty ids between separators are skipped.
        /// </summary>
        private void RecoverLastAttackers(string atackersString)
        {
            if (!ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted())
            {
                // we don't want to add last assigned characters in the tutorial
                return;
            }

            var attackersIds = atackersString.Split(_attackersStringSeparator);
            List<CharacterDataInfo> resultCharacters = new List<CharacterDataInfo>();
            foreach (var playerItemId in attackersIds)
            {
                if (string.IsNullOrEmpty(playerItemId))
                {
                    continue;
                }

                bool isRequiredToCampaign;
                // An id that a campaign stage requires but that fails the stage's check either
                // stops the whole restore, clearing anything gathered so far when the serialized
                // flag is set, or is skipped alone when it is not set.
                bool isAValidAttackerForCampaign = _battleModeFacade.IsOneOfCampaignRequiredAttackers(out isRequiredToCampaign, playerItemId);
                if (isRequiredToCampaign && !isAValidAttackerForCampaign)
                {
                    if (_allAttackersMustMatchRestrictionsToBeLoadedFromLastAssignedTeam)
                    {
                        resultCharacters.Clear();
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

                var character = _characterFacade.GetCharacterByGameItemId(playerItemId);
                // Ids with no matching character are logged and skipped, so a saved team can come
                // back smaller than it was saved.
                if (character == null)
                {
                    Debug.LogErrorFormat("[SetAttackerPrankViewModel.RecoverLastAttackers()] CharacterDataInfo not found! | charId/playerItemId = {0}", playerItemId);
                    continue;
                }

                resultCharacters.Add(character);
            }
            // Characters go to the match facade only after every id is checked, so a cleared list
            // adds none.
            foreach (var resultCharacter in resultCharacters)
            {
                _matchFacade.SetAttacker(resultCharacter);
            }
        }

        /// <summary>
        /// Joins the non-empty CharacterIds of all slots with '|', skipping empty slots. For
        /// example, slots "a", empty and "b" give "a|b". The trailing separator left by the loop is
        /// removed.
        /// </summary>
        private string ConvertAttackersToString(AttackerButtonViewModel[] attackers)
        {
            var returnStr = new StringBuilder();
            for(var i = 0; i < attackers.Length; i++)
            {
                var playerItemId = attackers[i].CharacterId;
                if (string.IsNullOrEmpty(playerItemId))
                {
                    continue;
                }
                returnStr.Append(playerItemId);
                returnStr.Append(_attackersStringSeparator);
            }
            if (returnStr.Length > 0 && returnStr[returnStr.Length - 1] == _attackersStringSeparator)
            {
                returnStr.Remove(returnStr.Length - 1, 1);
            }
            return returnStr.ToString();
        }

        private string GetLastAttackersString()
        {
            // Returns null when nothing has been saved yet.
            return PlayerPrefsPersistenceService.GetString(EPersistentDataKey.LastAttackers, null);
        }

        /// <summary>
        /// Like the restore, this does nothing until the tutorial is done. Save writes the prefs
        /// straight away after setting them.
        /// </summary>
        private void SetLastAttackersString(string attackersString)
        {
            if (!ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted())
            {
                // we don't want to add last assigned characters in the tutorial
                return;
            }

            PlayerPrefsPersistenceService.SetString(EPersistentDataKey.LastAttackers, attackersString);
            PlayerPrefsPersistenceService.Save();
        }
    }
}
