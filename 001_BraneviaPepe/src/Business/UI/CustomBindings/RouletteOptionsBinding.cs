/*
 * Builds a roulette wheel from a bound List<GachaWedge>. A GachaMask, if present, gets one type
 * code per wedge. The previous wedges are destroyed, and one wedge per entry is created under the
 * RadialLayout, rotated an even step apart, followed by one hidden alignment wedge. A
 * GachaDropMessage records the index of the dropped wedge. When the parent
 * AnimationEventDispatcher raises the jackpot event, that wedge's Animator gets the jackpot
 * trigger. Handlers are registered on enable and after each value set while enabled, and removed
 * on disable.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Gacha;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.UI.Gacha;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
	public class RouletteOptionsBinding : Binding
	{
		/// <summary>
		/// Wedges are kept in creation order, so an index here matches the index in the bound wedge
		/// list. The hidden alignment wedge comes last. ReleaseWedges destroys every entry and
		/// clears the list.
		/// </summary>
		private readonly List<UnityEngine.GameObject> _instantiatedObjects = new List<UnityEngine.GameObject>(10);
		public WedgeViewModel CommonPrefab;
		public string JackpotAnimationEvent = "Jackpot";
		public string JackpotAnimatorTrigger = "prize";
		public WedgeViewModel JackpotPrefab;
		/// <summary>
		/// Starts at 0 until a GachaDropMessage arrives. TriggerJackpotAnimator uses it to pick the
		/// wedge to animate.
		/// </summary>
		private int _lastDropIndex;

		private void HandleGachaDropMessageReceived(GachaDropMessage msg)
		{
			this._lastDropIndex = msg.Index;
		}

		private void TriggerJackpotAnimator(string eventName)
		{
			if (eventName != this.JackpotAnimationEvent)
			{
				return;
			}
			// Indexes the instantiated list with the drop index, so the message index must refer
			// to a wedge of the current wheel.
			UnityEngine.Animator animator = this._instantiatedObjects[this._lastDropIndex].GetComponent<UnityEngine.Animator>();
			if (animator != null)
			{
				animator.SetTrigger(this.JackpotAnimatorTrigger);
			}
		}

		protected override void SetValue(object val)
		{
			// A null value clears the wheel and skips base.SetValue.
			if (val == null)
			{
				this.ReleaseWedges();
				return;
			}
			base.SetValue(val);
			List<GachaWedge> gachaWedges = val as List<GachaWedge>;
			// This throws for any other type, after base.SetValue has already run.
			if (gachaWedges == null)
			{
				throw new ArgumentException("No List<GIGachaWedge> received.");
			}
			GachaMask gachaMask = this.GetComponent<GachaMask>();
			if (gachaMask != null)
			{
				int[] types = new int[gachaWedges.Count];
				for (int i = 0; i < gachaWedges.Count; i++)
				{
					// A jackpot wedge is coded 2, and other wedges alternate 1 and 0 by position.
					// Example: common, common, jackpot, common gives 1, 0, 2, 0.
					types[i] = gachaWedges[i].Type == EGachaWedgeType.Jackpot ? 2 : 1 - (i % 2);
				}
				gachaMask.GenerateMask(types);
			}
			// Old wedges are destroyed after the mask is generated and before the new ones are
			// created, so the list holds only this wheel.
			this.ReleaseWedges();
			RadialLayout layout = this.GetComponentInChildren<RadialLayout>();
			// Goes up once per wedge in step with j, so wedge j is placed at 90 - j * step
			// degrees.
			int seed = 0;
			for (int j = 0; j < gachaWedges.Count; j++)
			{
				WedgeViewModel prefab = gachaWedges[j].Type == EGachaWedgeType.Jackpot ? this.JackpotPrefab : this.CommonPrefab;
				WedgeViewModel wedge = UnityEngine.Object.Instantiate(prefab, layout.transform);
				wedge.transform.localScale = UnityEngine.Vector3.one;
				// The step uses integer division, so 360 is split evenly only when the count
				// divides it. For 8 wedges the step is 45 (90, 45, 0 …). For 7 wedges it is 51,
				// and the seven slots cover 357 degrees.
				wedge.transform.localRotation = UnityEngine.Quaternion.AngleAxis(180, UnityEngine.Vector3.up) *
				                                UnityEngine.Quaternion.AngleAxis((90 - (seed++ * (360/gachaWedges.Count))), UnityEngine.Vector3.forward);
				wedge.SetData(gachaWedges[j]);
				this._instantiatedObjects.Add(wedge.gameObject);
				wedge.OnShow();
			}
			// also instance one more element because the last element won't show
			WedgeViewModel lastWedge = UnityEngine.Object.Instantiate(this.CommonPrefab, layout.transform);
			// Hiding every Image keeps this wedge a child of the layout while drawing nothing.
			UnityEngine.UI.Image[] images = lastWedge.GetComponentsInChildren<UnityEngine.UI.Image>();
			foreach (var image in images)
			{
				image.enabled = false;
			}
			lastWedge.name = "ExtraWedgeForAlignment";
			// Tracked so that ReleaseWedges also destroys it. Its index equals the wedge count.
			this._instantiatedObjects.Add(lastWedge.gameObject);
			
			// Handlers are refreshed on every value set while enabled; AddHandlers removes any
			// earlier registration first.
			if (this.isActiveAndEnabled)
			{
				this.AddHandlers();
			}
		}

		private void ReleaseWedges()
		{
			for (int i = 0; i < this._instantiatedObjects.Count; i++)
			{
				UnityEngine.GameObject go = this._instantiatedObjects[i];
				ViewModel viewModel = go.GetComponent<ViewModel>();
				if (viewModel != null)
				{
					viewModel.OnHide();
				}
				UnityEngine.Object.Destroy(go);
			}
			this._instantiatedObjects.Clear();
		}

		/// <summary>
		/// Registers the drop listener with MessageRouter and the jackpot handler with the
		/// AnimationEventDispatcher on this object or a parent.
		/// </summary>
		private void AddHandlers()
		{
			MessageRouter.RemoveListener<GachaDropMessage>(this.HandleGachaDropMessageReceived);
			MessageRouter.AddListener<GachaDropMessage>(this.HandleGachaDropMessageReceived);
			AnimationEventDispatcher evDispatcher = this.GetComponentInParent<AnimationEventDispatcher>();
			evDispatcher.RemoveHandler(this.TriggerJackpotAnimator);
			evDispatcher.AddHandler(this.TriggerJackpotAnimator);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			this.AddHandlers();
		}

		protected override void OnDisable()
		{
			// Unregisters both handlers. The dispatcher lookup is null-checked here.
			MessageRouter.RemoveListener<GachaDropMessage>(this.HandleGachaDropMessageReceived);
			AnimationEventDispatcher evDispatcher = this.GetComponentInParent<AnimationEventDispatcher>();
			if (evDispatcher != null)
			{
				evDispatcher.RemoveHandler(this.TriggerJackpotAnimator);
			}
		}

		protected override void OnDestroy()
		{
			// Destroys the wedges, calling OnHide on their view models first, before the base
			// cleanup runs.
			this.ReleaseWedges();
			base.OnDestroy();
		}
	}
}
