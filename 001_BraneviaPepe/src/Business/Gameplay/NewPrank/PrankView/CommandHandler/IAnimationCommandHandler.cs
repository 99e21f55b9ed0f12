/*
 * Receives a raw command string from a sending scene object and handles it. It is disposable.
 */
using System;
using ISceneObject = Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.ISceneObject;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler
{
    public interface IAnimationCommandHandler : IDisposable
    {
        void HandleCommand(string command, ISceneObject sender);
    }
}
