using Branevia.Pepe.Common.Util.Animation;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// Plays a scene object's animations through the animation buffer on the same object.
    /// </summary>
    public class AnimationComponent : BaseSceneComponent, IAnimationComponent
    {
        public bool CanBlend { get; set; }

        public IAnimationBuffer GetAnimationBuffer()
        {
            return GetComponent<IAnimationBuffer>();
        }
    }
}
