/*
 * Holds one purchased material and its amount, and lets the reveal sequence notify a view through
 * two events. Each On method raises its event only when a handler is attached.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StorePurchasedMaterialData
	{
		public GIModel MaterialGameItem;

		public int Amount;

		public event EventHandler MaterialRevealing;

		public event EventHandler RevealSkipped;

		public void OnMaterialRevealing()
		{
			if (this.MaterialRevealing != null)
			{
				this.MaterialRevealing(this, EventArgs.Empty);
			}
		}

		public void OnSkip()
		{
			if (this.RevealSkipped != null)
			{
				this.RevealSkipped(this, EventArgs.Empty);
			}
		}
	}
}
