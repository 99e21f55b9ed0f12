/*
 * Pairs one tutorial marker with its scene object and the marker behaviour components added
 * through it. AddBehaviour attaches a component of the requested type only when the object has
 * none and records it, HasBehaviour answers from that record, and Restore asks every marker
 * behaviour on the object to release itself.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public class TutorialMarkerEntry
    {
        private readonly List<BaseTutorialMarkerBehavior> _behaviours = new List<BaseTutorialMarkerBehavior>();

        public TutorialMarkerEntry (ITutorialMarker obj)
        {
            Marker = obj;
            // AddBehaviour and Restore read GameObject, so they need an entry built from a
            // non-null marker.
            GameObject = obj != null ? obj.GetGameObject () : null;
        }

        public ITutorialMarker Marker { get; private set; }

        public GameObject GameObject { get; private set; }

        /// <summary>
        /// Only behaviours recorded by AddBehaviour are checked, not components already on the
        /// object.
        /// </summary>
        public bool HasBehaviour<T> () where T : BaseTutorialMarkerBehavior
        {
            for (int i = 0; i < _behaviours.Count; ++i)
            {
                if (_behaviours[i] is T)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddBehaviour<T> () where T : BaseTutorialMarkerBehavior
        {
            var behaviour = GameObject.gameObject.GetComponent<T> ();

            if (behaviour == null)
            {
                // An existing T component is left alone and not recorded in the list.
                _behaviours.Add (GameObject.AddComponent<T> ());
            }
        }

        public void Restore ()
        {
            // GetComponents reaches every marker behaviour on the object, including ones never
            // recorded in the list.
            var behaviors = GameObject.gameObject.GetComponents<BaseTutorialMarkerBehavior> ();
            for (int i = behaviors.Length - 1; i >= 0; --i)
            {
                behaviors [i].Release ();
            }
        }
    }
}
