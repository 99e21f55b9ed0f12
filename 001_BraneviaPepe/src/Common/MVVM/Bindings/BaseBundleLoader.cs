/*
 * Loads a named asset from an asset bundle and passes it to a subclass, showing an optional
 * loading-wheel object while the request is pending. Each new value unloads the previous asset
 * first, and disabling the component unloads it as well.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.AssetBundleSystem;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	[BindingTypes(typeof(string))]
	public abstract class BaseBundleLoader<T> : Binding where T : Object
	{
		[SerializeField] GameObject _loadingWheel;
		[SerializeField] bool _autoReset = true;

		protected abstract void OnAssetLoaded( T asset );

		#region	Unity methods

		#region Life cycle methods

		protected override void Awake()
		{
			_container.OnAssetLoaded = OnAssetLoadedInternal;
			base.Awake();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_container.Unload();
		}

		#endregion

		#endregion


		#region Binding implementation

		protected override void SetValue( object obj )
		{
			// With auto reset on, the subclass is told to clear its display before the new load
			// starts.
			if( _autoReset )
				OnAssetLoaded( null );

			_container.Unload();

			var assetName = obj as string;
			if( string.IsNullOrEmpty( assetName ) )
			{
				LoadingWheelSetActive( false );
				return;
			}

			LoadingWheelSetActive( true );

			_container.Load( assetName );
		}

		#endregion


		#region Helper functions

		private readonly BundleAssetContainer<T> _container = new BundleAssetContainer<T>();

		#region Bundle loading callback

		void OnAssetLoadedInternal( T asset )
		{
			// A null result keeps the wheel visible.
			LoadingWheelSetActive( asset == null );

			OnAssetLoaded( asset );
		}

		#endregion

		#region Common Behaviour

		/// <summary>
		/// Only toggles the serialized wheel object; this class does not use
		/// BaseLoadingWheelBinding.
		/// </summary>
		void LoadingWheelSetActive( bool active )
		{
			if( _loadingWheel != null )
				_loadingWheel.SetActive( active );
		}

		#endregion

		#endregion
	}
}
