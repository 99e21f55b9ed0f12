using System;
using Branevia.Messaging;
using Branevia.Pepe.Common.AssetBundleSystem;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	/// <summary>
	/// Loads an asset (T) from an AssetBundle and sets it through SetAsset method to display it.
	/// </summary>
	[RequireComponent(typeof(Graphic))]
	public abstract class BaseBundleGraphicBinding<TAsset> : BaseLoadingWheelBinding
		where TAsset : UnityEngine.Object
	{
		public bool SendMessageOnBundleAssetSet;
		/// <summary>
		/// This is static, so one flagged load in any instance makes the next LateUpdate of any
		/// instance raise a single message for all.
		/// </summary>
		private static bool _sendNotification;

		#region Private Members

		private const float _fadeInTime = 0.3f;

		readonly BundleAssetContainer<TAsset> _container;
		private string _assetPath;
		private Graphic _graphic;
		private bool IsAssetReloadBlocked
		{
			// Blocks loads and unloads only while the requested path equals the last loaded one
			// and _doNotReloadAsset is set.
			get { return _doNotReloadAsset && _lastAssetPathLoaded == _assetPath; }
		}

		[SerializeField] private bool _doNotReloadAsset;
		string _lastAssetPathLoaded;
		[SerializeField][UsedImplicitly] private bool _ignoreTransition;

		private bool _mustTryDisablingLoadingWheel;

		protected Graphic GraphicContainer
		{
			get
			{
				if( _graphic == null ) _graphic = GetComponent<Graphic>();
				return _graphic;
			}
		}

		#endregion


		#region Constructors

		protected BaseBundleGraphicBinding()
		{
			_container = new BundleAssetContainer<TAsset>
			{
				OnAssetLoadedWithPath = OnAssetLoadedWithPath
			};
		}

		#endregion


		// PUBLIC / PROTECTED / PRIVATE METHODS

		#region Binding implementation

		protected override void SetValue( object value )
		{
			// The value must be a string or null; any other type throws on the cast.
			_assetPath = (string)value;

			if( string.IsNullOrEmpty( _assetPath ) )
				UnloadAsset();
			else if( gameObject.activeInHierarchy )
				LoadAsset(_assetPath);
		}

		#endregion

		#region Helper functions


		#region Common Behaviour


		/// <summary>
		/// This method defines how we should handle asset unloads.
		/// Subclasses MUST use this method to set the asset to null
		/// </summary>
		protected abstract void SetAsset( TAsset asset );


		void UnloadAsset()
		{
			if( IsAssetReloadBlocked )
				return;

			// Unload clears the asset first, then shows the graphic so it renders with its missing
			// look.
			SetAsset( null );

			LoadingWheelSetActive( false );

			// Enables the graphic component during an asset unload.
			// This will make sure we render the component with the
			// sprite Missing.
			GraphicContainer.enabled = true;
			
			_container.Unload();
		}


		void LoadAsset(string assetName)
		{
			if( IsAssetReloadBlocked )
				return;

			// Disables GraphicContainer and send load asset request
			GraphicContainer.enabled = false;

			// Keeps the loading wheel hidden until the next Update checks the asset state.
			LoadingWheelSetActive( false );

			// WARNING, we are setting a boolean update for a loadingwheel disable at the Update,
			// we need to be careful to avoid force the Update() to be called always.
			_mustTryDisablingLoadingWheel = true;

			_container.Load( assetName );
		}

		void TryDisablingLoadingWheel()
		{
			// The loading wheel may be hidden when the asset is loaded in direct mode.
			// Since we the asset loaded method is delayed to next frame update we can
			// verify the asset state (loaded or missing).
			var isLoadedInDirectMode = _container.Asset != null;
			// If the load finished within this frame the wheel stays hidden; otherwise it is shown
			// until the load callback hides it.
			if( !isLoadedInDirectMode )
			{
				// Shows the loading wheel, because the asset `is missing` and the
				// actions binding can change the missing sprite or starts a PingPongTween, causing
				// the loading wheel to appear again.
				LoadingWheelSetActive( true );
			}
		}

		#endregion

		#endregion

		#region Bundle loading callback

		private void OnAssetLoadedWithPath(TAsset asset, string assetPath)
		{
			// re-enables the graphic component after loading
			GraphicContainer.enabled = true;

			// Reset graphics alpha before assigning the asset avoiding a glitch effect
			var color = GraphicContainer.color;
			// Alpha starts at 0 so Update fades it in; with _ignoreTransition it is fully opaque
			// at once.
			color.a = _ignoreTransition ? 1f : 0f;
			GraphicContainer.color = color;

			// hides the loading wheel after asset load callback
			LoadingWheelSetActive( false );

			// Calls the inheritance method to set the proper variables considering its graphics.
			SetAsset( asset );

			if (SendMessageOnBundleAssetSet)
			{
				_sendNotification = true;
			}

			// Updates the _lastAssetPathLoaded to use the _doNotReloadAsset
			_lastAssetPathLoaded = assetPath;
		}

		#endregion


		#region Unity methods

		protected override void OnEnable()
		{
			if( !string.IsNullOrEmpty( _assetPath ) )
			{
				LoadAsset( _assetPath );
			}
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			UnloadAsset();
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Passing null unloads the asset and releases the container on destroy.
			SetValue( null );

			_sendNotification = false;
		}

		[UsedImplicitly]
		private void Update()
		{
			// WARNING, We must guarantee the update will only be called when needed because this will be called every frame
			if( _mustTryDisablingLoadingWheel )
			{
				_mustTryDisablingLoadingWheel = false;
				TryDisablingLoadingWheel();
			}

			// Return if no transition is desired.
			if( _ignoreTransition )
			{
				return;
			}

			var color = GraphicContainer.color;
			// The step is deltaTime / 0.3, so alpha goes from 0 to 1 in 0.3 s, e.g. about 0.056
			// per frame at 60 fps.
			color.a = Mathf.MoveTowards( color.a, 1f, ( 1 / _fadeInTime ) * Time.deltaTime );
			GraphicContainer.color = color;
		}

		private void LateUpdate()
		{
			if (_sendNotification)
			{
				// Cleared after raising, so several loads in one frame yield one message.
				MessageRouter.RaiseMessage(new BundleAssetSetMessage());
				_sendNotification = false;
			}
		}

		#endregion
	}

}
