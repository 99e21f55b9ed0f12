/*
 * Read-only quest data: identity and display strings, start and expiration times, an accepted time
 * that is nullable and so may be absent, one milestone, and a state whose type comes from
 * GooglePlayGames.Native.PInvoke.
 */
using GooglePlayGames.Native.PInvoke;
using System;

namespace GooglePlayGames.BasicApi.Quests
{
    public interface IQuest
    {
        string Id { get; }

        string Name { get; }

        string Description { get; }

        string BannerUrl { get; }

        string IconUrl { get; }

        DateTime StartTime { get; }

        DateTime ExpirationTime { get; }

        DateTime? AcceptedTime { get; }

        IQuestMilestone Milestone { get; }

        QuestState State { get; }
    }
}
