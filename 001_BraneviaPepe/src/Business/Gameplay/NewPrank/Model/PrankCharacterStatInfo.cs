/*
 * Holds a stat's configured base value, an absolute floor, a percentage floor and a percentage
 * ceiling.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.StatusEffect.Impl;
using Branevia.Pepe.Common.Scripts;
using UnityEngine;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    public struct PrankCharacterStatInfo
    {
        public float BaseValue;
        public float MinimumValue;
        public float MinimumPercentage;
        public float MaxPercentage;
        /// <summary>
        /// The optional bounds default to a percentage floor of 0 and a ceiling of float.MaxValue.
        /// </summary>
        public PrankCharacterStatInfo(float baseValue, float absMinValue, float minPercentage = 0, float maxPercentage = float.MaxValue)
        {
            BaseValue = baseValue;
            MinimumValue = absMinValue;
            MinimumPercentage = minPercentage;
            MaxPercentage = maxPercentage;
        }
    }
}
