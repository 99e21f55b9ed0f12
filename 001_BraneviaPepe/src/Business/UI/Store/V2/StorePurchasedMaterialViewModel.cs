/*
 * Displays one purchased material tile. SetData binds the icon and amount and subscribes to the
 * data's MaterialRevealing event. When the reveal sequence raises that event, the reveal animator
 * trigger fires and the tile starts answering clicks with a reward tooltip. OnHide unsubscribes
 * and drops the data.
 */
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Messaging;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StorePurchasedMaterialViewModel : ViewModel
	{
		public PropertyBinding<GIModel> MaterialIcon;

		public PropertyBinding<string> Amount;

		[SerializeField]
		[UsedImplicitly]
		private string _revealTriggerName = "reveal";

		private StorePurchasedMaterialData _data;

		private readonly LazyObject<Animator> _animator;

		private bool _isRevealed;

		protected StorePurchasedMaterialViewModel()
		{
			_animator = new LazyObject<Animator>(GetComponent<Animator>);
		}

		public override void SetData(object data)
		{
			base.SetData(data);
			// Detaching from the previous item keeps a reused tile from being revealed by that
			// item's event.
			if (_data != null)
			{
				UnsubscribeFromEvents();
			}
			// The direct cast throws on a wrong type, and null data fails when subscribing.
			_data = (StorePurchasedMaterialData)data;
			SubscribeToEvents();
			MaterialIcon.Value = _data.MaterialGameItem;
			Amount.Value = _data.Amount.ToString();
			// A new item starts unrevealed, so clicks show no tooltip until its reveal event
			// arrives.
			_isRevealed = false;
		}

		public override void OnHide()
		{
			base.OnHide();
			if (_data != null)
			{
				UnsubscribeFromEvents();
				_data = null;
			}
			_isRevealed = false;
		}

		public void OnClick(RectTransform clickedRect)
		{
			// The item is passed with an as cast, so a model that is not a GIBaseItem arrives as
			// null.
			if (_isRevealed)
			{
				MessageRouter.RaiseMessage(new ShowRewardTooltipMessage(clickedRect, _data.MaterialGameItem as GIBaseItem, ETooltipPositionHint.Auto));
			}
		}

		private void SubscribeToEvents()
		{
			_data.MaterialRevealing += RevealMaterial;
		}

		private void UnsubscribeFromEvents()
		{
			_data.MaterialRevealing -= RevealMaterial;
		}

		private void RevealMaterial(object sender, System.EventArgs e)
		{
			_isRevealed = true;
			_animator.Value.SetTrigger(_revealTriggerName);
		}
	}
}
