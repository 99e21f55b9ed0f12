/*
 * Value-type message with an ItemId; UIViewModel opens CHARACTER_LEVEL_UP on receipt.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{

    public struct OnRequestCharacterLevelUpPopup
    {

        public string ItemId { get; set; }

    }

}
