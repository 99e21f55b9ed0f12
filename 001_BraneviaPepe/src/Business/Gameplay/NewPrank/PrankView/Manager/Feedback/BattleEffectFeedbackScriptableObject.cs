/*
 * Holds the battle effect feedback configuration: the per-character clip limit and the status and
 * battle effect clip lists. LoadInstance sets Instance only inside the load callback, and the
 * feedback manager waits for that.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public class BattleEffectFeedbackScriptableObject : ScriptableObject
    {
        public int MaxVfxPerCharacter;
        public List<StatusVfxConfig> StatusVfxList;
        public List<EffectVfxConfig> EffectVfxList;

        public static BattleEffectFeedbackScriptableObject Instance { get; private set; }

        public static void LoadInstance()
        {
            AssetBundleLoadFacade.AssetLoader.LoadAsset("Assets/data/prank/BattleEffectFeedbackConfigList.asset", (handle) =>
            {
                Instance = (BattleEffectFeedbackScriptableObject) handle.Asset;
            }, string.Empty);
        }
    }
}
