/*
 * Serializable wedge entry holding an id, a weight and a value.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Gacha.Setup
{
    [System.Serializable]
    public class WedgeMocking
    {
        public string WedgeId;

        public int Weight;

        public int Value;
    }
}
