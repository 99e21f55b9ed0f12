using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model
{
    /// <summary>
    /// An effect's asset: the prefab an effect instance is made from.
    /// </summary>
    public class VfxImplNew : ScriptableObject
    {
        public GameObject Prefab;
    }
}
