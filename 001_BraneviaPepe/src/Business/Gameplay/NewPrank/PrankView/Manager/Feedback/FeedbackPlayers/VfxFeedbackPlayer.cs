/*
 * Turns VFX events into either one-shot ground effects or counted buff VFX, with one buff manager
 * per effect type. A negative ChangeCount always goes to the buff path, whatever the modifier.
 * Otherwise "once" plays a one-shot, "persist" updates the buff count, and any other modifier logs
 * an error. Buff managers are created on first use and stored in the dictionary passed in, so its
 * owner sees them too.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackPlayers
{
    public class VfxFeedbackPlayer
    {
        private const string _vfxOnce = "once";
        private const string _vfxPersist = "persist";

        private IVfxManager _vfxManager;

        /// <summary>
        /// Keyed by effect type, not by target. One manager serves every target of a type, and the
        /// target is passed on each update.
        /// </summary>
        private Dictionary<string, IBuffVfxManager> _buffManagerMap;

        public VfxFeedbackPlayer(
            Dictionary<string, IBuffVfxManager> buffManagerMap,
            IVfxManager vfxManager)
        {
            _vfxManager = vfxManager;

            _buffManagerMap = buffManagerMap;
        }

        public void PlayVfx(object sender, PlayVfxEventArgs e)
        {
            // Example: ChangeCount −1 with modifier "once" still reaches the buff manager to lower
            // the count, rather than playing a one-shot.
            if (e.ChangeCount < 0)
            {
                BuffManagerPlayAndPersist(e.VfxTag, e.EffectType, e.Target, e.ChangeCount);
            }
            else
            {
                // String cases compare ordinally and case-sensitively. A zero count with "once"
                // still plays the one-shot.
                switch (e.VfxModifier)
                {
                    case _vfxOnce:
                        _vfxManager.PlayVfxOneShotOnGround(e.VfxTag, e.Target);
                        break;

                    case _vfxPersist:
                        BuffManagerPlayAndPersist(e.VfxTag, e.EffectType, e.Target, e.ChangeCount);
                        break;

                    default:
                        UnityEngine.Debug.LogError(e.EffectType + " VFX wrong command: " + e.VfxTag + " " + e.VfxModifier);
                        break;
                }
            }
        }

        private void BuffManagerPlayAndPersist(string vfxTag, string effectType, ISceneObject target, int changeCount)
        {
            if (!_buffManagerMap.TryGetValue(effectType, out IBuffVfxManager buffVfxManager))
            {
                // The tag is used only when the manager is created. Later calls with the same
                // effect type reuse it, even if they carry a different tag.
                buffVfxManager = new BuffVfxManager(vfxTag, _vfxManager);
                _buffManagerMap.Add(effectType, buffVfxManager);
            }

            buffVfxManager.UpdateBuffVfx(target, changeCount);
        }
    }
}
