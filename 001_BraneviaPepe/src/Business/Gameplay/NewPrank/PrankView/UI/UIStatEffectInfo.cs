/*
 * Pairs a stat effect type with whether it is a buff.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    public class UIStatEffectInfo
    {
        public StatEffectType StatEffectType;
        public bool           IsBufEffect;
    }
}
