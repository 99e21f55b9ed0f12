/*
 * Battle message announcing a stage change, with a flag saying whether to mirror the image.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Messages
{
    public struct StageChangeMessage : IBattleMessage
    {
        public EStage Stage;
        public bool ShouldMirrorImage;
    }
}
