/*
 * Asks the server for the bundles available to this client and republishes the reply as
 * BundleEntry objects through OnGetContentReceived, so listeners must subscribe before GetContent
 * is called. Errors go only to the callback passed to that call. It also lazily loads the uploader
 * configuration asset and has a SHA-1 helper that turns file bytes into a hex string.
 */
using Branevia.Pepe.Common.AssetFileSystem.Uploader;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Bundle;
using Pepe.Client.Services.Transport.Bundle.V1.GetContent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using TEPlatformType=Pepe.Client.Services.Transport.Bundle.V1.TEPlatformType;
namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetBundleFacade
    {
        #region Private Properties

        private static AssetUploaderConfiguration _uploaderConfig;

        #endregion Private Properties

        #region Public Properties

        public static AssetUploaderConfiguration UploaderConfig
        {
            // The asset is cached after the first successful load; if Resources.Load returns null
            // nothing is cached, so the next read tries the load again.
            get { return _uploaderConfig ?? (_uploaderConfig = Resources.Load<AssetUploaderConfiguration>(@"data/AssetUploaderConfiguration")); }
        }

        #endregion Public Properties

        #region Constructors

        public AssetBundleFacade()
        {
        }
        #endregion Constructors

#region Events
        public event Action<List<BundleEntry>> OnGetContentReceived;
        #endregion Events

        #region Public Methods

        public void GetContent(Action<ErrorResponse> onContentError)
        {
            // Client version and platform are fixed, so every call asks for the same Android
            // bundle list.
            var addServerRequest = new GetContent(new TGetContentRequest()
            {
                ClientVersion = "1",
                PlatformType = TEPlatformType.BundleMobileAndroid
            },
                HandleGetContentResponse, (errorResponse) =>
                {
                    if (onContentError != null)
                        onContentError.Invoke(errorResponse);
                });
            
            PepePlatformFacade.Instance().MakeRequest(addServerRequest, false);
        }
      
        /// <summary>
        /// Does nothing when no one is subscribed, so a reply that arrives before anyone subscribes
        /// is dropped.
        /// </summary>
        private void HandleGetContentResponse(TGetContentResponse obj)
        {
            if (OnGetContentReceived != null)
            {
                OnGetContentReceived(obj.AvailableBundles.Select(item => new BundleEntry(item)).ToList());
            }
        }

        public static string GetHashFromFile(byte[] file)
        {
            var sha1 = new SHA1CryptoServiceProvider();
            var hash = sha1.ComputeHash(file);
            // BitConverter gives uppercase pairs joined by dashes, such as "0A-FF"; removing the
            // dashes leaves 40 characters for the 20-byte SHA-1.
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
        #endregion
    }
}
