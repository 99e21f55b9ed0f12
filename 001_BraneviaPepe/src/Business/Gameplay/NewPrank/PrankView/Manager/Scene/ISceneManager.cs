/*
 * Declares scene-level control for a prank battle view. It sets the stage and region, names the
 * attacker and defenders by string identifier, aims one object at another, and reads the
 * attacker's world position.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Scene
{
    public interface ISceneManager
    {
        /// <summary>
        /// shouldMirrorImage defaults to false, so a call that omits it asks for the unmirrored
        /// stage.
        /// </summary>
        void SetStage(EStage stageValue, bool shouldMirrorImage = false);
        void ResetFollowers();
        Vector3 GetAttackerPosition();
        void SetRegion(RegionData regionData);
        RegionData GetRegion();
        void AimObject(string src, string target);

        void SetAttacker(string attackerIdentifier);
        void SetDefenders(IList<string> defenderIdentifiers);
    }
}
