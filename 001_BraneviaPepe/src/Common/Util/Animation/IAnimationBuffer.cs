/*
 * Contract to play a list of AnimationClips, optionally blended, and to report the end of the
 * sequence through an event typed with IAnimationBuffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.Util.Animation
{
    
    public interface IAnimationBuffer
    {
        event Action<IAnimationBuffer> OnSequenceEnded;

        void PlayClips(IList<AnimationClip> clips, bool blendActive);

        void ResetListeners();
    }
}
