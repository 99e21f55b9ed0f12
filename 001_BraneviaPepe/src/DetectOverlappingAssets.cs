/*
 * Trigger volume that fades out overlapping candidates. Entering makes a candidate transparent and
 * records it, and leaving makes it opaque again. SetOpaque restores and forgets every recorded
 * candidate. A static field exposes the latest instance to run Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetectOverlappingAssets : MonoBehaviour
{
	public static DetectOverlappingAssets DetectOverlappingAssetsInst;

	public List<AssetOverlapperCandidate> OverlappingAssets;

	void Start()
	{
		DetectOverlappingAssetsInst = this;
	}

	public void StartDetection()
	{
		GetComponent<Collider>().enabled = true;
	}

	public void StopDetection()
	{
	}

	public void SetOpaque()
	{
		for (int i = 0; i < OverlappingAssets.Count; i++)
		{
			OverlappingAssets[i].SetOpaque();
		}

		OverlappingAssets.Clear();
	}


	void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<AssetOverlapperCandidate>())
		{
			other.GetComponent<AssetOverlapperCandidate>().SetTransparent();
			OverlappingAssets.Add(other.GetComponent<AssetOverlapperCandidate>());
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.GetComponent<AssetOverlapperCandidate>())
		{
			// The candidate stays in OverlappingAssets, so SetOpaque will call it again later.
			other.GetComponent<AssetOverlapperCandidate>().SetOpaque();
		}
	}
}
