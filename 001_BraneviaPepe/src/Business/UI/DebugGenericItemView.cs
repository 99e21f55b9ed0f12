/*
 * A debug row for a generic item category. Initialize stores the type and id, sets up the base
 * slider and checkbox, sets the label, reparents the row to the container at unit scale and
 * refreshes its text.
 */
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
	public class DebugGenericItemView : BaseDebugGenericItemView
	{
		public EGenericItemType Type { get; private set; }

		public void Initialize(EGenericItemType type, string id, string labelText, bool sliderActive, bool checkboxActive, int minRange, int maxRange, int desiredAmount, Transform pContainer)
		{
			this.Type = type;
			this.Id = id;
			this.Initialize(sliderActive, checkboxActive, minRange, maxRange, desiredAmount);

			this.LabelText.text = labelText;
			this.transform.SetParent(pContainer);
			// SetParent keeps the world scale by default, and resetting to one matches the
			// container instead.
			this.transform.localScale = Vector3.one;
			this.UpdateText();
		}
	}
}
