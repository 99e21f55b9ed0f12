namespace Branevia.Pepe.Business.UI.CharactersMission
{
    /// <summary>
    /// The player tapped speed up on a character's mission; SpeedUp tells whether it was sped up.
    /// </summary>
    public class MissionSpeedUpClickEvent
    {
        public CharacterAction Mission;
        public bool SpeedUp;
    }
}
