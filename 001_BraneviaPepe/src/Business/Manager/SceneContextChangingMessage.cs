/*
 * Message raised before a scene transition starts, naming the state left and the state entered.
 */
using Branevia.Pepe.Business.Management;

namespace Branevia.Pepe.Business.Manager
{
    public class SceneContextChangingMessage
    {
        public GameState FromState;
        public GameState ToState;
    }
}
