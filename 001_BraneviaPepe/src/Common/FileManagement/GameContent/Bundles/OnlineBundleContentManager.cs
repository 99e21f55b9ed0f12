/*
 * Ties the generic online content manager to bundle content. It builds its own BundleContentIO and
 * exposes that IO's base URL and parsed entry list. It is marked essential, unlike the base class
 * default.
 */
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Common.FileManagement.GameContent.Decoupling;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Pepe.Client.Services.Transport;
using GameContentVersion = Pepe.Client.Services.Transport.GameContentVersion;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Bundles
{
    public class BundleEntryListContainer
    {
        public List<BundleEntry> BundleEntryList = new List<BundleEntry>();
    }

    public class OnlineBundleContentManager : OnlineContentManager<BundleEntryListContainer>
    {
        public override bool IsEssentialManager { get { return true; } }

        /// <summary>
        /// The cast holds because the constructor passes a BundleContentIO. BundleBaseUrl stays
        /// null until GetConfig has called SetConfig.
        /// </summary>
        public string BundleBaseUrl { get { return ((BundleContentIO)_contentIO).BundleBaseUrl; } }

        public OnlineBundleContentManager(string streamingAssetsPath, string persistentDataPath, IContentVersionFileIO versionFileIO = null)
            : base(GameContentVersion.TEGameContentType.BUNDLES, streamingAssetsPath, persistentDataPath, 
                  new BundleContentIO(streamingAssetsPath, persistentDataPath), versionFileIO)
        {
        }

        public BundleEntryListContainer GetContent()
        {
            // Reads synchronously from persistent data, where the file is written by the update
            // step.
            return ((BundleContentIO)_contentIO).GetContentFromPersistentData();
        }
    }
}
