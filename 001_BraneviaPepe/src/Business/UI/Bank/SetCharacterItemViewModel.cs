/*
 * Drives one selectable character tile on a team-setup screen, picking either bank defenders or
 * attackers depending on whether the UI is in the SET_DEFENDERS state. SetData stores the
 * character and picks the destination. OnShow resolves the facades, fills the display bindings
 * through UpdateData and, when the character can be picked, computes Enable and subscribes to
 * defender and attacker add and remove messages. Each of those messages updates the shared
 * allocation flag for this character and recomputes Enable. OnSelect hands the character to the
 * bank or matchmaking facade at the end of the frame, and OnDisable drops the subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using Enumeratory = Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class SetCharacterItemViewModel:ViewModel
	{
        /// <summary>
        /// Which team the tile feeds: Bank assigns defenders through BankFacade, while Prank
        /// assigns attackers through MatchMakingFacade.
        /// </summary>
        public enum EScreenDestination
        { 
            Prank,
            Bank
        }

        private CharacterDataInfo _character;
        
        //Services
        private BankFacade _bankFacade;
        private MatchMakingFacade _matchFacade;
        private CharacterFacade _characterFacade;

        /// <summary>
        /// True when this character already sits in the current team, so it can't be picked again;
        /// UpdateData, the message handlers and UpdateEnable all write it.
        /// </summary>
        private bool _isCharAllocated;
        /// <summary>
        /// Decides whether OnShow subscribes to team messages and whether OnDisable unsubscribes;
        /// false when there is no character or when a running campaign doesn't require this
        /// character.
        /// </summary>
        private bool _isElegibleForSelection;

        /// <summary>
        /// Serialized default only; SetData overwrites it from the UI state each time data arrives.
        /// </summary>
        [SerializeField] private EScreenDestination _destination = EScreenDestination.Bank;

        public PropertyBinding<bool> Enable;
        public PropertyBinding<int> QualityIndex;
        public PropertyBinding<int> Level;
        public PropertyBinding<int> EvoLevel;
        public PropertyBinding<int> Rarity;
        public PropertyBinding<int> Power;
        public PropertyBinding<GICharacter> GameItem;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        public PropertyBinding<string> GameItemName;

        public override void SetData(object data)
        {
            // Any UI state other than SET_DEFENDERS counts as Prank.
            _destination = UIManagerUtils.IsAtUIState("SET_DEFENDERS")
                ? EScreenDestination.Bank
                : EScreenDestination.Prank;
            // Because of the else-if, the match facade is also resolved in Bank mode once the bank
            // facade already exists; OnShow resolves all facades anyway on first show.
            if (_destination == EScreenDestination.Bank && _bankFacade == null)
            {
                _bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
            }
            else if (_matchFacade == null)
            {
                _matchFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            }
                 
           
            // A value that isn't a CharacterDataInfo leaves _character null, which UpdateData
            // treats as not eligible.
            _character = data as CharacterDataInfo;
        }

        public override void OnShow()
        {
            // _characterFacade acts as a first-show marker, so all three facades are resolved
            // together only once.
            if (_characterFacade == null)
            {
                ServiceFactory serviceFact = ServiceFactory.Instance;
                _bankFacade = serviceFact.Resolve<BankFacade>();
                _matchFacade = serviceFact.Resolve<MatchMakingFacade>();
                _characterFacade = serviceFact.Resolve<CharacterFacade>();
            }
            
            base.OnShow();
            
            // UpdateData must run before the eligibility check below, since it sets
            // _isElegibleForSelection.
            UpdateData();

            if (_isElegibleForSelection)
            {
                UpdateEnable();

                MessageRouter.AddListener<DefenderRemovedMessage>(OnDefenderRemovedMessageReceived);
                MessageRouter.AddListener<NewDefenderMessage>(OnNewDefenderMessageReceived);
                MessageRouter.AddListener<NewAttackerMessage>(OnNewAttackerMessage);
                MessageRouter.AddListener<AttackerRemovedMessage>(OnAttackerRemovedMessage);
            }
        }

        private void UpdateData()
        {
            if (_character != null)
            {
                LocalTownRaidCharAttribs localTRAttribs = new LocalTownRaidCharAttribs(_character);

                BattleModeFacade battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
                _isElegibleForSelection = true;
                bool campaignIsRunning;
                // campaignIsRunning comes back through the out parameter; the return value only
                // matters while a campaign runs.
                bool characterRequiredForCampaign =
                    battleModeFacade.IsOneOfCampaignRequiredAttackers(out campaignIsRunning,
                        _character.GameItem.Id);

                // There are three cases. With no campaign, the allocation flag is cleared. With a
                // campaign running but not needing this character, the tile is disabled and made
                // ineligible. With a campaign running and the character required, eligibility and
                // the existing flag are kept.
                if (!campaignIsRunning)
                {
                    _isCharAllocated = false;
                }
                else if (!characterRequiredForCampaign)
                {
                    _isElegibleForSelection = false;
                    Enable.Value = false;
                }

                GameItemName.Value = _character.GameItem.Name;
                // Quality is shifted to a zero-based index, so quality 1 becomes index 0.
                QualityIndex.Value = _character.PlayerItem.Quality - 1;
                Level.Value = _character.PlayerItem.Level;
                GameItem.Value = _character.GameItem;
                Rarity.Value = (int)_character.GameItem.Rarity;
                Power.Value = localTRAttribs.Power;
                // Locked characters display evolution level 0.
                EvoLevel.Value = (_character.Unlocked)?_character.PlayerItem.EvolutionLevel:0;
                // Reads the Rarity and EvoLevel values set just above, so those assignments must
                // stay first.
                TazoIndex.Value = _characterFacade.GetTazoIndex(Rarity.Value, EvoLevel.Value);
            }
            else
            {
                _isElegibleForSelection = false;
            }     
        }

        /// <summary>
        /// Marks allocation only on a matching game item id, but recomputes Enable for any message,
        /// because the team size limit can change the result.
        /// </summary>
        private void OnNewAttackerMessage(NewAttackerMessage obj)
        {
            if (_character.GameItem.Id == obj.Attacker.GameItemId)
            {
                _isCharAllocated = true;
            }

            UpdateEnable();
        }

        private void OnAttackerRemovedMessage(AttackerRemovedMessage obj)
        {
            if (_character.GameItem.Id == obj.Attacker.GameItemId)
            {
                _isCharAllocated = false;
            }

            UpdateEnable();
        }

        /// <summary>
        /// Unity callback; it mirrors the condition that guarded subscription in OnShow.
        /// </summary>
        private void OnDisable()
        {
            if (_isElegibleForSelection)
            {
                MessageRouter.RemoveListener<DefenderRemovedMessage>(OnDefenderRemovedMessageReceived);
                MessageRouter.RemoveListener<NewDefenderMessage>(OnNewDefenderMessageReceived);
                MessageRouter.RemoveListener<NewAttackerMessage>(OnNewAttackerMessage);
                MessageRouter.RemoveListener<AttackerRemovedMessage>(OnAttackerRemovedMessage);
            }
        }

        private void OnNewDefenderMessageReceived(NewDefenderMessage obj)
        {
            // This is the only handler that checks for a null character before comparing ids.
            if (_character != null && _character.GameItem.Id == obj.Defender.GameItemId)
            {
                _isCharAllocated = true;
            }

            UpdateEnable();
        }

        private void OnDefenderRemovedMessageReceived(DefenderRemovedMessage obj)
        {
            if (_character.GameItem.Id == obj.Defender.GameItemId)
            {
                _isCharAllocated = false;
            }

            UpdateEnable();
        }

        public void OnSelect()
        {
            StartCoroutine(SetNewCharacter());
        }

        /// <summary>
        /// Waiting for the end of the frame delays the facade call until after this frame's
        /// rendering.
        /// </summary>
        private IEnumerator SetNewCharacter()
        {
            yield return new WaitForEndOfFrame();
            
            if (_destination == EScreenDestination.Bank)
            {
                _bankFacade.SetDefender(_character);
            }
            else
            {
                _matchFacade.SetAttacker(_character);
            }
        }

        public void OnHold()
        {
            // Selects the character in the collection by PlayerItem.ItemId before switching to the
            // collection screen.
            ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(_character.PlayerItem.ItemId);
            UIManager.Instance.ChangeState("COLLECTION_RESUME");
        }

        private void UpdateEnable()
        {
            // In Bank mode, the character counts as allocated if it defends a relevant crate or is
            // already among the bank's pending defenders.
            if (_destination == EScreenDestination.Bank)
            {
                var crates = ServiceFactory.Instance.Resolve<InventoryFacade>()
                    .GetItemsByType(Enumeratory.EPlayerItemType.Crate);

                for (int i = 0; i < crates.Count; i++)
                {
                    var c = crates[i] as PlayerItemCrate;
                    if (c == null) continue;

                    // A crate is relevant when the account owns it and it is assigned, or when it
                    // is contested in either contest state; all other crates are skipped.
                    bool isOwnAssigned = c.State == ECrateState.Assigned && c.OwnerId == AccountSystem.Instance.Owner;
                    bool isContested = c.ContestState == ECrateContestState.RevengeAvailable ||
                                       c.ContestState == ECrateContestState.BeingContested;
                    if (!isOwnAssigned && !isContested)
                        continue;

                    // Reads the owner's side when the account owns the crate, otherwise the
                    // contestant's side; crate defenders are matched on PlayerItemId.
                    CrateContestantInfo info = c.OwnerId == AccountSystem.Instance.Owner ? c.OwnerInfo : c.ContestantInfo;
                    if (info.Defenders.Contains(_character.PlayerItem.PlayerItemId))
                    {
                        _isCharAllocated = true;
                        break;
                    }
                }
                
                // This branch only ever sets the flag to true and never clears it, so a true value
                // from earlier calls is kept.
                if (!_isCharAllocated)
                {
                    // The bank defender list is matched by ItemId, not PlayerItemId.
                    _isCharAllocated = _bankFacade.Defenders.Count > 0 && _bankFacade.Defenders.Contains(_character.PlayerItem.ItemId);
                }

                // Enabled only if the character is free and the team has room; with
                // MaxCharactersPerTeam at 3, two defenders give true and three give false.
                bool bRes = !_isCharAllocated &&
                            ((_bankFacade.Defenders.Count <
                              _matchFacade.BattleConfig.MaxCharactersPerTeam));
                // Unity only runs coroutines on active objects, so an inactive tile sets the value
                // at once instead.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(EnableAtEndOfFrame(bRes));
                }
                else
                {
                    Enable.Value = bRes;
                }
            }
            else
            {
                // Prank mode recomputes the flag from the attacker list by game item id on every
                // call and sets Enable immediately.
                _isCharAllocated = _matchFacade.Attackers.Exists(item => item.GameItemId == _character.GameItem.Id);

                bool bRes = !_isCharAllocated &&
                            ((_matchFacade.Attackers.Count <
                              _matchFacade.BattleConfig.MaxCharactersPerTeam));
                Enable.Value = bRes;     
            }
        }

        /// <summary>
        /// Deferred setter for Enable, used by Bank mode while the object is active.
        /// </summary>
        private IEnumerator EnableAtEndOfFrame(bool boolVal)
        {
            yield return new WaitForEndOfFrame();

            Enable.Value = boolVal;
        }
    }
}
