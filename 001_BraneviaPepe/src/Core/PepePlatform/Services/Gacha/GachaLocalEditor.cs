/*
 * Local gacha service that picks a wedge index by weighted random choice and reports it to
 * GachaDropListeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Core.PepePlatform.Events;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Branevia.Pepe.Core.PepePlatform.Services.Gacha
{
    internal class GachaLocalEditor : IGacha
    {
        private readonly List<WedgeMocking> _wedges = new List<WedgeMocking>();

        public GachaLocalEditor(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            Initialized = true;
        }

        public override void AfterInitialize()
        {
        }

        public override bool OpenGacha(string gachaId, string recipeId)
        {
            // Math.Max keeps the divisor at least 1 when all weights sum to zero.
            var totalWeight = Math.Max(1, _wedges.Sum(option => option.Weight));
            var random = Random.value;
            var sum = 0f;
            int outputIdx;
            // Adds each wedge's share of the total until the roll falls inside it: weights 1 and 3
            // give cumulative sums of 0.25 and 1.0, so a roll of 0.6 picks index 1.
            for (outputIdx = 0; outputIdx < _wedges.Count; outputIdx++)
            {
                sum += (float) _wedges[outputIdx].Weight / totalWeight;
                if (random <= sum)
                    break;
            }


            if (GachaDropListeners != null) GachaDropListeners(new GachaDropMessage(true) {Index = outputIdx});

            return true;
        }
    }
}
