using System;
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Input
{
    /// <summary>
    /// The marker on the character being aimed at, or a short ping on a possible target. Its
    /// character type tells allies (2), enemies (1) and nemeses apart.
    /// </summary>
    public class PrankTarget : MonoBehaviour
    {
        [SerializeField]
        private float _pingDuration = 1f;

        private Coroutine _motion;

        /// <summary>
        /// Raised when the marker has hidden itself.
        /// </summary>
        public event EventHandler PrankTargetHidden;

        public int CharacterType { get; private set; }

        /// <summary>
        /// The part of the marker that turns.
        /// </summary>
        public Transform RotatingTransform => transform;

        public void Translate(Vector3 position)
        {
            StopMotion();
            transform.position = position;
        }

        /// <summary>
        /// Moves to the position over duration seconds, along the curve.
        /// </summary>
        public void Translate(Vector3 position, float duration, AnimationCurve curve)
        {
            Translate(transform.position, position, duration, curve);
        }

        /// <summary>
        /// Moves between the two positions over duration seconds; the curve gives the share of the
        /// way at each moment, so a curve that returns to 0 brings the marker back.
        /// </summary>
        public void Translate(Vector3 from, Vector3 to, float duration, AnimationCurve curve)
        {
            StopMotion();
            _motion = StartCoroutine(Move(from, to, duration, curve));
        }

        public void ChangeCharacterType(bool skipTransition, int characterType)
        {
            CharacterType = characterType;
        }

        public void InitialRotation(Quaternion rotation)
        {
            RotatingTransform.rotation = rotation;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            StopMotion();
            PrankTargetHidden?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the marker for a moment, then hides it.
        /// </summary>
        public void Ping(int characterType)
        {
            CharacterType = characterType;
            Show();
            StartCoroutine(HideAfter(_pingDuration));
        }

        private IEnumerator HideAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            Hide();
        }

        private IEnumerator Move(Vector3 from, Vector3 to, float duration, AnimationCurve curve)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                float share = curve != null ? curve.Evaluate(elapsed / duration) : elapsed / duration;
                transform.position = Vector3.LerpUnclamped(from, to, share);
                yield return null;
                elapsed += Time.deltaTime;
            }

            transform.position = curve != null ? Vector3.LerpUnclamped(from, to, curve.Evaluate(1f)) : to;
            _motion = null;
        }

        private void StopMotion()
        {
            if (_motion != null)
            {
                StopCoroutine(_motion);
                _motion = null;
            }
        }
    }
}
