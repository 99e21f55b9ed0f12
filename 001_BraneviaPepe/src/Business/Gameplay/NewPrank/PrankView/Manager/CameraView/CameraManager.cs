/*
 * Points the maestro camera at a named camera in the scene and forwards shake requests as
 * messages. SetCamera checks that the maestro camera component and the named object's camera
 * helper both exist, throwing a different exception for each when missing. It then re-registers
 * that helper's scene object under the "camera" key and switches the maestro camera to it. When no
 * mirror reference is passed, it falls back to the current stage's mirror camera reference.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CameraView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.CameraView
{
	public class CameraManager : ICameraManager
	{
		private readonly ISceneView _sceneView;
		
		public CameraManager(ISceneView sceneView)
		{
			_sceneView = sceneView;
		}
		
		public void SetCamera(string cameraIdentifier, GameObject mirrorCameraReference = null)
		{
			var maestroCameraComponent = _sceneView.MaestroCameraComponent;

			if (maestroCameraComponent == null)
			{
				throw new SceneObjectNotFoundException("PepePrankView", cameraIdentifier);
			}
		
			// A missing scene object and a scene object without a camera helper both end in the
			// same HelperNotFoundException below.
			var cameraSceneObject = _sceneView.GetSceneObject(cameraIdentifier, false);
			var cameraHelperComponent = cameraSceneObject?.GetSceneComponentOfType<ICameraHelperComponent>();

			if (cameraHelperComponent == null)
			{
				throw new HelperNotFoundException("[PepePrankView] camera helper component not found on " + cameraIdentifier);
			}
			// Registering under the fixed key "camera" lets later lookups by that name reach the
			// newly selected camera's scene object.
			_sceneView.ReplaceSceneObject("camera", cameraHelperComponent.SceneObject);

			// Only a null argument triggers the stage fallback; a supplied reference is used as
			// is.
			if (mirrorCameraReference == null)
			{
				var stageComponent = _sceneView.GetSceneObject(EStage.CurrentStage.ToString(), true)
					.GetSceneComponentOfType<IStageComponent>();
				mirrorCameraReference = stageComponent.MirrorCameraReference;
			}
			
			maestroCameraComponent.SwitchToCamera(cameraHelperComponent.GetCamera(), mirrorCameraReference, true,  cameraHelperComponent.UseMirrorCamera);
		}

		/// <summary>
		/// A null preset does nothing; otherwise the shake is only published through MessageRouter,
		/// and this class touches no camera itself.
		/// </summary>
		public void ShakeStageCamera(ShakePresetData preset)
		{
			if (preset == null)
			{
				return;
			}
			
			MessageRouter.RaiseMessage(new ShakeCameraMessage
			{
				PresetData = preset
			});
		}
	}
}
