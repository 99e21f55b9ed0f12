/*
 * Declares a spawner with a center position that places objects by an integer order and removes
 * them by Transform; objectToSpawn defaults to null.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners
{
    public interface ISceneObjectSpawner
    {
        Vector3 SpawnCenterPosition { get; }

        Transform SpawnObject(int order, Transform objectToSpawn = null);

        void RemoveObject(Transform objectToRemove);
    }
}
