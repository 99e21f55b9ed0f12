/*
 * Connects the UI's campaign (PvE) flow to a BaseBattleModeService. The constructor indexes every
 * stage of the service's campaigns by stage id. Navigation moves from campaign to chapter or act
 * to stage by switching UI states. Selecting a stage sets CurrentStage, which the start, end and
 * required-attacker methods then read; ending a stage moves it to LastStage and clears it.
 * Level-up, character-unlock and league messages, plus a timer that reschedules itself at each
 * whole-day boundary of server time, ask the service for fresh info on any campaign whose unlock
 * requirement reports a change. Energy and gem checks gate stage selection, auto-win and refresh,
 * and send the player to purchase screens when short.
 */
using System;
using System.Collections.Generic;

using Frictionless;

using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;

using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Business.UI.GameModes;

using Branevia.Pepe.Common.Localization;

using Branevia.Messaging;

using Branevia.UI.Base;

using Branevia.Pepe.Core.PepePlatform.Services.BattleMode;

using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;

using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class BattleModeFacade
    {
        /// <summary>
        /// Keyed by StageId and filled only by the constructor from the campaigns the service
        /// returns at that moment; nothing in this class adds to it later.
        /// </summary>
        public Dictionary<string,StageInfo> Stages { get; private set; }

        /// <summary>
        /// Set by SelectStage and cleared by RequestEndStage, CancelStage or CancelCurrentStage.
        /// Null means no campaign battle is selected, and RequestStartStage and the
        /// required-attacker checks rely on that.
        /// </summary>
        public StageInfo CurrentStage { get; private set; }
        /// <summary>
        /// Keeps the stage that RequestEndStage just finished, because CurrentStage is nulled in
        /// the same call.
        /// </summary>
        public StageInfo LastStage { get; private set; }

        /// <summary>
        /// Set by SelectChapter and SelectAct; its IsChallenge flag picks between the
        /// DAILY_CHALLENGES and CAMPAIGN screens.
        /// </summary>
        public ChapterInfo SelectedChapter { get; private set; }

        public List<CampaignInfo> Campaigns
        {
            // Goes to the service on every read instead of caching, so loops take a local copy
            // first, as GetDailyChallengeCampaign does.
            get { return _battleModeService.GetCampaigns(); }
        }

        private readonly BaseBattleModeService _battleModeService;

        /// <summary>
        /// Invoked with no arguments at the end of OnAutoWinSucceeded, after any reward popup has
        /// been requested, whether or not there were rewards.
        /// </summary>
        public Action AutoWinSucceededCallback;

        /// <summary>
        /// Category and event tags that identify the day-boundary action registered with
        /// ActionScheduler.
        /// </summary>
        private const string _campaignTag = "campaign";
        private const string _eventTag    = "weekday";

        // -------------------------------------------
        // Init
        // -------------------------------------------
        public BattleModeFacade(BaseBattleModeService battleModeService)
        {
            _battleModeService = battleModeService;

            Stages = new Dictionary<string, StageInfo>();

            List<CampaignInfo> campaigns = _battleModeService.GetCampaigns();
            for (int i = 0; i < campaigns.Count; ++i)
            {
                CampaignInfo campaign = campaigns[i];
                for (int j = 0; j < campaign.Chapters.Count; ++j)
                {
                    ChapterInfo chapter = campaign.Chapters[j];
                    for (int k = 0; k < chapter.Acts.Count; ++k)
                    {
                        ActInfo act = chapter.Acts[k];
                        for (int l = 0; l < act.Stages.Count; ++l)
                        {
                            StageInfo stage = act.Stages[l];
                            // A stage id seen a second time is logged as an error and the first
                            // stage keeps the key, so Add never throws on a duplicate.
                            if (Stages.ContainsKey(stage.StageId))
                            {
                                UnityEngine.Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("Stage already added! stage.StageId = {0} | stage.GameItem.Name = {1}", null, 0), stage.StageId, (stage.GameItem != null) ? stage.GameItem.Name : string.Empty);
                            }
                            else
                            {
                                Stages.Add(stage.StageId, stage);
                            }
                        }
                    }
                }
            }
            // Starts the day-boundary timer chain; OnWeekDayEventReceived schedules the next link
            // each time it fires.
            ScheduleWeekDayEvent();

            MessageRouter.AddListener<LevelUpMessage>(OnLevelUpMessageReceived);
            MessageRouter.AddListener<NewCharacterUnlockedMessage>(OnNewCharacterUnlockedMessageReceived);

            // Triggers campaign update when we move up or down a league
            MessageRouter.AddListener<LeaguePromotionMessage>(OnLeagueMessageReceived);
            MessageRouter.AddListener<LeagueDemotionMessage>(OnLeagueMessageReceived);
        }

        /// <summary>
        /// Removes the same four listeners the constructor adds, so the two lists must stay in
        /// step.
        /// </summary>
        ~BattleModeFacade()
        {
            MessageRouter.RemoveListener<LevelUpMessage>(OnLevelUpMessageReceived);
            MessageRouter.RemoveListener<NewCharacterUnlockedMessage>(OnNewCharacterUnlockedMessageReceived);

            MessageRouter.RemoveListener<LeaguePromotionMessage>(OnLeagueMessageReceived);
            MessageRouter.RemoveListener<LeagueDemotionMessage>(OnLeagueMessageReceived);
        }

        // -------------------------------------------
        // Event
        // -------------------------------------------
        private void ScheduleWeekDayEvent()
        {
            GlobalTimeFacade timeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

            long time = timeFacade.ServerTime();
            // Treats server time as milliseconds and computes the seconds left until the next
            // multiple of 86400000 ms. For example, if time % 86400000 is 86000000, the result is
            // 400000 ms, or 400 seconds.
            double seconds = (86400000L - (time % 86400000L)) / 1000.0;

            // The extra second puts the callback just past the boundary rather than on it, so 400
            // seconds becomes 401.
            ServiceFactory.Instance.Resolve<ActionScheduler>().ScheduleAction(_campaignTag, _eventTag, seconds + 1, OnWeekDayEventReceived, false, true);
        }

        private void OnLeagueMessageReceived(LeagueDemotionMessage obj)
        {
            // Checks every campaign against the BelowLeague reason, passing the message's Info as
            // the data.
            RequestCampaignUpdateIfChanged(ELockReason.BelowLeague, obj.Info);
        }

        private void OnNewCharacterUnlockedMessageReceived(NewCharacterUnlockedMessage obj)
        {
            RequestCampaignUpdateIfChanged(ELockReason.MissingCharacter, obj.NewItem);
        }

        private void OnLevelUpMessageReceived(LevelUpMessage obj)
        {
            RequestCampaignUpdateIfChanged(ELockReason.BelowLevel, obj.Experience);
            // A level-up can both lift a below-level lock and impose an above-level lock, so both
            // reasons are checked with the same experience data.
            RequestCampaignUpdateIfChanged(ELockReason.AboveLevel, obj.Experience);
        }

        private void OnWeekDayEventReceived()
        {
            RequestCampaignUpdateIfChanged(ELockReason.LockedByDay, null);
            // Reschedules only after the day-lock check, giving one check per day boundary.
            ScheduleWeekDayEvent();
        }

        private void RequestCampaignUpdateIfChanged(ELockReason reason, object data)
        {
            List<CampaignInfo> campagins = _battleModeService.GetCampaigns();
            for (int i = 0; i < campagins.Count; ++i)
            {
                // Each campaign decides for itself whether the reason and data affect it. The
                // update is requested with a null callback, so nothing here waits for or reacts to
                // the result.
                if (campagins[i].HasUnlockRequirementChanged(reason, data))
                {
                    //If this campaign requirements changes lets request an update
                    _battleModeService.RequestUpdatedCampaignInfo(campagins[i].CampaignId, null);
                }
            }
        }

        // -------------------------------------------
        // Public Methods
        // -------------------------------------------
        public void RequestStartStage(Action successCallback, Action errorCalback)
        {
            // With no selected stage, nothing is tracked or requested and neither callback is
            // invoked.
            if (CurrentStage != null)
            {
                AnalyticsManager.Instance.TrackPveEvent(AnalyticsManager.PrankAnalyticsEvent.PrankStart, CurrentStage, false, TutorialManagerV2.Instance.StepActive);
                
                _battleModeService.RequestStartStage(CurrentStage, successCallback, errorCalback);
            }
        }

        public void RequestEndStage(List<string> attackers, IEnumerable<BaseTownRaidCharAttribs> defenders, int starCount, 
            bool wonBattle, Action<List<GIItemDropEntity>> successCallback, 
            Dictionary<string, int> attackersPowerMap = null, Dictionary<string, int> defendersPowerMap = null)
        {
            // Analytics and the service request both use CurrentStage, so they must run before it
            // is cleared below.
            AnalyticsManager.Instance.TrackPveEvent(AnalyticsManager.PrankAnalyticsEvent.PrankEnd, CurrentStage, wonBattle,
                TutorialManagerV2.Instance.StepActive);
            _battleModeService.RequestEndStage(CurrentStage, attackers, defenders, starCount, wonBattle, successCallback, attackersPowerMap, defendersPowerMap);

            // Clearing after the request ends the battle selection; LastStage keeps the finished
            // stage for later readers.
            LastStage = CurrentStage;
            CurrentStage = null;
        }

        /// <summary>
        /// True only when a stage has been selected through SelectStage and the UI is still at
        /// SET_ATTACKERS.
        /// </summary>
        public bool IsCampaignAndSetAttackersState()
        {
            // We are in SET ATTACKERS and currently in a campaign battle
            return CurrentStage != null && UIManagerUtils.IsAtUIState("SET_ATTACKERS");
        }

        public bool AnyCampaignRequiredAttackers()
        {
            GIStage campaignStageGameItem = null;
            // Discards the stage item and answers only whether the current stage has any required
            // attackers.
            return AnyCampaignRequiredAttackers(out campaignStageGameItem);
        }

        public bool AnyCampaignRequiredAttackers(out GIStage campaignStageGameItem)
        {
            bool isCampaignAndSetAttackersState;
            // A null character id makes the shared check return whether required attackers exist,
            // not whether a given character is one of them.
            return VerifyCampaignRequiredAttackers(out campaignStageGameItem, out isCampaignAndSetAttackersState, null);
        }

        public bool IsOneOfCampaignRequiredAttackers(string characterGameItemId)
        {
            bool isCampaignAndSetAttackersState;
            // The state flag is discarded; callers needing it use the overload below.
            return IsOneOfCampaignRequiredAttackers(out isCampaignAndSetAttackersState, characterGameItemId);
        }

        public bool IsOneOfCampaignRequiredAttackers(out bool isCampaignAndSetAttackersState, string characterGameItemId)
        {
            GIStage campaignStageGameItem;
            return VerifyCampaignRequiredAttackers(out campaignStageGameItem, out isCampaignAndSetAttackersState, characterGameItemId);
        }

        /// <summary>
        /// Suppose a stage requires "a" and "b". Then id "a" gives true, "c" gives false, and a
        /// null or empty id gives true because requirements exist. If a stage's required list is
        /// empty, any non-empty id gives true and a null id gives false. Outside a campaign
        /// SET_ATTACKERS state every case gives false, and the stage item stays null.
        /// </summary>
        private bool VerifyCampaignRequiredAttackers(out GIStage campaignStageGameItem, out bool isCampaignAndSetAttackersState, string characterGameItemId)
        {
            // Check if we are in SET ATTACKERS and currently in a campaign battle
            isCampaignAndSetAttackersState = IsCampaignAndSetAttackersState();

            bool isOneOfRequiredAttackers = false;
            bool hasRequiredAttackers = false;

            campaignStageGameItem = null;

            if (isCampaignAndSetAttackersState)
            {
                // Get Campaign Stage GameItem
                GameItemFacade gameitemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
                // Looks up the item by stage id. A missing item, or one that is not a GIStage,
                // yields null through the as cast and is only logged.
                campaignStageGameItem = gameitemFacade.GetGameItemById(CurrentStage.StageId, GameItemType.Stage) as GIStage;

                if (campaignStageGameItem == null)
                {
                    UnityEngine.Debug.LogError("[BattleModeFacade.VerifyCampaignRequiredAttackers()] GICampaignStage not found for " + CurrentStage.StageId);
                }
                else
                {
                    // Check if we have any Required Attackers
                    List<string> requiredCharacters = campaignStageGameItem.RequiredCharacters;

                    // An empty required list means no restriction, so every character counts as
                    // allowed.
                    if (requiredCharacters.Count > 0)
                    {
                        // We have required character
                        hasRequiredAttackers = true;

                        // Check if the selected character is one of them
                        if (requiredCharacters.Contains(characterGameItemId))
                        {
                            isOneOfRequiredAttackers = true;
                        }
                    }
                    else
                    {
                        // No Required character
                        isOneOfRequiredAttackers = true;
                    }
                }
            }

            // Choosing between the two flags on the id lets one routine serve both the "any
            // required?" and "is this one required?" questions.
            if (string.IsNullOrEmpty(characterGameItemId))
                return hasRequiredAttackers;

            return isOneOfRequiredAttackers;
        }

        public void SelectCampaignStage(StageInfo stage)
        {
            InventoryFacade inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // The energy item id comes from the act's game item, while the amount needed comes
            // from the stage's BattleCost.
            PlayerItem energyItem = inventoryFacade.GetItem(stage.Act.GameItem.StageBattleCostItemId);

            // A missing inventory item counts as no energy, and an equal quantity is enough. For
            // example, with a cost of 6, a quantity of 6 passes and 5 opens a popup.
            bool hasEnergy = energyItem != null && energyItem.Quantity >= stage.GameItem.BattleCost;

            // If the cost item is the token's battle energy, the player goes to
            // OUT_OF_BATTLE_ENERGY. Any other cost item opens BUY_ENERGY_POPUP with that item and
            // the exact cost.
            if (!hasEnergy)
            {
                // Stage Cost === Energy needed
                if (stage.Act.GameItem.StageBattleCostItemId == inventoryFacade.Token.BattleEnergyId)
                {
                    // Battle Energy
                    BattleEnergyData data = new BattleEnergyData
                    {
                        EnergyItemId = stage.Act.GameItem.StageBattleCostItemId
                    };

                    UIManager.Instance.ChangeState("OUT_OF_BATTLE_ENERGY", false, data);
                }
                else
                {
                    // Campaign Energy
                    ShopEnergyData data = new ShopEnergyData
                    {
                        CostItemId = stage.Act.GameItem.StageBattleCostItemId,
                        CostQuantity = stage.GameItem.BattleCost,
                        EnergyType = EEnergyPopupType.CampaignEnergy
                    };

                    UIManager.Instance.ChangeState("BUY_ENERGY_POPUP", false, data);
                }
            }
            else
            {
                // Only a player with enough energy reaches stage selection; no energy is deducted
                // here.
                SelectStage(stage);
            }
        }

        public void SelectStage(StageInfo stage)
        {
            // this stage will start
            CurrentStage = stage;

            // Wraps each defender of the stage's game item in a RemoteTownRaidCharAttribs, in list
            // order, and hands them to matchmaking before the UI moves on.
            List<BaseTownRaidCharAttribs> defenders = new List<BaseTownRaidCharAttribs>();
            for (int i = 0; i < stage.GameItem.Defenders.Count; i++)
            {
                defenders.Add(new RemoteTownRaidCharAttribs(stage.GameItem.Defenders[i]));
            }

            MatchMakingFacade mmFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            mmFacade.SelectCampaignDefenders(defenders);

            // Entering SET_ATTACKERS while CurrentStage is set is exactly what
            // IsCampaignAndSetAttackersState later detects.
            UIManager.Instance.ChangeState("SET_ATTACKERS", false, false);
        }

        public void CancelStage(StageInfo stage)
        {
            // Clears the selection only when the ids match, so a cancel for a different stage
            // leaves the current one selected; null on either side does nothing.
            if (stage != null && CurrentStage != null && stage.StageId == CurrentStage.StageId)
            {
                CurrentStage = null;
            }
        }

        public void CancelCurrentStage()
        {
            CurrentStage = null;
        }

        public bool RefreshStage(StageInfo stage)
        {
            InventoryFacade inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // Uses a strict less-than, so exactly enough gems proceeds. When gems are short, the
            // gem store link opens and false is returned without contacting the service.
            if (inventoryFacade.Currency.Gem < stage.GameItem.RefreshCost)
            {
                StoreLinkFacade storeLinkFacade = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
                storeLinkFacade.LinkToStore(EStoreElement.Gem);

                return false;
            }
            else
            {
                _battleModeService.RefreshStage(stage);

                return true;
            }
        }

        public void SelectCampaign(CampaignInfo campaign)
        {
            // A campaign with a single chapter skips the CHAPTERS screen and opens that chapter
            // directly.
            if (campaign.Chapters.Count == 1)
            {
                SelectChapter(campaign.Chapters[0]);
            }
            else
            {
                UIManager.Instance.ChangeState("CHAPTERS", false, campaign);
            }
        }

        public void SelectChapter(ChapterInfo chapter)
        {
            SelectedChapter = chapter;

            string uistate;
            if (SelectedChapter.IsChallenge)
            {
                uistate = "DAILY_CHALLENGES";
            }
            else
            {
                uistate = "CAMPAIGN";
            }

            UIManager.Instance.ChangeState(uistate, false, chapter);
        }

        public void SelectAct(ActInfo act)
        {
            // Takes the chapter from the act itself, so the screen choice follows the act even if
            // another chapter was selected before.
            SelectedChapter = act.Chapter;

            string uistate;
            if (SelectedChapter.IsChallenge)
            {
                uistate = "DAILY_CHALLENGES";
            }
            else
            {
                uistate = "CAMPAIGN";
            }

            UIManager.Instance.ChangeState(uistate, false, act);
        }

        public void PauseErrorNotification()
        {
            _battleModeService.PauseErrorNotification();
        }

        public void ResumeErrorNotification()
        {
            _battleModeService.ResumeErrorNotification();
        }

        public CampaignInfo GetDailyChallengeCampaign()
        {
            CampaignInfo campaign = null;

            // Copied once because the Campaigns property goes to the service on every read.
            List<CampaignInfo> campaigns = Campaigns;
            for (int i = 0; i < campaigns.Count; ++i)
            {
                // Returns the first campaign that reports an available daily challenge, or null
                // when none does or the list is empty.
                if (campaigns[i].IsAvailableDailyChallenge())
                {
                    campaign = campaigns[i];
                    break;
                }
            }

            return campaign;
        }

        public void StageAutoWin(StageInfo stage)
        {
            InventoryFacade inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // Challenge chapters skip the energy check. Other stages compare BattleCost against
            // the token's CampaignEnergy: a cost of 5 with 4 energy opens the popup, and 5 with 5
            // proceeds.
            if (!stage.Act.Chapter.IsChallenge && (stage.GameItem.BattleCost > inventoryFacade.Token.CampaignEnergy))
            {
                //Not enough energy
                ShopEnergyData data = new ShopEnergyData
                {
                    CostItemId = inventoryFacade.Token.CampaignEnergyId,
                    CostQuantity = 0,
                    EnergyType = EEnergyPopupType.CampaignEnergy
                };

                // Unlike SelectCampaignStage, the popup is given the campaign energy id and a
                // CostQuantity of 0.
                UIManager.Instance.ChangeState("BUY_ENERGY_POPUP", false, data);
            }
            else
            {
                // The blocker goes up before the request and is taken down in OnAutoWinSucceeded.
                UIManager.Instance.ChangeState("BLOCKER_LOADING");
                // The lambda captures the stage so that the success handler can read its reward
                // id.
                _battleModeService.RequestStageAutoWin(stage, rewards=>OnAutoWinSucceeded(stage,rewards));
            }
        }

        private void OnAutoWinSucceeded(StageInfo stage, List<GIItemDropEntity> rewards)
        {
            //Remove blocker loading
            UIManager.Instance.DisableLayer(6);

            //Show reward pop up
            if (rewards != null && rewards.Count > 0)
            {
                // The reward popup appears only for a non-empty reward list and uses the stage's
                // RewardId; the callback below runs either way.
                LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                string lostRewardsText = localizationService.Localize("ui_text_battle_loot_victory");
                ServiceFactory.Instance.Resolve<RewardPopupFacade>().ShowStoreRewardsPopup(lostRewardsText, rewards, stage.Rewards.RewardId);
            }

            //Refresh stars on campaigns
            AutoWinSucceededCallback?.Invoke();
        }
    }
}
