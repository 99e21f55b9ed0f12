/*
 * Shows one game item in a debug list: Initialize stores the item and the requested amount, fills
 * the label with the localized item name and the button with "Request N", and then moves the view
 * under the given container. GameItemId reads the stored item, so it is only usable after
 * Initialize.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.source.Business.UI
{
	public class DebugGenericItemView : MonoBehaviour
	{
		public Text LabelText;
		public Text RequestButtonText;

		private GIModel _item;
		private int _desiredAmount;

		public string GameItemId { get { return _item.Id; } }

		public int Amount { get { return _desiredAmount; } }

		public void Initialize(GIModel pItem, int pDesiredAmount, Transform pContainer)
		{
			_item = pItem;
			_desiredAmount = pDesiredAmount;
			LocalizationService loc = ServiceFactory.Instance.Resolve<LocalizationService>();
			LabelText.text = loc.Localize(_item.Name);
			RequestButtonText.text = "Request " + _desiredAmount;
			transform.SetParent(pContainer);
			// SetParent keeps the world transform by default, so the local scale is set back to
			// one to drop any scaling taken from the new parent chain.
			transform.localScale = Vector3.one;
		}
	}
}
