/*
 * Read-only milestone data linking an event and a quest, with unsigned current and target counts,
 * raw reward bytes and a state.
 */
using GooglePlayGames.Native.PInvoke;
namespace GooglePlayGames.BasicApi.Quests
{
    public interface IQuestMilestone
    {
        string Id { get; }

        string EventId { get; }

        string QuestId { get; }

        ulong CurrentCount { get; }

        ulong TargetCount { get; }

        byte[] CompletionRewardData { get; }

        MilestoneState State { get; }
    }
}
