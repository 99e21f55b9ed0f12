/*
 * Asset that describes the feedback for a dropped reward by item type: an animator state name, a
 * sting name, gacha behaviours and VFX settings.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Gacha.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Gacha
{
    public class WedgeDropFeedbackConfig : ScriptableObject
    {
        public GameItemType Type;
        public string DropRewardState;
        public string StingToPlay;
        public WedgeRewardConfig WedgeRewardConfig;
        public List<EGachaBehavior> GachaBehavior;
    }

    [Serializable]
    public class WedgeRewardConfig
    {
        public int NumberOfVfx;
        /// <summary>
        /// New configs start at 0.2, and inspector edits override it.
        /// </summary>
        public float IntervalTime = 0.2f;
    }
}
