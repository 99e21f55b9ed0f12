/*
 * Drives the loading screen. On Start it builds the loading tree and hands it to a new
 * LoadingManager with its own message router. It listens for step-started and reconnect messages
 * to set a localized status label, and clears the label when loading finishes or fails.
 * Separately, every frame it polls the asset bundle manager. While initial content is pending, it
 * publishes size text, a percentage and a 0 to 1 progress value through property bindings.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadingViewModel : ViewModel
    {
        public PropertyBinding<string> LabelStatus;
        public PropertyBinding<bool> IsDownloading;
        public PropertyBinding<string> DownloadProgressInfo;
        public PropertyBinding<string> ProgressInfo;
        public PropertyBinding<float> NormalizedProgress;
        private LoadingManager _loadingManager;
        private DefaultMessageRouter _messageRouter;
        /// <summary>
        /// Lowercased step type names whose status label is blanked instead of localized.
        /// </summary>
        private readonly HashSet<string> _stringsToFilter = new HashSet<string> {"checkinternetconnection", "initializestaticcontent", "initializelocalization", "updatestaticcontent"};

        protected void Start()
        {
            IsDownloading.Value = false;
            LabelStatus.Value = string.Empty;
            
            _messageRouter = new DefaultMessageRouter();
            _messageRouter.AddListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            _messageRouter.AddListener<TryingToReconnectMessage>(OnTryingToReconnect);
            // If Start runs again, the previous manager is stopped before it is replaced.
            if (_loadingManager != null)
            {
                _loadingManager.Stop();
            }
            _loadingManager = new LoadingManager(
                new LoadingStepBuilder().Build(),
                _messageRouter,
                new DefaultEventProxy(),
                new DefaultTime(),
                new DefaultApplication(),
                ServiceFactory.Instance.Resolve<PepeSceneManager>()
            );
            _loadingManager.OnLoadingFinished += ClearLabel;
            _loadingManager.OnLoadingError += ClearLabel;
            _loadingManager.Start();
        }

        private void ClearLabel()
        {
           SetLabelState(string.Empty, string.Empty); 
        }

        /// <summary>
        /// Both fields are set only in Start, so this relies on Start having run.
        /// </summary>
        private void OnDestroy()
        {
            _messageRouter.RemoveListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            _messageRouter.RemoveListener<TryingToReconnectMessage>(OnTryingToReconnect);
            _loadingManager.Stop();
        }

        private void OnLoadingStepStarted(LoadingStepStartedMessage obj)
        {
            // Composites raise started messages too; skipping them keeps the label on the leaf
            // step, whose key is its lowercased type name, e.g. CheckPlayerAge gives
            // checkplayerage.
            if(obj.Step is ParallelStepComposite || obj.Step is SerialStepComposite) return;
            SetLabelState(obj.Step.GetType().Name.ToLower(), string.Empty);
        }

        private void OnTryingToReconnect(TryingToReconnectMessage obj)
        {
            // The key is always tryingtoreconnectmessage; the countdown is appended after
            // localization, so TimeToReconnect 2 gives the localized text followed by 2.
            SetLabelState(obj.GetType().Name.ToLower(), obj.TimeToReconnect.ToString());
        }
        
        [UsedImplicitly]
        private void Update()
        {
            // When ContainsInitialContent is false, the size and progress bindings keep their
            // previous values.
            IsDownloading.Value = AssetBundleManager.Instance.ContainsInitialContent();
            if (!IsDownloading.Value) return;
            
            long totalDownloadSize = AssetBundleManager.Instance.GetInitialContentTotalDownloadSize();
            long currentDownloadedSize = AssetBundleManager.Instance.GetInitialContentCurrentDownloadedSize();
            
            // Clamp
            currentDownloadedSize = currentDownloadedSize > totalDownloadSize ? totalDownloadSize : currentDownloadedSize;
            
            // Example: 30 MB downloaded of 120 MB gives 0.25, shown as 25%. Because the clamp
            // above caps the current size at the total, the ratio stays at most 1 for a positive
            // total.
            float normalizedProgress = (float) currentDownloadedSize / totalDownloadSize;
            DownloadProgressInfo.Value = $"{StringUtils.GetParsedSize((int)currentDownloadedSize)} of {StringUtils.GetParsedSize((int)totalDownloadSize)}";
            ProgressInfo.Value  = $"{normalizedProgress * 100:0}%";
            NormalizedProgress.Value = normalizedProgress;
        }

        private void SetLabelState(string localizationKey, string extraInfo = "")
        {
            // Until a LocalizationService is registered with the service factory, label updates
            // are dropped rather than shown unlocalized.
            if (!ServiceFactory.Instance.HasInstance<LocalizationService>()) return;
            if (_stringsToFilter.Contains(localizationKey))
            {
                LabelStatus.Value = string.Empty;
                return;
            }
            LabelStatus.Value = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(localizationKey) + extraInfo;
        }
    }
}
