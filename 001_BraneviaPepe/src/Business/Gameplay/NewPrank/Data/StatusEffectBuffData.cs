using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Data
{
    /// <summary>
    /// A status effect as a buff or a debuff; Count is how many stacks of it the character holds.
    /// </summary>
    public class StatusEffectBuffData : BuffData
    {
        public EStatusEffectType StatusEffectType;
        public EBuffPolarity BuffPolarity;
        public int Count;
    }
}
