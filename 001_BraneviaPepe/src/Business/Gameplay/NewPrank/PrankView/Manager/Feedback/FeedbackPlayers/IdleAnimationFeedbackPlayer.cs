/*
 * Keeps a stack of idle states with counts for each scene object id, and after each idle-animation
 * event sets and loops the idle animation that results. UpdateState applies the signed change to
 * the object's list. ChangeIdleAnimation then picks "stunned" if it is anywhere in the list,
 * otherwise the most recently raised state, otherwise "idle".
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackPlayers
{
    public class IdleAnimationFeedbackPlayer
    {
        private const string _stunState = "stunned";
        private const string _idleState = "idle";
        private readonly IAnimationManager _animationManager;

        /// <summary>
        /// Maps a scene object id to its states, with the most recently raised state last. A key
        /// stays in the map even after its list empties, so the next positive change for that
        /// object goes through the existing-entry branch.
        /// </summary>
        private readonly Dictionary<string, List<StateCount>> _idleMap;

        public IdleAnimationFeedbackPlayer(IAnimationManager animationManager)
        {
            _animationManager = animationManager;

            // The map starts with capacity 8. Ids are compared case-insensitively, so "Hero" and
            // "hero" share one stack.
            _idleMap = new Dictionary<string, List<StateCount>>(8, StringComparer.OrdinalIgnoreCase);
        }

        public void ChangeIdleAnimation(object sender, IdleAnimationEventArgs e)
        {
            // When there is no entry and the change is not positive, list stays null and is
            // treated as empty.
            UpdateState(e, out List<StateCount> list);
            if (list == null) list = new List<StateCount>();

            // Stun takes priority wherever it sits in the list, even when another state was raised
            // after it.
            bool isStunned = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (string.Equals(list[i].State, _stunState, StringComparison.OrdinalIgnoreCase))
                {
                    isStunned = true;
                    break;
                }
            }

            // Example: [stunned(1), dizzy(2)] gives "stunned", [happy(1), dizzy(1)] gives "dizzy",
            // and an empty list gives "idle".
            string idleToSet = isStunned ? _stunState : list.Count > 0 ? list[list.Count - 1].State : _idleState;

            // The default and the animation played are set to the same state, so the two stay in
            // agreement.
            _animationManager.SetDefaultAnim(e.SceneObjectId, idleToSet);
            _animationManager.PlayAnimation(e.SceneObjectId, idleToSet, true, false, Array.Empty<string>());
        }

        private void UpdateState(IdleAnimationEventArgs e, out List<StateCount> list)
        {
            if (_idleMap.TryGetValue(e.SceneObjectId, out list))
            {
                StateCount updatedState = null;

                for (int i = 0; i < list.Count; i++)
                {
                    if (string.Equals(list[i].State, e.IdleStateName, StringComparison.OrdinalIgnoreCase))
                    {
                        updatedState = list[i];

                        // StateCount is a class, so this changes the element inside the list
                        // itself.
                        updatedState.Amount += e.ChangeAmount;
                        // A positive change moves the state to the end, which makes it the one
                        // shown. Example: with [a(1), b(1)], +1 on a gives [b(1), a(2)].
                        if (e.ChangeAmount > 0)
                        {
                            list.RemoveAt(i);
                            list.Add(updatedState);
                        }
                        else if (updatedState.Amount <= 0)
                        {
                            // A non-positive change keeps the state in place and drops it only at
                            // zero or below. Example: a(2) with −1 becomes a(1); a(2) with −2 is
                            // removed.
                            list.RemoveAt(i);
                        }

                        // Each state name appears at most once per list, because a state is added
                        // only when no match was found.
                        break;
                    }
                }

                // A negative or zero change for a state not in the list is ignored.
                if (updatedState == null && e.ChangeAmount > 0)
                {
                    // Added with Amount set to the change, as in the new-map branch.
                    list.Add(new StateCount { State = e.IdleStateName, Amount = e.ChangeAmount });
                }
            }
            else if (e.ChangeAmount > 0)
            {
                list = new List<StateCount>(2)
                {
                    new StateCount { State = e.IdleStateName, Amount = e.ChangeAmount }
                };

                _idleMap.Add(e.SceneObjectId, list);
            }
        }

        private class StateCount
        {
            public string State;
            public int Amount;
        }
    }
}
