// Stand-in for the game's server: the campaigns (campaign, chapters, acts, stages of the game items), the player's
// progress through them, and the stage battles (start, finish, auto win, refresh).
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Battle.Campaign.V2;
using Pepe.Client.Services.Service.InfoButton.Hash;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage;
using Pepe.Client.Services.Transport.Data.Prioritization;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.InfoButton;
using Pepe.Client.Services.Transport.InfoButton.Hash;
using Thrift.Collections;

namespace GameServer
{
    /// <summary>
    /// A campaign's chapters, a chapter's acts and an act's stages are unlocked in order: a stage once the one before
    /// it has its StartCountToNextStage stars (at least one), an act or a chapter that RequiresPreviousCompletion once
    /// every stage before it has a star; none below its RequiredPlayerLevel. A stage is won at most
    /// AllowedCompletionsInPeriod times in the campaign's period (RefreshWindowInMillis, a day when none), unless
    /// refreshed; each start costs its BattleCost of the act's StageBattleCostItemId. Its first win gives its initial
    /// reward, later ones its subsequent reward; a win's stars count into the solo star crate's round.
    /// </summary>
    public static class Campaign
    {
        private const long Day = 86400000;

        public static void Register(Server server)
        {
            server.Handle<ListCoreCampaigns>(call => new TListCampaignInfoResponse
            {
                CampaignInfo = Items<TCampaignV2>(call).Where(c => c.IsAvailable).Select(c => Info(call, c)).ToList()
            });
            server.Handle<GetPlayerCampaignStatus>(call =>
            {
                TCampaignV2 campaign = Find<TCampaignV2>(call, call.Get<TGetPlayerCampaignStatusRequest>().CampaignId);
                return new TPlayerCampaignStatus { CampaignId = campaign.Id, NextResetTime = (Period(call, campaign) + 1) * Window(campaign) };
            });
            server.Handle<GetUpdatedCampaignInfo>(call => new TGetCampaignInfoResponse
            {
                CampaignInfo = Info(call, Find<TCampaignV2>(call, call.Get<TGetCampaignInfoRequest>().CampaignId))
            });
            server.Handle<GetUpdatedStageInfo>(call =>
            {
                var request = call.Get<TGetStageInfoRequest>();
                return new TGetStageInfoResponse { CampaignStageInfo = StageInfo(call, request.CampaignId, request.StageId) };
            });

            server.Handle<StartStage>(call =>
            {
                var request = call.Get<TStartStageRequest>();
                TStage stage = Playable(call, request.CampaignId, request.ActId, request.StageId);
                Models.Take(call, Find<TAct>(call, request.ActId).StageBattleCostItemId, stage.BattleCost);
                call.Player.StartedStage = stage.Id;
                return null;
            });
            server.Handle<FinishStage>(call =>
            {
                var request = call.Get<TFinishStageRequest>();
                if (call.Player.StartedStage != request.StageId) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "stage " + request.StageId + " was not started");
                var drops = new List<TItemDrop>();
                if (request.Won) drops = Win(call, request.CampaignId, request.StageId, Bank.CountStars(call, request.StarCount));
                call.Player.StartedStage = null;
                return new TFinishStageResponse { ItemDrops = drops };
            });
            server.Handle<AutoWin>(call =>
            {
                var request = call.Get<TAutoWinRequest>();
                TStage stage = Playable(call, request.CampaignId, request.ActId, request.StageId);
                if (!stage.IsAutoWinEnabled || Progress(call, request.CampaignId, stage.Id).Stars < 3)
                {
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "stage " + stage.Id + " can't be won without a battle");
                }

                Models.Take(call, Find<TAct>(call, request.ActId).StageBattleCostItemId, stage.BattleCost);
                return new TAutoWinResponse { ItemDrops = Win(call, request.CampaignId, stage.Id, 3) };
            });
            server.Handle<RefreshStage>(call =>
            {
                var request = call.Get<TRefreshStageRequest>();
                TStage stage = Find<TStage>(call, request.StageId);
                Models.Take(call, Find<TAct>(call, request.ActId).RefreshCostItemId, stage.RefreshCost);
                Progress(call, request.CampaignId, stage.Id).Wins = 0;
                return null;
            });
            // What the act screen shows of its stages' rewards: a stage's reward hash names its reward here.
            server.Handle<ListHashInfo>(call => new TListHashInfoResponse
            {
                HashInfoMap = (call.Get<TListHashInfoRequest>().HashIdentifiers ?? new THashSet<string>())
                    .ToDictionary(id => id, id => Gacha.RewardInfo(call.Server.Content, id, i => false, new List<TRewardItem>()))
            });
        }

        /// <summary>The stage, which must be unlocked and have a win left in its period.</summary>
        private static TStage Playable(Call call, string campaignId, string actId, string stageId)
        {
            TStageInfo info = StageInfo(call, campaignId, stageId);
            if (!info.Enabled.Enabled || info.RemainingCompletionsInPeriod <= 0 || !Find<TAct>(call, actId).Stages.Any(s => s.ModelReference == stageId))
            {
                throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "stage " + stageId + " can't be played now");
            }

            return Find<TStage>(call, stageId);
        }

        /// <summary>Counts a win of the stage with the stars and gives its reward: the initial one the first time.</summary>
        private static List<TItemDrop> Win(Call call, string campaignId, string stageId, int stars)
        {
            TStage stage = Find<TStage>(call, stageId);
            StageProgress progress = Progress(call, campaignId, stageId);
            string reward = progress.Stars > 0 ? stage.SubsequentRewardReference : stage.InitialRewardReference;
            progress.Stars = Math.Max(progress.Stars, stars);
            progress.Wins++;
            return Models.GiveReward(call, reward);
        }

        private static TStageInfo StageInfo(Call call, string campaignId, string stageId)
        {
            TStageInfo stage = Info(call, Find<TCampaignV2>(call, campaignId)).ChaptersInfo.SelectMany(c => c.ActStatus).SelectMany(a => a.StageStatus)
                .FirstOrDefault(s => s.StageId == stageId);
            if (stage == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no stage " + stageId + " in campaign " + campaignId);
            return stage;
        }

        /// <summary>The campaign as the player stands in it: each chapter, act and stage unlocked or not, with the stars won.</summary>
        private static TCampaignInfo Info(Call call, TCampaignV2 campaign)
        {
            var info = new TCampaignInfo { CampaignId = campaign.Id, ChaptersInfo = new List<TChapterInfo>(), Enabled = Status(call, true, campaign.RequiredPlayerLevel, true) };
            bool chaptersDone = true;
            foreach (TChapter chapter in Items<TChapter>(call, campaign.Chapters))
            {
                bool daily = chapter.DaysAvailable != null && chapter.DaysAvailable.Count > 0;
                var chapterInfo = new TChapterInfo
                {
                    ChapterId = chapter.Id,
                    ActStatus = new List<TActInfo>(),
                    Enabled = Status(call, info.Enabled.Enabled, chapter.RequiredPlayerLevel, chaptersDone || !chapter.RequiresPreviousCompletion),
                    RemainingCompletionsInPeriod = daily ? chapter.AllowedCompletionsInPeriod : -1
                };
                bool actsDone = true;
                foreach (TAct act in Items<TAct>(call, chapter.Acts))
                {
                    var actInfo = new TActInfo
                    {
                        ActId = act.Id,
                        StageStatus = new List<TStageInfo>(),
                        Enabled = Status(call, chapterInfo.Enabled.Enabled, act.RequiredPlayerLevel, actsDone || !act.RequiresPreviousCompletion)
                    };
                    bool previousWon = true;
                    foreach (TStage stage in Items<TStage>(call, act.Stages))
                    {
                        StageProgress progress = Progress(call, campaign.Id, stage.Id);
                        actInfo.StageStatus.Add(new TStageInfo
                        {
                            StageId = stage.Id,
                            MaximumStarCount = progress.Stars,
                            RemainingCompletionsInPeriod = stage.AllowedCompletionsInPeriod - progress.Wins,
                            Enabled = Status(call, actInfo.Enabled.Enabled, stage.RequiredPlayerLevel, previousWon)
                        });
                        previousWon = progress.Stars >= Math.Max(1, stage.StartCountToNextStage);
                        actsDone &= progress.Stars > 0;
                        chapterInfo.EarnedStars += progress.Stars;
                        chapterInfo.TotalStars += 3;
                    }

                    chapterInfo.ActStatus.Add(actInfo);
                }

                chaptersDone &= actsDone;
                info.EarnedStars += chapterInfo.EarnedStars;
                info.TotalStars += chapterInfo.TotalStars;
                info.ChaptersInfo.Add(chapterInfo);
            }

            return info;
        }

        /// <summary>Unlocked when the level is reached, the one before is done and what holds it is unlocked.</summary>
        private static TUnlockStatus Status(Call call, bool parentEnabled, short requiredLevel, bool previousDone)
        {
            var reasons = new List<TELockReason>();
            if (Handlers.Level(call.Player) < requiredLevel) reasons.Add(TELockReason.BelowLevel);
            if (!previousDone) reasons.Add(TELockReason.MissingPrevious);
            return new TUnlockStatus { Enabled = parentEnabled && reasons.Count == 0, LockReasonList = reasons };
        }

        /// <summary>The player's progress on the stage, its wins counted afresh in each period of the campaign.</summary>
        private static StageProgress Progress(Call call, string campaignId, string stageId)
        {
            StageProgress progress;
            if (!call.Player.Stages.TryGetValue(stageId, out progress)) call.Player.Stages[stageId] = progress = new StageProgress();
            long period = Period(call, Find<TCampaignV2>(call, campaignId));
            if (progress.Period != period)
            {
                progress.Period = period;
                progress.Wins = 0;
            }

            return progress;
        }

        private static long Window(TCampaignV2 campaign)
        {
            return campaign.RefreshWindowInMillis > 0 ? campaign.RefreshWindowInMillis : Day;
        }

        private static long Period(Call call, TCampaignV2 campaign)
        {
            return call.Server.State.Now() / Window(campaign);
        }

        private static IEnumerable<T> Items<T>(Call call) where T : class
        {
            return Models.GameItems(call.Server.Content).OfType<T>();
        }

        /// <summary>The game items that the references name, in order of their weight.</summary>
        private static IEnumerable<T> Items<T>(Call call, List<TSinglePrioritizedModelReference> references) where T : class
        {
            return (references ?? new List<TSinglePrioritizedModelReference>()).OrderBy(r => r.Weight).Select(r => Find<T>(call, r.ModelReference));
        }

        private static T Find<T>(Call call, string id) where T : class
        {
            T item = Models.GameItem<T>(call.Server.Content, id);
            if (item == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no " + typeof(T).Name + " " + id);
            return item;
        }
    }
}
