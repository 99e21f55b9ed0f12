/*
 * Data asset holding an object name and three gradient maps; it has no behaviour of its own.
 */
using UnityEngine;

namespace Branevia.Pepe.Prototype.Talvarel.Alliances
{
    public class PaletteObject : ScriptableObject
    {
        public string objectName = "PaletteObj";

        public Gradient GradientMap0;
        public Gradient GradientMap1;
        public Gradient GradientMap2;
    }
}
