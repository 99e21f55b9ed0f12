namespace Branevia.Pepe.Business.UI.CharactersMission
{
    /// <summary>
    /// The player tapped start on a character's mission.
    /// </summary>
    public class MissionStartClickEvent
    {
        public CharacterAction Mission;
    }
}
