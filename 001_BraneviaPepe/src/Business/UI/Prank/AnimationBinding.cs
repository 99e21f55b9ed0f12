/*
 * When the bound value converts to true, fires the Animator trigger named in the Inspector; false
 * or null leaves the animator untouched.
 */
using Branevia.Pepe.Common.MVVM;
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Prank
{
    [RequireComponent(typeof(Animator))]
    public class AnimationBinding : Binding
    {
        Animator animator;
        public string triggerName = "Play";
        int trigger_hash = Animator.StringToHash("Play");

        protected override void Awake()
        {
            animator = GetComponent<Animator>();
            // Recomputed here because the field initializer hashes "Play" before the serialized
            // triggerName is applied.
            trigger_hash = Animator.StringToHash(triggerName);
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            var boolVal = val == null ? false : Convert.ToBoolean(val);
           
            if(boolVal)
            {
                animator.SetTrigger(trigger_hash); 
            }
        }
    }
}
