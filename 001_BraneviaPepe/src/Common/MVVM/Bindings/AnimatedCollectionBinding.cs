/*
 * Each time the binding is enabled, triggers an entrance animation on every collection item in
 * sibling order, then fires the configured finish triggers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	public class AnimatedCollectionBinding : CollectionBinding
	{
		public float InitialDelay = 0f;
		public float Interval = 0.13f;
		public string AnimatorTrigger = "item_in";
		public List<TriggerAnimatorData> TriggerAnimatorsOnFinish = new List<TriggerAnimatorData>();


		#region Unity methods

		#region Life cycle methods

		protected override void OnEnable()
		{
			base.OnEnable();
			if (_itemsList.Count > 0)
			{
				StartCoroutine(AnimateItemsRoutine());
			}
		}

		#endregion

		#endregion


		#region Corroutines

		protected virtual IEnumerator AnimateItemsRoutine()
		{
			// The query is deferred, so items are read and sorted when the loop starts, after any
			// initial delay.
			var items =  _itemsList.Select(item => item.gameObject)
					.OrderBy(item => item.transform.GetSiblingIndex());
			if(InitialDelay > 0f)
			{
				yield return new WaitForSeconds(InitialDelay);
			}
			foreach (var item in items)
			{
				var itemAnimator = item.GetComponent<Animator>();
				itemAnimator.SetTrigger(AnimatorTrigger);
				// Items are staggered by Interval: with three items, no delay and 0.13, triggers
				// fire at 0, 0.13 and 0.26 seconds and the finish triggers at 0.39.
				yield return new WaitForSeconds(Interval);
			}

			for (int i = 0; i < TriggerAnimatorsOnFinish.Count; i++)
			{
				var triggerAnimatorData = TriggerAnimatorsOnFinish[i];
				triggerAnimatorData.Animator.SetTrigger(triggerAnimatorData.Trigger);
			}
		}

		#endregion


		#region Nested Classes

		[System.Serializable]
		public struct TriggerAnimatorData
		{
			public Animator Animator;
			public string Trigger;
		}

		#endregion
    }
}
