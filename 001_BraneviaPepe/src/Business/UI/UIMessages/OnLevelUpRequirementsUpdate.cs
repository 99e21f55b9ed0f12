/*
 * Value-type message carrying a Gold amount, zero by default.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{



    public struct OnLevelUpRequirementsUpdate
    {
        public int Gold { get; set; }
    };


}
