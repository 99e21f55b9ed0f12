/*
 * Holds three colors for a background's top, center and bottom.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class BgColorSet
    {
        public Color Top;
        public Color Center;
        public Color Bottom;
    }
}
