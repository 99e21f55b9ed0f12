using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	/// <summary>
	/// Keeps the nested canvases that sort on their own at the same distance above this canvas:
	/// the distances are taken when it wakes, and the children follow whenever this canvas's
	/// sorting order changes (or when UpdateAllSortingOrders is called).
	/// </summary>
	public class CanvasParent : MonoBehaviour
	{
		private readonly List<KeyValuePair<Canvas, int>> _children = new List<KeyValuePair<Canvas, int>>();
		private Canvas _canvas;
		private int    _lastSortingOrder;

		private void Awake()
		{
			_canvas = GetComponent<Canvas>();
			if (_canvas == null)
			{
				return;
			}

			_lastSortingOrder = _canvas.sortingOrder;
			foreach (Canvas child in GetComponentsInChildren<Canvas>(true))
			{
				if (child != _canvas && child.overrideSorting)
				{
					_children.Add(new KeyValuePair<Canvas, int>(child, child.sortingOrder - _lastSortingOrder));
				}
			}
		}

		private void LateUpdate()
		{
			if (_canvas != null && _canvas.sortingOrder != _lastSortingOrder)
			{
				UpdateAllSortingOrders();
			}
		}

		public void UpdateAllSortingOrders()
		{
			if (_canvas == null)
			{
				return;
			}

			_lastSortingOrder = _canvas.sortingOrder;
			foreach (KeyValuePair<Canvas, int> child in _children)
			{
				if (child.Key != null)
				{
					child.Key.sortingOrder = _lastSortingOrder + child.Value;
				}
			}
		}
	}
}
