/*
 * Unity asset holding a league's icon, title ramp and background textures plus a colour array; it
 * can be created from the Leaderboard/Pallete asset menu.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    [CreateAssetMenu(fileName = "LeaderboardBadgePalette", menuName = "Leaderboard/Pallete")]
    public class LeaderboardPaletteSO : ScriptableObject
    {
        public Texture2D
            LeagueIcon,
            TitleRampTexture,
            BGTexture;

        public Color[]
            color;
    }
}
