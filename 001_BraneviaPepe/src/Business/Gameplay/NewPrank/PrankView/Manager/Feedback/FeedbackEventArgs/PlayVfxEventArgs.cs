/*
 * VFX request built from a vfx command: the tag is the command's second word and the modifier its
 * third.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using System;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs
{
    public class PlayVfxEventArgs : EventArgs
    {
        public string VfxTag;
        public string VfxModifier;
        public string EffectType;
        public int ChangeCount;
        public ISceneObject Target;
    }
}
