using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects
{
	/// <summary>
	/// Basic SceneObject 
	/// 
	/// Every object that needs to be rendered will be a SceneObject
	/// </summary>
	public class BaseSceneObject : MonoBehaviour, ISceneObject
	{
		/// <summary>
		/// Resolved lazily on first use and then cached, so the facade lookup runs once per object
		/// and only when a position is asked for.
		/// </summary>
		private MaestroCameraComponent _maestroCameraInstance;

		private MaestroCameraComponent _maestroCamera
		{
			get { return _maestroCameraInstance ??
				          (_maestroCameraInstance = Frictionless.ServiceFactory.Instance.Resolve<NewPrankFacade>().PrankView.MaestroCamera); }
		}

		[UsedImplicitly]
		protected virtual void Start()
		{
			//Check if needs to add camera component
			if (GetComponent<Camera>() != null && GetComponent<ICameraComponent>() == null)
			{
				// Added only when the object has a Camera but no camera helper yet, so an existing
				// helper is never doubled.
				var camera = gameObject.AddComponent<CameraHelperComponent>();
				// Objects that set themselves up this way render without the mirror camera.
				camera.UseMirrorCamera = false;
			}
			//Check if needs to add animation component
			if (GetComponent<Animator>() != null && GetComponent<IAnimationComponent>() == null)
			{
				gameObject.AddComponent<AnimationComponent>();
			}
		}

		public int Layer
		{
			get { return this.gameObject.layer; }
			set
			{
				SetObjectLayer(value);
			}
		}

		public event System.Action<int> OnChangeLayer;

		private void SetObjectLayer(int targetLayer)
		{
			int newLayer = targetLayer;
			// Particle objects move to the particle layer of the same side: the defender layer
			// maps to the particle defender layer, and any other layer maps to the particle
			// attacker layer.
			if (RenderAtParticleLayer)
			{
				newLayer = targetLayer == PrankView.PrankViewConstants.DefenderSceneLayer
					? PrankView.PrankViewConstants.ParticleDefenderSceneLayer
					: PrankView.PrankViewConstants.ParticleAttackerSceneLayer;
			}
			// Children get the same layer, so the whole hierarchy is drawn by the same camera.
			Util.GameObjectUtils.SetLayerRecursive(this.gameObject, newLayer);
		    // Listeners receive the layer actually applied, which can differ from the requested
		    // value when RenderAtParticleLayer is set.
		    if (OnChangeLayer != null) OnChangeLayer.Invoke(newLayer);
		}

		public string Identifier { get; set; }

		public bool RenderAtParticleLayer { get; set; }

		public GameObject GameObject
		{
			get { return gameObject; }
		}

		/// <summary>
		/// The position for rendering camera
		/// </summary>
		public Vector3 RenderPosition
		{
			get { return _maestroCamera.GetObjectRenderingPosition(gameObject); }
		}

		/// <summary>
		/// The position if we want to draw on mirror camera
		/// </summary>
		public Vector3 MirrorPosition
		{
			get { return _maestroCamera.GetObjectMirrorPosition(gameObject); }
		}

		/// <summary>
		/// Get a component of a certain type
		/// </summary>
		public T GetSceneComponentOfType<T>() where T : ISceneComponent
		{
			return GetComponent<T>();
		}

		/// <summary>
		/// Get components of certain type in our gameObject and descendants
		/// </summary>
		public void GetSceneComponentsInChildren<T>(List<T> components) where T : ISceneComponent
		{
			this.GetComponentsInChildren(components);
		}

		public Vector2 GetScreenPosition(Vector3 offset)
		{
			return _maestroCamera.GetObjectScreenPosition(gameObject, offset);
		}
	}
}
