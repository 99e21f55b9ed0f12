/*
 * Deactivates its GameObject a set number of seconds after each enable.
 */
using UnityEngine;

public class TimeDeactivation : MonoBehaviour
{
	public float time = 0.2f;

	private void OnEnable() {
		Invoke("deactivation",time);
	}

	private void deactivation() {
		gameObject.SetActive(false);
	}
}
