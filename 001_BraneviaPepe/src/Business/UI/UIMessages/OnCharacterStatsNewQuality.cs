/*
 * Value-type message carrying a new quality index for character stats.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{

    public struct OnCharacterStatsNewQuality
    {

        public int NewQualityIndex { get; set; }
    }

}
