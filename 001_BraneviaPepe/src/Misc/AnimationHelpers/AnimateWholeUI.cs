/*
 * Gives static access to one Animator: the instance registers in Start, the last one to start
 * wins, and calls made before any Start find no instance.
 */
using UnityEngine;
using UnityEngine.UI;

using Branevia.Pepe.Common.Util;

namespace Branevia.Pepe.Misc.AnimationHelpers
{
	[RequireComponent(typeof(Animator))]
    public class AnimateWholeUI : MonoBehaviour
    {
		private static AnimateWholeUI _instance;
		private Animator _BehaviourReference;

		private void Start()
		{
			_instance = this;
			_BehaviourReference = GetComponent<Animator>();
		}


		public static void TriggerAnimation(string trigger)
		{
			_instance._BehaviourReference.SetTrigger(trigger);
		}

		public static void BoolAnimation(string flag, bool value)
		{
			_instance._BehaviourReference.SetBool(flag, value);
		}
    }
}
