/*
 * Serializable set of camera values with defaults: offset, final rotation, duration and start
 * delay, which Unity saves inside the component holding it.
 */
using System;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.EndMatch
{
	[Serializable]
	public class EndMatchCameraConfig
	{
		public Vector3 OffsetPosition = new Vector3(0.0f, 1.6f, -11.0f);
		public Vector3 FinalRotation = Vector3.zero;
		public float TimeToComplete = 1.0f;
		public float StartDelay = 1.5f;
	}
}
