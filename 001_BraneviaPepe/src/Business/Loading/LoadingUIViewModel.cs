/*
 * Shows download progress on the loading screen by polling the AssetFileManager every frame.
 * OnShow resolves the manager, resets the bindings and subscribes to the finished event, which
 * sets the label to "Done!"; OnHide unsubscribes. While a blocker is present, Update copies the
 * queue sizes into the progress bindings.
 */
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadingUIViewModel : ViewModel
    {
        public PropertyBinding<string> LabelStatus;
        public PropertyBinding<bool> IsDownloading;
        public PropertyBinding<string> DownloadProgressInfo;
        public PropertyBinding<string> ProgressInfo;
        public PropertyBinding<float> NormalizedProgress;

        private AssetFileManager _assetFileManager;
     
        public override void OnShow()
        {
            base.OnShow();

            _assetFileManager = ServiceFactory.Instance.Resolve<AssetFileManager>();
            _assetFileManager.OnUpdateRequiredAssetsFinished += HandleUpdateRequiredAssetsFinished;
            // Starts as not downloading until the first Update checks for a blocker.
            IsDownloading.Value = false;
            LabelStatus.Value = string.Empty;
        }

        public override void OnHide()
        {
            _assetFileManager.OnUpdateRequiredAssetsFinished -= HandleUpdateRequiredAssetsFinished;
            base.OnHide ();
        }

        private void HandleUpdateRequiredAssetsFinished()
        {
            LabelStatus.Value = "Done!";
        }
        
        private void Update()
        {
            // Null until OnShow has run, so nothing is polled before the screen is first shown.
            if (_assetFileManager != null)
            {
                IsDownloading.Value = _assetFileManager.ContainsBlocker();

                if (IsDownloading.Value)
                {
                    var total = _assetFileManager.CurrentQueueTotalSize;
                    var downloaded = _assetFileManager.CurrentQueueDownloadedSize;
                    downloaded = (downloaded > total) ? total : downloaded; //HACK: Codigo defensivo, o controle de total e downloaded esta errado.

                    // For example, 512 of 2048 bytes gives 0.25, which is shown as "25%" and
                    // "512bytes of 2KB".
                    var normalizedProgress = downloaded / (float)total;

                    DownloadProgressInfo.Value = string.Format("{0} of {1}", GetParsedSize(downloaded), GetParsedSize(total));
                    ProgressInfo.Value = string.Format("{0:0}%", normalizedProgress * 100);
                    NormalizedProgress.Value = normalizedProgress;
                }
            }
        }

        private string GetParsedSize(int bytes)
        {
            const int KB = 1024;
            const int MB = 1024 * 1024;
            // The comparisons are strict: exactly 1024 bytes prints "1024bytes", exactly 1048576
            // prints "1024KB", and 3145728 prints "3.0MB". KB values are rounded to whole numbers
            // and MB values to one decimal.
            if (bytes > MB)
            {
                return string.Format("{0:0.0}{1}", bytes / (float)MB, "MB");
            }
            else if (bytes > KB)
            {
                return string.Format("{0:0}{1}", bytes / (float)KB, "KB");
            }
            else
            {
                return string.Format("{0:0}{1}", bytes, "bytes");
            }
        }
    }
}
