using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
	/// <summary>
	/// Card of a crate reward; once the popup gives it a grid point, it glides there each frame.
	/// </summary>
	public class UIRewardCard : MonoBehaviour
	{
		public RectTransform gridPoint;

		[SerializeField] private float _speed = 10f;

		private void LateUpdate()
		{
			if (gridPoint == null)
			{
				return;
			}

			transform.position = Vector3.Lerp(transform.position, gridPoint.position, Mathf.Clamp01(_speed * Time.deltaTime));
		}
	}
}
