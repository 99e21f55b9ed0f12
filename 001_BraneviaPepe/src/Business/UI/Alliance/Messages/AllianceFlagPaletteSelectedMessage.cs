using Branevia.Pepe.Business.UI.Alliance.Data.SO;

namespace Branevia.Pepe.Business.UI.Alliance.Messages
{
    /// <summary>
    /// The player picked a palette for the team's flag.
    /// </summary>
    public class AllianceFlagPaletteSelectedMessage
    {
        public AllianceFlagPaletteSO Palette;
    }
}
