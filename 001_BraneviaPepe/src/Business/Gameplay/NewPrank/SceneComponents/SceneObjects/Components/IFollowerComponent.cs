/*
 * Declares a scene component that follows helpers. It keeps a default helper, can be pointed at a
 * target helper or reset, glides between two scene objects over a duration (resetPosition defaults
 * to true, pathScale to 1), and updates its position on request.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface IFollowerComponent : ISceneComponent
    {
        void SetDefaultHelper(IHelperComponent helper);

        IHelperComponent GetDefaultHelper();

        void SetTargetHelper(IHelperComponent target);

        void ResetToDefault();

        void GlidePosition(ISceneObject glideFrom, ISceneObject glideTo, float duration, bool resetPosition = true, float pathScale = 1f);

        void UpdatePosition();
    }
}
