/*
 * Material request built from a mat command: transition duration from the second word, modifier
 * from the third, and blink wait from the fourth when the modifier is blink.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs
{
    public class PlayMaterialEventArgs : EventArgs
    {
        public Color EffectColor;
        public ISceneObject Target;
        public string EffectType;
        public string Modifier;
        public int ChangeCount;
        public float TransitionDuration;
        public float BlinkWaitAmount;
    }
}
