/*
 * On each enable, gives this object's animator a random "collect_speed" between minSpeed and
 * maxSpeed.
 */
using UnityEngine;

public class UIRandomSpeed : MonoBehaviour {
	private float randomSpeed;

	public float minSpeed = 0.5f;
	public float maxSpeed = 1.2f;

	Animator myAnimator;

	private void OnEnable () {
		randomSpeed = Random.Range(minSpeed,maxSpeed);
		myAnimator = GetComponent<Animator>();
		myAnimator.SetFloat("collect_speed", randomSpeed);
	}
}
