/*
 * Just before TargetCamera renders rend, sets _AlphaValue to 10 on each of its material instances;
 * other cameras leave it untouched.
 */
using UnityEngine;

public class OnRenderSetAlphaParameter : MonoBehaviour
{
	public Camera TargetCamera;
	public Renderer rend;

	void OnWillRenderObject()
	{
		if (rend != null && Camera.current == TargetCamera)
		{
			for (int i = 0; i < rend.materials.Length; i++)
			{
				rend.materials[i].SetFloat("_AlphaValue", 10);
			}
		}
	}
}
