/*
 * Empty marker message; its type alone signals a gacha reset.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{

    public class GachaResetMessage
    {

    }
}
