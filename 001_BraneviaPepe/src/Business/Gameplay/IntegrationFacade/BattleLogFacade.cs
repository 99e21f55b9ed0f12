/*
 * Wraps the client battle log service for defense logs. It fetches the defense log list through
 * the service and checks the locally stored list for competitive or quick play entries. It also
 * claims a competitive play defender reward. When a claim answers, the rewards are raised as a
 * reward drop message, followed by a battle log claimed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.BattleLog;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class BattleLogFacade
    {
        private readonly IBattleLog _battleLogService;

        public BattleLogFacade()
        {
            // The service is resolved once, at construction, so ClientServices must already be
            // registered in the ServiceFactory before this facade is created.
            _battleLogService = ServiceFactory.Instance.Resolve<ClientServices>().Get<IBattleLog>();
        }
        
        public void RequestDefenseLog(Action<List<DefenseLogItemModel>> callback)
        {
            // The callback is handed on as a delegate, so a null callback fails at this line
            // before the service is called.
            _battleLogService.ListDefenseLogs(callback.Invoke);
        }

        public bool HasCompetitivePlayDefenseLog()
        {
            // Reads the shared storage singleton rather than the service, so the answer is only as
            // fresh as whatever last filled DefenseLogList; an empty list gives false.
            for (int i = 0; i < BattleLogStorageService.Instance.DefenseLogList.Count; i++)
            {
                if (BattleLogStorageService.Instance.DefenseLogList[i].IsCompetitivePlay)
                {
                    return true;
                }
            }

            return false;
        }
        
        public bool HasQuickPlayDefenseLog()
        {
            // Same scan as the competitive check, stopping at the first quick play entry.
            for (int i = 0; i < BattleLogStorageService.Instance.DefenseLogList.Count; i++)
            {
                if (BattleLogStorageService.Instance.DefenseLogList[i].IsQuickPlay)
                {
                    return true;
                }
            }

            return false;
        }

        public void ClaimDefenderReward(PlayerItemCompetitivePlayDefenseLog competitivePlayDefenseLog)
        {
            _battleLogService.ClaimDefenderReward(competitivePlayDefenseLog, OnCompetitivePlayClaimResponse);
        }

        private void OnCompetitivePlayClaimResponse(PlayerItemCompetitivePlayDefenseLog competitivePlayDefenseLog)
        {
            // The service's reward collection is copied into a new list before it is wrapped.
            OnClaimResponse(competitivePlayDefenseLog.DefenderRewards.ToList());
        }

        private void OnClaimResponse(List<GIItemDropEntity> defenderRewards)
        {
            // The rewards are wrapped in a goal/quest info of Unknown type and Claimed state, so
            // that its UniqueId can key the RewardDropMessage.
            DailyGoalOrQuestInfo goalQuest = new DailyGoalOrQuestInfo(EGoalQuestType.Unknown)
            {
                Rewards = defenderRewards,
                State = EGoalQuestState.Claimed
            };

            MessageRouter.RaiseMessage(new RewardDropMessage(goalQuest.UniqueId, goalQuest.Rewards));
            // Raised after the reward drop message, so listeners see the rewards before the claim
            // notice.
            MessageRouter.RaiseMessage(new BattleLogClaimedMessage());
        }
    }
}
