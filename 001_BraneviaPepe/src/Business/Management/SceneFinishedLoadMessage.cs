/*
 * Message raised once a scene transition has finished loading, carrying both states, which are set
 * only by the constructor.
 */
namespace Branevia.Pepe.Business.Management
{
    public class SceneFinishedLoadMessage
    {
        public SceneFinishedLoadMessage(GameState oldState, GameState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public GameState OldState { get; private set; }

        public GameState NewState { get; private set; }
    }
}
