/*
 * Empty MonoBehaviour in the FontFX namespace with no members.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.FontFX.Scripts
{
    public class FontFXUtils : MonoBehaviour
    {

    }
}
