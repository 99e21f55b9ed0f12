/*
 * Static access point, set in Awake, that fires ShakeParameter on the required Animator; other
 * code such as UICameraEventDispatcher reaches it through CameraController.
 */
using UnityEngine;
using Branevia.Pepe.Common.MVVM;

[RequireComponent(typeof(Animator))]
public class UICameraController : MonoBehaviour
{
	public string ShakeParameter;
	static public UICameraController CameraController;
	Animator CameraAnimator;

	void Awake()
	{
		CameraController = this;
		CameraAnimator = GetComponent<Animator>();
	}

	public void Shake()
	{
		CameraAnimator.SetTrigger(ShakeParameter);
	}

}
