using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.CharacterSlots
{
    /// <summary>
    /// The home screen character's walk speed (units per second), which arrives after the
    /// character is built; 0 keeps it still.
    /// </summary>
    public class HomeScreenCharacterController : MonoBehaviour
    {
        public float Speed;
    }
}
