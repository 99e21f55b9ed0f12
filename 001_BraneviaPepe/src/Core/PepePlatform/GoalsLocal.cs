/*
 * Serves a fixed, in-memory set of goals so the goal screens work without a server. Initialize
 * builds three goals, each with a reset time two hours ahead: two are already complete and
 * claimable, and one is far from done. GetGoals hands back that same list, and the achievement
 * list is always empty. ClaimGoal accepts only a claimable, complete goal and finishes on a later
 * frame through a coroutine, which marks the shared goal object Claimed and then calls the
 * callback. Initialize must run before GetGoals or ClaimGoal, since the list is null until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class GoalsLocal : IGoals
    {

        private List<PlayerGoal> _goals ; 

        public GoalsLocal(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Ticks count 100 ns, so dividing the tick difference by 10000 gives Unix
            // milliseconds. The added TimeSpan is 7,200,000 ms, so every goal resets two hours
            // after Initialize runs; for example, a start at 1,000,000 ms gives 8,200,000.
            long currentTimeStamp = (DateTime.Now.ToUniversalTime().Ticks - unixEpoch.Ticks) / 10000 +
                                  (long)(new TimeSpan(2,0,0)).TotalMilliseconds;

            // The first two goals have CurrentProgress equal to TotalProgress and state Claimable,
            // so both pass ClaimGoal's check. The third is Available at 7 of 9999 and is always
            // refused. A reward list may name the same item id more than once with different
            // amounts.
            _goals = new List<PlayerGoal>()
            {
                new PlayerGoal()
                {
                    PlayerItemId = "111",
                    CurrentProgress = 10,
                    TotalProgress = 10,
                    TitleText = "Go horse, go!",
                    NextResetTimestamp = currentTimeStamp,
                    Description = "Code like a virgin in 10 different JIRA tasks",
                    State = EGoalState.Claimable,
                    Rewards = new List<GIItemDropEntity>()
                    {
                        new GIItemDropEntity("79c118bb-724a-4df6-85ec-993084964f87",26,false),
                        new GIItemDropEntity("92b37eb7-85dc-4191-bc46-fa8416cc1af3",100,false),
                        new GIItemDropEntity("87546f6e-0c2e-3555-9fa2-43c37221a157",25,false),
                    }
                },
                new PlayerGoal()
                {
                    PlayerItemId = "69",
                    CurrentProgress = 10,
                    TotalProgress = 10,
                    TitleText = "From shit to shit.",
                    NextResetTimestamp = currentTimeStamp,
                    Description = "A shitty goal that gives you a shitty prize",
                    State = EGoalState.Claimable,
                    Rewards = new List<GIItemDropEntity>()
                    {
                        new GIItemDropEntity("92b37eb7-85dc-4191-bc46-fa8416cc1af3",1,false),
                    }
                },
                new PlayerGoal()
                {
                    PlayerItemId = "222",
                    CurrentProgress = 7,
                    TotalProgress = 9999,
                    TitleText = "Simple goal",
                    NextResetTimestamp = currentTimeStamp,
                    Description = "You won't complete this goal, seriously",
                    State = EGoalState.Available,
                    Rewards = new List<GIItemDropEntity>()
                    {
                        new GIItemDropEntity("92b37eb7-85dc-4191-bc46-fa8416cc1af3",10,false),
                        new GIItemDropEntity("66fcaa1e-9c81-441b-b46a-c6bb74e0618f",5,false),
                        new GIItemDropEntity("bb128dd6-11c8-46d5-8ba2-e8aaa94e8117",43,false),
                        new GIItemDropEntity("0f77ac23-424d-4934-a904-bca98f6d88eb",11,false),
                        new GIItemDropEntity("79c118bb-724a-4df6-85ec-993084964f87",26,false),
                        new GIItemDropEntity("af203362-0157-4256-a059-a6ad082a5ffb",50,false),
                        new GIItemDropEntity("92b37eb7-85dc-4191-bc46-fa8416cc1af3",1000,false),
                        new GIItemDropEntity("87546f6e-0c2e-3555-9fa2-43c37221a157",500,false),
                    },
                }
            };

            Initialized = true;
        }

        public override void AfterInitialize()
        {
        }

        public override IEnumerable<PlayerGoal> GetGoals()
        {
            // Returns the list itself, not a copy, so callers see the State change a claim makes
            // on the same objects.
            return _goals;
        }

        public override IEnumerable<PlayerGoal> GetAchievements()
        {
            // A new empty list on each call, since no achievements are kept locally.
            return new List<PlayerGoal>();
        }

        public override void ClaimGoal(string goalId, Action<PlayerGoal> callback)
        {
            // Find returns null for an id not in the list, so goalId has to be one of "111", "69"
            // or "222".
            var goal = _goals.Find(i => i.PlayerItemId == goalId);
            // A goal that is not Claimable or not complete is ignored, and the callback is never
            // called for it.
            if (goal.State == EGoalState.Claimable && goal.CurrentProgress >= goal.TotalProgress)
            {
                EventProxy.StartCoroutine(FakeClaimRequest(callback, goal));
            }
        }

        private IEnumerator FakeClaimRequest(Action<PlayerGoal> callback, PlayerGoal goal)
        {
            // Waits half a second of scaled game time. The goal stays Claimable until the wait
            // ends, so two ClaimGoal calls within that window both start coroutines and the
            // callback fires twice.
            yield return new WaitForSeconds(0.5f);

            // Changes the object held in _goals, so a later ClaimGoal for the same id fails the
            // Claimable check.
            goal.State = EGoalState.Claimed;
            callback.Invoke(goal);
        }


        /// <summary>
        /// The body is empty, so the callback is never invoked.
        /// </summary>
        public override void ClaimAchievement(string achievementId, Action<PlayerGoal> callback)
        {
            
        }
    }
}
