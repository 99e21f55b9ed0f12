/*
 * Describes a damage outcome for audio: perpetrator name and id, target name, and whether the hit
 * was critical.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio
{
    public struct DamageOutcomeMessage
    {
        public string PerpetratorName;
        public string PerpetratorId;
        public string TargetName;
        public bool IsCriticalHit;
    }
}
