using UnityEngine;

public class ChangeOrderInLayer : MonoBehaviour
{
	//For 2D prefabs that include 3D objects

	public void ChangeOrder(int order)
	{
		// Needs a Canvas on this object; the order sorts it against other canvases.
		this.GetComponent<Canvas>().sortingOrder = order;
	}
}
