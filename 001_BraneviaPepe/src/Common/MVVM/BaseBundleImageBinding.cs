using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	/// <summary>
	/// Loads a Texture2D asset from an AssetBundle and sets it through SetTexture method to display it.
	/// </summary>
	[RequireComponent(typeof(MaskableGraphic))]
	public abstract class BaseBundleImageBinding<T> : BaseBundleGraphicBinding<Texture2D> where T : MaskableGraphic
	{
		public bool SetNativeSize;

		protected T _imageComponent;

		#region Constructors

		protected BaseBundleImageBinding() { }

		#endregion



		// PUBLIC / PROTECTED / PRIVATE METHODS

		#region Unity methods

		protected override void Awake()
		{
			// base.Awake is not called, so only the image lookup runs here.
			_imageComponent = GetComponent<T>();
		}

		protected override void Start()
		{
			base.Start();
			// The image stays hidden until SetAsset receives a non-null texture.
			_imageComponent.enabled = false;
		}

		#endregion

		#region Helper functions

		#region Common Behaviour

		protected override void SetValue( object value )
		{
			// A Texture2D value is shown directly without loading; any other value is treated as a
			// bundle path.
			var texture = value as Texture2D;
			// if the value is a Texture2D, SetAsset.
			if( texture != null )
				SetAsset( texture );

			// otherwise, use default behaviour
			else
				base.SetValue( value );
		}

		protected override void SetAsset( Texture2D asset )
		{
			if( asset == null )
			{
				_imageComponent.enabled = false;
				SetTexture( null );
			}
			else
			{
				if(!_imageComponent.enabled)
				{
					_imageComponent.enabled = true;
				}
				SetTexture( asset );
				// Native size is applied after the texture is set so it uses the new texture's
				// dimensions.
				if( SetNativeSize ) _imageComponent.SetNativeSize();
			}
		}

		protected abstract void SetTexture( Texture2D texture2D );

		#endregion

		#endregion
	}
}
