/*
 * Jitters two scratch texture offsets on this renderer's material to random values in 0..1, each
 * on its own repeating timer.
 */
using UnityEngine;

public class RandomOffset : MonoBehaviour
{

	Renderer myRenderer;

	public float timeInterval = 0.2f;
	void Start()
	{
		myRenderer = GetComponent<Renderer>();
		InvokeRepeating ("RandomizeOffset1", 0, timeInterval);
		// This timer starts half an interval later, so the two textures alternate: with 0.2 the
		// first changes at 0, 0.2, 0.4 and the second at 0.1, 0.3.
		InvokeRepeating ("RandomizeOffset2", timeInterval/2, timeInterval);
	}
	void RandomizeOffset1()	{
		float offset = Random.value;
		float offsetY = Random.value;
		myRenderer.material.SetTextureOffset("_ScratchTex1", new Vector2(offset,offsetY) );
	}
	void RandomizeOffset2()	{
		float offset = Random.value;
		float offsetY = Random.value;
		myRenderer.material.SetTextureOffset("_ScratchTex2", new Vector2(offset,offsetY) );
	}
}
