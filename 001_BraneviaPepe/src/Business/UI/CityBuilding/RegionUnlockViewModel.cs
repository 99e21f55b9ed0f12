/*
 * Plays the region-unlock sequence when this view is shown. Awake subscribes to NewRegionMessage
 * and keeps the latest one, and OnShow starts a coroutine with it, so the message must arrive
 * before the view is shown. The coroutine waits, asks the camera to move near the region's bank,
 * and polls a flag that EventMoveToEnded clears. It then sets the message's semaphore flags in
 * timed steps and disables UI layer 1. With no stored message, it only disables layer 1 after one
 * fixed update.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class RegionUnlockViewModel : ViewModel 
	{
		private NewRegionMessage _regionMessage;
		private bool _waitingCamera;

		protected override void Awake()
		{
			base.Awake();
			MessageRouter.AddListener<NewRegionMessage>(OnNewRegionMessage);
		}

		[UsedImplicitly]
		private void OnDestroy()
		{
			MessageRouter.RemoveListener<NewRegionMessage>(OnNewRegionMessage);
		}

		private void OnNewRegionMessage(NewRegionMessage msg)
		{
			_regionMessage = msg;
		}

		public override void OnShow()
		{
			base.OnShow();
			// Passes the message stored by OnNewRegionMessage, which may be null if no region
			// message has arrived since the last run.
			StartCoroutine(RegionUnlockCoroutine(_regionMessage));
		}

		private IEnumerator RegionUnlockCoroutine(NewRegionMessage msg)
		{
			if(msg == null)
			{
				yield return new WaitForFixedUpdate();
				UIManager.Instance.DisableLayer(1);
				yield break;
			}

			//First 1 second waiting to let improvements be coming out
			yield return new WaitForSeconds(1f);
			//Move Camera
			Vector2 cityBuilderPos = new Vector2(msg.Region.BankPosition.x, msg.Region.BankPosition.z - (5f));
			// The camera target drops the bank's y and offsets its z by 5. For example, a bank at
			// (10, 0, 20) gives the target (10, 15).
			MessageRouter.RaiseMessage(new EventMoveTo(){position = cityBuilderPos});
			_waitingCamera = true;
			// The flag is set before subscribing, and the loop below spins one frame at a time
			// until OnMoveEnded clears it.
			MessageRouter.AddListener<EventMoveToEnded>(OnMoveEnded);
			//Wait for Camera
			while(_waitingCamera)
			{
				yield return null;
			}
			MessageRouter.RemoveListener<EventMoveToEnded>(OnMoveEnded);
			//Changes Icons
			msg.RoutineSemaphore.UnlockIcon = true;
			yield return new WaitForSeconds(3.5f);
			//Changes Fog and NewRegion material
			msg.RoutineSemaphore.UnlockFog = true;
			msg.RoutineSemaphore.ChangeMaterial = true;
			yield return new WaitForSeconds(1.5f);
			//Unlock UIs
			UIManager.Instance.DisableLayer(1);
			// Clearing the message sends a later OnShow without a new region message down the null
			// path.
			_regionMessage = null;
		}

		private void OnMoveEnded(EventMoveToEnded msg)
		{
			_waitingCamera = false;
		}
	}
}
