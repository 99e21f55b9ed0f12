/*
 * Value-type message carrying an ActiveLevelUp flag, false by default.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{



    public struct OnStatsLevelUpActiveChanged
    {
        public bool ActiveLevelUp { get; set; }
    }

}
