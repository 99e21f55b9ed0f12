/*
 * Groups service errors by the platform area they come from.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors
{
    public enum EServiceErrorGroup
    {
        Account,
        
        Gacha,
        GameItem,
        
        Inventory,
        CharacterTask,
        MatchMaking,
        Revenge,
        
        Store,
        
        Notifications,
        GlobalTime,
        PeriodicReward,
        
        Prank,
        Tutorial,
        BattleLog,
        Content,
        
        Alliance,
        /// <summary>
        /// Unknown is not first: it has the value 16 and later members continue from 17, so
        /// default(EServiceErrorGroup) is Account, not Unknown.
        /// </summary>
        Unknown,
        Chat,
        BattleModes,
        Inbox,
        Leaderboard,
        Crate,
        
        RewardInfo,
        
        DailyQuestsAndQuests,
        
        PossibleDoubleClaimDailyQuestsOrQuests,
        SoloStarCrate,
        HomeScreenCharactersSlots,
        PlayerProfile,
        EventLeaderboard,
        /// <summary>
        /// Values are implicit, so inserting a member anywhere shifts every later number. New
        /// groups belong after PlayerGoal.
        /// </summary>
        PlayerGoal
    }
}
