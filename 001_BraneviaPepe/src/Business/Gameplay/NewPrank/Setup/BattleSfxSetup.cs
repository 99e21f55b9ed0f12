/*
 * Editable asset holding the shared battle sound-effect prefab path and a format string whose {0}
 * a caller fills to build per-entry paths.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Setup
{
    [CreateAssetMenu(fileName = "newBattleSfxSetup", menuName = "Battle/BattleSfxSetup")]
    public sealed class BattleSfxSetup : ScriptableObject
    {
        public string CommonSfxAssetPath = "data/sfx/DoctorSFXBattle.prefab";
        public string SfxAssetPathFormat = "data/sfx/{0}_sfx.prefab";
    }
}
