using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Handler
{
    /// <summary>
    /// The command handler of the battle view without a scene: it only writes the commands to the
    /// log.
    /// </summary>
    public class DebugLogAnimationCommandHandler : IAnimationCommandHandler
    {
        public void HandleCommand(string command, ISceneObject sender)
        {
            Debug.Log("[DebugLogAnimationCommandHandler] " + (sender == null ? string.Empty : sender.Identifier + ": ") + command);
        }

        public void Dispose()
        {
        }
    }
}
