/*
 * Serializable pairing of a reward with an integer value for one curve entry.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class RewardedLevelCurveEntry
    {
        public GIReward RewardReference;
        public int Value;
    }
}
