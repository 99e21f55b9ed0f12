/*
 * Context handed to the crate popup: a crate item or a ready prefab, the opening and won-effect
 * flags, and the rewards to reveal.
 */
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class OpenCrateContextData
    {
        public GICrate CrateItem;
        public GameObject CratePrefab;
        public bool IsOpening;
        public bool PrankWonCrateFx;
        public List<GIItemDropEntity> Rewards;
    }
}
