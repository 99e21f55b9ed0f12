using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.Messages;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Cameras
{
	/// <summary>
	/// Used to mirror camera view via scaling in coordenate points
	/// </summary>
	[RequireComponent(typeof(Camera))]
	// ReSharper disable once CheckNamespace
	internal class MirrorCamera : MonoBehaviour
	{
		private Camera _camera;
		public bool MirrorByDefault = true;
		private bool _mirrorActive = true;
		/*Initial Scale Matrix*/
		private Matrix4x4 _scaleMatrix;

		public Matrix4x4 CameraProjection { get; private set; }

		public bool MirrorActive
		{
			get { return _mirrorActive; }
		}

		void Awake()
		{
			_camera = GetComponent<Camera>();
			SetMirror(MirrorByDefault);
		}

		private void SetMirror(bool active)
		{
			_mirrorActive = active;
			if (active)
			{
				_scaleMatrix =
					Matrix4x4.Scale(new Vector3(
						-1f, //Mirror scale in X axis:  flips the image horizontally
						1f, //Mirror scale in Y axis
						1f)); // don't scale in Z axis
			}
			else
			{
				// The identity scale leaves the projection unchanged when mirroring is off.
				_scaleMatrix = Matrix4x4.Scale(Vector3.one);
			}
		}

		//Before the camera culls the scene
		void OnPreCull()
		{
			// The matrices are reset every frame before the scale is applied, so the flip is not
			// multiplied onto the previous frame's result and does not cancel itself out.
			_camera.ResetWorldToCameraMatrix();
			_camera.ResetProjectionMatrix();
			CameraProjection = _camera.projectionMatrix*_scaleMatrix;
			//Perspective X Scale should be simulating camera screen, so we want to render what it sees in a mirrored view
			_camera.projectionMatrix = CameraProjection;
		}

		void OnPreRender()
		{
			// A negative X scale reverses the triangle winding order, so culling has to be
			// inverted while mirrored or front faces would be culled.
			GL.invertCulling = _mirrorActive;
		}

		void OnPostRender()
		{
			// Restored after this camera renders so other cameras cull normally.
			GL.invertCulling = false;
		}

		void OnEnable()
		{
			MessageRouter.AddListener<StageChangeMessage>(HandleStageChangeMessage);
		}

		void OnDisable()
		{
			MessageRouter.RemoveListener<StageChangeMessage>(HandleStageChangeMessage);
		}

		private void HandleStageChangeMessage(StageChangeMessage stageChangeMessage)
		{
			// Stage mirroring is relative to the default: with MirrorByDefault true, a mirroring
			// stage shows the unflipped image.
			if (stageChangeMessage.ShouldMirrorImage)
			{
				SetMirror(!MirrorByDefault);
			}
			else
			{
				SetMirror(MirrorByDefault);
			}
		}
	}
}
