using UnityEngine;
using Branevia.Pepe.Common.Util;

/// <summary>
/// Keeps this element's anchored position over WorldReference every frame, projecting through
/// TargetCamera into the Canvas rect.
/// </summary>
public class WorldSpaceToCanvasSpace : MonoBehaviour
{
	//a simple class that converts a given world position in this world canvas
	// This is done by simple
	//Camera to world point .	then from world to the canvas space

	public Transform WorldReference;
	public RectTransform Canvas;
	public Camera TargetCamera;

	WorldToCanvasPosition WorldToCanvas;

	void Awake()
	{
		WorldToCanvas = new WorldToCanvasPosition();
	}

	void Update()
	{
		// While any reference is unassigned the element stays at its last position.
		if (WorldReference != null && Canvas != null && TargetCamera != null)
		{
			GetComponent<RectTransform>().anchoredPosition = WorldToCanvas.ConvertWorldToCanvasPosition(Canvas, TargetCamera, WorldReference.position);
		}
	}
}
