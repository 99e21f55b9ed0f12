/*
 * Names every kind of item a player can hold, from buildings, characters, currencies and skills to
 * unlockers, defense logs and tutorial steps. Unkown is the first value, so a default-initialized
 * field reads as Unkown. Values are positional, so inserting or removing any member,
 * AllianceActivity_deprecated included, shifts every later value.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory.Enumerations
{
    public enum EPlayerItemType
    {
        Unkown,
        Building,
        Character,
        CharacterPiece,
        Currency,
        Material,
        Potion,
        Region,
        Skill,
        Skin,
        Token,
        Vanity,
        Action,
        Crate,
        Experience,
        Job,
        JobAction,
        ScheduledPeriodicReward,
        PlayerTutorialConfiguration,
        Raid,
        DeliveryArea,
        DeliverySlot,
        Goal,
        PaymentCounter,
        TutorialStep,
        AllianceUnlocker,
        CompetitivePlayUnlocker,
        BankUnlocker,
        Alliance,
        LiveOpsEvent,
        Store,
        AllianceActivity_deprecated,
        Gacha,
        CoreCampaignStatus,
        QuickPlayUnlocker,
        QuickPlayDefenseLog,
        CompetitivePlayDefenseLog,
        QuickPlayBattle,
        LeaderboardUnlocker,
        CoppaUnlocker,
        SoloStarCrateUnlocker,
        PlayerTitle,
        Revenge,
        DefenseLog,
    }
}
