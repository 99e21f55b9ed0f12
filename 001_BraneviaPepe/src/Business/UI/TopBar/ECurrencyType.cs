/*
 * Currency kinds for the top bar, from Tickets at 0 to ChallengeEnergy at 10.
 */
namespace Branevia.Pepe.Business.UI.TopBar
{
    public enum ECurrencyType
    {
        Tickets,
        GoldenTickets,
        Gold,
        Gem,
        Trophy,
        Energy,
        Material,
        CharacterTask,
        CampaignEnergy,
        HomeButtonSlot,
        ChallengeEnergy
    }
}
