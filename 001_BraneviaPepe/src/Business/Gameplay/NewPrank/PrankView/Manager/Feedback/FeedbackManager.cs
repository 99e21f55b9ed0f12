/*
 * Collects the visual feedback for battle outcomes and releases it on request. ProcessFeedbacks
 * finds the scene objects of each outcome's target and perpetrator, turns the outcome into one or
 * more payloads and queues them, folding a payload into an earlier one when Merge allows.
 * FlushFeedbacks dispatches the queue, either whole or filtered by FeedbackStep, and hands every
 * payload the same DispatcherData built in the constructor. FlushFeedbacksDelayed runs a full
 * flush later and counts the flushes still waiting, which drives IsBusy and OnBusyStateChanged.
 * Outcomes must be processed before the flush that is meant to show them, because a flush only
 * sees what is already queued.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    /// <summary>
    /// Turns the outcomes of the battle into feedback on the scene objects (floating texts, health
    /// bars, status icons, effects) and keeps it until it is flushed, all of it or one feedback step
    /// at a time, so a skill's animation can show each hit when it lands.
    /// </summary>
    public class FeedbackManager : IFeedbackManager
    {
        private readonly IUIView _uiView;
        private readonly ISceneView _sceneView;
        private readonly DispatcherData _dispatcherData;
        /// <summary>
        /// Queue in arrival order; a merged payload keeps the slot of the payload it replaced.
        /// </summary>
        private readonly List<FeedbackPayload> _pendingPayloads = new List<FeedbackPayload>();
        /// <summary>
        /// Number of delayed flushes scheduled and not yet run; it changes only through
        /// SetDelayedFlushes, so the busy event stays in step with it.
        /// </summary>
        private int _delayedFlushes;

        public FeedbackManager(IUIView uiView, ISceneView sceneView, IAnimationManager animationManager, IVfxManager vfxManager)
        {
            _uiView = uiView;
            _sceneView = sceneView;
            // One DispatcherData is shared by every payload, so the buff managers made here are
            // the only ones, and they hold the persistent buff effects that
            // RemovePersistentBuffFeedback later purges; each is tied to its own vfx id.
            _dispatcherData = new DispatcherData
            {
                UIView = uiView,
                VfxManager = vfxManager,
                AnimationManager = animationManager,
                SpecialBuffManager = new BuffVfxManager(PrankViewConstants.SpecialBuffVfxId, vfxManager),
                BossBuffManager = new BuffVfxManager(PrankViewConstants.BossBuffVfxId, vfxManager),
                BattleEffectFeedbackManager = new BattleEffectFeedbackManager(vfxManager, animationManager)
            };
        }

        /// <summary>
        /// Raised only when IsBusy flips: true when the first delayed flush is scheduled, false
        /// when the last one has run.
        /// </summary>
        public event Action<bool> OnBusyStateChanged;

        /// <summary>
        /// Busy while a delayed flush waits.
        /// </summary>
        public bool IsBusy => _delayedFlushes > 0;

        public void ResetFeedbackSystem()
        {
            // Drops queued payloads without dispatching them; the delayed flush counter is left as
            // it is, so a flush already scheduled still runs and still clears IsBusy.
            _pendingPayloads.Clear();
            _uiView.ResetTextFeedbackSystem();
        }

        public void ProcessFeedbacks(IEnumerable<BaseEffectOutcome> outcomes)
        {
            // Outcomes are handled in the order given, which sets the queue order and so the
            // dispatch order within a step.
            foreach (BaseEffectOutcome outcome in outcomes)
            {
                // An outcome with no target, or whose target has no object in the scene, produces
                // no payload at all, not even the health bar one.
                ISceneObject target = outcome.Target == null ? null : _sceneView.GetSceneObject(outcome.Target.UniqueId);
                if (target == null)
                {
                    continue;
                }

                // The perpetrator may be null, either because the outcome has none or because it
                // is absent from the scene; only the counter case uses it.
                ISceneObject perpetrator = outcome.Perpetrator == null ? null : _sceneView.GetSceneObject(outcome.Perpetrator.UniqueId);
                AddPayloads(outcome, target, perpetrator);
            }
        }

        public void FlushFeedbacks()
        {
            // Every pending payload matches, so the queue ends empty.
            Dispatch(_ => true);
        }

        public void FlushFeedbacks(int feedbackStep)
        {
            // Only payloads of this step leave the queue, and the others wait for their own flush
            // or a full one. For example, with pending steps 1, 2, 1, flushing step 1 dispatches
            // the two step-1 payloads in order and leaves the step-2 one.
            Dispatch(x => x.FeedbackStep == feedbackStep);
        }

        public void FlushFeedbacksDelayed(float delay)
        {
            // The count goes up before scheduling, so IsBusy is already true when this method
            // returns.
            SetDelayedFlushes(_delayedFlushes + 1);
            EventProxy.InvokeLater(delay, () =>
            {
                // A full flush, so it also dispatches payloads queued during the wait, not only
                // those pending at the call. When two delayed flushes overlap, the first empties
                // the queue and the second dispatches whatever arrived since.
                FlushFeedbacks();
                SetDelayedFlushes(_delayedFlushes - 1);
            });
        }

        public void AddTextFeedback(string sceneObjectId)
        {
            // Unknown ids are ignored.
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId);
            if (sceneObject != null)
            {
                _uiView.AddTextFeedback(sceneObject);
            }
        }

        public void HideAllTextFeedback()
        {
            _uiView.HideAllText();
        }

        public void RemovePersistentBuffFeedback(ISceneObject sceneObject)
        {
            _dispatcherData.SpecialBuffManager.PurgeBuffVfx(sceneObject);
            _dispatcherData.BossBuffManager.PurgeBuffVfx(sceneObject);
        }

        private void SetDelayedFlushes(int delayedFlushes)
        {
            // Compares the busy state before and after the change: going from 2 to 1 keeps IsBusy
            // true and raises nothing.
            bool wasBusy = IsBusy;
            _delayedFlushes = delayedFlushes;
            if (wasBusy != IsBusy)
            {
                OnBusyStateChanged?.Invoke(IsBusy);
            }
        }

        /// <summary>
        /// Dispatches the pending payloads that match, in the order they came.
        /// </summary>
        private void Dispatch(Predicate<FeedbackPayload> match)
        {
            // The matches are copied and removed before any of them is dispatched, so the queue
            // already lacks them while their feedback runs.
            List<FeedbackPayload> payloads = _pendingPayloads.FindAll(match);
            _pendingPayloads.RemoveAll(match);
            for (int i = 0; i < payloads.Count; i++)
            {
                payloads[i].DispatchFeedback(_dispatcherData);
            }
        }

        /// <summary>
        /// A payload that merges with a pending one replaces it; otherwise it waits in line.
        /// </summary>
        private void AddPayload(FeedbackPayload payload)
        {
            // Tries the pending payloads from the oldest; the first whose Merge returns non-null
            // takes the new payload and the scan stops, so a payload merges into at most one.
            // Example: with pending [A, B] and B.Merge(C) giving D, the queue becomes [A, D] and C
            // is not added.
            for (int i = 0; i < _pendingPayloads.Count; i++)
            {
                FeedbackPayload merged = _pendingPayloads[i].Merge(payload);
                if (merged != null)
                {
                    _pendingPayloads[i] = merged;
                    return;
                }
            }

            _pendingPayloads.Add(payload);
        }

        private void AddPayloads(BaseEffectOutcome outcome, ISceneObject target, ISceneObject perpetrator)
        {
            // The first case whose type matches wins; an outcome of an unlisted type adds nothing
            // here but can still add the health bar payload below.
            switch (outcome)
            {
                case DamageOutcome damage:
                    AddPayload(new DamageFeedbackPayload(target, damage));
                    break;
                case DamageOverTimeOutcome damageOverTime:
                    AddPayload(new DamageFeedbackPayload(target, damageOverTime));
                    break;
                case DodgeOutcome dodge:
                    AddPayload(new DamageFeedbackPayload(target, dodge));
                    break;
                case MissOutcome miss:
                    // A miss from a damage effect goes through the damage payload; a miss from any
                    // other effect gets the generic miss payload, which carries only its step.
                    AddPayload(miss.OriginatingEffect is DamageEffect || miss.OriginatingEffect is DamagePercentEffect
                        ? (FeedbackPayload) new DamageFeedbackPayload(target, miss)
                        : new MissFeedbackPayload(target, miss.FeedbackStep));
                    break;
                case HealOutcome heal:
                    AddPayload(new HealFeedbackPayload(target, heal));
                    break;
                case HealOverTimeOutcome healOverTime:
                    AddPayload(new HealFeedbackPayload(target, healOverTime));
                    break;
                case StatusEffectAddOutcome statusEffectAdd:
                    AddPayload(new Payload.ApplyStatusEffectFeedbackPayload(target, statusEffectAdd));
                    break;
                case StatusEffectEndedOutcome statusEffectEnded:
                    AddPayload(new Payload.ApplyStatusEffectFeedbackPayload(target, statusEffectEnded));
                    break;
                case ChangeTurnMeterOutcome changeTurnMeter:
                    AddPayload(new ChangeTurnMeterFeedbackPayload(target, changeTurnMeter));
                    break;
                case ConvertStatusOutcome convertStatus:
                    AddPayload(new ConvertStatusFeedbackPayload(target, convertStatus));
                    break;
                case RemoveStatusOutcome removeStatus:
                    AddPayload(new RemoveStatusFeedbackPayload(target, removeStatus));
                    break;
                case StealStatusOutcome stealStatus:
                    AddPayload(new StealStatusFeedbackPayload(target, stealStatus));
                    break;
                case GrantBossBuffOutcome grantBossBuff:
                    AddPayload(new GrantBossBuffFeedbackPayload(target, grantBossBuff));
                    break;
                case RemoveBossBuffOutcome removeBossBuff:
                    AddPayload(new RemoveBossBuffFeedbackPayload(target, removeBossBuff));
                    break;
                case GrantSpecialBuffOutcome grantSpecialBuff:
                    AddPayload(new GrantSpecialBuffFeedbackPayload(target, grantSpecialBuff));
                    break;
                case RemoveSpecialBuffOutcome removeSpecialBuff:
                    AddPayload(new RemoveSpecialBuffFeedbackPayload(target, removeSpecialBuff));
                    break;
                case GrantPrankEffectResistanceOutcome grantPrankEffectResistance:
                    AddPayload(new GrantPrankEffectResistancePayload(target, grantPrankEffectResistance));
                    break;
                case GrantStatusEffectResistanceOutcome grantStatusEffectResistance:
                    AddPayload(new GrantStatusEffectResistancePayload(target, grantStatusEffectResistance));
                    break;
                case ResistPrankEffectOutcome resistPrankEffect:
                    AddPayload(new PrankEffectResistedPayload(target, resistPrankEffect));
                    break;
                case ResistStatusEffectOutcome resistStatusEffect:
                    AddPayload(new StatusEffectResistedPayload(target, resistStatusEffect));
                    break;
                case DecreaseCooldownOutcome decreaseCooldown:
                    // Only the step is passed on, not the outcome itself.
                    AddPayload(new CooldownFeedbackPayload(target, decreaseCooldown.FeedbackStep));
                    break;
                case CounterOutcome counter:
                    // The counter is shown over the character who counterattacks.
                    AddPayload(new CounterFeedbackPayload(perpetrator ?? target, counter.FeedbackStep));
                    break;
            }

            // Every change of health also moves the health bar.
            if (outcome is IHealthChangeOutcome healthChange)
            {
                // This is in addition to any payload from the switch, so one such outcome can
                // queue two payloads, and each may merge separately with pending ones.
                AddPayload(new HealthChangeFeedbackPayload(target, healthChange));
            }
        }
    }
}
