using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class SearchForImagesWithName : MonoBehaviour
{
	//searching active and dead (inactive but still registered in memory) objects.
	//is purely a debug tool.


	public string TargetImage;
	public bool DebugNow;

	public Image[] ActiveImgs;
	public List<Image> ListOfImagesWithTargetName;

	void Update()
	{
		// Inspector toggle that runs a single search, also in edit mode, then clears itself.
		if (DebugNow)
		{
			ListOfImagesWithTargetName.Clear();

			// FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only
			// active scene objects.
			ActiveImgs = (Image[])Resources.FindObjectsOfTypeAll(typeof(Image));

			foreach (Image img in ActiveImgs)
			{
				if (img.sprite != null && img.sprite.name == TargetImage)
				{
					ListOfImagesWithTargetName.Add(img);
				}
			}

			DebugNow = false;
		}
	}
}
