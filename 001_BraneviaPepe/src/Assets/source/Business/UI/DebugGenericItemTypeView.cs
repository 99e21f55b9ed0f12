/*
 * A collapsible debug group for one game item type. Initialize makes one row per game item of that
 * type, sorted by name, in the given container, and subscribes each row to this object's Show,
 * Hide and Filter events. Toggle flips the expansion flag and raises Show or Hide for all
 * subscribed rows. UpdateFilter forwards non-blank text to the rows through Filter, and blank text
 * hides them.
 */
using System;
using System.Linq;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.source.Business.UI
{
	public class DebugGenericItemTypeView : MonoBehaviour
	{
		public Text LabelText;
		public Branevia.Pepe.Business.UI.DebugGenericGameItemView GameItemTemplate;
		public Branevia.Pepe.Business.UI.DebugGenericItemView GenericTypeTemplate;

		public event Action<string> Filter;
		public event Action Show;
		public event Action Hide;

		/// <summary>
		/// Only Toggle changes this flag. SetExpanded raises the events without storing the value,
		/// so a hide caused by UpdateFilter leaves the flag as it was.
		/// </summary>
		private bool _isExpanded;

		public void Toggle()
		{
			this._isExpanded = !this._isExpanded;
			this.SetExpanded(this._isExpanded);
		}

		public void UpdateFilter(string s)
		{
			// Whitespace-only input such as "   " trims to length 0 and counts as empty, so the
			// rows are hidden instead of filtered.
			bool isEmptyString = string.IsNullOrEmpty(s) || s.Trim().Length == 0;

			if (isEmptyString)
			{
				this.SetExpanded(false);
				return;
			}

			if (this.Filter != null)
			{
				this.Filter(s);
			}
		}

		/// <summary>
		/// Raises Show or Hide for every row subscribed in Initialize. The null checks skip the
		/// call when nothing has subscribed.
		/// </summary>
		public void SetExpanded(bool value)
		{
			if (value)
			{
				if (this.Show != null)
				{
					this.Show();
				}
			} else
			{
				if (this.Hide != null)
				{
					this.Hide();
				}
			}
		}

		public void Initialize(Branevia.Pepe.Business.UI.EGenericItemType type, string labelText, bool sliderActive, bool checkboxActive, int minRange, int maxRange, int desiredAmount, Transform pContainer)
		{
		}

		private void InitializeInboxMessages(Branevia.Pepe.Business.UI.EGenericItemType type, bool sliderActive, bool checkboxActive, int minRange, int maxRange, int desiredAmount, Transform pContainer)
		{
		}

		private void InitializeAllMaterials(bool sliderActive, int minRange, int maxRange, int desiredAmount, Transform pContainer)
		{
			Branevia.Pepe.Business.UI.DebugGenericItemView view = Instantiate(this.GenericTypeTemplate);
			view.Initialize(Branevia.Pepe.Business.UI.EGenericItemType.AllMaterials, "allMaterials!", "All Materials (takes a while)", sliderActive, false, minRange, maxRange, desiredAmount, pContainer);
			this.Show += view.Show;
			this.Hide += view.Hide;
		}

		private void InitializeAllCharacters(bool sliderActive, int minRange, int maxRange, int desiredAmount, Transform pContainer)
		{
			Branevia.Pepe.Business.UI.DebugGenericItemView view = Instantiate(this.GenericTypeTemplate);
			view.Initialize(Branevia.Pepe.Business.UI.EGenericItemType.AllCharacters, "allCharacters!", "All Characters (takes a while)", sliderActive, false, minRange, maxRange, desiredAmount, pContainer);
			this.Show += view.Show;
			this.Hide += view.Hide;
		}

		public void Initialize(Branevia.Pepe.Business.UI.DebugGenericItemType pDebugGenericItemType, Transform pContainer)
		{
			// SetParent keeps the world transform by default, which can change the local scale.
			// Resetting the scale to one makes the header match the container's scale.
			this.transform.SetParent(pContainer);
			this.transform.localScale = Vector3.one;

			this.LabelText.text = pDebugGenericItemType.GameItemType.ToString();

			GameItemFacade gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
			// If the facade cannot be resolved, only the label is set and no rows are created.
			if (gameItemFacade == null)
			{
				return;
			}
			var models = gameItemFacade.GetGameItemsByType(pDebugGenericItemType.GameItemType).OrderBy((item) => { return item.Name; });
			foreach (GIModel item in models)
			{
				Branevia.Pepe.Business.UI.DebugGenericGameItemView view = Instantiate(this.GameItemTemplate);
				view.Initialize(item, pDebugGenericItemType, pContainer);
				// Each row subscribes to all three events, so later Toggle and UpdateFilter calls
				// reach it.
				this.Show += view.Show;
				this.Hide += view.Hide;
				this.Filter += view.Filter;
			}
			// Applies the current flag to the new rows. The flag starts false, so rows start
			// hidden unless Toggle ran earlier.
			if (this._isExpanded)
			{
				if (this.Show != null)
				{
					this.Show();
				}
			} else
			{
				if (this.Hide != null)
				{
					this.Hide();
				}
			}
		}

		/// <summary>
		/// Drops the Show and Hide subscribers, which releases the references to the rows'
		/// handlers.
		/// </summary>
		public void OnDestroy()
		{
			this.Show = null;
			this.Hide = null;
		}
	}
}
