/*
 * Routes material feedback to one MaterialSwapManager per scene object, created on first use. Each
 * target therefore keeps its own materials, effect counts and running coroutine. PlayMaterial acts
 * on the modifier: "blink" plays a one-off color blink when ChangeCount is not negative, and
 * "persist" adjusts a counted persistent effect with its color. UpdateStatusEffectCount changes
 * only an effect's count.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackPlayers
{
    public class MaterialFeedbackPlayer
    {
        private const string _blinkTag = "blink";
        private const string _persistTag = "persist";

        /// <summary>
        /// No entry is removed from this map here, so a target's manager and its cached materials
        /// persist for the life of this player.
        /// </summary>
        private Dictionary<ISceneObject, MaterialSwapManager> _materialSwapManagerMap;

        public MaterialFeedbackPlayer()
        {
            _materialSwapManagerMap = new Dictionary<ISceneObject, MaterialSwapManager>();
        }

        public void PlayMaterial(object sender, PlayMaterialEventArgs e)
        {
            // A manager is created even when the modifier matches neither tag and nothing is
            // played.
            if (!_materialSwapManagerMap.TryGetValue(e.Target, out MaterialSwapManager materialSwapManager))
            {
                materialSwapManager = new MaterialSwapManager();
                _materialSwapManagerMap.Add(e.Target, materialSwapManager);
            }

            // The == comparison is ordinal and case-sensitive, so "Blink" does not match. A
            // negative count skips the blink, so removing a blink-tagged effect plays nothing.
            if (e.Modifier == _blinkTag && e.ChangeCount >= 0)
            {
                materialSwapManager.BlinkColorOnce(e.EffectColor, e.Target, e.TransitionDuration, e.BlinkWaitAmount);
            }

            if (e.Modifier == _persistTag)
            {
                materialSwapManager.UpdatePersistentEffect(e.EffectType, e.EffectColor, e.Target, e.ChangeCount, e.TransitionDuration);
            }
        }

        public void UpdateStatusEffectCount(string effectType, ISceneObject target, int changeCount, float transitionDuration)
        {
            if (!_materialSwapManagerMap.TryGetValue(target, out MaterialSwapManager materialSwapManager))
            {
                materialSwapManager = new MaterialSwapManager();
                _materialSwapManagerMap.Add(target, materialSwapManager);
            }

            // No color is passed here, so this path can reorder or remove existing colors but
            // never adds one. On a fresh manager the color stack is empty, so removal returns
            // early.
            materialSwapManager.UpdatePersistentEffectCount(effectType, target, changeCount, transitionDuration);
        }
    }
}
