/*
 * Copies a RectTransform's rect, anchored and world or local positions, size delta and corners
 * into public fields every frame, so they can be read in the Inspector while the game runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Rewards
{

    /// <summary>
    /// Debugging script.
    /// </summary>
    public class ShowRectInfo : MonoBehaviour
    {
        private RectTransform _rect;
        public Rect Rect;
        public Vector2 AnchoredPosition;
        public Vector2 SizeDelta;
        public Vector3 AnchoredPosition3D;
        public Vector3 Position;
        public Vector3 LocalPosition;
        public List<Vector3> WorldCorners; 
        public List<Vector3> LocalCorners;
        public void Awake()
        {
            // The cast throws if the object has no RectTransform.
            _rect = (RectTransform)transform;
            if (WorldCorners == null)
            {
                WorldCorners = new List<Vector3>();
            }
            if (LocalCorners == null)
            {
                LocalCorners = new List<Vector3>();
            }
        }

        public void Update()
        {

            Rect = _rect.rect;
            AnchoredPosition = _rect.anchoredPosition;
            AnchoredPosition3D = _rect.anchoredPosition3D;
            SizeDelta = _rect.sizeDelta;

            Position = _rect.position;
            LocalPosition = _rect.localPosition;

            // New corner arrays are made each frame, and the lists are cleared and refilled so
            // each holds exactly the current four corners.
            Vector3[] worldCorners = new Vector3[4];
            Vector3[] localCorners = new Vector3[4];

            _rect.GetWorldCorners(worldCorners);
            _rect.GetLocalCorners(localCorners);

            WorldCorners.Clear();
            WorldCorners.AddRange(worldCorners);
            LocalCorners.Clear();
            LocalCorners.AddRange(localCorners);
        }
    }

}
