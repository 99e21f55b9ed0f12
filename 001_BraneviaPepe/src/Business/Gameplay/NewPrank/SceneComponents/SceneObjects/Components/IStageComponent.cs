/*
 * Declares a stage scene component identified by EStage that exposes its main camera helper and
 * the GameObject used as the mirror camera reference.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface IStageComponent : ISceneComponent
    {
        EStage StageIdentifier { get; }

        CameraHelperComponent MainCamera { get; }
        GameObject MirrorCameraReference { get; }
    }
}
