/*
 * Takes an int index and scrolls the ScrollRect's content so the content child at that index lines
 * up with an offset of half the viewport. It then calls a public parameterless method, named in
 * the inspector, on that child's ViewModel.
 */
using System.Reflection;
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollRectSelectorBinding : Binding
	{
		[SerializeField, UsedImplicitly]
		private RectTransform _contentPanel;

		[SerializeField, UsedImplicitly]
		private string _notificationCommandBinding;

		private ScrollRect _scrollRect;

		protected override void Awake()
		{
			this._scrollRect = GetComponent<ScrollRect>();
			base.Awake();
		}


		protected override void SetValue(object val)
		{
			// The value must be a boxed int, or the unboxing cast throws. An index outside the
			// child range returns silently.
			int index = (int) val;

			if (this._contentPanel == null || index < 0 || index >= this._contentPanel.transform.childCount)
			{
				return;
			}

			Transform element = this._contentPanel.transform.GetChild(index);
			RectTransform elementRect = element as RectTransform;
			if (elementRect == null)
			{
				return;
			}

			// Half the scroll rect size, with y negated. Example: a 400x300 rect gives (200,
			// -150). Axes the ScrollRect cannot scroll are zeroed below.
			Vector2 pivotOffset = ((RectTransform)this._scrollRect.transform).rect.size / 2f;
			pivotOffset.y = -pivotOffset.y;

			if (!this._scrollRect.horizontal)
			{
				pivotOffset.x = 0;
			}
			if (!this._scrollRect.vertical)
			{
				pivotOffset.y = 0;
			}

			// Forces a layout pass so the element positions read below are current.
			Canvas.ForceUpdateCanvases();
			// Moves the content by the gap between the content's and the element's positions in
			// the scroll rect's local space, then adds the pivot offset.
			this._contentPanel.anchoredPosition =
				(Vector2)this._scrollRect.transform.InverseTransformPoint(this._contentPanel.position)
				- (Vector2)this._scrollRect.transform.InverseTransformPoint(elementRect.position)
				+ pivotOffset;

			ViewModel viewModel = elementRect.GetComponent<ViewModel>();
			if (this._notificationCommandBinding == null || viewModel == null)
			{
				return;
			}
			// If no public instance method has that name, or the method takes parameters, nothing
			// is called.
			MethodInfo method = viewModel.GetType().GetMethod(this._notificationCommandBinding, BindingFlags.Public | BindingFlags.Instance);
			if (method != null && method.GetParameters().Length == 0)
			{
				method.Invoke(viewModel, null);
			}
		}
	}
}
