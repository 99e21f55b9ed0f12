/*
 * Declares a MonoBehaviour with no members beyond its base class.
 */
namespace Branevia.Pepe.Business.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class DebugShow : MonoBehaviour
    {
    }
}
