/*
 * Every frame, reads one float property from the target's material and writes it under another
 * name on this object's material, warning at Start when there is no target.
 */
using UnityEngine;

public class CopyTargetMeshAlpha : MonoBehaviour
{
	public MeshRenderer TargetToCopy;

	public string CopyThisProperty;
	public string SetThisProperty;

	void Start()
	{
		if (!TargetToCopy)
			Debug.LogWarning("No target set, TargetToCopy = null. The alpha transition on this object" + this + " won't work");
	}

	void Update()
	{
		if (TargetToCopy)
		{
			GetComponent<MeshRenderer>().material.SetFloat(SetThisProperty, TargetToCopy.material.GetFloat(CopyThisProperty));
		}
	}
}
