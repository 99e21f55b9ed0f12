/*
 * A loading step that gets the initial asset bundle content downloaded. Its constructor subscribes
 * to the manager's content-downloaded event and, until variables have arrived once, to the
 * platform's variables-loaded event. StartStep refreshes the available assets, waits up to five
 * seconds for those variables and may show the download dialog. It then starts the download unless
 * the event already marked it done, and polls until it is done.
 */
using System.Collections;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Util;
using Frictionless;
using Cymetec;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading.Steps
{
	public class CheckInitialContent : BaseLoadingStep
	{
		private const float _timeoutGetLeanplumVariables = 5f; // seconds
		private const string _approvedBundleDownloadKey = "approvedBundleDownload";

		/// <summary>
		/// Static, so once any instance sees the variables load, later instances neither subscribe
		/// nor wait.
		/// </summary>
		private static bool _gotLeanplumVariables;
		private readonly IAssetBundleManager _assetBundleManager;
		private bool _isDone;

		public CheckInitialContent(IMessageRouter messageRouter, 
		                           IAssetBundleManager assetBundleManager ) : base(messageRouter)
		{
			_assetBundleManager = assetBundleManager;
			_assetBundleManager.OnInitialContentDownloaded += OnInitialContentDownloaded;
			
			if (!_gotLeanplumVariables)
				CymetecPlatform.Instance.OnVariablesLoaded += OnLeanplumVariablesDownloaded;
		}

		~CheckInitialContent()
		{
			RemoveListeners();
		}

		private void RemoveListeners()
		{
			_assetBundleManager.OnInitialContentDownloaded -= OnInitialContentDownloaded;
		}

		protected override IEnumerator StartStep()
		{
			_assetBundleManager.UpdateAvailableAssets();

			// Wait for leanplum or timeout if HTTP requests are blocked.
			float timer = 0;
			// The timer accumulates frame time; at a steady 60 fps the five-second cap is about
			// 300 frames.
			while (!_gotLeanplumVariables && timer < _timeoutGetLeanplumVariables)
			{
				timer += Time.deltaTime;
				yield return null;
			}

			if (PlayerPrefs.HasKey(_approvedBundleDownloadKey) && _assetBundleManager.ShouldDisplayDownloadDisclosurePopup())
			{
				float totalDownloadSize = _assetBundleManager.GetInitialContentTotalDownloadSize() +  _assetBundleManager.GetBackgroundContentTotalDownloadedSize();
				
				yield return _assetBundleManager.DownloadDialogRoutine(totalDownloadSize);
			}
			
			// The download event may already have fired during the waits above; in that case no
			// download is started.
			if (!_isDone)
			{
				_assetBundleManager.TryDownloadingInitialContent();
				
				ConnectionStatus connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();
				
				while (!_isDone)
				{
					if (!connectionStatus.HasConnection)
					{
						yield return connectionStatus.ShowNoInternetPopup();
					}
					
					yield return null;
				}
			}
		}
		
		private void OnLeanplumVariablesDownloaded()
		{
			_gotLeanplumVariables = true;
			CymetecPlatform.Instance.OnVariablesLoaded -= OnLeanplumVariablesDownloaded;
		}

		private void OnInitialContentDownloaded()
		{
			// Downloads are paused while the disclosure popup is still due; the step is then
			// marked done and stops listening.
			if (_assetBundleManager.ShouldDisplayDownloadDisclosurePopup())
			{
				AssetBundleDownloadQueue.Instance.PauseDownloads();
			}

			_isDone = true;
			RemoveListeners();
		}
	}
}
