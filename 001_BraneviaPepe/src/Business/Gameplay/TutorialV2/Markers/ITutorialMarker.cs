/*
 * Gives a marker's name string, its GameObject and a position.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
    public interface ITutorialMarker
    {
        string GetMarker();

        GameObject GetGameObject();

        Vector3 GetPosition();
    }
}
