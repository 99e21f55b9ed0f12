/*
 * Value-type message carrying an XP pot id string, null by default.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{



    public struct OnCharacterXpPotUsed
    {
        public string XpPotId { get; set; }
    }
}
