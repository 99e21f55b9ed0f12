/*
 * On enable, picks random animator values for direction and drop speed and schedules a collect
 * trigger after a random delay. Each LateUpdate copies canvasPriority into the canvas sorting
 * order.
 */
using UnityEngine;

public class UIRandomParameters : MonoBehaviour
{
	public float canvasPriority;
	public float minAutoCollectTime = 2f;
	public float maxAutoCollectTime = 3f;

	private float autoCollectTime;
	private float randomLeftRight;
	private float randomTopDown;
	private float randomSpeed;

	private Animator myAnimator;
	private Canvas myCanvas;

	private void OnEnable()
  {
		randomLeftRight = Random.Range(-1f, 1f);
		randomTopDown = Random.Range(-1f, 1f);
		randomSpeed = Random.Range(0.85f, 1.25f);
		// With the defaults 2 and 3, the collect trigger fires between 2 and 3 seconds after
		// enable.
		autoCollectTime = Random.Range(minAutoCollectTime, maxAutoCollectTime);

		// Expects an Animator and a Canvas on this same object.
		myAnimator = GetComponent<Animator>();
		myCanvas = GetComponent<Canvas>();

		myAnimator.SetFloat("left_right", randomLeftRight);
		myAnimator.SetFloat("top_down", randomTopDown);
		myAnimator.SetFloat("drop_speed", randomSpeed);

		Invoke("AutoCollect", autoCollectTime);
	}

	private void LateUpdate()
  {
		// The cast truncates toward zero: 2.9 gives 2 and -1.5 gives -1.
		myCanvas.sortingOrder = (int)canvasPriority;
	}

	void AutoCollect()
  {
		myAnimator.SetTrigger("collect");
	}
}
