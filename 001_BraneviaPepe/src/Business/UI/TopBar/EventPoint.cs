/*
 * Data for one top bar point item; EventPointsFeedbackViewModel fills in its delays and collect
 * callback.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.TopBar
{
	public class EventPoint
	{
		public Sprite Img;

		public string PointAmount;

		public float ShowDelay;

		public float HideDelay;

		public Action CollectPointFeedback;
	}
}
