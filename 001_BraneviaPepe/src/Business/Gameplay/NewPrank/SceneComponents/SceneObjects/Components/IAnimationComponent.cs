/*
 * Declares a scene component that reports whether it can blend and hands out its IAnimationBuffer.
 */
using Branevia.Pepe.Common.Util.Animation;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface IAnimationComponent : ISceneComponent
    {
        bool CanBlend { get; }

        IAnimationBuffer GetAnimationBuffer();
    }
}
