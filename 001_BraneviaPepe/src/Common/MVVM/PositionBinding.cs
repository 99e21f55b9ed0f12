/*
 * Writes a bound Vector3 into the object's local or world position, replacing only the axes whose
 * flags are set and keeping the current value on the others.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
	[BindingTypes(typeof(Vector3))]
	public class PositionBinding : Binding
	{
		private RectTransform _rect;
		[SerializeField] private bool _localPosition = true;

		[SerializeField] private bool _updateX = true;
		[SerializeField] private bool _updateY = true;
		[SerializeField] private bool _updateZ = true;

		protected override void Awake()
		{
			_rect = GetComponent<RectTransform>();
			base.Awake();
		}

		protected override void SetValue(object obj)
		{
			// Anything that isn't a Vector3, including null, becomes (0, 0, 0).
			Vector3 pos = (obj as Vector3?) ?? new Vector3();
			Transform target = _rect != null ? (Transform)_rect : transform;
			if (_localPosition)
			{
				// For example, with _updateY off, a bound (5, 7, 0) keeps the current y.
				float x = _updateX ? pos.x : target.localPosition.x;
				float y = _updateY ? pos.y : target.localPosition.y;
				float z = _updateZ ? pos.z : target.localPosition.z;

				target.localPosition = new Vector3(x, y, z);
			}
			else
			{
				float x = _updateX ? pos.x : target.position.x;
				float y = _updateY ? pos.y : target.position.y;
				float z = _updateZ ? pos.z : target.position.z;

				target.position = new Vector3(x, y, z);
			}
		}
	}
}
