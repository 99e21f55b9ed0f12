/*
 * Runs one command with a list of string arguments on behalf of the scene object that sent it.
 * Dispose releases the processor.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
    public interface ICommandProcessor
    {
        void ExecuteCommand(IList<string> args, ISceneObject sender);
        void Dispose();
    }
}
