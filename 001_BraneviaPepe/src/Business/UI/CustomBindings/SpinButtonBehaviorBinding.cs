/*
 * Maps a bool value to an Animator trigger: true fires SetActive and false fires SetInactive.
 */
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
	[RequireComponent(typeof(Animator))]
	public class SpinButtonBehaviorBinding : Binding
	{
		private Animator _animator;

		protected override void Awake()
		{
			// GetComponentInParent checks this object first, where RequireComponent guarantees an
			// Animator.
			this._animator = this.GetComponentInParent<Animator>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			bool active = (bool)val;
			this._animator.SetTrigger(active ? "SetActive" : "SetInactive");
		}
	}
}
