/*
 * Treats the bound string as a path, downloads it as a Texture2D and shows it through the
 * RawImageBinding states: Loading while waiting, On with the texture, Off when there is no path or
 * no asset.
 */
using System;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	[BindingTypes(typeof (string))]
	public class DownloadableRawImageBinding : RawImageBinding
	{
		IDownloadableAsset<Texture2D> _downloadHandle;

		protected override void SetValue(object val)
		{
			string path = val as String;
			if (string.IsNullOrEmpty(path))
			{
				UnloadAsset();
				return;
			}

			// Any earlier handle is unloaded first, so only one download is held at a time.
			UnloadAsset();
			base.SetValue(RawImageBindingSetup.Loading);
			_downloadHandle = DownloadableAssetSystem.Instance.LoadAsset(path, DownloadableAssetConversion.ToTexture2D, OnAssetLoaded);
		}

		/// <summary>
		/// Disabling releases the held asset and turns the image off.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			UnloadAsset();
		}
		
		private void UnloadAsset()
		{
			if (_downloadHandle != null)
			{
				_downloadHandle.Unload();
				_downloadHandle = null;
			}

			base.SetValue(RawImageBindingSetup.Off);
		}

		private void OnAssetLoaded(IDownloadableAsset<Texture2D> downloadableAsset)
		{
			// A load that yields no texture switches the image off.
			base.SetValue(new RawImageBindingSetup(downloadableAsset.Asset == null ? ERawImageBindingState.Off : ERawImageBindingState.On, downloadableAsset.Asset));
		}
	}
}
