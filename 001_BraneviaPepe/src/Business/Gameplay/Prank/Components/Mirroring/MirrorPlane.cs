/*
 * The three coordinate planes a mirror can use, each named by the two axes it contains.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Components.Mirroring
{
    public enum MirrorPlane
    {
        YZ,
        XZ,
        XY
    }
}
