/*
 * Shared helpers for character post-processing steps: a depth-first search for a named transform,
 * and a builder for slash-separated hierarchy paths.
 */
using UnityEngine;

namespace Assets.source.Common.CharacterPostprocessor.Steps
{
    public abstract class BaseProcessorStep
    {
        protected const string HeadsTransform = "Heads";
        protected const int FrameRate = 24;

        protected BaseProcessorStep()
        {

        }

        /// <summary>
        /// Pre-order depth-first search that starts with current itself and returns the first
        /// transform whose name matches exactly, or null if none in the subtree does.
        /// </summary>
        protected Transform SearchHierarchyForBone(Transform current, string name)
        {
            if (current.name == name)
                return current;
            for (int i = 0; i < current.childCount; ++i)
            {
                Transform found = SearchHierarchyForBone(current.GetChild(i), name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Climbs from transform up to, but not including, finalTransform, which must be an
        /// ancestor (or null to go to the root); e.g. Root/Body/Head with finalTransform Root gives
        /// "Body/Head".
        /// </summary>
        protected string GetGameObjectPath(Transform transform, Transform finalTransform = null)
        {
            Branevia.Util.DebugLog.Message(transform);
            string path = transform.name;
            while (transform.parent != finalTransform)
            {
                transform = transform.parent;
                path = transform.name + "/" + path;
            }
            return path;
        }

    }
}
