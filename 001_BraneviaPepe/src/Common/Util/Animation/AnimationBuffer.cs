using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.Util.Animation
{
    /// <summary>
    /// Plays a list of clips on the object's Animator one after the other, each for its length, and
    /// reports when the last one ends. A new list replaces the one playing; clips start without
    /// blending.
    /// </summary>
    public class AnimationBuffer : MonoBehaviour, IAnimationBuffer
    {
        private readonly List<AnimationClip> _clips = new List<AnimationClip>();
        private int _nextIndex;
        private UnityEngine.Coroutine _sequence;

        public event Action<IAnimationBuffer> OnSequenceEnded;

        public void PlayClips(IList<AnimationClip> clips, bool blendActive)
        {
            if (_sequence != null)
            {
                StopCoroutine(_sequence);
            }

            _clips.Clear();
            _clips.AddRange(clips);
            _nextIndex = 0;
            _sequence = StartCoroutine(PlaySequence());
        }

        public void ResetListeners()
        {
            OnSequenceEnded = null;
        }

        private IEnumerator PlaySequence()
        {
            Animator animator = GetComponent<Animator>();
            while (_nextIndex < _clips.Count)
            {
                AnimationClip clip = _clips[_nextIndex++];
                if (clip == null)
                {
                    continue;
                }

                if (animator != null)
                {
                    animator.Play(clip.name);
                }

                yield return new WaitForSeconds(clip.length);
            }

            _sequence = null;
            OnSequenceEnded?.Invoke(this);
        }
    }
}
