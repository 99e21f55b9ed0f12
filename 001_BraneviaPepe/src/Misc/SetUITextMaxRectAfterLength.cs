/*
 * Sizes a UI Text's rect to the text's preferred size, capped by MaxWidth and MaxHeight, whenever
 * UpdateTextSize is called. Components are fetched lazily. The result goes to sizeDelta, or, when
 * a LayoutElement is present, to its preferred size plus the border values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Misc
{
	[RequireComponent(typeof(Text))]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode()]
	public class SetUITextMaxRectAfterLength : MonoBehaviour
	{
		[Header("If max values equals 0 it won't change rect behaviour.")]
		[SerializeField] private float MaxWidth;
		[SerializeField] private float MaxHeight;

		[SerializeField] private float BorderWidth;
		[SerializeField] private float BorderHeight;

		RectTransform _myRectTransform;
		Text _myTextComponent;

		Vector2 _newRectSize;

		public void UpdateTextSize()
		{
			//CHECK IF NULL
			if (_myRectTransform == null)
				_myRectTransform = gameObject.GetComponent<RectTransform>();

			if (_myTextComponent == null)
				_myTextComponent = gameObject.GetComponent<Text>();


			_newRectSize = new Vector2(_myRectTransform.rect.width, _myRectTransform.rect.height);

			//CHECKING MAX WIDTH
			if (_myTextComponent.preferredWidth >= MaxWidth && !Mathf.Approximately(MaxWidth, 0.0f))
			{
				_newRectSize.x = MaxWidth;
			}
			else if (_myTextComponent.preferredWidth < MaxWidth)
				_newRectSize.x = _myTextComponent.preferredWidth;

			//CHECKING MAX HEIGHT
			if (_myTextComponent.preferredHeight >= MaxHeight && !Mathf.Approximately(MaxHeight, 0.0f))
				_newRectSize.y = MaxHeight;
			else if (_myTextComponent.preferredHeight < MaxHeight)
				_newRectSize.y = _myTextComponent.preferredHeight;

			LayoutElement TargetLayout = GetComponent<LayoutElement>();
			if (TargetLayout == null)
			{
				_myRectTransform.sizeDelta = _newRectSize;
			}
			else
			{
				TargetLayout.preferredWidth = _newRectSize.x + BorderWidth;
				TargetLayout.preferredHeight = _newRectSize.y + BorderHeight;
			}

		}
	}
}
