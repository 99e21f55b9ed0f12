namespace Branevia.Pepe.Business.UI.CharactersMission
{
    /// <summary>
    /// The player tapped collect on a character's mission.
    /// </summary>
    public class MissionCollectClickEvent
    {
        public CharacterAction Mission;
    }
}
