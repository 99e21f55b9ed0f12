/*
 * Runs in edit and play mode: on enable it copies Target's padding into the public fields, and it
 * deactivates its own GameObject when no Target is set.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIAnimateLayoutElement : MonoBehaviour 
{
	public HorizontalLayoutGroup Target;

	[Header("Padding")]
	public float Left;
	public float Right;
	public float Top;
	public float Bottom;

	[Space(8)]
	public float Spacing;

	void OnEnable()
	{
		if(Target == null)
		{
			gameObject.SetActive(false);
			return;
		}

		Left = Target.padding.left;
		Right = Target.padding.right;
		Top = Target.padding.top;
		Bottom = Target.padding.bottom;

		Left = Target.padding.left;
	}
}
